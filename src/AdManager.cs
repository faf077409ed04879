/*
 * Keeps one banner and one interstitial in static fields, so any script can request ads without an
 * instance. Banner events append text to a static log, which OnGUI draws in black across the
 * screen. RequestBanner builds and loads the banner once, and after that only shows it again.
 * clearAdRequest destroys the banner, so the next request builds a new one.
 */
using UnityEngine;
using GoogleMobileAds.Api;
using System;

public class AdManager : MonoBehaviour
{

	private static string log = "";

	private static BannerView bannerView;
	private static InterstitialAd interstitial;

	void OnGUI ()
	{
		GUI.color = Color.black;
		// The label rect spans the whole screen, so the log starts at the top-left corner and
		// grows downward as events arrive.
		GUI.Label (new Rect (0f, 0f, Screen.width, Screen.height), log);
	}

	public static void RequestInterstitial ()
	{
		string adUnitId = "YOUR_INTERSTITIAL_AD_UNIT_ID";
		// An interstitial is shown once its load completes, and only once: a closed or failed one
		// is dropped, so the next request loads a new one. One still loading shows when it loads.
		if (interstitial == null) {
			interstitial = new InterstitialAd (adUnitId);
			interstitial.OnAdLoaded += (sender, args) => ((InterstitialAd)sender).Show ();
			interstitial.OnAdFailedToLoad += (sender, args) => interstitial = null;
			interstitial.OnAdClosed += (sender, args) => interstitial = null;
			interstitial.LoadAd (createAdRequest ());
		}
	}

	public static void RequestBanner ()
	{
		log += "RequestBanner";
		string adUnitId = "YOUR_BANNER_AD_UNIT_ID";
		// An existing banner is shown again, not reloaded, so the five handlers are subscribed
		// only once per banner.
		if (bannerView != null) {
			bannerView.Show ();
		} else {
			bannerView = new BannerView (adUnitId, AdSize.SmartBanner, AdPosition.Top);
			bannerView.OnAdLoaded += HandleAdLoaded;
			bannerView.OnAdFailedToLoad += HandleAdFailedToLoad;
			bannerView.OnAdOpening += HandleAdOpened;
			bannerView.OnAdClosed += HandleAdClosed;
			bannerView.OnAdLeavingApplication += HandleAdLeftApplication;
			bannerView.LoadAd (createAdRequest ());
			bannerView.Show ();
		}
	}

	static AdRequest createAdRequest ()
	{
		return new AdRequest.Builder ().Build ();
	}

	/// <summary>
	/// Destroys the banner and clears the field, so the next RequestBanner builds a fresh one. With
	/// no banner, it does nothing.
	/// </summary>
	public static void clearAdRequest ()
	{
		if (bannerView == null) {
			return;
		}
		bannerView.Destroy ();
		bannerView = null;

	}

	#region Banner callback handlers

	public static void HandleAdLoaded (object sender, EventArgs args)
	{
		log += "HandleAdLoaded event received.\n";
	}


	public static void HandleAdFailedToLoad (object sender, AdFailedToLoadEventArgs args)
	{
		// The failure message from the event args is logged, so load errors can be read on screen.
		log += "HandleFailedToReceiveAd event received with message: "
								  + args.Message + "\n";
	}

	public static void HandleAdOpened (object sender, EventArgs args)
	{
		log += "HandleAdOpened event received\n";
	}

	static void HandleAdClosing (object sender, EventArgs args)
	{
		log += "HandleAdClosing event received\n";
	}

	public static void HandleAdClosed (object sender, EventArgs args)
	{
		log += "HandleAdClosed event received\n";
	}

	public static void HandleAdLeftApplication (object sender, EventArgs args)
	{
		log += "HandleAdLeftApplication event received\n";
	}
	#endregion
}
