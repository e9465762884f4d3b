// Tests of the pages 开局 (J03), 府邸 and its 自动伺候 (J04, J05), 城市 (J08), the 门客 release panel (J10), 画面 (J11), 角色 (J12) and 家族 (J13).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using HarmonyLib;
using UnityEngine;
using Xunit;

/// <summary>
/// Drives the menu pages the way a player would: each test opens a page, enters values and presses
/// buttons, then checks three places. These are the game's Mainload tables, the saved config text
/// and the labels drawn on screen. Tests that restart the plugin show which settings survive a
/// restart. Switching scenes with GameScene.EnterScene shows how a page picks its target mansion or
/// city. The two static helpers call game code directly: one rereads the new-game screen's trait
/// points, the other runs a year change so yearly growth and locks can be observed.
/// </summary>
public class 菜单页面Tests : 宿主
{
    /// <summary>Opens the new-game screen as the game does and reads the trait points it ends with.</summary>
    static int 开局点数()
    {
        // Turning the UI off and back on reruns its Unity enable logic, so the private field read
        // afterwards through Harmony's Traverse holds the value the game has just recomputed.
        GameObject ui = GameScene.Canvas.Find("InitGameUI").gameObject;
        ui.SetActive(false); ui.SetActive(true);
        return Traverse.Create(ui.GetComponent<InitGameUI>()).Field<int>("CiTaio_Point_Have").Value;
    }

    /// <summary>
    /// Runs the game's own year change, so population, discontent and age move as they do in play.
    /// </summary>
    static void 过年() { Object.FindObjectOfType<MainUpdate>().YearChange(); }

    [Fact]
    public void J03_开局_剩余点数应用并在开局界面生效()
    {
        打开页("开局");
        // The asserts below show that -5 is not rejected: it is stored and shown as 0.
        输入("999", "-5"); 点("应用");
        Assert.True(画着("当前 0"));
        Assert.Contains("剩余特质点数 = 0", 配置文件);
        Assert.Equal(0, 开局点数());
        输入("0", "42"); 点("应用");
        Assert.Equal(42, 开局点数());

        // Off: the game's own points (10 per family level); kept off over a restart.
        点(" 开启（默认开）");
        Assert.Contains("开启开局点数修改 = False", 配置文件);
        // With the switch off the screen gets the game's own value, 30 here, not the saved 0 or
        // 42.
        Assert.Equal(30, 开局点数());
        重启插件();
        打开页("开局");
        Assert.False(Player.Find(" 开启（默认开）").Value);
        // Only the switch is off after the restart; the saved 42 is still there and takes effect
        // as soon as the switch is turned back on.
        Assert.True(画着("当前 42"));
        Assert.Equal(30, 开局点数());
        点(" 开启（默认开）");
        Assert.Equal(42, 开局点数());
    }

    [Fact]
    public void J04_府邸_设置三项_一键999999_恢复原值()
    {
        打开页("府邸");
        Assert.True(画着("当前府邸：第 1 座"));
        输入("50", "777"); 点("设置", 0);
        // -5000000 is clamped to -999999, while field 31 between the two edited fields keeps its
        // 40.
        输入("30", "-5000000"); 点("设置", 2);
        List<string> 府 = Mainload.Fudi_now[0];
        Assert.Equal(new[] { "777", "40", "-999999" }, 府.Skip(30).Take(3));
        // The game's change flag must be raised as well as the row edited.
        Assert.True(Mainload.isFengdiDataChange);
        Assert.True(画着("当前：777"));
        点("环境 / 安全 / 便捷 一键 999999");
        Assert.Equal(new[] { "999999", "999999", "999999" }, 府.Skip(30).Take(3));
        // Restore writes back the values from the first opening in this session (50, 40, 30), not
        // the values from before the last edit.
        点("恢复原值");
        Assert.Equal(new[] { "50", "40", "30" }, 府.Skip(30).Take(3));
        Assert.True(画着("已恢复为本局第一次打开时的值"));

        // The mansion in view follows SceneID "M|n".
        GameScene.EnterScene("M|1"); 帧();
        Assert.True(画着("当前府邸：第 2 座"));
        输入("20", "66"); 点("设置", 0);
        Assert.Equal("66", Mainload.Fudi_now[1][30]);
        Assert.Equal("50", 府[30]);
    }

