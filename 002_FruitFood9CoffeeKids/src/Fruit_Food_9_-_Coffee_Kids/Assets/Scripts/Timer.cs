/*
 * Keeps the round clock. totalTime counts up and sets customer difficulty, while timeCounter
 * counts down from 60 and ends the round once, showing the result panel with QueueController's
 * score and an ad banner. Bonus and gift time raise the counter to at most 100; DelTime lowers it
 * to no less than 0.
 */
using UnityEngine;

public class Timer : MonoBehaviour {
	
	public float totalTime;
	public UILabel timeLabel;
	public UILabel scoreResultLabel;
	public GameObject panelResult;
	public GameObject panelDrinkOrder;
	public bool isShowResult;

	public float timeCounter = 60;
	public float timeAdded = 5;
	public float giftTime = 10;

	// Use this for initialization
	void Start () {
		GameObject bgmObj = GameObject.Find ("BGM");
		AudioController bgm = bgmObj.GetComponent<AudioController> ();
		bgm.PlayMusic (1);
		bgm.PlaySound ("DoorOpen");
		panelResult.SetActive (false);
	}
	
	// Update is called once per frame
	void Update () {
		totalTime += Time.deltaTime;
		timeCounter -= Time.deltaTime;

		if (timeCounter > 0) {
			// Floored whole seconds are shown; the label keeps its last value once the counter is
			// no longer positive.
			timeLabel.text = Mathf.Floor (timeCounter) + "";
		}

		else if (timeCounter <= 0 && !isShowResult) {
			// isShowResult makes this block run only once, and it also stops BonusController from
			// showing new items.
			isShowResult = true;
			panelDrinkOrder.SetActive(!isShowResult);
			panelResult.SetActive(isShowResult);
			QueueController queue = GetComponent<QueueController>();
			scoreResultLabel.text = queue.score+ "";

			GameObject panelBonus = GameObject.Find("PanelBonus");
			panelBonus.SetActive(false);
			
			GameObject adObj = GameObject.Find("Ad");
			adObj.SendMessage ("ShowBanner");
		}

	}

	public void AddBonusTime () {
		timeCounter += timeAdded;
		if (timeCounter > 100) {
			timeCounter = 100;
		}
	}

	public void AddGiftTime () {
		timeCounter += giftTime;
		if (timeCounter > 100) {
			timeCounter = 100;
		}
	}

	public void DelTime () {
		timeCounter -= timeAdded;
		if (timeCounter < 0) {
			timeCounter = 0;
		}
	}
}
