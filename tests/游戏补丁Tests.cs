// Tests of the patches on the game (J32..J46 but J41): the game's methods run as the game runs them, the patch's effect read from the save data and the panels' texts.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CybeRix;
using HarmonyLib;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each fact runs the game's own methods or panels with the patches in place, then checks the save
/// lists, the panels' texts or the config the host reads.
/// </summary>
public class 游戏补丁Tests : 宿主
{
    /// <summary>
    /// Looked up anew on every use; the year and retainer updates are called on it directly.
    /// </summary>
    static MainUpdate 年 { get { return Object.FindObjectOfType<MainUpdate>(); } }

    /// <summary>Opens a game panel under the Canvas (closed first if open), as the game does.</summary>
    static T 开<T>() where T : Component
    {
        // Deactivating first makes reactivation rerun the panel's enable logic even when it is
        // already open, so a second open re-reads the data.
        GameObject g = GameScene.Canvas.Find(typeof(T).Name).gameObject;
        g.SetActive(false);
        g.SetActive(true);
        return g.GetComponent<T>();
    }

    /// <summary>
    /// Each '/'-separated name is looked up under the node found for the previous one.
    /// </summary>
    static Transform 节点(Component 根, string 路径) { Transform t = 根.transform; foreach (string n in 路径.Split('/')) t = t.Find(n); return t; }

    static string 字(Component 根, string 路径) { return 节点(根, 路径).GetComponent<Text>().text; }

    /// <summary>
    /// Rows of Prop_have hold the item id in column 0 and the count in column 1; an item with no
    /// row counts as 0.
    /// </summary>
    static int 存量(string 物品) { List<string> r = Mainload.Prop_have.FirstOrDefault(p => p[0] == 物品); return r == null ? 0 : int.Parse(r[1]); }

    /// <summary>
    /// Reads the panel's private cost field through Harmony's Traverse.
    /// </summary>
    static int 民居花费(H_MinJuPanelA 面板) { return Traverse.Create(面板).Field("BuyMunjuCost").GetValue<int>(); }

    /// <summary>Edits the config file (pairs of old, new text) and restarts the plug-in on it.</summary>
    void 改配置(params string[] 对)
    {
        string 路径 = Path.Combine(根目录, "BepInEx", "config", "cn.quasatia.zongcaidan.cfg"), 文 = File.ReadAllText(路径);
        // Every old text must be in the file, so a changed default fails here instead of silently
        // leaving the config unchanged.
        for (int i = 0; i < 对.Length; i += 2) { Assert.Contains(对[i], 文); 文 = 文.Replace(对[i], 对[i + 1]); }
        File.WriteAllText(路径, 文);
        // The restart makes the plug-in read the edited file.
        重启插件();
    }

    [Fact]
    public void J32_读档_补上缺的常用分辨率_只在头一次()
    {
        // The host loaded the save before the plug-in patched: this load is taken as the process's first, whatever ran before.
        AccessTools.Field(typeof(ZongCaiDan).Assembly.GetType("CybeRix.补丁_更多分辨率"), "已加").SetValue(null, false);
        Mainload.LoadData();
        List<string> 表 = Mainload.AllFenBData.Select(d => d[0] + "x" + d[1]).ToList();
        Assert.Equal(13, 表.Count);   // the game's 3 + the 10 common ones it lacks (1280x720, 1920x1080 it has)
        Assert.Equal(表.Count, 表.Distinct().Count());
        // The game's three entries keep their order, and the added ones follow, starting with
        // 1024x768.
        Assert.Equal(new[] { "800x600", "1280x720", "1920x1080", "1024x768" }, 表.Take(4));
        Assert.Contains("3840x2160", 表);
        Mainload.LoadData();
        // A second load rebuilds the game's list, and the patch adds nothing this time.
        Assert.Equal(3, Mainload.AllFenBData.Count);
    }

