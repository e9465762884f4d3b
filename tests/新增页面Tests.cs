// Tests of the pages written with the menu: 商铺 (J07), 门客 (J09), 通用 (J14), the 府邸 newborn and teacher settings (J06) and the teacher picked for a newborn (J41).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each fact drives the plug-in's menu through the host's 打开页, 点 and 输入, then reads the outcome
/// from the config text, the Mainload save lists and what 画着 finds drawn.
/// </summary>
public class 新增页面Tests : 宿主
{
    [Fact]
    public void J06_府邸_新生儿与先生设置写进配置()
    {
        打开页("府邸");
        点(" 藏书阁借阅");
        点(" 自动确定");
        点(" 不弹窗");
        点("医");
        string 配置 = 配置文件;
        Assert.Contains("自动藏书阁借阅 = False", 配置);
        Assert.Contains("自动安排并确认 = False", 配置);
        Assert.Contains("不弹出窗口 = False", 配置);
        Assert.Contains("培养技能偏好 = 2", 配置);
        // The toggle itself reads off, not just the config line.
        Assert.False(Player.Find(" 藏书阁借阅").Value);
        点("关闭");
        Assert.Contains("培养技能偏好 = 0", 配置文件);
    }

    [Fact]
    public void J07_商铺_费率开关与立即执行()
    {
        GameScene.EnterScene("S|0");
        打开页("商铺");
        // The first argument is the field's current text, so 250 replaces the default 100 and is
        // shown as ×2.5.
        输入("100", "250");
        点("应用");
        Assert.Contains("营收费率百分比 = 250", 配置文件);
        Assert.True(画着("当前 ×2.5"));
        // Filling staff pays missing staff × wage: shop 501 lacks 4 at 20, shop 502 lacks 11 at 30.
        点(" 自动升满商铺（钱够才升）");
        // Auto-upgrade starts on, and the click above turns it off, so this run only fills staff:
        // 4·20 + 11·30 = 80 + 330 = 410 spent, and staff reach 6 and 15.
        long 前钱 = FormulaData.GetCoinsNum();
        点("立即执行一次");
        Assert.Equal(new[] { "6", "15" }, new[] { Mainload.BuildInto_s[0][3], Mainload.BuildInto_s[1][3] });
        Assert.Equal(前钱 - 410, FormulaData.GetCoinsNum());
        // Turning auto-upgrade back on and auto-staffing off makes the next run upgrade only.
        点(" 自动升满商铺（钱够才升）");
        点(" 自动招满仆人");
        Assert.Contains("自动招满仆人 = False", 配置文件);

        int 原级 = int.Parse(Mainload.BuildInto_s[0][2]), 他家级 = int.Parse(Mainload.BuildInto_s[2][2]);
        点("立即执行一次");
        Assert.True(画着("商铺执行完成"));
        Assert.True(int.Parse(Mainload.BuildInto_s[0][2]) > 原级);
        // Row 2 is another house's shop, so the run leaves its level alone.
        Assert.Equal(他家级, int.Parse(Mainload.BuildInto_s[2][2]));
    }

    [Fact]
    public void J07_商铺_费率只收正数()
    {
        打开页("商铺");
        foreach (string 坏 in new[] { "abc", "0", "-50" })
        {
            // The field is found by its kind, and its shown text is passed as the old value.
            输入(Player.Drawn.First(d => d.Kind == "field").Text, 坏);
            点("应用");
            Assert.True(画着("费率要填大于 0 的数字：" + 坏));
        }
        // None of the rejected inputs reached the config, so the default 100 stands.
        Assert.Contains("营收费率百分比 = 100", 配置文件);
    }

