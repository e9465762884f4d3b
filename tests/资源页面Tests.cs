// Tests of the resource pages: 农场 (J15), 物品 (J16), 库存 (J17), 封地 (J18), 马匹 (J19), 赞助 (J20), the fill on save load (J21) and the gear/horse routine 8 s after start (J22).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Drives the resource pages and the plugin's automatic routines. Farm, item, storage, fief and
/// horse edits are checked in the Mainload tables. Multipliers are checked through the FormulaData
/// formulas they scale, and saved settings in the config text and after a plugin restart. The last
/// tests follow the fill done once per save load and the routine that equips adults and gives them
/// horses 8 s after start, including a load that comes later.
/// </summary>
public class 资源页面Tests : 宿主
{
    /// <summary>
    /// The farm at map 1, index 1: the one scene "Z|1|1" points to and third in the flat list of
    /// all farms.
    /// </summary>
    static List<string> 北庄 { get { return Mainload.NongZ_now[1][1]; } }

    [Fact]
    public void J15_农场_选农庄_设置字段_一键_恢复_住房倍率_升级_清零()
    {
        GameScene.EnterScene("Z|1|1");
        打开页("农场");
        // The farm of the scene is picked; ◀▶ walk the flat list of all maps' farms.
        Assert.True(画着("目标：北庄（第 3 座）"), Player.Dump());
        点("◀"); Assert.True(画着("目标：南庄（第 2 座）"));
        点("▶"); Assert.True(画着("当前农户 6 / 上限 15"));
        输入("15", "40"); 点("设置", 1);
        Assert.Equal("40", 北庄[7]);
        输入("1", "-5"); 点("设置", 0);
        // -5 floors at 0 in field 3; the cap in field 7 keeps its 40.
        Assert.Equal("0", 北庄[3]);
        输入("30", "2000000"); 点("设置", 2);
        Assert.Equal("999999", 北庄[10]);
        Assert.True(画着("环境已设为 999999（上限 999999）"));
        点("环境/安全/便捷 一键 999999");
        // Fields 3 and 7 keep their edits while 10 to 12 are all 999999.
        Assert.Equal(new[] { "0", "40", "999999", "999999", "999999" }, new[] { 3, 7, 10, 11, 12 }.Select(c => 北庄[c]));
        点("恢复原值");
        Assert.Equal(new[] { "1", "15", "30", "30", "30" }, new[] { 3, 7, 10, 11, 12 }.Select(c => 北庄[c]));

        // Housing multiplier: the game's NongNum_NongRoom (farmhouse 5 × level 2) comes back × 3, saved.
        输入("1", "0.01", 1); 点("应用");
        // 0.01 is below the 0.1 floor, so the formula still returns 5 × 2 = 10.
        Assert.True(画着("倍数填 0.1 ~ 1000 之间的数"));
        Assert.Equal(10, FormulaData.NongNum_NongRoom());
        输入("0.01", "3"); 点("应用");
        // 10 × 3 = 30.
        Assert.Equal(30, FormulaData.NongNum_NongRoom());
        Assert.Contains("住房倍率 = 3", 配置文件);

        long 钱 = FormulaData.GetCoinsNum();
        点("立即升级一次");
        // From 1, 1, 1, 2 to 10, 20, 5, 5: 9 + 19 + 4 + 3 = 35 levels.
        Assert.Equal(new[] { "10", "20", "5", "5" }, Mainload.BuildInto_z.Select(r => r[2]));
        Assert.True(FormulaData.GetCoinsNum() < 钱);
        Assert.True(画着("农场升级完成：升了 35 级"), Player.Dump());
        // The farmhouse went from level 2 to 5: 5 × 5 × 3 = 75.
        Assert.Equal(75, FormulaData.NongNum_NongRoom());
        点("农户清零");
        Assert.Equal("0|0|0", 北庄[24]);
        // Clearing the farm households leaves the cap at 15.
        Assert.Equal("15", 北庄[7]);
        Assert.True(画着("当前农户 0 / 上限 15"));
    }

    [Fact]
    public void J15_农场_不在农庄场景时立即升级什么也不做()
    {
        打开页("农场");
        Assert.True(画着("目标：东庄（第 1 座）"));
        点("立即升级一次");
        // Without a farm scene the levels stay 1, 1, 1, 2 and no report is drawn.
        Assert.Equal(new[] { "1", "1", "1", "2" }, Mainload.BuildInto_z.Select(r => r[2]));
        Assert.False(画着("农场升级完成"));
    }

