/*
 * Runs the drink-making sequence as a step counter shared with QueueController. Step 0 waits for
 * the empty cup, 1 waits for a colour button, 2 is filling, 3 waits for the filled cup to be
 * picked, and 4 holds a drink that can be served to a customer or binned. Taps arrive through
 * CheckDrink with the tapped object, whose name picks the action; the colour buttons, cups and bin
 * only act at their matching step. NormalBin returns to step 0, both after binning here and after
 * a successful order in QueueController.
 */
using UnityEngine;
using System.Collections;

public class DrinkMachine : MonoBehaviour {

	public GameObject emptyDrink;
	public GameObject delTimeSprite;
	public Animator mint;
	public UIImageButton binButton;
	public GameObject drinkGlow;
	public GameObject[] drinkTypes;
	public Animator[] fillingCups;

	[HideInInspector]
	public int step;
	[HideInInspector]
	public int drinkCode;

	private float delayShowDelTime;
	private bool isShowingDelTime;
	private AudioController sound;
	// Use this for initialization
	void Start () {
		GameObject bgm = GameObject.Find ("BGM");
		sound = bgm.GetComponent<AudioController> ();

		ClearDrink ();
	}
	
	// Update is called once per frame
	void Update () {
		if (isShowingDelTime) {
			delayShowDelTime += Time.deltaTime;
			if(delayShowDelTime > 2){
				isShowingDelTime = false;
				delTimeSprite.SetActive (isShowingDelTime);
				delayShowDelTime = 0;
			}
		}
	
	}


	public IEnumerator CheckDrink (GameObject sender) {
		if (sender.name == "EmptyCupButton") {
			mint.SetTrigger ("TakeCup");
			sound.PlaySound("pick");
			emptyDrink.SetActive (false);
			yield return new WaitForSeconds (0.5f);
			// The take-cup animation gets half a second before colour buttons are accepted.
			step = 1;
		}

		//click on machine
		if (sender.name == "RedButton" && step == 1) {
			mint.SetTrigger ("FillCup");
			sound.PlaySound("Water");
			// Moving to step 2 at once makes further colour presses ignored while the fill starts.
			step = 2;

			yield return new WaitForSeconds(0.5f);
			StartCoroutine (DrinkFromMachine (0));
			fillingCups [0].Play ("FillRedCup");
			// This raises the speed of the fill animation, which ClearDrink had frozen at speed 0.
			fillingCups [0].speed = 1.5f;
		}
		if (sender.name == "GreenButton" && step == 1) {
			mint.SetTrigger ("FillCup");
			sound.PlaySound("Water");
			step = 2;
			
			yield return new WaitForSeconds(0.5f);
			StartCoroutine (DrinkFromMachine (1));
			fillingCups [1].Play ("FillGreenCup");
			fillingCups [1].speed = 1.5f;
		}
		if (sender.name == "PurpleButton" && step == 1) {
			mint.SetTrigger ("FillCup");
			sound.PlaySound("Water");
			step = 2;
			
			yield return new WaitForSeconds(0.5f);
			StartCoroutine (DrinkFromMachine (2));
			fillingCups [2].Play ("FillPurpleCup");
			fillingCups [2].speed = 1.5f;
		}

		//click on the cups
		if (sender.name == "RedCup" && step == 3) {
			DrinkForSell(0);
			drinkGlow.transform.localPosition = new Vector2(sender.transform.localPosition.x, sender.transform.localPosition.y);
		}
		if (sender.name == "GreenCup" && step == 3) {
			DrinkForSell(1);
			drinkGlow.transform.localPosition = new Vector2(sender.transform.localPosition.x, sender.transform.localPosition.y);
		}
		if (sender.name == "PurpleCup" && step == 3) {
			DrinkForSell(2);
			drinkGlow.transform.localPosition = new Vector2(sender.transform.localPosition.x, sender.transform.localPosition.y);
		}

		// Binning a held drink takes timeAdded seconds straight off the round clock, with no zero
		// clamp here. A counter at or below zero ends the round on Timer's next Update.
		if (sender.name == "BinButton" && step == 4) {
			sound.PlaySound("DelOrder");
			Timer timerHolder = GetComponent<Timer>();
			timerHolder.timeCounter -= timerHolder.timeAdded;
			drinkGlow.SetActive (false);
			fillingCups[drinkCode].gameObject.SetActive(false);
			delTimeSprite.SetActive (true);
			NormalBin();
			isShowingDelTime = true;
		}
	}

	public void NormalBin () {
		emptyDrink.SetActive (true);
		step = 0;
		drinkCode = 0;
		BinSprite ("Normal");
	}

	IEnumerator DrinkFromMachine (int type) {
		// Shows the chosen cup and lights the bin, then waits 0.3 seconds before step 3 lets the
		// cup be picked.
		fillingCups [type].gameObject.SetActive (true);
		BinSprite ("Glow");
		yield return new WaitForSeconds (0.3f);
		step = 3;
	}

	public void DrinkForSell (int type) {
		drinkGlow.SetActive (true);
		step = 4;
		drinkCode = type;
	}

	public void BinSprite (string type) {
		if (type == "Glow") {
			binButton.normalSprite = "Bin glow";
			binButton.hoverSprite = "Bin glow";
			binButton.pressedSprite = "Bin glow";
			binButton.target.spriteName = "Bin glow";
		}
		if (type == "Normal") {
			binButton.normalSprite = "Bin1";
			binButton.hoverSprite = "Bin1";
			binButton.pressedSprite = "Bin1";
			binButton.target.spriteName = "Bin1";
		}
	}

	//anim drink machine
	void ClearDrink () {
		// Every cup animator is parked on the first frame of FillRedCup at speed 0, so the cups
		// stay unfilled until a colour button restarts one.
		for (int i=0; i<fillingCups.Length; i++) {
			fillingCups[i].speed = 0;
			fillingCups[i].Play("FillRedCup", -1, 0);
		}
	}
}
