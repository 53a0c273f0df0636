/*
 * Keeps local player settings in a static LocalSettings object that is loaded from and saved to
 * localSettings.xml through XmlHelper, and binds the panel's name field and toggles to it.
 * LoadSettings must run before Start, because Start reads local without a null check.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Settings : Panel {

	[System.Serializable]
	public class LocalSettings{
		public string currentPlayerName = "local player";
		public bool openMusic = true;
		public bool openSoundFx = true;
	}
	public static LocalSettings local;
	public InputField playername;
	public ToggleButton music, soundFx, bubbleFx;

	void Start(){
		playername.text = local.currentPlayerName;
		// The name is stored only when editing ends, not on each keystroke.
		playername.onEndEdit.AddListener ((str) => {
			local.currentPlayerName = str;
		});
		music.Toggle (local.openMusic);
		music.Action = (bool b) => {
			local.openMusic = b;
			ApplySettings();
		};
		soundFx.Toggle (local.openSoundFx);
		soundFx.Action = (bool b) => {
			local.openSoundFx = b;
			ApplySettings();
		};
	}

	public static void ApplySettings(){
		Game.PlayBGM (false);
	}

	public static void LoadSettings(){
		// Loads only on the first call. If deserialization yields null, the defaults are used
		// instead.
		if (local == null)
			local = XmlHelper.Deserialize<LocalSettings> ("localSettings.xml");
		if (local == null)
			local = new LocalSettings ();
		ApplySettings ();
	}

	/// <summary>
	/// Changes are written to disk only when the panel is disabled.
	/// </summary>
	public void OnDisable(){
		XmlHelper.Serialize(local, "localSettings.xml");
	}
}