    [Fact]
    public void J16_物品_搜索不分大小写_全选筛出的_添加勾选数量()
    {
        Mainload.SetData[4] = 1;
        打开页("物品");
        Assert.True(画着("共 14 种物品"));
        输入("", "SWORD");
        // "SWORD" matches 2 of the 14 items whatever their case.
        Assert.True(画着("共 2 种物品"));
        Assert.True(画着("   Fine Sword (2)"), Player.Dump());
        点("全选");
        // 全选 ticks only the 2 items the filter shows.
        点("添加勾选(2)", 0);
        Assert.False(画着("添加勾选(2)")); // nothing ticked once added
        // A zero quantity counts as 1; the stacks grow.
        Assert.Equal("3", Mainload.Prop_have.First(r => r[0] == "5")[1]);
        Assert.Equal("2", Mainload.Prop_have.First(r => r[0] == "6")[1]);
        Assert.True(画着("已添加 2 种物品 ×1"));

        // A click on an item ticks it; 清空勾选 clears; a new item gets its own row.
        输入("SWORD", "scroll");
        点("   Scroll");
        Assert.True(画着("✓ Scroll"));
        点("清空勾选");
        Assert.True(画着("添加勾选(0)"));
        点("   Scroll");
        输入("1", "5");
        点("添加勾选(1)");
        // Item 7 had no row, so one is appended with the quantity 5.
        Assert.Equal(new List<string> { "7", "5" }, Mainload.Prop_have.Last());
        // Bad quantities fall back to 1.
        点("   Scroll (5)");
        输入("5", "x");
        点("添加勾选(1)");
        // "x" counts as 1: 5 + 1 = 6.
        Assert.Equal("6", Mainload.Prop_have.Last()[1]);
    }

    [Fact]
    public void J17_库存_倍数补差额_游戏容量公式乘倍数()
    {
        打开页("库存");
        输入("1", "2", 0); 点("应用", 0);
        输入("1", "2", 0); 点("应用", 1);
        输入("1", "3", 0); 点("应用", 2);
        // Warehouse: the mansion's one (500 at level 1) adds 500; stable (4) adds 8.
        Assert.Equal("2000", Mainload.FamilyData[5]);
        Assert.Equal("16", Mainload.FamilyData[6]);
        // Each formula returns the game's value times its multiplier: 1000, 6 and 12.
        Assert.Equal(1000, FormulaData.CunNum_KuFang(3, 1));
        Assert.Equal(6, FormulaData.PuNum_PuFang(2, 1));
        Assert.Equal(12, FormulaData.MaNum_HorseRoom(4, 1));
        string 配置 = 配置文件;
        Assert.Contains("仓库容量倍数 = 2", 配置);
        Assert.Contains("厢房容量倍数 = 2", 配置);
        Assert.Contains("马厩容量倍数 = 3", 配置);
        Assert.True(画着("当前 ×3"));
    }

    [Fact]
    public void J17_库存_拒绝越界输入_同值不重复补_降倍扣回_重启保留()
    {
        打开页("库存");
        输入("1", "1001", 0); 点("应用", 0);
        Assert.True(画着("倍数填 0.1 ~ 1000 之间的数"));
        输入("1001", "abc"); 点("应用", 0);
        // Both 1001 and "abc" are refused, so capacity stays at 1500.
        Assert.Equal("1500", Mainload.FamilyData[5]);
        输入("abc", "4"); 点("应用", 0);
        // ×4 adds 500 × 3 = 1500 to 1500.
        Assert.Equal("3000", Mainload.FamilyData[5]);
        点("应用", 0);
        // The same ×4 again adds nothing.
        Assert.Equal("3000", Mainload.FamilyData[5]);
        输入("4", "2"); 点("应用", 0);
        // Going down to ×2 takes 1000 back.
        Assert.Equal("2000", Mainload.FamilyData[5]);
        // A warehouse built afterwards adds its capacity × 2.
        FormulaData.AddBuildNew("M", 0, "3", "30|30", 0, "0", false, "null");
        // The new warehouse adds 500 × 2 = 1000.
        Assert.Equal("3000", Mainload.FamilyData[5]);
        重启插件();
        Assert.Equal(1000, FormulaData.CunNum_KuFang(3, 1));
        打开页("库存");
        Assert.True(画着("当前 ×2"));
    }