    [Fact]
    public void J04_府邸_非数字提示_刷新数值_离开府邸()
    {
        打开页("府邸");
        // "abc" only produces the message; field 31 stays 40.
        输入("40", "abc"); 点("设置", 1);
        Assert.True(画着("输入的不是数字：abc"));
        Assert.Equal("40", Mainload.Fudi_now[0][31]);
        // 刷新数值 drops unsaved text and shows the live value.
        Mainload.Fudi_now[0][31] = "12";
        点("刷新数值");
        Assert.NotNull(Player.Find("12"));
        Assert.Null(Player.Find("abc"));
        // In a city scene ("S|1") the page falls back to the first mansion, never mansion 1.
        GameScene.EnterScene("S|1"); 帧();
        Assert.True(画着("当前不在府邸场景，默认修改第 1 座府邸。"));
        // The scene names city 1, yet the edit goes to row 0.
        输入("50", "8"); 点("设置", 0);
        Assert.Equal("8", Mainload.Fudi_now[0][30]);
    }

    [Fact]
    public void J05_府邸_自动伺候_立即执行一次()
    {
        打开页("府邸");
        long 前钱 = FormulaData.GetCoinsNum();
        点("立即执行一次");
        List<List<string>> 建 = Mainload.BuildInto_m;
        // Levels to each class's cap: residences, servant house, library 10 (BuildLvMax), warehouse 20, stable 5.
        Assert.Equal(new[] { "10", "10", "10", "20", "5", "10" }, 建.Select(r => r[2]));
        Assert.True(FormulaData.GetCoinsNum() < 前钱);
        Assert.Equal("11000", Mainload.FamilyData[5]);
        // Residence 101 takes the 4 housed but unassigned servants; the servant house takes the 10 idle.
        Assert.Equal(new[] { "5", "0", "10" }, 建.Take(3).Select(r => r[3]));
        // The servant moves also change fields 1 to 4 of the mansion row.
        Assert.Equal(new[] { "0", "16", "0", "16" }, Mainload.Fudi_now[0].Skip(1).Take(4));
        // Residences' allowance to 5, and the members living there too.
        Assert.Equal(new[] { "5", "5" }, 建.Take(2).Select(r => r[4]));
        Assert.Equal("0|101|null|5", Mainload.Member_now[0][3]);
        Assert.Equal("0|101|null|5", Mainload.Member_qu[0][4]);
        // 14 servants are the 4 housed but unassigned plus the 10 idle; the allowance went to the
        // 2 residences.
        Assert.True(画着("执行完成：升级 58 级，分配仆人 14，月例 2 间"));

        // All four switches start on, so one press each turns them off and writes False.
        点(" 自动升满（钱够才升）"); 点(" 自动分配仆人"); 点(" 自动满月例"); 点(" 开启自动伺候（每 2 秒检查）");
        string 配置 = 配置文件;
        foreach (string 键 in new[] { "自动升满", "自动分配仆人", "自动满月例", "开启" }) Assert.Contains(键 + " = False", 配置);
    }

    [Fact]
    public void J05_府邸_自动伺候_钱不够就停_关掉的部分不做()
    {
        Mainload.CGNum[0] = "5000"; Mainload.CGNum[2] = "0";
        打开页("府邸");
        点(" 自动分配仆人"); 点(" 自动满月例");
        点("立即执行一次");
        // 101: 2→3 costs 3000, 3→4 4000 is too dear; 102: 1→2 costs 2000; nothing left for the rest.
        Assert.Equal(new[] { "3", "2", "1", "1", "1", "1" }, Mainload.BuildInto_m.Select(r => r[2]));
        // 3000 + 2000 spends exactly the 5000 given, leaving 0.
        Assert.Equal(0L, FormulaData.GetCoinsNum());
        // Servant assignment and allowance are switched off, so residence 101 keeps field 3 at 1
        // and field 4 at 3.
        Assert.Equal("1", Mainload.BuildInto_m[0][3]);
        Assert.Equal("3", Mainload.BuildInto_m[0][4]);
        Assert.True(画着("执行完成：升级 2 级，分配仆人 0，月例 0 间"));
        // Outside a mansion nothing is done.
        点(" 自动满月例");
        GameScene.EnterScene("S|0"); 帧();
        点("立即执行一次");
        Assert.Equal("3", Mainload.BuildInto_m[0][4]);
        // With 开启 off the 2-second timer leaves the mansion alone.
        GameScene.EnterScene("M|0");
        点(" 开启自动伺候（每 2 秒检查）");
        // 2.5 s covers one full 2-second period, so the timer had its chance to run.
        秒(2.5f);
        Assert.Equal("3", Mainload.BuildInto_m[0][4]);
    }

