// Stand-in for the EasyMonetizer ad kit: no ad network; a rewarded video is always ready and is watched to
// the end at once. AdsManager counts what it was asked for.
using System;

namespace RavenInteractive.EasyMonetizer
{
    public class EasyMonetizer
    {
        public static EasyMonetizer Instance { get; } = new EasyMonetizer();
        public static event Action OnRewardedVideoCompleted;
        public bool IsRewardedVideoAvailable(int placement) => true;
        public void ShowRewardedVideoAd(int placement) => OnRewardedVideoCompleted?.Invoke();
    }

    public enum AdvertisementType { AD1 }
    public enum AdvertisementPlacementName { GamePlay }
}

public static class AdsManager
{
    public static int NativeAdsHidden, AdsShown;
    public static void HideRavenNativeAd() => NativeAdsHidden++;
    public static void ShowAdvertisement(RavenInteractive.EasyMonetizer.AdvertisementType type, RavenInteractive.EasyMonetizer.AdvertisementPlacementName placement) => AdsShown++;
}