    [Fact]
    public void J09_门客_筛选_新增_自动安排_永远20岁_解除面板()
    {
        GameScene.EnterScene("S|0");
        打开页("门客");
        // The filters narrow five retainers to 2 by skill 医 and to 1 once 无 is added; the two 全部
        // clicks then clear both filters again.
        Assert.True(画着("符合条件的门客：5 名"));
        点("医");
        Assert.True(画着("符合条件的门客：2 名"));
        点("无");
        Assert.True(画着("符合条件的门客：1 名"));
        点("全部", 2);
        点("全部", 1);

        int 原数 = Mainload.MenKe_Now.Count;
        点("男", 1); 点("工", 1); 点("武", 1); 点("真诚");
        // The count field goes from 1 to 3, so 生成 makes three retainers with the chosen traits.
        输入("1", "3");
        点("生成");
        Assert.Equal(原数 + 3, Mainload.MenKe_Now.Count);
        string[] 段 = Mainload.MenKe_Now.Last()[2].Split('|');
        Assert.Equal(new[] { "5", "2", "1", "6" }, new[] { 段[1], 段[2], 段[4], 段[6] });
        Assert.True(画着("已生成 3 名门客"));
        点("工");
        Assert.True(画着("符合条件的门客：3 名"));

        点(" 空闲门客自动打工");
        点("立即安排一次");
        // One arranging pass sets column 10 of retainer 0 and of retainer 3.
        Assert.Equal("17", Mainload.MenKe_Now[0][10]);
        Assert.Equal("1", Mainload.MenKe_Now[3][10]);
        // Staying 20 is on by default, so this click writes False.
        点(" 门客永远 20 岁");
        string 配置 = 配置文件;
        Assert.Contains("自动打工 = True", 配置);
        Assert.Contains("永远20岁 = False", 配置);

        点("解除工作…");
        Assert.True(画着("门客修改 · 解除工作"));
    }

    [Fact]
    public void J14_通用_显示并设置金钱元宝()
    {
        打开页("通用");
        Assert.True(画着("当前金钱：35.00亿"));
        Assert.True(画着("当前元宝：200"));
        // The money field starts empty; 12345678901 splits into its low nine digits in CGNum[0]
        // and the 12 billions in CGNum[2], shown as 123.46亿.
        输入("", "12345678901");
        点("设置");
        Assert.Equal(new[] { "345678901", "12" }, new[] { Mainload.CGNum[0], Mainload.CGNum[2] });
        Assert.True(画着("当前金钱：123.46亿"));
        输入("", "99999999999");
        点("设置", 1);
        // 99999999999 is past int, so the gold amount stops at int.MaxValue.
        Assert.Equal("2147483647", Mainload.CGNum[1]);
        // The field takes 10 characters; bad or negative input reads as 0.
        输入("9999999999", "-8");
        点("设置", 1);
        Assert.Equal("0", Mainload.CGNum[1]);
    }

    [Fact]
    public void J41_先生_新生儿挑对路的年轻门客_没有就生成()
    {
        打开页("府邸");
        点("医");
        // Escape closes the menu; opening the newborn panel then lets three frames pass for the
        // teacher pick.
        Player.Press(KeyCode.Escape); 帧();
        GameScene.Canvas.Find("Event_1_PanelA").gameObject.SetActive(true);
        帧(3);
        List<string> 王生 = Mainload.MenKe_Now[0];
        // 王生, retainer 0, is taken as teacher, and the newborn's name is no longer null.
        Assert.Equal(new[] { "0|null|1005", "1" }, new[] { 王生[9], 王生[10] });
        Assert.NotEqual("null", Mainload.Member_now[4][4].Split('|')[0]);

        // The only young retainer of skill 卜 works in a city: he is left there, and one is made.
        Mainload.LoadData();
        帧();
        打开页("府邸");
        点("卜");
        Player.Press(KeyCode.Escape); 帧();
        int 原数 = Mainload.MenKe_Now.Count;
        GameScene.Canvas.Find("Event_1_PanelA").gameObject.SetActive(true);
        帧(3);
        Assert.Equal(原数 + 1, Mainload.MenKe_Now.Count);
        List<string> 新 = Mainload.MenKe_Now.Last();
        Assert.Equal(new[] { "4", "0|null|1005", "1" }, new[] { 新[2].Split('|')[6], 新[9], 新[10] });
        // Retainer 2 keeps its city work, and the log names the retainer made instead.
        Assert.Equal(new[] { "2|null|null", "17" }, new[] { Mainload.MenKe_Now[2][9], Mainload.MenKe_Now[2][10] });
        Assert.True(日志有("已自动生成一名：卜"));
    }
}
