/*
 * Puts social login, gifts, invites and leaderboards behind static methods served by one
 * persistent instance. Login asks SocialManager to connect and load the player and friends,
 * registers the user on the game server, and only then reports true to the stored login callback.
 * Each other call starts a coroutine that posts the app credentials and the player id as a form to
 * the configured server. The coroutine parses the JSON reply into a shared static list and then
 * invokes the caller's callback. Every static method dereferences instance, so Awake must have run
 * first.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

[System.Serializable]
public class RequestInfo: MonoBehaviour {
	/// <summary>
	/// Both fields hold the strings read from a reply row, or null when that value is not a string.
	/// </summary>
	public object id;
	public object sender;
}

/// <summary>
/// Adapts any delegate to ICallable so that plain methods can be passed where callbacks are
/// expected.
/// </summary>
class CallableHandler : Boo.Lang.ICallable {
	System.Delegate handler;

	public CallableHandler (System.Delegate handler) {
		this.handler = handler;
	}

	/// <summary>
	/// Sizes the argument array to the delegate's parameter count, so extra arguments are dropped
	/// and missing ones stay null. For example, the two values {false, 0} sent to a one-parameter
	/// method pass only false.
	/// </summary>
	public object Call (object[] args) {
		int count = handler.Method.GetParameters().Length;
		object[] used = new object[count];
		if (args != null) System.Array.Copy(args, used, System.Math.Min(count, args.Length));
		return handler.DynamicInvoke(used);
	}
}

[System.Serializable]
public class SocialHelper : MonoBehaviour {

	/// <summary>
	/// These are shared by all callers and created in Awake. Each fetch clears one list and refills
	/// it before calling back, so readers should wait for that callback.
	/// </summary>
	[System.NonSerialized, HideInInspector]
	public static List<UserInfo> topWorld;
	[System.NonSerialized, HideInInspector]
	public static List<UserInfo> topFriend;
	[System.NonSerialized, HideInInspector]
	public static List<UserInfo> invite;
	[System.NonSerialized, HideInInspector]
	public static List<RequestInfo> gift;
	
	/// <summary>
	/// Login keeps its callback here because the success path ends several asynchronous steps
	/// later, in SubmitUser.
	/// </summary>
	Boo.Lang.ICallable loginCallback;
	Boo.Lang.ICallable getMeAndFriendCallback;
	Boo.Lang.ICallable getGiftCallback;
	Boo.Lang.ICallable inviteCallback;
	
	/// <summary>
	/// SendInvite stores the receiver and callback in fields because SubmitInvite is a static
	/// handler reached only after the dialog closes. A second SendInvite before then overwrites
	/// both.
	/// </summary>
	string inviteReceiver;
	
	[System.NonSerialized]
	static SocialHelper instance;
	
	/// <summary>
	/// The first instance becomes the persistent singleton and creates the lists; any later copy
	/// only disables itself.
	/// </summary>
	void Awake () {
		if( instance != null ) {
			this.enabled = false;
		} else {
			DontDestroyOnLoad(this.gameObject);
			instance = this;
			
			topWorld = new List<UserInfo>();
			topFriend = new List<UserInfo>();
			invite = new List<UserInfo>();
			gift = new List<RequestInfo>();
		}
	}
	
	public static void Login (Boo.Lang.ICallable callback) {
		instance.loginCallback = callback;
		// Connect returns false only when there is no network, and then the login callback gets
		// false at once. Otherwise the result arrives through LoginSucceededHandler or
		// LoginFailedHandler.
		if (!SocialManager.Connect(
			new CallableHandler((System.Action)instance.LoginSucceededHandler),
			new CallableHandler((System.Action)instance.LoginFailedHandler)
		)) instance.loginCallback.Call(new object[] {false});
	}
	
	public static void GetGift (Boo.Lang.ICallable callback) {
		instance.StartCoroutine(instance.GetRequest("/gift/get", gift, callback));
	}
	
	public static	void SendGift (Boo.Lang.ICallable callback, string receiver) {
		instance.StartCoroutine(instance.SubmitRequest("/gift/send", callback, receiver));
	}
	
	public static void AcceptGift (Boo.Lang.ICallable callback, string giftId) {
		instance.StartCoroutine(instance.AcceptRequest("/gift/accept", callback, giftId));
	}
	
	public static void GetInvite (Boo.Lang.ICallable callback) {
		// Invites reuse the user query with limit 0 and the friend-id filter turned on.
		instance.StartCoroutine(instance.GetUser("/invite/get", invite, callback, 0, true));
	}
	
	public static void SendInvite (Boo.Lang.ICallable callback, string receiver) {
		instance.inviteCallback = callback;
		instance.inviteReceiver = receiver;
		SocialManager.SendRequest(receiver, instance.GetRecommendText(), new CallableHandler((System.Action<bool>)SubmitInvite));
	}
	
	/// <summary>
	/// A failed or cancelled dialog reports false and 0, the same two-value shape that
	/// SubmitRequest sends.
	/// </summary>
	static void SubmitInvite (bool succeeded) {
		if (succeeded) instance.StartCoroutine(instance.SubmitRequest("/invite/send", instance.inviteCallback, instance.inviteReceiver));
		else instance.inviteCallback.Call(new object[] {false, 0});
	}

	public static void SendScore (int score) {
		instance.StartCoroutine(instance.SubmitScore(score));
	}
	
	/// <summary>
	/// The reply and any request error are not inspected here.
	/// </summary>
	IEnumerator SubmitScore (int score) {
		WWWForm form = new WWWForm();	
		form.AddField("app_key", DataManager.app.appKey);
		form.AddField("app_secret", DataManager.app.appSecret);
		form.AddField("fbid", SocialManager.meId);
		form.AddField("amount", score);	
			
		string url = DataManager.app.serverURL + "/leaderboard/submit";
		
		WWW www = new WWW(url, form);
		
		yield return www;
	}
	
	public static void GetTopWorld (Boo.Lang.ICallable callback, int limit) {
		instance.StartCoroutine(instance.GetUser("/leaderboard/get", topWorld, callback, limit, false));
	}
	
	/// <summary>
	/// Both leaderboard calls use the same endpoint; the friend query differs only by adding each
	/// friend id as a friends[] field.
	/// </summary>
	public static void GetTopFriend (Boo.Lang.ICallable callback, int limit) {
		instance.StartCoroutine(instance.GetUser("/leaderboard/get", topFriend, callback, limit, true));
	}
	
	IEnumerator GetRequest (string api, List<RequestInfo> requestList, Boo.Lang.ICallable callback) {
		requestList.Clear();
		
		WWWForm form = new WWWForm();	
		form.AddField("app_key", DataManager.app.appKey);
		form.AddField("app_secret", DataManager.app.appSecret);
		form.AddField("fbid", SocialManager.meId);
			
		string url = DataManager.app.serverURL + api;
		
		WWW www = new WWW(url, form);
		yield return www;
		
		// A reply that is not a JSON object, or that lacks a data list, falls back to empty
		// collections, so the callback still runs with an empty list.
		IDictionary response = MiniJSONDecode.Json.Deserialize(www.text) as IDictionary ?? new Hashtable();
		IList data = response["data"] as IList ?? new ArrayList();
		
		foreach (IDictionary row in data) {
			RequestInfo request = new RequestInfo();
			request.id = row["id"] as string;
			request.sender = row["sender"] as string;
			requestList.Add(request);
		}
		callback.Call(new object[0]);
	}
	
	IEnumerator GetUser (string api, List<UserInfo> userList, Boo.Lang.ICallable callback, int limit, bool friendFilter) {
		userList.Clear();
		
		WWWForm form = new WWWForm();	
		form.AddField("app_key", DataManager.app.appKey);
		form.AddField("app_secret", DataManager.app.appSecret);
		form.AddField("fbid", SocialManager.meId);
		form.AddField("limit", limit);
		if (friendFilter) {
			foreach(object item in SocialManager.friendIds) {
				string friendId = item as string;
				form.AddField("friends[]", friendId);	
			}
		}			
		string url = DataManager.app.serverURL + api;
		
		WWW www = new WWW(url, form);
		yield return www;
		
		IDictionary response = MiniJSONDecode.Json.Deserialize(www.text) as IDictionary ?? new Hashtable();
		IList data = response["data"] as IList ?? new ArrayList();
		
		foreach (IDictionary row in data) {
			UserInfo user = new UserInfo();
			user.id = row["id"] as string;
			// A row without id falls back to uid; for example, a row holding only uid "u7" yields
			// id "u7".
			if (row["id"] == null) user.id = row["uid"] as string;
			user.firstName = row["first_name"] as string;
			user.lastName = row["last_name"] as string;
			// The score is kept as text. A JSON number here becomes null, because "as string" does
			// not convert values.
			user.score = row["amount"] as string;
			userList.Add(user);
		}
		callback.Call(new object[0]);
	}
	
	void GetMeAndFriendHandler () {
		// Push registration is attempted only while the PushRegistered preference key is unset.
		if (!PlayerPrefs.HasKey("PushRegistered")) PushManager.Register();
		StartCoroutine(SubmitUser());
	}
	
	IEnumerator SubmitUser () {
		WWWForm form = new WWWForm();	
		form.AddField("app_key", DataManager.app.appKey);
		form.AddField("app_secret", DataManager.app.appSecret);
		form.AddField("fbid", SocialManager.meId);
					
		string url = DataManager.app.serverURL + "/user/add";
		
		WWW www = new WWW(url, form);
		yield return www;
		
		// Login reports true once the user-add request returns, whatever that request's outcome.
		loginCallback.Call(new object[] {true});
	}
	
	IEnumerator SubmitRequest (string api, Boo.Lang.ICallable callback, string id) {
		WWWForm form = new WWWForm();	
		form.AddField("app_key", DataManager.app.appKey);
		form.AddField("app_secret", DataManager.app.appSecret);
		form.AddField("sender", SocialManager.meId);
		form.AddField("receiver", id);
		// The one id argument fills both the receiver and id fields.
		form.AddField("id", id);
		form.AddField("push", "Y");
	
		string url = DataManager.app.serverURL + api;
		
		WWW www = new WWW(url, form);
		yield return www;
		
		if (www.error != null) {
			Debug.Log("SubmitRequest:error:" + www.error);
			callback.Call(new object[] {false, 0});
			yield break;
		}		
		
		IDictionary response = MiniJSONDecode.Json.Deserialize(www.text) as IDictionary ?? new Hashtable();
		string status = response["status"] as string;
		// Concatenating with string.Empty turns a numeric or missing data value into text for
		// int.Parse. A waiting status then reports false with that number; for example, data 30
		// gives {false, 30}.
		string data = response["data"] + string.Empty;
		
		if (status == "succeeded") callback.Call(new object[] {true, 0});
		else if (status == "waiting") callback.Call(new object[] {false, int.Parse(data)});
		else callback.Call(new object[] {false, 0});
	}
	
	IEnumerator AcceptRequest (string api, Boo.Lang.ICallable callback, string id) {
		WWWForm form = new WWWForm();	
		form.AddField("app_key", DataManager.app.appKey);
		form.AddField("app_secret", DataManager.app.appSecret);
		form.AddField("id", id);
		
		string url = DataManager.app.serverURL + api;
		
		WWW www = new WWW(url, form);
		yield return www;
		
		if (www.error != null) {
			callback.Call(new object[] {false, "request error"});
			yield break;
		}	
		
		// On success the callback gets the detail entry of data; any other status passes the whole
		// data object.
		IDictionary response = MiniJSONDecode.Json.Deserialize(www.text) as IDictionary ?? new Hashtable();
		string status = response["status"] as string;
		IDictionary data = response["data"] as IDictionary;
		
		if (status == "succeeded") callback.Call(new object[] {true, data["detail"]});
		else callback.Call(new object[] {false, data});
	}
	
	void LoginSucceededHandler () {
		SocialManager.GetMeAndFriends(new CallableHandler((System.Action)GetMeAndFriendHandler));
	}
	
	void LoginFailedHandler () {
		loginCallback.Call(new object[] {false});
	}
	
	/// <summary>
	/// Returns the Description of the first share object whose ID is "recommend", or an empty
	/// string when none matches.
	/// </summary>
	string GetRecommendText () {
		foreach (ShareObject share in DataManager.share.objects) {
			if (share.ID == "recommend") return share.Description;
		}
		return string.Empty;
	}
}
