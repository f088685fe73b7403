/*
 * Checks game rules that play out over many frames or inputs. These are which road types
 * GetNextRoadIndex may pick at each level and how soon a type may repeat, ticket totals under a
 * comma-decimal culture, and the screech sound while drifting. They also cover how long a released
 * pole and its trails stay, and how roads fade when the height changes. Each test starts from the
 * GameTest scene and drives it with Run, PassNext, Drift and Release.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TALNETRO;
using UnityEngine;
using Xunit;

public class RuleGameTests : GameTest
{
    /// <summary>
    /// Minimum level at which each road type may be picked. A type that is not in this map fails
    /// the test through the KeyNotFoundException thrown by the Gate lookup.
    /// </summary>
    private static readonly Dictionary<int, int> Gate = new Dictionary<int, int>
    {
        { 0, 1 }, { 2, 1 }, { 3, 1 }, { 4, 1 }, { 5, 1 }, { 14, 5 }, { 15, 5 }, { 6, 10 }, { 7, 10 }, { 20, 15 }, { 21, 15 },
        { 16, 20 }, { 17, 20 }, { 18, 25 }, { 19, 25 }, { 22, 50 }, { 23, 50 }, { 11, 75 }, { 12, 75 }, { 24, 100 }, { 25, 100 },
    };

    /// <summary>
    /// Base repeat gap for each road type. The gap actually required is this value minus the level,
    /// clamped to 0..40, and every gap must also exceed 1.
    /// </summary>
    private static readonly Dictionary<int, int> Cooldown = new Dictionary<int, int>
    {
        { 6, 45 }, { 7, 45 }, { 16, 60 }, { 17, 60 }, { 14, 50 }, { 15, 50 }, { 20, 80 }, { 21, 80 }, { 18, 90 }, { 19, 90 },
        { 22, 100 }, { 23, 100 }, { 11, 150 }, { 12, 150 }, { 24, 150 }, { 25, 150 },
    };

    [Fact]
    public void NextRoadTypesKeepTheirLevelGatesAndCooldowns()
    {
        Run(2f);
        // GetNextRoadIndex is private, so it is reached by reflection. If it is renamed, next is
        // null and the Invoke call throws.
        MethodInfo next = typeof(SlingGameManager).GetMethod("GetNextRoadIndex", BindingFlags.Instance | BindingFlags.NonPublic);
        foreach (int level in new[] { 1, 4, 5, 9, 10, 15, 20, 24, 25, 49, 50, 75, 99, 100, 130 })
        {
            // The level is written as its stored string, and PrepareGame runs again so the picks
            // below are made for that level.
            Sling.CurrentLevel.EncryptedVariable = level.ToString();
            Sling.PrepareGame();
            var last = new Dictionary<int, int>();
            for (int pick = 0; pick < 400; pick++)
            {
                int type = (int)next.Invoke(Sling, null);
                Assert.True(Gate[type] <= level, "type " + type + " at level " + level);
                if (Cooldown.ContainsKey(type) && last.ContainsKey(type))
                {
                    // Example: type 6 at level 10 gives 45 - 10 = 35, so it may come back only
                    // more than 35 picks later. At level 1 the 44 is clamped to 40, and at level
                    // 130 type 11 gives 20.
                    int cooldown = Mathf.Clamp(Cooldown[type] - level, 0, 40);
                    Assert.True(pick - last[type] > Mathf.Max(cooldown, 1), "type " + type + " again after " + (pick - last[type]) + " at level " + level);
                }
                last[type] = pick;
            }
            // Within 400 picks, every type unlocked at this level must appear at least once, and
            // no other type may appear.
            Assert.Equal(Gate.Where(g => g.Value <= level).Select(g => g.Key).OrderBy(t => t), last.Keys.OrderBy(t => t));
        }
    }

    [Fact]
    public void TicketsAddUpInTheGamesOwnFormattingUnderACommaCulture()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        // In de-DE the decimal separator is a comma, so the ticket total must survive the game's
        // own formatting under that culture. The finally block puts the caller's culture back for
        // later tests.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            Sling.StartGame();
            Run(1f);
            for (int i = 0; i < 13; i++)
                PassNext();
            Assert.Equal(2.4f, Sling.CurrentTickets.GetDecryptedFloat, 3);
            // Passing a ticket road hides its ticket, so the ticket is switched back on and the
            // trigger is sent by hand to collect it, which adds 1.
            Sling.Roads.Last().Ticket.gameObject.SetActive(true);
            Sling.Roads.Last().Ticket.SendMessage("OnTriggerEnter", Car.GetComponent<Collider>());
            Assert.Equal(3.4f, Sling.CurrentTickets.GetDecryptedFloat, 3);
            SlingScene.Crash();
            // The crash banks the run's 3.4 tickets as the whole number 3.
            Assert.Equal(3, ScoreManager.Instance.Tickets);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void TheScreechLoopsWhileTheCarDriftsAndStopsOnRelease()
    {
        Sling.StartGame();
        Run(1f);
        Drift();
        Assert.True(AudioManager.IsPlaying("GameSounds/CarScreech", SoundType.SFX));
        Release(true);
        Assert.False(AudioManager.IsPlaying("GameSounds/CarScreech", SoundType.SFX));
    }

    [Fact]
    public void AReleasedPoleStaysUntilItsRoadIsPassedAndTrailsGoBackWithTheirRoad()
    {
        Sling.StartGame();
        Run(1f);
        Pole pole = Drift();
        Assert.Equal(18, Sling.freeTrails.Count);
        Run(0.2f);
        Input.SetMouseButton(0, false);
        Run(0.1f);
        Assert.False(Car.Latched);
        // The released pole is still Poles[0], so holding the button again latches the same pole.
        Input.SetMouseButton(0, true);
        Run(0.1f);
        Assert.Same(pole, Car.LatchedPole);
        Release(true);
        Assert.Same(pole, Sling.Poles[0]);
        PassNext();
        Assert.DoesNotContain(pole, Sling.Poles);

        // S turns on star power, so the crash below is absorbed and the run goes on.
        Input.SetKeyDown(KeyCode.S);
        Run(FRAME);
        Pole second = Drift();
        SlingScene.Crash();
        Assert.DoesNotContain(second, Sling.Poles);
        Assert.False(second.Latched);
        Input.SetMouseButton(0, false);
        Run(0.1f);
        Assert.False(Car.Latched);

        // After the re-latch on this pole and a latch on the next one, 14 trails are free. Once
        // this pole's road is recycled and 1.2 s pass, the count is back to 18.
        Assert.Equal(14, Sling.freeTrails.Count);
        while (Sling.Roads.Contains(pole.Road))
            PassNext();
        Run(1.2f);
        Assert.Equal(18, Sling.freeTrails.Count);
    }

    [Fact]
    public void ClimbingAndDroppingHeightsFadeTheRoadsInAndOut()
    {
        Sling.CurrentLevel.EncryptedVariable = "20";
        Sling.StartGame();
        Run(1f);
        bool rose = false, dropped = false;
        for (int i = 0; i < 80 && !(rose && dropped); i++)
        {
            int height = Sling.Height;
            PassNext();
            if (Sling.Height == height)
                continue;
            // The roads from the next one onward are captured before waiting 1.1 s for the fade.
            List<Road> roads = Sling.Roads.SkipWhile(r => r != SlingScene.NextRoad()).ToList();
            Run(1.1f);
            if (Sling.Height > height)
            {
                rose = true;
                Assert.All(roads.Where(r => r.Height == Sling.Height), r => Assert.Equal(1f, r.TrailAlpha, 2));
            }
            else
            {
                dropped = true;
                Assert.All(roads.Where(r => r.Height > Sling.Height), r => Assert.True(r.Faded && r.TrailAlpha < 0.3f));
            }
        }
        Assert.True(rose && dropped);
    }
}
