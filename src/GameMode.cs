/*
 * ReStart builds a fresh Record from the chosen child mode, timing and key count and arms
 * StartCondition. Live play then runs InputStatus with the clock and UpdateMode each frame, until
 * the end check saves the Record and shows the result one second later. Replay feeds the recorded
 * hits to OnReplay on the same clock and hides the panel at the end. Life is the shared bar's
 * value, so the modes and the clock all read and write that bar.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Base class for the modes. Update drives a small state machine through the update/condition
/// delegate pairs: start → input → clear, or replay → clear.
/// </summary>
public abstract class GameMode : Panel
{
	[Header("GameMode")]
	public string childGameModeName;
	public string tutorialInfo;
	public bool supportReplay;
	public bool sortScoreByHps;
	public List<SelectParamPair> childGameModes;
	public List<int> mutilKeys;
	public List<int> timings;
	public StandardMode standard;
	/// <summary>
	/// _timeCount counts down from _timing when runMinusTime is true, else up from 0; NowTime turns
	/// either into elapsed seconds.
	/// </summary>
	private float _timeCount;
	public bool runMinusTime = true;
	/// <summary>
	/// -1 marks a setting not yet chosen; SetDefault and IsAllowStart test for it.
	/// </summary>
	private int _childModeType = -1;
	private int _score = -1;
	private int _timing = -1;
	private int _keyCount = -1;
	private Record _record;
	protected Queue<RecordHit> _hits = new Queue<RecordHit>();
	public delegate bool ConditionMethod();
	public delegate void UpdateMethod();
	public UpdateMethod update;
	public ConditionMethod condition;
	public abstract void InputStatus();
	public abstract bool StartCondition();
	public abstract void OnReplay(RecordHit hit);
	public virtual void EndMode()
	{

	}

	public virtual void UpdateMode()
	{

	}

	public virtual void SetMode()
	{

	}

	//开始时的额外操作
	public virtual void SetReplay()
	{

	}

	public virtual void ClearStatus()
	{

	}

	public virtual bool EndCondition()
	{
		return false;
	}

	public virtual bool ReplayCondition()
	{
		return EndCondition();
	}

	RecordHit lastHit;
	public void ReplayStatus()
	{
		// Drains every hit whose time has passed, in recorded order, so a long frame replays
		// several at once.
		while (_hits.Count != 0 && _hits.Peek().time < NowTime)
		{
			AddScore(1);
			OnReplay(lastHit = _hits.Dequeue());
			if (_hits.Count != 0)
			{
				// Shows the rate up to the next hit: a hit at 2.0 s followed by one at 2.5 s shows
				// 2.
				standard.SetVText(1.0f / (_hits.Peek().time - lastHit.time));
			}
		}
	}

	public void Start()
	{
	}

	public void SetDefault()
	{
		// Each unset setting takes the first offered option; a setting with no options stays -1.
		if (_childModeType==-1&&childGameModes.Count!=0)
		{
			_childModeType = childGameModes[0].data;

		}

		if (_keyCount==-1&&mutilKeys.Count!=0)
		{
			_keyCount=mutilKeys[0];
		}

		if (_timing==-1&&timings.Count!=0)
		{
			_timing=timings[0];
		}
	}

	void Update()
	{
		if (update != null)
		{
			// Delegate equality compares target and method, so these checks tell which phase is
			// active.
			if (update == InputStatus || update == ReplayStatus)
			{
				RunTime(runMinusTime);
				UpdateMode();
			}
			// During live input, update runs only while life remains.
			if (update != InputStatus || Life > 0)
				update();
		}

		// These blocks run in sequence, so a condition set here is tested again in this same
		// frame.
		if (condition == StartCondition)
		{
			if (!standard.OverPauseBtn() && condition())
			{
				update = InputStatus;
				condition = EndCondition;
				standard.ShowRetryBtn();
			}
		}

		if (condition == EndCondition)
		{
			if (condition() || Life <= 0)
			{
				update = ClearStatus;
				condition = null;
				// When counting up, the elapsed time is the round's length, so it is stored before
				// SetTime(0) clears it.
				if (!runMinusTime)
				{
					_record.totalTime = _timeCount;
				}
				Life = 0;
				SetTime(0);
				EndMode();


				Game.SaveRecord(this, _record);
				StartCoroutine(WaitPanelJump());
			}
		}
		if (condition == ReplayCondition)
		{
			if (condition() || Life <= 0)
			{
				update = ClearStatus;
				condition = null;
				Hide();
			}
		}
	}

	IEnumerator WaitPanelJump()
	{
		standard.HideBtn();
		yield return new WaitForSeconds(1);
		Game.instance.result.Show(_record, this);
	}

	public void RunTime(bool minus = true)
	{
		// With minus false a negative delta is subtracted, so the clock counts up.
		SetTime(_timeCount - (minus ? Time.deltaTime : -Time.deltaTime));
		if (minus)
		{
			// Counting down overwrites Life with the remaining fraction: 15 s left of 30 gives
			// 0.5.
			Life = _timeCount / _timing;
		}
	}

	public void SetTime(float t)
	{
		_timeCount = t;
		standard.SetTimeText(_timeCount);
	}

	public float Life
	{
		get { return Game.instance.bar.value; }
		set { Game.instance.bar.value = value; }
	}

	internal void Replay(Record r)
	{
		_record = r;
		_hits = r.ToQueue();
		condition = ReplayCondition;
		update = ReplayStatus;
		standard.Replay(r);
		SetReplay();
	}

	public void ReStart()
	{
		// Toggling the object off and on re-runs its OnDisable and OnEnable callbacks before the
		// round is rebuilt.
		gameObject.SetActive(false);
		gameObject.SetActive(true);
		// The Record captures the player and the chosen settings once per round; AddRecord appends
		// every hit to it.
		_record = new Record(Settings.local.currentPlayerName, this.ModeName, _childModeType, _timing, _keyCount);

		_score = 0;
		standard.ReStart();
		standard.SetScoreText(_score);
		condition = StartCondition;
		update = null;
		Life = 1;
		SetTime(timings.Count == 0 ? 0 : _timing);

		SetMode();
	}

	public void CreateHitFx(Vector2 pos)
	{
		CreateHitFx(pos, Game.instance.soundHitFx, 0);
	}

	public void CreateHitFx(Vector2 pos, float angle)
	{
		CreateHitFx(pos, Game.instance.soundHitFx, angle);
	}

	public void CreateHitFx(Vector2 pos, AudioClip sound, float angle)
	{
		standard.CreateHitFx(pos).transform.localRotation = Quaternion.Euler(0, 0, angle);
		Game.PlayEffect(sound);
	}


	public ScratchFx CreateScratchFx(Vector2 start, Vector2 end)
	{
		return standard.CreateScratchFx(start, end);
	}

	private void AddScore(int i = 1)
	{
		_score += i;
		standard.SetScoreText(_score);
	}

	public void AddRecord(Vector2 start, Vector2 end, bool createHitFxAtEndPoint = true)
	{
		_record.Add(NowTime, start, end);
		AddScore(1);
		if (createHitFxAtEndPoint)
			CreateHitFx(end);
	}

	public Record PlayRecord { get { return _record; } }
	public int KeyCount { get { return _keyCount; } set { _keyCount = value; } }
	public int Timing
	{
		get
		{
			return _timing;
		}
		set
		{
			_timing = value;
		}
	}

	public float NowTime
	{
		// A 60 s countdown with 45 s left gives 15 s elapsed.
		get { return runMinusTime ? _timing - _timeCount : _timeCount; }
	}

	public int ChildModeType
	{
		get
		{
			return _childModeType;
		}
		set
		{
			_childModeType = value;
		}
	}

	/// <summary>
	/// RhythmMode gives "Rhythm".
	/// </summary>
	public string ModeName { get { return GetType().Name.Replace("Mode", string.Empty); } }

	public string ModeDescription
	{
		get
		{
			string i = ModeName;
			if (ChildModeType != -1)
				i += string.Format(" in {0} {1}", childGameModes[ChildModeType].title, childGameModeName);
			// With no child mode or key count and Timing 30, ShakeMode reads "Shake at 30s".
			if (KeyCount != -1)
				i += string.Format(" with {0} finger(s)", KeyCount);
			if (Timing != -1)
				i += string.Format(" at {0}s", Timing);
			return i;
		}
	}

	public bool IsAllowStart
	{
		get
		{
			if (_keyCount==-1&& mutilKeys.Count!=0)
			{
				return false;
			}

			if (_timing==-1&&timings.Count!=0)
			{
				return false;
			}

			if (_childModeType == -1 && childGameModes.Count != 0)
			{
				return false;
			}

			return true;
		}
	}

	public override void OnShow()
	{
		Game.ShowBackButton = false;
		Game.PlayBGM(true);
		standard.SetMode(this);
		standard.gameObject.SetActive(true);
		var t = Game.instance.bar.colors;
		// An opaque disabled colour shows the bar during play; OnClose sets its alpha to 0.
		t.disabledColor = new Color(1, 1, 1, 1);
		Game.instance.bar.colors = t;
		ClearFx();
		ReStart();
	}

	public override void OnClose()
	{
		standard.gameObject.SetActive(false);
		var t = Game.instance.bar.colors;
		t.disabledColor = new Color(1, 1, 1, 0);
		Game.instance.bar.colors = t;
		Game.PlayBGM(false);
	}

	public override void OnCloseFinish()
	{
		ClearFx();
		Game.instance.bar.value = 0;
	}

	void ClearFx()
	{
		ClearType<HitFx>();
		ClearType<ScratchFx>();
		ClearType<FlashFx>();
	}

	void ClearType<T>() where T : MonoBehaviour
	{
		// Passing true includes inactive children, so hidden effects under this panel and under
		// standard are unspawned too.
		var obj = gameObject.GetComponentsInChildren<T>(true);
		for (int i = 0; i < obj.Length; i++)
		{
			ObjectPoolManager.Unspawn(obj[i].gameObject);
		}
		obj = standard.GetComponentsInChildren<T>(true);
		for (int i = 0; i < obj.Length; i++)
		{
			ObjectPoolManager.Unspawn(obj[i].gameObject);
		}
	}
}
