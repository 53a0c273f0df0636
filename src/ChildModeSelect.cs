/*
 * Sets up a game mode the player has chosen before it is played. A caller passes the mode through
 * Show(gm), and OnShow then resets the mode to its defaults. For each of the child-mode, timing
 * and key-count lists, OnShow hides the selector panel when the list is empty, or else binds it
 * and preselects the mode's current value. Selector callbacks write the player's picks back into
 * the mode. The start and high-score buttons do nothing unless a mode is set and it allows
 * starting.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChildModeSelect : Panel
{
    [Header("ChildModeSelect")]
    public Text childModeName;
    public SelectParam childModeSelect;
    public GameObject childModeSelectPanel;

    public SelectParam timeSelect;
    public GameObject timeSelectPanel;

    public SelectParam keySelect;
    public GameObject keySelectPanel;

    public Button start;
    public Button highScore;
    GameMode gameMode;

    // Use this for initialization
    public void Start()
    {
        start.onClick.AddListener(() =>
        {
            if (gameMode && gameMode.IsAllowStart)
            {
                gameMode.Show();
            }
        });
        highScore.onClick.AddListener(() =>
        {
            if (gameMode && gameMode.IsAllowStart)
            {
                Game.instance.highScore.Show(gameMode);
            }
        });
        childModeSelect.Action = (data) =>
        {
            if (gameMode)
                gameMode.ChildModeType = data;
        };
        keySelect.Action = (data) =>
        {
            // Key and timing picks are applied only when the value is in the mode's own list, so
            // any other value is ignored. Child-mode picks are written without that check.
            if (gameMode && gameMode.mutilKeys.Contains(data))
                gameMode.KeyCount = data;
        };
        timeSelect.Action = (data) =>
        {
            if (gameMode && gameMode.timings.Contains(data))
                gameMode.Timing = data;
        };
    }

    // Update is called once per frame
    void Update()
    {

    }

    internal void Show(GameMode gm)
    {
        // The mode is stored before the base Show is called, since OnShow reads gameMode without a
        // null check.
        gameMode = gm;
        Show();
    }

    public override void OnShow()
    {
        // Uses the panel's own title when no mode is set.
        Game.Title = gameMode ? gameMode.ModeName : title;

        childModeName.text = gameMode.childGameModeName;
        // SetDefault runs before the binding below, so each selector is preselected with the reset
        // values.
        gameMode.SetDefault();

        if (gameMode.childGameModes.Count == 0)
        {
            childModeSelectPanel.SetActive(false);
        }
        else
        {
            childModeSelectPanel.SetActive(true);
            childModeSelect.Bind(gameMode.childGameModes);
            childModeSelect.Select(gameMode.ChildModeType, true);
        }

        if (gameMode.timings.Count == 0)
        {
            timeSelectPanel.SetActive(false);
        }
        else
        {
            timeSelectPanel.SetActive(true);
            timeSelect.Bind(gameMode.timings);
            timeSelect.Select(gameMode.Timing, true);
        }
        if (gameMode.mutilKeys.Count == 0)
        {
            keySelectPanel.SetActive(false);
        }
        else
        {
            keySelectPanel.SetActive(true);
            keySelect.Bind(gameMode.mutilKeys);
            keySelect.Select(gameMode.KeyCount, true);
        }

    }
}
