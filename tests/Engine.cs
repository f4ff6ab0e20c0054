using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// What a new process would give each test: a fresh engine, the game's and the outside
/// libraries' static state as at start, and its own persistentDataPath.
/// </summary>
public static class Engine
{
    /// <summary>The game server stand-in of the running test, if it started one.</summary>
    public static GameServer Server;

    public static string Fresh()
    {
        Server?.Dispose();
        Server = null;
        WWW.RedirectBase = null;
        EngineHost.Reset();
        ResetStatics(typeof(Brain).Assembly);
        foreach (Type t in typeof(EngineHost).Assembly.GetTypes())
            if (t.Namespace == null || !t.Namespace.StartsWith("UnityEngine")) ResetStatics(t);
        string dir = Path.Combine(Path.GetTempPath(), "slots-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Application.persistentDataPath = dir;
        return dir;
    }

    /// <summary>Starts the server stand-in and points the game at it, as the host does.</summary>
    public static GameServer StartServer()
    {
        Server?.Dispose();
        Server = new GameServer().Start();
        WWW.RedirectBase = Server.Url;
        RemoteSaves.SetServerAddress(Server.Url);
        return Server;
    }

    /// <summary>Starts the game as the host does (with the server stand-in unless told not to)
    /// and runs frames until it is fully loaded.</summary>
    public static void StartGame(int maxFrames = 600, bool withServer = true)
    {
        if (withServer && Server == null) StartServer();
        new GameObject("GameLoadingManager").AddComponent<GameLoadingManager>();
        for (int i = 0; i < maxFrames && !Brain._fullyLoaded; i++) EngineHost.Frame(1f / 60f);
    }

    /// <summary>Runs frames until done (replies come on other threads; 10 s at most).</summary>
    public static void Until(Func<bool> done, float seconds = 1f / 60f)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        while (!done() && clock.ElapsedMilliseconds < 10000) { Frames(1, seconds); System.Threading.Thread.Sleep(1); }
        Xunit.Assert.True(done());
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
        if (t.TypeInitializer == null) return;
        // ConstructorInfo.Invoke does not run a static constructor twice: call it from IL
        var rerun = new DynamicMethod("cctor", null, Type.EmptyTypes, t.Module, true);
        ILGenerator il = rerun.GetILGenerator();
        il.Emit(OpCodes.Call, t.TypeInitializer);
        il.Emit(OpCodes.Ret);
        rerun.Invoke(null, null);
    }
}

/// <summary>Keeps the log lines written while it lives (of one type, if given), from any thread.</summary>
public sealed class LogLines : IDisposable
{
    readonly List<string> _lines = new List<string>();
    readonly LogType? _type;

    public LogLines(LogType? type = null) { _type = type; UnityEngine.Debug.LogWritten += Add; }
    void Add(LogType type, string text) { if (_type == null || type == _type) lock (_lines) _lines.Add(text); }
    /// <summary>A copy of the lines so far.</summary>
    public List<string> Lines { get { lock (_lines) return new List<string>(_lines); } }
    public bool Has(string start) { return Lines.Exists(l => l.StartsWith(start)); }
    public int Count(string start) { return Lines.FindAll(l => l.StartsWith(start)).Count; }
    public void Clear() { lock (_lines) _lines.Clear(); }
    public void Dispose() { UnityEngine.Debug.LogWritten -= Add; }
}
