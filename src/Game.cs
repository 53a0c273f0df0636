/*
 * Runs the app shell. Awake sets up the window, data folder, settings and boot info, and Start
 * pushes already-active panels onto Panel.stackPanel or shows a first panel. Update counts run
 * time, turns Escape into hiding the top panel and eases music volume toward the target set by
 * PlayBGM. Local records sit in a lazily loaded list, saved as an index file plus one file per
 * record, and are wiped when the stored record version differs from recordVersion. Static setters
 * drive the shared title, logo, back button, bar and player-info animations that Panel.Show and
 * Hide call, and BlockTouchCount gates input while transitions run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class Game : MonoBehaviour
{

	/// <summary>
	/// Set in Awake; every static member below reaches the scene objects through it, so they need
	/// Awake to have run first.
	/// </summary>
	public static Game instance;
	public string gameVersion;
	/// <summary>
	/// Compared as a string with the version saved in gameInfo.xml; any mismatch deletes the whole
	/// Data directory, so changing it discards every saved record.
	/// </summary>
	public System.Version recordVersion = new System.Version(1, 5);
	[Header("Game")]
	public Result result;
	public Detail detail;
	public Main main;
	public HighScore highScore;
	public ModeSelect modeSelect;
	public ChildModeSelect childModeSelect;
	public Settings settings;
	public About about;
	public Flash flash;
	public AudioClip soundHitFx;
	public GameObject blockInput;
	public AudioSource bgm;
	public AudioSource effect;
	public UnityEngine.UI.GraphicRaycaster ray;

	public TweenAnimation logoAnimation;
	public TweenAnimation backAnimation;
	public TweenAnimation titleAnimation;
	public TweenAnimation barAnimation;
	public UnityEngine.UI.Slider bar;
	public TweenAnimation playerInfoAnimation;

	public string uploadScoreUrl;
	public string getScoreListUrl;
	public string getReplayUrl;
	public string getVersionUrl;
	public string getPlayerInfoUrl;
	public string getAboutUrl;

	UnityEngine.UI.Text title;
	/// <summary>
	/// Null until LoadRecord first runs and never null after that; GetRecord writes localRank onto
	/// these same objects.
	/// </summary>
	internal List<Record> localRecords;
	GameInfo info;
	/// <summary>
	/// Count of running transitions; while it is above zero the blockInput object is shown and
	/// Escape is ignored.
	/// </summary>
	int blockCount;
	/// <summary>
	/// Target volume that Update ramps bgm toward; only PlayBGM sets it.
	/// </summary>
	float bgmVolume;
	/// <summary>
	/// Handle of the running GetPlayerInfo request, kept so RefreshPlayerInfo can stop it.
	/// </summary>
	Coroutine playerInfo;

	public static System.Random random = new System.Random();

	public void Awake()
	{
		instance = this;
		if (!Application.isMobilePlatform)
		{
			// Desktop builds get a fixed portrait window of 480 by 800, while mobile keeps the
			// device screen.
			Screen.SetResolution(480, 800, false);
		}
		XmlHelper.UseDirectory("Data");
		ObjectPoolManager.Init();
		Settings.LoadSettings();
		UnityEngine.Input.simulateMouseWithTouches = false;
		info = XmlHelper.Deserialize<GameInfo>("gameInfo.xml");
		// A null result here is treated as a first boot, so the fresh info is checked against
		// recordVersion and old Data contents are cleared on a mismatch.
		if (info == null)
		{
			info = new GameInfo();
			CheckRecord();
		}
		// The boot count is saved at once; running restarts at zero each launch, while
		// totalRunning keeps adding up across sessions.
		++info.bootCount;
		info.running = 0;
		XmlHelper.Serialize(info, "gameInfo.xml");

		titleAnimation.gameObject.SetActive(true);
		backAnimation.gameObject.SetActive(true);

		title = titleAnimation.GetComponent<UnityEngine.UI.Text>();
		// The back button hides the top panel only while more than one panel is stacked, so the
		// root panel can't be closed.
		backAnimation.GetComponent<Button>().onClick.AddListener(() =>
		{
			if (Panel.stackPanel.Count > 1)
			{
				Panel.stackPanel.Peek().Hide();
			}
		});

		// The logo and title start played out, and the first Panel.Show then sets them for its own
		// panel.
		Logo = false;
		Title = string.Empty;

		Application.targetFrameRate = 60;
	}
	void Start()
	{
		// Panels that are already active are pushed in the order found, so the last active one
		// becomes the top; every panel, active or not, gets its connectButton bound here once.
		var panels = transform.parent.GetComponentsInChildren<Panel>(true);
		for (int i = 0; i < panels.Length; i++)
		{
			panels[i].BindButton();
			if (panels[i].gameObject.activeInHierarchy)
			{
				Panel.stackPanel.Push(panels[i]);
			}
		}
		// With no active panel, the flash panel is shown if it is assigned, otherwise main.
		if (Panel.stackPanel.Count == 0)
		{
			if (flash)
			{
				flash.Show();
			}
			else
			{
				main.Show();
			}
		}
	}
	void Update()
	{
		info.running += Time.deltaTime;
		info.totalRunning += Time.deltaTime;
		// Escape acts like the back button, but only once no transition is running.
		if (Input.GetKeyUp(KeyCode.Escape) && blockCount == 0 && Panel.stackPanel.Count >1)
		{
			Panel.stackPanel.Peek().Hide();
		}
		// Volume steps 0.05 per frame toward the target and stops on it, so going from 1 to 0.2
		// takes 16 frames, about a quarter second at 60 fps.
		if (bgm.volume > bgmVolume) bgm.volume = Mathf.Max(bgmVolume, bgm.volume - 0.05f);
		else if (bgm.volume < bgmVolume) bgm.volume = Mathf.Min(bgmVolume, bgm.volume + 0.05f);
	}
	/// <summary>
	/// A name that is empty or contains "local" in any letter case counts as not logged in; the
	/// player-info box and its request depend on this.
	/// </summary>
	public static bool Logged()
	{
		return !(Settings.local.currentPlayerName.ToLower().Contains("local") || string.IsNullOrEmpty(Settings.local.currentPlayerName));
	}
	public static Vector2 GetRandomVector2()
	{
		return new Vector2(random.Next(0,Screen.width), random.Next(0, Screen.height));
	}

	public static void SaveRecord(GameMode mode, Record r)
	{
		// Only a valid record that passes the rank check is kept, and it is written twice: its own
		// data goes to a file named by its gui, then the whole index list is rewritten.
		if (r != null && r.IsValid && GetRecordRank(mode, r,RankType.Local) <= 50)
		{
			if (instance.localRecords == null) LoadRecord();
			instance.localRecords.Add(r);
			XmlHelper.Serialize(r.Data(), "Data/" + r.gui);
			XmlHelper.Serialize(instance.localRecords, "Data/localRecords");
		}
	}
	public static void DeleteRecord(Record r)
	{
		// Removes the record from the index, deletes its data file and rewrites the index so both
		// stay in step.
		if (instance.localRecords == null) LoadRecord();
		instance.localRecords.Remove(r);
		XmlHelper.Delete("Data/" + r.gui);
		XmlHelper.Serialize(instance.localRecords, "Data/localRecords");
	}
	public static void LoadRecord()
	{
		// Loads only once, and CheckRecord runs first so data written under another record version
		// is deleted before reading.
		if (instance.localRecords == null)
		{
			instance.CheckRecord();
			instance.localRecords = XmlHelper.Deserialize<List<Record>>("Data/localRecords");
		}
		// A null result from deserializing becomes an empty list, so callers can always use
		// localRecords after this.
		if (instance.localRecords == null)
		{
			instance.localRecords = new List<Record>();
		}
	}
	void CheckRecord()
	{
		if (info.currentRecordVersion != recordVersion.ToString())
		{
			ResetRecord();
		}
	}
	void ResetRecord()
	{
		// Deletes and recreates Data, then stamps the current version so the reset happens only
		// once per version change.
		XmlHelper.DeleteDirectory("Data");
		XmlHelper.UseDirectory("Data");
		info.currentRecordVersion = recordVersion.ToString();
		XmlHelper.Serialize(info, "gameInfo.xml");
	}


	public void OnApplicationQuit()
	{
		// Saves info so running and totalRunning time survive the session.
		XmlHelper.Serialize(info, "gameInfo.xml");
	}



	/// <summary>
	/// Each increment must be matched by a decrement, as Panel does in its animation coroutines; a
	/// missed decrement leaves input blocked.
	/// </summary>
	public static int BlockTouchCount
	{
		get { return instance.blockCount; }
		set
		{
			instance.blockCount = value;
			instance.blockInput.SetActive(value != 0);
		}
	}
	public static string Title
	{
		set
		{
			// An empty title plays out first and clears the text only when the animation finishes,
			// so the old text stays visible while it fades.
			if (value == String.Empty)
			{
				instance.titleAnimation.OnFinish = () =>
				{
					instance.title.text = value;
				};
				instance.titleAnimation.PlayOut();
			}
			else
			{
				instance.title.text = value;
				// Dropping OnFinish keeps a callback left by an earlier empty title from clearing
				// this new text.
				instance.titleAnimation.OnFinish = null;
				instance.titleAnimation.PlayIn();
			}
		}
	}
	public static bool Logo
	{
		set
		{
			if (value)
			{
				// The logo object is made active before PlayIn, since it may be hidden in the
				// scene.
				if (!instance.logoAnimation.gameObject.activeInHierarchy)
					instance.logoAnimation.gameObject.SetActive(true);
				instance.logoAnimation.PlayIn();
			}

			else
			{
				instance.logoAnimation.PlayOut();
			}

		}
	}
	public static bool ShowBackButton
	{
		set
		{
			if (value) instance.backAnimation.PlayIn();
			else instance.backAnimation.PlayOut();
		}
	}
	public static bool ShowBar
	{
		set
		{
			if (value) instance.barAnimation.PlayIn();
			else instance.barAnimation.PlayOut();
		}
	}



	/// <summary>
	/// Sets only the target, which Update eases bgm toward: 0.2 in game, 1 elsewhere, and 0 when
	/// music is turned off in settings.
	/// </summary>
	public static void PlayBGM(bool ingame)
	{
		if (Settings.local.openMusic)
		{
			if (ingame)
			{
				instance.bgmVolume = 0.2f;
			}
			else instance.bgmVolume = 1f;
		}
		else
		{
			instance.bgmVolume = 0;
		}
	}
	public static void PlayEffect(AudioClip clip)
	{
		if (Settings.local.openSoundFx)
		{
			instance.effect.PlayOneShot(clip);
		}
	}



	/// <summary>
	/// Filters stored records by mode, sorts them by hits descending with ties going to the earlier
	/// date, and numbers them from 1.
	/// </summary>
	public static List<Record> GetRecord(GameMode mode, Record containRecord = null)
	{
		LoadRecord();
		List<Record> records = new List<Record>();
		List<Record> origin = instance.localRecords;
		for(int i = 0; i < origin.Count;++i)
		{
			if (origin[i].IsMode(mode))
			{
				records.Add(origin[i]);
			}
		}
		records.Sort((a, b) =>
		{
			if (a.hits > b.hits) return -1;
			else if (a.hits == b.hits)
			{
				if (a.date < b.date) return -1;
				else return a.date > b.date ? 1 : 0;
			}
			else return 1;
		});
		for (int i = 0; i < records.Count; ++i)
		{
			records[i].localRank = i + 1;
		}
		// With containRecord given, only its neighbours are kept, from one rank above to one
		// below, widened to three at the ends. With 5 records and containRecord at rank 5, start
		// is 4 and end is 5, then start moves to 3, leaving ranks 3 to 5. At rank 1, end moves
		// from 2 to 3. With only two records, both are kept.
		if (containRecord != null && records.Contains(containRecord))
		{
			int start = containRecord.localRank == 1 ? 1 : containRecord.localRank - 1;
			int end = containRecord.localRank == records.Count ? records.Count : containRecord.localRank + 1;
			if (start == records.Count - 1 && records.Count > 2) start = records.Count - 2;
			if (end == 2 && records.Count > 2) end = 3;
			records.RemoveAll(a => a.localRank < start || a.localRank > end);

		}


		return records;
	}
	/// <summary>
	/// Ranks by hps, not hits, among the records of the mode, and returns the 1-based position of
	/// this exact object, or -1 when it isn't among them. List.Sort is unstable, so records with
	/// equal hps may come out in any order.
	/// </summary>
	public static int  GetRecordRank(GameMode mode, Record containRecord,RankType type)
	{
		LoadRecord();
		List<Record> records = new List<Record>();
		List<Record> origin = instance.localRecords;
		for (int i = 0; i < origin.Count; ++i)
		{
			if (origin[i].IsMode(mode))
			{
				records.Add(origin[i]);
			}
		}
		records.Sort((a,b)=>
		{
			if (a.hps > b.hps) return -1;
			else if (a.hps == b.hps) return 0;
			else return 1;
		});
		for (int i = 0; i <records.Count; ++i)
		{
			if (records[i] == containRecord) return i + 1;
		}
		return -1;
	}

	public static void RefreshPlayerInfo()
	{
		// A request still running is stopped first, so only the newest one writes the text.
		if (instance.playerInfo != null) instance.StopCoroutine(instance.playerInfo);
		instance.playerInfo = instance.StartCoroutine(instance.GetPlayerInfo());
	}
	IEnumerator GetPlayerInfo()
	{
		var playerInfoText = instance.playerInfoAnimation.GetComponentInChildren<UnityEngine.UI.Text>();
		// Without a valid name, shows a hint for three seconds and then plays the box out.
		if (!Logged())
		{
			playerInfoText.text = "Modify the player name in the\n settings to upload scores.";
			yield return new WaitForSeconds(3);
			instance.playerInfoAnimation.PlayOut();
			yield break;
		}

		playerInfoText.text = string.Format("Loading {0} profile...", Settings.local.currentPlayerName);
		WWWForm getPlayerInfoForm = new WWWForm();
		getPlayerInfoForm.AddField("name", Settings.local.currentPlayerName);
		WWW getPlayerInfoOperate = new WWW(instance.getPlayerInfoUrl, getPlayerInfoForm);
		yield return getPlayerInfoOperate;
		// A network error replaces the box text with the error message and ends the request.
		if (getPlayerInfoOperate.error != null)
		{
			Debug.Log("net:getPlayerInfo failed");
			Debug.Log(getPlayerInfoOperate.error);
			Debug.Log(getPlayerInfoOperate.text);
			playerInfoText.text = getPlayerInfoOperate.error;
			yield break;
		}
		string[] data = getPlayerInfoOperate.text.Split('|');
		// The reply must split on '|' into exactly three fields; anything else is logged and the
		// loading text stays.
		if (data.Length != 3)
		{
			Debug.Log("net:getPlayerInfo failed");
			Debug.Log(getPlayerInfoOperate.text);
			yield break;
		}
		playerInfoText.gameObject.SetActive(true);
		playerInfoText.text = string.Format("<color=#FFC6A1FF><b>{0}</b></color>\nRank #{1}\nExp. {2}",Settings.local.currentPlayerName,data[0],data[2],data[1]);
	}
	public static bool ShowPlayerInfo
	{
		set
		{
			// Ignored when not logged in, so the box keeps its current state.
			if (!Logged())
			{
				return;
			}
			if (value)
			{
				instance.playerInfoAnimation.PlayIn();
			}
			else instance.playerInfoAnimation.PlayOut();
		}
	}
	internal static string GetInfo()
	{
		// Builds a debug text from the boot info; the last field is true when saved records came
		// from another record version.
		return string.Format("Running time:{0:F0}\nTatol runing time:{1:F0}\nBoot count:{2}\nCurrent record version:{3}\nOut of date(Record):{4}", instance.info.running, instance.info.totalRunning, instance.info.bootCount, instance.info.currentRecordVersion,instance.info.currentRecordVersion != instance.recordVersion.ToString());
	}
}
