/*
 * Checks how NetworkListener decides whether the game is connected and what the ticket strip
 * shows. It covers timed server checks, counted through isConnectedCallback log lines, and the
 * alerts and lock that show when neither the server nor the device network answers. It also covers
 * calls recorded by hand as failed or successful.
 */
using System.Linq;
using TALNETRO;
using UnityEngine;
using Xunit;

public class NetworkListenerTests : RestTest
{
    StripOnline Strip => ForegroundManager.Instance.stripPanel.Online;
    int Checks => Logs.Count(l => l.StartsWith("isConnectedCallback"));

    [Fact]
    public void AsItWakesAndEveryTenSecondsInTheMainSceneItAsksTheServer()
    {
        Application.internetReachability = NetworkReachability.NotReachable; // only the server's answer says connected
        Assert.True(RunUntil(() => Checks == 1, 1f));
        // No second check comes in the nine seconds after the first, but one comes within the next
        // two, so checks run about ten seconds apart.
        Run(9f);
        Assert.Equal(1, Checks);
        Assert.True(RunUntil(() => Checks == 2, 2f));
        Assert.Contains("isConnectedCallback Setting _connected to True", Logs);
        Assert.False(Strip.noConnectionAlert1.activeSelf);

        // Once the current scene is the game scene, eleven seconds pass with no further check.
        PlatformPanelManager.Instance.currentScene = SCENE.GAME;
        Run(11f);
        Assert.Equal(2, Checks);
    }

    [Fact]
    public void WithoutAnAnswerOrANetworkTheStripShowsWithTheLockByTheTickets()
    {
        Constants.SERVER_URL = ClosedUrl();
        Assert.True(RunUntil(() => Checks == 1, 10.5f));
        Assert.False(Strip.noConnectionAlert1.activeSelf); // the device still has a network

        Application.internetReachability = NetworkReachability.NotReachable;
        // The ticket text set here decides where the lock is placed, following the font-size rule
        // below.
        Strip.ticketSize.text = "1,234";
        Assert.True(RunUntil(() => Strip.noConnectionAlert1.activeSelf, 10.5f));
        Assert.True(Strip.noConnectionAlert2.activeSelf && Strip.ticketLock.activeSelf);
        // font size 40: 30 to start, 12.5 for each '1' or ',', 25 for other characters
        Assert.Equal(-130f, Strip.ticketLock.GetComponent<RectTransform>().anchoredPosition.x, 3);

        Constants.SERVER_URL = Server.Url;
        Assert.True(RunUntil(() => !Strip.noConnectionAlert1.activeSelf, 2f));
        Assert.False(Strip.noConnectionAlert2.activeSelf || Strip.ticketLock.activeSelf);
    }

    [Fact]
    public void RecordedCallsSetTheStateAndTheStrip()
    {
        NetworkListener listener = NetworkListener.Instance;
        listener.RecordFailedCallToDb();
        Assert.True(listener.Connected); // the device has a network
        Assert.False(Strip.noConnectionAlert1.activeSelf);

        Application.internetReachability = NetworkReachability.NotReachable;
        listener.RecordFailedCallToDb();
        Assert.False(listener.Connected);
        Assert.True(Strip.noConnectionAlert1.activeSelf);
        Assert.False(listener.AbleToConnectWithNetwork());

        listener.RecordSuccessfulCall();
        Assert.True(listener.Connected);
        Assert.False(Strip.noConnectionAlert1.activeSelf);
        Assert.True(listener.AbleToConnectWithNetwork());

        // After a failed call and a restored network, AbleToConnectWithNetwork(true) reports true
        // and hides the alert again.
        listener.RecordFailedCallToDb();
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Assert.True(listener.AbleToConnectWithNetwork(true));
        Assert.False(Strip.noConnectionAlert1.activeSelf);
    }
}
