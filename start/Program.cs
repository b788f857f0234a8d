// The start: plays the engine's part and boots the game to its usable main menu (exit 0), or exits 1.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        string home = Path.Combine(AppContext.BaseDirectory, "run");
        Application.persistentDataPath = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH") ?? Path.Combine(home, "data");
        Steamworks.SteamClient.StandInFolder = Environment.GetEnvironmentVariable("STEAM_STANDIN_DIR") ?? Path.Combine(home, "steam");
        EngineLoop.Reset();
        Boot.Register();
        bool usable = Boot.ToMainMenu();
        Console.WriteLine(usable ? "Main menu usable." : "The main menu did not become usable.");
        return usable ? 0 : 1;
    }
}
