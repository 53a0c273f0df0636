/*
 * Fills the about panel. The version label's own text serves as the format string for the game
 * version, and a coroutine downloads the about text into the info label.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class About : Panel
{
    public Text version, info;

    // Use this for initialization
    void Start()
    {
        version.text = string.Format(version.text, Game.instance.gameVersion);
        StartCoroutine(GetAbout());
    }

    IEnumerator GetAbout()
    {
        WWW www = new WWW(Game.instance.getAboutUrl);
        // Yielding the WWW suspends the coroutine until the request ends, so error and text are
        // read only after it completes; on error a fixed message replaces the text.
        yield return www;
        if (www.error != null)
        {
            Debug.Log("net:getVersion failed");
            Debug.Log(www.error);
            Debug.Log(www.text);
            info.text = "Network is unable.";
            yield break;
        }
        info.text = www.text;
    }

    // Update is called once per frame
    public void Update()
    {

    }
}
