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

        Sling.StartGame();
        Run(3f);
        Assert.Equal(SlingGameManager.GameStates.Playing, Sling.GameState);
        int laid = Sling.Roads.Count;
        Assert.True(laid > 5);
        int complete = Sling.RoadsComplete;
        SlingScene.Pass();
        SlingScene.Pass();
        Assert.Equal(complete + 2, Sling.RoadsComplete);
        Assert.True(Sling.PercentComplete > 0f);

        SlingScene.Crash();
        Run(3f);
        Assert.Equal(SlingGameManager.GameStates.GameOver, Sling.GameState);
        Assert.Equal(PANEL.GAMEOVER, PanelManager.Instance.type);

        PanelManager.Instance.OpenPanel(PANEL.NONE);
        Sling.RestartGame();
        Run(2f);
        Assert.Equal(SlingGameManager.GameStates.Playing, Sling.GameState);
        Assert.True(Sling.RoadsComplete < complete + 2);

        Sling.QuitGame();
        Run(2f);
        Assert.Equal(SlingGameManager.GameStates.Prepare, Sling.GameState);
        Assert.Contains("state Prepare", SlingScene.State());
    }
}
