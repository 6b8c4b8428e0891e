/*
 * Plays the game through the player's text commands and checks what it prints and which objects
 * show: the splash, the menu and its pages, serving drinks, the customers, the clock, bonuses,
 * pausing and the rate dialog. Each test starts from the Harness reset and then Player.Start, so
 * all state comes from the frames that the commands and Host.Frame run in each test. Game objects
 * are found by name, and the shared Holder object carries the Timer and QueueController that tests
 * read and set directly.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameTests : Harness {
	public GameTests() => Player.Start();

	void Do(params string[] commands) {
		foreach (string command in commands) Player.Command(command);
	}

	static T Holder<T>() => GameObject.Find("Holder").GetComponent<T>();
	static string Label(string name) => GameObject.Find(name).GetComponent<UILabel>().text;
	/// <summary>
	/// Splitting on the part leaves one more piece than the number of matches, so "a ad b ad" split
	/// on "ad" gives three pieces and a count of 2.
	/// </summary>
	static int Count(string text, string part) => text.Split(part).Length - 1;

	/// <summary>
	/// Waits past the splash, which switches to the menu between 1.9 and 2.1 seconds, then starts a
	/// game and taps away the how-to-play texture that Start leaves up with Time.timeScale at 0.
	/// </summary>
	void Play() => Do("wait 2.1", "tap StartButton", "tap TextureHowToPlay");

	// runs frames until the object shows, keeping the clock from running out
	GameObject Await(string name) {
		// 3000 frames at Host.frameTime of 1/30 give up to 100 game seconds; a null result means
		// the object never showed, and callers that chain GetComponent then throw.
		for (int frame = 0; frame < 3000 && GameObject.Find(name) == null; frame++) {
			// Only raises the counter, to 50, when it is lower, so a test can still set a higher
			// value such as 95 before tapping a heart.
			Holder<Timer>().timeCounter = Math.Max(Holder<Timer>().timeCounter, 50);
			Host.Frame();
		}
		return GameObject.Find(name);
	}

	[Fact]
	public void SplashLoadsTheMainMenuAfterTwoSecondsWithTheMenuMusic() {
		Do("wait 1.9");
		Assert.DoesNotContain("[level] MainMenu", Output);
		Do("wait 0.2");
		Assert.Contains("[level] MainMenu", Output);
		AudioSource bgm = GameObject.Find("BGM").GetComponent<AudioSource>();
		Assert.True(bgm.isPlaying);
		Assert.Equal("MenuMusic", bgm.clip.name);
	}

	[Fact]
	public void MainMenuOpensItsLevelsPagesAndDialogsWithAnAdOnEveryEntry() {
		Do("wait 2.1", "tap SettingButton", "wait 1", "tap BackButton", "tap CreditButton", "wait 1", "tap BackButton");
		Assert.Contains("[level] Setting", Output);
		Assert.Contains("[level] Credit", Output);
		// Three full-screen ads have printed by this point, over the menu, the settings and the
		// credits visits.
		Assert.Equal(3, Count(Output, "full-screen ad"));
		Do("tap ButtonShareFB", "tap ButtonPlayPage", "tap ButtonDCPage", "tap ButtonShareFacebook");
		Assert.Contains("[Facebook] dialog feed:", Output);
		Assert.Contains("description=I'm playing Coffee Kids, fun and free. Come and join me!", Output);
		// The trailing newline makes the match end exactly at the page link, with no query after
		// it.
		Assert.Contains("[OpenURL] https://www.facebook.com/dralano.play\n", Output);
		Assert.Contains("[OpenURL] https://www.facebook.com/LordaRia?ref=hl", Output);
		Assert.Contains("[OpenURL] https://www.facebook.com/dialog/feed?", Output);
		Do("tap StartButton");
		// 4 is the game level's index in Host.levels. The paused timescale and the visible
		// how-to-play texture show the game waits for a tap.
		Assert.Equal(4, Application.loadedLevel);
		Assert.Equal(0, Time.timeScale);
		Assert.NotNull(GameObject.Find("TextureHowToPlay"));
	}

	[Fact]
	public void SettingsToggleSoundAndMusicAndOutliveARestart() {
		Do("wait 2.1", "tap SettingButton", "tap SoundButton", "tap MusicButton");
		Assert.NotNull(GameObject.Find("SoundOff"));
		Assert.Null(GameObject.Find("MusicOn"));
		Assert.Contains("[sound] BGM stops MenuMusic", Output);
		// Reset keeps the same data folder and drops the PlayerPrefs cache, so the second start
		// must read the sound and music choices back from disk. Clearing the output lets the next
		// check see only the second run.
		Host.Reset(dataPath);
		output.GetStringBuilder().Clear();
		Player.Start();
		Do("wait 2.1", "tap StartButton", "tap TextureHowToPlay", "tap PauseButton", "tap QuitButton", "tap SettingButton");
		// With music saved as off, nothing must play on the way through the game and back to
		// settings until MusicButton is tapped.
		Assert.DoesNotContain("[sound]", Output);
		Assert.NotNull(GameObject.Find("SoundOff"));
		Assert.NotNull(GameObject.Find("MusicOff"));
		Do("tap MusicButton");
		Assert.Contains("[sound] BGM plays MenuMusic", Output);
	}

	[Fact]
	public void ServingTheOrderedDrinkScoresAndAddsTimeAWrongOneDoesNothingTheBinCostsTime() {
		Play();
		// Single throws unless exactly one customer is showing right after the start.
		CustomerBehavior customer = Holder<QueueController>().customerPanel.Select(p => p.GetComponent<CustomerBehavior>()).Single(c => c.isShowingCust);
		// orderCode indexes the colour buttons, and other is the next colour round the three; for
		// example, orderCode 2 gives Purple and other (2 + 1) % 3 = 0, Red.
		string button = customer.customerButton.name, colour = new[] { "Red", "Green", "Purple" }[customer.orderCode];
		string other = new[] { "Red", "Green", "Purple" }[(customer.orderCode + 1) % 3];
		Do("tap " + colour + "Button");
		// A colour tapped before an empty cup is taken must not pour water.
		Assert.DoesNotContain("[sound] Water", Output);
		Do("tap EmptyCupButton", "wait 0.5", "tap " + other + "Button", "wait 1", "tap " + other + "Cup", "tap " + button);
		Assert.Contains("[sound] WrongOrder", Output);
		Assert.Equal("0", Label("LabelScore"));
		float before = Holder<Timer>().timeCounter;
		Do("tap BinButton");
		// The bin takes 5 seconds; the extra 0.1 below allows for the countdown of the frame that
		// ran the tap.
		Assert.InRange(Holder<Timer>().timeCounter, before - 5.1f, before - 5);
		Assert.Equal("-5sec", GameObject.Find("SpriteDelTime").GetComponent<UISprite>().spriteName);
		// amount is read once, before serving, because each serve lowers orderAmount. Each right
		// drink adds 100 points and about 5 seconds, and the label counts down to "X 0".
		for (int served = 1, amount = customer.orderAmount; served <= amount; served++) {
			Do("tap EmptyCupButton", "wait 0.5", "tap " + colour + "Button", "wait 1", "tap " + colour + "Cup");
			before = Holder<Timer>().timeCounter;
			Do("tap " + button);
			Assert.Equal(100 * served + "", Label("LabelScore"));
			Assert.InRange(Holder<Timer>().timeCounter, before + 4.9f, before + 5);
			Assert.Equal("X " + (amount - served), customer.amountLabel.text);
			Assert.Equal("+5sec", customer.addTimeGO.GetComponent<UISprite>().spriteName);
		}
		Do("wait 0.6");
		// After the last drink, 0.6 seconds later the customer has moved down to y = -125.
		Assert.Equal(-125, customer.transform.localPosition.y);
	}

	[Fact]
	public void CustomersComeUpWithARandomOrderAndLeaveUnservedAtACostOfFiveSeconds() {
		Play();
		// After 6.5 seconds, two or three customers show, each at y = 240 with an order of 1 to 3
		// drinks, whose sprite matches orderTypes[orderCode].
		Do("wait 6.5");
		CustomerBehavior[] shown = Holder<QueueController>().customerPanel.Select(p => p.GetComponent<CustomerBehavior>()).Where(c => c.isShowingCust).ToArray();
		Assert.InRange(shown.Length, 2, 3);
		foreach (CustomerBehavior c in shown) {
			Assert.Equal(240, c.transform.localPosition.y);
			Assert.InRange(c.orderAmount, 1, 3);
			Assert.Equal(c.orderTypes[c.orderCode], c.typeDrink.GetComponent<UISprite>().spriteName);
			Assert.Contains(c.customerButton.GetComponent<UIImageButton>().target.spriteName, c.customerTypes);
			Assert.InRange(c.currentCustomerDelay, 0, 21);
		}
		Do("wait 18");
		// The bound is 60 - 24.2 - 5 + 0.1 = 30.9. The clock must have lost the time waited plus
		// at least one five-second penalty for a customer left unserved.
		Assert.InRange(Holder<Timer>().timeCounter, 0, 60 - 24.2f - 5 + 0.1f);
	}

	[Fact]
	public void ClockCountsDownAndShowsTheResultWithTheBannerAtZero() {
		Play();
		Do("wait 3");
		// Three seconds into a game, the time label reads 56.
		Assert.Equal("56", Label("LabelTime"));
		// Sixty more seconds run the clock out. The drink and bonus panels are gone, the result
		// shows 0 and the AdMob banner prints.
		Do("wait 60");
		Assert.Null(GameObject.Find("PanelDrinkOrder"));
		Assert.Null(GameObject.Find("PanelBonus"));
		Assert.Equal("0", Label("LabelResultScore"));
		Assert.Contains("[AdMob] banner BANNER at BOTTOM_CENTER", Output);
	}

	[Fact]
	public void BonusShowsForFiveSecondsTheStarGivesScoreTheHeartTimeUpToHundred() {
		Play();
		// totalTime starts near 0 at the tap, and the first bonus shows between 15 and 31 seconds
		// in. Await holds the clock up meanwhile.
		Assert.InRange(Holder<Timer>().totalTime, 0, 1);
		GameObject bonus = Await("SpriteBonus");
		Assert.InRange(Holder<Timer>().totalTime, 15, 31);
		Assert.Contains(bonus.GetComponent<UISprite>().spriteName, new[] { "Star", "Heart" });
		// The bonus is still up at 4.9 seconds and gone at 5.1, so it lasts five seconds.
		Do("wait 4.9");
		Assert.NotNull(GameObject.Find("SpriteBonus"));
		Do("wait 0.2");
		Assert.Null(GameObject.Find("SpriteBonus"));
		// Setting the sprite name picks the bonus kind, since the kind that shows is random.
		Await("SpriteBonus").GetComponent<UISprite>().spriteName = "Star";
		Do("tap SpriteBonus");
		Assert.Equal("500", Label("LabelScore"));
		Assert.NotNull(GameObject.Find("Sprite+500"));
		Await("SpriteBonus").GetComponent<UISprite>().spriteName = "Heart";
		Holder<Timer>().timeCounter = 95;
		Do("tap SpriteBonus");
		// 95 plus the heart's 10 seconds is capped at 100. The 0.1 below allows for the countdown
		// of the tap's frame.
		Assert.InRange(Holder<Timer>().timeCounter, 99.9f, 100);
		Assert.NotNull(GameObject.Find("Sprite+10sec"));
	}

	[Fact]
	public void PauseResumeQuitRetryAndShareScore() {
		Play();
		Do("tap PauseButton");
		float paused = Holder<Timer>().timeCounter;
		Do("wait 3");
		// While paused, the counter must not move at all over three seconds.
		Assert.Equal(paused, Holder<Timer>().timeCounter);
		Do("tap ResumeButton", "wait 1");
		Assert.True(Holder<Timer>().timeCounter < paused - 1);
		Do("tap PauseButton", "tap QuitButton");
		// Quitting returns to level index 1, the main menu, and removes the banner.
		Assert.Equal(1, Application.loadedLevel);
		Assert.Contains("[AdMob] banner removed", Output);
		Play();
		Do("wait 61");
		// The score is set directly after the clock has run out, so the share text must use the
		// value at share time.
		Holder<QueueController>().score = 300;
		Do("tap ShareButton");
		Assert.Contains("description=I scored 300 in Coffee Kids. Can you beat me?", Output);
		Do("tap RetryButton");
		Assert.Equal(0, Holder<QueueController>().score);
		Assert.Null(GameObject.Find("PanelResult"));
		Do("wait 61", "tap MainMenuButton");
		Assert.Equal(1, Application.loadedLevel);
		// By the return to the main menu, the banner has been removed three times, once for each
		// way out of the result or the game.
		Assert.Equal(3, Count(Output, "[AdMob] banner removed"));
	}

	[Fact]
	public void RateDialogAfterFourRunsYesDontAskAndRemindLater() {
		// Runs 0.1 seconds of frames and then checks whether the IMGUI rate button was drawn in
		// them.
		Func<bool> shown = () => { Do("wait 0.1"); return Host.Drawn.Contains("button Yes rate it!"); };
		Do("wait 2.1");
		// Three settings round trips leave the dialog hidden; the fourth brings it up.
		for (int run = 2; run <= 4; run++) Do("tap SettingButton", "tap BackButton");
		Assert.False(shown());
		Do("tap SettingButton", "tap BackButton");
		Assert.True(shown());
		Do("tap Remind me later");
		Assert.False(shown());
		// "Remind me later" puts RunCount back to 0, so five more round trips are needed before
		// the dialog returns.
		Assert.Equal(0, PlayerPrefs.GetInt("RunCount"));
		for (int run = 1; run <= 5; run++) Do("tap SettingButton", "tap BackButton");
		Assert.True(shown());
		Do("tap Yes rate it!");
		Assert.Equal(1, PlayerPrefs.GetInt("Rated"));
		Do("tap SettingButton", "tap BackButton");
		Assert.False(shown());
		// Clearing Rated lets the dialog come back, so "Don't ask again" can be tried on its own.
		PlayerPrefs.SetInt("Rated", 0);
		Do("tap SettingButton", "tap BackButton", "tap Don't ask again");
		Assert.Equal(1, PlayerPrefs.GetInt("NeverRate"));
		Do("tap SettingButton", "tap BackButton");
		Assert.False(shown());
	}
}
