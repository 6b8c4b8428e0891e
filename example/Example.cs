// The 001_Assets library as a caller uses it: the managers on one object as a scene has them, frames
// run by the host, a Facebook login, a score on the leaderboards, and the profile through the cloud.
// Start the game server first: dotnet run --project stubs/GameServer
using System;
using System.Linq;
using Boo.Lang;
using UnityEngine;

public static class Example {
	class Callback : ICallable {
		readonly Action<object[]> action;
		public Callback(Action<object[]> action) { this.action = action; }
		public object Call(object[] args) { action(args); return null; }
	}

	public static void Main() {
		GameObject managers = new GameObject("Managers");
		DataManager data = managers.AddComponent<DataManager>();
		managers.AddComponent<SocialManager>();
		managers.AddComponent<SocialHelper>();
		managers.AddComponent<PushManager>();
		managers.AddComponent<ShareManager>();
		Host.Run(0.1f);

		SocialHelper.Login(new Callback(args => Console.WriteLine("logged in: " + args[0] + " as " + SocialManager.meName
			+ " (" + SocialManager.meId + "), friends " + string.Join(", ", SocialManager.friendNames.ToArray()))));
		Host.Run(1);

		SocialHelper.SendScore(1200);
		Host.Run(0.1f);
		SocialHelper.GetTopWorld(new Callback(args => Print("world", SocialHelper.topWorld)), 10);
		SocialHelper.GetTopFriend(new Callback(args => Print("friends", SocialHelper.topFriend)), 10);
		Host.Run(0.1f);

		DataManager.LoadProfile();
		DataManager.player.achievements.Add("first_serve");
		data.StartCoroutine(data.SaveToCloud());
		Host.Run(0.1f);
		DataManager.player = new PlayerProfile();
		data.StartCoroutine(data.LoadFromCloud());
		Host.Run(0.1f);
		Console.WriteLine("loaded from the cloud: " + DataManager.loadedFromCloud + ", achievements: " + string.Join(", ", DataManager.player.achievements));
	}

	static void Print(string board, System.Collections.Generic.List<UserInfo> users) {
		Console.WriteLine("top " + board + ":");
		foreach (UserInfo user in users) Console.WriteLine("  " + user.id + " " + user.score);
	}
}
