// Stand-in for the Unity engine's player loop: runs frames and reads one typed command a line
// (click, type, tap, drag, key, shake, wait, screen, quit). Not the engine itself: it draws nothing
// and prints what a player would see on `screen`.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine
{
	public static class Player
	{
		const int MoveFrames = 5;

		/// <summary>Runs one frame: Start where due, Update, then the coroutines; then clears the one-frame input.</summary>
		public static void Frame()
		{
			var all = new List<MonoBehaviour>();
			foreach (var root in GameObject.roots.ToArray())
			{
				if (root.activeInHierarchy) root.Collect(all, false);
			}
			foreach (var b in all)
			{
				if (b.Live && b.enabled && !b.started)
				{
					b.started = true;
					b.Call("Start");
				}
			}
			foreach (var b in all)
			{
				if (b.Live && b.enabled) b.Call("Update");
			}
			foreach (var b in all) b.StepCoroutines();
			Input.down.Clear();
			Input.up.Clear();
			Input.mouseDown = Input.mouseUp = false;
			Input.acceleration = Vector3.zero;
		}

		static void Frames(float seconds)
		{
			for (int i = 0; i < Math.Round(seconds / Time.deltaTime); i++) Frame();
		}

		/// <summary>Reads commands until quit or the end of input, then calls OnApplicationQuit.</summary>
		public static void Run(TextReader input)
		{
			string line;
			while ((line = input.ReadLine()) != null && line.Trim() != "quit")
			{
				Execute(line);
			}
			Quit();
		}

		public static void Quit()
		{
			foreach (var root in GameObject.roots.ToArray())
			{
				foreach (var b in GameObject.Behaviours(root, false)) if (b.Live) b.Call("OnApplicationQuit");
			}
		}

		/// <summary>Carries out one typed command and the frames it needs, then one frame more.</summary>
		public static void Execute(string line)
		{
			var words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) return;
			var n = words.Skip(1).Select(w => { float f; float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out f); return f; }).ToArray();
			try
			{
				Command(words, n);
			}
			catch (Exception e)
			{
				Debug.LogError(e);
			}
			Frame();
		}

		static void Command(string[] words, float[] n)
		{
			switch (words[0])
			{
				case "click":
					var label = string.Join(" ", words.Skip(1));
					var button = Find<Button>(label, true);
					if (!button) Console.Out.WriteLine("no visible button " + label);
					else if (Covered(button)) Console.Out.WriteLine("button " + label + " is covered");
					else button.onClick.Invoke();
					break;
				case "type":
					var field = Find<InputField>(words.Length > 1 ? words[1] : "", false);
					if (field && Covered(field)) Console.Out.WriteLine("input field " + words[1] + " is covered");
					else if (field)
					{
						field.text = string.Join(" ", words.Skip(2));
						field.onEndEdit.Invoke(field.text);
					}
					else Console.Out.WriteLine("no visible input field " + (words.Length > 1 ? words[1] : ""));
					break;
				case "tap":
				case "drag":
					if (n.Length < 2) break;
					Mouse(true, true, n[0], n[1]);
					for (int p = 2; p + 1 < n.Length; p += 2)
					{
						for (int f = 1; f <= MoveFrames; f++)
						{
							Mouse(false, true, n[p - 2] + (n[p] - n[p - 2]) * f / MoveFrames, n[p - 1] + (n[p + 1] - n[p - 1]) * f / MoveFrames);
						}
					}
					Input.mouseUp = true;
					Mouse(false, false, n[n.Length - 2 - n.Length % 2], n[n.Length - 1 - n.Length % 2]);
					break;
				case "key":
					KeyCode key;
					if (words.Length < 2 || !Enum.TryParse(words[1], out key)) break;
					Input.down.Add(key);
					Input.held.Add(key);
					Frame();
					Input.held.Remove(key);
					Input.up.Add(key);
					Frame();
					break;
				case "shake":
					Input.acceleration = new Vector3(0, 2, 0);
					Frame();
					break;
				case "wait":
					Frames(n.Length > 0 ? n[0] : 0);
					break;
				case "screen":
					PrintScreen(Console.Out);
					break;
				default:
					Console.Out.WriteLine("unknown command " + words[0]);
					break;
			}
		}

		static void Mouse(bool press, bool hold, float x, float y)
		{
			Input.mouseDown = press;
			Input.mouseHeld = hold;
			Input.mousePosition = new Vector3(x, y, 0);
			Frame();
		}

		/// <summary>Active in the hierarchy and no zero x or y scale on the way up to the root.</summary>
		public static bool Visible(GameObject go)
		{
			if (!go.activeInHierarchy) return false;
			for (var t = go.transform; t != null; t = t.parent)
			{
				if (t.localScale.x == 0 || t.localScale.y == 0) return false;
			}
			return true;
		}

		/// <summary>The first visible T named NAME (or, with labels, showing NAME in its own or a child text);
		/// PARENT/NAME asks for an ancestor named PARENT too.</summary>
		static T Find<T>(string path, bool labels) where T : Component
		{
			var parts = path.Split('/');
			var name = parts[parts.Length - 1];
			foreach (var root in GameObject.roots.ToArray())
			{
				foreach (var c in root.GetComponentsInChildren<T>())
				{
					if (!Visible(c.gameObject)) continue;
					if (c.name != name && !(labels && c.GetComponentsInChildren<Text>(true).Any(t => t.text == name))) continue;
					if (parts.Length > 1 && !Ancestors(c.transform).Any(a => a.name == parts[0])) continue;
					return c;
				}
			}
			return null;
		}

		/// <summary>As the engine's pointer meets it: a visible image drawn after the control (later in
		/// hierarchy order, and not inside it) spans the control's position.</summary>
		static bool Covered(Component control)
		{
			var p = control.transform.position;
			bool after = false;
			foreach (var root in GameObject.roots.ToArray())
			{
				foreach (RectTransform t in root.GetComponentsInChildren<Transform>())
				{
					if (t == control.transform)
					{
						after = true;
						continue;
					}
					if (!after || !t.GetComponent<Image>() || !Visible(t.gameObject) || Ancestors(t).Contains(control.transform)) continue;
					var q = t.position;
					if (Math.Abs(p.x - q.x) <= t.sizeDelta.x / 2 && Math.Abs(p.y - q.y) <= t.sizeDelta.y / 2) return true;
				}
			}
			return false;
		}

		static IEnumerable<Transform> Ancestors(Transform t)
		{
			for (t = t.parent; t != null; t = t.parent) yield return t;
		}

		/// <summary>Prints each visible object with a Text, Button or Image: its name, position and text.</summary>
		public static void PrintScreen(TextWriter output)
		{
			foreach (var root in GameObject.roots.ToArray())
			{
				foreach (var t in root.GetComponentsInChildren<Transform>())
				{
					var go = t.gameObject;
					var text = go.GetComponent<Text>();
					var field = go.GetComponent<InputField>();
					if (!Visible(go) || !(text || field || go.GetComponent<Button>() || go.GetComponent<Image>())) continue;
					var p = t.position;
					var shown = text ? text.text : field ? field.text : null;
					output.WriteLine("{0}{1} ({2:F0}, {3:F0}){4}", new string(' ', 2 * Ancestors(t).Count()), go.name, p.x, p.y,
						shown == null ? "" : " " + shown.Replace("\n", "\\n"));
				}
			}
		}
	}
}
