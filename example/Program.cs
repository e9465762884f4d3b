// The start: does the host's part (the game loads a save and its scene, BepInEx loads the plug-in), then opens the menu once.
using System;
using BepInEx.Bootstrap;
using UnityEngine;

static class Program
{
    static int Main()
    {
        Mainload.LoadData();
        GameScene.Build();
        Chainloader.LoadPlugins(typeof(CybeRix.ZongCaiDan).Assembly);
        for (int i = 0; i < 3; i++) Player.Frame();
        Player.Press(KeyCode.Insert);
        Player.Frame();
        Player.Frame();
        Console.WriteLine(Player.Dump());
        return 0;
    }
}
