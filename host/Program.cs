// The start: does the engine player's part. It sets the screen size and persistentDataPath,
// starts the game server stand-in (or points the game at --server), creates the first scene's
// root object (GameLoadingManager) and runs frames at 60 per second of real time, taking typed
// lines as input until standard input closes or "quit".
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;

public static class Program
{
    const float FrameSeconds = 1f / 60f;

    public static int Main(string[] args)
    {
        string server = null, serverData = null, missingContent = null;
        int port = 0;
        bool badHash = false, collectorStopped = false;
        // Settings come in pairs of name and value. A lone name at the end, with no value after
        // it, is skipped. An unknown name ends the run with exit code 2 before anything starts.
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            string value = args[i + 1];
            switch (args[i])
            {
                case "--width": Screen.width = int.Parse(value); break;
                case "--height": Screen.height = int.Parse(value); break;
                case "--data": Application.persistentDataPath = value; break;
                case "--server": server = value; break;
                case "--port": port = int.Parse(value); break;
                case "--server-bad-hash": badHash = value == "1"; break;
                case "--collector-stopped": collectorStopped = value == "1"; break;
                case "--server-data": serverData = value; break;
                case "--server-missing": missingContent = value; break;
                case "--memory": SystemInfo.systemMemorySize = int.Parse(value); break;
                default: Console.Error.WriteLine("unknown setting " + args[i]); return 2;
            }
        }

        // The game's servers: the stand-in, started here unless --server points elsewhere. Every
        // URL the code names goes there.
        GameServer standIn = server == null ? new GameServer(port, serverData) { BadHash = badHash, CollectorStopped = collectorStopped, MissingContent = missingContent }.Start() : null;
        server = server ?? standIn.Url;
        // Both are pointed at the server before the root object is created, so nothing the game
        // starts can reach another address.
        WWW.RedirectBase = server;
        RemoteSaves.SetServerAddress(server);

        new GameObject("GameLoadingManager").AddComponent<GameLoadingManager>();

        var lines = new BlockingCollection<string>();
        // ReadLine blocks, so input is read on its own thread and frames keep running while
        // nothing is typed. Being a background thread, it does not keep the process alive after
        // Main returns.
        var reader = new Thread(() =>
        {
            string line;
            while ((line = Console.In.ReadLine()) != null) lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true };
        reader.Start();

        var clock = Stopwatch.StartNew();
        long frame = 0;
        int framesToRun = 0;
        while (true)
        {
            // Input is read only when no frames are owed, and every pass runs one frame whether or
            // not a line came. So "frames 3" runs this frame plus three more, four in all, before
            // the next line is taken.
            if (framesToRun == 0)
            {
                // IsCompleted is true only once input has closed and every queued line has been
                // taken, so all typed lines run before the end.
                if (lines.IsCompleted) break;
                if (lines.TryTake(out string line) && !Command(line.Trim(), ref framesToRun)) break;
            }
            else framesToRun--;

            EngineHost.Frame(FrameSeconds);
            frame++;
            // The due time is measured from the start, not from the last frame, so a slow frame is
            // made up by shorter sleeps and the rate does not drift. Frame 60 is due at 1000 ms,
            // so at 990 ms elapsed the loop sleeps 10.
            long wait = (long)(frame * FrameSeconds * 1000) - clock.ElapsedMilliseconds;
            if (wait > 0) Thread.Sleep((int)wait);
        }
        EngineHost.Quit();
        WWW.WaitForRunning(3000);
        standIn?.Dispose();
        return 0;
    }

    static bool Command(string line, ref int framesToRun)
    {
        // At most four parts, so the last keeps its spaces: "send Obj Method a b" passes "a b" as
        // the argument.
        string[] parts = line.Split(' ', 4, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0) return true;
        switch (parts[0])
        {
            case "quit": return false;
            case "space": EngineHost.PressKey(KeyCode.Space); break;
            case "escape": EngineHost.PressKey(KeyCode.Escape); break;
            case "pause": EngineHost.Pause(true); break;
            case "resume": EngineHost.Pause(false); break;
            case "frames": framesToRun = int.Parse(parts[1]); break;
            case "click":
                // The name is the rest of the line after "click ", so it may hold spaces, which
                // parts[1] alone would cut off.
                if (parts.Length < 2 || !EngineHost.Click(line.Substring(6).Trim())) Console.WriteLine("host: nothing to click named '" + (parts.Length < 2 ? "" : line.Substring(6).Trim()) + "'");
                break;
            case "drag":
                // Invariant culture, so "0.5" parses whatever the machine's locale.
                if (parts.Length < 4 || !float.TryParse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float dx) || !float.TryParse(parts[3], NumberStyles.Float, CultureInfo.InvariantCulture, out float dy))
                    Console.WriteLine("host: drag takes <object> <dx> <dy>");
                else if (!EngineHost.Drag(parts[1], new Vector2(dx, dy))) Console.WriteLine("host: nothing to drag named '" + parts[1] + "'");
                break;
            case "send":
                if (parts.Length < 3 || !EngineHost.SendMessage(parts[1], parts[2], parts.Length > 3 ? parts[3] : null))
                    Console.WriteLine("host: no receiver for '" + line + "'");
                break;
            default: Console.WriteLine("host: unknown command '" + line + "'"); break;
        }
        return true;
    }
}
