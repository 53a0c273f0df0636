// The host's part: builds the scene that Unity would load, under an inactive root (a 480 x 800
// canvas): the objects, their components and the values a scene holds. Placeholders stand where art
// and sound would be: blank images and clips with a name and no data.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class Scene
{
	/// <summary>
	/// Every object of the scene is made here. It is parented under parent, placed at (x, y) in its
	/// parent's space, and given a width and height that default to zero. The cast expects the new
	/// transform to be a RectTransform and throws InvalidCastException if it is not.
	/// </summary>
	static GameObject Make(string name, Transform parent, float x = 0, float y = 0, float width = 0, float height = 0)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent);
		go.transform.localPosition = new Vector3(x, y, 0);
		((RectTransform)go.transform).sizeDelta = new Vector2(width, height);
		return go;
	}

	/// <summary>
	/// A text 200 wide and 40 high, empty unless text is given.
	/// </summary>
	static Text Label(string name, Transform parent, float x, float y, string text = "")
	{
		var label = Make(name, parent, x, y, 200, 40).AddComponent<Text>();
		label.text = text;
		return label;
	}

	/// <summary>
	/// A 160 by 50 button with an Image and a child text named Label. The label shows text, or the
	/// object's own name when text is null, so Button("Start", ...) reads Start.
	/// </summary>
	static Button Button(string name, Transform parent, float x, float y, string text = null)
	{
		var go = Make(name, parent, x, y, 160, 50);
		go.AddComponent<Image>();
		Label("Label", go.transform, 0, 0, text ?? name);
		return go.AddComponent<Button>();
	}

	/// <summary>
	/// A screen of type T under the root, made inactive, with a 0.2 second TweenAnimation added
	/// before the panel. title and showBar are copied straight into the panel's fields.
	/// </summary>
	static T Screen<T>(string name, Transform root, string title, bool showBar = false) where T : Panel
	{
		var go = Make(name, root);
		go.SetActive(false);
		go.AddComponent<TweenAnimation>().time = 0.2f;
		var panel = go.AddComponent<T>();
		panel.title = title;
		panel.showBar = showBar;
		return panel;
	}

	static TweenAnimation Animated(GameObject go)
	{
		var tween = go.AddComponent<TweenAnimation>();
		tween.time = 0.2f;
		return tween;
	}

	/// <summary>
	/// A SelectParam row at x 40 whose inactive Choice button is the template for its choices.
	/// SelectParam.Bind places choice i at the template's x plus i times its width. So the 100 wide
	/// template puts three choices at x 100, 200 and 300, right of the Caption label at x 0. The
	/// pairs are copied into a new list.
	/// </summary>
	static SelectParam Choices(string name, Transform parent, float y, params SelectParamPair[] pairs)
	{
		var select = Make(name, parent, 40, y).AddComponent<SelectParam>();
		select.template = Button("Choice", select.transform, 100, 0);
		((RectTransform)select.template.transform).sizeDelta = new Vector2(100, 50);
		select.template.gameObject.SetActive(false);
		select.pairs = new List<SelectParamPair>(pairs);
		Label("Caption", select.transform, 0, 0, name);
		return select;
	}

	/// <summary>
	/// A 400 by 150 area for CurveAgent. DrawAll reads this size to place clones of the inactive 6
	/// by 6 point. For a 10 second record, second i lands at x 400 * (i + 1) / 10, so from 40 to
	/// 400. Its y is 150 times its hits over the busiest second's hits.
	/// </summary>
	static CurveAgent Curve(Transform parent)
	{
		var curve = Make("Curve", parent, 40, 200, 400, 150).AddComponent<CurveAgent>();
		curve.point = Make("Point", curve.transform, 0, 0, 6, 6);
		curve.point.AddComponent<Image>();
		curve.point.SetActive(false);
		return curve;
	}

	/// <summary>
	/// A mode screen named and titled after its type with Mode removed, so TapOnLineMode gives
	/// TapOnLine, and with the bar shown. countDown sets both runMinusTime and supportReplay. The
	/// lists and strings start empty rather than null, and callers overwrite the ones a mode needs.
	/// </summary>
	static T Mode<T>(Transform root, StandardMode standard, bool countDown, params int[] timings) where T : GameMode
	{
		var mode = Screen<T>(typeof(T).Name.Replace("Mode", ""), root, typeof(T).Name.Replace("Mode", ""), true);
		mode.standard = standard;
		mode.runMinusTime = countDown;
		mode.supportReplay = countDown;
		mode.timings = new List<int>(timings);
		mode.mutilKeys = new List<int>();
		mode.childGameModes = new List<SelectParamPair>();
		mode.tutorialInfo = "";
		mode.childGameModeName = "";
		return mode;
	}

	/// <summary>
	/// An inactive square image with the given side, used as a mode's note template.
	/// </summary>
	static Image Note(Transform parent, float size)
	{
		var note = Make("Note", parent, 0, 0, size, size).AddComponent<Image>();
		note.gameObject.SetActive(false);
		return note;
	}

	static SelectParamPair Pair(string title, int data)
	{
		return new SelectParamPair { title = title, data = data };
	}

	/// <summary>The scene, inactive: activating the root wakes the game as loading the scene would.</summary>
	public static GameObject Build(string server)
	{
		// The root is made inactive before anything is added, so every object below starts under
		// an inactive parent until Program activates the root.
		var root = new GameObject("Canvas");
		root.SetActive(false);
		((RectTransform)root.transform).sizeDelta = new Vector2(480, 800);
		var r = root.transform;

		var game = Make("Game", r).AddComponent<Game>();
		game.ray = game.gameObject.AddComponent<GraphicRaycaster>();
		game.gameVersion = "1.0";
		game.getVersionUrl = server + "getVersion";
		game.getPlayerInfoUrl = server + "getPlayerInfo";
		game.uploadScoreUrl = server + "uploadScore";
		game.getScoreListUrl = server + "getScoreList";
		game.getReplayUrl = server + "getReplay";
		game.getAboutUrl = server + "getAbout";
		game.soundHitFx = new AudioClip("hit");

		game.titleAnimation = Animated(Label("Title", r, 240, 760).gameObject);
		game.logoAnimation = Animated(Make("Logo", r, 240, 620, 200, 100));
		game.logoAnimation.gameObject.AddComponent<Image>();
		game.backAnimation = Animated(Button("Back", r, 50, 760).gameObject);
		game.bar = Make("LifeBar", r, 240, 720, 400, 10).AddComponent<Slider>();
		game.bar.gameObject.AddComponent<Image>();
		game.barAnimation = Animated(game.bar.gameObject);
		game.playerInfoAnimation = Animated(Make("PlayerInfo", r, 240, 40));
		Label("PlayerInfoText", game.playerInfoAnimation.transform, 0, 0);
		game.bgm = Make("Music", r).AddComponent<AudioSource>();
		game.effect = Make("Effect", r).AddComponent<AudioSource>();

		game.flash = Screen<Flash>("Flash", r, "");
		game.flash.time = 1;
		game.flash.showLogo = true;
		game.flash.showBackBtn = false;
		// Flash is the only screen switched on here, since Screen leaves the others inactive. So
		// Flash is what shows when the root is activated.
		game.flash.gameObject.SetActive(true);
		Label("Loading", game.flash.transform, 240, 400, "Loading...");

		var main = game.main = Screen<Main>("Main", r, "");
		main.showLogo = true;
		main.showBackBtn = false;
		// The three main buttons are kept so they can be handed as connectButton to ModeSelect,
		// Settings and About below. They must therefore be made first.
		var play = Button("Play", main.transform, 240, 450);
		var settingsButton = Button("Settings", main.transform, 240, 380);
		var aboutButton = Button("About", main.transform, 240, 310);
		main.newVersion = Label("NewVersion", main.transform, 240, 200);
		main.dlVersion = Button("Download", main.transform, 240, 140);

		var modeSelect = game.modeSelect = Screen<ModeSelect>("ModeSelect", r, "Modes");
		modeSelect.connectButton = play;
		// The grid stays empty until the end of Build, which adds one button per mode.
		var grid = Make("Grid", modeSelect.transform, 240, 100, 400, 560);
		grid.AddComponent<GridLayoutGroup>();
		grid.AddComponent<MotifyGridCellSize>().isY = true;

		var select = game.childModeSelect = Screen<ChildModeSelect>("ChildModeSelect", r, "Choose");
		select.childModeName = Label("ChildModeName", select.transform, 240, 600);
		// These three rows start with no pairs, so SelectParam.Start binds an empty list. They
		// show no choice until they are bound again.
		select.childModeSelect = Choices("Child", select.transform, 540);
		select.childModeSelectPanel = select.childModeSelect.gameObject;
		select.timeSelect = Choices("Time", select.transform, 460);
		select.timeSelectPanel = select.timeSelect.gameObject;
		select.keySelect = Choices("Fingers", select.transform, 380);
		select.keySelectPanel = select.keySelect.gameObject;
		select.start = Button("Start", select.transform, 240, 250);
		// The text is given explicitly because the object's name has no space.
		select.highScore = Button("HighScore", select.transform, 240, 180, "High score");

		var highScore = game.highScore = Screen<HighScore>("HighScore", r, "High score");
		highScore.modeDetail = Label("ModeDetail", highScore.transform, 240, 680);
		// This is the only row given pairs here, Local (0) and World (1), which SelectParam.Start
		// shows when nothing else has bound the row.
		highScore.rankRange = Choices("Range", highScore.transform, 620, Pair("Local", 0), Pair("World", 1));
		highScore.recordList = Make("Records", highScore.transform, 0, 540).AddComponent<RecordList>();
		// The row template. RecordList.Modify fills the first, second and third Text under a row
		// with rank, name and score, so the labels must stay in this order. Bind clones the
		// inactive row under Records and moves clone i down by i times the row's height of 40.
		var row = Make("Row", highScore.recordList.transform, 0, 0, 480, 40);
		row.AddComponent<Image>();
		row.AddComponent<Button>();
		Label("Rank", row.transform, 40, 0);
		Label("Name", row.transform, 200, 0);
		Label("Score", row.transform, 420, 0);
		row.SetActive(false);
		highScore.recordList.template = row;

		var detail = game.detail = Screen<Detail>("Detail", r, "Detail");
		detail.playDetail = Label("PlayDetail", detail.transform, 240, 650);
		detail.modeDetail = Label("ModeDetail", detail.transform, 240, 600);
		detail.scoreTitle = Label("ScoreTitle", detail.transform, 240, 520);
		detail.score = Label("Score", detail.transform, 240, 470);
		detail.curve = Curve(detail.transform);
		detail.share = Button("Share", detail.transform, 80, 100);
		detail.replay = Button("Replay", detail.transform, 240, 100);
		detail.delete = Button("Delete", detail.transform, 400, 100);

		var result = game.result = Screen<Result>("Result", r, "Result");
		result.backToPanel = select;
		result.playDetail = Label("PlayDetail", result.transform, 240, 650);
		result.modeDetail = Label("ModeDetail", result.transform, 240, 600);
		result.scoreTitle = Label("ScoreTitle", result.transform, 240, 540);
		result.score = Label("Score", result.transform, 240, 490);
		result.rankDetail = Label("RankDetail", result.transform, 240, 430);
		result.worldRankDetail = Label("WorldRankDetail", result.transform, 240, 390);
		result.curve = Curve(result.transform);
		result.rank = Button("Rank", result.transform, 80, 100);
		result.restart = Button("Restart", result.transform, 240, 100);
		result.replay = Button("Replay", result.transform, 400, 100);

		var settings = game.settings = Screen<Settings>("Settings", r, "Settings");
		settings.connectButton = settingsButton;
		settings.playername = Make("PlayerName", settings.transform, 240, 600, 300, 50).AddComponent<InputField>();
		settings.playername.gameObject.AddComponent<Image>();
		// ToggleButton requires a Button, which the Button helper has already added. It writes On
		// or Off into the child label.
		settings.music = Button("Music", settings.transform, 240, 500).gameObject.AddComponent<ToggleButton>();
		settings.soundFx = Button("SoundFx", settings.transform, 240, 420).gameObject.AddComponent<ToggleButton>();

		var about = game.about = Screen<About>("About", r, "About");
		about.connectButton = aboutButton;
		about.version = Label("Version", about.transform, 240, 600, "Version {0}");
		about.info = Label("Info", about.transform, 240, 450);

		// One inactive StandardMode, shared through Mode by all seven modes.
		var standard = Make("Standard", r).AddComponent<StandardMode>();
		standard.gameObject.SetActive(false);
		standard.score = Label("Score", standard.transform, 240, 600, "0");
		standard.time = Label("Time", standard.transform, 400, 680);
		standard.tutorial = Label("Tutorial", standard.transform, 240, 300);
		standard.v = Label("Speed", standard.transform, 80, 680);
		standard.retry = Button("Retry", standard.transform, 400, 40);
		standard.home = Button("Home", standard.transform, 80, 40);
		standard.hitFx = Make("HitFx", standard.transform, 0, 0, 40, 40).AddComponent<HitFx>();
		standard.hitFx.gameObject.AddComponent<Image>();
		standard.hitFx.gameObject.SetActive(false);
		// ScratchFx starts 0 wide and 8 high. SetLine sets the width to a stroke's length and
		// keeps the 8 pixel height. Like HitFx, it stays inactive as a template.
		standard.scratchFx = Make("ScratchFx", standard.transform, 0, 0, 0, 8).AddComponent<ScratchFx>();
		standard.scratchFx.gameObject.AddComponent<Image>();
		standard.scratchFx.gameObject.SetActive(false);

		// Tap, TapOnLine, Scratch and Shake count down and offer timings of 10 and 30. Only Tap
		// replaces its empty key list, with 1 and 2.
		var tap = Mode<TapMode>(r, standard, true, 10, 30);
		tap.mutilKeys = new List<int> { 1, 2 };
		var onLine = Mode<TapOnLineMode>(r, standard, true, 10, 30);
		// The line is 60 high, so ScrollLine.IsOnLine accepts a point within 30 pixels of its
		// centre. ScrollLine records y 400 as its start on its first enable.
		onLine.line = Make("Line", onLine.transform, 240, 400, 480, 60).AddComponent<ScrollLine>();
		onLine.line.gameObject.AddComponent<Image>();
		var scratch = Mode<ScratchMode>(r, standard, true, 10, 30);
		var shake = Mode<ShakeMode>(r, standard, true, 10, 30);

		// Count, Divide and Rhythm pass countDown false, so they get no countdown, no replay and
		// no timings.
		var count = Mode<CountMode>(r, standard, false);
		count.childGameModes = new List<SelectParamPair> { Pair("shown", 0), Pair("hidden", 1) };
		count.childGameModeName = "numbers";
		count.sortScoreByHps = true;
		count.tutorialInfo = "Tap the numbers in order!";
		count.startPatchLevel = 1;
		count.levelUpTime = 5;
		count.levelUpStep = 1;
		count.buckleBloodRate = 0.02f;
		count.backBloodRate = 6;
		count.note = Make("Note", count.transform, 0, 0, 60, 60);
		count.note.AddComponent<Image>();
		count.note.AddComponent<Button>();
		Animated(count.note);
		Label("Number", count.note.transform, 0, 0);
		count.note.SetActive(false);

		var divide = Mode<DivideMode>(r, standard, false);
		divide.tutorialInfo = "Swipe across the notes!";
		divide.note = Note(divide.transform, 60);
		divide.juageDis = 40;
		divide.startSpeed = 0.2f;
		divide.levelUpTime = 5;
		divide.accStep = 0.01f;
		divide.missLife = 0.05f;
		divide.hitColor = new Color(1, 0.8f, 0.2f);
		divide.normalColor = Color.white;

		var rhythm = Mode<RhythmMode>(r, standard, false);
		rhythm.childGameModes = new List<SelectParamPair> { Pair("1", 0), Pair("2", 1), Pair("3", 2) };
		rhythm.childGameModeName = "lane(s)";
		rhythm.tutorialInfo = "Press A, S, D or tap a lane as a note crosses the line!";
		rhythm.note = Note(rhythm.transform, 40);
		rhythm.line = Make("HitLine", rhythm.transform, 240, 100, 480, 4).AddComponent<Image>();
		rhythm.moveSpeed = 0.25f;
		rhythm.juageTime = 0.15f;
		rhythm.missLife = 0.05f;
		rhythm.dong = new AudioClip("dong");
		rhythm.da = new AudioClip("da");
		rhythm.startHps = 1;
		rhythm.levelUpTime = 5;
		rhythm.levelUpStep = 0.2f;

		var modes = new List<GameMode> { tap, onLine, scratch, shake, count, divide, rhythm };
		// Mode buttons run down the grid 80 apart, so i from 0 to 6 gives y 480, 400 and so on
		// down to 0. Each button is named and labelled with the mode's ModeName and linked to that
		// mode through ModeButton.
		for (int i = 0; i < modes.Count; i++)
		{
			Button(modes[i].ModeName, grid.transform, 0, 480 - i * 80).gameObject.AddComponent<ModeButton>().mode = modes[i];
		}

		// Cover fills the 480 by 800 canvas from its centre (240, 400). Made last, it is the
		// canvas's last child, so in Unity UI it draws over every other object while active.
		game.blockInput = Make("Cover", r, 240, 400, 480, 800);
		game.blockInput.AddComponent<Image>();
		game.blockInput.SetActive(false);
		return root;
	}
}
