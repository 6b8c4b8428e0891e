// Stand-in for Prime31's Facebook plug-in (a sign-in and social service, not rebuilt): a fixed
// signed-in user, Mali (1001), with friends Nok (1002) and Ton (1003). Login and re-authorisation
// open the session; dialogs print and complete with a URL; graph requests and posts answer on a later frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Prime31;
using UnityEngine;

namespace Prime31 {
	public enum HTTPVerb { GET }

	public class P31Error { }

	public static class Utils {
		public static void logObject(object obj) =>
			Debug.Log(obj is IDictionary d ? string.Join(", ", d.Keys.Cast<object>().Select(k => k + ": " + d[k])) : obj);
	}
}

public enum FacebookSessionDefaultAudience { OnlyMe, Friends, Everyone }

public static class FacebookManager {
	public static event Action sessionOpenedEvent;
	public static event Action<P31Error> loginFailedEvent;
	public static event Action reauthorizationSucceededEvent;
	public static event Action<P31Error> reauthorizationFailedEvent;
	public static event Action<string> dialogCompletedWithUrlEvent;
	public static event Action<P31Error> dialogFailedEvent;

	internal static void SessionOpened() => sessionOpenedEvent?.Invoke();
	internal static void Reauthorized() => reauthorizationSucceededEvent?.Invoke();
	internal static void DialogCompleted(string url) => dialogCompletedWithUrlEvent?.Invoke(url);

	internal static void Reset() {
		sessionOpenedEvent = reauthorizationSucceededEvent = null;
		loginFailedEvent = reauthorizationFailedEvent = dialogFailedEvent = null;
		dialogCompletedWithUrlEvent = null;
	}
}

public static class FacebookAndroid {
	static bool sessionValid;
	static int dialogs;

	internal static void Reset() {
		sessionValid = false;
		FacebookManager.Reset();
	}

	public static void init(bool printDebug) => Console.WriteLine("[Facebook] init");
	public static bool isSessionValid() => sessionValid;

	public static void loginWithReadPermissions(string[] permissions) {
		Console.WriteLine("[Facebook] login as Mali, read permissions: " + string.Join(", ", permissions));
		sessionValid = true;
		Host.Later(FacebookManager.SessionOpened);
	}

	public static void reauthorizeWithPublishPermissions(string[] permissions, FacebookSessionDefaultAudience audience) {
		Console.WriteLine("[Facebook] publish permissions: " + string.Join(", ", permissions));
		Host.Later(FacebookManager.Reauthorized);
	}

	public static void logout() {
		Console.WriteLine("[Facebook] logout");
		sessionValid = false;
	}

	public static void showDialog(string dialogType, Dictionary<string, string> parameters) {
		Console.WriteLine("[Facebook] dialog " + dialogType + ": " + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)));
		string answer = dialogType == "apprequests" ? "request=" : "post_id=1001_";
		string url = "fbconnect://success?" + answer + ++dialogs;
		Host.Later(() => FacebookManager.DialogCompleted(url));
	}
}

public class Facebook {
	public static readonly Facebook instance = new Facebook();

	/// <summary>
	/// This stub ignores the path and parameters and always answers on a later frame with the same
	/// user, id 1001; the plug-in's graphRequest returns what the Graph API gives for the requested
	/// path.
	/// </summary>
	public void graphRequest(string graphPath, HTTPVerb httpMethod, Dictionary<string, object> parameters, Action<string, object> completionHandler) {
		Console.WriteLine("[Facebook] graph " + graphPath);
		object me = new Dictionary<string, object> { ["id"] = "1001", ["name"] = "Mali" };
		Host.Later(() => completionHandler(null, me));
	}

	public void getFriends(Action<string, object> completionHandler) {
		Console.WriteLine("[Facebook] graph me/friends");
		Host.Later(() => completionHandler(null, "{\"data\":[{\"id\":\"1002\",\"name\":\"Nok\"},{\"id\":\"1003\",\"name\":\"Ton\"}]}"));
	}

	public void postMessageWithLinkAndLinkToImage(string message, string link, string linkName, string linkToImage, string caption, Action<string, object> completionHandler) {
		Console.WriteLine("[Facebook] wall post: " + message + " (" + link + ", " + linkToImage + ")");
		Host.Later(() => completionHandler(null, new Dictionary<string, object> { ["id"] = "1001_post" }));
	}
}
