// Tests of the start (J01), the menu window (J02) and the 2-second timers (J23).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using CybeRix;
using HarmonyLib;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class 启动与菜单Tests : 宿主
{
    [Fact]
    public void J01_启动_加载成功_写出配置_补丁全部应用()
    {
        Assert.True(日志有("加载成功"));
        string 配置 = 配置文件;
        Assert.Contains("[自动伺候]", 配置);
        Assert.Contains("营收费率百分比 = 100", 配置);
        Assert.Contains("菜单宽度B = 1200", 配置);
        var 补丁类 = typeof(ZongCaiDan).Assembly.GetTypes().Where(t => t.GetCustomAttributes(typeof(HarmonyPatch), false).Length > 0).ToList();
        Assert.Equal(37, 补丁类.Count);
        var 已挂 = new HashSet<System.Type>();
        foreach (MethodBase m in Harmony.GetAllPatchedMethods())
        {
            Patches 信息 = Harmony.GetPatchInfo(m);
            foreach (Patch p in 信息.Prefixes.Concat(信息.Postfixes))
                if (p.owner == "cn.quasatia.zongcaidan") 已挂.Add(p.PatchMethod.DeclaringType);
        }
        Assert.Equal(补丁类.OrderBy(t => t.Name), 已挂.OrderBy(t => t.Name));
    }

    [Fact]
    public void J02_菜单_Insert打开_侧栏换页_拖动窗口_Esc关闭()
    {
        Player.Press(KeyCode.Insert); 帧();
        Assert.True(Cursor.visible);
        Assert.False(EventSystem.current.enabled);
        var 标题 = new Dictionary<string, string> {
            { "开局", "开局属性修改" }, { "府邸", "府邸修改" }, { "商铺", "商铺修改" }, { "城市", "城市修改" }, { "门客", "门客修改" },
            { "画面", "画面设置" }, { "角色", "角色属性" }, { "家族", "家族属性" }, { "通用", "通用修改" }, { "农场", "农场修改（农庄）" },
            { "物品", "物品添加" }, { "库存", "库存修改（容量倍数）" }, { "封地", "封地修改" }, { "马匹", "马匹添加" }, { "赞助", "赞助作者" } };
        foreach (var kv in 标题) { 点(kv.Key); 帧(); Assert.True(画着(kv.Value), kv.Key + "：\n" + Player.Dump()); }

        // The window starts centred: 1200 × 900 on 1920 × 1080.
        点("开局"); 帧();
        Rect 前 = Player.Find("开局").Rect;
        Assert.Equal(372f, 前.x);
        // A press in a free area drags the window; one in an input field never does.
        Player.Drag(new Vector2(380, 900), new Vector2(480, 950)); 帧();
        Rect 后 = Player.Find("开局").Rect;
        Assert.Equal(前.x + 100f, 后.x);
        Assert.Equal(前.y + 50f, 后.y);
        Rect 框 = Player.Find("999").Rect;
        Player.Drag(框.center, 框.center + new Vector2(200, 100)); 帧();
        Assert.Equal(后.x, Player.Find("开局").Rect.x);

        Player.Press(KeyCode.Escape); 帧();
        Assert.False(画着("开局属性修改"));
        Assert.True(EventSystem.current.enabled);
        Player.Press(KeyCode.Escape); 帧();
        Assert.False(画着("开局属性修改"));
    }

    [Fact]
    public void J02_菜单_大小与背景透明度来自配置()
    {
        string 路径 = Path.Combine(根目录, "BepInEx", "config", "cn.quasatia.zongcaidan.cfg");
        File.WriteAllText(路径, File.ReadAllText(路径).Replace("菜单宽度B = 1200", "菜单宽度B = 5000").Replace("菜单高度B = 900", "菜单高度B = 600").Replace("菜单背景透明度 = 97", "菜单背景透明度 = 40"));
        重启插件();
        打开页("画面");
        // Width is clamped to 1600; the window is centred for its size.
        Assert.Contains(Player.Drawn, d => d.Kind == "texture" && d.Rect.width == 1600f && d.Rect.height == 600f && d.Rect.x == 160f);
        Assert.True(画着("40%"));
    }

    [Fact]
    public void J23_计时_每两秒运行打开的自动例程()
    {
        // 住宅 allowance is raised by 自动伺候 (on by default) in the mansion scene.
        List<string> 住宅 = Mainload.BuildInto_m.First(r => Mainload.AllBuilddata[int.Parse(r[1])][5] == "8");
        住宅[4] = "1";
        秒(1.5f);
        Assert.Equal("1", 住宅[4]);
        秒(0.6f);
        Assert.Equal("5", 住宅[4]);

        // In a city scene, the retainers' auto work runs once switched on in the 门客 page.
        GameScene.EnterScene("S|0");
        List<string> 空闲 = Mainload.MenKe_Now.First(r => r[10] == "0" && r[9].EndsWith("|null|null"));
        打开页("门客");
        点(" 空闲门客自动打工");
        Player.Press(KeyCode.Escape); 帧();
        秒(2.1f);
        Assert.Equal("17", 空闲[10]);
    }
}
