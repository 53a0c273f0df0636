/*
 * Scores one hit each time device acceleration rises above vaildAcc; it must fall below again to
 * re-arm.
 */
using UnityEngine;

class ShakeMode : GameMode
{
	[Header("ShakeMode")]
	public float vaildAcc=1;
	bool valid;
	public override void InputStatus()
	{
		if (Input.acceleration.magnitude > vaildAcc && valid)
		{
			valid = false;
			// The random end point places the hit effect and is recorded for replay.
			AddRecord(Vector2.zero, Game.GetRandomVector2());
		}
		if (Input.acceleration.magnitude < vaildAcc)
		{
			valid = true;
		}
	}

	public override bool StartCondition()
	{
		return Input.acceleration.magnitude > vaildAcc;
	}

	public override void OnReplay(RecordHit hit)
	{
		CreateHitFx(hit.end);
	}

	public override void SetMode()
	{
		valid = true;
	}
}
