/*
 * Chooses which ad provider serves each banner, interstitial and video request, and falls back
 * through an ordered provider list when one cannot show. Awake collects the AdImplementation
 * children into an array indexed by provider, then Initialize builds the three priority lists and
 * initializes each provider. Show calls read the current index of their list; on failure a ReTry
 * method advances it and calls the Show method again until the list runs out. Providers report
 * back through public callbacks such as InterstitialAdComplete and RewardVideoAdDidComplete, which
 * reset the index and raise the static events that game code listens to. ShowAds decides at each
 * game end, from counters kept in PlayerPrefs, whether a banner, video or interstitial appears.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Analytics;
using UnityEngine;

namespace TALNETRO
{
    /// <summary>
    /// AdMediator class.
    /// Here define the prioritys of the Ads, and the controller of switch the Ads when one fails
    /// </summary>
    public class AdMediator : MonoBehaviour
    {
        /// <summary>
        /// Raised by RewardVideoAdDidComplete only when the finished video carried a reward greater
        /// than zero. The events are static, so subscribers stay attached even if the mediator
        /// object is replaced, and every raise checks for null first because an event with no
        /// subscribers is null.
        /// </summary>
        public delegate void OnVideoFinished();
        public static event OnVideoFinished onVideoFinished;

        /// <summary>
        /// Raised when a video finished without a pending reward, and also by VideoAdDidFailed,
        /// which ShowAds calls whenever it displays nothing, so listeners can resume the game on
        /// either path.
        /// </summary>
        public delegate void OnVideoFinishedNoReward();
        public static event OnVideoFinishedNoReward onVideoFinishedNoReward;

        /// <summary>
        /// Raised when an ordinary interstitial closes or fails; InterstitialAdDidFailed reuses
        /// this event, so its listeners cannot tell success from failure.
        /// </summary>
        public delegate void OnInterstitialFinished();
        public static event OnInterstitialFinished onInterstitialFinished;

        /// <summary>
        /// Raised from VideoAdClosed only for videos started through ShowSpecialGameCurrencyVideo.
        /// </summary>
        public static event OnVideoFinished onSpecialGameCurrencyVideoFinished;

        /// <summary>
        /// These two in-game events replace onInterstitialFinished whenever _inGameInterstitial is
        /// set by ShowInGameInterstitial.
        /// </summary>
        public static event OnInterstitialFinished onInGameInterstitialFinished;
        public delegate void OnInterstitialFailed();
        public static event OnInterstitialFailed onInGameInterstitialFailed;

        /// <summary>
        /// Cached singleton; Instance fills it lazily.
        /// </summary>
        private static AdMediator _instance;

        /// <summary>
        /// The implementations, indexed by AdProvider.
        /// </summary>
        private AdImplementation[] _implementations;

        /// <summary>
        /// The Banner priorities.
        /// </summary>
        private List<AdData> _bannerPriorities;

        /// <summary>
        /// The Interstitial priorities.
        /// </summary>
        private List<AdData> _interstitialPriorities;

        /// <summary>
        /// The Video priorities.
        /// </summary>
        private List<AdData> _videoPriorities;

        /// <summary>
        /// Actual index of the banner's list.
        /// </summary>
        private int _bannerIndex;

        /// <summary>
        /// Actual index of the Interstitial's list.
        /// </summary>
        private int _interstitialIndex;

        /// <summary>
        /// Actual index of the Video's list.
        /// </summary>
        private int _videoIndex;

        /// <summary>
        /// ZERO if is a video Ad, more than ZERO if is a Reward Video Ad.
        /// </summary>
        private int _videoReward;

        /// <summary>
        /// Ad is marked as offerwall or currency purchase
        /// </summary>
        private bool _specialInGameVideo;

        /// <summary>
        /// Are the AdProviders loaded?
        /// </summary>
        private bool _isAdsLoaded;

        /// <summary>
        /// Set by ShowInGameInterstitial and cleared by the first of InterstitialAdComplete or
        /// InterstitialAdDidFailed, which decides which event set is raised. ReTryInterstitial
        /// calls the plain ShowInterstitial, but the flag stays set, so fallbacks still report to
        /// the in-game events.
        /// </summary>
        private bool _inGameInterstitial;

        // ------- Getters -------

        /// <summary>
        /// Return the AdMediator instance.
        /// </summary>
        public static AdMediator Instance
        {
            get
            {
                if (_instance == null)
                {
                    // Reuses a mediator already placed in the scene, so a prefab with its provider
                    // children is found before a bare one is built.
                    _instance = FindObjectOfType(typeof(AdMediator)) as AdMediator;
                    // If we didnt find the object in the scene, we create one.
                    if (_instance == null)
                        _instance = new GameObject("AdMediator").AddComponent<AdMediator>();
                }
                // A mediator created here has no provider children, so its implementation array
                // holds only nulls and every Show call falls through to the retry path.
                return _instance;
            }
        }

        /// <summary>
        /// Return true if the Ads providers are initialized.
        /// </summary>
        public bool IsAdsLoaded
        {
            get { return _isAdsLoaded; }
        }

        public bool HasReward
        {
            get
            {
                // Zero means a plain video; any positive amount marks a rewarded one until
                // RewardVideoAdDidComplete clears it.
                return _videoReward > 0;
            }
        }

        //----- Methods -----

        /// <summary>
        /// Initiating the script.
        /// Getting all the Ads implementations on the Awake, so if the Mediator was already loaded we have the Ad Implementations
        /// </summary>
        void Awake()
        {
            // Provider components must sit on this object or its children; any attached elsewhere
            // are never registered.
            AdImplementation[] providersFound = GetComponentsInChildren<AdImplementation>();
            bool enableAdMobBanner = true;
            // The banner mediation list is read before Initialize runs, since Initialize builds
            // the banner priorities from it.
            _bannerProvidersToLoad = MiniGameProperties.Instance.GetBannerMediationList();
            if (_bannerProvidersToLoad.Count > 0)
            {
                // An empty list keeps AdMob enabled, matching the AdMob default that Initialize
                // adds for an empty list.
                if (!_bannerProvidersToLoad.Contains("admob"))
                {
                    enableAdMobBanner = false;
                }
            }
            // One slot per enum name, indexed by the provider's integer value; this needs the
            // AdProviders values to run from zero without gaps.
            _implementations = new AdImplementation[Enum.GetNames(typeof(AdProviders)).Length];
            for (int i = 0; i < providersFound.Length; i++)
            {
                // Leaving the AdMob slot null makes GetAdById return null for AdMob, which
                // ShowInGameBanner and the banner retry path treat as unable to show.
                if (providersFound [i].Provider == AdProviders.AdMob && !enableAdMobBanner)
                {
                    continue;
                }
                int index = (int)providersFound [i].Provider;
                // If two children report the same provider, the later one in the child order
                // overwrites the earlier.
                _implementations [index] = providersFound [i];
            }
            _bannerPriorities = new List<AdData>();
            _interstitialPriorities = new List<AdData>();
            _videoPriorities = new List<AdData>();
            // Lists are created above so Initialize's ClearAll finds them non-null; Initialize
            // then replaces them anyway.
            Initialize();

            // Keeps the mediator and its provider children across scene loads, so the singleton
            // and the registered providers stay in place for later scenes.
            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// Clear the Lists of priorities
        /// </summary>
        private void Destroy()
        {
            ClearAll();
        }

        /// <summary>
        /// Clear all the priorities lists.
        /// </summary>
        private void ClearAll()
        {
            if (_bannerPriorities != null)
                _bannerPriorities.Clear();
            if (_interstitialPriorities != null)
                _interstitialPriorities.Clear();
            if (_videoPriorities != null)
                _videoPriorities.Clear();
            // Marks providers as not loaded until Initialize finishes again.
            _isAdsLoaded = false;
        }

        /// <summary>
        /// Return the AdImplementation by AdProvider.
        /// To get it the AdImple was marked in the Inspector.
        /// </summary>
        /// <param name="provider"></param>
        /// <returns></returns>
        private AdImplementation GetAdById(AdProviders provider)
        {
            // Assumes _implementations was built by Awake; an empty slot yields null, which every
            // caller checks.
            if (_implementations[(int)provider] != null)
            {
                return _implementations[(int)provider];
            }
            return null;
        }

        /// <summary>
        /// Init the Ad Mediator, right after you did your assingments.
        /// </summary>
        public void Initialize()
        {
            // Recreating the lists and zeroing the indexes makes Initialize safe to call again;
            // each provider's own Initialize is also invoked again.
            ClearAll();
            _bannerPriorities = new List<AdData>();
            _interstitialPriorities = new List<AdData>();
            _videoPriorities = new List<AdData>();
            _bannerIndex = 0;
            _interstitialIndex = 0;
            _videoIndex = 0;
            
            if (_bannerProvidersToLoad.Count > 0)
            {
                for (int i = 0; i < _bannerProvidersToLoad.Count; i++)
                {
                    // Entries are compared lowercased, so "IronSource" and "ironsource" both map
                    // to SuperSonicAds; unknown names are skipped, and a duplicate name adds the
                    // provider twice.
                    if (_bannerProvidersToLoad[i].ToLower() == "ironsource")
                    {
                        PlatformDebugConsole.Print("ALEX **AdMediator** Setting up ironsource because it was found in the list", false);
                        AdData adData = new AdData();

                        adData.Providers = AdProviders.SuperSonicAds;
                        _bannerPriorities.Add(adData);
                    }
                    else if (_bannerProvidersToLoad[i].ToLower() == "admob")
                    {
                        PlatformDebugConsole.Print("ALEX **AdMediator** Setting up admob because it was found in the list", false);
                        AdData adData = new AdData();

                        adData.Providers = AdProviders.AdMob;
                        _bannerPriorities.Add(adData);
                    }
                }
            }
            else
            {
                // Example: an empty mediation list gives banner priorities [AdMob]; a list of
                // "ironsource" then "admob" gives [SuperSonicAds, AdMob].
                PlatformDebugConsole.Print("ALEX **AdMediator** Setting up admob by default", false);
                AdData adData = new AdData();

                adData.Providers = AdProviders.AdMob;
                _bannerPriorities.Add(adData);
            }

            // Interstitials and videos always get a single SuperSonicAds entry, so their ReTry
            // methods fail after one attempt.
            AdData adData2 = new AdData();
            adData2.Providers = AdProviders.SuperSonicAds;
            _interstitialPriorities.Add(adData2);

            AdData adData3 = new AdData();
            adData3.Providers = AdProviders.SuperSonicAds;
            _videoPriorities.Add(adData3);

            for (int i = 0; i < _implementations.Length; i++)
            {
                if (_implementations[i] != null)
                {
                    // Only registered providers are initialized, so an AdMob slot left empty in
                    // Awake is skipped here.
                    _implementations[i].Initialize();
                }
            }
            // Set only after every provider's Initialize has returned.
            _isAdsLoaded = true;
        }

        /// <summary>
        /// Show the banner.
        /// </summary>
        public void ShowBanner()
        {
            // Forced ads can be switched off globally; then no banner is requested at all.
            if (!MiniGameProperties.Instance.CanShowForcedAds())
            {
                return;
            }
            if (_bannerPriorities == null || _bannerPriorities.Count == 0)
            {
                return;
            }

            // On the single-game platform a banner is allowed only on the game-over panel, or on
            // the free-stuff panel when it was opened from game over.
            if (ExclusiveConstants.SINGLE_GAME_PLATFORM)
            {
                if (!(PanelManager.Instance.type == PANEL.GAMEOVER || PanelManager.Instance.type == PANEL.FREE_STUFF))
                {
                    return;
                }
                if (PanelManager.Instance.type == PANEL.FREE_STUFF && 
                    PanelManager.Instance.lastType != PANEL.GAMEOVER)
                {
                    return;
                }
            }
            else
            {
                // Elsewhere, slot scenes allow banners only on those two panels, and never while
                // ForegroundManager reports loading. The per-frame check in
                // AdImplementation.Update removes a showing banner outside the game-over panel,
                // the free-stuff panel entered from it, and slot scenes.
                if (!(PanelManager.Instance.type == PANEL.GAMEOVER ||
                      PanelManager.Instance.type == PANEL.FREE_STUFF) &&
                    SceneManager.Instance.IsSlot)
                {
                    return;
                }
                if (PanelManager.Instance.type == PANEL.FREE_STUFF &&
                    PanelManager.Instance.lastType != PANEL.GAMEOVER)
                {
                    return;
                }
                if (SceneManager.Instance.IsSlot && ForegroundManager.Instance.isLoading)
                {
                    return;
                }
            }

            // A success leaves _bannerIndex where it is, so the next request starts with the
            // provider that worked last.
            AdImplementation currentAd = GetAdById(_bannerPriorities[_bannerIndex].Providers);
            if (currentAd != null)
            {
                if (!currentAd.ShowBanner())
                {
                    // A provider that is missing or returns false hands over to the next entry in
                    // the list.
                    ReTryBanner();
                }
            }
            else
            {
                ReTryBanner();
            }
        }
        /// <summary>
        /// Filled in Awake from the mediation list; until then it is empty, which makes Initialize
        /// fall back to AdMob.
        /// </summary>
        private List<string> _bannerProvidersToLoad = new List<string>();

        /// <summary>
        /// Try with next priority.
        /// </summary>
        private void ReTryBanner()
        {
            // Example with [SuperSonicAds, AdMob]: index 0 fails, index becomes 1 and ShowBanner
            // tries AdMob; if that fails too, index becomes 2, wraps to 0 and no further attempt
            // or event follows.
            _bannerIndex++;
            if (_bannerIndex >= _bannerPriorities.Count)
            {
                _bannerIndex = 0;
            }
            else
            {
                ShowBanner();
            }
        }

        /// <summary>
        /// Remove the Banner.
        /// </summary>
        private void RemoveBanner(bool cleanUp = false)
        {
            // Every registered provider is asked to remove its banner, not only the current
            // priority, because the index may have moved since the banner was shown.
            for (int i = 0; i < _implementations.Length; i++)
            {
                if (_implementations[i] != null)
                    _implementations[i].RemoveBanner(cleanUp);
            }
        }

        /// <summary>
        /// Remove the banner with clean up
        /// </summary>
        public void DestroyBanner(bool cleanUp = false)
        {
            RemoveBanner(cleanUp);
        }

        /// <summary>
        /// Show the Interstitial.
        /// </summary>
        public void ShowInterstitial()
        {
            // Does not check CanShowForcedAds; ShowAds applies that gate before calling here.
            if (_interstitialPriorities == null || _interstitialPriorities.Count == 0)
            {
                return;
            }
            AdImplementation currentAd = GetAdById(_interstitialPriorities[_interstitialIndex].Providers);
            if (currentAd != null)
            {
                if (!currentAd.ShowInterstitial())
                {
                    // ReTryInterstitial calls back into this method with the next index, so the
                    // recursion ends once the index passes the list end.
                    ReTryInterstitial();
                }
            }
            else
            {
                ReTryInterstitial();
            }
        }

        /// <summary>
        /// Switch the current Interstitial priority.
        /// </summary>
        private void ReTryInterstitial()
        {
            _interstitialIndex++;
            if (_interstitialIndex >= _interstitialPriorities.Count)
            {
                // The index wraps to 0 before the failure is reported, so the next request starts
                // at the top priority.
                _interstitialIndex = 0;
                InterstitialAdDidFailed();
            }
            else
            {
                string providerName = _interstitialPriorities[_interstitialIndex].Providers.ToString();
                // Reports the switch to Unity Analytics with the provider now being tried, before
                // that provider is asked to show.
                Analytics.CustomEvent("Interstitial Priority Switch", new Dictionary<string, object>
                {
                    { "To", providerName }
                });
                PlatformDebugConsole.Print("AdMediator SwitchInterstitialPriority() switched to " + providerName, false);
                ShowInterstitial();
            }
        }

        public void ShowInGameInterstitial()
        {
            if (_interstitialPriorities == null || _interstitialPriorities.Count == 0)
            {
                return;
            }
            // The flag is set before the attempt, so even a failure raised inside the retry chain
            // reaches onInGameInterstitialFailed.
            _inGameInterstitial = true;
            AdImplementation currentAd = GetAdById(_interstitialPriorities[_interstitialIndex].Providers);
            if (currentAd != null)
            {
                if (!currentAd.ShowInterstitial())
                {
                    ReTryInterstitial();
                }
            }
            else
            {
                ReTryInterstitial();
            }
        }

        /// <summary>
        /// Show the Video ad
        /// </summary>
        public void ShowVideo(int reward = 0)
        {
            if (_videoPriorities == null || _videoPriorities.Count == 0)
            {
                Debug.Log("No video supported");
                return;
            }
            //Add reward
            _videoReward = reward;
            AdImplementation currentAd = GetAdById(_videoPriorities[_videoIndex].Providers);
            if (currentAd != null)
            {
                if (!currentAd.ShowVideo(_videoReward))
                {
                    // The retry passes the stored reward back into ShowVideo, so each fallback
                    // provider receives the same amount.
                    ReTryVideo(_videoReward);
                }
            }
            else
            {
                ReTryVideo(_videoReward);
            }
        }

        /// <summary>
        /// Switch the current Video priority.
        /// </summary>
        private void ReTryVideo(int reward = 0)
        {
            _videoIndex++;
            if (_videoIndex >= _videoPriorities.Count)
            {
                // Example with the single SuperSonicAds entry: a failed show moves the index to 1,
                // it wraps to 0 and VideoAdDidFailed raises onVideoFinishedNoReward.
                _videoIndex = 0;
                VideoAdDidFailed();
            }
            else
            {
                string providerName = _videoPriorities[_videoIndex].Providers.ToString();
                Analytics.CustomEvent("Video Priority Switch", new Dictionary<string, object>
                {
                    { "To", providerName }
                });
                PlatformDebugConsole.Print("AdMediator SwitchVideoPriority() switched to " + providerName, false);
                ShowVideo(reward);
            }
        }

        public void ShowSpecialGameCurrencyVideo(int reward = 0)
        {
            if (_videoPriorities == null || _videoPriorities.Count == 0)
            {
                Debug.Log("No video supported");
                return;
            }
            //Add reward
            _videoReward = reward;
            // The flag survives the retry chain and is cleared by VideoAdClosed or
            // VideoAdDidFailed.
            _specialInGameVideo = true;
            AdImplementation currentAd = GetAdById(_videoPriorities[_videoIndex].Providers);
            if (currentAd != null)
            {
                if (!currentAd.ShowVideo(_videoReward))
                {
                    ReTrySpecialGameCurrencyVideo(_videoReward);
                }
            }
            else
            {
                ReTrySpecialGameCurrencyVideo(_videoReward);
            }
        }

        /// <summary>
        /// Switch the current Video priority.
        /// </summary>
        private void ReTrySpecialGameCurrencyVideo(int reward = 0)
        {
            // Same wraparound as ReTryVideo but without the analytics event, and it re-enters
            // ShowSpecialGameCurrencyVideo so the special flag is set again.
            _videoIndex++;
            if (_videoIndex >= _videoPriorities.Count)
            {
                _videoIndex = 0;
                VideoAdDidFailed();
            }
            else
            {
                ShowSpecialGameCurrencyVideo(reward);
            }
        }

        /// <summary>
        /// Display OfferWall
        /// </summary>
        public bool ShowOffers(AdProviders adProvider)
        {
            // Goes straight to the named provider, outside any priority list; returns false if
            // that provider is not registered.
            AdImplementation currentAds = GetAdById(adProvider);
            if (currentAds != null)
            {
                return currentAds.ShowOffersWall();
            }
            return false;
        }

        /// <summary>
        /// Check Rewards for Ads that dont have an automatic call to get the rewards.
        /// </summary>
        public void CheckReward(AdProviders adProvider)
        {
            // Nothing is checked while a popup is already open, so the pending reward stays with
            // the provider until a later call.
            if (!ForegroundManager.Instance.isPopupShow)
            {
                AdImplementation currentAds = GetAdById(adProvider);
                if (currentAds != null)
                {
                    long reward = currentAds.CheckReward();
                    string eventName = GetOfferWallEventName(adProvider);
                    // Only providers with an offer wall event name can pay out; an empty name for
                    // any provider other than SuperSonicAds skips the popup.
                    if (reward > 0 && eventName != string.Empty)
                    {
                        if (!ForegroundManager.Instance.isPopupShow)
                        {
                            ForegroundManager.Instance.OpenPopupSpecial(POPUP.TICKET_EARNED,
                                Constants.GetSpecialInfo("watched_video"), new long[]
                                {
                                    reward
                                }, new string[]
                                {
                                    Conversion.AddCommas(reward)
                                }, delegate(string type)
                                {
                                        // The credit is added inside the popup callback, so the
                                        // reward is granted only when that callback runs, not when
                                        // the amount is read.
                                        ScoreManager.Instance.AddCredit("AdMediation", eventName, (int)reward, 0);
                                        if (adProvider == AdProviders.SuperSonicAds)
                                        {
                                            // For SuperSonicAds, the provider's offer reward
                                            // counter is reset after crediting, so the same amount
                                            // is not read again on the next check.
                                            Analytics.CustomEvent("Offer Wall Tickets", new Dictionary<string, object>
                                            {
                                                {
                                                    "Type",
                                                    "SuperSonic"
                                                },
                                                {
                                                    "Amount",
                                                    (int)reward
                                                }
                                            });
                                            (currentAds as BTAdsSuperSonic).ResetOfferRewards();
                                        }
                                }, null, TextAnchor.UpperCenter, BUTTON_NUM.NONE);
                        }
                    }
                }
            }
        }

        private string GetOfferWallEventName(AdProviders adProvider)
        {
            // Maps a provider to the credit event name used in CheckReward; any unmapped provider
            // returns string.Empty.
            switch (adProvider)
            {
                case AdProviders.SuperSonicAds:
                    return "AdMediation-SuperSonicOfferWall";
            }

            return string.Empty;
        }

        /// <summary>
        /// Event for when video has ended
        /// </summary>
        public void VideoAdClosed()
        {
            // Only special currency videos raise an event on close; ordinary video results come
            // through RewardVideoAdDidComplete or VideoAdDidFailed.
            if (_specialInGameVideo)
            {
                _specialInGameVideo = false;
                if (onSpecialGameCurrencyVideoFinished != null)
                {
                    onSpecialGameCurrencyVideoFinished();
                }
            }

            // Resetting the index makes the next video start at the top priority.
            _videoIndex = 0;
        }

        /// <summary>
        /// Reward Video Ad was Complete, need to Add Coins to Player
        /// </summary>
        public void RewardVideoAdDidComplete()
        {
            if (_videoReward > 0)
            {
                // The daily counter grows by one but never exceeds Constants.VIDEO_TO_WATCH; if
                // the cap were 5, a stored 5 stays 5.
                PlayerPrefs.SetInt("BigTimeVideosWatchedToday", Mathf.Min(PlayerPrefs.GetInt("BigTimeVideosWatchedToday", 0) + 1, Constants.VIDEO_TO_WATCH));
                // The reset time is written only when none is stored, so later videos on the same
                // day keep the first deadline.
                if (PlayerPrefs.GetString("BigTimeDailyVideoResetTime", string.Empty) == string.Empty)
                {
                    // Start of the current UTC day plus one day, which is the next UTC midnight,
                    // saved in DateTime's default string format.
                    DateTime resetTime = new DateTime(DateTime.UtcNow.Year, DateTime.UtcNow.Month, DateTime.UtcNow.Day);
                    resetTime = resetTime.AddDays(1);
                    PlayerPrefs.SetString("BigTimeDailyVideoResetTime", resetTime.ToString());
                }
                // The reward is cleared before raising the event, so HasReward is already false in
                // listeners.
                _videoReward = 0;
                if (onVideoFinished != null)
                {
                    onVideoFinished();
                }
            }
            else
            {
                if (onVideoFinishedNoReward != null)
                {
                    onVideoFinishedNoReward();
                }
            }
            _videoIndex = 0;
        }

        /// <summary>
        /// Interstitial Ad was Closed, need to switch to Start next game.
        /// </summary>
        public void InterstitialAdComplete()
        {
            // Clearing the flag before raising the event means a new in-game interstitial started
            // from a listener sets it afresh.
            if (_inGameInterstitial)
            {
                _inGameInterstitial = false;
                if (onInGameInterstitialFinished != null)
                {
                    onInGameInterstitialFinished();
                }
            }
            else
            {
                if (onInterstitialFinished != null)
                {
                    onInterstitialFinished();
                }
            }
            // A completed interstitial restarts the next request at the top priority.
            _interstitialIndex = 0;
        }

        /// <summary>
        /// Interstitial Ad failed, need to switch to Next Priority
        /// </summary>
        public void InterstitialAdDidFailed()
        {
            // _interstitialIndex is left as is here; ReTryInterstitial has already reset it before
            // calling this method.
            if(_inGameInterstitial)
            {
                _inGameInterstitial = false;
                if (onInGameInterstitialFailed != null)
                {
                    onInGameInterstitialFailed();
                }
            }
            else if (onInterstitialFinished != null)
            {
                onInterstitialFinished();
            }
        }

        /// <summary>
        /// Video Ad failed or no ad was displayed.
        /// </summary>
        public void VideoAdDidFailed()
        {
            // Clears the special-video flag so a later ordinary close does not raise the currency
            // event.
            _specialInGameVideo = false;
            if (onVideoFinishedNoReward != null)
            {
                onVideoFinishedNoReward();
            }
        }

        /// <summary>
        /// Display a banner when the game has been completed.
        /// </summary>
        /// <returns></returns>
        public bool ShowInGameBanner()
        {
            // The current level number is passed through Encryption.DecryptLong, and the ad list
            // decides from the result whether a banner is due.
            long nextGameID = Encryption.DecryptLong("GAME_ID_KEY_PLACEHOLDER", "CLIENT_IV_PLACEHOLDER", PlayerProfile.Level.Number);
            if (Constants.AD_LISTS.ShowBanner(nextGameID))
            {
                // The priority list is only checked for emptiness; the banner itself always comes
                // from AdMob.
                if (_bannerPriorities == null || _bannerPriorities.Count == 0)
                {
                    Debug.Log("No banner supported");
                    return false;
                }
                if (!ExclusiveConstants.SINGLE_GAME_PLATFORM)
                {
                    if (SceneManager.Instance.IsSlot)
                    {
                        if (ForegroundManager.Instance.isLoading)
                        {
                            // Returns false while a slot scene is loading, before any provider is
                            // asked.
                            return false;
                        }
                    }
                }

                // Returns true only when the AdMob implementation is registered and reports a
                // shown banner; there is no fallback to other providers.
                AdImplementation currentAd = GetAdById(AdProviders.AdMob);
                if (currentAd != null)
                {
                    if (currentAd.ShowBanner())
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Display Ad in game
        /// </summary>
        public void ShowAds(bool bannerEnabled = true, bool interstitialAdsEnabled = true)
        {
            // Returns without raising any event when forced ads are off, unlike the later path
            // that calls VideoAdDidFailed.
            if (!MiniGameProperties.Instance.CanShowForcedAds())
            {
                return;
            }
            long nextGameID = Encryption.DecryptLong("GAME_ID_KEY_PLACEHOLDER", "CLIENT_IV_PLACEHOLDER", PlayerProfile.Level.Number);
            if (bannerEnabled)
            {
                // The banner is requested independently of the full-screen decision below, so both
                // can be triggered by one call.
                if (Constants.AD_LISTS.ShowBanner(nextGameID))
                {
                    Instance.ShowBanner();
                }
            }
            bool displayAd = false;
            if (interstitialAdsEnabled)
            {
                long videoToShow = (Constants.AD_LISTS.CountVideo(nextGameID) == 0) ? 0 : 0;
                // An interstitial needs the stored loss counter to reach 2.
                long adToShow = 2;
                bool checkForVideo = videoToShow > 0;
                bool checkForInterstitial = adToShow > 0;
                // For the KineticConsole game the counter gains 2 per call, so it reaches 2 from 0
                // and an interstitial is due on every call.
                if (!ExclusiveConstants.SINGLE_GAME_PLATFORM && SceneManager.Instance.gameInfo.Id == GameId.KineticConsole)
                {
                    if (adToShow > 0)
                    {
                        PlayerPrefs.SetInt("BigTimePlayerLostGameInterstitialAdCount", PlayerPrefs.GetInt("BigTimePlayerLostGameInterstitialAdCount", 0) + 2);
                    }
                    if (videoToShow > 0)
                    {
                        PlayerPrefs.SetInt("BigTimePlayerShowVideoAdCount", PlayerPrefs.GetInt("BigTimePlayerShowVideoAdCount", 0) + (int)(videoToShow / 2));
                    }
                }
                else if(MiniGameProperties.Instance.GetAdInterval() > 0)
                {
                    // With an ad interval set, the counter is forced to 2 once playing time
                    // exceeds the interval; otherwise it is left as stored.
                    if(MiniGameProperties.Instance.PlayingTimeSinceLastAd > MiniGameProperties.Instance.GetAdInterval())
                    {
                        PlayerPrefs.SetInt("BigTimePlayerLostGameInterstitialAdCount", 2);
                        PlayerPrefs.SetInt("BigTimePlayerShowVideoAdCount", PlayerPrefs.GetInt("BigTimePlayerShowVideoAdCount", 0) + 2);
                    }
                }
                else
                {
                    if (adToShow > 0)
                    {
                        // Default case: one is added per call, so starting from 0 the first call
                        // reaches 1 and shows nothing, and the second reaches 2 and shows an
                        // interstitial.
                        PlayerPrefs.SetInt("BigTimePlayerLostGameInterstitialAdCount", PlayerPrefs.GetInt("BigTimePlayerLostGameInterstitialAdCount", 0) + 1);
                    }
                    if (videoToShow > 0)
                    {
                        PlayerPrefs.SetInt("BigTimePlayerShowVideoAdCount", PlayerPrefs.GetInt("BigTimePlayerShowVideoAdCount", 0) + 1);
                    }
                }

                bool showVideoAd = false;
                bool showInterstitialAd = false;

                if (checkForInterstitial)
                {
                    if (PlayerPrefs.GetInt("BigTimePlayerLostGameInterstitialAdCount", 0) >= adToShow)
                    {
                        showInterstitialAd = true;
                    }
                }

                if (checkForVideo)
                {
                    if (PlayerPrefs.GetInt("BigTimePlayerShowVideoAdCount", 0) >= videoToShow)
                    {
                        showVideoAd = true;
                    }
                }

                if (ExclusiveConstants.SINGLE_GAME_PLATFORM)
                {
                    // When only interstitials are allowed, the interstitial decision is recomputed
                    // and any video is ruled out.
                    if (MiniGameProperties.Instance.ShowOnlyInterstitials())
                    {
                        if (checkForInterstitial)
                        {
                            showInterstitialAd = PlayerPrefs.GetInt("BigTimePlayerLostGameInterstitialAdCount", 0) >= adToShow;
                            showVideoAd = false;
                        }
                    }
                }

                // A video takes precedence over an interstitial and resets both counters as well
                // as the playing-time counter.
                if (showVideoAd)
                {
                    displayAd = true;
                    Instance.ShowVideo();
                    PlayerPrefs.SetInt("BigTimePlayerShowVideoAdCount", 0);
                    PlayerPrefs.SetInt("BigTimePlayerLostGameInterstitialAdCount", 0);
                    MiniGameProperties.Instance.PlayingTimeSinceLastAd = 0;
                }
                else if (showInterstitialAd)
                {
                    displayAd = true;
                    Instance.ShowInterstitial();
                    // Only the interstitial counter is cleared here; the video counter keeps what
                    // it has gathered.
                    PlayerPrefs.SetInt("BigTimePlayerLostGameInterstitialAdCount", 0);
                    MiniGameProperties.Instance.PlayingTimeSinceLastAd = 0;
                }
            }
            if (!displayAd)
            {
                // When nothing full-screen was shown, including when interstitials were disabled,
                // onVideoFinishedNoReward is raised so callers waiting for an ad result can
                // continue.
                VideoAdDidFailed();
            }
        }

        /// <summary>
        /// Check if the banner is being shown
        /// </summary>
        private bool IsBannerShowing()
        {
            // Returns true as soon as any registered provider reports a shown banner; empty slots
            // are skipped.
            for (int i = 0; i < _implementations.Length; i++)
            {
                if (_implementations[i] != null)
                {
                    if (_implementations[i].IsBannerShowing)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
