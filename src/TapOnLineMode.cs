/*
 * Tap mode in which a click or first-touch release counts only when it lands on the scrolling
 * line. Starting the game rolls the line, SetMode shows it and SetReplay hides it. Replayed hits
 * draw nothing.
 */
using UnityEngine;

public class TapOnLineMode : GameMode
{
    public ScrollLine line;
    public override void InputStatus()
    {
        if (Input.GetMouseButtonDown(0))
        {
            if (line.IsOnLine(Input.mousePosition))
                AddRecord(Vector2.zero, Input.mousePosition, true);
        }
        var touches = Input.touches;
        for (int i = 0; i < touches.Length && i < 1; i++)
        {
            if (touches[i].phase == TouchPhase.Ended)
            {
                if (line.IsOnLine(touches[i].position))
                    AddRecord(Vector2.zero, touches[i].position, true);
            }
        }
    }

    public override bool StartCondition()
    {
        // Touch is checked before mouse here, the reverse of InputStatus. Either one rolls the
        // line and reports that the game may start.
        if (Input.touchCount > 0)
        {
            line.Roll();
            return true;
        }
        else if (Input.GetMouseButtonDown(0))
        {
            line.Roll();
            return true;
        }
        return false;
    }
    public override void OnReplay(RecordHit hit)
    {
    }
    public override void SetMode()
    {
        line.gameObject.SetActive(true);
    }
    public override void SetReplay()
    {
        line.gameObject.SetActive(false);
    }
}
