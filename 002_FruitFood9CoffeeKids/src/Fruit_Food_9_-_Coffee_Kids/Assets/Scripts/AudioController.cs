/*
 * Keeps one music player alive across scene loads and plays background tracks and one-shot effects
 * through this object's AudioSource. Other scripts reach it by finding the BGM object. Music is
 * gated by the 'music' PlayerPrefs flag and effects by the 'sound' flag; each flag is set to 1
 * when it is first missing.
 */
using UnityEngine;

public class AudioController : MonoBehaviour {

	public AudioClip[] BGMs;
	public AudioClip clickButton;
	public AudioClip wrongOrder;
	public AudioClip delOrder;
	public AudioClip water;
	public AudioClip doorOpen;
	public AudioClip pick;
	public AudioClip bonus;
	public AudioClip[] getMoney;
	
	/// <summary>
	/// -1 matches no track index, so the first PlayMusic(0) from Start always assigns and plays a
	/// clip.
	/// </summary>
	private int playingIndex = -1;

	// Use this for initialization
	void Start () {
		DontDestroyOnLoad(gameObject);
		
		if ( !PlayerPrefs.HasKey ("sound") ) {
			PlayerPrefs.SetInt("sound",1);
		}
		
		if ( !PlayerPrefs.HasKey ("music") ) {
			PlayerPrefs.SetInt("music",1);
		}
		
		PlayMusic(0);
	}
	
	public bool IsPlaying ( int index ) {
		return index == playingIndex;
	}
	
	public void PlayMusic ( int index ) {
		// Asking again for the track already assigned does nothing, so a scene requesting the same
		// index does not restart the music.
		if ( index != playingIndex ) {
			playingIndex = index;
			
			audio.clip = BGMs[index];
			if ( PlayerPrefs.GetInt("music") == 1 ) 
				audio.Play();
		}
	}
	
	/// <summary>
	/// This reads the flag rather than flipping it, so the caller must store the new 'music' value
	/// before calling.
	/// </summary>
	public void ToggleMusic () {
		if ( PlayerPrefs.GetInt("music") == 1 ) 
			audio.Play();
		else
			audio.Stop();
	}
	
	public void PlaySound ( string sound ) {

		if ( PlayerPrefs.GetInt("sound") == 1 ) {

			if (sound == "WrongOrder")
				audio.PlayOneShot (wrongOrder);

			if (sound == "ClickButton")
				audio.PlayOneShot (clickButton);

			if (sound == "DelOrder")
				audio.PlayOneShot (delOrder);

			if (sound == "Water")
				audio.PlayOneShot (water);

			if (sound == "DoorOpen")
				audio.PlayOneShot (doorOpen);

			if (sound == "pick")
				audio.PlayOneShot (pick);

			if (sound == "bonus")
				audio.PlayOneShot (bonus);

			if (sound == "GetMoney"){
				// Integer Random.Range excludes the upper bound, so with two clips rnd is 0 or 1.
				int rnd = Random.Range(0,getMoney.Length);
				switch (rnd){
				case 0: audio.PlayOneShot (getMoney[0]);
					break;
				case 1: audio.PlayOneShot (getMoney[1]);
					break;
				}
			}
		}
	}
}
