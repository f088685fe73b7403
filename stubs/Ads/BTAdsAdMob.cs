// Stand-in for the AdMob ads adapter: not the real ad network, no ad is shown.
// The mediator asks AdMob only for banners, which run the callbacks the network would send; the full-screen
// kinds and the offer wall are never ready, and nothing is owed.
namespace TALNETRO
{
    public class BTAdsAdMob : AdImplementation
    {
        public override void Initialize()
        {
        }

        public override void RemoveBanner(bool cleanUp = false)
        {
            if (IsBannerShowing)
            {
                PlatformDebugConsole.Print("AdMob banner removed", false);
                BannerDismissed();
            }
        }

        public override bool ShowBanner()
        {
            PlatformDebugConsole.Print("AdMob banner shown", false);
            BannerStarted();
            return true;
        }

        public override bool ShowInterstitial()
        {
            return false;
        }

        public override bool ShowVideo(int reward = 0)
        {
            return false;
        }

        public override bool ShowOffersWall()
        {
            return false;
        }

        public override long CheckReward()
        {
            return 0;
        }
    }
}
