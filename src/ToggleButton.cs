using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// A button with an on/off state shown in its text; a click flips the state and calls Action.
/// </summary>
[RequireComponent(typeof(Button))]
public class ToggleButton : MonoBehaviour
{
	public UnityAction<bool> Action;
	bool state;

	void Start()
	{
		GetComponent<Button>().onClick.AddListener(() =>
		{
			Toggle(!state);
			if (Action != null)
				Action(state);
		});
	}

	public void Toggle(bool on)
	{
		state = on;
		GetComponentInChildren<Text>().text = on ? "On" : "Off";
	}
}
