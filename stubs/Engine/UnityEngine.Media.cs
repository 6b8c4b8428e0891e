// Stand-in for UnityEngine's audio, animation and IMGUI: they keep their state and print one line
// when something plays; art and sound are blank placeholders named after what they show or play.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class AudioClip : Object { }

	public class Texture : Object { }

	public class Texture2D : Texture { }

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public bool isPlaying { get; private set; }

		public void Play() {
			isPlaying = true;
			Console.WriteLine("[sound] " + gameObject.name + " plays " + clip);
		}

		public void Stop() {
			isPlaying = false;
			Console.WriteLine("[sound] " + gameObject.name + " stops " + clip);
		}

		public void PlayOneShot(AudioClip clip) => Console.WriteLine("[sound] " + clip);
	}

	public class Animator : Behaviour {
		public float speed = 1;
		public string state;

		public void SetTrigger(string name) => Console.WriteLine("[animation] " + gameObject.name + " " + name);

		public void Play(string stateName, int layer = -1, float normalizedTime = 0) {
			state = stateName;
			Console.WriteLine("[animation] " + gameObject.name + " plays " + stateName);
		}
	}

	public class GUIStyle { }

	public static class GUI {
		internal static List<string> drawn = new List<string>();
		internal static string tapped;

		public static void DrawTexture(Rect position, Texture image) => drawn.Add("texture " + image);
		public static void Label(Rect position, string text, GUIStyle style) => drawn.Add("label " + text);

		public static bool Button(Rect position, string text, GUIStyle style) {
			drawn.Add("button " + text);
			return text == tapped;
		}
	}
}
