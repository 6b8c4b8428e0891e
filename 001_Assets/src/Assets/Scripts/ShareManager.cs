/*
 * Shares game content through Facebook and Twitter, using the entries in DataManager.share. Empty
 * fields are taken from the "default" entry, and placeholders in the message are replaced with
 * supplied values. A single dialogCallback field is shared by every request: Post and Invite
 * overwrite it, and the Facebook dialog events or the direct-post handler report true or false
 * through it. That means only the most recent request's callback hears a result. Achievements are
 * stored in the player profile and saved before they are posted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang;
using Prime31;
using UnityEngine;
using Application = UnityEngine.Application;
using Debug = UnityEngine.Debug;

[Serializable]
public class ShareManager : MonoBehaviour
{
	[NonSerialized]
	private static ShareManager instance;
	
	private ICallable dialogCallback;
	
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
	
	private void Start()
	{
		// Starts with a no-op callback so that a dialog event arriving before any Post still has a
		// callback to call.
		dialogCallback = new DelCaller(DoNothing);
		FacebookManager.dialogCompletedWithUrlEvent	+= dialogCompletedHandler;
		FacebookManager.dialogFailedEvent				+= dialogFailedHandler;
	}
	
	public static void PostRecommend(ICallable callback)
	{
		ICallable postCallback = null;
		if(null == callback)
		{
			// A null callback is replaced with a no-op, so the handlers can call dialogCallback
			// without checking it.
			postCallback = new DelCaller(instance.DoNothing);
		}
		else
		{
			postCallback = callback;
		}
		
		Post("recommend", true, null, postCallback);
	}

	public static void TwitRecommend()
	{
		ShareObject obj = instance.GetShareObject("recommend");
		
		// The raw description is URL-escaped for the query string; no placeholder replacement
		// happens on this path.
		string url = WWW.EscapeURL(obj.Description);
		Application.OpenURL("https://twitter.com/share?text=" + url);
	}

	public static void PostScore(int score, ICallable callback)
	{
		ICallable postCallback = null;
		if(null == callback)
		{
			postCallback = new DelCaller(instance.DoNothing);
		}
		else
		{
			postCallback = callback;
		}
		
		Hashtable data = new Hashtable();
		data["[score]"] = score;
		
		Post("score", true, data, postCallback);
	}
	
	public static void ReportScore(int score)
	{
	}
	
	public static void PostAchievement(string id, float percent)
	{
		// unlock local achievement
		instance.UnlockAchievement(id);
		
		// The achievement ID doubles as the share entry ID; if no entry has that ID, Post returns
		// without posting, but the unlock made above is kept.
		Post(id, true, null, new DelCaller(instance.DoNothing));
	}

	public static bool isAchievementUnlocked(string id)
	{
		foreach (string achievement in DataManager.player.achievements)
		{
			if(achievement == id)
			{
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// When the device is offline it returns before touching dialogCallback. Otherwise the callback
	/// is replaced even if the id then turns out to have no entry.
	/// </summary>
	public static bool Post(string id, bool showDialog, Hashtable data, ICallable callback)
	{
		// ignore share post that made by users without internet access
		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			return false;
		}
		
		instance.dialogCallback = callback;
		
		ShareObject defaultObj = instance.GetShareObject("default");
		ShareObject shareObj = instance.GetShareObject(id);
		
		if (shareObj == null) return false;
		
		// use default if share object's data is nothing
		string msg = string.IsNullOrEmpty(shareObj.Description)	? defaultObj.Description : shareObj.Description;
		string link = string.IsNullOrEmpty(shareObj.Link)			? defaultObj.Link : shareObj.Link;
		string name = string.IsNullOrEmpty(shareObj.Name)			? defaultObj.Name : shareObj.Name;
		string picture = string.IsNullOrEmpty(shareObj.Picture)	? defaultObj.Picture : shareObj.Picture;
		string caption = string.IsNullOrEmpty(shareObj.Caption)	? defaultObj.Caption : shareObj.Caption;
		
		// replace msg-body with custom data
		if (data != null)
		{
			foreach (DictionaryEntry entry in data)
			{
				// Adding string.Empty turns the value into text, and a null value becomes an empty
				// string. Every key is replaced wherever it appears.
				msg = msg.Replace(entry.Key.ToString(), entry.Value + string.Empty);
			}
		}
		
		// The dialog path gets its result through the Facebook dialog events; the direct post gets
		// it through DialogHandler.
		if(showDialog)
		{
			Dictionary<string, string> parameters = new Dictionary<string, string>();
			parameters.Add("link", link);
			parameters.Add("name", name);
			parameters.Add("picture", picture);
			parameters.Add("caption", caption);
			parameters.Add("description", msg);
			
			FacebookAndroid.showDialog("feed", parameters);
		}
		else
		{
			Facebook.instance.postMessageWithLinkAndLinkToImage(msg, link, name, picture, caption, new Action<string, object>(instance.DialogHandler));
		}
		
		return false;
	}

	public static void Invite(ICallable callback)
	{
		// ignore share post that made by users without internet access
		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			return;
		}
		
		// The caller's callback goes to SocialManager instead, so the Facebook dialog events here
		// only reach a no-op.
		instance.dialogCallback = new DelCaller(instance.DoNothing);
		
		ShareObject shareObj = instance.GetShareObject("default");
		string msg = shareObj.Description;
				
		// show app request dialog
		SocialManager.SendRequest(null, msg, callback);
	}
	
	public static void OpenFacebookURL()
	{
		Application.OpenURL("http://www.games.example/fb-redirect");
	}
	
	public static void OpenTwitterURL()
	{
		Application.OpenURL("http://www.twitter.com/examplestudio");
	}

	/// <summary>
	/// Saves the profile only when the ID is new, so repeated unlocks add no duplicates and cause
	/// no writes.
	/// </summary>
	public virtual void UnlockAchievement(string id)
	{
		if(isAchievementUnlocked(id) == false)
		{
			DataManager.player.achievements.Add(id);
			DataManager.SaveProfile();
		}
	}
	
	/// <summary>
	/// Returns the first entry whose ID matches, or null when there is none.
	/// </summary>
	private ShareObject GetShareObject(string id)
	{
		foreach (ShareObject shareObj in DataManager.share.objects)
		{
			if(shareObj.ID == id)
			{
				return shareObj;
			}
		}
		
		return null;
	}

	void dialogCompletedHandler(string url)
	{
		// A non-empty result URL counts as success; an empty one, such as a dismissed dialog,
		// reports false.
		if (!string.IsNullOrEmpty(url))
		{
			dialogCallback.Call(new object[] { true });
		}
		else
		{
			dialogCallback.Call(new object[] { false });
		}
	}
	
	void dialogFailedHandler(P31Error error)
	{
		dialogCallback.Call(new object[] { false });
	}
	
	void DialogHandler(string error, object result)
	{
		if(error != null)
		{
			dialogCallback.Call(new object[] { false });
			Debug.LogError(error);
		}
		else
		{
			dialogCallback.Call(new object[] { true });
			Utils.logObject(result);
		}
	}
	
	private void DoNothing(){}

	/// <summary>
	/// Wraps a parameterless Action as an ICallable; the arguments passed to Call, such as the
	/// true/false result, are ignored, and the return value is null.
	/// </summary>
	private sealed class DelCaller : ICallable
	{
		private readonly Action action;

		public DelCaller(Action action)
		{
			this.action = action;
		}

		public object Call(object[] args)
		{
			action();
			return null;
		}
	}
}
