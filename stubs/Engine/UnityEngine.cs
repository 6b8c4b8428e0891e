// Stand-in for UnityEngine's object model and player loop: objects, components, the lifecycle
// (Awake, Start, Update, OnGUI), coroutines, SendMessage, level loading and time.
// The host's side of it (levels, frames, taps) is in Host.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	/// <summary>
	/// Imitates Unity's objects, components and coroutines; a destroyed object, or a component
	/// whose GameObject is gone, compares equal to null, and each coroutine runs to its first yield
	/// at once and then resumes through Host.
	/// </summary>
	public class Object {
		public string name;
		internal bool destroyed;

		internal virtual bool Dead => destroyed;

		public static void DontDestroyOnLoad(Object target) {
			(target as GameObject ?? ((Component)target).gameObject).kept = true;
		}

		// as in Unity, a destroyed object compares equal to null
		public static bool operator ==(Object a, Object b) {
			bool aDead = ReferenceEquals(a, null) || a.Dead, bDead = ReferenceEquals(b, null) || b.Dead;
			return aDead && bDead || ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object other) => base.Equals(other);
		public override int GetHashCode() => base.GetHashCode();
		/// <summary>
		/// Gives only the name, unlike Unity, which also appends the type in parentheses.
		/// </summary>
		public override string ToString() => name;
	}

	public sealed class GameObject : Object {
		internal static List<GameObject> all = new List<GameObject>();
		internal readonly List<Component> components = new List<Component>();
		internal bool kept;
		bool active = true;

		public GameObject(string name) {
			this.name = name;
			AddComponent<Transform>();
			all.Add(this);
		}

		public Transform transform => (Transform)components[0];
		public bool activeSelf => active;
		public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		internal bool Kept => kept || transform.parent != null && transform.parent.gameObject.Kept;

		public void SetActive(bool value) {
			active = value;
			if (value && !Host.building) Host.WakeAll();
		}

		public T AddComponent<T>() where T : Component, new() {
			T component = new T();
			component.gameObject = this;
			components.Add(component);
			if (!Host.building && activeInHierarchy) Host.Wake(component);
			return component;
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

		public static GameObject Find(string name) => all.FirstOrDefault(g => g.name == name && g.activeInHierarchy);

		// calls the method of that name on every component; an IEnumerator one runs as a coroutine
		public void SendMessage(string methodName, object value = null) {
			bool received = false;
			foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToArray())
				received |= Host.Call(behaviour, methodName, value);
			if (!received) Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
		}
	}

	public class Component : Object {
		public GameObject gameObject;
		internal bool awoken;

		internal override bool Dead => destroyed || gameObject == null;
		public Transform transform => gameObject.transform;
		public AudioSource audio => GetComponent<AudioSource>();
		public T GetComponent<T>() => gameObject.GetComponent<T>();
	}

	public class Transform : Component {
		public Transform parent;
		public Vector3 localPosition;
		public Vector3 localScale = new Vector3(1, 1, 1);
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool started;

		/// <summary>
		/// Returns nothing, unlike Unity, which returns a Coroutine handle that StopCoroutine can
		/// take.
		/// </summary>
		public void StartCoroutine(IEnumerator routine) {
			Routine r = new Routine { owner = this, body = routine };
			if (r.Step()) Host.routines.Add(r);
		}
	}

	class Routine {
		public MonoBehaviour owner;
		public IEnumerator body;
		int frame;
		float until;

		// runs to the next yield; false once finished
		public bool Step() {
			try {
				if (!body.MoveNext()) return false;
			} catch (Exception e) {
				Debug.LogError(e);
				return false;
			}
			frame = Host.frame;
			until = body.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
			return true;
		}

		public bool Due => Host.frame > frame && Time.time >= until;
	}

	public class WaitForSeconds {
		public readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute { }

	public static class Time {
		public static float timeScale = 1;
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
	}

	public static class Debug {
		public static void Log(object message) => Console.WriteLine(message);
		public static void LogError(object message) => Console.WriteLine("Error: " + message);
	}

	public static class Random {
		static readonly System.Random random = new System.Random();
		public static int Range(int min, int max) => random.Next(min, max);
		/// <summary>
		/// Max is never returned here because NextDouble stays below one, unlike Unity's float
		/// Range, which includes max.
		/// </summary>
		public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
	}

	public static class Mathf {
		public static float Floor(float f) => (float)Math.Floor(f);
	}

	public static class Screen {
		public static int width { get; private set; } = 800;
		public static int height { get; private set; } = 480;

		/// <summary>
		/// The fullscreen argument is ignored, unlike Unity, which applies it.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen) {
			Screen.width = width;
			Screen.height = height;
		}
	}

	public struct Vector2 {
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
	}

	public struct Rect {
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}
}
