// Stand-in for the ironSource (SuperSonic) ads adapter: not the real ad network, no ad is shown.
// Each show runs the callbacks the network would send, at once; offer-wall rewards are owed only when a test grants them.
namespace TALNETRO
{
    public class BTAdsSuperSonic : AdImplementation
    {
        private long _offerReward;

        public override void Initialize()
        {
            interstitialReady = true;
            videoReady = true;
        }

        public override void RemoveBanner(bool cleanUp = false)
        {
            if (IsBannerShowing)
            {
                PlatformDebugConsole.Print("ironSource banner removed", false);
                BannerDismissed();
            }
        }

        public override bool ShowBanner()
        {
            PlatformDebugConsole.Print("ironSource banner shown", false);
            BannerStarted();
            return true;
        }

        public override bool ShowInterstitial()
        {
            if (!interstitialReady)
                return false;

            PlatformDebugConsole.Print("ironSource interstitial shown", false);
            InterstitialStarted();
            InterstitialEnded();
            InterstitialClosed();
            return true;
        }

        public override bool ShowVideo(int reward = 0)
        {
            if (!videoReady)
                return false;

            PlatformDebugConsole.Print("ironSource rewarded video shown", false);
            VideoAdOpened();
            VideoAdStarted();
            VideoAdEnded();
            RewardVideoAdComplete();
            VideoAdClosed();
            return true;
        }

        public override bool ShowOffersWall()
        {
            PlatformDebugConsole.Print("ironSource offer wall opened", false);
            return true;
        }

        public override long CheckReward()
        {
            return _offerReward;
        }

        public void ResetOfferRewards()
        {
            _offerReward = 0;
        }

        // Test-facing: the tickets the offer wall owes, as the network would report them.
        public void GrantOfferReward(long tickets)
        {
            _offerReward += tickets;
        }
    }
}