    [Fact]
    public void J08_城市_设置人口并按倍率增长()
    {
        打开页("城市");
        Assert.True(画着("目标城市：长安（第 1 座）"));
        输入("8000", "5000"); 点("设置", 0);
        输入("1", "2", 0); 点("应用", 0);
        输入("1", "3"); 点("应用", 1);
        List<string> 城 = Mainload.CityData_now[0][0];
        Assert.Equal("5000", 城[7]);
        Assert.True(画着("民怨增长倍率 ×3（已保存）"));
        // One "city=population:discontent" entry per city; city 0 has ×2 and ×3.
        Assert.Contains("人口民怨倍率保存 = 0=2:3;1=2:1;", 配置文件);
        // A year: population +350 and discontent +1 without multipliers; ×2 and ×3 here.
        过年();
        // 350 × 2 = 700 is added to 5000; discontent goes 10 + 1 × 3 = 13.
        Assert.Equal("5700", 城[7]);
        Assert.Equal("13", 城[8]);

        // The multipliers come back after a restart.
        重启插件();
        打开页("城市");
        Assert.NotNull(Player.Find("2"));
        Assert.NotNull(Player.Find("3"));
    }

    [Fact]
    public void J08_城市_换城_范围钳制_一键与恢复()
    {
        // The first target is the city in view ("C|n"); ◀▶ wrap round.
        GameScene.EnterScene("C|11");
        打开页("城市");
        Assert.True(画着("目标城市：广州（第 12 座）"));
        点("▶");
        Assert.True(画着("目标城市：长安（第 1 座）"));
        List<string> 城 = Mainload.CityData_now[0][0];
        输入("8000", "0"); 点("设置", 0);
        // Population is held between 1 and 999999: 0 becomes 1 and 2000000 becomes 999999.
        Assert.Equal("1", 城[7]);
        输入("1", "2000000"); 点("设置", 0);
        Assert.Equal("999999", 城[7]);
        输入("10", "150"); 点("设置", 1);
        // Discontent is capped at 100.
        Assert.Equal("100", 城[8]);
        输入("400", "-3"); 点("设置", 2);
        输入("100", "-3", 1); 点("设置", 5);
        Assert.Equal("0", 城[10]);
        // Field 10 floors at 0 but field 14 keeps -3, so the fields do not share one lower bound.
        Assert.Equal("-3", 城[14]);
        点("繁荣/民生/教化/环境 一键 999999");
        Assert.Equal(new[] { "999999", "999999", "999999", "999999" }, new[] { 城[10], 城[11], 城[13], 城[14] });
        点("恢复原值");
        // All six fields return to their values from the first opening, edits and the one-click
        // fill included.
        Assert.Equal(new[] { "8000", "10", "400", "300", "200", "100" }, new[] { 城[7], 城[8], 城[10], 城[11], 城[13], 城[14] });
        // Bad multipliers: text is ignored, 5000 is clamped to 1000.
        输入("1", "abc", 0); 点("应用", 0);
        // Text in the population box rejects the whole apply, so no entry is saved.
        Assert.DoesNotContain("人口民怨倍率保存 = 0", 配置文件);
        输入("abc", "5000", 0); 点("应用", 0);
        Assert.Contains("11=1000:1", 配置文件);
    }

