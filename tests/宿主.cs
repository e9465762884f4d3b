// Test helper: does the host's part for each test (fresh save, scene and plug-in) and drives the menu as a player does.
using System;
using System.IO;
using System.Linq;
using BepInEx.Bootstrap;
using BepInEx.Logging;
using CybeRix;
using HarmonyLib;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class 宿主 : IDisposable
{
    protected ZongCaiDan 插件;
    protected readonly string 根目录;

    protected 宿主()
    {
        Player.Reset();
        new Harmony("cn.quasatia.zongcaidan").UnpatchAll("cn.quasatia.zongcaidan");
        根目录 = Path.Combine(Path.GetTempPath(), "zcd-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("BEPINEX_ROOT", Path.Combine(根目录, "BepInEx"));
        Application.persistentDataPath = Path.Combine(根目录, "persistent");
        Application.dataPath = Path.Combine(根目录, "Game_Data");
        lock (ManualLogSource.Lines) ManualLogSource.Lines.Clear();
        Mainload.LoadData();
        GameScene.Build();
        插件 = 启动插件();
    }

    static ZongCaiDan 启动插件()
    {
        ZongCaiDan p = (ZongCaiDan)Chainloader.LoadPlugins(typeof(ZongCaiDan).Assembly).Single();
        Player.Frame();
        return p;
    }

    /// <summary>Unloads the plug-in and starts a new one on the same config folder, as a game restart does.</summary>
    protected ZongCaiDan 重启插件()
    {
        UnityEngine.Object.Destroy(插件.gameObject);
        new Harmony("cn.quasatia.zongcaidan").UnpatchAll("cn.quasatia.zongcaidan");
        插件 = 启动插件();
        return 插件;
    }

    public void Dispose()
    {
        Player.Reset();
        try { Directory.Delete(根目录, true); } catch (IOException) { }
    }

    protected string 配置文件 { get { return File.ReadAllText(Path.Combine(根目录, "BepInEx", "config", "cn.quasatia.zongcaidan.cfg")); } }

    protected static bool 日志有(string 片段) { lock (ManualLogSource.Lines) return ManualLogSource.Lines.Any(l => l.Contains(片段)); }

    protected static void 帧(int n = 1) { for (int i = 0; i < n; i++) Player.Frame(); }

    protected static void 秒(float s) { for (float t = 0; t < s; t += 0.1f) Player.Frame(0.1f); }

    /// <summary>Opens the menu with Insert when it is closed, then clicks the sidebar item.</summary>
    protected static void 打开页(string 页)
    {
        if (Player.Find(页) == null) { Player.Press(KeyCode.Insert); 帧(); }
        点(页);
    }

    /// <summary>Clicks the nth visible control drawn with this text and runs the frame.</summary>
    protected static void 点(string 文本, int 第 = 0)
    {
        Assert.True(Player.Click(文本, 第), "画面上没有「" + 文本 + "」：\n" + Player.Dump());
        帧();
    }

    /// <summary>Clicks into the nth input field drawn with this text, erases it and types the new text.</summary>
    protected static void 输入(string 原文, string 新文, int 第 = 0)
    {
        点(原文, 第);
        Player.Type(new string('\b', 原文.Length) + 新文);
        帧();
    }

    protected static bool 画着(string 片段) { return Player.Drawn.Any(d => d.Visible && d.Text != null && d.Text.Contains(片段)); }
}
