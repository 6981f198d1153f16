// Stand-in for the mobile ad network: a rewarded video that is always loaded and, when shown, ends at
// once and reports its reward; an interstitial that shows nothing.
using System;

namespace Ads
{
    public class RewardedVideo
    {
        public event Action OnRewarded;

        public bool IsLoaded()
        {
            return true;
        }

        public void Show()
        {
            OnRewarded?.Invoke();
        }
    }

    public class Interstitial
    {
        public void Show()
        {
        }
    }
}
