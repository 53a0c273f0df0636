/*
 * Scores back-and-forth scratches. Each pointer keeps a stroke start and last point, and a leg is
 * recorded when the pointer turns back or lifts after moving over 50 pixels. Only the mouse and
 * the first touch are read. OnReplay redraws the recorded legs.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class ScratchMode : GameMode
{
	class TouchData
	{
		public Vector2 start;
		public Vector2 last;
		public int id;
	}

	List<TouchData> data = new List<TouchData>();

	void Move(int id, Vector2 pos)
	{
		for (int i = 0; i < data.Count; i++)
		{
			if (data[i].id == id)
			{
				Info(data[i], pos);
				return;
			}
		}
	}

	void Info(TouchData d, Vector2 pos)
	{
		// A turn is a point more than 50 pixels from start yet nearer than the last one: start
		// (0,0), last (120,0) and pos (110,0) record (0,0)-(120,0) and restart at (110,0).
		if (Vector2.Distance(d.start, pos) > 50 && Vector2.Distance(d.start, pos) < Vector2.Distance(d.start, d.last))
		{
			AddRecord(d.start, d.last);
			CreateScratchFx(d.start, d.last);
			d.start = pos;
		}

		d.last = pos;
	}

	void Add(int id, Vector2 pos)
	{
		for (int i = 0; i < data.Count; i++)
		{
			if (data[i].id == id)
			{
				return;
			}
		}
		TouchData d = new TouchData();
		d.id = id;
		d.start = pos;
		d.last = d.start;
		data.Add(d);
	}

	void Remove(int id, Vector2 pos)
	{
		for (int i = 0; i < data.Count; i++)
		{
			if (data[i].id == id)
			{
				if (Vector2.Distance(data[i].start, pos) > 50)
				{
					AddRecord(data[i].start, pos);
					CreateScratchFx(data[i].start, pos);
				}
				data.RemoveAt(i);
				return;
			}
		}
	}

	public override void InputStatus()
	{
		if (Input.GetMouseButton(0))
		{
			Move(100, Input.mousePosition);
		}
		if (Input.GetMouseButtonUp(0))
		{
			Remove(100, Input.mousePosition);
		}
		if (Input.GetMouseButtonDown(0))
		{
			Add(100, Input.mousePosition);
		}
		//touch
		foreach (var item in Input.touches.Take(1))
		{
			if (item.phase == TouchPhase.Moved)
			{
				Move(item.fingerId, item.position);
			}
			if (item.phase == TouchPhase.Began)
			{
				Add(item.fingerId, item.position);
			}
			if (item.phase == TouchPhase.Ended)
			{
				Remove(item.fingerId, item.position);
			}
		}
	}

	public override bool StartCondition()
	{
		// The starting frame also opens the stroke, since InputStatus first runs a frame later,
		// after the press or touch-began has passed.
		if (Input.touchCount > 0)
		{
			Add(Input.touches[0].fingerId, Input.touches[0].position);
			return true;
		}

		if (Input.GetMouseButtonDown(0))
		{
			Add(100, Input.mousePosition);
			return true;
		}
		return false;
	}

	public override void SetMode()
	{
		data.Clear();
	}

	public override void OnReplay(RecordHit hit)
	{
		CreateScratchFx(hit.start, hit.end);
		CreateHitFx(hit.end);
	}
}
