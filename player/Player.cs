// The game's start: does Unity's part and no more. It builds each level's objects with the names,
// components and inspector values that the scripts look up (art and sound as blank placeholders),
// runs frames, and delivers the taps typed on standard input:
//   tap NAME       the active object of that name, as Unity and NGUI would, or the IMGUI button with that caption
//   wait SECONDS   runs frames for that long
//   look           prints the screen
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// Build fills buttons and clipping for the level being built, and Tap, Show and Visible read them,
/// so both hold entries only for the current level's objects.
/// </summary>
public static class Player {
	// what each NGUI button sends, and to which object (its UIButtonMessage)
	static readonly Dictionary<GameObject, (GameObject target, string message)> buttons = new Dictionary<GameObject, (GameObject, string)>();
	// NGUI panels that clip: what sits below their edge is neither seen nor tapped
	static readonly HashSet<GameObject> clipping = new HashSet<GameObject>();

	/// <summary>
	/// Start builds the first level before any command is read; the loop ends when standard input
	/// ends and ReadLine gives null.
	/// </summary>
	public static void Main() {
		Start();
		for (string line; (line = Console.ReadLine()) != null;) Command(line);
	}

	/// <summary>
	/// The order of levels fixes each level's index, which Host.LoadLevel stores in
	/// Application.loadedLevel. Host.build must be set first because LoadLevel calls it to create
	/// the level's objects.
	/// </summary>
	public static void Start() {
		Host.levels = new[] { "FirstScene", "MainMenu", "Setting", "Credit", "GamePlay" };
		Host.build = Build;
		Host.LoadLevel("FirstScene");
	}

	public static void Command(string line) {
		// Splitting into at most two parts keeps names with spaces whole: "tap Image Button_Left"
		// gives "tap" and "Image Button_Left".
		string[] words = line.Trim().Split(' ', 2);
		if (words[0] == "tap" && words.Length == 2) {
			Tap(words[1]);
			// Two frames follow each tap. In the first, OnGUI answers an IMGUI tap, and a level
			// asked for with Application.LoadLevel is built at its end. In the second, Start runs
			// on the objects just built.
			Host.Frame();
			Host.Frame();
		} else if (words[0] == "wait" && words.Length == 2) {
			// InvariantCulture reads "0.5" the same in every locale; text that is not a number
			// makes float.Parse throw FormatException, which nothing here catches.
			Host.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
		} else if (words[0] == "look") {
			Look();
		} else if (words[0] != "") {
			Console.WriteLine("commands: tap NAME, wait SECONDS, look");
		}
	}

	static void Tap(string name) {
		// Host.Objects keeps creation order, so where several visible objects share a name
		// (BackButton, SpriteBonus, Balloon), the earliest created one is tapped.
		GameObject tapped = Host.Objects.FirstOrDefault(g => g.name == name && Visible(g));
		// A registered NGUI button sends its message to its target and passes the tapped object,
		// so one handler can tell buttons apart. Any other object gets OnMouseDown. Failing both,
		// it taps an IMGUI button drawn in the last frame.
		if (tapped != null && buttons.TryGetValue(tapped, out var button)) button.target.SendMessage(button.message, tapped);
		else if (tapped != null) tapped.SendMessage("OnMouseDown");
		else if (Host.Drawn.Contains("button " + name)) Host.TapGUI(name);
		else Console.WriteLine("nothing to tap: " + name);
	}

	static void Look() {
		// Application.loadedLevel is the index that Host.LoadLevel found in Host.levels, so it
		// maps back to the level name.
		Console.WriteLine("level " + Host.levels[Application.loadedLevel] + ", time scale " + Time.timeScale);
		// A null parent selects the root objects, and Show recurses from there.
		Show(null, "  ");
		foreach (string drawn in Host.Drawn) Console.WriteLine("  GUI " + drawn);
	}

