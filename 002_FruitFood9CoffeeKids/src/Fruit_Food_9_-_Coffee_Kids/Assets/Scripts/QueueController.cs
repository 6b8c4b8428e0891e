/*
 * Manages three customer slots (left, centre, right) and the score. Update tries to fill a free
 * slot at an interval that shortens as Timer.totalTime grows. Every three seconds it also
 * dismisses customers whose patience has run out, with a time penalty. CheckOrderCode matches the
 * drink that DrinkMachine holds at step 4 against the tapped customer's order; a match scores it,
 * extends that customer's patience and resets the machine. The availables array records which
 * slots are free: ShowNextCustomer claims a slot and HideCustomer frees it.
 */
using UnityEngine;
using System.Collections;

public class QueueController : MonoBehaviour {

	public GameObject[] customerPanel;
	public UILabel scoreLabel;

	private float showCustomercounter;
	/// <summary>
	/// These are the local y positions of a customer panel when it is shown and when it is hidden.
	/// </summary>
	private float upPosition = 240f, downPosition = -125f;
	private float showCustomerTime = 3f, angryTimer;
	private DrinkMachine dMachine;
	private CustomerBehavior cBehaviorL, cBehaviorC, cBehaviorR;
	/// <summary>
	/// true means the slot is empty and may take a new customer.
	/// </summary>
	private bool[] availables;
	private Timer timer;
	private AudioController sound;
	[HideInInspector]
	public int score;
	public int scoreAdded = 100;
	private float addCustDelay = 3f;

	// Use this for initialization
	void Awake () {
		GameObject bgm = GameObject.Find ("BGM");
		sound = bgm.GetComponent<AudioController> ();

		timer = GetComponent<Timer> ();
		dMachine = GetComponent<DrinkMachine> ();

		cBehaviorL = customerPanel[0].GetComponent<CustomerBehavior>();
		cBehaviorC = customerPanel[1].GetComponent<CustomerBehavior>();
		cBehaviorR = customerPanel[2].GetComponent<CustomerBehavior>();
	}

	void Start () {
		availables = new bool[3]{true, true, true};
		FirstCustomer ();

		scoreLabel.text = score + "";
	}
	
	// Update is called once per frame
	void Update () {
		float timerTemp = timer.totalTime / 10;


		// The spawn interval drops by a tenth of elapsed play time with no floor. At 10 seconds it
		// is 2 seconds, and from 30 seconds on the check runs every frame.
		if (showCustomercounter >= (showCustomerTime - timerTemp)) {
			CheckFreePosition ();
			showCustomercounter = 0;
		}
		showCustomercounter += Time.deltaTime;

		angryTimer += Time.deltaTime;
		// Expired patience is checked only every 3 seconds, so a customer may stay at zero for up
		// to that long.
		if (angryTimer > 3) {
			AngryCustomer();
			angryTimer = 0;
		}
	}

	void FirstCustomer () {
		int rndIndex = Random.Range (0, 3);
		ShowNextCustomer (rndIndex);
	}

	void CheckFreePosition () {
		int limit = 5, value = 0;
		int rndIndex = Random.Range (0, 3);
		// Retries random slots until one is free, making at most five attempts. With all three
		// slots taken, it gives up until the next interval.
		while (!ShowNextCustomer (rndIndex)) {
			rndIndex = Random.Range (0, 3);
			value ++;
			if (value == limit) break;
		}
	}


	void CheckOrderCode (GameObject sender) {
		// Only a held drink (step 4) can be served. A wrong colour plays the error sound and
		// leaves the drink in hand.
		if (sender.name == "Image Button_Left" && dMachine.step == 4) {
			if (dMachine.drinkCode == cBehaviorL.orderCode) {
				cBehaviorL.orderAmount -= 1;
				cBehaviorL.amountLabel.text = "X " + cBehaviorL.orderAmount;
				cBehaviorL.ShowAddTime("add");
				cBehaviorL.currentCustomerDelay += addCustDelay;
				AfterSendingOrder();

				if (cBehaviorL.orderAmount <= 0) {
					// Clearing isShowingCust freezes the patience bar before the panel slides
					// away.
					cBehaviorL.isShowingCust = false;
					StartCoroutine(HideCustomer(0));
				}
			}
			else {
				sound.PlaySound("WrongOrder");
			}

		}
		if (sender.name == "Image Button_Center" && dMachine.step == 4) {
			if (dMachine.drinkCode == cBehaviorC.orderCode) {
				cBehaviorC.orderAmount -= 1;
				cBehaviorC.amountLabel.text = "X " + cBehaviorC.orderAmount;
				cBehaviorC.ShowAddTime("add");
				cBehaviorC.currentCustomerDelay += addCustDelay;
				AfterSendingOrder();
				
				if (cBehaviorC.orderAmount <= 0) {
					cBehaviorC.isShowingCust = false;
					StartCoroutine(HideCustomer(1));
				}
			}
			else {
				sound.PlaySound("WrongOrder");
			}
		}
		if (sender.name == "Image Button_Right" && dMachine.step == 4) {
			if (dMachine.drinkCode == cBehaviorR.orderCode) {
				cBehaviorR.orderAmount -= 1;
				cBehaviorR.amountLabel.text = "X " + cBehaviorR.orderAmount;
				cBehaviorR.ShowAddTime("add");
				cBehaviorR.currentCustomerDelay += addCustDelay;
				AfterSendingOrder();
				
				if (cBehaviorR.orderAmount <= 0) {
					cBehaviorR.isShowingCust = false;
					StartCoroutine(HideCustomer(2));
				}
			}
			else {
				sound.PlaySound("WrongOrder");
			}
		}
	}