    [Fact]
    public void J18_封地_选郡_税率_幸福_军营倍率_人口倍率_忠诚面积_物产()
    {
        打开页("封地");
        点("长安·京兆 ▼");
        点("洛阳·河南（自家）");
        Assert.True(画着("物产：茶叶（郡的固定数据，只读）"));
        输入("10", "2"); 点("应用", 0);
        // Fief row 2 is 洛阳; its three tax rates are scaled ×2.
        Assert.Equal("30|20|16", Mainload.Fengdi_now[2][2]);
        Assert.True(画着("当前：30 / 上限 100"));
        点("三种税率一键拉满");
        Assert.Equal("100|80|60", Mainload.Fengdi_now[2][2]);
        点("幸福度一键 100");
        Assert.Equal("100", Mainload.Cun_now[2][0][3]);
        // Only the chosen 郡's row is set to 100; row 1 keeps 60.
        Assert.Equal("60", Mainload.Cun_now[1][0][3]);
        点("忠诚全 100");
        点("面积全 16");
        Assert.Equal(new[] { "16", "300", "0", "100" }, Mainload.JunYing_now[2][0].Skip(1));
        // Camp capacity here is 8 × 50 + 16 × 50 = 1200.
        Assert.Equal(8 * 50 + 16 * 50, FormulaData.JunNumMax_JY());

        输入("1", "3", 0); 点("应用", 1);
        输入("1", "2", 0); 点("应用", 2);
        输入("1", "2.5", 0); 点("应用", 3);
        // Capacity ×3 gives 3600, and combat power is scaled ×2 below.
        Assert.Equal(3 * 1200, FormulaData.JunNumMax_JY());
        Assert.Equal(2.0 * (200 * 1.2 + 300 * 1.5), FormulaData.ZhanLi_SiBing(), 3);
        string 配置 = 配置文件;
        Assert.Contains("士兵容量倍率 = 3", 配置);
        Assert.Contains("战斗力倍率 = 2", 配置);
        // The population multiplier is saved per 郡, under index 2.
        Assert.Contains("人口倍率保存 = 2=2.5", 配置);
    }

    [Fact]
    public void J18_封地_税率倍率越界提示_封顶_军营越界不改_人口倍率按郡重启还在()
    {
        打开页("封地");
        Assert.True(画着("长安·京兆 ▼"));
        输入("10", "0"); 点("应用", 0);
        Assert.True(画着("倍率填 0~10000"));
        Assert.Equal("10|20|5", Mainload.Fengdi_now[1][2]);
        输入("0", "10000"); 点("应用", 0);
        点("应用", 0);
        // ×10000 applied twice runs into the caps.
        Assert.Equal("999999999|999999999|500000000", Mainload.Fengdi_now[1][2]);
        输入("1", "0.05", 0); 点("应用", 1);
        // 0.05 is refused, so capacity stays 1000 and 1 is saved.
        Assert.Equal(1000, FormulaData.JunNumMax_JY());
        Assert.Contains("士兵容量倍率 = 1", 配置文件);

        输入("1", "4", 1); 点("应用", 3);
        重启插件();
        打开页("封地");
        Assert.Equal("4", Player.Drawn.Where(d => d.Kind == "field").ElementAt(3).Text);
        点("长安·京兆 ▼");
        点("洛阳·河南（自家）");
        // The 4 belongs to 长安 only; 洛阳 shows 1.
        Assert.Equal("1", Player.Drawn.Where(d => d.Kind == "field").ElementAt(3).Text);
    }

    [Fact]
    public void J19_马匹_随机加_按类型加_容量加一百()
    {
        打开页("马匹");
        Assert.True(画着("现有 4 匹，还能养 8 匹"));
        点("随机加一匹");
        List<string> 新 = Mainload.Horse_Have.Last();
        Assert.Equal(5, Mainload.Horse_Have.Count);
        // A random horse: type 0 to 5, 1 to 5 in field 1, 18 to 25 in field 2, three values 5 to
        // 50, and no owner.
        Assert.InRange(int.Parse(新[0]), 0, 5);
        Assert.InRange(int.Parse(新[1]), 1, 5);
        Assert.InRange(int.Parse(新[2]), 18, 25);
        foreach (int k in new[] { 3, 4, 5 }) Assert.InRange(int.Parse(新[k]), 5, 50);
        Assert.Equal("null", 新[6]);
        点("随机加 10 匹");
        Assert.Equal(15, Mainload.Horse_Have.Count);
        点("马 3");
        Assert.Equal("3", Mainload.Horse_Have.Last()[0]);
        点("容量 +100");
        // Capacity goes 8 + 100 = 108.
        Assert.Equal("108", Mainload.FamilyData[6]);
        Assert.True(画着("现有 16 匹，还能养 108 匹"));
    }

