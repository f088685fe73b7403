/*
 * Gives the game tests a shared scene and drives it the way a player would. GameTest marks the
 * tutorial done, seeds Unity's random generator with 7 and builds the scene before a test runs.
 * Its helpers pass roads one at a time, latch onto poles and let go, each followed by a short Run
 * so the scene can react. TutorialGameTests derives from SceneTest directly, without that setup,
 * to walk the first run's tutorial.
 */
using System.Linq;
using TALNETRO;
using TMPro;
using UnityEngine;
using Xunit;

// The start's scene with the tutorial already done (saved before the scene loads it).
public abstract class GameTest : SceneTest
{
    protected GameTest() : base(false)
    {
        PlayerPrefs.SetInt("BigTimeSlingTutorialComplete", 1);
        // A fixed seed keeps the road sequence the same from run to run, so counts asserted below,
        // such as 27 menu roads or 2 banked tickets, hold. Another seed may change them.
        Random.InitState(7);
        Sling = SlingScene.Build();
        Run(FRAME);
    }

    protected Car Car { get { return Sling.Car; } }

    /// <summary>
    /// Passes the next road, waits 0.1 s so the game reacts, then returns the road that was passed.
    /// </summary>
    protected Road PassNext()
    {
        Road road = SlingScene.Pass();
        Run(0.1f);
        return road;
    }

    /// <summary>
    /// The road must lie ahead in Sling.Roads, or this loop never ends.
    /// </summary>
    protected void PassTo(Road road)
    {
        while (SlingScene.NextRoad() != road)
            PassNext();
    }

    // Drives up to the pole of the next road that has one, holds, and drifts around it.
    protected Pole Drift()
    {
        Pole pole = Sling.Poles[0];
        PassTo(pole.Road);
        // Places the car two units short of the road's end, 0.3 up and facing along it, so that
        // holding the button latches onto this road's pole.
        Car.transform.position = pole.Road.End.position - pole.Road.End.forward * 2f + Vector3.up * 0.3f;
        Car.transform.rotation = pole.Road.End.rotation;
        Input.SetMouseButton(0, true);
        // Fails the test if the car has not started drifting within 2 s of the button being held.
        Assert.True(RunUntil(() => Car.Drifting, 2f));
        return pole;
    }

    /// <summary>
    /// Needs the car to be latched, since it reads LatchedPole. Letting go exactly at the road's
    /// end counts as a perfect release and adds to the streak. Letting go two units past the end
    /// resets the streak to 0.
    /// </summary>
    protected void Release(bool atRoadEnd)
    {
        Transform end = Car.LatchedPole.Road.End;
        Car.transform.position = end.position + end.forward * (atRoadEnd ? 0f : 2f) + Vector3.up * 0.3f;
        Input.SetMouseButton(0, false);
        Run(0.1f);
    }

    /// <summary>
    /// GameObject.Find returns only active objects, so a null result also means the object is
    /// hidden.
    /// </summary>
    protected static GameObject Find(string name)
    {
        return GameObject.Find(name);
    }
}

public class GameTests : GameTest
{
    [Fact]
    public void MenuRoadsAreLaidEndToEndAndTheCarLatchesAndLetsGoOnItsOwn()
    {
        // Without StartGame the scene stays in the menu's Prepare state, where the car latches,
        // drifts and lets go by itself.
        Assert.True(RunUntil(() => Car.Latched, 8f));
        Pole pole = Car.LatchedPole;
        Assert.Equal(SlingGameManager.GameStates.Prepare, Sling.GameState);
        Assert.Equal(new Vector3(-6f, 5f, 0f), Sling.Roads[0].transform.position);
        Assert.Equal(9, Sling.Roads[0].RoadType);
        for (int i = 1; i < Sling.Roads.Count; i++)
            Assert.True(Vector3.Distance(Sling.Roads[i - 1].End.position, Sling.Roads[i].transform.position) < 0.01f);
        Assert.True(RunUntil(() => Car.Drifting, 2f));
        Assert.True(RunUntil(() => !Car.Latched, 2f));
        Assert.False(pole.Latched);
        Run(3f);
        // After letting go, the car travels toward lower x and is more than 10 units past the pole
        // within 3 s.
        Assert.True(Car.transform.position.x < pole.transform.position.x - 10f);
        Assert.Equal(27, Sling.Roads.Count);
    }

