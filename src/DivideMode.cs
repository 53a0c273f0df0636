/*
 * Emits rotated notes through a TransformEmit and scores a note when a finger or mouse stroke that
 * crosses it is released. Each pointer keeps a TouchData whose line effect runs from the stroke
 * start to its current point. CheckHit locks a stroke onto a note within juageDis of that segment
 * and tints both. Within a frame UpdateMode runs the emitter before InputStatus, so a stroke
 * ending this frame is still in data while emit.Update runs, and Remove drops it only afterwards.
 * Missed notes cost missLife.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DivideMode : GameMode
{
	[Header("DivideMode")]
	
	public Image note;
	TransformEmit emit;
	public float missLife;
	public float juageDis;

	public float startSpeed;
	public float levelUpTime;
	public float accStep;
	public Color hitColor;
	public Color normalColor;

	/// <summary>
	/// Per-pointer stroke state; lockedNote is the note this stroke is currently locked onto.
	/// </summary>
	class TouchData
	{
		public Transform lockedNote;
		public ScratchFx fx;
		public Vector2 start;
		public Vector2 last;
		public int id;
	}

	/// <summary>
	/// One entry per active pointer id; the mouse uses the fixed id 100.
	/// </summary>
	List<TouchData> data = new List<TouchData>();


	void Move(int id, Vector2 pos)
	{
		for (int i = 0; i < data.Count; i++)
		{
			if (data[i].id == id)
			{
				data[i].last = pos;
				data[i].fx.SetLine(data[i].start, data[i].last);
				return;
			}
		}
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

		d.fx = CreateScratchFx(d.start, d.last);
		// The line stays on screen for the whole stroke; Remove restarts its lifetime on release.
		d.fx.RunLifeTime = false;
		data.Add(d);
	}

	bool CheckHit(TouchData d, Transform note)
	{
		float dis;
		// A held lock is kept while the segment still passes within juageDis of that note,
		// returning true without testing or recolouring the note passed in.
		if (d.lockedNote)
		{
			dis = MathHelper.GetNearestDistance(d.start, d.last, d.lockedNote.position);
			if (dis < juageDis)

				return true;
			// The lock broke, so fall through and test the note passed in; within juageDis it
			// becomes the new lock and both line and note turn hitColor.
			d.lockedNote = null;
		}
		dis = MathHelper.GetNearestDistance(d.start, d.last, note.position);
		d.fx.Color = dis < juageDis ? hitColor : normalColor;
		note.GetComponent<Image>().color = dis < juageDis ? hitColor : normalColor;
		if (dis < juageDis)
			d.lockedNote = note;
		return d.lockedNote != null;
	}
	void Remove(int id, Vector2 pos)
	{
		for (int i = 0; i < data.Count; i++)
		{
			if (data[i].id == id)
			{
				data[i].fx.RunLifeTime = true;
				data.RemoveAt(i);
				return;
			}
		}
	}
	float levelUpCount;
	public override void UpdateMode()
	{
		levelUpCount += Time.deltaTime;
		if (levelUpCount > levelUpTime)
		{
			// Speed is negative, so subtracting raises its magnitude; the step scales with this
			// frame's deltaTime.
			emit.Speed -= Time.deltaTime * accStep * Screen.height;
			levelUpCount = 0;
		}

		emit.Update();
	}

	public override void InputStatus()
	{
		foreach (var item in Input.touches)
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

		if (Input.GetMouseButton(0))
		{
			Move(100, Input.mousePosition);
		}
		if (Input.GetMouseButtonDown(0))
		{
			Add(100, Input.mousePosition);
		}
		if (Input.GetMouseButtonUp(0))
		{
			Remove(100, Input.mousePosition);
		}
	}

	public override bool StartCondition()
	{
		return Input.GetKeyDown(KeyCode.A) || Input.GetMouseButton(0) || Input.touchCount > 0;
	}

	public override void SetMode()
	{
		levelUpCount = 0;
		note.gameObject.SetActive(false);
		if (emit == null)
		{
			emit = new TransformEmit(note.transform, -Time.deltaTime * startSpeed * Screen.height);
		}
		emit.Speed = -Time.deltaTime * startSpeed * Screen.height;
		emit.Clear();
		emit.Action = m =>
		{
			// Spawn x spans 0 to 0.8 of the width; the value added to LastMissilePositionY is
			// random(100, height) over the speed magnitude times 2, so 500 at speed -5 gives 200.
			Transform tr = emit.Create(new Vector3(Game.random.Next(Screen.width) * 0.8f, emit.LastMissilePositionY + Game.random.Next(100, Screen.height) / -emit.Speed * 2));
			tr.Rotate(new Vector3(0, 0, Game.random.Next(360)));
			tr.GetComponent<Image>().color = normalColor;
		};
		emit.HitCondition = m =>
		{
			var hasHit = false;
			foreach (var item in Input.touches)
			{
				if (item.phase == TouchPhase.Ended)
				{
					for (int i = 0; i < data.Count; i++)
					{
						if (data[i].id == item.fingerId && data[i].lockedNote == m)
						{
							AddRecord(data[i].start, data[i].last, false);
							CreateHitFx(m.position, MathHelper.GetAngle(data[i].start, data[i].last) + 90);
							hasHit = true;
						}
					}
				}
			}

			if (Input.GetMouseButtonUp(0))
			{
				for (int i = 0; i < data.Count; i++)
				{
					if (data[i].id == 100 && data[i].lockedNote == m)
					{
						AddRecord(data[i].start, data[i].last, false);
						CreateHitFx(m.position, MathHelper.GetAngle(data[i].start, data[i].last) + 90);
						hasHit = true;
					}
				}
			}

			// Every stroke is retested against this note, so locks and tints follow the pointers
			// even on frames where no stroke ends.
			for (int i = 0; i < data.Count; i++)
			{
				CheckHit(data[i], m);
			}
			return hasHit;
		};

		emit.Missed = m =>
		{
			Life -= missLife;
		};
	}

	public override void OnCloseFinish()
	{
		base.OnCloseFinish();
		emit.Clear();
	}

	public override void OnReplay(RecordHit hit)
	{

	}
}
