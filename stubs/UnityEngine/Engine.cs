// Stand-in for the Unity engine: input set by the host each frame, time, screen, application, log,
// audio and a real synchronous HTTP WWW. Only what the game's scripts use. Not the engine itself.
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace UnityEngine
{
	public enum KeyCode { None, A, S, D, Escape }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum RuntimePlatform { LinuxPlayer, Android }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input
	{
		internal static HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		internal static bool mouseHeld, mouseDown, mouseUp;
		public static Vector3 mousePosition;
		public static Vector3 acceleration;
		public static bool simulateMouseWithTouches;
		/// <summary>
		/// Always empty here, and touchCount is always 0, unlike Unity, which reports the fingers
		/// on the device.
		/// </summary>
		public static Touch[] touches { get { return new Touch[0]; } }
		public static int touchCount { get { return 0; } }
		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
		public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }
	}

	public static class Time
	{
		/// <summary>
		/// A fixed 1/60 second that only a caller can change, unlike Unity, which sets it from each
		/// frame's measured time.
		/// </summary>
		public static float deltaTime = 1f / 60;
	}

	public static class Screen
	{
		public static int width = 480, height = 800;

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
		}
	}

	public static class Application
	{
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static bool isMobilePlatform { get { return false; } }
		public static int targetFrameRate;
		/// <summary>
		/// The working directory here, whereas Unity gives a per-application folder for saved data.
		/// </summary>
		public static string persistentDataPath { get { return Environment.CurrentDirectory; } }
		/// <summary>
		/// Only prints the address to standard output, whereas Unity opens it with the system's
		/// browser or handler.
		/// </summary>
		public static void OpenURL(string url) { Console.Out.WriteLine("OpenURL " + url); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.Error.WriteLine(message); }
		public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
		public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
	}

	public static class Resources
	{
		/// <summary>The stand-in loads no assets, so there is nothing to free.</summary>
		public static void UnloadUnusedAssets() { }
	}

	public class AudioClip : Object
	{
		public AudioClip(string name) { this.name = name; }
	}

	public class AudioSource : Behaviour
	{
		public float volume = 1;
		public void PlayOneShot(AudioClip clip) { Console.Error.WriteLine("PlayOneShot " + (clip ? clip.name : "null")); }
	}

	public class Collider2D : Behaviour { }
	public class Collision2D { }

	public class WWWForm
	{
		internal List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
		public void AddField(string fieldName, int value) { AddField(fieldName, value.ToString()); }
	}

	/// <summary>A real HTTP GET, or form POST, done at once: a coroutine that yields it resumes next frame.</summary>
	public class WWW
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		public string text = string.Empty;
		public string error;

		public WWW(string url) : this(url, null) { }

		public WWW(string url, WWWForm form)
		{
			try
			{
				var answer = form == null ? client.GetAsync(url).Result
					: client.PostAsync(url, new FormUrlEncodedContent(form.fields)).Result;
				text = answer.Content.ReadAsStringAsync().Result;
				if (!answer.IsSuccessStatusCode) error = (int)answer.StatusCode + " " + answer.ReasonPhrase;
			}
			catch (Exception e)
			{
				error = (e.InnerException ?? e).Message;
			}
		}
	}
}