    [Fact]
    public void J33_设置面板_分辨率下拉按全表重建_选中SetData2_越界留游戏的()
    {
        Mainload.AllFenBData.Add(new List<int> { 2560, 1440 });
        Mainload.AllFenBData.Add(new List<int> { 3840, 2160 });
        // Index 4 points past the game's three entries into the added 3840 × 2160.
        Mainload.SetData[2] = 4;
        Dropdown 下拉 = 节点(开<SetPanel>(), "FenB/AllClass").GetComponent<Dropdown>();
        Assert.Equal(new[] { "800 × 600", "1280 × 720", "1920 × 1080", "2560 × 1440", "3840 × 2160" }, 下拉.options.Select(o => o.text));
        Assert.Equal(4, 下拉.value);
        // Index 7 lies past all five entries, so the dropdown keeps the game's own choice, 0 here.
        Mainload.SetData[2] = 7;
        开<SetPanel>();
        Assert.Equal(5, 下拉.options.Count);
        Assert.Equal(0, 下拉.value);
    }

    [Fact]
    public void J34_读设置_游戏表外的分辨率序号保留_全表外照游戏归零()
    {
        // With three added rows the full list has 6 entries, so 5 is the last valid index and 6 is
        // out of range.
        for (int i = 0; i < 3; i++) Mainload.AllFenBData.Add(new List<int> { 2560, 1080 + i });
        Mainload.SetData[2] = 5;
        SaveData.SaveSetData();
        Mainload.SetData[2] = 0;
        SaveData.ReadSetData();
        Assert.Equal(5, Mainload.SetData[2]);
        Mainload.SetData[2] = 6;
        SaveData.SaveSetData();
        SaveData.ReadSetData();
        Assert.Equal(0, Mainload.SetData[2]);
    }

    [Fact]
    public void J35_城市换年_人口乘城与封地倍率_民怨乘本城倍率()
    {
        打开页("城市");
        输入("1", "2"); 点("应用");            // population, every city ×2
        输入("1", "3"); 点("应用", 1);         // discontent, 长安 ×3
        打开页("封地");
        输入("1", "1.5", 2); 点("应用", 3);    // population of fief 1 (长安's) ×1.5
        // Multipliers scale the game's yearly change, not the total: 长安 8000 + 560·2·1.5 = 9680
        // and discontent 10 + 1·3 = 13; 洛阳 9000 + 603·2 = 10206 and 13 + 1 = 14.
        年.YearChange();
        List<string> 长安 = Mainload.CityData_now[0][0], 洛阳 = Mainload.CityData_now[1][0];
        // The game alone: 长安 8000 +560, discontent 10 +1; 洛阳 (fief 2) 9000 +603, discontent 13 +1.
        Assert.Equal("9680", 长安[7]);
        Assert.Equal("13", 长安[8]);
        Assert.Equal("10206", 洛阳[7]);
        Assert.Equal("14", 洛阳[8]);
        // Each saved entry is city index=population multiplier:discontent multiplier.
        Assert.Contains("人口民怨倍率保存 = 0=2:3;1=2:1", 配置文件);
        Assert.Contains("人口倍率保存 = 1=1.5", 配置文件);
    }

    [Fact]
    public void 规则_城市换年_人口封顶与下限1_民怨钳100_后面倍率1的城不沾前城()
    {
        改配置("人口民怨倍率保存 = \n", "人口民怨倍率保存 = 1=1000:1;2=2:3\n");
        List<string> 洛阳 = Mainload.CityData_now[1][0], 汴梁 = Mainload.CityData_now[2][0];
        洛阳[7] = "1000"; 洛阳[8] = "100"; 洛阳[11] = "0";
        汴梁[7] = "45000"; 汴梁[8] = "13";
        年.YearChange();
        // 洛阳: the game's −80 ×1000 stops at 1.
        Assert.Equal("1", 洛阳[7]);
        // 汴梁: +3015 ×2 passes CityRenNum_Max(300, the game's new discontent 18); discontent +5 ×3,
        // once: the ×1 cities after it do not apply its change again.
        Assert.Equal("48200", 汴梁[7]);
        Assert.Equal("28", 汴梁[8]);
        汴梁[8] = "97";
        年.YearChange();
        // Discontent +3 ×3 = 106 → 100; the game's fall of population (−7900) is doubled too.
        Assert.Equal("100", 汴梁[8]);
        // 48200 − 7900·2 = 32400.
        Assert.Equal("32400", 汴梁[7]);
    }

