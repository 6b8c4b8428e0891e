/*
 * Keeps paired on/off indicator objects for sound and music in step with values saved in
 * PlayerPrefs. Start reads the "sound" and "music" keys to set the flags and indicators, and
 * OpenSound and OpenMusic flip a flag, swap its indicators and save 0 or 1.
 */
using UnityEngine;

public class SettingController : MonoBehaviour {
	/// <summary>    
	/// 声音开状态     
	/// </summary>   
	public GameObject onSound;
	/// <summary>     
	/// 声音关状态   
	/// </summary>   
	public GameObject offSound;
	/// <summary>   
	/// 音乐开状态     
	/// </summary>   
	public GameObject onMusic;
	/// <summary>   
	/// 音乐关状态   
	/// </summary>   
	public GameObject offMusic;
	/// <summary>   
	/// 声音开关   
	/// </summary> 
	public bool isSound = true;
	/// <summary>   
	/// 音乐开关    
	/// </summary> 
	public bool isMusic = true;

	void Start () {
		//初始化对象
		//声音
		if (PlayerPrefs.GetInt ("sound") == 0) {
			isSound = false;
			onSound.SetActive (false);
			offSound.SetActive (true);
		} 
		if(PlayerPrefs.GetInt ("sound") == 1) {
			isSound = true;
			onSound.SetActive (true);
			offSound.SetActive (false);
		} 
		//音乐
		if (PlayerPrefs.GetInt ("music") == 0) {
			isMusic = false;
			onMusic.SetActive (false);
			offMusic.SetActive (true);
		} 
		if(PlayerPrefs.GetInt ("music") == 1) {
			isMusic = true;
			onMusic.SetActive (true);
			offMusic.SetActive (false);
		} 
	}

	void OpenSound(){
		// For example, true becomes false, offSound shows and 0 is stored.
		isSound = !isSound;
		//开启声音
		if (this.isSound) {
			onSound.SetActive (true);
			offSound.SetActive (false);
			PlayerPrefs.SetInt ("sound", 1);
		//关闭声音
		} else if(!this.isSound) {
			onSound.SetActive (false);
			offSound.SetActive (true);
			PlayerPrefs.SetInt ("sound", 0);
		}
	}
	void OpenMusic(){
		isMusic = !isMusic;
		//开启音乐
		if (this.isMusic) {
			onMusic.SetActive (true);
			offMusic.SetActive (false);
			PlayerPrefs.SetInt ("music", 1);
		} else if(!this.isMusic) {
			onMusic.SetActive (false);
			offMusic.SetActive (true);
			PlayerPrefs.SetInt ("music", 0);
		}
		//背景音乐开关
		GameObject obj = GameObject.Find ("BGM");
		AudioController audioController = obj.GetComponent<AudioController> ();
		audioController.ToggleMusic ();
	}
}
