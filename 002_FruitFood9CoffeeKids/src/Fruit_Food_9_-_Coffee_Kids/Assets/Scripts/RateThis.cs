/*
 * Decides at start whether to show a rate-this-game dialog, keeping the run count and answers in
 * PlayerPrefs. While doratethis is set, it draws the dialog with immediate-mode GUI. A stored
 * NeverRate stops both counting and showing. Otherwise each run increments RunCount, and the
 * dialog appears once RunCount exceeds TriggerAfterRuns, unless Rated is set.
 */
using UnityEngine;

public class RateThis : MonoBehaviour {
	public Texture2D DialogboxTex;
	public int Width = 300;
	public int Height = 440;
	public string AppIdNum = "YOUR_APP_ID";
	public string AppNameText = "NinjaPenguin";

	public int TriggerAfterRuns = 4;
	public string HeadingText = "Enjoying Ninja Penguin?";
	public string BodyText = "If so please rate this game with 5 stars on the App Store so we can keep the updates coming.";

	public bool DemoShow = true;
	
	public GUIStyle heading;
	public GUIStyle body;
	public GUIStyle button;
	
	string infotex;
	bool doratethis;

	void Start () 
	{
		doratethis=false;

		int NeverRate=PlayerPrefs.GetInt("NeverRate");
		if(NeverRate>0)
		{
			return;	
		}

		int RunCount=PlayerPrefs.GetInt("RunCount");
		RunCount++;
		PlayerPrefs.SetInt("RunCount",RunCount);

		Debug.Log("runcount = "+RunCount);

		if(PlayerPrefs.GetInt("Rated")==0)
		{
			// With the default of 4, the dialog first appears on the fifth run.
			if(RunCount > TriggerAfterRuns)
			{
				doratethis=true;
			}
		}	

		if(DemoShow)
		{
			doratethis=true;
		}
	}

	public bool RateThisActive()
	{
		return doratethis;
	}

	void OnGUI()
	{
		if(!doratethis)return;	

		int Xpos= (Screen.width/2)-(Width/2);
		int Ypos= (Screen.height/2)-(Height/2);
		// Buttons sit at 4, 6 and 8 tenths of the height. With 440 pixels nBlocks is 44, giving
		// offsets 176, 264 and 352.
		int nBlocks = Height/10;
		
		GUI.DrawTexture(new Rect(Xpos, Ypos, Width, Height), DialogboxTex);

		GUI.Label(new Rect(Xpos, Ypos+20, Width, 30), HeadingText, heading); 

		GUI.Label(new Rect(Xpos, Ypos+60, Width, 100), BodyText, body); 
		if(GUI.Button(new Rect(Xpos+10,  Ypos+ (nBlocks*4), Width-20, 60), "Yes rate it!", button))
		{
			doratethis=false;
			PlayerPrefs.SetInt("Rated",1);
		}
		if(GUI.Button(new Rect(Xpos+10, Ypos+(nBlocks*6), Width-20, 60), "Don't ask again", button))
		{
			PlayerPrefs.SetInt("NeverRate",1);
			doratethis=false;
		}
		if(GUI.Button(new Rect(Xpos+10, Ypos+(nBlocks*8), Width-20, 60), "Remind me later", button))
		{
			// Remind me later resets the run count, so with the default the dialog returns on the
			// fifth run after this one.
			PlayerPrefs.SetInt("NeverRate",0);
			PlayerPrefs.SetInt("RunCount",0);
			PlayerPrefs.SetInt("Rated",0);
			doratethis=false;
		}

	}

}