    [Fact]
    public void J36_建造后0点6秒_商铺街跑商铺例程_府邸跑自动伺候_农庄跑升级()
    {
        GameScene.OpenBuildPanel();
        List<string> 住宅 = Mainload.BuildInto_m[0];
        // Street first: the 2-second timers fall while the farm's wait runs, where they do nothing.
        string[] 场景 = { "S|0", "M|0", "Z|1|0" }, 建筑 = { "6", "2", "11" }, 满级 = { "10", "10", "5" };
        for (int i = 0; i < 3; i++)
        {
            GameScene.EnterScene(场景[i]);
            Mainload.BuildID_CreatNow = 建筑[i];
            // The mansion build raised the allowance to 5; setting it back to 3 lets the farm
            // build show it stays put.
            if (i == 2) 住宅[4] = "3";
            Player.Click(960, 300); 帧();
            List<List<string>> 行 = new[] { Mainload.BuildInto_s, Mainload.BuildInto_m, Mainload.BuildInto_z }[i];
            List<string> 新 = 行[行.Count - 1];
            Assert.Equal(建筑[i], 新[1]);
            // At 0.4 s the 0.6-second delay has not passed, so the level is still 1; by 0.8 s the
            // routine has run and the level is at its maximum.
            秒(0.4f);
            Assert.Equal("1", 新[2]);
            Assert.Equal("3", 住宅[4]);
            秒(0.4f);
            Assert.Equal(满级[i], 新[2]);
            // 自动伺候 (allowance to 5) runs after a mansion build only.
            Assert.Equal(i == 1 ? "5" : "3", 住宅[4]);
        }
        // Row 3 is the shop built in the loop.
        Assert.Equal("20", Mainload.BuildInto_s[3][3]);   // the new shop staffed too
        Assert.Empty(Player.Errors);
    }

    [Fact]
    public void J37_商铺营收_重算不溢出_自家铺乘费率_面板显示真值()
    {
        GameScene.EnterScene("S|0");
        List<string> 铺 = Mainload.BuildInto_s[1];
        铺[2] = "1000000"; 铺[9] = "2000000000";
        // (10 + 1000000 + 4)·2.1·230·3 − 4·30: past int inside the game's arithmetic.
        Assert.Equal(1449020166, FormulaData.GetShopLiRun(0, 1));
        Mainload.BuildIndex_click = 1;
        ShopPanelA 面板 = 开<ShopPanelA>();
        // 34.49亿 is about 3.449 billion, more than an int holds.
        Assert.Equal("营收：34.49亿", 字(面板, "Coins/Num"));
        Mainload.SetData[4] = 1;
        开<ShopPanelA>();
        Assert.Equal("Revenue: 3.45B", 字(面板, "Coins/Num"));
        // Rate 200 % from the 商铺 page: the player's shop (row 0, 14450) doubles, another's (row 2) does not.
        打开页("商铺");
        输入("100", "200"); 点("应用");
        // 14450 doubles to 28900, while row 2 stays at 12538.
        Assert.Equal(28900, FormulaData.GetShopLiRun(0, 0));
        Assert.Equal(12538, FormulaData.GetShopLiRun(0, 2));
        Mainload.Fudi_now[0][8] = "1000";                 // the mansions' bonus stops at +100 %, as the game's
        Assert.Equal(30280, FormulaData.GetShopLiRun(0, 0));
    }

