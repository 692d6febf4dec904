/*
 * Loads and shows interstitial ads only for the local player's networked object, and skips them
 * entirely while Globals.noAds is set. GameOver shows an ad if one has loaded, then requests the
 * next one.
 */
using UnityEngine;
using EasyMobile;

using UnityEngine.UI;
using GoogleMobileAds.Api;

public class AdMobManager :  Photon.MonoBehaviour {

    private InterstitialAd interstitial;
    private string adUnitId = "";

    void Start()
    {
        // Set before RequestInterstitial runs, because each new ad is built from this id.
        adUnitId = "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX";
        if (photonView.isMine)
        {
            RequestInterstitial();
        }

    }

    public void RequestInterstitial()
    {      
        if (photonView.isMine && !Globals.noAds) {
            interstitial = new InterstitialAd(adUnitId);           
            AdRequest request = new AdRequest.Builder().Build();
            interstitial.LoadAd(request);
            }
    }

    public void GameOver()
    {
        if (photonView.isMine && !Globals.noAds) {
            if (this.interstitial.IsLoaded())
            {
                this.interstitial.Show();
            }
            RequestInterstitial();
        }
    }
}
