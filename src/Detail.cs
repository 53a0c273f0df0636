/*
 * Shows one play record of a game mode: the score, who played it and when, and the mode
 * description. The player line turns red for an empty-hit record. When the mode supports replays,
 * a coroutine makes sure the record's hit data is loaded. It reads a local XML file for local
 * records, or posts the record's gui to the replay URL for the others. The curve and replay button
 * appear only once the data count equals the hit count. Replay shows the mode and replays the
 * record; delete removes the record and hides the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class Detail : Panel
{
    [Header("Detail")]
    public Button share;
    public Button replay;
    public Button delete;
    public Text playDetail;
    public Text modeDetail;
    public Text scoreTitle;
    public Text score;
    public CurveAgent curve;

    GameMode gameMode;
    Record record;
    Coroutine loadReplay;
    // Use this for initialization
    void Start()
    {
        replay.onClick.AddListener(() =>
        {
            if (gameMode)
            {
                gameMode.Show();
                gameMode.Replay(record);
            }
        });
        delete.onClick.AddListener(() =>
        {
            if (gameMode)
            {
                Game.DeleteRecord(record);
                Hide();
            }
        });
    }

    // Update is called once per frame
    void Update()
    {

    }

    internal void Show(Record r, GameMode gm)
    {
        gameMode = gm;
        record = r;
        Show();
    }

    public override void OnShow()
    {
        scoreTitle.text = gameMode.sortScoreByHps ? "HITS/S" : "SCORE";
        // Hits per second is shown with two decimals, so 3.456 displays as 3.46; otherwise the raw
        // hit count is shown.
        score.text = gameMode.sortScoreByHps ? record.hps.ToString("F2") : record.hits.ToString();
        playDetail.text = string.Format("Played by {0} at {1}", record.name, record.date);
        modeDetail.text = gameMode.ModeDescription;
        playDetail.color = record.IsEmptyHit ? Color.red : Color.white;
        // The curve and replay button stay hidden unless LoadReplay confirms usable data, so a
        // mode without replay support never shows them.
        curve.gameObject.SetActive(false);
        replay.gameObject.SetActive(false);
        delete.gameObject.SetActive(record.IsLocal);
        if (gameMode.supportReplay)
        {
            // Any earlier load is stopped so that only one LoadReplay runs at a time.
            if (loadReplay != null)
                StopCoroutine(loadReplay);
            loadReplay = StartCoroutine(LoadReplay());
        }

    }

    IEnumerator LoadReplay()
    {
        // Data is fetched when it is missing or when its count differs from record.hits.
        if (record.Data() == null || record.Data().Count != record.hits)
        {
            if (record.IsLocal)
                record.SetData(XmlHelper.Deserialize<List<RecordHit>>("Data/" + record.gui.ToString()));
            else
            {
                WWWForm form = new WWWForm();
                form.AddField("gui", record.gui.ToString());
                WWW www = new WWW(Game.instance.getReplayUrl, form);
                yield return www;
                if (www.error != null)
                {
                    Debug.Log(www.error);
                    yield break;
                }
                if (string.IsNullOrEmpty(www.text))
                {
                    Debug.Log("can not dl replay data");
                    yield break;
                }
                record.SetData(XmlHelper._Deserialize<List<RecordHit>>(www.text));
            }
        }
        // Checked again after loading. A failed or short load ends here and leaves the curve and
        // replay button hidden.
        if (record.Data() == null || record.Data().Count != record.hits)
        {
            yield break;
        }
        curve.gameObject.SetActive(true);
        replay.gameObject.SetActive(true);
        curve.SetRecord(record);
        curve.DrawAll();
    }
}
