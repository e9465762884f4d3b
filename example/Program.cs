// The start: does the host's part (BepInEx loads the plug-in as the game starts, then the player loads a save and its scene), then opens the menu once.
using System;
using BepInEx.Bootstrap;
using UnityEngine;

static class Program
{
    static int Main()
    {
        Chainloader.LoadPlugins(typeof(CybeRix.ZongCaiDan).Assembly);
        Player.Frame();
        Mainload.LoadData();
        GameScene.Build();
        for (int i = 0; i < 3; i++) Player.Frame();
        Player.Press(KeyCode.Insert);
        Player.Frame();
        Player.Frame();
        Console.WriteLine(Player.Dump());
        return 0;
    }
}
