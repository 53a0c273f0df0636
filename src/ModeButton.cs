/*
 * Opens the child-mode selection panel for this button's assigned GameMode when the button is
 * clicked.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class ModeButton : MonoBehaviour
{

    public GameMode mode ;

    // Use this for initialization
    void Start()
    {
        GetComponentInChildren<Button>().onClick.AddListener(() =>
        {
            Game.instance.childModeSelect.Show(mode);
        });
    }
}