    [Fact]
    public void StartGameLaysTheLevelAheadAndRecyclesTheOldestRoads()
    {
        Sling.CurrentLevel.EncryptedVariable = "3";
        Run(2f);
        Sling.StartGame();
        Run(1f);
        Assert.Equal(SlingGameManager.GameStates.Playing, Sling.GameState);
        // Level 3 gives ColorIndex 2, as level 7 gives 6 and level 12 gives 11 in the tests below.
        // The glow colour is colors3 at that index.
        Assert.Equal(2, Sling.ColorIndex);
        Assert.Equal(Sling.colors3[2], Sling.MaterialGlow.color);
        Road first = Sling.Roads[0];
        Assert.Equal(9, first.RoadType);
        Assert.Equal(Vector3.zero, first.transform.position);
        Assert.True(Sling.Roads.Count > 10);
        // Every road of the level sits at x = 0 and y = 0, so the course runs along z.
        Assert.DoesNotContain(Sling.Roads, r => r.transform.position.y != 0f || r.transform.position.x != 0f);

        for (int i = 0; i < 12; i++)
            PassNext();
        Run(1.5f);
        // After twelve passes the oldest roads are recycled. The count settles at 20 or 21, and
        // the first road moves into FreeRoads under RootFreeRoads.
        Assert.InRange(Sling.Roads.Count, 20, 21);
        Assert.DoesNotContain(first, Sling.Roads);
        Assert.Contains(first, Sling.FreeRoads);
        Assert.Equal(Sling.RootFreeRoads, first.transform.parent);
    }

    [Fact]
    public void SteeringLatchesDriftsAndTenPerfectReleasesStartStarPower()
    {
        Sling.StartGame();
        Run(1f);
        Pole pole = Drift();
        Assert.True(Car.Latched);
        Assert.Same(pole, Car.LatchedPole);
        Assert.True(Sling.lineRenderer.enabled);
        Assert.Equal(pole.transform.position, Sling.lineRenderer.GetPosition(0));
        Release(true);
        Assert.False(Car.Latched);
        Assert.False(Sling.lineRenderer.enabled);
        Assert.Equal(1, Sling.Perfect.Streak);
        Assert.NotNull(Find("PerfectLabel"));
        PassNext();

        Drift();
        Release(false);
        Assert.Equal(0, Sling.Perfect.Streak);
        PassNext();

        // Star power stays off through the first nine perfect releases after the reset. It turns
        // on with the tenth, which also inverts the camera.
        for (int i = 0; i < 10; i++)
        {
            Assert.False(Car.starPower);
            Drift();
            Release(true);
            PassNext();
        }
        Assert.Equal(10, Sling.Perfect.Streak);
        Assert.True(Car.starPower);
        Assert.True(Sling.GameCamera.Inverted);
    }

    [Fact]
    public void PassingRoadsCompletesThemBoostsJumpsGlowsAndPaysTickets()
    {
        Sling.StartGame();
        Run(1f);
        for (int i = 0; i < 10; i++)
            PassNext();
        Assert.Equal(10, Sling.RoadsComplete);
        Assert.Equal(0f, Sling.CurrentTickets.GetDecryptedFloat);
        // The expected fraction, about 0.182, treats 55 as the number of roads in level 1 for this
        // seed. No tickets are paid for the first ten passes, and 1.6 are paid after twelve.
        Assert.Equal(10f / 55f, Sling.PercentComplete, 3);
        PassNext();
        PassNext();
        Assert.Equal(1.6f, Sling.CurrentTickets.GetDecryptedFloat, 3);

        while (SlingScene.NextRoad().RoadType != 1)
            PassNext();
        PassNext();
        // Passing the road after a type-1 road raises AddedBoost above 2 and CentreTime above 1.
        Assert.True(Car.AddedBoost > 2f);
        Assert.True(Car.CentreTime > 1f);
        Road arrows = PassNext();
        Assert.Equal(10, arrows.RoadType);
        // The type-10 road lifts arrowOverride1 above 2 and sets _Glow to 2. Within 0.6 s its
        // Arrow3 mesh rises above y = 10.
        Assert.True(Sling.arrowOverride1 > 2f);
        Assert.Equal(2f, Sling.arrowMaterials1[0].GetFloat("_Glow"));
        Run(0.6f);
        Assert.True(arrows.transform.Find("Meshes/Arrow3").position.y > 10f);

        while (SlingScene.NextRoad().RoadType != 13)
            PassNext();
        PassNext();
        float tickets = Sling.CurrentTickets.GetDecryptedFloat;
        Road ticketRoad = PassNext();
        Assert.False(ticketRoad.Ticket.gameObject.activeSelf);
        Assert.Equal(tickets + 1.8f, Sling.CurrentTickets.GetDecryptedFloat, 3);

        while (SlingScene.NextRoad().RoadType != 8)
            PassNext();
        Input.SetKeyDown(KeyCode.S);
        Run(FRAME);
        Road jump = SlingScene.NextRoad();
        Collider carCollider = Car.GetComponent<Collider>();
        // OnTriggerExit is sent three times by hand. The first starts the jump. After the second
        // and 0.4 s, Cannon0's particles play. The third ends the jump and turns off the star
        // power set with S.
        jump.SendMessage("OnTriggerExit", carCollider);
        Assert.True(Car.Jumping);
        jump.SendMessage("OnTriggerExit", carCollider);
        Run(0.4f);
        Assert.True(jump.transform.Find("Meshes/Cannon0").GetComponent<ParticleSystem>().isPlaying);
        jump.SendMessage("OnTriggerExit", carCollider);
        Assert.False(Car.Jumping);
        Assert.False(Car.starPower);
    }

