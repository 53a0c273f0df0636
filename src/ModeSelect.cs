using UnityEngine;

/// <summary>
/// Start and Update are empty; this type adds nothing to Panel.
/// </summary>
public class ModeSelect : Panel {

	void Start () {
	
	}

	// Update is called once per frame
	void Update () {
	
	}
}
