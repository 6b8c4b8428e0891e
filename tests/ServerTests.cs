/*
 * Runs the social, cloud, leaderboard and push managers on one Managers object, as Example does,
 * against a GameServer that each test starts on a free loopback port. Tests log in or set the
 * Facebook id, start a call with a Callback, and run enough frames for the web request to finish.
 * They then check the callback's arguments, the static results and the printed lines. Post plays
 * another player's device by posting form fields straight to the server.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using Xunit;

// the library's social, cloud and push jobs against a game server stand-in of each test's own
public class ServerTests : Harness {
	readonly HttpListener server;
	readonly string url;
	readonly GameObject managers;

	public ServerTests() {
		// Binding port 0 lets the system pick a free port. The probe is stopped so that the
		// GameServer's HttpListener can take that port.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		url = "http://localhost:" + ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		server = new GameServer().Start(url + "/");
		managers = new GameObject("Managers");
		managers.AddComponent<DataManager>();
		managers.AddComponent<SocialManager>();
		managers.AddComponent<SocialHelper>();
		managers.AddComponent<PushManager>();
		managers.AddComponent<ShareManager>();
		// The server URL is set before the first frame, so the managers' Start already sees this
		// test's server.
		DataManager.app.serverURL = url;
		Host.Frame();
	}

	public override void Dispose() {
		// The listener is closed first, so no request is still being served when the base class
		// deletes the data folder.
		server.Close();
		base.Dispose();
	}

	// what another player's device sends
	void Post(string path, string form) =>
		new HttpClient().PostAsync(url + path, new StringContent(form, null, "application/x-www-form-urlencoded")).Result.EnsureSuccessStatusCode();

	Callback Login() {
		Callback done = new Callback();
		SocialHelper.Login(done);
		// One second is 30 frames, enough for the login, the friends list, the push registration
		// and /user/add.
		Host.Run(1);
		return done;
	}

	Callback Run(System.Action<Callback> call) {
		Callback done = new Callback();
		call(done);
		// 0.2 seconds is 6 frames, enough for one round trip to the loopback server.
		Host.Run(0.2f);
		return done;
	}

	[Fact]
	public void LoginOpensTheSessionReadsMeAndFriendsRegistersPushAndAddsTheUser() {
		Assert.Equal(new object[] { true }, Login().args);
		Assert.Equal("1001", SocialManager.meId);
		Assert.Equal(new object[] { "1002", "1003" }, SocialManager.friendIds.ToArray());
		Assert.Contains("read permissions: email\n[Facebook] publish permissions: publish_actions", Output);
		Assert.Matches("Registered succeeded: APID = [0-9a-f-]{36}", Output);
		Assert.Equal(1, PlayerPrefs.GetInt("PushRegistered"));
		Callback friends = new Callback();
		SocialManager.meAndFriendReady = false;
		SocialManager.GetMeAndFriends(friends);
		// FriendsHandler is private, so it is called by reflection with an offline error and no
		// result. The callback must still fire, with meAndFriendReady set and no friends.
		typeof(SocialManager).GetMethod("FriendsHandler", BindingFlags.Instance | BindingFlags.NonPublic)
			.Invoke(managers.GetComponent<SocialManager>(), new object[] { "The Internet connection appears to be offline.", null });
		Assert.NotNull(friends.args);
		Assert.True(SocialManager.meAndFriendReady);
		Assert.Empty(SocialManager.friendIds);
	}

	[Fact]
	public void LeaderboardsAreBestFirstLimitedAndFriendsOnlyInTheSecond() {
		Login();
		// Scores submitted twice for one id keep the higher one, so this player's board shows 500,
		// not the later 300.
		Post("/leaderboard/submit", "fbid=1002&amount=900");
		Post("/leaderboard/submit", "fbid=2000&amount=1000");
		SocialHelper.SendScore(500);
		SocialHelper.SendScore(300);
		Host.Run(0.2f);
		Run(done => SocialHelper.GetTopWorld(done, 2));
		Assert.Equal(new[] { "2000 1000", "1002 900" }, SocialHelper.topWorld.Select(u => u.id + " " + u.score));
		// A limit of 0 reaches the server as no limit. The friends board holds the two friends and
		// this player, and 1003, with no score, and 2000, not a friend, are left out.
		Run(done => SocialHelper.GetTopFriend(done, 0));
		Assert.Equal(new[] { "1002 900", "1001 500" }, SocialHelper.topFriend.Select(u => u.id + " " + u.score));
	}

	[Fact]
	public void GiftsAreSentOnceADayListedAndAcceptedOnce() {
		Login();
		Assert.Equal(new object[] { true, 0 }, Run(done => SocialHelper.SendGift(done, "1002")).args);
		object[] again = Run(done => SocialHelper.SendGift(done, "1002")).args;
		Assert.False((bool)again[0]);
		// A resend to the same receiver is refused with the seconds left of the day, just under
		// 86400.
		Assert.InRange((int)again[1], 86390, 86400);
		Post("/gift/send", "sender=1003&receiver=1001");
		Run(done => SocialHelper.GetGift(done));
		Assert.Equal("1003", Assert.Single(SocialHelper.gift).sender);
		string id = (string)SocialHelper.gift[0].id;
		object[] accepted = Run(done => SocialHelper.AcceptGift(done, id)).args;
		Assert.True((bool)accepted[0]);
		Assert.Equal("1003", ((IDictionary)accepted[1])["sender"]);
		// An accepted gift cannot be accepted again, and an id that matches no gift fails the same
		// way.
		Assert.False((bool)Run(done => SocialHelper.AcceptGift(done, id)).args[0]);
		Assert.False((bool)Run(done => SocialHelper.AcceptGift(done, "no-gift")).args[0]);
	}

	[Fact]
	public void InviteShowsTheRequestDialogThenSendsAndListsFriendsNotJoined() {
		Login();
		Assert.Equal(new object[] { true, 0 }, Run(done => SocialHelper.SendInvite(done, "1002")).args);
		Assert.Contains("[Facebook] dialog apprequests: app_id=YOUR_APP_KEY, message=I'm playing Coffee Kids, fun and free. Come and join me!, to=1002", Output);
		// The second invite gets 86399, the remaining seconds cut to a whole number just under a
		// day.
		Assert.Equal(new object[] { false, 86399 }, Run(done => SocialHelper.SendInvite(done, "1002")).args);
		Post("/user/add", "fbid=1003");
		Run(done => SocialHelper.GetInvite(done));
		// Once 1003 has joined through /user/add, only 1002 is left to invite.
		Assert.Equal(new[] { "1002" }, SocialHelper.invite.Select(u => u.id));
	}

	[Fact]
	public void CloudSaveUploadsAFirstProfileKeepsAchievementsAndResets() {
		DataManager data = managers.GetComponent<DataManager>();
		// The Facebook id is set directly, without a login, so the cloud calls address this
		// player's rows.
		DataManager.fbId = "1001";
		data.StartCoroutine(data.LoadFromCloud());
		Host.Run(0.2f);
		Assert.True(DataManager.loadedFromCloud);
		// A first load finds no rows, and the reply printed with "num_rows":0 still counts as
		// loaded from the cloud.
		Assert.Contains("\"num_rows\":0", Output);
		DataManager.player.achievements.Add("first_serve");
		data.StartCoroutine(data.SaveToCloud());
		Host.Run(0.2f);
		DataManager.player = new PlayerProfile();
		data.StartCoroutine(data.LoadFromCloud());
		Host.Run(0.2f);
		Assert.Equal(new[] { "first_serve" }, DataManager.player.achievements);
		DataManager.player = new PlayerProfile();
		data.StartCoroutine(data.ResetCloudData());
		Host.Run(0.2f);
		DataManager.player.achievements.Add("stale");
		data.StartCoroutine(data.LoadFromCloud());
		Host.Run(0.2f);
		// After ResetCloudData removes the rows, a load replaces the local profile, so the "stale"
		// achievement is gone.
		Assert.Empty(DataManager.player.achievements);
	}

	[Fact]
	public void FacebookPostsStartGameOnceAchievementShareDialogAndRequest() {
		SocialManager.PostStartGame();
		SocialManager.PostStartGame();
		// Two calls make only one wall post.
		Assert.Single(Output.Split("\n"), l => l.Contains("wall post: I have started playing"));
		Assert.True(SocialManager.PostAchievement(1));
		Assert.Contains("wall post: I have completed Master of Corn achievement.", Output);
		SocialManager.ShowShareDialog();
		// The share dialog prints only after frames have run.
		Host.Run(0.1f);
		Assert.Contains("[Facebook] dialog feed: link=https://www.facebook.com/SamplePage", Output);
		Assert.Equal(new object[] { true }, Run(done => SocialManager.SendRequest("1002", "Play with me", done)).args);
	}

	[Fact]
	public void SharingTweetsInvitesAndOpensThePages() {
		ShareManager.TwitRecommend();
		// The tweet text goes into the query with form encoding: spaces as +, and ', ',' and ! as
		// %27, %2C and %21.
		Assert.Contains("[OpenURL] https://twitter.com/share?text=I%27m+playing+Coffee+Kids%2C+fun+and+free.+Come+and+join+me%21", Output);
		Assert.Equal(new object[] { true }, Run(done => ShareManager.Invite(done)).args);
		Assert.Contains("dialog apprequests: app_id=YOUR_APP_KEY, message=Come and serve coffee with me in Coffee Kids!", Output);
		ShareManager.OpenFacebookURL();
		ShareManager.OpenTwitterURL();
		Assert.Contains("[OpenURL] http://www.games.example/fb-redirect\n[OpenURL] http://www.twitter.com/examplestudio", Output);
	}

	[Fact]
	public void LeaderboardSubmitsAndGetsScoresBestFirst() {
		Leaderboard board = managers.AddComponent<Leaderboard>();
		board.webURL = url + "/api/proengine";
		board.StartCoroutine(board.SubmitScore("1001", "Mali", 700));
		board.StartCoroutine(board.SubmitScore("1002", "Nok", 900));
		board.StartCoroutine(board.SubmitScore("2000", "Pim", 1000));
		Host.Run(0.2f);
		Callback done = new Callback();
		board.StartCoroutine(board.GetScores(2, new List<string> { "1001", "1002" }, done));
		Host.Run(0.2f);
		Assert.NotNull(done.args);
		// The ids list excludes 2000, and the limit of 2 orders the rest best first. Scores come
		// back as strings because the server sends them as text.
		Assert.Equal(new[] { "1002", "1001" }, board.ids);
		Assert.Equal(new[] { "Nok", "Mali" }, board.names);
		Assert.Equal(new[] { "900", "700" }, board.scores);
	}

	[Fact]
	public void PushRegistersTheDeviceAndNotificationsReachElan() {
		PushManager.Register();
		Host.Run(0.2f);
		Assert.Equal(1, PlayerPrefs.GetInt("PushRegistered"));
		PushManager.ScheduleLocalNotification("gift", "Gift", "A gift is waiting", 60);
		// The notification's id is kept in PlayerPrefs under notif_ plus the name, and cancelling
		// by name uses it.
		int id = PlayerPrefs.GetInt("notif_gift");
		Assert.Contains("[ELAN] notification " + id + " in 60 s: Gift: A gift is waiting", Output);
		PushManager.CancelLocalNotification("gift");
		PushManager.CancelAllLocalNotifications();
		Assert.Contains("[ELAN] cancel notification " + id + "\n[ELAN] cancel all notifications", Output);
	}

	[Fact]
	public void AnUnreachableServerEndsGiftsAndScoresInTheirFailureCallbacks() {
		// With the listener closed, every request fails to connect. The checks below show that
		// each call still ends in its callback with a failure value.
		server.Close();
		Login();
		Assert.Equal(new object[] { false, 0 }, Run(done => SocialHelper.SendGift(done, "1002")).args);
		Assert.Equal(new object[] { false, "request error" }, Run(done => SocialHelper.AcceptGift(done, "1")).args);
		Assert.NotNull(Run(done => SocialHelper.GetGift(done)).args);
		Assert.NotNull(Run(done => SocialHelper.GetTopWorld(done, 10)).args);
		Leaderboard board = managers.AddComponent<Leaderboard>();
		board.webURL = url;
		Callback got = new Callback();
		board.StartCoroutine(board.GetScores(10, null, got));
		Host.Run(0.2f);
		Assert.NotNull(got.args);
		// A failed fetch with no id filter still calls back and leaves the ids list empty.
		Assert.Empty(board.ids);
	}
}
