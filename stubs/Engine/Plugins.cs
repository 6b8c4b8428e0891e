// Stand-ins for Prime31's AdMob and Chartboost (ads: they print what they show; an interstitial shows
// only once cached), Tapjoy (the purchase currency: it answers unpaid, a balance of 0), Flurry
// (analytics: prints sessions and events), and ELANManager (local notifications on the device).
using System;
using UnityEngine;

public enum AdMobAndroidAd { BANNER, IAB_LEADERBOARD }

public enum AdMobAdPlacement { BOTTOM_CENTER }

public static class AdMobAndroid {
	static bool interstitialCached;

	public static void init(string publisherId) => Console.WriteLine("[AdMob] init " + publisherId);
	public static void createBanner(AdMobAndroidAd type, AdMobAdPlacement placement) => Console.WriteLine("[AdMob] banner " + type + " at " + placement);
	public static void destroyBanner() => Console.WriteLine("[AdMob] banner removed");

	/// <summary>
	/// This stub marks an ad as cached at once without loading anything, whereas AdMob fetches the
	/// ad over the network.
	/// </summary>
	public static void requestInterstital(string interstitialUnitId) => interstitialCached = true;

	public static void displayInterstital() {
		if (interstitialCached) Console.WriteLine("[AdMob] full-screen ad");
		interstitialCached = false;
	}
}

public static class ChartboostAndroid {
	static bool cached;

	public static void init(string appId, string appSignature, bool shouldRequestInterstitialsInFirstSession) => Console.WriteLine("[Chartboost] init " + appId);
	public static void cacheInterstitial(string location) => cached = true;
	public static bool hasCachedInterstitial(string location) => cached;

	public static void showInterstitial(string location) {
		if (cached) Console.WriteLine("[Chartboost] full-screen ad");
		cached = false;
	}
}

public static class TapjoyAndroidManager {
	public static event Action<int> getUpdatePointsEvent;
	internal static void UpdatePoints(int points) => getUpdatePointsEvent?.Invoke(points);
}

public static class TapjoyAndroid {
	public static void init(string appId, string secretKey, bool debug) => Console.WriteLine("[Tapjoy] init");
	public static void showOffers() => Console.WriteLine("[Tapjoy] offers");
	public static void showFullScreenAd() => Console.WriteLine("[Tapjoy] full-screen ad");
	/// <summary>
	/// This stub only prints, whereas Tapjoy deducts the points from the user's balance.
	/// </summary>
	public static void spendTapPoints(int points) => Console.WriteLine("[Tapjoy] not spent " + points + ": unpaid");

	/// <summary>
	/// This stub always reports 0 on a later frame, whereas Tapjoy reports the user's actual
	/// balance.
	/// </summary>
	public static void getTapPoints() => Host.Later(() => TapjoyAndroidManager.UpdatePoints(0));
}

public static class FlurryAndroid {
	public static void onStartSession(string apiKey, bool initializeAdvertising, bool enableTestAds) => Console.WriteLine("[Flurry] session started");
	public static void onEndSession() => Console.WriteLine("[Flurry] session ended");
	public static void logEvent(string eventName) => Console.WriteLine("[Flurry] event " + eventName);
}

public static class ELANManager {
	static int lastId;

	public static int SendNotification(string title, string message, int delay) {
		Console.WriteLine("[ELAN] notification " + ++lastId + " in " + delay + " s: " + title + ": " + message);
		return lastId;
	}

	public static void CancelLocalNotification(int id) => Console.WriteLine("[ELAN] cancel notification " + id);
	public static void CancelAllNotifications() => Console.WriteLine("[ELAN] cancel all notifications");
}
