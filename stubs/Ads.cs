// Stand-in for the ad network: prints the ads it would show and keeps whether the banner is up.
using UnityEngine;

public class Ads : MonoBehaviour {
	public bool BannerShown;

	public void ShowInterstitial() {
		Debug.Log("Ad: interstitial");
	}

	public void ShowBanner() {
		BannerShown = true;
		Debug.Log("Ad: banner shown");
	}

	public void HideBanner() {
		BannerShown = false;
		Debug.Log("Ad: banner hidden");
	}
}
