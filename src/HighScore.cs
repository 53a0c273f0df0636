/*
 * Shows the high-score table for the mode held in the static gameMode, either from local records
 * through Game.GetRecord or from a server list fetched by POST. The rankRange selector stores the
 * chosen RankType and reloads through OnShow, and any running download is stopped before each
 * reload.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HighScore : Panel
{
	public static GameMode gameMode;

	[Header("HighScore")]
	public UnityEngine.UI.Text modeDetail;
	public SelectParam rankRange;
	public RecordList recordList;

 	RankType rankType;
	Coroutine worldRank;

	private void Start()
	{
		rankRange.Action = data => { rankType = (RankType)data; OnShow(); };
	}
	IEnumerator ShowWorldRank()
	{
		// Status messages are shown as a single placeholder record in the list.
		recordList.Bind(new List<Record> { new Record("Downloading...", "", 0, 0, 0) });
		WWWForm selectForm = new WWWForm();
		selectForm.AddField("modeType", gameMode.ModeName);
		selectForm.AddField("childModeType", gameMode.ChildModeType);
		// A Timing of -1 sends no totalTime field.
		if (gameMode.Timing != -1) selectForm.AddField("totalTime", gameMode.Timing);
		selectForm.AddField("keyCount", gameMode.KeyCount);
		UnityEngine.WWW selectOp = new UnityEngine.WWW(Game.instance.getScoreListUrl, selectForm);
		yield return selectOp;
		if (selectOp.error != null)
		{
			recordList.Bind(new List<Record> { new Record(selectOp.error, "", 0, 0, 0) });
			Debug.Log(selectOp.error);
			yield break;
		}

		// The reply's element name is renamed to Record so it deserializes as List<Record>; a null
		// result is reported as a format error.
		List<Record> data = XmlHelper._Deserialize<List<Record>>(selectOp.text.Replace("Speedup_record","Record"), null);
		if (data == null)
		{
			recordList.Bind(new List<Record> { new Record("Data format error.", "", 0, 0, 0) });
			yield break;
		}
		// Ranks follow the order the server sent.
		for (int i = 0; i <data.Count;++i)
		{
			data[i].localRank = i + 1;
		}
		if (data.Count == 0)
		{
			recordList.Bind(new List<Record> { new Record("No score list.", "", 0, 0, 0) });
			yield break;
		}
		recordList.Bind(data);
	}

	public void BindTestList()
	{
		var data = new List<Record>();
		// Fills the list with 30 default records.
		for (int i = 0; i < 30; i++)
		{
			data.Add(new Record());
		}
		recordList.Bind(data);
	}


	public void Show(GameMode gm)
	{
		gameMode = gm;
		Show();
		// Runs after Show, so the selector shows the stored rankType.
		rankRange.Select((int)rankType,false);
	}
	public override void OnShow()
	{
		// An earlier download still running is stopped, so its reply can't replace this list.
		if (worldRank != null) StopCoroutine(worldRank);
		if (rankType == RankType.Local)
		{
			recordList.Bind(Game.GetRecord(gameMode,null));
		}
		else
		{
			worldRank = StartCoroutine(ShowWorldRank());
		}
		modeDetail.text = gameMode.ModeDescription;
	}

}
