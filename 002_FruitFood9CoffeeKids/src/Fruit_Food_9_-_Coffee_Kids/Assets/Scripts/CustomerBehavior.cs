/*
 * Drives one customer slot. It rolls the customer's look, drink type and an order of 1 to 3
 * drinks, drains a patience bar in real time, and flashes a +5sec or -5sec badge. QueueController
 * calls the Random* methods when a slot opens, and it reads or changes orderCode, orderAmount and
 * currentCustomerDelay to serve or dismiss the customer.
 */
using UnityEngine;

public class CustomerBehavior : MonoBehaviour {

	public GameObject balloonSprite;
	public GameObject amountDrink;
	public GameObject typeDrink;
	public GameObject addTimeGO;
	public GameObject customerButton;
	public GameObject customerTimeBar;

	//Random Variable, array of cust Sprite
	public string[] customerTypes;
	public string[] orderTypes;
	[HideInInspector]
	public float currentCustomerDelay = 1f;
	/// <summary>
	/// maxCustomerDelay is the full patience used to scale the bar. minDelay and maxDelay bound the
	/// random patience before the play-time reduction is applied.
	/// </summary>
	private float maxCustomerDelay = 1f, minDelay = 7f, maxDelay = 21f;
	[HideInInspector]
	public int orderCode;
	[HideInInspector]
	public int orderAmount;

	//Getcomp variable
	private UISprite typeDrinkSprite;
	[HideInInspector]
	public UILabel amountLabel;

	[HideInInspector]
	public bool isShowingCust;
	[HideInInspector]
	public bool isShowingAmount;
	[HideInInspector]
	public bool isShowingDelTime;

	/// <summary>
	/// Both badges share this counter because they use the same addTimeGO object; each flag hides
	/// the badge after about one second.
	/// </summary>
	private float delayShowAddTime;
	private Timer timer;
	private bool isShowingAddTime;
	// Use this for initialization
	void Awake () {
		typeDrinkSprite = typeDrink.GetComponent<UISprite> ();
		amountLabel = amountDrink.GetComponent<UILabel> ();

		GameObject holder = GameObject.Find ("Holder");
		timer = holder.GetComponent<Timer> ();
	}
	
	// Update is called once per frame
	void Update () {
		if (isShowingAddTime) {
			delayShowAddTime += Time.deltaTime;
			if (delayShowAddTime > 1) {
				addTimeGO.SetActive(false);
				delayShowAddTime = 0;
				isShowingAddTime = false;
			}

		}

		if (isShowingDelTime) {
			delayShowAddTime += Time.deltaTime;
			if (delayShowAddTime > 1) {
				addTimeGO.SetActive(false);
				delayShowAddTime = 0;
				isShowingDelTime = false;
			}

		}

		if (isShowingCust) {
			currentCustomerDelay -= Time.deltaTime;
			// The value is clamped at exactly zero because QueueController.AngryCustomer tests for
			// equality with 0.
			if(currentCustomerDelay < 0){
				currentCustomerDelay = 0;
			}
			// The bar width is the remaining fraction; for example, 6 of 12 seconds left gives an
			// x scale of 0.5.
			customerTimeBar.transform.localScale = new Vector3(currentCustomerDelay/maxCustomerDelay, 1, 1);
		}
	}

	public void RandomOrderType () {
		orderCode = Random.Range(0, orderTypes.Length);
		typeDrink.SetActive (true);
		typeDrinkSprite.spriteName = orderTypes[orderCode];

	}

	public void RandomOrderAmount () {
		// Integer Range excludes 4, so the order is 1, 2 or 3 drinks.
		orderAmount = Random.Range (1, 4);
		isShowingAmount = true;
		balloonSprite.SetActive (isShowingAmount);
		amountDrink.SetActive (isShowingAmount);
		amountLabel.text = "X " + orderAmount;
	}

	public void RandomSpriteCustomer () {
		int rnd = Random.Range (0, customerTypes.Length);
		UIImageButton imgBtn = customerButton.GetComponent<UIImageButton> ();
		imgBtn.normalSprite = customerTypes[rnd];
		imgBtn.pressedSprite = customerTypes[rnd];
		imgBtn.hoverSprite = customerTypes[rnd];
		imgBtn.target.spriteName = customerTypes[rnd];

	}

	public void RandomDelayCustomer () {
		// Patience shrinks with play time. At 30 seconds timerTemp is 3, so patience is drawn from
		// 4 to 18 seconds. From 50 seconds on, timerTemp is capped at 5, giving 2 to 16.
		float timerTemp = timer.totalTime / 10;
		if (timerTemp > 5) {
			timerTemp = 5;
		}
		maxCustomerDelay = Random.Range (minDelay - timerTemp, maxDelay - timerTemp);
		currentCustomerDelay = maxCustomerDelay;
	}

	public void ShowAddTime (string status) {
		UISprite spriteTimer = addTimeGO.GetComponent<UISprite> ();
		// Each badge is shown at most once until its own flag clears.
		if (status == "add" && !isShowingAddTime) {
			addTimeGO.SetActive(true);
			spriteTimer.spriteName = "+5sec";
			isShowingAddTime = true;
		}
		if (status == "del" && !isShowingDelTime) {
			addTimeGO.SetActive(true);
			spriteTimer.spriteName = "-5sec";
			isShowingDelTime = true;
		}
	}
}
