/*
 * Drives the built scene through whole runs with SlingScene's simulated passes, presses and
 * crashes, then checks the game states, the panels and the road counters. The first test goes from
 * the menu through play, game over, restart and quit. The second repeats the pass, press and
 * release timing until a perfect release leads to a latch on the following pole.
 */
using System.Linq;
using TALNETRO;
using UnityEngine;
using Xunit;

public class StartTests : SceneTest
{
    [Fact]
    public void TheStartLaysTheMenuPlaysARunEndsItAndGoesBackToTheMenu()
    {
        // Four seconds lets the menu scene settle and lay out its roads before anything is
        // checked.
        Run(4f);
        Assert.Equal(SlingGameManager.GameStates.Prepare, Sling.GameState);
        Assert.True(Sling.Roads.Count > 20);

        // The start's pass: the car drives the road at its speed, then leaves it; typed back to back from the start.
        Sling.StartGame();
        int complete = Sling.RoadsComplete;
        for (int i = 0; i < 14; i++)
        {
            // Each step runs SlingScene.PassTime of game time and then passes one road, so
            // RoadsComplete rises by exactly one per step.
            Run(SlingScene.PassTime());
            SlingScene.Pass();
        }
        Assert.Equal(SlingGameManager.GameStates.Playing, Sling.GameState);
        Assert.Equal(complete + 14, Sling.RoadsComplete);
        Assert.InRange(Sling.PercentComplete, 0.01f, 1f);
        Assert.DoesNotContain(Logs, l => l.Contains("Exception"));

        SlingScene.Crash();
        Run(3f);
        Assert.Equal(SlingGameManager.GameStates.GameOver, Sling.GameState);
        Assert.Equal(PANEL.GAMEOVER, PanelManager.Instance.type);

        PanelManager.Instance.OpenPanel(PANEL.NONE);
        Sling.RestartGame();
        Run(2f);
        Assert.Equal(SlingGameManager.GameStates.Playing, Sling.GameState);
        // The restart starts the run over, so the count falls below what the first run reached.
        Assert.True(Sling.RoadsComplete < complete + 14);

        Sling.QuitGame();
        Run(2f);
        Assert.Equal(SlingGameManager.GameStates.Prepare, Sling.GameState);
        Assert.Contains("state Prepare", SlingScene.State());
    }

    // The start's steps: pass, wait 0.12, press, wait 0.03; once latched, release as the drift begins.
    [Fact]
    public void AfterAPerfectReleaseThroughTheStartTheNextPoleRoadLatchesAgain()
    {
        Sling.GameManager.TutorialComplete = true;
        Sling.StartGame();
        Pole next = null;
        for (int i = 0; i < 12; i++)
        {
            Run(SlingScene.PassTime());
            SlingScene.Pass();
            // Each wait gets one frame on top of its stated time.
            Run(FRAME + 0.12f);
            Input.SetMouseButton(0, true);
            Run(FRAME + 0.03f);
            Pole latched = Sling.Car.LatchedPole;
            if (latched != null)
            {
                if (next != null)
                {
                    Assert.Same(next, latched);
                    return;
                }
                // The predicted pole is the one after the latched pole in Poles order; ElementAt
                // throws if the latched pole is the last one.
                next = Sling.Poles.SkipWhile(p => p != latched).ElementAt(1);
                Assert.True(RunUntil(() => Sling.Car.Drifting, 1f));
            }
            Input.SetMouseButton(0, false);
            Run(FRAME + 0.1f);
            // The streak stays 0 until the first latch and becomes 1 once that release is perfect.
            Assert.Equal(next == null ? 0 : 1, Sling.Perfect.Streak);
        }
        // Reached only when twelve passes never latch onto the predicted next pole.
        Assert.Fail("no second latch");
    }
}
