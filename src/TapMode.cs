/*
 * Tap mode: a left-click press, or the end of the first touch, records a hit at that screen point.
 * Any click or touch starts the game, and a replayed hit only draws an effect at its end point.
 */
using UnityEngine;

public class TapMode : GameMode
{
    public override void InputStatus()
    {
        if (Input.GetMouseButtonDown(0))
        {
            AddRecord(Vector2.zero, Input.mousePosition, true);
        }
        var touches = Input.touches;
        // Only index 0 is read, so any extra fingers are ignored.
        for (int i = 0; i < touches.Length && i < 1; i++)
        {
            if (touches[i].phase == TouchPhase.Ended)
            {
                AddRecord(Vector2.zero, touches[i].position, true);
            }
        }
    }

    public override bool StartCondition()
    {
        if (Input.GetMouseButtonDown(0))
        {
            return true;
        }
        else if (Input.touchCount > 0)
        {
            return true;
        }
        return false;
    }
    public override void OnReplay(RecordHit hit)
    {
        CreateHitFx(hit.end);
    }
}
