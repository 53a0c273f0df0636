/*
 * Spawns numbered UI notes at random screen spots and scores them only when they are clicked in
 * ascending order. UpdateMode spawns notes through Create and raises the batch size
 * currentPatchLevel on a timer. It also drains Life faster as that size grows, while each correct
 * click restores a little. SetMode resets the counters and returns leftover pooled notes before a
 * round.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CountMode : GameMode
{
	[Header("CountMode")]
	public GameObject note;
	/// <summary>
	/// Notes that are spawned but not yet correctly clicked; its count decides when Create spawns
	/// more.
	/// </summary>
	List<GameObject> list = new List<GameObject>();
	List<GameObject> pair = new List<GameObject>();
	/// <summary>
	/// nextNum labels the next spawned note and currentNum is the label the next click must match;
	/// SetMode resets both to 1.
	/// </summary>
	int nextNum;
	int currentNum;

	public int startPatchLevel;
	public float levelUpTime;
	public int levelUpStep;
	int currentPatchLevel;
	float levelUpCount;
	float nextCreateCount;

	public float backBloodRate;
	public float buckleBloodRate;

	public override void UpdateMode()
	{
		Create();
		levelUpCount += Time.deltaTime;
		
		// The counter resets to 0 rather than subtracting levelUpTime, so the overshoot on the
		// crossing frame is dropped.
		if (levelUpCount > levelUpTime)
		{
			currentPatchLevel+=levelUpStep;
			levelUpCount = 0;
		}

		Life -= Time.deltaTime * currentPatchLevel * buckleBloodRate;
	}

	public void CreateNote(int num)
	{
		var go = ObjectPoolManager.Spawn(note);
		go.SetActive(true);
		var tr = go.GetComponent<RectTransform>();
		tr.SetParent(note.transform.parent);
		// Sibling index 0 draws the new note beneath older ones, keeping lower numbers on top.
		tr.SetSiblingIndex(0);
		tr.localScale = Vector3.one;
		tr.position = new Vector3(Game.random.Next((int)(Screen.width * 0.1f), (int)(Screen.width * 0.9f)), Game.random.Next((int)(Screen.height * 0.2f), (int)(Screen.height * 0.8f)), -num);

		var btn = go.GetComponentInChildren<Button>();
		// Pooled objects keep listeners from earlier spawns; clearing them leaves only this
		// spawn's closure.
		btn.onClick.RemoveAllListeners();
		var txt = go.GetComponentInChildren<Text>();
		txt.text = (nextNum++).ToString();
		txt.transform.localScale = ChildModeType == 0 ? Vector3.one : Vector3.zero;

		btn.onClick.AddListener(() =>
		{
			// A click on any other number does nothing; a correct one removes the note from list,
			// so Create can refill it.
			if (txt.text == currentNum.ToString())
			{
				currentNum++;
				go.GetComponentInChildren<TweenAnimation>().PlayOut();
				AddRecord(Vector2.zero, tr.position, false);
				Game.PlayEffect(Game.instance.soundHitFx);
				list.Remove(go);
				
				Life += Time.deltaTime * (1.0f / currentPatchLevel) * backBloodRate;
			}
		});
		go.GetComponentInChildren<TweenAnimation>().PlayIn();

		list.Add(go);
	}

	void Create()
	{
		if (ChildModeType == 0)
		{
			// In child mode 0, a full batch of currentPatchLevel notes appears only after every
			// note is cleared.
			if (list.Count == 0)
				for (int i = 0; i < currentPatchLevel; i++)
				{
					CreateNote(nextNum);
				}
		}
		else
		{
			nextCreateCount += Time.deltaTime;
			if (list.Count < currentPatchLevel && nextCreateCount > 0.1f)
			{
				CreateNote(nextNum);
				nextCreateCount = 0;
			}
		}
	}

	public override void InputStatus()
	{

	}

	public override bool StartCondition()
	{
		return Input.GetKeyDown(KeyCode.A) || Input.GetMouseButton(0) || Input.touchCount > 0;
	}

	void Clear()
	{
		for (int i = 0; i < list.Count; i++)
		{
			ObjectPoolManager.Unspawn(list[i]);
		}
		list.Clear();
		pair.Clear();
	}

	public override void SetMode()
	{
		nextNum = 1;
		currentNum = nextNum;
		currentPatchLevel = startPatchLevel;
		nextCreateCount = 0.1f;
		note.SetActive(false);
		standard.SetScoreColorOp(0.5f);
		Clear();
	}

	public override void EndMode()
	{
		Clear();
	}

	public override void OnClose()
	{
		standard.SetScoreColorOp(1);
		base.OnClose();
		Clear();
	}


	public override void OnReplay(RecordHit hit)
	{

	}

}