	static void Show(Transform parent, string indent) {
		// The walk is depth-first and enters only visible objects, so the children of a hidden or
		// clipped object are never printed.
		foreach (GameObject g in Host.Objects.Where(g => g.transform.parent == parent && Visible(g))) {
			string line = indent + g.name;
			if (g.GetComponent<UILabel>() is UILabel label) line += " \"" + label.text + "\"";
			if (g.GetComponent<UISprite>() is UISprite sprite) line += " [" + sprite.spriteName + "]";
			if (g.GetComponent<AudioSource>() is AudioSource audio && audio.isPlaying) line += " playing " + audio.clip;
			Vector3 p = g.transform.localPosition;
			// A position is printed only when x or y is non-zero; z is never shown.
			if (p.x != 0 || p.y != 0) line += " at " + p.x + "," + p.y;
			Console.WriteLine(line);
			Show(g.transform, indent + "  ");
		}
	}

	/// <summary>
	/// Walks up from the object. If any step's parent is a clipping panel and that step's local y
	/// is below 0, the object and everything under it is hidden. For example, CustomerLeft sits at
	/// y -125 under PanelDrinkOrder, so it stays hidden until its y is 0 or more. Otherwise the
	/// active state decides.
	/// </summary>
	static bool Visible(GameObject g) {
		for (Transform t = g.transform; t.parent != null; t = t.parent)
			if (clipping.Contains(t.parent.gameObject) && t.localPosition.y < 0) return false;
		return g.activeInHierarchy;
	}

	static void Build(string level) {
		// Host.LoadLevel has already removed the objects that are not kept before it calls Build,
		// so the old level's entries are dropped here.
		buttons.Clear();
		clipping.Clear();
		if (level == "FirstScene") {
			Obj("FirstScene").AddComponent<FirstScene>();
			Sprite("Splash", "Splash");
			GameObject bgm = Obj("BGM");
			bgm.AddComponent<AudioSource>();
			AudioController audio = bgm.AddComponent<AudioController>();
			audio.BGMs = new[] { Clip("MenuMusic"), Clip("GameplayMusic") };
			audio.clickButton = Clip("ClickButton");
			audio.wrongOrder = Clip("WrongOrder");
			audio.delOrder = Clip("DelOrder");
			audio.water = Clip("Water");
			audio.doorOpen = Clip("DoorOpen");
			audio.pick = Clip("Pick");
			audio.bonus = Clip("Bonus");
			audio.getMoney = new[] { Clip("GetMoney1"), Clip("GetMoney2") };
			GameObject ad = Obj("Ad");
			ad.AddComponent<AdManager>();
			ad.AddComponent<AdController>();
			GameObject helper = Obj("Helper");
			helper.AddComponent<ShareController>();
			helper.AddComponent<ShareManager>();
			helper.AddComponent<DataManager>();
			helper.AddComponent<SocialManager>();
		} else if (level == "MainMenu") {
			GameObject menu = Obj("MainMenu");
			menu.AddComponent<MainMenu>();
			RateThis rate = menu.AddComponent<RateThis>();
			rate.DemoShow = false;
			rate.TriggerAfterRuns = 4;
			rate.HeadingText = "Enjoying Coffee Kids?";
			rate.DialogboxTex = new Texture2D { name = "RateDialog" };
			rate.heading = rate.body = rate.button = new GUIStyle();
			// All six send "Menu" to the same object; the tapped object passed with the message is
			// what distinguishes them.
			foreach (string name in new[] { "StartButton", "SettingButton", "CreditButton", "ButtonShareFB", "ButtonPlayPage", "ButtonDCPage" })
				Button(name, menu, "Menu");
			Button("ButtonShareFacebook", menu, "ShareFacebook");
		} else if (level == "Setting") {
			GameObject setting = Obj("Setting");
			SettingController controller = setting.AddComponent<SettingController>();
			setting.AddComponent<MenuController>();
			// The On and Off sprites are children of their buttons, so they show nested under
			// SoundButton and MusicButton.
			GameObject sound = Button("SoundButton", setting, "OpenSound"), music = Button("MusicButton", setting, "OpenMusic");
			controller.onSound = Sprite("SoundOn", "On", sound);
			controller.offSound = Sprite("SoundOff", "Off", sound);
			controller.onMusic = Sprite("MusicOn", "On", music);
			controller.offMusic = Sprite("MusicOff", "Off", music);
			Button("BackButton", setting, "Menu");
		} else if (level == "Credit") {
			GameObject credit = Obj("Credit");
			credit.AddComponent<MenuController>();
			Sprite("Credits", "Credits");
			Button("BackButton", credit, "Menu");
		} else if (level == "GamePlay") {
			BuildGamePlay();
		}
	}

