using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// What a new process would give each test: a fresh engine, the game's and the outside
/// libraries' static state as at start, and its own persistentDataPath.
/// </summary>
public static class Engine
{
    public static string Fresh()
    {
        EngineHost.Reset();
        ResetStatics(typeof(Brain).Assembly);
        foreach (Type t in typeof(EngineHost).Assembly.GetTypes())
            if (t.Namespace == null || !t.Namespace.StartsWith("UnityEngine")) ResetStatics(t);
        string dir = Path.Combine(Path.GetTempPath(), "slots-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Application.persistentDataPath = dir;
        return dir;
    }

    /// <summary>Starts the game as the host does and runs frames until it is fully loaded.</summary>
    public static void StartGame(int maxFrames = 600)
    {
        new GameObject("GameLoadingManager").AddComponent<GameLoadingManager>();
        for (int i = 0; i < maxFrames && !Brain._fullyLoaded; i++) EngineHost.Frame(1f / 60f);
    }

    public static void Frames(int count, float seconds = 1f / 60f)
    {
        for (int i = 0; i < count; i++) EngineHost.Frame(seconds);
    }

    static void ResetStatics(Assembly assembly)
    {
        foreach (Type t in assembly.GetTypes()) ResetStatics(t);
    }

    // statics back to their defaults, then the static initializers run again
    static void ResetStatics(Type t)
    {
        if (t.ContainsGenericParameters) return;
        foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
        t.TypeInitializer?.Invoke(null, null);
    }
}
