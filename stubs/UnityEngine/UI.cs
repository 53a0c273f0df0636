// Stand-in for the Unity engine's UI, events and event system, with only the members the game's
// scripts use. It draws nothing, so no raycast ever finds a target. Not the engine itself.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase { }

	public class UnityEvent : UnityEventBase
	{
		List<UnityAction> listeners = new List<UnityAction>();
		public void AddListener(UnityAction call) { listeners.Add(call); }
		public void RemoveAllListeners() { listeners.Clear(); }
		public void Invoke() { foreach (var l in listeners.ToArray()) l(); }
	}

	public class UnityEvent<T0> : UnityEventBase
	{
		List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
		public void RemoveAllListeners() { listeners.Clear(); }
		public void Invoke(T0 arg0) { foreach (var l in listeners.ToArray()) l(arg0); }
	}
}

namespace UnityEngine.EventSystems
{
	public class EventSystem : MonoBehaviour
	{
		public static EventSystem current;
	}

	public class PointerEventData
	{
		public Vector2 position, pressPosition;
		public PointerEventData(EventSystem eventSystem) { }
	}

	public struct RaycastResult
	{
		public GameObject gameObject;
	}
}

namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		public Color color = Color.white;
		public RectTransform rectTransform { get { return (RectTransform)transform; } }
	}

	public class Text : Graphic
	{
		public string text = string.Empty;
	}

	public class Image : Graphic { }

	public struct ColorBlock
	{
		public Color disabledColor;
	}

	public class Selectable : MonoBehaviour
	{
		public ColorBlock colors;
	}

	public class Button : Selectable
	{
		public Events.UnityEvent onClick = new Events.UnityEvent();
	}

	public class InputField : Selectable
	{
		public string text = string.Empty;
		public Events.UnityEvent<string> onEndEdit = new Events.UnityEvent<string>();
	}

	public class Slider : Selectable
	{
		float _value;
		/// <summary>
		/// Clamped to 0..1 here, Unity's default range, and this stub has no minValue or maxValue
		/// to widen it.
		/// </summary>
		public float value { get { return _value; } set { _value = Mathf.Clamp01(value); } }
	}

	public class GridLayoutGroup : MonoBehaviour
	{
		public Vector2 cellSize, spacing;
		public RectOffset padding = new RectOffset();
	}

	public class GraphicRaycaster : MonoBehaviour
	{
		public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList) { }
	}
}
