// The start: builds the Sling scene with the game-server stand-in beside it, runs the player loop in step
// with the real clock, and turns each typed command into what Unity and its player would deliver.
using System;
using System.Globalization;
using System.Threading;
using GameServerStandIn;
using TALNETRO;
using UnityEngine;

/// <summary>
/// Runs the game scene against a local game server and drives it from typed commands, one per line
/// of standard input. The server's address goes into Constants.SERVER_URL before the scene is
/// built, so the platform's requests reach it. Each line is echoed and then mapped to a mouse or
/// key input, a game or panel call, or a SlingScene physics event. After each accepted command, one
/// frame runs so Update sees the input. Wait paces frames against the real clock, so timers in the
/// game move at wall-clock speed.
/// </summary>
public static class Program
{
    /// <summary>
    /// One frame of game time, 1/60 s. Every frame step uses it, and Wait paces the real clock
    /// against it.
    /// </summary>
    private const float FRAME = 1f / 60f;

    public static int Main()
    {
        using (var server = new GameServer(GameServer.PortSetting))
        {
            // Set before the scene is built, so every network call from the platform objects goes
            // to the local server rather than to the environment or default URL.
            Constants.SERVER_URL = server.Url;
            Debug.Log("Game server stand-in on " + server.Url + ", PlayerPrefs in " + PlayerPrefs.FilePath);
            SlingGameManager sling = SlingScene.Build();
            // One frame after building lets the new objects run their start-up before the first
            // command arrives.
            Wait(FRAME);

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                // RemoveEmptyEntries collapses repeated spaces, so "wait   2" gives the two words
                // "wait" and "2".
                string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                    continue;
                Console.WriteLine("> " + string.Join(" ", words));
                // A missing argument becomes empty, which every parse below rejects, so the
                // command falls through to the usage line.
                string argument = words.Length > 1 ? words[1] : string.Empty;
                switch (words[0])
                {
                    case "wait":
                        // The invariant culture makes "0.5" parse the same in every locale. A bad
                        // number prints the usage instead of waiting.
                        if (!float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
                            goto default;
                        Wait(seconds);
                        // continue skips the frame at the end of the loop, because Wait has
                        // already advanced time.
                        continue;
                    case "press": Input.SetMouseButton(0, true); break;
                    case "release": Input.SetMouseButton(0, false); break;
                    case "key":
                        // TryParse also accepts numeric text such as "999" that names no key, so
                        // IsDefined rejects it.
                        if (!Enum.TryParse(argument, true, out KeyCode key) || !Enum.IsDefined(typeof(KeyCode), key))
                            goto default;
                        if (words.Length > 2)
                        {
                            // Key L sets the level from Lvl, which a developer sets in the inspector first.
                            if (key != KeyCode.L || !int.TryParse(words[2], out int level))
                                goto default;
                            sling.Lvl = level;
                        }
                        // The level is set before the key press is queued, so whatever handles L
                        // in the next frame reads the new Lvl.
                        Input.SetKeyDown(key);
                        break;
                    case "start": sling.StartGame(); break;
                    // The game-over panel's buttons close it before the call.
                    case "restart": PanelManager.Instance.OpenPanel(PANEL.NONE); sling.RestartGame(); break;
                    case "quit": PanelManager.Instance.OpenPanel(PANEL.NONE); sling.QuitGame(); break;
                    // Time runs first until the car would reach the next road's end at its own
                    // speed. Only then are that road's pickups and trigger exits delivered.
                    case "pass": Wait(SlingScene.PassTime()); SlingScene.Pass(); break;
                    case "crash": SlingScene.Crash(); break;
                    case "ok": ForegroundManager.Instance.ClickOk(); break;
                    case "cancel": ForegroundManager.Instance.ClickCancel(); break;
                    case "panel":
                        if (!Enum.TryParse(argument, true, out PANEL panel) || !Enum.IsDefined(typeof(PANEL), panel))
                            goto default;
                        PanelManager.Instance.OpenPanel(panel);
                        break;
                    case "character":
                        if (!int.TryParse(argument, out int character) || character < 0 || character >= SlingScene.CHARACTERS)
                            goto default;
                        sling.CurrentCharacterIndex = character;
                        break;
                    // Querying prints and skips the frame, so it never changes the game.
                    case "state": Console.WriteLine(SlingScene.State()); continue;
                    default: Console.WriteLine("commands: wait <seconds>, press, release, key <L|S|X|C> (key L <level>), start, restart, quit, pass, crash, ok, cancel, panel <NAME>, character <0-2>, state"); continue;
                }
                // Each accepted command gets exactly one frame, so a press, release or key reaches
                // Update during that frame.
                Wait(FRAME);
            }
        }
        return 0;
    }

    // Runs the player loop for that long, a frame every 1/60 s of the real clock.
    private static void Wait(float seconds)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        double elapsed = 0;
        // The 0.0001 s slack absorbs float rounding, so 60 additions of FRAME that land just short
        // of 1 s do not add a 61st frame. Wait(FRAME) runs exactly one frame.
        while (elapsed < seconds - 0.0001)
        {
            SlingScene.Frame(FRAME);
            elapsed += FRAME;
            // The sleep is simulated time minus real time. After the first frame, 0.0167 s
            // simulated against 0.002 s real sleeps 14 ms. When frames run slower than real time,
            // no sleep happens and the loop catches up.
            int sleep = (int)((elapsed - clock.Elapsed.TotalSeconds) * 1000);
            if (sleep > 0)
                Thread.Sleep(sleep);
        }
    }
}
