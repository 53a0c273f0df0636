/*
 * Checks a remote version string when the panel starts and reveals a download prompt only when the
 * server's text differs from the local game version. The download button posts to the same URL to
 * fetch a link and opens it in the browser. When the panel is shown or closed and no player is
 * logged in, the player info animation plays in or out.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Main : Panel {

	public Text newVersion;
	public Button dlVersion;

	void Start () {
		StartCoroutine (GetVersion ());
		dlVersion.onClick.AddListener (() => {
			StartCoroutine(OpenUrl());
		});
	}

	public void OnEnable () {
		Game.RefreshPlayerInfo ();
	}

	// Update is called once per frame
	void Update () {
	
	}

	IEnumerator GetVersion(){
		newVersion.gameObject.SetActive (false);
		WWW www = new WWW (Game.instance.getVersionUrl);
		yield return www;
		if (www.error != null) {
			Debug.Log ("net:getVersion failed");
			Debug.Log (www.error);
			Debug.Log (www.text);
			yield break;
		}
		// Only exact text equality counts as up to date, so any difference in the returned string,
		// including extra whitespace, shows the prompt.
		if (www.text == Game.instance.gameVersion)
			yield break;

		newVersion.gameObject.SetActive (true);
		newVersion.text = string.Format ("Download the lastest version {0}", www.text);
	}

	IEnumerator OpenUrl(){
		WWWForm form = new WWWForm ();
		// The dlLink field is what separates this POST from the plain GET in GetVersion to the
		// same URL; the response body is then used directly as the address to open.
		form.AddField ("dlLink", true.ToString());
		WWW www = new WWW (Game.instance.getVersionUrl, form);
		yield return www;
		if (www.error != null) {
			Debug.Log ("net:get dlLink failed");
			Debug.Log (www.error);
			Debug.Log (www.text);
			yield break;
		}
		Application.OpenURL (www.text);
	}

	public override void OnClose ()
	{
		base.OnClose ();
		if (!Game.Logged ())
			Game.instance.playerInfoAnimation.PlayOut ();
	}

	public override void OnShow ()
	{
		base.OnShow ();
		if (!Game.Logged ())
			Game.instance.playerInfoAnimation.PlayIn ();
	}
}
