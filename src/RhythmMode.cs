/*
 * Scrolls notes across one to three lanes past a hit line and scores a tap whose lane matches a
 * note inside the hit window. The lane count is ChildModeType + 1. SetMode picks a spawn pattern
 * for each child mode. The rate currentHps rises on a timer and tightens the spacing of later
 * notes. Missed notes cost missLife.
 */
using UnityEngine;
using UnityEngine.UI;

public class RhythmMode : GameMode
{
	[Header("RhythmMode")]
	public Image note;
	TransformEmit emit;
	public Image line;
	public float moveSpeed;
	public float juageTime;
	public float missLife;

	public AudioClip dong;
	public AudioClip da;
	public float startHps;
	public float levelUpTime;
	public float levelUpStep;
	float levelUpCount;
	float currentHps;


	public override void UpdateMode()
	{
		levelUpCount += Time.deltaTime;
		if (levelUpCount > levelUpTime)
		{
			currentHps += levelUpStep;
			levelUpCount = 0;
		}

		// Speed is in pixels a frame, so it is taken from this frame's duration.
		emit.Speed = -Time.deltaTime * moveSpeed * Screen.height;
		emit.Update();
	}

	public override void InputStatus()
	{

	}

	public override bool StartCondition()
	{
		return Input.GetKeyDown(KeyCode.A) || Input.GetMouseButton(0) || Input.touchCount > 0;
	}

	void CreateNote(int index, float slice)
	{
		// Lane centre is width/lanes*(index+0.5) with integer width division: 1080 over 3 lanes
		// gives 360, so index 1 sits at 540. The value added to LastMissilePositionY is the
		// distance scrolled in slice/currentHps seconds: hps 2, moveSpeed 0.5, height 1000 and
		// slice 0.5 give 125 pixels.
		emit.Create(new Vector3(Screen.width / (ChildModeType + 1) * (index + 0.5f), emit.LastMissilePositionY + 1f / currentHps * moveSpeed * Screen.height * slice));
	}

	bool CheckHit(Transform tr, AudioClip clip, int index)
	{
		// The window is the distance scrolled in juageTime seconds; the 20 pixel x test makes only
		// the note's own lane count.
		if (Mathf.Abs(tr.position.y - line.transform.position.y) < juageTime * moveSpeed * Screen.height)
		{
			if (Mathf.Abs(Screen.width / (ChildModeType + 1) * (index + 0.5f) - tr.position.x) < 20)
			{
				AddRecord(Vector2.zero, tr.position, false);
				CreateHitFx(tr.position, clip, 90);
				return true;
			}
		}
		return false;
	}

	public override void SetMode()
	{
		levelUpCount = 0;
		currentHps = startHps;
		note.gameObject.SetActive(false);
		if (emit == null)
		{
			emit = new TransformEmit(note.transform, -Time.deltaTime * moveSpeed * Screen.height);
		}
		emit.Clear();
		emit.Action = m =>
		{
			if (ChildModeType == 0)
				CreateNote(0, 1);
			if (ChildModeType == 1)
			{
				CreateNote(0, 0.5f);
				CreateNote(1, 0.5f);
			}
			if (ChildModeType == 2)
			{
				CreateNote(0, 0.5f);
				CreateNote(1, 0.5f);
				CreateNote(2, 0.5f);
				// Child mode 2 repeats lanes 0, 1, 2, 1 at half spacing.
				CreateNote(1, 0.5f);
			}
		};
		emit.HitCondition = m =>
		{
			if (Input.GetKeyDown(KeyCode.A) && CheckHit(m, dong, 0))
				return true;
			if (Input.GetKeyDown(KeyCode.S) && CheckHit(m, Game.instance.soundHitFx, 1))
				return true;
			if (Input.GetKeyDown(KeyCode.D) && CheckHit(m, da, 2))
				return true;
			foreach (var item in Input.touches)
			{
				if (item.phase == TouchPhase.Began)
				{
					// The touch's lane is x divided by the lane width: x 700 over two 540-pixel
					// lanes gives 1.
					int i = (int)(item.position.x / (Screen.width / (ChildModeType + 1)));
					if (i == 0 && CheckHit(m, dong, 0))
						return true;
					if (i == 1 && CheckHit(m, Game.instance.soundHitFx, 1))
						return true;
					if (i == 2 && CheckHit(m, da, 2))
						return true;
				}
			}
			if (Input.GetMouseButtonDown(0))
			{
				int im = (int)(Input.mousePosition.x / (Screen.width / (ChildModeType + 1)));
				if (im == 0 && CheckHit(m, dong, 0))
					return true;
				if (im == 1 && CheckHit(m, Game.instance.soundHitFx, 1))
					return true;
				if (im == 2 && CheckHit(m, da, 2))
					return true;
			}
			return false;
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
