/*
 * Drives the library's managers one at a time on bare objects, each on a fresh start from Harness.
 * The checks cover configs, the profile file, achievements, texts, daily rewards, credit
 * purchases, ads and Flurry events. Results are read from static fields, PlayerPrefs, files under
 * the test's data folder and the printed lines.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class LibraryTests : Harness {
	[Fact]
	public void DataManagerLoadsTheConfigsAtAwake() {
		Add<DataManager>("Helper");
		Assert.Equal("http://localhost:5080", DataManager.app.serverURL);
		Assert.Equal(25, DataManager.iap.items[1].Credit);
		Assert.Contains(DataManager.share.objects, o => o.ID == "score" && o.Description.Contains("[score]"));
	}

	[Fact]
	public void ProfileComesFromTheTemplateIsSavedReadBackAndReset() {
		Add<DataManager>("Helper");
		string file = Path.Combine(dataPath, "Data", "playerprofile.xml");
		DataManager.LoadProfile();
		Assert.Empty(DataManager.player.achievements);
		DataManager.player.achievements.Add("first_serve");
		DataManager.SaveProfile();
		Assert.Contains("first_serve", File.ReadAllText(file));
		DataManager.player = new PlayerProfile();
		DataManager.LoadProfile();
		Assert.Equal(new[] { "first_serve" }, DataManager.player.achievements);
		DataManager.ResetProfile();
		Assert.False(File.Exists(file));
		DataManager.LoadProfile();
		Assert.Empty(DataManager.player.achievements);
	}

	[Fact]
	public void PostAchievementUnlocksSavesAndShowsTheFeedDialog() {
		Add<DataManager>("Helper");
		Add<ShareManager>("Helper");
		// The frame runs Start on both managers before the achievement is posted.
		Host.Frame();
		Assert.False(ShareManager.isAchievementUnlocked("first_serve"));
		ShareManager.PostAchievement("first_serve", 100);
		Assert.True(ShareManager.isAchievementUnlocked("first_serve"));
		Assert.Contains("first_serve", File.ReadAllText(Path.Combine(dataPath, "Data", "playerprofile.xml")));
		Assert.Contains("[Facebook] dialog feed: link=http://www.games.example/coffeekids", Output);
		Assert.Contains("description=I served my first customer in Coffee Kids!", Output);
		// A second frame runs whatever the post queued, and the output must then hold no "Error".
		Host.Frame();
		Assert.DoesNotContain("Error", Output);
	}

	[Fact]
	public void TextManagerGivesTheTextInEnglishAndThai() {
		TextManager.Init();
		Assert.Equal("Play", TextManager.GetText("play"));
		TextManager.currentLang = "TH";
		Assert.Equal("คะแนน", TextManager.GetText("score"));
		// TextManager's language is static and Host.Reset does not clear it, so it is put back for
		// the later tests.
		TextManager.currentLang = "EN";
	}

	[Fact]
	public void DailyRewardCountsDaysFromNineUtcAndStartsAgainAfterAMissedDay() {
		// hour is whole hours since the Unix epoch, the unit that NextDaily is set in below; next
		// is 09:00 UTC tomorrow.
		int hour = (int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalHours;
		DateTime next = DateTime.UtcNow.Date.AddDays(1).AddHours(9);
		Assert.Equal(1, RewardManager.GetDailyReward());
		int delay = (int)(next - DateTime.UtcNow).TotalSeconds;
		// The notification delay may be one second more than the one computed here, if a second
		// boundary passes between the two readings.
		Assert.Matches("notification \\d+ in (" + delay + "|" + (delay + 1) + ") s: Daily Reward", Output);
		int first = PlayerPrefs.GetInt("notif_daily");
		// A second claim on the same day returns 0.
		Assert.Equal(0, RewardManager.GetDailyReward());
		PlayerPrefs.SetInt("NextDaily", hour);
		// Setting NextDaily to the current hour makes the next day due, so the claim gives day 2
		// and replaces the scheduled notification with a new id.
		Assert.Equal(2, RewardManager.GetDailyReward());
		Assert.Contains("cancel notification " + first, Output);
		Assert.NotEqual(first, PlayerPrefs.GetInt("notif_daily"));
		// A NextDaily a day in the past counts as a missed day, and the streak starts again at 1.
		PlayerPrefs.SetInt("NextDaily", hour - 24);
		Assert.Equal(1, RewardManager.GetDailyReward());
	}

	[Fact]
	public void PurchaseTakesTheCreditPriceOrFailsWithoutEnough() {
		Add<DataManager>("Helper");
		Add<IAPManager>("Helper");
		IAPManager.tapjoyPoint = 7;
		Host.Frame();
		Host.Frame();
		// The two frames reset the starting credit of 7 to 0.
		Assert.Equal(0, IAPManager.tapjoyPoint);
		Callback ok = new Callback(), fail = new Callback();
		IAPManager.Purchase(1, 2, ok, fail);
		Assert.Equal(new object[] { "Not enough credit" }, fail.args);
		IAPManager.tapjoyPoint = 60;
		// Item 1 costs 25 credits, as the config test shows, so 2 of them take 50 and leave 60 -
		// 50 = 10.
		IAPManager.Purchase(1, 2, ok, fail);
		Assert.Equal(new object[] { 1, 2 }, ok.args);
		Assert.Equal(10, IAPManager.tapjoyPoint);
	}

	[Fact]
	public void AdsShowTheBannerBySizeUnlessRemovedAndTheInterstitialFromChartboostThenAdMob() {
		AdController ad = Add<AdController>("Ad");
		Add<AdManager>("Ad");
		Host.Frame();
		ad.ShowFullScreen();
		ad.ShowFullScreen();
		// Two interstitials in a row come from Chartboost first and then from AdMob.
		Assert.Matches(@"\[Chartboost\] full-screen ad\n\[AdMob\] full-screen ad", Output);
		ad.ShowBanner();
		Screen.SetResolution(1280, 720, true);
		ad.ShowBanner();
		Screen.SetResolution(800, 480, true);
		PlayerPrefs.SetInt("RemoveAd", 1);
		ad.ShowBanner();
		ad.HideBanner();
		// 1280 by 720 picks the IAB_LEADERBOARD banner. With RemoveAd set, the third ShowBanner
		// prints nothing between the second ShowAd and HideAd.
		Assert.Contains("[AdMob] banner BANNER at BOTTOM_CENTER\nShowAd\n[AdMob] banner IAB_LEADERBOARD at BOTTOM_CENTER\nShowAd\nHideAd\n[AdMob] banner removed", Output);
	}

	[Fact]
	public void StatManagerReachesFlurry() {
		StatManager.StartSession();
		StatManager.LogEvent("GameOver");
		StatManager.EndSession();
		Assert.Contains("[Flurry] session started\n[Flurry] event GameOver\n[Flurry] session ended", Output);
	}
}