	/// <summary>
	/// Every gameplay script sits on Holder and every button messages Holder, so a message reaches
	/// whichever of its scripts has that method, as Unity's SendMessage reaches every script on an
	/// object.
	/// </summary>
	static void BuildGamePlay() {
		GameObject holder = Obj("Holder");
		Timer timer = holder.AddComponent<Timer>();
		QueueController queue = holder.AddComponent<QueueController>();
		DrinkMachine machine = holder.AddComponent<DrinkMachine>();
		BonusController bonus = holder.AddComponent<BonusController>();
		MenuController menu = holder.AddComponent<MenuController>();
		timer.timeLabel = Label("LabelTime", "60");
		queue.scoreLabel = Label("LabelScore", "0");
		Button("PauseButton", holder, "Menu");
		timer.panelDrinkOrder = Obj("PanelDrinkOrder");
		// Marking PanelDrinkOrder as clipping hides the customer panels below its edge from both
		// look and tap.
		clipping.Add(timer.panelDrinkOrder);
		// Customers 0, 1 and 2 go to Left, Center and Right, at x -250, 0 and 250.
		queue.customerPanel = new[] { "Left", "Center", "Right" }.Select((side, i) => Customer(side, i, timer.panelDrinkOrder, holder)).ToArray();

		machine.emptyDrink = Sprite("EmptyCup", "EmptyCup");
		machine.mint = Obj("Mint").AddComponent<Animator>();
		foreach (string name in new[] { "EmptyCupButton", "RedButton", "GreenButton", "PurpleButton" }) Button(name, holder, "CheckDrink");
		machine.fillingCups = new[] { "RedCup", "GreenCup", "PurpleCup" }.Select((name, i) => {
			// Each cup starts inactive at x -100, 0 or 100 and y -50. It has no parent, so the
			// clipping rule never applies to it despite the negative y.
			GameObject cup = Sprite(name, name, null, false);
			cup.transform.localPosition = new Vector3(-100 + 100 * i, -50, 0);
			cup.AddComponent<TapCup>();
			return cup.AddComponent<Animator>();
		}).ToArray();
		machine.drinkGlow = Sprite("DrinkGlow", "Glow", null, false);
		machine.binButton = ImageButton(Button("BinButton", holder, "CheckDrink"), "Bin1");
		machine.delTimeSprite = Sprite("SpriteDelTime", "-5sec", null, false);

		GameObject panelBonus = Obj("PanelBonus");
		// Two inactive items, both named SpriteBonus, at x -200 and 200 under PanelBonus; tapping
		// "SpriteBonus" picks the first one that is visible.
		bonus.bonusItem = new[] { -200, 200 }.Select(x => {
			GameObject item = Button("SpriteBonus", holder, "TapBonus", panelBonus, false);
			item.transform.localPosition = new Vector3(x, 100, 0);
			return item;
		}).ToArray();
		bonus.bonusSpriteName = new[] { "Star", "Heart" };
		bonus.bonusAdd = new[] { Sprite("Sprite+500", "+500", panelBonus, false), Sprite("Sprite+10sec", "+10sec", panelBonus, false) };

		timer.panelResult = Obj("PanelResult");
		timer.scoreResultLabel = Label("LabelResultScore", "0", timer.panelResult);
		Button("RetryButton", holder, "Menu", timer.panelResult);
		Button("MainMenuButton", holder, "Menu", timer.panelResult);
		Button("ShareButton", holder, "ShareScore", timer.panelResult);
		menu.pausePanel = Obj("PanelPause");
		Button("ResumeButton", holder, "Menu", menu.pausePanel);
		Button("QuitButton", holder, "Menu", menu.pausePanel);
		Button("TextureHowToPlay", holder, "Menu");
	}

