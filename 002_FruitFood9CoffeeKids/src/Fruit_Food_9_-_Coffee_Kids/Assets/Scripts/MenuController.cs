/*
 * Handles the pause, resume, retry and navigation buttons by dispatching on the sender's name, and
 * controls Time.timeScale, the pause panel and the Ad banner. A scene with a pause panel starts
 * with it hidden; a scene without one asks for background track 0.
 */
using UnityEngine;

public class MenuController : MonoBehaviour {
	
	public GameObject pausePanel;
	
	private AudioController music;
	private GameObject ad;

	void Start () {
		GameObject bgm = GameObject.Find ("BGM");
		music = bgm.GetComponent<AudioController> ();
		
		ad = GameObject.Find ("Ad");

		if( pausePanel != null)
		{
			pausePanel.SetActive (false);
		}
		else {
			music.PlayMusic(0);
		}
	}
	
	void Menu ( GameObject sender ) {
		music.PlaySound("ClickButton");
		
		if ( sender.name == "TextureHowToPlay") {
			// Tapping the how-to-play overlay unfreezes the time that MainMenu stopped when the
			// game was started.
			Time.timeScale = 1;
			sender.SetActive (false);
		}
		
		if ( sender.name == "PauseButton" ) {
			pausePanel.SetActive ( true );
			Time.timeScale = 0;
		}
		
		if ( sender.name == "QuitButton" || sender.name == "MainMenuButton" ) 
		{
			Application.LoadLevel ("MainMenu");
			ad.SendMessage ("HideBanner");
		}
		
		if ( sender.name == "ResumeButton" ) {
			pausePanel.SetActive ( false );
			Time.timeScale = 1;
		}
		
		if ( sender.name == "RetryButton" ) {
			Application.LoadLevel (Application.loadedLevel);
			ad.SendMessage ("HideBanner");
		}
		
		if ( sender.name == "BackButton" ) {
			Application.LoadLevel ("MainMenu");
		}
	}

	void ShareScore () {
		// Sends the score from the QueueController on this object to the Helper's PostScore
		// handler.
		QueueController queue = GetComponent<QueueController> ();	
		GameObject Helper = GameObject.Find ("Helper");
		Helper.SendMessage ("PostScore", queue.score);
	}
}
