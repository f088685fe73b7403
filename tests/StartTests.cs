using TALNETRO;
using Xunit;

public class StartTests : SceneTest
{
    [Fact]
    public void TheStartLaysTheMenuPlaysARunEndsItAndGoesBackToTheMenu()
    {
        Run(4f);
        Assert.Equal(SlingGameManager.GameStates.Prepare, Sling.GameState);
        Assert.True(Sling.Roads.Count > 20);

        // The start's pass: the car drives the road at its speed, then leaves it; typed back to back from the start.
        Sling.StartGame();
        int complete = Sling.RoadsComplete;
        for (int i = 0; i < 14; i++)
        {
            Run(SlingScene.DriveTime());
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
        Assert.True(Sling.RoadsComplete < complete + 14);

        Sling.QuitGame();
        Run(2f);
        Assert.Equal(SlingGameManager.GameStates.Prepare, Sling.GameState);
        Assert.Contains("state Prepare", SlingScene.State());
    }
}
