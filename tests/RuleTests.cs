/*
 * Checks the game's rules directly on its objects rather than through typed commands. Each test
 * opens a fresh Play, which resets the shared static state and makes a new working folder. Mode<T>
 * finds a mode object in the built scene, and Made builds records with set hit counts, times and
 * ages. The tests then call the save helpers, mode checks, ranking and emitter and assert the
 * results.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The save files, the parts for other scripts, and the rules the jobs rest on.</summary>
public class RuleTests
{
	/// <summary>
	/// Searches under the parent of Game's transform, inactive objects included, and takes the
	/// first match; indexing an empty result throws.
	/// </summary>
	static T Mode<T>() where T : GameMode
	{
		return Game.instance.transform.parent.GetComponentsInChildren<T>(true)[0];
	}

	/// <summary>
	/// Hits are spaced 0.1 apart in time, and minutesAgo moves the date back so records with equal
	/// hits can be ordered by age.
	/// </summary>
	static Record Made(string mode, int hits, float totalTime, int keyCount = 1, int minutesAgo = 0)
	{
		var r = new Record("p", mode, -1, 0, keyCount) { totalTime = totalTime, date = DateTime.Now.AddMinutes(-minutesAgo) };
		for (int i = 0; i < hits; i++)
			r.Add(i * 0.1f, Vector2.zero, Vector2.zero);
		return r;
	}

	[Fact]
	public void SaveFilesArePlainXmlOrInvertedAndAnswerDefaultWhenUnreadable()
	{
		using (new Play())
		{
			var hits = new List<RecordHit> { new RecordHit { time = 1.5f, end = new Vector2(3, 4) } };
			// The .xml path and the Data path are expected to be stored in different forms,
			// checked by their first bytes below.
			XmlHelper.Serialize(hits, "plain.xml");
			XmlHelper.Serialize(hits, "Data/hits");
			Assert.StartsWith("<?xml", File.ReadAllText("plain.xml"));
			Assert.Equal(0xC3, File.ReadAllBytes("Data/hits")[0]);
			Assert.Equal(4f, XmlHelper.Deserialize<List<RecordHit>>("plain.xml")[0].end.y);
			Assert.Equal(1.5f, XmlHelper.Deserialize<List<RecordHit>>("Data/hits")[0].time);
			File.WriteAllText("blank.xml", "");
			File.WriteAllText("broken.xml", "<List");
			// A missing file, an empty file, cut-off XML and a cut-off string all return null
			// rather than throwing.
			Assert.Null(XmlHelper.Deserialize<List<RecordHit>>("missing.xml"));
			Assert.Null(XmlHelper.Deserialize<List<RecordHit>>("blank.xml"));
			Assert.Null(XmlHelper.Deserialize<List<RecordHit>>("broken.xml"));
			Assert.Null(XmlHelper._Deserialize<List<RecordHit>>("<List"));
		}
	}

	[Fact]
	public void PartsForOtherScriptsDoTheirWork()
	{
		using (var play = new Play())
		{
			var go = new GameObject("Parts");
			var post = go.AddComponent<PostCollisionMessage>();
			// With no actions set, a collision must do nothing; once set, a collision adds 1 and a
			// trigger adds 10, so the total is 11.
			post.OnCollisionEnter2D(new Collision2D());
			int calls = 0;
			post.CollisionAction = c => calls++;
			post.TriggerAction = c => calls += 10;
			post.OnCollisionEnter2D(new Collision2D());
			post.OnTriggerEnter2D(null);
			Assert.Equal(11, calls);

			var grid = go.AddComponent<GridLayoutGroup>();
			grid.spacing = new Vector2(10, 10);
			((RectTransform)go.transform).sizeDelta = new Vector2(300, 500);
			for (int i = 0; i < 5; i++)
				new GameObject("Cell").transform.SetParent(go.transform);
			go.transform.GetChild(4).gameObject.SetActive(false);
			var fit = go.AddComponent<MotifyGridCellSize>();
			fit.isY = true;
			// Four cells are active over a height of 500 with spacing 10, so (500 - 3 * 10) / 4 =
			// 117.5.
			fit.Update();
			Assert.Equal(117.5f, grid.cellSize.y);
			fit.isX = true;
			fit.fixX = 2;
			fit.Update();
			// fixX 2 splits the width 300 into two columns: (300 - 10) / 2 = 145.
			Assert.Equal(145f, grid.cellSize.x);

			go.transform.ChangePositionX(7);
			go.transform.ChangePositionY(9);
			Assert.Equal(new Vector3(7, 9, 0), go.transform.localPosition);

			// Waits 1.5, as Login and StartMode do, before Game.instance is used.
			play.Run("wait 1.5");
			var button = go.AddComponent<Button>();
			button.Show(Game.instance.about);
			button.onClick.Invoke();
			Assert.Same(Game.instance.about, Panel.stackPanel.Peek());

			Game.instance.highScore.BindTestList();
			// inactive buttons are counted too.
			Assert.Equal(31, Game.instance.highScore.recordList.GetComponentsInChildren<Button>(true).Length);
		}
	}

	[Fact]
	public void LocalRanksFollowHitsAndKeepTheNeighboursOfARecord()
	{
		using (new Play())
		{
			var tap = Mode<TapMode>();
			tap.KeyCount = 1;
			tap.Timing = 10;
			// [5] has key count 2 and [6] a time of 30, so neither matches the mode and five
			// records remain.
			var records = new List<Record> { Made("Tap", 3, 10), Made("Tap", 5, 10), Made("Tap", 1, 10), Made("Tap", 4, 10, 1, 1), Made("Tap", 4, 10, 1, 2), Made("Tap", 9, 10, 2), Made("Tap", 9, 30) };
			Game.instance.localRecords = new List<Record>(records);
			// Ranked by hits; of the two with 4 hits, [4], made 2 minutes ago, comes before [3],
			// made 1 minute ago.
			Assert.Equal(new[] { records[1], records[4], records[3], records[0], records[2] }, Game.GetRecord(tap));
			Assert.Equal(new[] { 1, 2, 3, 4, 5 }, Game.GetRecord(tap).Select(r => r.localRank));
			// Given a record, only it and its neighbours come back, shifted at the top and bottom
			// so three still return.
			Assert.Equal(new[] { 1, 2, 3 }, Game.GetRecord(tap, records[1]).Select(r => r.localRank));
			Assert.Equal(new[] { 2, 3, 4 }, Game.GetRecord(tap, records[3]).Select(r => r.localRank));
			Assert.Equal(new[] { 3, 4, 5 }, Game.GetRecord(tap, records[2]).Select(r => r.localRank));
			// A record of another choice falls back to the full list of five.
			Assert.Equal(5, Game.GetRecord(tap, records[5]).Count);
		}
	}

	[Fact]
	public void RecordRankFollowsHitsPerSecond()
	{
		using (new Play())
		{
			var count = Mode<CountMode>();
			var slow = Made("Count", 10, 20, -1);
			var fast = Made("Count", 6, 6, -1);
			Game.instance.localRecords = new List<Record> { slow, fast };
			// slow gives 10 / 20 = 0.5 hits per second and fast 6 / 6 = 1, so fast ranks first; a
			// record not in the list ranks -1.
			Assert.Equal(2, Game.GetRecordRank(count, slow, RankType.Local));
			Assert.Equal(1, Game.GetRecordRank(count, fast, RankType.Local));
			Assert.Equal(-1, Game.GetRecordRank(count, Made("Count", 1, 1, -1), RankType.Local));
			Assert.Equal(0.5f, slow.hps);
		}
	}

	[Fact]
	public void LoggedNeedsANameWithoutLocal()
	{
		using (new Play())
		{
			// Names containing "local" in any case, and the empty name, count as not logged in.
			foreach (var name in new[] { "local player", "My LOCAL", "" })
			{
				Settings.local.currentPlayerName = name;
				Assert.False(Game.Logged());
			}
			Settings.local.currentPlayerName = "alice";
			Assert.True(Game.Logged());
		}
	}

	[Fact]
	public void StartNeedsEveryOfferedChoiceAndTheDescriptionNamesThem()
	{
		using (new Play())
		{
			var count = Mode<CountMode>();
			// Count cannot start until ChildModeType is chosen; Tap needs both KeyCount and
			// Timing, and a KeyCount of -1 counts as unchosen.
			Assert.False(count.IsAllowStart);
			count.ChildModeType = 1;
			Assert.True(count.IsAllowStart);
			Assert.Equal("Count in hidden numbers", count.ModeDescription);
			var tap = Mode<TapMode>();
			tap.KeyCount = 2;
			Assert.False(tap.IsAllowStart);
			tap.Timing = 30;
			Assert.True(tap.IsAllowStart);
			Assert.Equal("Tap with 2 finger(s) at 30s", tap.ModeDescription);
			tap.KeyCount = -1;
			Assert.False(tap.IsAllowStart);
		}
	}

	[Fact]
	public void TimeStringShowsTwoDigitsAndTwoDecimals()
	{
		using (new Play())
		{
			var standard = Game.instance.transform.parent.GetComponentsInChildren<StandardMode>(true)[0];
			Assert.Equal("23.46", standard.TimeString(23.456f));
			Assert.Equal("07.50", standard.TimeString(7.5f));
			// Negative times show as zero.
			Assert.Equal("00.00", standard.TimeString(-1));
		}
	}

	[Fact]
	public void RecordBelongsToItsModeChoiceAndIsValidWithOneHitEntryPerHit()
	{
		using (new Play())
		{
			var tap = Mode<TapMode>();
			tap.KeyCount = 1;
			tap.Timing = 10;
			var r = Made("Tap", 0, 10);
			Assert.False(r.IsValid);
			Assert.True(r.IsEmptyHit);
			Assert.True(r.IsMode(tap));
			r.Add(0.5f, Vector2.zero, Vector2.zero);
			Assert.True(r.IsValid);
			// One hit over a totalTime of 10 gives 1 / 10 = 0.1.
			Assert.Equal(0.1f, r.hps);
			r.SetData(new List<RecordHit>());
			Assert.False(r.IsValid);
			// A record matches only with the same mode name, timing and key count.
			Assert.False(Made("Tap", 1, 30).IsMode(tap));
			Assert.False(Made("Tap", 1, 10, 2).IsMode(tap));
			Assert.False(Made("Shake", 1, 10).IsMode(tap));
			var count = Mode<CountMode>();
			count.ChildModeType = -1;
			Assert.True(Made("Count", 1, 42, -1).IsMode(count));
		}
	}

	[Fact]
	public void TransformEmitEmitsAboveTheNewestCopyAndRemovesHitAndMissedOnes()
	{
		using (new Play())
		{
			var parent = new GameObject("Lane");
			var template = new GameObject("Note");
			template.transform.SetParent(parent.transform);
			template.SetActive(false);
			var emit = new TransformEmit(template.transform, -100);
			// Each action places a new copy 100 above the newest one.
			emit.Action = m => emit.Create(new Vector3(0, emit.LastMissilePositionY + 100));
			int missed = 0;
			emit.Missed = m => missed++;
			Func<int> live = () => parent.GetComponentsInChildren<Transform>().Length - 1;
			emit.Update();
			Assert.Equal(800, emit.LastMissilePositionY);
			emit.Update();
			// The copy at y 600 counts as hit and is removed, so two remain.
			emit.HitCondition = m => m.position.y == 600;
			emit.Update();
			emit.HitCondition = null;
			Assert.Equal(2, live());
			for (int i = 0; i < 8; i++)
				emit.Update();
			// Over eight more updates one copy passes below -100 without a hit and is reported
			// missed.
			Assert.Equal(1, missed);
			Assert.Equal(9, live());
			emit.Clear();
			Assert.Equal(0, live());
			// Clear removes every copy and puts the newest position back to the screen height.
			Assert.Equal(Screen.height, emit.LastMissilePositionY);
		}
	}
}
