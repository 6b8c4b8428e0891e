/*
 * Holds the player's social identity and drives the Facebook SDK. It handles login with read and
 * then publish permission, loading the player and friend list, wall posts, feed dialogs and
 * app-request dialogs. One persistent instance keeps each caller's callbacks in fields and
 * subscribes its handlers to FacebookManager events for the pending operation. Each login,
 * reauthorization and request handler unsubscribes itself, so a later call does not trigger stale
 * handlers. Results land in the static meId, meName, friendIds and friendNames that SocialHelper
 * reads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SocialManager : MonoBehaviour {

	[System.NonSerialized, HideInInspector]
	public static string meId;
	[System.NonSerialized, HideInInspector]
	public static string meName;
	[System.NonSerialized, HideInInspector]
	public static ArrayList friendIds;
	[System.NonSerialized, HideInInspector]
	public static ArrayList friendNames;

	/// <summary>
	/// Set only after FriendsHandler has run the friends callback, so true means meId and the
	/// friend lists were filled at least once.
	/// </summary>
	[System.NonSerialized, HideInInspector]
	public static bool meAndFriendReady = false;

	/// <summary>
	/// LoggedInSucceeded asks for publish permission only while WRITE_PERMISSION has entries; with
	/// an empty array, login ends after the read grant.
	/// </summary>
	string[] READ_PERMISSION = new string[] {"email"};
	string[] WRITE_PERMISSION = new string[] {"publish_actions"};

	string LINK = "https://www.facebook.com/SamplePage";
	string LINKNAME = "Country Life | Game on iOS/Android";
	string CAPTION = "Get into Thai-style country love story! If you are impressed with the way " + "Thai people live in countryside, this is the first time you will really get involved.";

	string message;
	string iconURL;
	
	/// <summary>
	/// Both are kept from Connect until the login or reauthorization handlers call one of them.
	/// </summary>
	Boo.Lang.ICallable callBackSucceeded;
	Boo.Lang.ICallable callBackFailed;
	
	Boo.Lang.ICallable purchaseSucceeded;
	Boo.Lang.ICallable purchaseFailed;
	
	Boo.Lang.ICallable meAndFriendCallback;
	Boo.Lang.ICallable requestCallback;
	
	string screenshotFilename = "capture.png";
	
	[System.NonSerialized]
	static SocialManager instance;
	
	void Awake () {
		if( instance != null ) {
			this.enabled = false;
		} else {
			DontDestroyOnLoad(this.gameObject);
			instance = this;
			
			FacebookAndroid.init(true);
	
			friendIds = new ArrayList();
			friendNames = new ArrayList();
		}
	}
	
	/// <summary>
	/// Returns true whenever the network is reachable, even when the login outcome comes later
	/// through the stored callbacks. An already valid session calls succeeded synchronously, before
	/// the method returns.
	/// </summary>
	public static bool Connect (Boo.Lang.ICallable succeeded, Boo.Lang.ICallable failed) {
		if (Application.internetReachability != NetworkReachability.NotReachable) {
			if (FacebookAndroid.isSessionValid()) {
				PlayerPrefs.SetInt("FacebookConnected", 1);
				succeeded.Call(new object[0]);
				return true; 
			} else {
				instance.callBackSucceeded = succeeded;
				instance.callBackFailed = failed;

				FacebookManager.sessionOpenedEvent += instance.LoggedInSucceeded;
				FacebookManager.loginFailedEvent += instance.LoggedInFailed;
				FacebookAndroid.loginWithReadPermissions(instance.READ_PERMISSION);
						
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// GetMe starts the chain MeHandler, GetFriends, FriendsHandler; the callback stored here is
	/// invoked at the end of that chain.
	/// </summary>
	public static void GetMeAndFriends (Boo.Lang.ICallable callback) {
		instance.GetMe();
		instance.meAndFriendCallback = callback;
	}
	
	public static void PostStartGame () {
		// The start-game post happens once per device, because HavePlayedOnce is set right after
		// posting.
		if (instance.IsReadyToPost() && !PlayerPrefs.HasKey("HavePlayedOnce")) {
			instance.message = "I have started playing Country Life on iOS/Android. Why don't you come and join us!";
			instance.iconURL = "http://www.sample-studio.example/download/icon-256.jpg";
			instance.PostToWall();
			PlayerPrefs.SetInt("HavePlayedOnce", 1);
		}
	}
	
	public static bool PostAchievement (int achievementID) {
		if (instance.IsReadyToPost()) {
			string achievement = null;
			string iconAbbr = null;
			switch(achievementID) {
				case 1:
					achievement = "Master of Corn";
					iconAbbr = "corn";
					break;
			}
			instance.message = "I have completed " + achievement + " achievement. Come and see could you achieve this as well!";
			instance.iconURL = "http://www.sample-studio.example/download/icon-" + iconAbbr + ".jpg";
			instance.PostToWall();
			return true;
		}
		return false;
	}
	
	public static bool ShowShareDialog () {
		if (instance.IsReadyToPost()) {
			instance.message = "Let's play Sample One-by-One";
			instance.iconURL = "http://www.other-game.example/download/icon-256.jpg";
			Dictionary<string,string> parameters = new Dictionary<string,string>();
			parameters.Add("link", instance.LINK);
			parameters.Add("name", instance.LINKNAME);
			parameters.Add("picture", instance.iconURL);
			parameters.Add("caption", instance.CAPTION);
			parameters.Add("description", instance.message);
			FacebookAndroid.showDialog("feed", parameters);	
			return false;						
		}
		return false;
	}
	
	public static bool SendRequest (string receiverId, string message, Boo.Lang.ICallable callback) {
		if (instance.IsReadyToPost()) {	
			instance.requestCallback = callback;
			
			Dictionary<string,string> param = new Dictionary<string,string>();
			
			param.Add("app_id", DataManager.app.appKey);
			param.Add("message", message);
			if( !string.IsNullOrEmpty(receiverId) ) {
				param.Add("to", receiverId);
			}
			
			// The completion and failure handlers are added for each dialog and remove themselves
			// when either one fires.
			FacebookManager.dialogCompletedWithUrlEvent += instance.requestCompletedEvent;
			FacebookManager.dialogFailedEvent += instance.requestFailedEvent;
			
			FacebookAndroid.showDialog("apprequests", param);
			return false;
		}
		return false;
	}
	
	void PostToWall () {
		Facebook.instance.postMessageWithLinkAndLinkToImage (message, LINK, LINKNAME, iconURL, CAPTION, CompleteHandler);        		
	}
	
	void GetMe () {
		Facebook.instance.graphRequest("me", Prime31.HTTPVerb.GET, null, MeHandler);
	}
	
	/// <summary>
	/// On an error the session is logged out and the chain stops here, so the friends callback does
	/// not run.
	/// </summary>
	void MeHandler (string error, object data) {
		if (error != null) {
			Debug.Log("MeHandler:error:" + error);
			FacebookAndroid.logout();
		} else {
			Dictionary<string,object> dict = data as Dictionary<string,object>;
			meId = dict["id"] as string;
			meName = dict["name"] as string;
			GetFriends();
		}
	}
	
	void GetFriends () {
		Facebook.instance.getFriends(FriendsHandler);
	}	
	
	/// <summary>
	/// Runs even when error is set: the lists are cleared and refilled from the data text if it
	/// parses. The callback still fires, so the friend list may be empty.
	/// </summary>
	void FriendsHandler (string error, object data) {
		friendIds.Clear();
		friendNames.Clear();
		if (error != null) Debug.Log("FriendsHandler:error:" + error);
		IDictionary dict = MiniJSONDecode.Json.Deserialize(data + string.Empty) as IDictionary ?? new Hashtable();
		IList list = dict["data"] as IList ?? new ArrayList();
		foreach (IDictionary item in list) {
			friendIds.Add(item["id"]);
			friendNames.Add(item["name"]);
		}
		DataManager.fbId = meId;
		meAndFriendCallback.Call(new object[0]);
		meAndFriendReady  = true;
	}
	
	void RequestHandler (string data) {
		if (data == "succeeded") {
			requestCallback.Call(new object[] {true});
		} else {
			requestCallback.Call(new object[] {false});
		}
	}
	
	void LoggedInSucceeded () {
		FacebookManager.sessionOpenedEvent -= LoggedInSucceeded;
		FacebookManager.loginFailedEvent -= LoggedInFailed;
		
		if( WRITE_PERMISSION.Length == 0 ) {
			PlayerPrefs.SetInt("FacebookConnected", 1);
			callBackSucceeded.Call(new object[0]);
		} else {
			FacebookManager.reauthorizationSucceededEvent += ReAuthorizeationSucceeded;
			FacebookManager.reauthorizationFailedEvent += ReAuthorizeationFailed;
			FacebookAndroid.reauthorizeWithPublishPermissions(WRITE_PERMISSION, FacebookSessionDefaultAudience.Friends);
		}
	}
	
	void LoggedInFailed (Prime31.P31Error error) {
		FacebookManager.sessionOpenedEvent -= LoggedInSucceeded;
		FacebookManager.loginFailedEvent -= LoggedInFailed;
		callBackFailed.Call(new object[] {error});
	}
	
	void ReAuthorizeationSucceeded () {
		FacebookManager.reauthorizationSucceededEvent -= ReAuthorizeationSucceeded;
		FacebookManager.reauthorizationFailedEvent -= ReAuthorizeationFailed;
		PlayerPrefs.SetInt("FacebookConnected", 1);
		callBackSucceeded.Call(new object[0]);
	}
	
	void ReAuthorizeationFailed (Prime31.P31Error error) {
		FacebookManager.reauthorizationSucceededEvent -= ReAuthorizeationSucceeded;
		FacebookManager.reauthorizationFailedEvent -= ReAuthorizeationFailed;
		callBackFailed.Call(new object[] {error});
	}
	
	/// <summary>
	/// The dialog counts as sent when the returned URL contains "request"; any other URL gives
	/// false.
	/// </summary>
	void requestCompletedEvent(string url) {
		if(url.IndexOf("request") != -1) requestCallback.Call(new object[] {true}); else requestCallback.Call(new object[] {false});
			
		FacebookManager.dialogCompletedWithUrlEvent -= requestCompletedEvent;
		FacebookManager.dialogFailedEvent -= requestFailedEvent;
	}
	
	void requestFailedEvent(Prime31.P31Error error) {
		Prime31.Utils.logObject(error);
		requestCallback.Call(new object[] {false});
		
		FacebookManager.dialogCompletedWithUrlEvent -= requestCompletedEvent;
		FacebookManager.dialogFailedEvent -= requestFailedEvent;
	}
	
	void CompleteHandler(string error, object result) {
		if (error != null) {
			Debug.LogError(error);
		} else {
			Prime31.Utils.logObject(result);
		}
	}
	
	/// <summary>
	/// Checks network reachability only, not whether a session exists.
	/// </summary>
	bool IsReadyToPost () {
		return Application.internetReachability != NetworkReachability.NotReachable;	
	}
}