    [Fact]
    public void 规则_钳到int两端_商铺营收与费率_封地税收_农户上限()
    {
        改配置("营收费率百分比 = 100", "营收费率百分比 = 200", "住房倍率 = 1", "住房倍率 = 2");
        Mainload.BuildInto_s[1][2] = "1000000";          // own shop: 1449020166 × 2
        // 1449020166·2 = 2898040332 is past int.MaxValue.
        Assert.Equal(int.MaxValue, FormulaData.GetShopLiRun(0, 1));
        List<string> 他铺 = Mainload.BuildInto_s[2];     // not the player's: no rate
        他铺[2] = "3000000";
        // Another house's shop gets no rate, yet level 3000000 alone overflows.
        Assert.Equal(int.MaxValue, FormulaData.GetShopLiRun(0, 2));
        他铺[2] = "2"; 他铺[3] = "3"; 他铺[8] = "1000000000";
        // An overflow downward clamps to int.MinValue.
        Assert.Equal(int.MinValue, FormulaData.GetShopLiRun(0, 2));
        Mainload.Fengdi_now[1][2] = "-100|0|0";
        // A negative tax rate gives 0.
        Assert.Equal(0, FormulaData.FengdiGetCoins(1, 10, 50f, 0f));
        Mainload.BuildInto_z[3][2] = "400000000";         // farmhouse: 5 × 4e8, × 2
        // 5·400000000 = 2e9, doubled by the housing rate of 2 to 4e9, which is past int.
        Assert.Equal(int.MaxValue, FormulaData.NongNum_NongRoom());
    }

    [Fact]
    public void J38_大数_顶栏与NumShow用万亿兆_英文用KMB()
    {
        Transform 顶栏 = GameScene.Canvas.Find("MainUI_RTopUI");
        帧();
        // 亿 is 10^8 and 兆 is 10^12, so 3.5e9 shows as 35.00亿; the English mode uses K, M and B.
        Assert.Equal("35.00亿", 字(顶栏, "Coins"));
        Assert.Equal("200", 字(顶栏, "Golds"));
        Assert.Equal("5", 字(顶栏, "MenkeNum"));
        Assert.Equal("1.23亿", FormulaData.NumShow(123456789));
        Assert.Equal("1.50兆", FormulaData.NumShow(1500000000000));
        // 京 is 10^16.
        Assert.Equal("2.00京", FormulaData.NumShow(20000000000000000));
        Mainload.SetData[4] = 1;
        Mainload.CGNum[1] = "25000";
        帧();
        Assert.Equal("3.50B", 字(顶栏, "Coins"));
        Assert.Equal("25.00K", 字(顶栏, "Golds"));
        Assert.Equal("123.46M", FormulaData.NumShow(123456789));
    }

    [Fact]
    public void 规则_Text赋值_六位以上且过万的数改写_名含Num的节点和其余不动()
    {
        Text 字甲 = new GameObject("Coins").AddComponent<Text>(), 字乙 = new GameObject("CoinsNum").AddComponent<Text>();
        字甲.text = "1234567";
        // 1234567 / 10^4 = 123.4567, shown as 123.46万.
        Assert.Equal("123.46万", 字甲.text);
        字甲.text = "-12345";
        // The minus sign counts toward the six characters.
        Assert.Equal("-1.23万", 字甲.text);
        // These stay as they are: five characters; six characters but under ten thousand; not a
        // number; and a value past the range of long.
        foreach (string 原 in new[] { "12345", "009999", "12 3456", "99999999999999999999" })
        {
            字甲.text = 原;
            Assert.Equal(原, 字甲.text);
        }
        字乙.text = "1234567";
        // A node whose name contains Num is never rewritten.
        Assert.Equal("1234567", 字乙.text);
        Mainload.SetData[4] = 1;
        字甲.text = "1234567";
        Assert.Equal("1.23M", 字甲.text);
    }

    [Fact]
    public void J39_民居_真价过int时花费钳到上限_显示真价()
    {
        GameScene.EnterScene("C|0");
        Mainload.BuildIndex_click = 0;                    // house 0, base 5000000
        // 5000000·1001 = 5005000000, past int, so the cost clamps while the text shows 50.05亿.
        Mainload.CityData_now[0][0][10] = "1000000";      // FangziPrice 100100 %
        H_MinJuPanelA 面板 = 开<H_MinJuPanelA>();
        Assert.Equal(int.MaxValue, 民居花费(面板));
        Assert.Equal("50.05亿", 字(面板, "0/BuyBT/Coins/Num"));
        Assert.Equal("50.05亿）", 字(面板, "1/SelectB/Coins/Num"));
    }