	/// <summary>
	/// Builds one customer panel at x -250 + 250 * index, at y -125 under the clipping parent. Its
	/// button is named with a space, as in "Image Button_Left", and still messages Holder.
	/// </summary>
	static GameObject Customer(string side, int index, GameObject parent, GameObject holder) {
		GameObject panel = Obj("Customer" + side, parent);
		panel.transform.localPosition = new Vector3(-250 + 250 * index, -125, 0);
		CustomerBehavior customer = panel.AddComponent<CustomerBehavior>();
		customer.customerTypes = new[] { "Boy", "Girl", "Granny" };
		customer.orderTypes = new[] { "RedDrink", "GreenDrink", "PurpleDrink" };
		customer.customerButton = ImageButton(Button("Image Button_" + side, holder, "CheckOrderCode", panel), "Boy").gameObject;
		customer.balloonSprite = Sprite("Balloon", "Balloon", panel, false);
		customer.typeDrink = Sprite("SpriteDrink", "", panel, false);
		customer.amountDrink = Label("LabelAmount", "", panel).gameObject;
		// Label has no active argument, so the amount label is created active and switched off
		// here.
		customer.amountDrink.SetActive(false);
		customer.addTimeGO = Sprite("SpriteAddTime", "", panel, false);
		customer.customerTimeBar = Sprite("TimeBar", "TimeBar", panel);
		return panel;
	}

	/// <summary>
	/// The parent is attached before SetActive, so an object made inactive counts as inactive
	/// within its hierarchy from the start.
	/// </summary>
	static GameObject Obj(string name, GameObject parent = null, bool active = true) {
		GameObject g = new GameObject(name);
		if (parent != null) g.transform.parent = parent.transform;
		g.SetActive(active);
		return g;
	}

	static GameObject Sprite(string name, string spriteName, GameObject parent = null, bool active = true) {
		GameObject g = Obj(name, parent, active);
		// The sprite name is what look prints in brackets; an empty name, as for SpriteDrink,
		// prints as [].
		g.AddComponent<UISprite>().spriteName = spriteName;
		return g;
	}

	static UILabel Label(string name, string text, GameObject parent = null) {
		UILabel label = Obj(name, parent).AddComponent<UILabel>();
		label.text = text;
		return label;
	}

	static GameObject Button(string name, GameObject target, string message, GameObject parent = null, bool active = true) {
		GameObject g = Sprite(name, name, parent, active);
		// Keyed by the object, not its name, so buttons that share a name stay separate entries.
		buttons[g] = (target, message);
		return g;
	}

	/// <summary>
	/// g must already carry a UISprite, as Button and Sprite give it; otherwise target is null and
	/// the next line throws NullReferenceException.
	/// </summary>
	static UIImageButton ImageButton(GameObject g, string spriteName) {
		UIImageButton button = g.AddComponent<UIImageButton>();
		button.target = g.GetComponent<UISprite>();
		// The shown sprite and all three button states get the same name.
		button.target.spriteName = button.normalSprite = button.hoverSprite = button.pressedSprite = spriteName;
		return button;
	}

	/// <summary>
	/// A blank clip that carries only its name.
	/// </summary>
	static AudioClip Clip(string name) => new AudioClip { name = name };
}
