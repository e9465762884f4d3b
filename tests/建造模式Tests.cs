// Tests of build mode (J24..J31): the toolbar over the game's build panel, box selection, delete, copy/paste, move, clearing, exit, labels, and holding back the game's handlers.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class 建造模式Tests : 宿主
{
    static Transform 地图 { get { return Object.FindObjectOfType<PerBackMapScene>().transform; } }

    /// <summary>The visual of a row on the map, or null.</summary>
    static Transform 视觉(string 类, int 行)
    {
        foreach (string n in new[] { "BuildShow", "BuildShop", "BuildCity" })
            foreach (Transform c in 子(地图.Find(n)))
                if (c.gameObject.name == 行.ToString() && c.GetComponent<PerBuildScene>().BuildBigClass == 类) return c;
        return null;
    }

    static List<Transform> 子(Transform t) { var l = new List<Transform>(); for (int i = 0; i < t.childCount; i++) l.Add(t.GetChild(i)); return l; }

    /// <summary>GUI point (y down) of a world point.</summary>
    static Vector2 屏(Vector3 世界) { Vector3 s = Camera.main.WorldToScreenPoint(世界); return new Vector2(s.x, Screen.height - s.y); }
    static Vector2 屏(string 类, int 行) { return 屏(视觉(类, 行).position); }
    static Vector2 格(int a, int b) { return 屏(地图.position + FormulaData.GetBuildPosi(a, b)); }

    static Rect 工具条 { get { return Player.Drawn.First(d => d.Kind == "texture" && d.Rect.width == 856f).Rect; } }

    /// <summary>A left drag of a box 30 px around the points, started at a corner off the toolbar.</summary>
    static void 框住(EventModifiers 键, params Vector2[] 点)
    {
        Rect r = Rect.MinMaxRect(点.Min(p => p.x) - 30f, 点.Min(p => p.y) - 30f, 点.Max(p => p.x) + 30f, 点.Max(p => p.y) + 30f);
        Vector2[] 角 = { new Vector2(r.xMin, r.yMin), new Vector2(r.xMax, r.yMax), new Vector2(r.xMax, r.yMin), new Vector2(r.xMin, r.yMax) };
        int i = System.Array.FindIndex(角, c => !工具条.Contains(c));
        Player.Drag(角[i], 角[i ^ 1], 0, 键); 帧();
    }

    static void 开建造(string 场景 = "M|0") { if (场景 != Mainload.SceneID) GameScene.EnterScene(场景); GameScene.OpenBuildPanel(); 帧(); }

    static string[] 编号(List<List<string>> 表) { return 表.Select(r => r[0]).ToArray(); }

    [Fact]
    public void J24_框选_工具条_拖框选中_Shift追加_清空选择()
    {
        Assert.False(画着("框选"));
        开建造("S|0");
        Assert.True(画着("框选：开"), Player.Dump());
        // Centred 10 px above the build panel's top (its PanelA: centre 960|200, 1200 × 360, so GUI top 700).
        Assert.Equal(960f, 工具条.center.x);
        Assert.Equal(690f, 工具条.yMax);
        Assert.False(Player.Find("删除选中(0)").Enabled);
        // Shop street: shops (BuildShop) and city buildings (BuildCity) both selectable.
        框住(EventModifiers.None, 屏("S", 0), 屏("S", 2));
        Assert.NotNull(Player.Find("删除选中(2)"));
        框住(EventModifiers.Shift, 屏("C", 1));
        Assert.NotNull(Player.Find("删除选中(3)"));
        Assert.True(画着("已选 3 座（本次新选 1）"));
        框住(EventModifiers.None, 屏("S", 1));
        Assert.NotNull(Player.Find("删除选中(1)"));
        点("清空选择");
        Assert.NotNull(Player.Find("删除选中(0)"));
        点("框选：开");
        Assert.True(画着("框选：关"));
        框住(EventModifiers.None, 屏("S", 1));
        Assert.NotNull(Player.Find("删除选中(0)"));
        Assert.Empty(Player.Errors);
    }

    [Fact]
    public void J25_删除选中_倒序删行_跳过有人住的_重画后按新行号再删再挪()
    {
        开建造();
        // A right drag lifts the map clear of the toolbar. 正房 101 (row 0) is lived in: kept.
        Player.Drag(new Vector2(1000, 600), new Vector2(1000, 450), 1); 帧();
        框住(EventModifiers.None, 屏("M", 1));
        框住(EventModifiers.Shift, 屏("M", 4));
        框住(EventModifiers.Shift, 屏("M", 0));
        Player.Press(KeyCode.Delete); 帧(2);
        Assert.Equal(new[] { "101", "103", "104", "106" }, 编号(Mainload.BuildInto_m));
        Assert.Equal(new[] { "0", "1", "2", "3" }, 子(地图.Find("BuildShow")).Select(t => t.gameObject.name).ToArray());
        Assert.Equal("500001600", Mainload.CGNum[0]);
        Assert.True(画着("已拆 2 座，跳过 1 座（有人居住/使用中）"));
        // Same session: the boxed 厢房 (now row 1) goes, then the boxed 库房 (now row 1) moves.
        框住(EventModifiers.None, 屏("M", 1));
        点("删除选中(1)"); 帧();
        Assert.Equal(new[] { "101", "104", "106" }, 编号(Mainload.BuildInto_m));
        框住(EventModifiers.None, 屏("M", 1));
        Vector2 到 = 格(8, 14);
        Player.Click(到.x, 到.y, 0, EventModifiers.Alt); 帧();
        Assert.Equal("8|14", Mainload.BuildInto_m[1][5]);
        Assert.True((屏("M", 1) - 到).sqrMagnitude < 1f);

        // Farm scene through the button: Z rows named by their row, not by the field.
        开建造("Z|1|0");
        框住(EventModifiers.None, 屏("Z", 1), 屏("Z", 3));
        点("删除选中(2)");
        Assert.Equal(new[] { "201", "203" }, 编号(Mainload.BuildInto_z));
        Assert.Null(视觉("Z", 1));
        Assert.Null(视觉("Z", 3));
        Assert.Single(Mainload.BuildInto_l);
    }

    [Fact]
    public void J26_复制粘贴_预览跟着鼠标_左键按格放下并扣价_空格结束()
    {
        开建造();
        框住(EventModifiers.None, 屏("M", 2), 屏("M", 5));
        Player.Press(KeyCode.C, EventModifiers.Control); 帧();
        Assert.True(画着("剪贴板 2 座"));
        Player.Press(KeyCode.V, EventModifiers.Control); 帧();
        Assert.True(画着("粘贴中…"));
        Vector2 点处 = 格(10, 20);
        Player.MoveMouse(点处.x, 点处.y); 帧();
        Transform 预览 = 地图.Find("框选粘贴预览根");
        Assert.Equal(2, 预览.childCount);
        Assert.True((屏(预览.GetChild(0).position) - 点处).sqrMagnitude < 1f);
        Assert.True((屏(预览.GetChild(1).position) - 格(14, 26)).sqrMagnitude < 1f);
        Assert.True(画着("左键放下 2 座"));

        Player.Click(点处.x, 点处.y); 帧();
        // The first copy lands on the clicked cell, the other keeps its offset (16|12 → 20|18 is +4|+6); both prices paid.
        Assert.Equal(8, Mainload.BuildInto_m.Count);
        Assert.Equal(new[] { "2", "10|20" }, new[] { Mainload.BuildInto_m[6][1], Mainload.BuildInto_m[6][5] });
        Assert.Equal(new[] { "5", "14|26" }, new[] { Mainload.BuildInto_m[7][1], Mainload.BuildInto_m[7][5] });
        Assert.Equal(new[] { "499996200", "199" }, new[] { Mainload.CGNum[0], Mainload.CGNum[1] });
        Assert.True((屏("M", 6) - 点处).sqrMagnitude < 1f);
        Assert.True(画着("已粘贴 2 座，扣了 3800 钱"));

        // Still pending: a second click places another batch; Space then ends it.
        Vector2 再 = 格(8, 16);
        Player.Click(再.x, 再.y); 帧();
        Assert.Equal("8|16", Mainload.BuildInto_m[8][5]);
        Player.Press(KeyCode.Space); 帧();
        Assert.True(画着("粘贴(2)"));
        Assert.Null(地图.Find("框选粘贴预览根"));
        Player.Click(点处.x, 点处.y); 帧();
        Assert.Equal(10, Mainload.BuildInto_m.Count);
    }

    [Fact]
    public void J27_Alt左键_把唯一选中的建筑挪到点的格()
    {
        开建造();
        框住(EventModifiers.None, 屏("M", 4));
        Vector2 到 = 格(8, 14);
        Player.Click(到.x, 到.y, 0, EventModifiers.Alt); 帧();
        Assert.Equal("8|14", Mainload.BuildInto_m[4][5]);
        Assert.True((屏("M", 4) - 到).sqrMagnitude < 1f);
        Assert.Equal(8, 视觉("M", 4).GetComponent<PerBuildScene>().PosiA);

        // Two selected: refused with the hint.
        框住(EventModifiers.Shift, 屏("M", 2));
        Vector2 别处 = 格(10, 12);
        Player.Click(别处.x, 别处.y, 0, EventModifiers.Alt); 帧();
        Assert.Equal("8|14", Mainload.BuildInto_m[4][5]);
        Assert.Equal("16|12", Mainload.BuildInto_m[2][5]);
        Assert.True(画着("先框选一座建筑（只选一座）再 Alt+左键移动"));
    }

    [Fact]
    public void J28_清空本场景_府邸跳过有人住的_农庄连墓地_商铺街不可用()
    {
        开建造();
        点("清空本场景");
        Assert.Equal(new[] { "101", "106" }, 编号(Mainload.BuildInto_m));
        Assert.True(画着("本场景已清空 4 座，跳过 2 座（有人居住/使用中）；剩余 2 座"));
        帧();
        Assert.Equal(2, 地图.Find("BuildShow").childCount);

        开建造("Z|1|0");
        点("清空本场景");
        Assert.Empty(Mainload.BuildInto_z);
        Assert.Empty(Mainload.BuildInto_l);

        开建造("S|0");
        Assert.False(Player.Find("清空本场景").Enabled);
        点("清空本场景");
        Assert.Equal(3, Mainload.BuildInto_s.Count);
        Assert.Equal(2, Mainload.BuildInto_c.Count);
    }

    [Fact]
    public void J29_右键单击退出建造_Ctrl右键拖转镜头_关面板转回()
    {
        开建造();
        Player.Drag(new Vector2(1000, 900), new Vector2(1100, 900), 1, EventModifiers.Control); 帧();
        Assert.Equal(-40f, Camera.main.transform.rotation.eulerAngles.z, 3);
        Assert.Equal(new Vector3(0f, 0f, -10f), Camera.main.transform.localPosition);
        Assert.True(Mainload.isBuildPanelOpen);
        GameScene.CloseBuildPanel(); 帧();
        Assert.Equal(0f, Camera.main.transform.rotation.eulerAngles.z);

        开建造();
        Mainload.BuildID_CreatNow = "1"; Mainload.isBuildEdit = true; Mainload.EditBuildShiliID = "M|2";
        Player.Drag(new Vector2(1000, 900), new Vector2(900, 900), 1, EventModifiers.Control); 帧();
        Player.Click(1000, 900, 1); 帧();
        Assert.False(Mainload.isBuildPanelOpen || Mainload.isBuildMode || Mainload.isBuildEdit);
        Assert.Equal("null", Mainload.BuildID_CreatNow);
        Assert.Equal("null", Mainload.EditBuildShiliID);
        Assert.False(画着("框选"));
        Assert.Equal(0f, Camera.main.transform.rotation.eulerAngles.z);
    }

    [Fact]
    public void J30_建筑编号标签_菜单关着时标在建筑上()
    {
        帧();
        var 期望 = new[] { ("正房1", 0), ("正房2", 1), ("厢房1", 2), ("库房1", 3), ("马厩1", 4) };
        foreach (var (文, 行) in 期望) Assert.True(Player.Find(文).Rect.Contains(屏("M", 行)), 文 + "：\n" + Player.Dump());
        Assert.False(画着("藏书阁"));
        Player.Press(KeyCode.Insert); 帧();
        Assert.False(画着("正房1"));
        Player.Press(KeyCode.Insert); 帧();
        Assert.True(画着("正房1"));

        GameScene.EnterScene("Z|1|0"); 帧();
        Assert.True(Player.Find("仓库1").Rect.Contains(屏("Z", 1)));
        Assert.True(Player.Find("马圈1").Rect.Contains(屏("Z", 2)));
        Assert.False(画着("农田") || 画着("农舍") || 画着("祖坟") || 画着("正房"));

        // A game panel over the map hides them, unless it is the build panel.
        Mainload.isShowPanel = true; 帧();
        Assert.False(画着("仓库1"));
        GameScene.OpenBuildPanel(); 帧();
        Assert.True(画着("仓库1"));
    }

    [Fact]
    public void J31_框选粘贴时拦住游戏的镜头_放置_移动和空格()
    {
        开建造();
        Vector3 镜头 = Camera.main.transform.localPosition;
        Vector2 空地 = 格(22, 16);
        // Selecting: a left drag neither pans the camera nor places the building being built.
        Mainload.BuildID_CreatNow = "1";
        Player.Drag(空地, 空地 + new Vector2(60, 40)); 帧();
        Assert.Equal(镜头, Camera.main.transform.localPosition);
        Assert.Equal(6, Mainload.BuildInto_m.Count);
        // A right drag still pans.
        Player.Drag(空地, 空地 + new Vector2(50, 0), 1); 帧();
        Assert.NotEqual(镜头, Camera.main.transform.localPosition);
        Assert.True(Mainload.isBuildPanelOpen);
        Mainload.BuildID_CreatNow = "null";

        // Moving the edited building: held back unless FastKey[3] (LeftShift) is held.
        Mainload.isBuildEdit = true; Mainload.EditBuildShiliID = "M|4";
        Vector2 到 = 格(12, 22);
        Player.Drag(屏("M", 4), 到); 帧();
        Assert.Equal("20|12", Mainload.BuildInto_m[4][5]);
        Player.Hold(KeyCode.LeftShift);
        Player.Drag(屏("M", 4), 到); 帧();
        Player.Release(KeyCode.LeftShift);
        Assert.Equal("12|22", Mainload.BuildInto_m[4][5]);

        // Pasting: Space neither pauses, nor turns the new building, nor flips the edited one; it ends the paste.
        框住(EventModifiers.None, 屏("M", 2));
        Player.Press(KeyCode.C, EventModifiers.Control); 帧();
        Player.Press(KeyCode.V, EventModifiers.Control); 帧();
        int 方向 = ZhuanFastKey.Dir;
        Player.Press(KeyCode.Space); 帧();
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(方向, ZhuanFastKey.Dir);
        Assert.Equal("0", Mainload.BuildInto_m[4][6]);
        Assert.True(画着("粘贴(1)"));
        // Afterwards Space is the game's again.
        Player.Press(KeyCode.Space); 帧();
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(1 - 方向, ZhuanFastKey.Dir);
        Assert.Equal("1", Mainload.BuildInto_m[4][6]);
        ZhuanFastKey.Dir = 方向;

        // Pasting switched 框选 off: a left drag moves the edited building without Shift, or else pans the camera.
        Assert.True(画着("框选：关"));
        Player.Drag(屏("M", 4), 格(10, 22)); 帧();
        Assert.Equal("10|22", Mainload.BuildInto_m[4][5]);
        Mainload.isBuildEdit = false;
        镜头 = Camera.main.transform.localPosition;
        Player.Drag(空地, 空地 + new Vector2(60, 40)); 帧();
        Assert.NotEqual(镜头, Camera.main.transform.localPosition);
        // Over the toolbar the camera is kept still.
        镜头 = Camera.main.transform.localPosition;
        Player.Drag(工具条.center + new Vector2(300, 20), 工具条.center + new Vector2(380, 40)); 帧();
        Assert.Equal(镜头, Camera.main.transform.localPosition);
    }

    [Fact]
    public void 菜单开着时_窗口上的点按归菜单_不框选也不粘贴()
    {
        开建造();
        框住(EventModifiers.None, 屏("M", 2));
        Player.Press(KeyCode.C, EventModifiers.Control); 帧();
        Player.Press(KeyCode.Insert); 帧();
        点("城市");
        Assert.True(画着("城市修改"), Player.Dump());
        Player.Press(KeyCode.V, EventModifiers.Control); 帧();
        Assert.True(画着("粘贴中…"));
        Vector2 处 = Player.Find("家族").Rect.center;
        点("家族");
        Assert.True(画着("家族属性"));
        Assert.Equal(6, Mainload.BuildInto_m.Count);
        Assert.Equal("500000000", Mainload.CGNum[0]);
        // Closed, the same click is on the ground and pastes.
        Player.Press(KeyCode.Insert); 帧();
        Player.Click(处.x, 处.y); 帧();
        Assert.Equal(7, Mainload.BuildInto_m.Count);
    }

    [Fact]
    public void 门槛_左键6像素内算单击_右键10像素内算单击_Ctrl与粘贴中右键不退出()
    {
        开建造();
        框住(EventModifiers.None, 屏("M", 2), 屏("M", 3));
        Mainload.BuildID_CreatNow = "1";
        // A click on a toolbar button places nothing under it.
        点("复制");
        Assert.True(画着("剪贴板 2 座"));
        Assert.Equal(6, Mainload.BuildInto_m.Count);
        // 5 px: a click, so the game places its building and the selection stays.
        Vector2 空地 = 格(22, 16);
        Player.Drag(空地, 空地 + new Vector2(3, 4)); 帧();
        Assert.Equal(7, Mainload.BuildInto_m.Count);
        Assert.Equal("22|16", Mainload.BuildInto_m[6][5]);
        Assert.NotNull(Player.Find("删除选中(2)"));
        // 8 px: a box, which drops the selection and places nothing.
        Player.Drag(空地, 空地 + new Vector2(0, 8)); 帧();
        Assert.Equal(7, Mainload.BuildInto_m.Count);
        Assert.NotNull(Player.Find("删除选中(0)"));

        // Right button: Ctrl, a 12 px move and a pending paste keep build mode; a 9 px one ends it.
        Player.Click(1000, 900, 1, EventModifiers.Control); 帧();
        Player.Drag(new Vector2(1000, 900), new Vector2(1012, 900), 1); 帧();
        Player.Press(KeyCode.V, EventModifiers.Control); 帧();
        Player.Click(1000, 900, 1); 帧();
        Assert.True(Mainload.isBuildPanelOpen);
        Player.Press(KeyCode.Escape); 帧();
        Assert.True(画着("粘贴(2)"));
        Player.Drag(new Vector2(1000, 900), new Vector2(1009, 900), 1); 帧();
        Assert.False(Mainload.isBuildPanelOpen);
    }

    [Fact]
    public void 粘贴_钱或元宝不够整批拒绝_够了才放_放下的带类别()
    {
        开建造();
        框住(EventModifiers.None, 屏("M", 1));
        框住(EventModifiers.Shift, 屏("M", 5));
        点("复制");
        点("粘贴(2)");
        Assert.True(画着("粘贴中…"));
        Vector2 点处 = 格(10, 20);
        Mainload.CGNum[1] = "0";
        Player.Click(点处.x, 点处.y); 帧();
        Assert.True(画着("钱不够：这次粘贴要 5000 钱 + 1 元宝"), Player.Dump());
        Mainload.CGNum[0] = "4999"; Mainload.CGNum[1] = "1"; Mainload.CGNum[2] = "0";
        Player.Click(点处.x, 点处.y); 帧();
        Assert.Equal(6, Mainload.BuildInto_m.Count);
        Assert.Equal(new[] { "4999", "1", "0" }, Mainload.CGNum.ToArray());
        Assert.True(画着("粘贴中…"));
        Mainload.CGNum[0] = "6000";
        Player.Click(点处.x, 点处.y); 帧();
        Assert.Equal(new[] { "1000", "0", "0" }, Mainload.CGNum.ToArray());
        Assert.Equal(new[] { "1", "5" }, new[] { Mainload.BuildInto_m[6][1], Mainload.BuildInto_m[7][1] });
        // The pasted 正房 is a 正房 on the map: it gets its number.
        Player.Press(KeyCode.Escape); 帧();
        Assert.True(Player.Find("正房3").Rect.Contains(点处), Player.Dump());
    }

    [Fact]
    public void 换场景_丢掉选择和预览_剪贴板留着_放不下的类别不放()
    {
        开建造();
        框住(EventModifiers.None, 屏("M", 2), 屏("M", 3));
        Player.Press(KeyCode.C, EventModifiers.Control); 帧();
        Player.Press(KeyCode.V, EventModifiers.Control); 帧();
        Assert.NotNull(地图.Find("框选粘贴预览根"));
        GameScene.EnterScene("S|0"); 帧();
        Assert.NotNull(Player.Find("删除选中(0)"));
        Assert.Null(地图.Find("框选粘贴预览根"));
        Assert.True(画着("左键放下 0 座"));
        Player.Press(KeyCode.Delete); 帧();
        Assert.Equal(6, Mainload.BuildInto_m.Count);
        // Mansion buildings don't go on the shop street: nothing placed, the paste ends.
        Vector2 点处 = 格(10, 20);
        Player.Click(点处.x, 点处.y); 帧();
        Assert.Equal(3, Mainload.BuildInto_s.Count);
        Assert.True(画着("剪贴板里没有当前场景能放的建筑"));
        Assert.True(画着("粘贴(2)"));

        // Shops and city buildings copy and paste on the street, each into its own list and container.
        点("框选：关");
        框住(EventModifiers.None, 屏("S", 0), 屏("C", 0));
        Player.Press(KeyCode.C, EventModifiers.Control); 帧();
        Player.Press(KeyCode.V, EventModifiers.Control); 帧();
        Player.Click(点处.x, 点处.y); 帧();
        Assert.Equal("10|20", Mainload.BuildInto_s[3][4]);
        Assert.Equal("14|24", Mainload.BuildInto_c[2][3]);
        Assert.True((屏("S", 3) - 点处).sqrMagnitude < 1f);
        Assert.Equal("BuildCity", 视觉("C", 2).parent.gameObject.name);
    }
}