    [Fact]
    public void J10_门客_解除工作_勾选解除并退还城市加成()
    {
        // A second worker: 钱老 trades in 洛阳.
        List<string> 赵三 = Mainload.MenKe_Now[2], 钱老 = Mainload.MenKe_Now[4];
        // 钱老 is put to work with type 18 in city 1, and city 1's field 16 gets 50 in its second
        // part: the bonus his release has to give back.
        钱老[10] = "18"; 钱老[9] = "1|null|null"; Mainload.CityData_now[1][0][16] = "0|50|0|0";
        打开页("门客");
        点("解除工作…");
        Assert.True(画着("正在工作的门客：2 名"));
        点("全选");
        Assert.All(Player.Drawn.Where(d => d.Kind == "toggle"), d => Assert.True(d.Value));
        点("清空勾选");
        Assert.All(Player.Drawn.Where(d => d.Kind == "toggle"), d => Assert.False(d.Value));
        点(" 赵三　打工　汴梁");
        点("解除勾选的工作");
        Assert.True(画着("已解除 1 名门客的工作"));
        // 赵三's city 2 loses its whole bonus, and his work type and place are reset, while 钱老's row
        // is untouched.
        Assert.Equal("0|0|0|0", Mainload.CityData_now[2][0][16]);
        Assert.Equal("0", 赵三[10]);
        Assert.Equal("0|null|null", 赵三[9]);
        Assert.Equal("18", 钱老[10]);
        Assert.True(画着("正在工作的门客：1 名"));
        点(" 钱老　交易　洛阳");
        点("解除勾选的工作");
        // Releasing 钱老 takes 25 off 洛阳's 50, not the whole bonus.
        Assert.Equal("0|25|0|0", Mainload.CityData_now[1][0][16]);
        点("返回");
        Assert.True(画着("门客修改"));
        // After 返回 the main 门客 page is drawn and the release panel is gone.
        Assert.False(画着("解除工作 ·"));
    }

    [Fact]
    public void J10_门客_解除后自动打工跳过_立即安排再算进来()
    {
        // The city "S|2" is where 立即安排一次 sends work, as the "2|null|null" below shows.
        GameScene.EnterScene("S|2");
        List<string> 赵三 = Mainload.MenKe_Now[2];
        打开页("门客");
        点("解除工作…");
        点(" 赵三　打工　汴梁");
        点("解除勾选的工作");
        点("返回");
        点(" 空闲门客自动打工");
        秒(2.1f);
        // The timer leaves the released 赵三 idle while another idle retainer gets type 17.
        Assert.Equal("0", 赵三[10]);
        Assert.Equal("17", Mainload.MenKe_Now[0][10]);
        点("立即安排一次");
        // The manual run does not skip him.
        Assert.Equal("17", 赵三[10]);
        Assert.Equal("2|null|null", 赵三[9]);
    }

    [Fact]
    public void J11_画面_分辨率写进游戏设置_菜单大小居中()
    {
        打开页("画面");
        点("1280 × 720");
        Assert.Equal((1280, 720, FullScreenMode.FullScreenWindow), (Screen.width, Screen.height, Screen.fullScreenMode));
        // SetData 2 and 3 hold the game's size and mode choice; 1280 × 720 borderless stores 1 and
        // 1.
        Assert.Equal(new[] { 1, 1 }, Mainload.SetData.Skip(2).Take(2));
        string 文件 = Path.Combine(Application.persistentDataPath, "FW", "SetData.es3");
        Assert.Contains("\"value\":[1,1,1,1,0,100,100]", File.ReadAllText(文件));
        Assert.True(画着("已切换到 1280 × 720（无边框全屏）"));
        点("窗口模式", 1);
        Assert.Equal(FullScreenMode.Windowed, Screen.fullScreenMode);
        // Windowed stores 0 in SetData[3]; exclusive fullscreen stores 1 below.
        Assert.Equal(0, Mainload.SetData[3]);
        // The desktop button takes its label from the current resolution, so a frame has to pass
        // before it reads 2560 × 1440.
        Screen.currentResolution = new Resolution { width = 2560, height = 1440 };
        帧();
        点("桌面分辨率 2560 × 1440");
        Assert.Equal((2560, 1440, FullScreenMode.Windowed), (Screen.width, Screen.height, Screen.fullScreenMode));
        点("独占全屏");
        Assert.Equal(FullScreenMode.ExclusiveFullScreen, Screen.fullScreenMode);
        Assert.Equal(1, Mainload.SetData[3]);
        Assert.Contains("\"value\":[1,1,1,1,0,100,100]", File.ReadAllText(文件));
        点("1920 × 1080");
        Assert.Equal(2, Mainload.SetData[2]);

        // A size preset: saved and the window centred again after a drag.
        Player.Drag(new Vector2(380, 900), new Vector2(480, 950)); 帧();
        点("900 × 840");
        帧();
        Assert.Contains("菜单宽度B = 900", 配置文件);
        Assert.Contains("菜单高度B = 840", 配置文件);
        // Centred on the 1920 × 1080 screen chosen above: (1920 − 900) / 2 = 510 and (1080 − 840)
        // / 2 = 120.
        Assert.Contains(Player.Drawn, d => d.Kind == "texture" && d.Rect == new Rect(510f, 120f, 900f, 840f));
    }