    [Fact]
    public void CompletingEveryRoadOfTheLevelRaisesItAndTheNextLevelFollows()
    {
        Sling.StartGame();
        Run(1f);
        // No type-8 road comes up while the level is still 1. The road that is next once the level
        // turns 2 is type 8.
        while (Sling.CurrentLevel.GetDecryptedInt == 1)
        {
            Assert.NotEqual(8, SlingScene.NextRoad().RoadType);
            PassNext();
        }
        Road jump = SlingScene.NextRoad();
        Assert.Equal(8, jump.RoadType);
        // The jump is followed by one type-9 road and four type-0 roads. The completed-road count
        // and the percentage both restart at 0 for the new level.
        Assert.Equal(new[] { 9, 0, 0, 0, 0 }, Sling.Roads.SkipWhile(r => r != jump).Skip(1).Take(5).Select(r => r.RoadType));
        Assert.Equal(0, Sling.RoadsComplete);
        Assert.Equal(0f, Sling.PercentComplete);
        PassNext();
        Assert.Equal(1, Sling.ColorIndex);
        Assert.Equal(Sling.colors3[1], Sling.MaterialGlow.color);
        Assert.Equal("2", Find("CircleLeftText").GetComponent<TextMeshProUGUI>().text);
        Run(1f);
        // Within a second, more than eight roads follow the jump, so the next level is being laid.
        Assert.True(Sling.Roads.SkipWhile(r => r != jump).Count() > 8);
    }

    [Fact]
    public void AWallHitEndsTheRunUnlessStarPowerTakesIt()
    {
        Sling.StartGame();
        Run(1f);
        for (int i = 0; i < 13; i++)
            PassNext();
        Input.SetKeyDown(KeyCode.S);
        Run(FRAME);
        // A crash with star power on takes the star power, resets the inverted camera and keeps
        // the run in Playing. A second crash after 1.1 s ends the run.
        Sling.GameCamera.Invert();
        SlingScene.Crash();
        Assert.False(Car.starPower);
        Assert.False(Sling.GameCamera.Inverted);
        Assert.Equal(SlingGameManager.GameStates.Playing, Sling.GameState);

        Run(1.1f);
        SlingScene.Crash();
        Run(0.1f);
        Assert.Equal(SlingGameManager.GameStates.GameOver, Sling.GameState);
        // The 2.4 tickets from 13 passes are banked as 2, and level 1 is saved. The game-over
        // panel opens and the lost-game interstitial count becomes 1.
        Assert.Equal(2, ScoreManager.Instance.Tickets);
        Assert.Equal(1, PlayerPrefs.GetInt("BigTimeSlingLevel", 0));
        Assert.Equal(PANEL.GAMEOVER, PanelManager.Instance.type);
        Assert.Equal(1, PlayerPrefs.GetInt("BigTimePlayerLostGameInterstitialAdCount", 0));
        Wheel[] wheels = Car.GetComponentsInChildren<Wheel>(true);
        // The crash leaves two wheels on the car. After 2.5 s there are none, and the explosion
        // sound has been logged.
        Assert.Equal(2, wheels.Length);
        Assert.True(Car.transform.Find("deathParticles").GetComponent<ParticleSystem>().isPlaying);
        Run(2.5f);
        Assert.Empty(Car.GetComponentsInChildren<Wheel>(true));
        Assert.Contains("AudioManager: play GameSounds/Explosion", Logs);
    }

