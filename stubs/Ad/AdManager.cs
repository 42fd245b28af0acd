// Stand-in for the ad service: shows nothing. A rewarded or full-screen ad rewards at once, as if
// watched to the end; the banner never closes.
using System;
using UnityEngine;

namespace Ad
{
    public static class SlotId
    {
        public static class ExpressRewardAd1
        {
            public const string AndroidSlotIdVert = "stand-in-reward-1";
        }

        public static class ExpressRewardAd2
        {
            public const string AndroidSlotIdVert = "stand-in-reward-2";
        }
    }

    public class RewardParams
    {
        public readonly string slotId;
        public readonly string rewardName;
        public readonly int amount;

        public RewardParams(string slotId, string rewardName, int amount)
        {
            this.slotId = slotId;
            this.rewardName = rewardName;
            this.amount = amount;
        }
    }

    public class AdManager
    {
        private AdManager()
        {
        }

        public void ShowFullScreenVideoAd(Action onReward)
        {
            Debug.Log("ad: full-screen video (stand-in, rewarded at once)");
            if (onReward != null)
            {
                onReward();
            }
        }

        public void ShowExpressRewardAd(RewardParams rewardParams, Action onReward, Action onFail)
        {
            Debug.Log("ad: reward " + rewardParams.rewardName + " x" + rewardParams.amount + " at " + rewardParams.slotId + " (stand-in, rewarded at once)");
            if (onReward != null)
            {
                onReward();
            }
        }

        public void ShowExpressBannerAd(Action onClose)
        {
            Debug.Log("ad: banner (stand-in, never closes)");
        }

        public void RemoveBannerView()
        {
            Debug.Log("ad: remove banner (stand-in)");
        }
    }
}