    [Fact]
    public void J20_赞助_画出两张内嵌图片()
    {
        打开页("赞助");
        Assert.True(画着("支付宝"));
        Assert.True(画着("微信"));
        Assert.False(画着("没找到"));
        // Both images are drawn at 260 × 260.
        Assert.Equal(2, Player.Drawn.Count(d => d.Kind == "texture" && d.Rect.width == 260f && d.Rect.height == 260f));
    }

    [Fact]
    public void J21_读档_关系拉满_全族全满_每次读档一次()
    {
        // The host's load was filled on the first frame, minors too.
        Assert.All(Mainload.ShiJia_Now, r => Assert.Equal("100", r[3]));
        Assert.Equal("9999", Mainload.Member_now[0][16]);
        Assert.Equal("100", Mainload.Member_now[4][7]);
        Assert.Equal("100", Mainload.Member_now[0][4].Split('|')[7]);
        // Once per load: what changes later is left alone.
        Mainload.ShiJia_Now[0][3] = "50";
        帧(5);
        // Five frames later the 50 is left alone.
        Assert.Equal("50", Mainload.ShiJia_Now[0][3]);
        // Another save loaded is filled too.
        Mainload.LoadData();
        帧();
        // Each LoadData counts as a new load and is filled again.
        Assert.Equal("100", Mainload.ShiJia_Now[0][3]);
        Assert.Equal("9999", Mainload.Member_now[0][16]);
        // With 读档自动全满全族 off, a load gets the relations only.
        打开页("角色");
        点(" 读档自动全满全族");
        Assert.Contains("读档自动全满全族 = False", 配置文件);
        Mainload.LoadData();
        帧();
        Assert.Equal("100", Mainload.ShiJia_Now[2][3]);
        // Relations are refilled, but field 16 keeps 300.
        Assert.Equal("300", Mainload.Member_now[0][16]);
    }

    [Fact]
    public void J22_开局8秒_成年人穿最好装备_无马成年人配最好的马()
    {
        秒(7.5f);
        // At 7.5 s nothing is equipped yet.
        Assert.Equal("null|null|null", Mainload.Member_now[0][29]);
        int 库 = int.Parse(Mainload.FamilyData[5]);
        Assert.Equal("null", Mainload.Horse_Have[3][6]);
        秒(1f);
        // At 8.5 s the three adults have gear and the last two members have none.
        Assert.Equal(new[] { "1|3|5", "2|4|5", "2|3|6", "null|null|null", "null|null|null" }, Mainload.Member_now.Select(m => m[29]));
        // Stats added: luck (part 7 of field 4) 100 + 2 + 0 + 1.
        Assert.Equal("103", Mainload.Member_now[0][4].Split('|')[7]);
        // The equipped gear is taken out of the item stacks.
        Assert.Equal(new[] { "2:1", "10:5", "11:3", "68:3", "72:1" }, Mainload.Prop_have.Select(r => r[0] + ":" + r[1]));
        Assert.Equal((库 + 8).ToString(), Mainload.FamilyData[5]);
        // The best free horse to the first horseless adult; 1001 keeps his own.
        Assert.Equal(new[] { "1001", "1003", "null", "1002" }, Mainload.Horse_Have.Select(h => h[6]));
        // Once only: a slot emptied later stays empty.
        Mainload.Member_now[1][29] = "null|null|null";
        秒(10f);
        // The routine runs once only; 10 more seconds refill nothing.
        Assert.Equal("null|null|null", Mainload.Member_now[1][29]);
    }

    [Fact]
    public void J22_标题界面过了8秒才读档_读进的家族照样穿装备配马()
    {
        Mainload.Fudi_now = new List<List<string>>();
        Mainload.Member_now = new List<List<string>>();
        // The 8 s pass while the tables are empty.
        秒(9f);
        Mainload.LoadData();
        帧();
        Assert.Equal("1|3|5", Mainload.Member_now[0][29]);
        // The load that comes afterwards still gets gear and a horse.
        Assert.Equal("1003", Mainload.Horse_Have[1][6]);
    }

    [Fact]
    public void J22_关掉进档自动装备_只配马()
    {
        打开页("角色");
        点(" 成年人进档自动装备");
        Assert.Contains("成年人自动装备 = False", 配置文件);
        秒(8.5f);
        Assert.All(Mainload.Member_now, m => Assert.True(m[29] == "null|null|null" || m[0] == "1003"));
        // With gear off, the item stock keeps its 10 rows.
        Assert.Equal(10, Mainload.Prop_have.Count);
        // Horses are still given out.
        Assert.Equal("1002", Mainload.Horse_Have[3][6]);
    }
}
