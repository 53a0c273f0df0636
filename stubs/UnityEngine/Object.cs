// Stand-in for the Unity engine: objects, components, the hierarchy, Instantiate, the life cycle
// called by name and coroutines, with only what the game's scripts use. Not the engine itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		[NonSerialized] public string name;

		public static implicit operator bool(Object o)
		{
			// Only a null reference counts as false in this stub, unlike Unity, which also gives
			// false for a destroyed object.
			return o != null;
		}

		/// <summary>Deep-copies the object with its children and components; references inside the copied
		/// tree point at the copies, events and delegates start empty.</summary>
		public static GameObject Instantiate(GameObject original)
		{
			var map = new Dictionary<object, object>();
			var copy = CopyTree(original, map);
			copy.name = original.name + "(Clone)";
			foreach (var pair in map)
			{
				if (pair.Key is Component) CopyFields((Component)pair.Key, (Component)pair.Value, map);
			}
			GameObject.roots.Add(copy);
			if (copy.activeInHierarchy) copy.Activate();
			return copy;
		}

		static GameObject CopyTree(GameObject original, Dictionary<object, object> map)
		{
			var copy = new GameObject(original.name, false);
			copy.active = original.active;
			map[original] = copy;
			map[original.transform] = copy.transform;
			foreach (var c in original.components)
			{
				if (c is Transform) continue;
				var cc = (Component)Activator.CreateInstance(c.GetType(), true);
				cc.gameObject = copy;
				copy.components.Add(cc);
				map[c] = cc;
			}
			foreach (var child in original.transform.children)
			{
				CopyTree(child.gameObject, map).transform.SetParent(copy.transform);
			}
			return copy;
		}

		static void CopyFields(Component from, Component to, Dictionary<object, object> map)
		{
			for (var t = from.GetType(); t != typeof(Object); t = t.BaseType)
			{
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// Private fields without SerializeField are copied here too, unlike Unity,
					// which copies only the fields it serializes. This stub skips just
					// NonSerialized and readonly fields. A UnityEvent also starts with no
					// listeners here, while Unity keeps the listeners saved with the object.
					if ((f.Attributes & (FieldAttributes.NotSerialized | FieldAttributes.InitOnly)) != 0) continue;
					var v = f.GetValue(from);
					object mapped;
					if (v is Delegate) v = null;
					else if (v is Events.UnityEventBase) v = Activator.CreateInstance(v.GetType());
					else if (v is IList && !(v is Array)) v = Activator.CreateInstance(v.GetType(), v);
					else if (v != null && map.TryGetValue(v, out mapped)) v = mapped;
					f.SetValue(to, v);
				}
			}
		}
	}

	public sealed class GameObject : Object
	{
		internal static List<GameObject> roots = new List<GameObject>();
		internal List<Component> components = new List<Component>();
		internal bool active = true;
		readonly RectTransform _transform;

		public GameObject(string name) : this(name, true) { }

		internal GameObject(string name, bool root)
		{
			this.name = name;
			_transform = new RectTransform();
			_transform.gameObject = this;
			components.Add(_transform);
			if (root) roots.Add(this);
		}

		public Transform transform { get { return _transform; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy
		{
			get { return active && (_transform.parent == null || _transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (active == value) return;
			bool was = activeInHierarchy;
			active = value;
			Changed(was);
		}

		/// <summary>Wakes or puts to sleep the behaviours below when the object's activeInHierarchy changed.</summary>
		internal void Changed(bool was)
		{
			if (was && !activeInHierarchy) Deactivate();
			else if (!was && activeInHierarchy) Activate();
		}

		internal void Activate()
		{
			foreach (var b in Behaviours(this, false))
			{
				if (b.gameObject.activeInHierarchy) b.Enable();
			}
		}

		internal void Deactivate()
		{
			foreach (var b in Behaviours(this, true))
			{
				if (!b.gameObject.activeInHierarchy) b.Disable();
			}
		}

		internal static List<MonoBehaviour> Behaviours(GameObject root, bool includeInactive)
		{
			var list = new List<MonoBehaviour>();
			root.Collect(list, includeInactive);
			return list;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			var b = c as MonoBehaviour;
			if (b != null && activeInHierarchy) b.Enable();
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (var c in components)
			{
				if (c is T) return (T)(object)c;
			}
			return default(T);
		}

		public T GetComponentInChildren<T>()
		{
			var all = GetComponentsInChildren<T>(false);
			return all.Length == 0 ? default(T) : all[0];
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			Collect(list, includeInactive);
			return list.ToArray();
		}

		internal void Collect<T>(List<T> list, bool includeInactive)
		{
			foreach (var c in components.ToArray())
			{
				if (c is T) list.Add((T)(object)c);
			}
			foreach (var child in _transform.children.ToArray())
			{
				if (includeInactive || child.gameObject.active) child.gameObject.Collect(list, includeInactive);
			}
		}

		public static GameObject Instantiate(GameObject original, Transform parent)
		{
			var copy = Instantiate(original);
			copy.transform.SetParent(parent);
			return copy;
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject gameObject_;

		public GameObject gameObject { get { return gameObject_; } internal set { gameObject_ = value; } }
		public Transform transform { get { return gameObject_.transform; } }
		public new string name { get { return gameObject_.name; } set { gameObject_.name = value; } }
		public T GetComponent<T>() { return gameObject_.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return gameObject_.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject_.GetComponentsInChildren<T>(includeInactive); }
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] bool awoken, live;
		[NonSerialized] internal bool started;
		[NonSerialized] internal List<Coroutine> coroutines = new List<Coroutine>();
		static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

		internal bool Live { get { return live; } }

		/// <summary>Calls a life-cycle method by name on its most derived declaration, as the engine does.</summary>
		internal void Call(string method, params object[] args)
		{
			var key = GetType().FullName + "." + method;
			MethodInfo m;
			if (!methods.TryGetValue(key, out m))
			{
				for (var t = GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				}
				methods[key] = m;
			}
			try
			{
				// A life-cycle method declared as IEnumerator is only invoked here, which runs
				// none of its body, unlike Unity, which runs it as a coroutine.
				if (m != null) m.Invoke(this, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError(e.InnerException);
			}
		}

		internal void Enable()
		{
			if (live) return;
			if (!awoken)
			{
				awoken = true;
				Call("Awake");
			}
			live = true;
			Call("OnEnable");
		}

		internal void Disable()
		{
			if (!live) return;
			live = false;
			coroutines.Clear();
			Call("OnDisable");
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var c = new Coroutine(routine);
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because " + name + " is inactive");
				return c;
			}
			coroutines.Add(c);
			c.Step();
			return c;
		}

		public void StopCoroutine(IEnumerator routine)
		{
			coroutines.RemoveAll(c => c.routine == routine);
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null) coroutines.Remove(routine);
		}

		internal void StepCoroutines()
		{
			foreach (var c in coroutines.ToArray())
			{
				if (!live) return;
				if (coroutines.Contains(c) && c.Ready()) c.Step();
			}
			coroutines.RemoveAll(c => c.done);
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal IEnumerator routine;
		internal bool done;
		object waiting;
		float waitLeft;

		internal Coroutine(IEnumerator routine) { this.routine = routine; }

		internal bool Ready()
		{
			var c = waiting as Coroutine;
			if (c != null) return c.done;
			if (waiting is WaitForSeconds) return (waitLeft -= Time.deltaTime) <= 0.0001f;
			return true;
		}

		internal void Step()
		{
			try
			{
				done = !routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogError(e);
				done = true;
			}
			if (done) return;
			waiting = routine.Current;
			var w = waiting as WaitForSeconds;
			if (w != null) waitLeft = w.seconds;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	public class ExecuteInEditMode : Attribute { }
	/// <summary>
	/// Both attributes keep nothing here, so AddComponent adds no required component, unlike Unity,
	/// which adds it.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute { public RequireComponent(Type type) { } }
}