    [Fact]
    public void J11_画面_背景透明度滑条与预设()
    {
        打开页("画面");
        Drawn 滑条 = Player.Drawn.First(d => d.Kind == "slider");
        // A click one quarter of the way along the slider gives 25%.
        Player.Click(滑条.Rect.x + 滑条.Rect.width / 4f, 滑条.Rect.center.y); 帧();
        Assert.True(画着("25%"));
        Assert.Contains("菜单背景透明度 = 25", 配置文件);
        点("80%");
        Assert.Contains("菜单背景透明度 = 80", 配置文件);
        // The slider holds a fraction: 80% is 0.8.
        Assert.Equal("0.8", Player.Drawn.First(d => d.Kind == "slider").Text);
        重启插件();
        打开页("画面");
        Assert.True(画着("80%"));
    }

    [Fact]
    public void J12_角色_下拉与数值写进成员行()
    {
        打开页("角色");
        List<string> 张敬 = Mainload.Member_now[0];
        点("举人 ▼"); 点("状元");
        Assert.Equal("4", 张敬[13]);
        点("京兆公 ▼"); 点("京兆侯");
        // A title writes field 14 and also the robe in field 12; the robe picked afterwards
        // changes only the second '@' part.
        Assert.Equal("2|1", 张敬[14]);
        Assert.Equal("5@5@0@-1@-1|0", 张敬[12]);
        点("官服 5 ▼"); 点("官服 3");
        Assert.Equal("5@3@0@-1@-1|0", 张敬[12]);
        点("长安·京兆 ▼"); 点("汴梁·开封");
        Assert.Equal("2|3", 张敬[14]);
        // Moving the fief to 汴梁·开封 gives field 14 "2|3" and marks fief row 3 as taken with "1".
        Assert.Equal("1", Mainload.Fengdi_now[3][0]);
        点("书 ▼"); 点("酒");
        点("善良 ▼"); 点("骄傲");
        点("文（100）▼"); 点("武");
        点("相（等级10）▼"); 点("工");
        // The four later picks land in parts of field 4 and in fields 5 and 33.
        Assert.Equal("张敬|0|2|100|1|70|6|100|0|4", 张敬[4]);
        Assert.Equal("1", 张敬[5]);
        Assert.Equal("10", 张敬[33]);

        输入("20", "1234567"); 点("设置", 0);
        输入("52", "-3"); 点("设置", 1);
        输入("100", "77", 8); 点("设置", 11);
        // 1234567 is capped at 999999 and age -3 becomes 0.
        Assert.Equal("999999", 张敬[30]);
        Assert.Equal("0", 张敬[6]);
        Assert.Equal("77", 张敬[4].Split('|')[7]);
        点("▶");
        Assert.True(画着("目标：李婉（女）· 第 2 / 5 位"));
    }

