/*
 * Runs the in-game HUD for a game mode. It shows the score, timer, tutorial hint and a speed
 * readout during replays. The retry and home buttons are hidden by setting their x scale to 0, not
 * by deactivating them. Their listeners call into the mode stored by SetMode. The class also
 * spawns pooled hit and scratch effects under this object and reports whether the pointer is over
 * either button.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class StandardMode : MonoBehaviour
{
    public Text score;
    public Button retry;
    public Button home;
    public Text time;
    public Text tutorial;
    public Text v;

    public HitFx hitFx;
    public ScratchFx scratchFx;

    public float scoreScale = 1.2f;
    public float scoreScaleSpeed = 0.05f;

    GameMode _currentMode;

    // Use this for initialization
    public void Start()
    {
        // Listeners are cleared before they are added, so calling Start again does not stack
        // duplicate handlers.
        retry.onClick.RemoveAllListeners();
        retry.onClick.AddListener(() => { _currentMode.ReStart(); });

        home.onClick.RemoveAllListeners();
        home.onClick.AddListener(() => { _currentMode.Hide(); });
    }

    public void OnDisable()
    {
    }

    public void OnEnable()
    {
    }

    // Update is called once per frame
    public void Update()
    {
        ScaleScore();
    }

    public void ReStart()
    {
        v.gameObject.SetActive(false);
        // A scale of (0,1,1) collapses the button to zero width, hiding it while it stays active.
        retry.transform.localScale = new Vector3(0, 1, 1);
        home.transform.localScale = new Vector3(1, 1, 1);
    }
    public void Replay(Record r)
    {
        tutorial.gameObject.SetActive(false);
        v.gameObject.SetActive(true);
        SetVText(0);
    }
    public void SetScoreText(int score)
    {
        this.score.text = score.ToString();
        // A nonzero score pops the label to scoreScale, and ScaleScore shrinks it back every
        // frame. A zero score shows the tutorial again.
        if (score != 0)
        {
            this.score.rectTransform.localScale = new Vector3(scoreScale, scoreScale, 1);
            tutorial.gameObject.SetActive(false);
        }
        else
        {
            tutorial.gameObject.SetActive(true);
        }
    }
    public void SetScoreColorOp(float op)
    {
        var color = this.score.color;
        color.a = op;
        this.score.color = color;
    }
    public void SetTimeText(float t)
    {
        time.text = TimeString(t);
    }
    public void HideTutorial()
    {
        tutorial.gameObject.SetActive(false);
    }
    public void SetVText(float t)
    {
        v.text = string.Format("Speed:{0:F2}", t);
    }

    public void SetMode(GameMode mode)
    {
        _currentMode = mode;
        // The chosen text is a format string whose {0} is the mode name. An empty tutorialInfo
        // falls back to a default phrase.
        tutorial.text = string.Format(string.IsNullOrEmpty(mode.tutorialInfo) ?
                "{0} on the screen as fast as you can!" : mode.tutorialInfo, _currentMode.ModeName);
    }
    public string TimeString(float t)
    {
        // Negative times are clamped to 0, which displays as "00.00".
        if (t < 0)
        {
            t = 0;
        }
        // Rounded to hundredths first, so 19.996 gives "20.00" and not "1"+"10.00".
        t = (float)System.Math.Round(t, 2);
        // Tens and remainder are printed side by side: 23.456 rounds to 23.46 and gives "2" +
        // "3.46", while 5 gives "0" + "5.00" = "05.00".
        return string.Format("{0}{1:F2}", (int)(t / 10), t % 10);
    }

    public void HideBtn()
    {
        retry.transform.localScale = new Vector3(0, 1, 1);
        home.transform.localScale = new Vector3(0, 1, 1);
    }
    public void ShowRetryBtn()
    {
        retry.transform.localScale = new Vector3(1, 1, 1);
        home.transform.localScale = new Vector3(0, 1, 1);
        HideTutorial();
    }

    public void ScaleScore()
    {
        var rect = score.rectTransform;
        // With the defaults 1.2 and 0.05, the label shrinks back to 1 in 4 frames, and Max then
        // holds it at 1.
        rect.localScale -= new Vector3(scoreScaleSpeed, scoreScaleSpeed, 0);
        score.rectTransform.localScale = Vector3.Max(score.rectTransform.localScale, Vector3.one);
    }

    public bool OverPauseBtn()
    {
        // A pointer event at the current mouse position is raycast through Game.instance.ray. The
        // result is true if any hit is the retry or home object.
        PointerEventData eventData = new PointerEventData(EventSystem.current);
        eventData.pressPosition = Input.mousePosition;
        eventData.position = Input.mousePosition;
        List<RaycastResult> results = new List<RaycastResult>();
        Game.instance.ray.Raycast(eventData, results);
        for (int i = 0; i < results.Count; i++)
        {
            if (results[i].gameObject == retry.gameObject ||
                results[i].gameObject == home.gameObject)
            {
                return true;
            }
        }
        return false;
    }

    public HitFx CreateHitFx(Vector2 pos)
    {
        // A copy of the score label gets a FlashFx that starts at the label's current alpha and is
        // placed over the original.
        FlashFx fx = GameObject.Instantiate(score.gameObject).AddComponent<FlashFx>();
        fx.startA = score.color.a;
        fx.transform.SetParent(score.transform.parent);
        fx.gameObject.SetActive(true);
        fx.transform.localScale = Vector3.one;
        fx.transform.position = score.transform.position;

        var hit = ObjectPoolManager.Spawn(hitFx.gameObject).GetComponent<HitFx>();
        // SetParent keeps the world position by default, which can change the local scale, so the
        // scale is reset to one afterwards.
        hit.transform.SetParent(this.gameObject.transform);
        hit.gameObject.SetActive(true);
        hit.transform.localScale = Vector3.one;
        hit.Position = pos;
        return hit;
    }

    public ScratchFx CreateScratchFx(Vector2 start, Vector2 end)
    {
        var fx = ObjectPoolManager.Spawn(scratchFx.gameObject).GetComponent<ScratchFx>();
        fx.transform.SetParent(this.gameObject.transform);
        fx.gameObject.SetActive(true);
        fx.SetLine(start, end);
        return fx;
    }
}
