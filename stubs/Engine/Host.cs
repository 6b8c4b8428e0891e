// Stand-in for what Unity itself does around the scripts; the only host-side members of the stand-ins.
// The player, the example and the tests drive it: levels in build order and how to build each,
// frames, IMGUI taps, the objects alive, and a reset to a new start.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public static class Host {
		public static string[] levels = new string[0];
		public static Action<string> build;   // creates a level's objects and sets their inspector values
		public const float frameTime = 1 / 30f;

		internal static bool building;
		internal static int frame;
		internal static string pendingLevel;
		internal static List<Routine> routines = new List<Routine>();
		static List<Action> later = new List<Action>();

		public static IEnumerable<GameObject> Objects => GameObject.all.ToArray();

		// a new start of the app: nothing alive, the data folder given
		public static void Reset(string dataPath) {
			foreach (GameObject g in GameObject.all) g.destroyed = true;
			GameObject.all.Clear();
			routines.Clear();
			later.Clear();
			pendingLevel = null;
			Time.timeScale = 1;
			Application.persistentDataPath = dataPath;
			PlayerPrefs.prefs = null;
			FacebookAndroid.Reset();
		}

		public static void LoadLevel(string level) {
			foreach (GameObject g in GameObject.all.Where(g => !g.Kept).ToArray()) {
				g.destroyed = true;
				GameObject.all.Remove(g);
			}
			Application.loadedLevel = Array.IndexOf(levels, level);
			Console.WriteLine("[level] " + level);
			building = true;
			try { build(level); } finally { building = false; }
			WakeAll();
		}

		public static void Run(float seconds) {
			for (float t = 0; t < seconds - frameTime / 2; t += frameTime) Frame();
		}

		public static void Frame() {
			frame++;
			Time.deltaTime = frameTime * Time.timeScale;
			Time.time += Time.deltaTime;
			Action[] due = later.ToArray();
			later.Clear();
			foreach (Action action in due)
				try { action(); } catch (Exception e) { Debug.LogError(e); }
			foreach (MonoBehaviour b in Running().Where(b => !b.started).ToArray()) {
				b.started = true;
				Call(b, "Start");
			}
			foreach (MonoBehaviour b in Running()) Call(b, "Update");
			foreach (Routine r in routines.ToArray())
				if (r.owner.Dead || !r.owner.gameObject.activeInHierarchy) routines.Remove(r);
				else if (r.Due && !r.Step()) routines.Remove(r);
			GUI.drawn.Clear();
			foreach (MonoBehaviour b in Running()) Call(b, "OnGUI");
			GUI.tapped = null;
			if (pendingLevel != null) {
				string level = pendingLevel;
				pendingLevel = null;
				LoadLevel(level);
			}
		}

		// the IMGUI button with that caption answers true in the next frame
		public static void TapGUI(string caption) => GUI.tapped = caption;
		public static IEnumerable<string> Drawn => GUI.drawn.ToArray();

		internal static void Later(Action action) => later.Add(action);

		static MonoBehaviour[] Running() => GameObject.all.Where(g => g.activeInHierarchy)
			.SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => b.enabled && b.awoken).ToArray();

		internal static void WakeAll() {
			foreach (GameObject g in GameObject.all.Where(g => g.activeInHierarchy).ToArray())
				foreach (Component c in g.components.ToArray()) Wake(c);
		}

		internal static void Wake(Component c) {
			if (c.awoken) return;
			c.awoken = true;
			if (c is MonoBehaviour b) Call(b, "Awake");
		}

		// calls a script's method by name as Unity does: without the value when it takes none,
		// as a coroutine when it returns IEnumerator, logging what it throws
		internal static bool Call(MonoBehaviour b, string name, object value = null) {
			MethodInfo m = b.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (m == null) return false;
			try {
				object result = m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { value });
				if (result is IEnumerator routine) b.StartCoroutine(routine);
			} catch (TargetInvocationException e) {
				Debug.LogError(e.InnerException);
			}
			return true;
		}
	}
}
