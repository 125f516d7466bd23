// Stand-in for the AdMob ad service: it loads nothing, and only counts the requests.
using UnityEngine;

public class AdmobAd
{
    static AdmobAd instance;

    public int interstitialRequests;

    public static AdmobAd Instance()
    {
        if (instance == null) instance = new AdmobAd();
        return instance;
    }

    public void LoadInterstitialAd()
    {
        interstitialRequests++;
        Debug.Log("AdmobAd stand-in: interstitial ad requested, none loaded");
    }
}
