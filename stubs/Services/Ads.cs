// Stand-ins for the ad and analytics services: Google Mobile Ads (GoogleMobileAds.Api), AppMetrica
// and the EasyMobile namespace. No ad or analytics server is reached; what would be shown or
// reported is kept for a host to read.
using System.Collections.Generic;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder { public AdRequest Build() => new AdRequest(); }
    }

    public class InterstitialAd
    {
        /// <summary>Host: how many interstitials were shown.</summary>
        public static int shown;
        bool loaded;
        static InterstitialAd() { UnityEngine.StandIn.OnReset(() => shown = 0); }
        public InterstitialAd(string adUnitId) { }
        public void LoadAd(AdRequest request) => loaded = request != null;
        public bool IsLoaded() => loaded;
        public void Show() { if (!loaded) return; shown++; loaded = false; }
    }
}

public class AppMetrica
{
    static AppMetrica instance;
    /// <summary>Host: the reported events, in order.</summary>
    public readonly List<(string name, Dictionary<string, object> parameters)> events = new List<(string, Dictionary<string, object>)>();
    static AppMetrica() { UnityEngine.StandIn.OnReset(() => instance = null); }
    public static AppMetrica Instance => instance ?? (instance = new AppMetrica());
    public void ReportEvent(string name, Dictionary<string, object> parameters) => events.Add((name, new Dictionary<string, object>(parameters)));
}

namespace EasyMobile
{
    internal static class Placeholder { }
}
