using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

[Serializable]
public class PushManager : MonoBehaviour
{
	// Singleton design pattern
	[NonSerialized]
	private static PushManager instance;
	
	[NonSerialized]
	private static Dictionary<string, int>	userInfo = new Dictionary<string, int>();
	
	[NonSerialized]
	private static String apid;
	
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
	}
	
	public static void Register()
	{
		AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
		
		AndroidJavaClass obj = new AndroidJavaClass("th.co.dralano.push.MainActivity");
		// The Java side is given this GameObject's name. OnRegistered takes one string, the form
		// Unity uses for messages sent to a named GameObject.
		obj.SetStatic<string>("gameObjectName", instance.gameObject.name);
		obj.CallStatic("enablePush", activity);
	}
	
	public static void ScheduleLocalNotification(string type, string title, string message, int delay)
	{
		// Cancels the previous notification of the same type first, so each type has at most one
		// pending. Its ID is stored under "notif_" plus the type.
		CancelLocalNotification(type);
		PlayerPrefs.SetInt("notif_" + type, ELANManager.SendNotification(title, message, delay));
	}

	public static void CancelLocalNotification(string type)
	{
		// With no stored ID, GetInt returns 0, and ID 0 is what gets cancelled.
		ELANManager.CancelLocalNotification(PlayerPrefs.GetInt("notif_" + type));
	}
	
	public static void CancelAllLocalNotifications()
	{
		ELANManager.CancelAllNotifications();
	}

	void OnRegistered(string _apid)
	{
		Debug.Log("Urban Airship Registered succeeded: APID = " + _apid);
		PushManager.apid = _apid;
		
		// send APID to our server
		StartCoroutine(SubmitDevice());
	}

	private IEnumerator SubmitDevice()
	{
		WWWForm form = new WWWForm();
		form.AddField("app_key", DataManager.app.appKey);
		form.AddField("app_secret", DataManager.app.appSecret);
		form.AddField("fbid", SocialManager.meId);
		form.AddField("os", "android");
		form.AddField("apid", apid);

		string url = DataManager.app.serverURL + "/usage/add";
		
		WWW www = new WWW(url, form);
		yield return www;
		
		IDictionary result = MiniJSONDecode.Json.Deserialize(www.text) as IDictionary;
		Debug.Log (result["status"]);
		// PushRegistered is written only on a succeeded status. Other responses leave it unset.
		if ((result["status"] as string) == "succeeded")
		{
			PlayerPrefs.SetInt("PushRegistered", 1);
		}
	}
}
