/*
 * Keeps the game's shared data in static fields: a player profile and three config objects,
 * created by the first instance in Awake and filled from text resources. The profile is read from
 * a file under the persistent data folder, or from a template resource when that file is absent,
 * and is written back to that file. It can also be synced with a server through form posts that
 * carry the app key, app secret and fbId. Every static method reaches the instance's dataPath and
 * readers through the singleton, so Awake must have run first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Boo.Lang.Runtime;
using UnityEngine;
using Object = UnityEngine.Object;

[Serializable]
public class DataManager : MonoBehaviour
{
	// common settings
	[NonSerialized]
	[HideInInspector]
	public static PlayerProfile player;
	
	[NonSerialized]
	[HideInInspector]
	public static AppConfig app;
	
	[NonSerialized]
	[HideInInspector]
	public static IAPConfig iap;
	
	[NonSerialized]
	[HideInInspector]
	public static ShareConfig share;
	
	/// <summary>
	/// Sent as the "fbid" field of every cloud request; whatever it holds when a request starts
	/// picks the server-side record.
	/// </summary>
	[NonSerialized]
	public static string fbId = "00000";
	
	/// <summary>
	/// Set to true only after a load response whose status is "succeeded", whether the profile then
	/// came from the server or from the local copy.
	/// </summary>
	[NonSerialized]
	public static bool loadedFromCloud;
	
	private string dataPath;
	private string debugMsg;
	
	// Singleton design pattern
	[NonSerialized]
	private static DataManager instance;
		
	// here is the starting point of our programm
	// we have to check that we don't have duplicate instance
	private void Awake ()
	{
		if (instance == null)
		{
			DontDestroyOnLoad(gameObject);
			instance = this;
			
			// The objects must exist before LoadConfig, which calls Init on app, iap and share;
			// player is only created here and stays empty until LoadProfile or LoadFromCloud fills
			// it.
			player = new PlayerProfile();
			app    = new AppConfig();
			iap    = new IAPConfig();
			share  = new ShareConfig();
			
			// Runs before dataPath is set, which works only because ReadConfig reads resources and
			// never uses dataPath.
			LoadConfig();
			
			dataPath = Path.Combine(Application.persistentDataPath, "Data");
		}
		else // disable ourself because we already had instance
		{
			enabled = false;
		}
	}

	/// <summary>
	/// Each config is loaded as text from Resources/Config and handed to its own Init, in the order
	/// app, iap, share.
	/// </summary>
	public static void LoadConfig()
	{
		string data = null;

		// read app config
		data = instance.ReadConfig("appconfig.xml");
		app.Init(data);
		
		// read iap
		data = instance.ReadConfig("iapconfig.xml");
		iap.Init(data);
		
		// read share config
		data = instance.ReadConfig("shareconfig.xml");
		share.Init(data);
	}
	
	/// <summary>
	/// Prefers the saved local file and falls back to the bundled template, as ReadProfile decides.
	/// </summary>
	public static void LoadProfile()
	{
        string data = null;

        // read player profile
        data = instance.ReadProfile("playerprofile.xml");
        player.Init(data);
	}
	
	/// <summary>
	/// Creates the data folder on first save, then replaces the whole file with the profile's
	/// current XML.
	/// </summary>
	public static void SaveProfile()
	{
		if (!Directory.Exists(instance.dataPath))
		{
			Directory.CreateDirectory(instance.dataPath);
		}
		
		StreamWriter sw = new StreamWriter(Path.Combine(instance.dataPath, "playerprofile.xml"));
		sw.Write(player.GetXML());
		sw.Close();
	}
	
	public static void ResetProfile()
	{
		// Deletes every file in the data folder, not only the profile, so the next LoadProfile
		// falls back to the template.
		DirectoryInfo dir = new DirectoryInfo(instance.dataPath);
		foreach(FileInfo file in dir.GetFiles())
		{
			file.Delete();
		}
	}
	
	/// <summary>
	/// Instance coroutine, so it has to be started with StartCoroutine. If the status is not
	/// "succeeded", the player is left unchanged and loadedFromCloud stays false.
	/// </summary>
	public IEnumerator LoadFromCloud()
	{
		// load player profile from server
		WWWForm form = new WWWForm();
		form.AddField("app_key", app.appKey);
		form.AddField("app_secret", app.appSecret);
		form.AddField("fbid", fbId);

		var w = new WWW(app.serverURL + "/storage/load", form);
		yield return w;
		
		Application.ExternalCall("console.log", "response to Unity = " + w.text);
		
		string data = null;
		
		IDictionary result = MiniJSONDecode.Json.Deserialize(w.text) as IDictionary;
		
		if ((result["status"] as string) == "succeeded")
		{
			// On object, == compares references, and a boxed number from the JSON decoder would
			// never be reference-equal to 0; the Boo runtime operator compares the values instead.
			if (RuntimeServices.EqualityOperator(result["num_rows"], 0))
			{
				data = ReadProfile("playerprofile.xml");
				
				player.Init(data);					// create local profile from template
				// The server has no row for this fbId, so the profile just built is uploaded to
				// create one.
				StartCoroutine(SaveToCloud());		// upload to cloud
			}
			else
			{
				IList rows = result["data"] as IList;
				// Only the first returned row is used, as the profile XML text.
				data = (string)rows[0];
				
				player.Init(data);					// from cloud
			}
			
			loadedFromCloud = true;
		}
	}

	public IEnumerator SaveToCloud()
	{
		WWWForm form = new WWWForm();
		form.AddField("app_key",    app.appKey);
		form.AddField("app_secret", app.appSecret);
		form.AddField("fbid",       fbId);
		form.AddField("profiles[]", player.GetXML());
		
		var w = new WWW(app.serverURL + "/storage/save", form);
		yield return w;
		
		IDictionary result = MiniJSONDecode.Json.Deserialize(w.text) as IDictionary;
		
		if ((result["status"] as string) == "succeeded")
		{
		}
	}
	
	/// <summary>
	/// Removes the server data, then uploads the in-memory profile without checking the remove
	/// response, so the server ends up holding the local profile.
	/// </summary>
	public IEnumerator ResetCloudData()
	{
		WWWForm form = new WWWForm();
		form.AddField("app_key",    app.appKey);
		form.AddField("app_secret", app.appSecret);
		form.AddField("fbid",       fbId);
		
		var w = new WWW(app.serverURL + "/storage/remove", form);
		yield return w;
		
		StartCoroutine(SaveToCloud());
	}
	
	private string ReadProfile(string fileName)
	{
		string data;
		
		// if there's a local file, we use it instead
		if(File.Exists(Path.Combine(dataPath, fileName)))
		{
			var sr = new StreamReader(Path.Combine(dataPath, fileName));
			data = sr.ReadToEnd();
			sr.Close();
		}
		else
		{
			// Resources.Load takes paths without an extension: "playerprofile.xml" becomes
			// "Template/playerprofile".
			string filename = fileName.Substring(0, fileName.LastIndexOf("."));
			var textAsset = Resources.Load("Template/" + filename) as TextAsset;
			data = textAsset.text;
		}
		
		return data;
	}
	
	/// <summary>
	/// Reads only from Resources/Config; for example, "appconfig.xml" loads "Config/appconfig".
	/// </summary>
	string ReadConfig(string fileName)
	{
		// from resource
		string filename = fileName.Substring(0, fileName.LastIndexOf("."));
		var textAsset = Resources.Load("Config/" + filename) as TextAsset;
		
		return textAsset.text;
	}
}
