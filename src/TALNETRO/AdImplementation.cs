using UnityEngine;

namespace TALNETRO
{
    /// <summary>
    /// Universal AdImplementation
    /// </summary>
    public abstract class AdImplementation : MonoBehaviour
    {
        /// <summary>
        /// Configured AdProvider
        /// </summary>
        public AdProviders Provider;

        /// <summary>
        /// True when an interstitial ad is ready to be shown
        /// </summary>
        protected bool interstitialReady = false;

        /// <summary>
        /// True when a video ad is ready to be shown
        /// </summary>
        protected bool videoReady = false;

        /// <summary>
        /// Set only by BannerStarted and BannerDismissed, so it tracks what the provider reported,
        /// not what was requested.
        /// </summary>
        private bool _isBannerShowing = false;

        /// <summary>
        /// True if the banner is being shown, used to avoid trying to remove it when is not shown
        /// Needed by admob to dont crash
        /// </summary>
        public bool IsBannerShowing
        {
            get { return _isBannerShowing; }
        }

        /// <summary>
        /// Init the Ad Provider.
        /// Used only for providers that need to load and initialize something.
        /// </summary>
        public abstract void Initialize();

        /// <summary>
        /// Hide the banner from the screen, optionally with clean up.
        /// </summary>
        public abstract void RemoveBanner(bool cleanUp = false);

        /// <summary>
        /// Show Banner only of the banner is ready.
        /// </summary>
        public abstract bool ShowBanner();

        /// <summary>
        /// Show a Interstitial only if the InterstitialReady.
        /// </summary>
        public abstract bool ShowInterstitial();

        /// <summary>
        /// Show a Video Ad, only if the HasVideo true.
        /// </summary>
        public abstract bool ShowVideo(int reward = 0);

        /// <summary>
        /// Show Offers Wall
        /// </summary>
        public abstract bool ShowOffersWall();

        /// <summary>
        /// Check Reward
        /// </summary>
        public abstract long CheckReward();


        /// <summary>
        /// Empty means no loop was playing when the last full-screen ad opened, and then nothing is
        /// restarted on close.
        /// </summary>
        string _backgroundMusicPathCurrentlyPlaying = string.Empty;

        /// <summary>
        /// About to show full screen ad
        /// </summary>
        void AboutToShowFullScreenAd()
        {
            // The banner is hidden and the music path is read before Pause, so the loop that was
            // audible can be restarted after the ad.
            AdMediator.Instance.DestroyBanner(false);
            _backgroundMusicPathCurrentlyPlaying = AudioManager.PathOfCurrentLoopPlaying();
            AudioManager.Pause();
            AudioManager.Mute();
        }

        /// <summary>
        /// Closing full screen ad
        /// </summary>
        void ClosingFullScreenAd()
        {
            // This goes through the mediator's panel and scene checks, so the banner comes back
            // only where those allow it.
            AdMediator.Instance.ShowBanner();
            AudioManager.UnMute();
            AudioManager.Resume();

            // The saved loop is restarted only if Resume did not bring it back, so it never plays
            // twice.
            if (!string.IsNullOrEmpty(_backgroundMusicPathCurrentlyPlaying) && AudioManager.IsPlaying(_backgroundMusicPathCurrentlyPlaying, SoundType.MUSIC) == false)
            {
                AudioManager.PlayLoop(_backgroundMusicPathCurrentlyPlaying, SoundType.MUSIC, 1f, false, 2f);
            }
        }

        /// <summary>
        /// Interstitial Ad is about to start
        /// </summary>
        protected void InterstitialStarted()
        {
            AboutToShowFullScreenAd();
        }

        /// <summary>
        /// Interstitial Ad has Ended
        /// </summary>
        protected void InterstitialEnded()
        {
        }

        /// <summary>
        /// Interstitial Ad was Closed, need to switch to next priority.
        /// </summary>
        protected void InterstitialClosed()
        {
            ClosingFullScreenAd();
            AdMediator.Instance.InterstitialAdComplete();
        }