	bool ShowNextCustomer (int pos) {
		if (!availables [pos])
			return false;
		else {
			if (pos == 0){
				cBehaviorL.isShowingCust = true;
				cBehaviorL.RandomOrderType();
				cBehaviorL.RandomSpriteCustomer();
				cBehaviorL.RandomOrderAmount();
				cBehaviorL.RandomDelayCustomer();

			}
			if (pos == 1){
				cBehaviorC.isShowingCust = true;
				cBehaviorC.RandomOrderType();
				cBehaviorC.RandomSpriteCustomer();
				cBehaviorC.RandomOrderAmount();
				cBehaviorC.RandomDelayCustomer();
			}
			if (pos == 2){
				cBehaviorR.isShowingCust = true;
				cBehaviorR.RandomOrderType();
				cBehaviorR.RandomSpriteCustomer();
				cBehaviorR.RandomOrderAmount();
				cBehaviorR.RandomDelayCustomer();
			}

			// The slot is marked taken before the 0.5-second slide up, so later spawn checks skip
			// it.
			availables [pos] = false;
			TweenPosition.Begin (customerPanel [pos], 0.5f, new Vector3 (customerPanel[pos].transform.localPosition.x, upPosition, customerPanel[pos].transform.localPosition.z));
			return true;
		}
	}

	public IEnumerator HideCustomer(int index) {
		// Does nothing for a slot that is already free.
		if (!availables [index]) {
			TweenPosition.Begin (customerPanel [index], 0.5f, new Vector3 (
				customerPanel [index].transform.localPosition.x, downPosition, customerPanel [index].transform.localPosition.z));
			// The slot is freed only after the slide down finishes, so a new customer cannot claim
			// a panel that is still moving away.
			yield return new WaitForSeconds (0.5f);
			availables [index] = true;
		}
	}

	void AfterSendingOrder () {
		// This uses drinkCode before NormalBin below resets it to 0, so the order of these steps
		// matters.
		dMachine.fillingCups [dMachine.drinkCode].gameObject.SetActive (false);
		dMachine.drinkGlow.SetActive (false);
		score += scoreAdded;
		timer.AddBonusTime ();
		dMachine.NormalBin ();

		scoreLabel.text = score + "";
		sound.PlaySound("GetMoney");
	}

	void AngryCustomer () {
		// CustomerBehavior clamps patience to exactly 0, which makes this equality test reliable.
		if (cBehaviorL.currentCustomerDelay == 0) {
			StartCoroutine (HideCustomer (0));
			cBehaviorL.isShowingCust = false;
			// Setting patience to 1 keeps the next check from dismissing this slot again.
			// ShowNextCustomer rolls a fresh value anyway.
			cBehaviorL.currentCustomerDelay = 1;
			// The -5sec penalty applies only when drinks were still owed.
			if (cBehaviorL.orderAmount > 0){
				cBehaviorL.ShowAddTime("del");
				timer.DelTime();
			}
		}
		if (cBehaviorC.currentCustomerDelay == 0) {
			StartCoroutine (HideCustomer (1));
			cBehaviorC.isShowingCust = false;
			cBehaviorC.currentCustomerDelay = 1;
			if (cBehaviorC.orderAmount > 0){
				cBehaviorC.ShowAddTime("del");
				timer.DelTime();
			}
		}
		if (cBehaviorR.currentCustomerDelay == 0) {
			StartCoroutine (HideCustomer (2));
			cBehaviorR.isShowingCust = false;
			cBehaviorR.currentCustomerDelay = 1;
			if (cBehaviorR.orderAmount > 0){
				cBehaviorR.ShowAddTime("del");
				timer.DelTime();
			}
		}
	}
}
