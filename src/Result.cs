/*
 * Shows a finished Record with its score, local rank and details, and uploads it to get a global
 * rank. Show(r, gm) stores the record and mode before the base Show call, so that anything it
 * triggers sees the new data. It then starts the upload coroutine. The rank, restart and replay
 * buttons act only once a mode has been set.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Result : Panel {

	[Header("Result")]
	public Button rank ,restart ,replay;
	public Text playDetail, modeDetail, rankDetail, worldRankDetail, scoreTitle, score;
	public CurveAgent curve;
	GameMode gameMode;
	/// <summary>
	/// Static, so replay and upload always use whichever record was last passed to Show.
	/// </summary>
	public static Record record;
	Coroutine uploading;

	void Start(){
		rank.onClick.AddListener (() => {
			if(gameMode){
				Game.instance.highScore.Show(gameMode);
			}
		});

		restart.onClick.AddListener (() => {
			if(gameMode){
				Hide(1);
			}
		});

		replay.onClick.AddListener (() => {
			// A replay needs a mode, a record and that record's Data; otherwise the click does
			// nothing.
			if (gameMode && record != null && record.Data() != null) {
				gameMode.Show ();
				gameMode.Replay (record);
			}
		});
	}

	void Update(){
	}

	internal void Show (Record r, GameMode gm) {
		gameMode = gm;
		record = r;
		Show ();
		// Stopping an upload still in flight keeps an older response from overwriting the rank
		// text of the new result.
		if (uploading != null)
			StopCoroutine (uploading);
		uploading = StartCoroutine (UploadScore ());
	}
	IEnumerator UploadScore(){
		// The placeholder is set first; invalid records keep it and are never uploaded.
		worldRankDetail.text = "Global Rank\t #--";
		if (!record.IsValid)
			yield break;
		if (!Game.Logged ()) {
			worldRankDetail.text = "Change player name to upload score.";
			yield break;
		}
		WWWForm form = new WWWForm ();
		form.AddField ("modeType", record.modeType);
		form.AddField ("childModeType", record.childModeType);
		form.AddField ("totalTime", record.totalTime.ToString());
		form.AddField ("keyCount", record.keyCount);
		form.AddField ("hits", record.hits);
		form.AddField ("name", record.name);
		form.AddField ("runMinusTime", gameMode.runMinusTime.ToString());
		if (gameMode.supportReplay)
			form.AddField ("replayData", XmlHelper._Serialize (record.Data()));
		WWW www = new WWW (Game.instance.uploadScoreUrl, form);
		yield return www;
		if (www.error != null) {
			worldRankDetail.text = "Global Rank\t #Server error.";
			Debug.Log (www.error);
			Debug.Log (www.text);
			yield break;
		}
		int rank;
		// The body must parse as an integer rank, e.g. "42" becomes "Global Rank #42". Anything
		// else is shown as a server error. The raw text, not the parsed value, is what gets
		// displayed.
		if (!int.TryParse (www.text, out rank)) {
			worldRankDetail.text = "Global Rank\t #Server error.";
			Debug.Log (www.text);
			yield break;
		}
		worldRankDetail.text = string.Format ("Global Rank\t #{0}", www.text);
		Game.RefreshPlayerInfo ();
	}

	public override void OnShow ()
	{
		// sortScoreByHps chooses both the title and the value: an hps of 3.456 shows "3.46" under
		// HITS/S, otherwise the integer hits appear under SCORE.
		scoreTitle.text = gameMode.sortScoreByHps ? "HITS/S" : "SCORE";
		score.text = gameMode.sortScoreByHps ? string.Format("{0:F2}", record.hps) : record.hits.ToString ();
		playDetail.text = string.Format("Played by {0} at {1}", record.name, record.date);
		modeDetail.text = gameMode.ModeDescription;
		rankDetail.text = string.Format ("Local Rank \t#{0}", Game.GetRecordRank(gameMode, record, RankType.Local));
		playDetail.color = record.IsValid ? Color.white : Color.red;
		replay.gameObject.SetActive (gameMode.supportReplay);
		curve.SetRecord (record);
		curve.DrawAll ();
	}
}
