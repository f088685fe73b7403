/*
 * Tests of the scene's ad mediator, driven through the mediator's static events and the state of
 * its ironSource and AdMob adapters. AdTest attaches one recorder to each of six mediator events
 * when a test is built, so every test reads the order of what happened from Events, and it
 * detaches them and resets the shared ad lists on disposal. Its helpers either change the scene's
 * own mediator (Banner, Open) or build a separate one (Mediator) with chosen adapters under a
 * fresh object. AdJobTests go through whole flows such as finished games and full-screen ads,
 * while AdRuleTests pin single rules such as list order, panels, counters and intervals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TALNETRO;
using UnityEngine;
using Xunit;

// The scene's AdMediator with its ironSource and AdMob stand-ins; the mediator's events are recorded in Events.
public abstract class AdTest : SceneTest, IDisposable
{
    protected readonly List<string> Events = new List<string>();
    /// <summary>
    /// The handlers are kept in fields so that Dispose removes the same delegate instances it
    /// added; a new lambda there would remove nothing.
    /// </summary>
    private readonly AdMediator.OnVideoFinished _video, _special;
    private readonly AdMediator.OnVideoFinishedNoReward _noReward;
    private readonly AdMediator.OnInterstitialFinished _interstitial, _inGame;
    private readonly AdMediator.OnInterstitialFailed _inGameFailed;

    protected AdTest()
    {
        AdMediator.onVideoFinished += _video = () => Events.Add("video");
        AdMediator.onSpecialGameCurrencyVideoFinished += _special = () => Events.Add("special");
        AdMediator.onVideoFinishedNoReward += _noReward = () => Events.Add("noReward");
        AdMediator.onInterstitialFinished += _interstitial = () => Events.Add("interstitial");
        AdMediator.onInGameInterstitialFinished += _inGame = () => Events.Add("inGame");
        AdMediator.onInGameInterstitialFailed += _inGameFailed = () => Events.Add("inGameFailed");
    }

    /// <summary>
    /// Because AdTest lists IDisposable again, the interface is remapped to this method, so the
    /// runner's Dispose call lands here rather than on the hidden base method; base.Dispose runs
    /// last.
    /// </summary>
    public new void Dispose()
    {
        // The events are static and outlive the test object, so a handler left attached would keep
        // writing into an earlier test's list.
        AdMediator.onVideoFinished -= _video;
        AdMediator.onSpecialGameCurrencyVideoFinished -= _special;
        AdMediator.onVideoFinishedNoReward -= _noReward;
        AdMediator.onInterstitialFinished -= _interstitial;
        AdMediator.onInGameInterstitialFinished -= _inGame;
        AdMediator.onInGameInterstitialFailed -= _inGameFailed;
        // Tests add to BannerGames, so a fresh AdLists keeps one test's listing from reaching the
        // next.
        Constants.AD_LISTS = new AdLists();
        AudioManager.StopSound("Menu");
        base.Dispose();
    }

    protected static AdMediator Ads { get { return AdMediator.Instance; } }
    /// <summary>
    /// The first BTAdsSuperSonic found among the scene mediator's children.
    /// </summary>
    protected static BTAdsSuperSonic IronSource { get { return Ads.GetComponentInChildren<BTAdsSuperSonic>(); } }
    protected static BTAdsAdMob AdMob { get { return Ads.GetComponentInChildren<BTAdsAdMob>(); } }

    // The server's banner mediation list, then the mediator set up again as its callers do.
    protected static void Banner(params string[] list)
    {
        // AddRange appends, so the given entries come after any already in the list; Mediator
        // below replaces the list instead.
        MiniGameProperties.Instance.BannerMediation.AddRange(list);
        Ads.Initialize();
    }

    protected static void Open(params PANEL[] panels)
    {
        foreach (PANEL panel in panels)
            PanelManager.Instance.OpenPanel(panel);
    }

    // A mediator built as the scene builds it, with one adapter child per provider given.
    protected static AdMediator Mediator(string list, params AdProviders[] providers)
    {
        // RemoveEmptyEntries makes "" an empty list rather than one empty entry;
        // "admob,ironsource" gives the two entries in that order.
        MiniGameProperties.Instance.BannerMediation = list.Split(',', StringSplitOptions.RemoveEmptyEntries).ToList();
        var mediator = new GameObject("OtherMediator");
        // The object stays inactive until every child has its Provider and the mediator is added;
        // in Unity, Awake waits for activation, so the mediator wakes only after its adapters are
        // fully set up.
        mediator.SetActive(false);
        foreach (AdProviders provider in providers)
        {
            var child = new GameObject(provider.ToString());
            child.transform.SetParent(mediator.transform, false);
            // Any provider other than AdMob gets a BTAdsSuperSonic adapter.
            AdImplementation adapter = provider == AdProviders.AdMob ? child.AddComponent<BTAdsAdMob>() : child.AddComponent<BTAdsSuperSonic>();
            adapter.Provider = provider;
        }
        var result = mediator.AddComponent<AdMediator>();
        mediator.SetActive(true);
        return result;
    }

    protected static AdImplementation Child(AdMediator mediator, AdProviders provider)
    {
        // First throws InvalidOperationException when no child has that provider.
        return mediator.GetComponentsInChildren<AdImplementation>().First(a => a.Provider == provider);
    }
}

public class AdJobTests : AdTest
{
    [Fact]
    public void SetUpFindsIronSourceForInterstitialsAndVideosAndPutsAdMobFirstForBanners()
    {
        // With the default setup, an interstitial raises only "interstitial", a video without a
        // reward amount raises only "noReward", and the game-over banner goes to AdMob, not
        // ironSource.
        Assert.True(Ads.IsAdsLoaded);
        Ads.ShowInterstitial();
        Ads.ShowVideo();
        Open(PANEL.GAMEOVER);
        Ads.ShowBanner();
        Assert.Equal(new[] { "interstitial", "noReward" }, Events);
        Assert.True(AdMob.IsBannerShowing);
        Assert.False(IronSource.IsBannerShowing);

        Ads.DestroyBanner();
        // After the banner is destroyed, the in-game banner is refused until BannerGames lists 1.
        Assert.False(Ads.ShowInGameBanner());
        Constants.AD_LISTS.BannerGames.Add(1);
        Assert.True(Ads.ShowInGameBanner());
        Assert.True(AdMob.IsBannerShowing);
    }

    [Fact]
    public void BannerShowsOnGameOverAndGoesOnDestroyOrOnAnotherPanel()
    {
        Banner("ironsource");
        Open(PANEL.GAMEOVER);
        Ads.ShowBanner();
        // A frame passes to show that the banner outlives it; after the panel changes to NONE, the
        // next frame takes the banner away.
        Run(FRAME);
        Assert.True(IronSource.IsBannerShowing);
        Ads.DestroyBanner();
        Assert.False(IronSource.IsBannerShowing);
        Ads.ShowBanner();
        Open(PANEL.NONE);
        Run(FRAME);
        Assert.False(IronSource.IsBannerShowing);
    }

    [Fact]
    public void InterstitialsRaiseTheirFinishedEvents()
    {
        Ads.ShowInterstitial();
        Ads.ShowInGameInterstitial();
        Ads.ShowInterstitial();
        Assert.Equal(new[] { "interstitial", "inGame", "interstitial" }, Events);
    }

    [Fact]
    public void RewardedVideoCountsTheDayAndRaisesItsEvents()
    {
        // A video with a reward raises "video", sets the day's count to 1 and sets the reset time
        // to the next UTC midnight, written as the DateTime string.
        Ads.ShowVideo(10);
        Assert.Equal(1, PlayerPrefs.GetInt("BigTimeVideosWatchedToday", 0));
        Assert.Equal(DateTime.UtcNow.Date.AddDays(1).ToString(), PlayerPrefs.GetString("BigTimeDailyVideoResetTime", ""));
        Ads.ShowVideo();
        Ads.ShowSpecialGameCurrencyVideo();
        Assert.Equal(new[] { "video", "noReward", "noReward", "special" }, Events);

        // After a failed show, both kinds of video raise only "noReward" and the day's count stays
        // at 1.
        IronSource.VideoShowFailed();
        Events.Clear();
        Ads.ShowVideo(10);
        Ads.ShowSpecialGameCurrencyVideo(10);
        Assert.Equal(new[] { "noReward", "noReward" }, Events);
        Assert.Equal(1, PlayerPrefs.GetInt("BigTimeVideosWatchedToday", 0));

        IronSource.Initialize(); // ready again: the failed special video is not the one that ends now
        Events.Clear();
        Ads.ShowVideo();
        Assert.Equal(new[] { "noReward" }, Events);
    }

    [Fact]
    public void OfferWallRewardIsCreditedFromTheTicketPopup()
    {
        // The reward is only shown in a popup at first; the tickets are credited on OK, and
        // afterwards the adapter owes nothing more.
        Assert.True(Ads.ShowOffers(AdProviders.SuperSonicAds));
        Assert.Contains("ironSource offer wall opened", Logs);
        long tickets = ScoreManager.Instance.Tickets;
        IronSource.GrantOfferReward(50);
        Ads.CheckReward(AdProviders.SuperSonicAds);
        Assert.Equal(POPUP.TICKET_EARNED, ForegroundManager.Instance.popup.type);
        Assert.Equal("You earned 50 tickets!", ForegroundManager.Instance.popup.text);
        Assert.Equal(tickets, ScoreManager.Instance.Tickets);

        ForegroundManager.Instance.ClickOk();
        Assert.Equal(tickets + 50, ScoreManager.Instance.Tickets);
        Assert.Equal(0, IronSource.CheckReward());
        Assert.Contains("Analytics: Offer Wall Tickets {Type=SuperSonic, Amount=50}", Logs);
    }

    [Fact]
    public void EverySecondLostGameShowsAnInterstitialAndTheListedBanner()
    {
        Banner("ironsource");
        Constants.AD_LISTS.BannerGames.Add(1);
        // Two lost games: the first raises only "noReward", the second the interstitial, and the
        // listed banner is up on both game-over panels.
        for (int game = 0; game < 2; game++)
        {
            Open(PANEL.NONE);
            Sling.RestartGame();
            Run(2f);
            SlingScene.Crash();
            // Waits up to 5 seconds of game time for the game-over panel after the crash.
            Assert.True(RunUntil(() => PanelManager.Instance.type == PANEL.GAMEOVER, 5f));
            Assert.True(IronSource.IsBannerShowing);
        }
        Assert.Equal(new[] { "noReward", "interstitial" }, Events);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void FullScreenAdHidesTheBannerAndQuietsTheSoundThenBringsBothBack(bool video)
    {
        Banner("ironsource");
        Open(PANEL.GAMEOVER);
        Ads.ShowBanner();
        AudioManager.PlayLoop("Music/Menu", SoundType.MUSIC);
        var during = new List<string>();
        // The banner coming back is the last moment of the ad; the ad had taken the music over.
        Application.LogCallback seen = (message, stack, type) =>
        {
            if (message != "ironSource banner shown") return;
            during.Add(IronSource.IsBannerShowing + " " + AudioManager.IsMuted + " " + AudioManager.IsPaused);
            AudioManager.StopSound("Menu");
        };
        Application.logMessageReceived += seen;
        // The finally removes the handler even if showing the ad throws, since logMessageReceived
        // is static.
        try
        {
            if (video) Ads.ShowVideo();
            else Ads.ShowInterstitial();
        }
        finally
        {
            Application.logMessageReceived -= seen;
        }
        Assert.Equal(new[] { "False True True" }, during);
        Assert.True(IronSource.IsBannerShowing);
        Assert.False(AudioManager.IsMuted || AudioManager.IsPaused);
        Assert.True(AudioManager.IsPlaying("Music/Menu", SoundType.MUSIC));
    }
}

public class AdRuleTests : AdTest
{
    [Theory]
    [InlineData("", AdProviders.AdMob, true)]
    [InlineData("ironsource,admob", AdProviders.SuperSonicAds, true)]
    [InlineData("admob,ironsource", AdProviders.AdMob, true)]
    [InlineData("ironsource", AdProviders.SuperSonicAds, false)]
    public void BannerPrioritiesFollowTheMediationList(string list, AdProviders first, bool adMobKept)
    {
        AdMediator mediator = Mediator(list, AdProviders.SuperSonicAds, AdProviders.AdMob);
        Open(PANEL.GAMEOVER);
        mediator.ShowBanner();
        Assert.True(Child(mediator, first).IsBannerShowing);
        // Picks the other of the two providers, as long as their values are 0 and 1: 1 - 0 = 1 and
        // 1 - 1 = 0.
        Assert.False(Child(mediator, (AdProviders)(1 - (int)first)).IsBannerShowing);
        Constants.AD_LISTS.BannerGames.Add(1);
        // Rows: an empty list puts AdMob first; with "ironsource" alone, AdMob is not kept for the
        // in-game banner.
        Assert.Equal(adMobKept, mediator.ShowInGameBanner());
    }

    [Theory]
    [InlineData("admob,ironsource", true)]
    [InlineData("admob", false)]
    public void BannerFallsBackThroughThePrioritiesAndStartsOverAtTheEnd(string list, bool shown)
    {
        // Only an ironSource adapter exists: "admob,ironsource" falls past the missing AdMob to
        // ironSource, while "admob" alone shows nothing, and a second ShowBanner after
        // DestroyBanner gives the same result.
        AdMediator mediator = Mediator(list, AdProviders.SuperSonicAds);
        Open(PANEL.GAMEOVER);
        mediator.ShowBanner();
        Assert.Equal(shown, Child(mediator, AdProviders.SuperSonicAds).IsBannerShowing);
        mediator.DestroyBanner();
        mediator.ShowBanner();
        Assert.Equal(shown, Child(mediator, AdProviders.SuperSonicAds).IsBannerShowing);
    }

    [Theory]
    [InlineData(false, PANEL.NONE, PANEL.GAMEOVER, false)]
    [InlineData(true, PANEL.GAMEOVER, PANEL.FREE_STUFF, true)]
    [InlineData(true, PANEL.NONE, PANEL.FREE_STUFF, false)]
    [InlineData(true, PANEL.GAMEOVER, PANEL.GAME_SELECTION, false)]
    public void BannerShowsOnlyWithForcedAdsOnGameOverOrItsFreeStuff(bool forced, PANEL before, PANEL now, bool shown)
    {
        // Rows: the banner shows only with forced ads and on FREE_STUFF reached from GAMEOVER; it
        // is checked at once and again after a frame.
        Banner("ironsource");
        MiniGameProperties.Instance.ForcedAds = forced;
        Open(before, now);
        Ads.ShowBanner();
        Assert.Equal(shown, IronSource.IsBannerShowing);
        Run(FRAME);
        Assert.Equal(shown, IronSource.IsBannerShowing);
    }

    [Fact]
    public void InterstitialWithoutAProviderFailsOrEndsEachTime()
    {
        // With no adapters, each in-game interstitial raises "inGameFailed" while the plain
        // interstitial still raises "interstitial".
        AdMediator mediator = Mediator("");
        mediator.ShowInGameInterstitial();
        mediator.ShowInterstitial();
        mediator.ShowInGameInterstitial();
        Assert.Equal(new[] { "inGameFailed", "interstitial", "inGameFailed" }, Events);
    }

    [Fact]
    public void DayCountStopsAtVideoToWatchAndKeepsItsResetTime()
    {
        PlayerPrefs.SetString("BigTimeDailyVideoResetTime", "set earlier");
        // Runs VIDEO_TO_WATCH + 1 times: the count stops at VIDEO_TO_WATCH, the reset time set
        // earlier is left alone, and every call still raises "video".
        for (int i = 0; i <= Constants.VIDEO_TO_WATCH; i++)
            Ads.ShowVideo(1);
        Assert.Equal(Constants.VIDEO_TO_WATCH, PlayerPrefs.GetInt("BigTimeVideosWatchedToday", 0));
        Assert.Equal("set earlier", PlayerPrefs.GetString("BigTimeDailyVideoResetTime", ""));
        Assert.Equal(Constants.VIDEO_TO_WATCH + 1, Events.Count(e => e == "video"));
    }

    [Fact]
    public void LostGameCounterShowsAnInterstitialEverySecondTime()
    {
        // With only interstitials, ShowAds alternates "noReward" and "interstitial" across four
        // calls.
        MiniGameProperties.Instance.OnlyInterstitials = true;
        for (int i = 0; i < 4; i++)
            Ads.ShowAds();
        Assert.Equal(new[] { "noReward", "interstitial", "noReward", "interstitial" }, Events);
    }

    [Fact]
    public void WithAnIntervalTheInterstitialWaitsForThatMuchPlayingTime()
    {
        MiniGameProperties properties = MiniGameProperties.Instance;
        // With 29 of the 30 seconds played, two calls give only "noReward"; at 31 the interstitial
        // shows and the playing time goes back to 0.
        properties.AdInterval = 30f;
        properties.PlayingTimeSinceLastAd = 29f;
        Ads.ShowAds();
        Ads.ShowAds();
        properties.PlayingTimeSinceLastAd = 31f;
        Ads.ShowAds();
        Assert.Equal(new[] { "noReward", "noReward", "interstitial" }, Events);
        Assert.Equal(0f, properties.PlayingTimeSinceLastAd);
    }

    [Theory]
    [InlineData(true, false, false)]
    [InlineData(false, true, false)]
    public void AfterAGameTheBannerFollowsTheAdLists(bool forced, bool listed, bool shown)
    {
        // Rows: forced ads without a listing raise "noReward" but show no banner; a listing
        // without forced ads shows no banner and raises nothing.
        Banner("ironsource");
        MiniGameProperties.Instance.ForcedAds = forced;
        if (listed) Constants.AD_LISTS.BannerGames.Add(1);
        Open(PANEL.GAMEOVER);
        Ads.ShowAds();
        Assert.Equal(shown, IronSource.IsBannerShowing);
        Assert.Equal(forced ? new[] { "noReward" } : new string[0], Events);
    }

    [Fact]
    public void OfferWallRewardWaitsWhileAPopupShowsAndNeedsOneOwed()
    {
        // An offer wall through AdMob is refused, and with nothing owed, CheckReward opens no
        // popup.
        Assert.False(Ads.ShowOffers(AdProviders.AdMob));
        Ads.CheckReward(AdProviders.SuperSonicAds);
        Assert.False(ForegroundManager.Instance.isPopupShow);
        // While another popup is open, the owed 5 tickets are not shown; after OK closes that
        // popup, none follows and the 5 are still owed.
        ForegroundManager.Instance.OpenPopupSimple(POPUP.SIMPLE_DIALOG, "other", null, null, null);
        IronSource.GrantOfferReward(5);
        Ads.CheckReward(AdProviders.SuperSonicAds);
        ForegroundManager.Instance.ClickOk();
        Assert.False(ForegroundManager.Instance.isPopupShow);
        Assert.Equal(5, IronSource.CheckReward());
    }
}