        /// <summary>
        /// Interstitial Ad was failed, need to switch to next priority.
        /// </summary>
        protected void InterstitialFailed()
        {
            PlatformDebugConsole.Print("***InterstitialFailed***", false);
            ClosingFullScreenAd();
            AdMediator.Instance.InterstitialAdDidFailed();
        }

        /// <summary>
        /// Video Ad display was Opened
        /// </summary>
        protected void VideoAdOpened()
        {
            PlatformDebugConsole.Print("***VideoAdOpened***", false);
            AboutToShowFullScreenAd();
        }


        /// <summary>
        /// Video Ad display was Started
        /// </summary>
        protected void VideoAdStarted()
        {
            PlatformDebugConsole.Print("***VideoAdStarted***", false);
            AboutToShowFullScreenAd();
        }

        /// <summary>
        /// Video Ad was Ended
        /// </summary>
        protected void VideoAdEnded()
        {
            PlatformDebugConsole.Print("***VideoAdEnded***", false);
        }

        /// <summary>
        /// Video Ad was Closed, need to switch to next priority.
        /// </summary>
        protected void VideoAdClosed()
        {
            PlatformDebugConsole.Print("***VideoAdClosed***", false);
            ClosingFullScreenAd();
            AdMediator.Instance.VideoAdClosed();
        }

        /// <summary>
        /// Rewarded Video Ad was Complete
        /// </summary>
        protected void RewardVideoAdComplete()
        {
            PlatformDebugConsole.Print("***RewardVideoAdComplete***", false);
            AdMediator.Instance.RewardVideoAdDidComplete();
        }

        /// <summary>
        /// We cant show the video, need to switch to next priority.
        /// </summary>
        public void VideoShowFailed()
        {
            PlatformDebugConsole.Print("***VideoShowFailed***", false);
            // The ready flag is cleared before handing over, so the failed video is not counted as
            // ready.
            videoReady = false;
            // Banner and audio are restored even if the ad never opened.
            ClosingFullScreenAd();
            AdMediator.Instance.VideoAdDidFailed();
        }

        /// <summary>
        /// Banner has ben shown.
        /// </summary>
        protected void BannerStarted()
        {
            _isBannerShowing = true;
        }

        /// <summary>
        /// Banner has been dismissed.
        /// </summary>
        protected void BannerDismissed()
        {
            _isBannerShowing = false;
        }

        /// <summary>
        /// Banner has failed
        /// </summary>
        protected void BannerFailed()
        {
            
        }

        private void Update()
        {
            // This runs every frame. The banner is kept only on GAMEOVER, on FREE_STUFF entered
            // straight from GAMEOVER, or, off the single-game platform, in any slot scene.
            // Anywhere else it is destroyed.
            if (_isBannerShowing)
            {
                bool shouldRemoveBanner = true;
                if (ExclusiveConstants.SINGLE_GAME_PLATFORM)
                {
                    if (PanelManager.Instance.type == PANEL.GAMEOVER)
                    {
                        shouldRemoveBanner = false;
                    }
                    if (PanelManager.Instance.lastType == PANEL.GAMEOVER && PanelManager.Instance.type == PANEL.FREE_STUFF)
                    {
                        shouldRemoveBanner = false;
                    }
                }
                else
                {
                    if (PanelManager.Instance.type == PANEL.GAMEOVER)
                    {
                        shouldRemoveBanner = false;
                    }
                    if (PanelManager.Instance.lastType == PANEL.GAMEOVER && PanelManager.Instance.type == PANEL.FREE_STUFF)
                    {
                        shouldRemoveBanner = false;
                    }
                    if (SceneManager.Instance.IsSlot)
                    {
                        shouldRemoveBanner = false;
                    }
                }

                if (shouldRemoveBanner)
                {
                    // DestroyBanner calls RemoveBanner on every implementation without clean up.
                    AdMediator.Instance.DestroyBanner();
                }
            }
        }
    }
}
