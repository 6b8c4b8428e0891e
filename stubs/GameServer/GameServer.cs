// Stand-in for the game's HTTP server, in memory, on loopback: the paths that the 001_Assets scripts
// post to, with form fields as they send them and JSON answers in the shapes they read. Leaderboard's
// own web service is served under /api/proengine. Nothing sends user names here, so those stay empty.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

/// <summary>
/// Keeps every player's state in memory and answers each posted form body by its path, under one
/// lock, with a JSON object holding a status and, when there is any, data. An unknown path gets 404
/// with status failed. Scores keep each id's best. A gift or invite from one sender to one receiver
/// is refused for a day. A limit that is missing or not positive means no limit.
/// </summary>
public class GameServer {
	class Gift {
		public string id, sender, receiver;
		public bool accepted;
	}

	readonly HashSet<string> users = new HashSet<string>();
	readonly Dictionary<string, string> devices = new Dictionary<string, string>();
	readonly Dictionary<string, int> best = new Dictionary<string, int>();
	readonly Dictionary<string, int> webBest = new Dictionary<string, int>();
	readonly Dictionary<string, string> webNames = new Dictionary<string, string>();
	readonly Dictionary<string, DateTime> sent = new Dictionary<string, DateTime>();
	readonly List<Gift> gifts = new List<Gift>();
	readonly Dictionary<string, string[]> storage = new Dictionary<string, string[]>();

	// the URL that appconfig.xml names, or the one given
	public static void Main(string[] args) {
		string url = args.Length > 0 ? args[0] : "http://localhost:5080/";
		new GameServer().Start(url);
		Console.WriteLine("game server at " + url);
		Thread.Sleep(Timeout.Infinite);
	}

	public HttpListener Start(string prefix) {
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add(prefix);
		listener.Start();
		Task.Run(async () => {
			while (listener.IsListening) Serve(await listener.GetContextAsync());
		});
		return listener;
	}

	void Serve(HttpListenerContext context) {
		NameValueCollection form = HttpUtility.ParseQueryString(new StreamReader(context.Request.InputStream).ReadToEnd());
		object answer;
		lock (users) answer = Answer(context.Request.Url.AbsolutePath, form);
		if (answer == null) context.Response.StatusCode = 404;
		context.Response.ContentType = "application/json";
		context.Response.OutputStream.Write(JsonSerializer.SerializeToUtf8Bytes(answer ?? Status("failed")));
		context.Response.Close();
	}

	object Answer(string path, NameValueCollection form) {
		string fbid = form["fbid"], sender = form["sender"], receiver = form["receiver"];
		string[] friends = form.GetValues("friends[]");
		int limit = int.TryParse(form["limit"], out int l) && l > 0 ? l : int.MaxValue;
		switch (path) {
			case "/user/add":
				users.Add(fbid);
				return Status("succeeded");
			case "/usage/add":
				devices[fbid] = form["os"] + " " + form["apid"];
				return Status("succeeded");
			case "/leaderboard/submit":
				Keep(best, fbid, int.Parse(form["amount"]));
				return Status("succeeded");
			case "/leaderboard/get":
				return Status("succeeded", Top(best, friends?.Append(fbid), limit)
					.Select(p => new { id = p.Key, first_name = "", last_name = "", amount = p.Value + "" }));
			case "/invite/get":
				return Status("succeeded", (friends ?? new string[0]).Where(f => !users.Contains(f)).Take(limit)
					.Select(f => new { uid = f, first_name = "", last_name = "" }));
			case "/gift/send":
			case "/invite/send":
				string key = path + " " + sender + " " + receiver;
				if (sent.TryGetValue(key, out DateTime at) && DateTime.UtcNow < at.AddDays(1))
					return Status("waiting", (int)(at.AddDays(1) - DateTime.UtcNow).TotalSeconds);
				sent[key] = DateTime.UtcNow;
				if (path == "/gift/send") gifts.Add(new Gift { id = gifts.Count + 1 + "", sender = sender, receiver = receiver });
				return Status("succeeded");
			case "/gift/get":
				return Status("succeeded", gifts.Where(g => g.receiver == fbid && !g.accepted).Select(g => new { g.id, g.sender }));
			case "/gift/accept":
				Gift gift = gifts.FirstOrDefault(g => g.id == form["id"] && !g.accepted);
				if (gift == null) return Status("failed");
				gift.accepted = true;
				return Status("succeeded", new { detail = new { gift.id, gift.sender, gift.receiver } });
			case "/storage/load":
				string[] profiles = storage.GetValueOrDefault(fbid, new string[0]);
				Dictionary<string, object> loaded = Status("succeeded", profiles);
				loaded["num_rows"] = profiles.Length;
				return loaded;
			case "/storage/save":
				storage[fbid] = form.GetValues("profiles[]") ?? new string[0];
				return Status("succeeded");
			case "/storage/remove":
				storage.Remove(fbid);
				return Status("succeeded");
			case "/api/proengine/submitscore":
				Keep(webBest, fbid, int.Parse(form["score"]));
				webNames[fbid] = form["name"];
				return Status("succeeded");
			case "/api/proengine/getscore":
				return Status("succeeded", Top(webBest, form.GetValues("fbid[]"), limit)
					.Select(p => new { fbid = p.Key, name = webNames[p.Key], score = p.Value + "" }));
			default:
				return null;
		}
	}

	static Dictionary<string, object> Status(string status, object data = null) {
		Dictionary<string, object> answer = new Dictionary<string, object> { ["status"] = status };
		if (data != null) answer["data"] = data;
		return answer;
	}

	static void Keep(Dictionary<string, int> scores, string fbid, int score) =>
		scores[fbid] = scores.TryGetValue(fbid, out int old) ? Math.Max(old, score) : score;

	// best first, only the ids given when any are, at most limit
	static IEnumerable<KeyValuePair<string, int>> Top(Dictionary<string, int> scores, IEnumerable<string> only, int limit) =>
		scores.Where(p => only == null || only.Contains(p.Key)).OrderByDescending(p => p.Value).Take(limit);
}
