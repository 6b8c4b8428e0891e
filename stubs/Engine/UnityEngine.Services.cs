// Stand-in for UnityEngine's services to the scripts: Application, PlayerPrefs (kept in a file),
// Resources (the copied Resources folders), WWW and WWWForm (real HTTP POSTs), and the Android
// Java bridge with the push plug-in behind it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine {
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application {
		public static int loadedLevel { get; internal set; }
		/// <summary>
		/// This stub always reports a local network, whereas Unity reports the device's actual
		/// connection.
		/// </summary>
		public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
		public static string persistentDataPath { get; internal set; } =
			Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "CoffeeKids");

		// takes effect at the end of the frame
		public static void LoadLevel(string name) => Host.pendingLevel = name;
		public static void LoadLevel(int index) => Host.pendingLevel = Host.levels[index];
		public static void OpenURL(string url) => Console.WriteLine("[OpenURL] " + url);
		public static void ExternalCall(string functionName, params object[] args) =>
			Console.WriteLine("[ExternalCall] " + functionName + "(" + string.Join(", ", args) + ")");
	}

	public static class PlayerPrefs {
		internal static Dictionary<string, int> prefs;
		static string File => Path.Combine(Application.persistentDataPath, "playerprefs.txt");

		static Dictionary<string, int> Prefs => prefs ??= System.IO.File.Exists(File)
			? System.IO.File.ReadAllLines(File).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
			: new Dictionary<string, int>();

		public static bool HasKey(string key) => Prefs.ContainsKey(key);
		public static int GetInt(string key) => Prefs.TryGetValue(key, out int value) ? value : 0;

		/// <summary>
		/// This stub rewrites the whole file on every set, whereas Unity keeps changes in memory
		/// until PlayerPrefs.Save or quit.
		/// </summary>
		public static void SetInt(string key, int value) {
			Prefs[key] = value;
			Directory.CreateDirectory(Application.persistentDataPath);
			System.IO.File.WriteAllLines(File, prefs.Select(p => p.Key + "=" + p.Value));
		}
	}

	public class TextAsset : Object {
		public string text;
	}

	public static class Resources {
		/// <summary>
		/// This stub returns any matching file as a TextAsset of its text, whereas Unity returns
		/// the asset as the type it was imported as.
		/// </summary>
		public static Object Load(string path) {
			string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
			string file = Directory.Exists(folder) ? Directory.GetFiles(folder, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
			return file == null ? null : new TextAsset { name = Path.GetFileName(path), text = System.IO.File.ReadAllText(file) };
		}
	}

	public class WWWForm {
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
		public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
	}

	// a real HTTP POST; the coroutine that yields it resumes on the next frame, when the answer is in
	public class WWW {
		static readonly HttpClient client = new HttpClient();
		readonly Task<HttpResponseMessage> request;
		string body, failure;
		bool done;

		public WWW(string url, WWWForm form) {
			request = client.PostAsync(url, new FormUrlEncodedContent(form.fields));
		}

		public string text { get { Finish(); return body; } }
		public string error { get { Finish(); return failure; } }

		public static string EscapeURL(string s) => Uri.EscapeDataString(s).Replace("%20", "+");

		void Finish() {
			if (done) return;
			done = true;
			try {
				HttpResponseMessage response = request.Result;
				body = response.Content.ReadAsStringAsync().Result;
				if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
			} catch (AggregateException e) {
				body = "";
				failure = e.GetBaseException().Message;
			}
		}
	}

	public class AndroidJavaObject {
		protected readonly string className;
		public AndroidJavaObject(string className) { this.className = className; }
	}

	// com.unity3d.player.UnityPlayer.currentActivity, and the push plug-in th.co.dralano.push.MainActivity:
	// enablePush registers and, on a later frame, sends OnRegistered with a new APID to gameObjectName
	public class AndroidJavaClass : AndroidJavaObject {
		static readonly Dictionary<string, object> statics = new Dictionary<string, object>();

		public AndroidJavaClass(string className) : base(className) { }

		public T GetStatic<T>(string fieldName) =>
			className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity"
				? (T)(object)new AndroidJavaObject("android.app.Activity")
				: (T)statics.GetValueOrDefault(className + "." + fieldName);

		public void SetStatic<T>(string fieldName, T value) => statics[className + "." + fieldName] = value;

		/// <summary>
		/// In this stub only the push plug-in's enablePush does more than print, whereas Unity
		/// calls the named Java static method.
		/// </summary>
		public void CallStatic(string methodName, params object[] args) {
			Console.WriteLine("[Android] " + className + "." + methodName);
			if (className != "th.co.dralano.push.MainActivity" || methodName != "enablePush") return;
			string receiver = GetStatic<string>("gameObjectName");
			Host.Later(() => GameObject.Find(receiver).SendMessage("OnRegistered", Guid.NewGuid().ToString()));
		}
	}
}
