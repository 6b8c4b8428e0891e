/*
 * Now and then shows a random bonus item with a random sprite for five seconds, and applies its
 * reward when it is tapped. A Star adds giftScore to the QueueController's score, and a Heart adds
 * gift time through Timer. Both of those components must sit on this same object, and the
 * persistent BGM AudioController supplies the bonus sound.
 */
using UnityEngine;
using System.Collections;

public class BonusController : MonoBehaviour {

	public GameObject[] bonusItem;
	public string[] bonusSpriteName;
	public GameObject[] bonusAdd;

	private float counter;
	private float timeBonus;
	private bool onBonus;
	private Timer timer;
	private AudioController sound;
	private int giftScore = 500;
	// Use this for initialization
	void Start () {
		timer = GetComponent<Timer> ();

		GameObject bgm = GameObject.Find ("BGM");
		sound = bgm.GetComponent<AudioController> ();
	}
	
	// Update is called once per frame
	void Update () {
		if (!onBonus) {
			// A new threshold of 15 to 29 whole seconds is drawn every frame, so the spawn moment
			// is set by whichever draw the growing counter first reaches.
			timeBonus = Random.Range(15,30);
			counter += Time.deltaTime;
			if (counter >= timeBonus) {
				StartCoroutine(ShowBonus());
				onBonus = true;
				counter = 0;
			}
		}
	}

	IEnumerator ShowBonus () {
		// Once the result panel is up, the coroutine ends without clearing onBonus, so no further
		// bonus is scheduled.
		if(!timer.isShowResult){
			int randomInt = Random.Range(0,bonusItem.Length);
			bonusItem[randomInt].SetActive (true);
			bonusItem[randomInt].GetComponent<UISprite> ().spriteName = SpriteBonus();
			yield return new WaitForSeconds(5);
			bonusItem[randomInt].SetActive (false);
			onBonus = false;
		}
	}

	string SpriteBonus () {
		int rnd = Random.Range (0, bonusSpriteName.Length);
		return bonusSpriteName[rnd];
	}

	IEnumerator TapBonus (GameObject sender) {
		if (sender.name == "SpriteBonus") {
			onBonus = false;
			sound.PlaySound("bonus");
			sender.SetActive (false);
			// The reward is chosen by the sprite that SpriteBonus gave this item when it was
			// shown.
			if ( sender.GetComponent<UISprite> ().spriteName == "Star") {
				bonusAdd[0].SetActive(true);
				QueueController que = GetComponent<QueueController>();
				que.score += giftScore;
				que.scoreLabel.text = "" + que.score;
				yield return new WaitForSeconds(1);
				bonusAdd[0].SetActive(false);
			}
			else if (sender.GetComponent<UISprite> ().spriteName == "Heart") {
				bonusAdd[1].SetActive(true);
				timer.AddGiftTime();
				yield return new WaitForSeconds(1);
				bonusAdd[1].SetActive(false);
			}
		}
	}

}
