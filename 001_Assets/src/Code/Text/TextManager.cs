/*
 * Loads localized strings from resource files into one static table keyed by ID, and returns the
 * variant for currentLang. Init must run before GetText.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class TextManager : MonoBehaviour {

	[System.NonSerialized]
	public static string currentLang = "EN";
	
	[System.NonSerialized]
	static string[] textFiles = new string[] {
		"dialog1"
	};
	
	[System.NonSerialized]
	static Dictionary<string,Text> allText = new Dictionary<string,Text>();
	
	public static void Init () {
		foreach( string file in textFiles ) {
			LocalizeData lang = new LocalizeData();
			TextAsset xmlAsset = Resources.Load("Text/" + file) as TextAsset;
			lang.Init(xmlAsset.text);
			foreach(Text t in lang.textList) {
				try {
					allText.Add(t.ID, t);
				} catch( System.Exception ) {
					Debug.Log("TextManager: Init: Duplicate key");
				}
			}
		}	
	}
	
	public static string GetText (string id) {
		string txt = null;
		// Any language other than EN or TH returns null, and an unknown id throws from the
		// dictionary lookup.
		switch( currentLang ) {
			case "EN": txt = allText[id].EN; break;	
			case "TH": txt = allText[id].TH; break;	
		}
		return txt;
	}
}
