using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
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

    // The loading screen's demo waits for its Play button; pressing the button hands over to the loaded playground.
    public static void PressPlayOnLoadingScreen()
    {
        Assert.True(EngineLoop.RunUntil(() => EngineLoop.FindInScene<LoadingScreenControl>()?.TutorialControlInput.PlayButton.gameObject.activeSelf == true, 3000), string.Join("\n", EngineLoop.Exceptions));
        MoustacheButton play = EngineLoop.FindInScene<LoadingScreenControl>().TutorialControlInput.PlayButton.GetComponent<MoustacheButton>();
        play.OnPointerDown(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current));
        play.OnPointerUp(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current));
        Assert.True(EngineLoop.RunUntil(() => Persist.CurrentLoader == null, 3000), string.Join("\n", EngineLoop.Exceptions));
    }

    // The initial value of every static of the game assembly, taken before any test runs.
    private static readonly List<(FieldInfo Field, object Value)> InitialStatics = TakeInitialStatics();

    private static List<(FieldInfo, object)> TakeInitialStatics()
    {
        List<(FieldInfo, object)> values = new List<(FieldInfo, object)>();
        foreach (Type type in typeof(Persist).Assembly.GetTypes())
        {
            if (type.ContainsGenericParameters)
            {
                continue;
            }
            RuntimeHelpers.RunClassConstructor(type.TypeHandle);
            foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (!field.IsLiteral && !field.IsInitOnly)
                {
                    values.Add((field, field.GetValue(null)));
                }
            }
        }
        return values;
    }

    // A new start of the game on the same folders.
    public static void Restart()
    {
        Steamworks.SteamClient.ResetStandIn();
        EngineLoop.Reset();
        foreach ((FieldInfo field, object value) in InitialStatics)
        {
            field.SetValue(null, Copy(value));
        }
    }

    // Collections start empty in each run, as they did at the first start.
    private static object Copy(object value)
    {
        if (value is Array array)
        {
            return array.Clone();
        }
        if (value is IList list && value.GetType().GetConstructor(Type.EmptyTypes) != null)
        {
            IList copy = (IList)Activator.CreateInstance(value.GetType());
            foreach (object item in list)
            {
                copy.Add(item);
            }
            return copy;
        }
        return value;
    }
}
