using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using GameServerStandIn;
using TALNETRO;
using UnityEngine;

// Each test gets the start's scene, built afresh, its own PlayerPrefs file and a game-server stand-in on 127.0.0.1.
public abstract class SceneTest : IDisposable
{
    protected const float FRAME = 1f / 60f;

    protected readonly GameServer Server;
    protected SlingGameManager Sling;
    protected readonly List<string> Logs = new List<string>();
    /// <summary>
    /// A file for each test instance, deleted in Dispose, so saved prefs never carry over.
    /// </summary>
    private readonly string _prefs = Path.Combine(Path.GetTempPath(), "bigtime-test-" + Guid.NewGuid() + ".json");

    // The test thread drives the game loop and sleeps to keep pace with the clock while a request waits;
    // the server stand-in and the requests run on pool threads, which must not starve on a 2-core machine.
    static SceneTest()
    {
        // Raising the minimum lets the pool create these threads at once instead of adding them
        // slowly.
        ThreadPool.SetMinThreads(16, 16);
    }

    protected SceneTest(bool buildScene = true)
    {
        Host.Clear();
        PlayerPrefs.FilePath = _prefs;
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Server = new GameServer();
        Constants.SERVER_URL = Server.Url;
        // The log event is static, so Dispose must unsubscribe or later tests would keep filling
        // this list.
        Application.logMessageReceived += Collect;
        if (buildScene)
        {
            Sling = SlingScene.Build();
            // One frame lets the scene's start-up run before the test does.
            Run(FRAME);
        }
    }

    private void Collect(string message, string stackTrace, LogType type)
    {
        Logs.Add(message);
    }

    // Game time passes as fast as the machine allows (the stand-in keeps pace with the clock while a request waits).
    protected void Run(float seconds)
    {
        // The tolerance absorbs float drift from adding 1/60, so Run(0.5f) runs 30 frames, not 31.
        for (float t = 0f; t < seconds - 0.0001f; t += FRAME)
            SlingScene.Frame(FRAME);
    }

    protected bool RunUntil(Func<bool> condition, float maxSeconds)
    {
        // The condition is checked before each frame and once after the last, so a zero limit
        // still checks once.
        for (float t = 0f; t < maxSeconds; t += FRAME)
        {
            if (condition())
                return true;
            SlingScene.Frame(FRAME);
        }
        return condition();
    }

    public void Dispose()
    {
        Application.logMessageReceived -= Collect;
        Host.Clear();
        Server.Dispose();
        File.Delete(_prefs);
    }
}