    [Fact]
    public void 规则_民居_未过int或算不出真价时花费与文字照游戏()
    {
        GameScene.EnterScene("C|0");
        Mainload.BuildIndex_click = 0;                    // 5000000 × 140 %
        H_MinJuPanelA 面板 = 开<H_MinJuPanelA>();
        // 5000000·1.4 = 7000000, shown as 700.00万.
        Assert.Equal(7000000, 民居花费(面板));
        Assert.Equal("700.00万", 字(面板, "0/BuyBT/Coins/Num"));
        // A scene id without its city: the plug-in gets NaN and leaves the game's result.
        Mainload.SceneID = "C";
        开<H_MinJuPanelA>();
        Assert.Equal(7000000, 民居花费(面板));
        // With no city, the text stays the game's unformatted number.
        Assert.Equal("7000000", 字(面板, "0/BuyBT/Coins/Num"));
        Assert.Equal("7000000）", 字(面板, "1/SelectB/Coins/Num"));
    }

    [Fact]
    public void J40_新生儿_不弹窗_下一帧借阅副食装备取名确认()
    {
        List<string> 宝宝 = Mainload.Member_now[4];
        GameObject 面板 = 开<Event_1_PanelA>().gameObject;
        // The name is still null until a frame passes; after one frame the name, columns 19, 38
        // and 29 are set, the event is gone and the panel is closed.
        Assert.StartsWith("null|", 宝宝[4]);
        帧();
        Assert.Matches("^张..\\|", 宝宝[4]);
        Assert.Equal("1@0@0~0@0", 宝宝[19]);
        Assert.Equal("10|11|12", 宝宝[38]);
        Assert.Equal("1|3|5", 宝宝[29]);
        Assert.Empty(Mainload.Event_now);
        Assert.False(面板.activeSelf);
    }

    [Fact]
    public void J40_新生儿_弹窗时等0点5秒配好_自动确定关就停_开则再等0点7秒取名确认()
    {
        打开页("府邸");
        // Both toggles are turned off, so the panel stays open and waits.
        点(" 不弹窗"); 点(" 自动确定");
        List<string> 宝宝 = Mainload.Member_now[4];
        GameObject 面板 = 开<Event_1_PanelA>().gameObject;
        秒(0.3f);
        // At 0.3 s the 0.5-second wait has not yet run; by 0.7 s it has.
        Assert.Equal("null", 宝宝[38]);
        秒(0.4f);
        Assert.Equal("10|11|12", 宝宝[38]);
        秒(1f);
        // With auto-confirm off, nothing is named or confirmed even a second later.
        Assert.StartsWith("null|", 宝宝[4]);
        Assert.Single(Mainload.Event_now);
        点(" 自动确定");
        开<Event_1_PanelA>();
        秒(0.8f);
        // Auto-confirm is on again: 0.5 + 0.7 = 1.2 s is needed, so 0.8 s is too early and 1.6 s
        // is enough.
        Assert.StartsWith("null|", 宝宝[4]);
        秒(0.8f);
        Assert.Matches("^张..\\|", 宝宝[4]);
        Assert.Empty(Mainload.Event_now);
        Assert.False(面板.activeSelf);
    }

    [Fact]
    public void J42_门客换年_永远20岁_不换年不动_关了照常长()
    {
        年.YearChange();
        // Staying 20 is on by default, so a year sets every retainer's age to 20.
        Assert.All(Mainload.MenKe_Now, k => Assert.Equal("20", k[3]));
        Mainload.MenKe_Now[0][3] = "28";
        // This update without a year change leaves the age untouched.
        年.updateMenkeData(false, 0);
        Assert.Equal("28", Mainload.MenKe_Now[0][3]);
        打开页("门客");
        点(" 门客永远 20 岁");
        年.YearChange();
        // Once it is off, ages grow as usual: 28 → 29 and 20 → 21.
        Assert.Equal("29", Mainload.MenKe_Now[0][3]);
        Assert.Equal("21", Mainload.MenKe_Now[1][3]);
    }