    [Fact]
    public void J12_角色_爵位无封地就占一块空的_别人的封地不给()
    {
        // 张敬 holds fief 4 here, so a title for 李婉 takes the free fief 3.
        Mainload.Member_now[0][14] = "1|4";
        打开页("角色");
        点("▶");
        List<string> 李婉 = Mainload.Member_now[1];
        点("无 ▼", 1); 点("封地伯");
        Assert.Equal("3|3", 李婉[14]);
        Assert.Equal("5@4@0@-1@-1|0", 李婉[12]);
        Assert.Equal("1", Mainload.Fengdi_now[3][0]);
        点("汴梁·开封 ▼"); 点("金陵·江宁（已封给张敬）");
        // A fief that is already held is refused, and 李婉's field 14 stays "3|3".
        Assert.True(画着("这块封地已经封给 张敬 了（一个郡只能一个封地）"));
        Assert.Equal("3|3", 李婉[14]);
        // Taking the title off frees its fief, so the next title takes the same one.
        点("开封伯 ▼"); 点("无");
        Assert.Equal("0|0", 李婉[14]);
        // Taking the title off sets the fief row back to "0".
        Assert.Equal("0", Mainload.Fengdi_now[3][0]);
        点("无 ▼", 1); 点("封地伯");
        Assert.Equal("3|3", 李婉[14]);
    }

    [Fact]
    public void J12_角色_锁每半秒写回_全属性满_开关存配置()
    {
        打开页("角色");
        List<string> 张敬 = Mainload.Member_now[0];
        点("锁", 1);
        Assert.True(画着("年龄已锁在 52"));
        过年();
        Assert.Equal("53", 张敬[6]);
        秒(0.6f);
        // Half a second after the year change the lock has written 52 back over 53.
        Assert.Equal("52", 张敬[6]);
        点("已锁");
        过年(); 秒(0.6f);
        // Once unlocked, the age keeps its yearly rise.
        Assert.Equal("53", 张敬[6]);

        // 全属性一键满 locks 年龄/体力/健康/心情 of that member.
        点("▶");
        List<string> 李婉 = Mainload.Member_now[1];
        李婉[7] = "3";
        点("全属性一键满（按游戏上限）");
        Assert.Equal("100", 李婉[7]);
        // Four fields are now shown as locked.
        Assert.Equal(4, Player.Drawn.Count(d => d.Text == "已锁"));
        李婉[21] = "5"; 李婉[11] = "6"; 李婉[30] = "7";
        秒(0.6f);
        // Within half a second the locked fields are rewritten to the game caps 100, 100 and 20.
        Assert.Equal(new[] { "100", "100", "20" }, new[] { 李婉[21], 李婉[11], 李婉[30] });

        点(" 成年人进档自动装备"); 点(" 自动配马"); 点(" 自动吃长寿丹"); 点(" 读档自动全满全族");
        string 配置 = 配置文件;
        Assert.Contains("成年人自动装备 = False", 配置);
        Assert.Contains("自动配马 = False", 配置);
        // 自动吃长寿丹 starts off and the others on, so one press each flips them opposite ways.
        Assert.Contains("自动吃长寿丹 = True", 配置);
        Assert.Contains("读档自动全满全族 = False", 配置);
    }

    [Fact]
    public void J13_家族_全部拉满一次并报告改了几家()
    {
        Mainload.ShiJia_Now[0][3] = "60"; Mainload.ShiJia_Now[2][3] = "35";
        打开页("家族");
        // Rows 0 and 2 were lowered to 60 and 35; the other two stay at 100.
        Assert.True(画着("世家：4 家，与您关系已满 100% 的 2 家"));
        点("现在全部拉满一次");
        // All 4 rows reach 100, but the report counts only the 2 that changed.
        Assert.All(Mainload.ShiJia_Now, r => Assert.Equal("100", r[3]));
        Assert.True(画着("已把 2 个世家的关系设为 100%"));
        Assert.True(画着("已满 100% 的 4 家"));
        点("现在全部拉满一次");
        // A second run finds every row at 100 and reports 0.
        Assert.True(画着("已把 0 个世家的关系设为 100%"));
    }
}
