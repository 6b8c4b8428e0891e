using System;
using Boo.Lang.Runtime;
using UnityEngine;
using Object = UnityEngine.Object;

[Serializable]
public class AdManager : MonoBehaviour
{
	
	// setup product ID for android
	private string adMobBannerID    = "YOUR_ADMOB_BANNER_ID";
	private string adMobInterstitialID  = "YOUR_ADMOB_INTERSTITIAL_ID";


	// setup test device ID
	private string[] adMobTestDevices    = new [] {
		"YOUR_TEST_DEVICE_ID"
	};

	// setup product ID for android
	private string chartBoostID     = "YOUR_CHARTBOOST_APP_ID";
	private string chartBoostKey    = "YOUR_CHARTBOOST_APP_SIGNATURE";

	// Singleton design pattern
	[NonSerialized]
	private static AdManager instance;
		
	// here is the starting point of our programm
	// we have to check that we don't have duplicate instance
	private void Awake ()
	{
		// Only the first AdManager survives scene loads. Later copies disable themselves in Awake,
		// so their Start never runs and the ad SDKs are set up once.
		if (instance == null)
		{
			DontDestroyOnLoad(gameObject);
			instance = this;
		}
		else // disable ourself because we already had instance
		{
			enabled = false;
		}
	}
	
	// If the game scene was started
	public virtual void Start()
	{
		AdMobAndroid.init(adMobBannerID);
		
		// just cache. it will be shown when appropriate
		AdMobAndroid.requestInterstital(adMobInterstitialID);
		
		// setup Chartboost
		ChartboostAndroid.init(chartBoostID, chartBoostKey, true);
		
		// Activate the Chartboost ad(s), if any, you want to show next
		ChartboostAndroid.cacheInterstitial(null);
	}
	
	// here we have the standard update loop
	public virtual void Update()
	{
	}

	// show AdMob
	public static void ShowAd()
	{
		Debug.Log("ShowAd");

		// Only the presence of the RemoveAd key matters; its stored value is never read.
		if (!PlayerPrefs.HasKey ("RemoveAd"))
		{
			// Screens 1000 pixels wide or more get the leaderboard size; narrower ones get the
			// standard banner.
			if (Screen.width >= 1000)
				AdMobAndroid.createBanner(AdMobAndroidAd.IAB_LEADERBOARD, AdMobAdPlacement.BOTTOM_CENTER);
			else
				AdMobAndroid.createBanner(AdMobAndroidAd.BANNER, AdMobAdPlacement.BOTTOM_CENTER);
		}
	}
	
	// hide AdMob
	public static void HideAd()
	{
		Debug.Log("HideAd");
		AdMobAndroid.destroyBanner();
	}


	// call this method whenever appropriate.
	// this will display Chartboost ad if it's cached and if not it will display Admob instad
	public static System.Collections.IEnumerator ShowInterstitial()
	{

		// check to see if we have a cached ad to show
		if (ChartboostAndroid.hasCachedInterstitial(null))
		{
			ChartboostAndroid.showInterstitial(null);
			// Waits one second after showing before caching the next Chartboost ad.
			yield return new WaitForSeconds (1.0f);
			ChartboostAndroid.cacheInterstitial(null);
		}
		else
		{
			AdMobAndroid.displayInterstital();

			// cache a new one for next time
			yield return new WaitForSeconds (1.0f);
			// Reads the ID through instance, so an AdManager must already have run Awake.
			AdMobAndroid.requestInterstital(instance.adMobInterstitialID);
		}
	}
}