    [Fact]
    public void RestartAndQuitClearTheRun()
    {
        Sling.StartGame();
        Run(1f);
        Drift();
        Release(true);
        Drift();
        // Two latches leave 16 free trails, four fewer than the 20 that RestartGame restores
        // below.
        Assert.Equal(16, Sling.freeTrails.Count);
        SlingScene.Crash();
        Run(3f);
        PanelManager.Instance.OpenPanel(PANEL.NONE);
        Input.SetMouseButton(0, false);

        Sling.RestartGame();
        Run(FRAME);
        Assert.Equal(SlingGameManager.GameStates.Playing, Sling.GameState);
        Assert.Equal(Vector3.zero, Sling.Roads[0].transform.position);
        Assert.Equal(0, Sling.RoadsComplete);
        Assert.Equal(0, Sling.Perfect.Streak);
        Assert.False(Car.Latched);
        // Restart puts every trail back in the pool and keeps only poles whose roads are still
        // laid. It also reattaches four wheels, the first at (-0.6, 0, 0.8).
        Assert.Equal(20, Sling.freeTrails.Count);
        Assert.All(Sling.Poles, p => Assert.Contains(p.Road, Sling.Roads));
        Assert.Equal(4, Car.GetComponentsInChildren<Wheel>(true).Count(w => !w.IsFree));
        Assert.Equal(new Vector3(-0.6f, 0f, 0.8f), Car.GetComponentsInChildren<Wheel>()[0].transform.localPosition);

        Run(1f);
        Sling.QuitGame();
        Run(FRAME);
        Assert.Equal(SlingGameManager.GameStates.Prepare, Sling.GameState);
        Assert.Equal(new Vector3(-6f, 5f, 0f), Sling.Roads[0].transform.position);
        // QuitGame returns to the menu, with one road at the menu position and no poles, and the
        // car starts latching by itself again.
        Assert.Single(Sling.Roads);
        Assert.Empty(Sling.Poles);
        Assert.True(RunUntil(() => Car.Latched, 8f));
    }

    [Fact]
    public void TheCharacterShowsItsModelAndColours()
    {
        Run(2f);
        // Setting CurrentCharacterIndex swaps the model at once: only Character2 is active. Its
        // exhaust, death particles and body take the colours for index 2.
        Sling.CurrentCharacterIndex = 2;
        Assert.Null(Find("Character0"));
        Assert.NotNull(Find("Character2"));
        Assert.Equal(Sling.primaryColors[2], Car.transform.Find("Mesh/Character2/Exhaust").GetComponent<ParticleSystem>().main.startColor.colorMin);
        Assert.Equal(Sling.secondaryColors[2], Car.transform.Find("deathParticles2").GetComponent<ParticleSystem>().main.startColor.colorMax);
        Assert.Equal(new Color(0.36f, 0.4f, 0.88f), Car.transform.Find("Mesh/Character2/Body").GetComponent<SkinnedMeshRenderer>().sharedMaterial.color);
    }

    [Fact]
    public void APlatformPanelOrPopupPausesTheGameUntilItCloses()
    {
        Sling.StartGame();
        Run(1f);
        Vector3 velocity = Car.CarRigidbody.velocity;
        PanelManager.Instance.OpenPanel(PANEL.FREE_STUFF);
        Run(0.1f);
        Vector3 position = Car.transform.position;
        Run(0.5f);
        Assert.True(Sling.Paused);
        // While the FREE_STUFF panel is open, the car does not move over 0.5 s and ProgressUI is
        // hidden. Closing the panel restores the forward speed within two decimals.
        Assert.Null(Find("ProgressUI"));
        Assert.Equal(position, Car.transform.position);
        PanelManager.Instance.OpenPanel(PANEL.NONE);
        Run(0.1f);
        Assert.False(Sling.Paused);
        Assert.NotNull(Find("ProgressUI"));
        Assert.Equal(velocity.z, Car.CarRigidbody.velocity.z, 2);

        // A popup holds the car with a kinematic rigidbody until OK is clicked, after which the
        // car moves on in z.
        ForegroundManager.Instance.OpenPopupSimple(POPUP.SIMPLE_DIALOG, "hi", null, null, null);
        Run(0.1f);
        Assert.True(Car.CarRigidbody.isKinematic);
        ForegroundManager.Instance.ClickOk();
        Run(0.1f);
        Assert.False(Car.CarRigidbody.isKinematic);
        Assert.True(Car.transform.position.z > position.z);
    }

