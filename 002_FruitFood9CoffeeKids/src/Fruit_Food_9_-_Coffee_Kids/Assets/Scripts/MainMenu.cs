/*
 * Asks the Ad object for a full-screen ad and makes sure background track 0 plays. It then routes
 * button presses by the sender's name to scene loads, external pages or the Helper's sharing
 * message. Every press plays the click sound first.
 */
using UnityEngine;

public class MainMenu : MonoBehaviour {

	private AudioController music;
	// Use this for initialization
	void Start () {
		
		GameObject adObj = GameObject.Find ("Ad");
		adObj.SendMessage ("ShowFullScreen");

		GameObject bgm = GameObject.Find ("BGM");
		music = bgm.GetComponent<AudioController> ();
		music.PlayMusic (0);
	}
	

	void Menu ( GameObject sender ) {
		music.PlaySound ( "ClickButton" );
		if ( sender.name == "SettingButton" ) {
			Application.LoadLevel ("Setting");
		}
		
		if ( sender.name == "StartButton" ) {
			Application.LoadLevel ("GamePlay");
			// Starting the game freezes time; in GamePlay, tapping the how-to-play texture sets
			// timeScale back to 1.
			Time.timeScale = 0;
		}
		
		if ( sender.name == "CreditButton" ) {
			Application.LoadLevel ("Credit");
		}
		
		if ( sender.name == "BackButton" ) {
			Application.LoadLevel ("MainMenu");
		}
		if (sender.name == "ButtonShareFB") {
			GameObject Helper = GameObject.Find ("Helper");
			Helper.SendMessage ("PostRecommend");
		}
		if (sender.name == "ButtonPlayPage") {
			Application.OpenURL("https://www.facebook.com/dralano.play");
		}
		if (sender.name == "ButtonDCPage") {
			Application.OpenURL("https://www.facebook.com/LordaRia?ref=hl");
		}
	}

	void ShareFacebook () {
		// Builds a feed dialog query string piece by piece, with spaces percent-encoded, and opens
		// it in the browser.
		string sharingURL = "";
		
		sharingURL += "https://www.facebook.com/dialog/feed?";
		
		sharingURL += "app_id=YOUR_FACEBOOK_APP_ID&";
		sharingURL += "link=https://www.facebook.com/dralano.play&";
		sharingURL += "picture=http://www.obrotor.example/download/icon-256.jpg&";
		sharingURL += "name=Fountain%20Fun&";
		sharingURL += "caption=Come%20and%20join%20me%20in%20Fountain%20Fun&";
		sharingURL += "description=Fountain%20Fun%20is%20fun%20and%20addictive&";
		sharingURL += "redirect_uri=https://www.facebook.com";
		
		Application.OpenURL(sharingURL);
	}
}
