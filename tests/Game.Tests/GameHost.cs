using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Gives each test a fresh process as far as the game can tell: empty data and Steam folders, a cleared engine
// and every static of the game assembly back to its initial value.
public static class GameHost
{
    public static string Fresh(string name)
    {
        string root = Path.Combine(Path.GetTempPath(), "marble-tests", name + "-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(root);
        Application.persistentDataPath = Path.Combine(root, "data");
        Steamworks.SteamClient.StandInFolder = Path.Combine(root, "steam");
        Restart();
        return root;
    }

    // A new start of the game on the same folders.
    public static void Restart()
    {
        Steamworks.SteamClient.ResetStandIn();
        EngineLoop.Reset();
        foreach (Type type in typeof(Persist).Assembly.GetTypes())
        {
            if (type.ContainsGenericParameters)
            {
                continue;
            }
            foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (!field.IsLiteral && !field.IsInitOnly)
                {
                    field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
                }
            }
            type.TypeInitializer?.Invoke(null, null);
        }
    }
}