    [Fact]
    public void J43_农场_农户上限乘住房倍率_新买农庄农户从零()
    {
        Assert.Equal(10, FormulaData.NongNum_NongRoom());  // one farmhouse: 5 × level 2
        打开页("农场");
        输入("1", "2.5", 1); 点("应用");
        // 10·2.5 = 25.
        Assert.Equal(25, FormulaData.NongNum_NongRoom());
        FormulaData.CreatNewNongZOutFengdi();
        List<List<string>> 庄 = Mainload.NongZ_now[0];
        Assert.Equal(2, 庄.Count);
        // The new farm starts at "0|0|0", and the first farm keeps its own value.
        Assert.Equal("0|0|0", 庄[1][24]);
        Assert.Equal("1|1|0", 庄[0][24]);
    }

    [Fact]
    public void J44_封地_税率滑条不截断_税收按double算钳到int上限()
    {
        Mainload.Fengdi_now[1][2] = "500|300|200";
        FengdiPanelA 面板 = 开<FengdiPanelA>();
        // The sliders hold 500, 300 and 200 without truncation.
        Assert.Equal(new[] { 500f, 300f, 200f }, new[] { "TaxA", "TaxB", "TaxC" }.Select(n => 节点(面板, "AllTaxBili/" + n + "/Slider").GetComponent<Slider>().value));
        // 50·1000·5 + 200·50·3 + 10·2000·2
        Assert.Equal(320000, FormulaData.FengdiGetCoins(1, 200, 50f, 10f));
        Mainload.Fengdi_now[1][2] = "1000000|1000000|1000000";
        Assert.Equal(int.MaxValue, FormulaData.FengdiGetCoins(1, 1000, 100f, 100f));
        // A second argument of 0 gives 0.
        Assert.Equal(0, FormulaData.FengdiGetCoins(1, 0, 100f, 100f));
    }

    [Fact]
    public void J45_换年_50岁以上先吃72号丹加20_没了吃68号加5()
    {
        List<string> 敬 = Mainload.Member_now[0], 婉 = Mainload.Member_now[1];   // 52 and 48
        // The feature is off, so 敬 at 52 keeps 70 and the pill stays in stock.
        年.updateMemberNowData(true, 0);                  // off by default
        Assert.Equal("70", 敬[4].Split('|')[5]);
        Assert.Equal(1, 存量("72"));
        打开页("角色");
        点(" 自动吃长寿丹");
        年.YearChange();
        // Pill 72 adds 20: 70 → 90, and its stock goes from 1 to 0.
        Assert.Equal("90", 敬[4].Split('|')[5]);
        Assert.Equal(0, 存量("72"));
        年.updateMemberNowData(false, 0);
        // This update does not eat pill 68; the next year does, adding 5 (90 → 95) and leaving 2.
        Assert.Equal(3, 存量("68"));
        年.YearChange();
        Assert.Equal("95", 敬[4].Split('|')[5]);
        Assert.Equal(2, 存量("68"));
        Assert.Equal("72", 婉[4].Split('|')[5]);          // 48, then 49: none
    }

    [Fact]
    public void J46_菜田_父序号超出BuildInto_z时跳过刷新()
    {
        GameScene.EnterScene("Z|1|0");
        CaiTianShow 菜 = 节点(Object.FindObjectOfType<PerBackMapScene>(), "BuildShow/0/CaiTian").GetComponent<CaiTianShow>();
        // The field shown for build 0 is row 0 of BuildInto_z itself.
        Assert.Same(Mainload.BuildInto_z[0], 菜.Field);
        List<string> 旧 = 菜.Field;
        Mainload.BuildInto_z = new List<List<string>>();  // a farm without fields
        // With no row at that index, the refresh is skipped and the old row is kept.
        菜.UpdateData();
        Assert.Same(旧, 菜.Field);
        List<string> 新 = new List<string>(旧);
        Mainload.BuildInto_z.Add(新);
        菜.UpdateData();
        // Once a row exists at that index, the refresh picks it up.
        Assert.Same(新, 菜.Field);
    }
}
