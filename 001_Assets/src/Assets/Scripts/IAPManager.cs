using System;
using Boo.Lang;
using UnityEngine;
using Object = UnityEngine.Object;

[Serializable]
public class IAPManager : MonoBehaviour
{
	[NonSerialized]
	public static int tapjoyPoint;
	
	private ICallable callbackGetPoint;
	
	private ICallable callbackPurchaseSucceeded;
	
	private ICallable callbackPurchaseFailed;
	
	private ICallable callbackRestoreSucceeded;
	
	private ICallable callbackRestoreFailed;
		
	// Singleton design pattern
	[NonSerialized]
	private static IAPManager instance;
		
	// here is the starting point of our programm
	// we have to check that we don't have duplicate instance
	private void Awake ()
	{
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
	
	// here is the method that will be called first right after the game start running
	private void Start()
	{
		TapjoyAndroid.init("YOUR_TAPJOY_APP_ID", "YOUR_TAPJOY_SECRET_KEY", true);
		TapjoyAndroidManager.getUpdatePointsEvent += UpdatePointEvent;
		
		GetPoint(null);
	}
	
	public static void Purchase(int index, int quantity, ICallable success, ICallable fail)
	{
		// Price is the item's credit times the quantity: 5 credits times 3 is 15.
		int price = DataManager.iap.items[index].Credit * quantity;
		
		if(tapjoyPoint >= price)
		{
			// Deducts only from the local tapjoyPoint value. SpendPoint is not called here.
			tapjoyPoint -= price;
			success.Call(new object[] { index, quantity });
		}
		else
		{
			fail.Call(new object[] { "Not enough credit" });
		}
	}

	public static void ShowOffer()
	{
		TapjoyAndroid.showOffers();
	}	
	
	public static void ShowFullScreenAd()
	{
		TapjoyAndroid.showFullScreenAd();
	}
	
	public static void GetPoint(ICallable callback)
	{
		// Only one callback is kept, so a second GetPoint replaces a pending one. A null callback
		// is allowed.
		instance.callbackGetPoint = callback;
		TapjoyAndroid.getTapPoints();
	}
	
	public static void SpendPoint(int val)
	{
		TapjoyAndroid.spendTapPoints(val);
	}
	
	private void UpdatePointEvent(int point)
	{
		// The callback runs before tapjoyPoint is updated. During the call, tapjoyPoint still
		// holds the old value and the argument holds the new one.
		if(callbackGetPoint != null)
		{
			callbackGetPoint.Call(new object[] { point });
		}
		
		tapjoyPoint = point;
	}
}
