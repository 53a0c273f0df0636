/*
 * Holds one play as plain fields plus its list of hits. Add appends a hit and raises hits by one,
 * keeping hits equal to the list's count, which IsValid checks. SetData swaps in another list
 * without touching hits. Data hands out the list itself, while ToQueue copies it into a new queue.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One play: who played which mode choice, when, and its hits. The list file holds these fields; the
/// hit data is saved apart in Data/gui.
/// </summary>
[Serializable]
public class Record
{
	public string name;
	public string modeType;
	public int childModeType;
	public float totalTime;
	public int keyCount;
	public int hits;
	public DateTime date = DateTime.Now;
	public Guid gui = Guid.NewGuid();
	public int localRank;
	List<RecordHit> data = new List<RecordHit>();

	public Record()
	{
	}

	public Record(string name, string modeType, int childModeType, int totalTime, int keyCount)
	{
		this.name = name;
		this.modeType = modeType;
		this.childModeType = childModeType;
		this.totalTime = totalTime;
		this.keyCount = keyCount;
	}

	/// <summary>
	/// Hits per second: 30 hits over 10 seconds gives 3. With totalTime 0, float division gives
	/// infinity, or NaN when there are no hits.
	/// </summary>
	public float hps { get { return hits / totalTime; } }

	public bool IsEmptyHit { get { return hits == 0; } }

	public bool IsValid { get { return hits > 0 && data != null && data.Count == hits; } }

	/// <summary>
	/// Contains compares with Equals, which Record does not override, so only this same object
	/// counts as local.
	/// </summary>
	public bool IsLocal { get { return Game.instance.localRecords != null && Game.instance.localRecords.Contains(this); } }

	public void Add(float time, Vector2 start, Vector2 end)
	{
		data.Add(new RecordHit { time = time, start = start, end = end });
		hits++;
	}

	public List<RecordHit> Data()
	{
		return data;
	}

	public void SetData(List<RecordHit> data)
	{
		this.data = data;
	}

	public Queue<RecordHit> ToQueue()
	{
		return new Queue<RecordHit>(data);
	}

	public bool IsMode(GameMode mode)
	{
		return modeType == mode.ModeName && childModeType == mode.ChildModeType && keyCount == mode.KeyCount
			&& (mode.Timing == -1 || totalTime == mode.Timing);
	}
}