    [Fact]
    public void TheLevelReachedIsLoadedAtTheNextStart()
    {
        Sling.CurrentLevel.EncryptedVariable = "7";
        Sling.StartGame();
        Run(1f);
        SlingScene.Crash();
        // The host is cleared and the scene is built again, so the level saved by the crash has to
        // be read back on start.
        Host.Clear();
        Sling = SlingScene.Build();
        Run(FRAME);
        Assert.Equal(7, Sling.CurrentLevel.GetDecryptedInt);
        Sling.StartGame();
        Run(FRAME);
        Assert.Equal(6, Sling.ColorIndex);
        Assert.Equal("7", Find("CircleLeftText").GetComponent<TextMeshProUGUI>().text);
    }

    [Fact]
    public void DebugKeysSetTheLevelStarPowerSlowMotionAndCubes()
    {
        // L applies Lvl as the level and saves it. S turns on star power, X toggles the time scale
        // between 0.05 and 1, and C steps the debug cubes.
        Sling.Lvl = 12;
        Input.SetKeyDown(KeyCode.L);
        Run(FRAME);
        Assert.Equal(12, Sling.CurrentLevel.GetDecryptedInt);
        Assert.Equal(12, PlayerPrefs.GetInt("BigTimeSlingLevel", 0));
        Assert.Equal(11, Sling.ColorIndex);
        Input.SetKeyDown(KeyCode.S);
        Run(FRAME);
        Assert.True(Car.starPower);
        Input.SetKeyDown(KeyCode.X);
        Run(FRAME);
        Assert.Equal(0.05f, Time.timeScale);
        Input.SetKeyDown(KeyCode.X);
        Run(FRAME);
        Assert.Equal(1f, Time.timeScale);
        Input.SetKeyDown(KeyCode.C);
        Run(FRAME);
        Assert.Null(Find("DebugCube1"));
        Input.SetKeyDown(KeyCode.C);
        Run(FRAME);
        Assert.NotNull(Find("DebugCube2"));
    }
}

/// <summary>
/// Derives from SceneTest without GameTest's setup, so the tutorial is not marked complete and the
/// first run plays it.
/// </summary>
public class TutorialGameTests : SceneTest
{
    [Fact]
    public void TheFirstRunTeachesLatchingAndReleasingThenCountsAsDone()
    {
        Sling.StartGame();
        Run(1f);
        Assert.True(Vector3.Distance(new Vector3(0f, 0.3f, 10f), Sling.Car.transform.position) < 9f);
        SlingScene.Pass();
        Run(0.5f);
        // After the first pass the tutorial pauses and holds the car still with a kinematic
        // rigidbody.
        Assert.True(Sling.TutorialPause);
        Assert.True(Sling.Car.CarRigidbody.isKinematic);
        Pole pole = Sling.Poles[0];
        for (int i = 0; i < 4; i++)
            SlingScene.Pass();
        // Holding the button latches onto the first pole and ends the pause. Within 3 s the
        // tutorial reaches step 1, and the pole is let go and removed.
        Input.SetMouseButton(0, true);
        Run(0.1f);
        Assert.Same(pole, Sling.Car.LatchedPole);
        Assert.False(Sling.TutorialPause);
        Assert.True(RunUntil(() => Sling.CurrentTutorialStep == 1, 3f));
        Assert.False(pole.Latched);
        Assert.DoesNotContain(pole, Sling.Poles);
        Assert.False(Sling.GameManager.TutorialComplete);
        // The step stays at 1 while the button is held. It moves to 2 only after release, which
        // also marks the tutorial complete and saves that to PlayerPrefs.
        Run(1.5f);
        Assert.Equal(1, Sling.CurrentTutorialStep);
        Input.SetMouseButton(0, false);
        Run(1f);
        Assert.Equal(2, Sling.CurrentTutorialStep);
        Assert.True(Sling.GameManager.TutorialComplete);
        Assert.Equal(1, PlayerPrefs.GetInt("BigTimeSlingTutorialComplete", 0));
        Assert.False(Sling.Car.Latched);
        Assert.False(Sling.TutorialPause);
    }
}
