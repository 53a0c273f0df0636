/*
 * Plays the game end to end through typed commands and checks the printed screen listing, as well
 * as the files and settings the game writes. Each test opens a Play in a using block. Its Run
 * executes commands such as click, tap, drag, key and wait, and returns their output. Play.Text
 * and Play.Position pick one named object's text or position out of such a listing. Tests that
 * read play.Server construct Play with true. Some tests also read game state directly through
 * Game.instance, Result.record or the saved XML files.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>One test a job of the game, played with the typed commands.</summary>
public class JobTests
{
	/// <summary>
	/// Pulls out the position of every cloned Note in a listing in PrintScreen's "name (x, y)"
	/// form, so a line "  Note(Clone) (80, 412)" gives (80, 412). Negative coordinates match too,
	/// and any text after the closing bracket is ignored.
	/// </summary>
	static IEnumerable<Vector2> Notes(string screen)
	{
		return Regex.Matches(screen, @"Note\(Clone\) \((-?\d+), (-?\d+)\)").Select(m => new Vector2(float.Parse(m.Groups[1].Value), float.Parse(m.Groups[2].Value)));
	}

	[Fact]
	public void BootSavesGameInfoWipesStaleRecordsAndShowsFlashThenMain()
	{
		string folder;
		using (var play = new Play())
		{
			folder = play.Folder;
			Assert.Contains("Loading...", play.Screen());
			// At 1/60 second a frame, wait 1.5 runs Math.Round(1.5 * 60) = 90 frames, and the
			// loading text must be gone by then.
			var main = play.Run("wait 1.5", "screen");
			Assert.DoesNotContain("Loading...", main);
			Assert.Contains("Play (240, 450)", main);
		}
		var info = XmlHelper.Deserialize<GameInfo>(Path.Combine(folder, "gameInfo.xml"));
		Assert.Equal(1, info.bootCount);
		// Writing an older record version makes the second boot meet stale records, so the checks
		// below expect the Data folder emptied and the version raised to 1.5.
		info.currentRecordVersion = "1.0";
		XmlHelper.Serialize(info, Path.Combine(folder, "gameInfo.xml"));
		File.WriteAllText(Path.Combine(folder, "Data/stale"), "old");
		// The second session reuses the first one's folder, so it reads the gameInfo.xml saved
		// there and counts a second boot.
		using (var play = new Play(false, folder))
		{
			play.Run("wait 1.5", "click Play", "wait 0.5", "click Tap", "wait 0.5", "click HighScore", "wait 0.5");
			// Quit calls OnApplicationQuit on every live behaviour before gameInfo.xml is read
			// back below.
			Player.Quit();
		}
		info = XmlHelper.Deserialize<GameInfo>(Path.Combine(folder, "gameInfo.xml"));
		Assert.Equal(2, info.bootCount);
		Assert.Equal("1.5", info.currentRecordVersion);
		Assert.True(Directory.Exists(Path.Combine(folder, "Data")));
		Assert.False(File.Exists(Path.Combine(folder, "Data/stale")));
	}

	[Fact]
	public void VersionCheckShowsTheNewVersionAndOpensItsAddress()
	{
		using (var play = new Play(true))
		{
			Assert.Equal("Download the lastest version 1.1", Play.Text(play.Run("wait 1.5", "screen"), "NewVersion"));
			Assert.Contains("OpenURL " + play.Server.downloadAddress, play.Run("click Download"));
		}
	}

	[Fact]
	public void PlayerInfoHintsUntilLoggedInThenShowsTheProfile()
	{
		using (var play = new Play(true))
		{
			Assert.Contains("Modify the player name", play.Run("wait 1.5", "screen"));
			Assert.DoesNotContain("PlayerInfoText", play.Run("wait 3", "screen"));
			play.Login("alice");
			// PrintScreen writes a newline in a text as a backslash and n, which the verbatim
			// string matches literally.
			Assert.EndsWith(@"Rank #1\nExp. 0", Play.Text(play.Screen(), "PlayerInfoText"));
		}
	}

	[Fact]
	public void ScreensOpenAndCloseWithTheirSettings()
	{
		using (var play = new Play())
		{
			play.Run("wait 1.5");
			var settings = play.Run("click Settings", "wait 0.5", "screen");
			Assert.Equal("Settings", Play.Text(settings, "Title"));
			Assert.Contains("Back (50, 760)", settings);
			Assert.DoesNotContain("Logo", settings);
			var main = play.Run("key Escape", "wait 0.5", "screen");
			Assert.Contains("Logo", main);
			Assert.DoesNotContain("Back (50, 760)", main);
			Assert.Equal("About", Play.Text(play.Run("click About", "wait 0.5", "screen"), "Title"));
			Assert.Contains("Play (240, 450)", play.Run("click Back", "wait 0.5", "screen"));
			// No wait follows the Settings click, so an image later in the hierarchy still spans
			// Back. Player's click reports it as covered and does not invoke it. The next listing
			// checks that no Cover remains once the screen has settled.
			Assert.Contains("button Back is covered", play.Run("click Settings", "click Back"));
			var closed = play.Run("wait 0.5", "key Escape", "wait 0.5", "screen");
			Assert.Contains("Play (240, 450)", closed);
			Assert.DoesNotContain("Cover", closed);
			// main was captured before any mode started, so it has no LifeBar, while the listing
			// after StartMode must have one.
			Assert.DoesNotContain("LifeBar", main);
			Assert.Contains("LifeBar", play.StartMode("Tap") + play.Screen());
		}
	}

	[Fact]
	public void ChildModeSelectSetsTheModeChoices()
	{
		using (var play = new Play())
		{
			play.Run("wait 1.5", "click Play", "wait 0.5", "click Count", "wait 0.5");
			var choose = play.Screen();
			Assert.Equal("numbers", Play.Text(choose, "ChildModeName"));
			Assert.Contains("Label (140, 540) [shown]", choose);
			Assert.DoesNotContain("Fingers", choose);
			// click finds a button either by its name or by a Text under it, so "hidden" can be
			// the label of a choice.
			var high = play.Run("click hidden", "click HighScore", "wait 0.5", "screen");
			Assert.Equal("Count in hidden numbers", Play.Text(high, "ModeDetail"));
			Assert.Equal("Count", Play.Text(play.Run("key Escape", "wait 0.5", "click Start", "wait 0.5", "screen"), "Title"));
		}
	}

	[Fact]
	public void TapCountsTapsAfterTheFirstUntilTheTimeRunsOut()
	{
		using (var play = new Play())
		{
			play.StartMode("Tap");
			// Four taps give 3 because the first one is not counted. Each tap command runs a press
			// frame, a release frame and the frame Execute adds.
			Assert.Equal("3", Play.Text(play.Run("tap 100 100", "tap 200 200", "tap 300 300", "tap 100 500", "screen"), "Score"));
			// The round lasts 10 seconds (see the ModeDetail check in the upload test), so 12
			// seconds ends it with the score unchanged.
			var result = play.Run("wait 12", "screen");
			Assert.Equal("3", Play.Text(result, "Score"));
			Assert.Equal("Change player name to upload score.", Play.Text(result, "WorldRankDetail"));
		}
	}

	[Fact]
	public void TapOnLineCountsOnlyTapsOnTheLine()
	{
		using (var play = new Play())
		{
			play.StartMode("TapOnLine");
			var line = Play.Position(play.Run("tap 10 10", "wait 0.5", "screen"), "Line");
			Assert.NotEqual(400, line.y);
			// The second tap goes 200 pixels off the line on whichever side stays on the 800 pixel
			// screen: below it if the line is above 400, above it otherwise.
			play.Run("tap 240 " + line.y, "tap 240 " + (line.y > 400 ? line.y - 200 : line.y + 200));
			Assert.Equal("1", Play.Text(play.Screen(), "Score"));
		}
	}

	[Fact]
	public void ScratchCountsEachStrokeOverFiftyPixels()
	{
		using (var play = new Play())
		{
			play.StartMode("Scratch");
			// The first drag makes three 200 pixel strokes along y 400, 100 to 300 and back twice,
			// each spread over 5 frames. The second drag moves only 20 pixels and adds nothing.
			Assert.Equal("3", Play.Text(play.Run("drag 100 400 300 400 100 400 300 400", "drag 100 100 120 100", "screen"), "Score"));
		}
	}

	[Fact]
	public void ShakeCountsEachShakeOnce()
	{
		using (var play = new Play())
		{
			play.StartMode("Shake");
			// Each shake is one frame with an acceleration of y 2 followed by Execute's frame, in
			// which it is back to zero.
			Assert.Equal("2", Play.Text(play.Run("shake", "shake", "shake", "screen"), "Score"));
		}
	}

	[Fact]
	public void CountTakesNumbersInOrderDrainsLifeAndHidesNumbersInChildModeOne()
	{
		using (var play = new Play())
		{
			play.StartMode("Count");
			// The tap on 10 10 starts the round. Clicking 2 before 1 leaves the score at 0.
			play.Run("tap 10 10", "wait 0.2", "click 2");
			Assert.Equal("0", Play.Text(play.Screen(), "Score"));
			Assert.Equal("1", Play.Text(play.Run("click 1", "screen"), "Score"));
			float life = Game.instance.bar.value;
			play.Run("wait 2");
			Assert.True(Game.instance.bar.value < life);
		}
		using (var play = new Play())
		{
			play.StartMode("Count", "hidden");
			var screen = play.Run("tap 10 10", "wait 0.2", "screen");
			Assert.Contains("Note(Clone)", screen);
			Assert.DoesNotContain("Number", screen);
		}
	}

	[Fact]
	public void DivideCountsASwipeAcrossAFallingNoteAndMissesCostLife()
	{
		using (var play = new Play())
		{
			play.StartMode("Divide");
			play.Run("tap 10 10");
			// Polls for up to 200 listings, 0.1 second (6 frames) apart, for a note between y 200
			// and 600. It then drags 160 pixels across the first one found, 10 pixels below its
			// centre.
			for (int i = 0; i < 200; i++)
			{
				var notes = Notes(play.Run("wait 0.1", "screen")).Where(n => n.y > 200 && n.y < 600).ToList();
				if (notes.Count == 0)
					continue;
				var n = notes[0];
				play.Run(string.Format("drag {0} {1} {2} {1}", n.x - 80, n.y - 10, n.x + 80));
				break;
			}
			Assert.Equal("1", Play.Text(play.Screen(), "Score"));
			// Eight seconds of further notes that are never cut must have drained the life bar
			// below full.
			play.Run("wait 8");
			Assert.True(Game.instance.bar.value < 1);
		}
	}

	[Fact]
	public void RhythmCountsAKeyWhenANoteIsAtTheLineInTheChildModesLanes()
	{
		using (var play = new Play())
		{
			play.StartMode("Rhythm");
			Assert.Equal("0", Play.Text(play.Run("key A", "screen"), "Score"));
			for (int i = 0; i < 200; i++)
			{
				// A note between y 100 and 125 counts as being at the line, so key A is pressed
				// then.
				if (Notes(play.Run("wait 0.05", "screen")).Any(n => n.y > 100 && n.y <= 125))
				{
					play.Run("key A");
					break;
				}
			}
			Assert.Equal("1", Play.Text(play.Screen(), "Score"));
		}
		using (var play = new Play())
		{
			play.StartMode("Rhythm", "3");
			// With child mode 3, the 480 pixel wide screen splits into three lanes 160 pixels
			// wide, whose centres are 80, 240 and 400.
			var lanes = Notes(play.Run("key A", "wait 3", "screen")).Select(n => n.x).Distinct().OrderBy(x => x);
			Assert.Equal(new float[] { 80, 240, 400 }, lanes);
		}
		using (var play = new Play())
		{
			// Set up on a slow frame, the notes still fall 0.25 screen heights a second at 60 fps.
			Time.deltaTime = 1f / 30;
			// deltaTime is static and shared with every later test, so finally restores 1/60 even
			// if StartMode throws.
			try { play.StartMode("Rhythm"); }
			finally { Time.deltaTime = 1f / 60; }
			var before = Notes(play.Run("key A", "wait 1", "screen")).First(n => n.y > 100);
			// One frame runs between the two listings, because each command ends with a frame. At
			// 0.25 × 800 = 200 pixels a second, a note drops 200/60 ≈ 3.3 pixels in that frame.
			// The 1.5 tolerance covers the rounding of both printed positions to whole pixels.
			Assert.Contains(Notes(play.Screen()), n => n.x == before.x && System.Math.Abs(before.y - 200f / 60 - n.y) < 1.5f);
		}
	}

	[Fact]
	public void ResultUploadsTheScoreAndItsButtonsWork()
	{
		using (var play = new Play(true))
		{
			play.Login("alice");
			play.StartMode("Tap");
			// Three taps score 2 because the first is not counted, and the same 2 is expected as
			// experience.
			var result = play.Run("tap 1 1", "tap 1 1", "tap 1 1", "wait 12", "screen");
			Assert.Equal("2", Play.Text(result, "Score"));
			Assert.Equal("Tap with 1 finger(s) at 10s", Play.Text(result, "ModeDetail"));
			// The expected labels contain tab characters exactly as the game formats them.
			Assert.Equal("Local Rank \t#1", Play.Text(result, "RankDetail"));
			Assert.Equal("Global Rank\t #1", Play.Text(result, "WorldRankDetail"));
			Assert.Contains("Point(Clone)", result);
			Assert.EndsWith(@"Exp. 2", Play.Text(result, "PlayerInfoText"));
			Assert.True(File.Exists("Data/" + Result.record.gui));
			Assert.Equal("High score", Play.Text(play.Run("click Rank", "wait 0.5", "screen"), "Title"));
			var again = play.Run("key Escape", "wait 0.5", "click Restart", "wait 0.5", "screen");
			Assert.Equal("Tap", Play.Text(again, "Title"));
			Assert.Equal("0", Play.Text(again, "Score"));
		}
	}

	[Fact]
	public void ReplayPlaysTheRecordBackThenCloses()
	{
		using (var play = new Play())
		{
			play.StartMode("Tap");
			// wait 0.1833 is Math.Round(0.1833 * 60) = 11 frames, so the taps fall at irregular
			// gaps for the replay to reproduce.
			play.Run("tap 1 1", "wait 1", "tap 1 1", "wait 0.1833", "tap 1 1", "wait 12");
			var replay = play.Run("click Replay", "wait 1.1", "screen");
			Assert.Equal("Tap", Play.Text(replay, "Title"));
			Assert.Contains("HitFx(Clone)", replay);
			Assert.Equal("Speed:4.00", Play.Text(replay, "Speed"));
			// Ten more seconds finish the replay, and the Result screen must return.
			Assert.Equal("Result", Play.Text(play.Run("wait 10", "screen"), "Title"));
		}
	}

	[Fact]
	public void HighScoresListLocalAndWorldScoresBestFirst()
	{
		using (var play = new Play(true))
		{
			play.Login("alice");
			play.StartMode("Tap");
			// The first round's two taps score 1, and the restarted round's four taps score 3.
			// Both lists must therefore put 3 in row 1 at y 540 and 1 in row 2, 40 pixels lower.
			play.Run("tap 1 1", "tap 1 1", "wait 12", "click Restart", "wait 0.5", "tap 1 1", "tap 1 1", "tap 1 1", "tap 1 1", "wait 12");
			foreach (var range in new[] { "Local", "World" })
			{
				var list = play.Run("click Rank", "wait 0.5", "click " + range, "screen");
				Assert.Contains("Rank (40, 540) 1", list);
				Assert.Contains("Score (420, 540) 3", list);
				Assert.Contains("Rank (40, 500) 2", list);
				Assert.Contains("Score (420, 500) 1", list);
				Assert.Contains("Name (200, 540) alice", list);
				play.Run("key Escape", "wait 0.5");
			}
			Assert.Equal("Detail", Play.Text(play.Run("click Rank", "wait 0.5", "click Row(Clone)", "wait 0.5", "screen"), "Title"));
			// Four Escapes lead back to the mode list, and Shake is opened because it has no
			// scores yet.
			play.Run("key Escape", "wait 0.5", "key Escape", "wait 0.5", "key Escape", "wait 0.5", "key Escape", "wait 0.5", "click Shake", "wait 0.5", "click HighScore", "wait 0.5");
			Assert.Equal("No score list.", Play.Text(play.Run("click World", "screen"), "Name"));
			// World, then back to Local before the download's reply: the local list (empty) stays.
			Game.instance.highScore.rankRange.Select((int)RankType.World, true);
			Game.instance.highScore.rankRange.Select((int)RankType.Local, true);
			// wait 0 runs no frames of its own, only the frame every command ends with.
			Assert.Null(Play.Text(play.Run("wait 0", "screen"), "Name"));
		}
	}

	[Fact]
	public void DetailLoadsTheSavedHitDataAndDeleteRemovesTheRecord()
	{
		string folder;
		using (var play = new Play())
		{
			folder = play.Folder;
			play.StartMode("Tap");
			play.Run("tap 1 1", "tap 1 1", "tap 1 1", "wait 12");
		}
		// The record's data file is named by its gui inside the Data folder of the session's
		// folder.
		var data = Path.Combine(folder, "Data", Result.record.gui.ToString());
		Assert.True(File.Exists(data));
		// A fresh session on the same folder must find the saved record, list it and load its hit
		// data into Detail.
		using (var play = new Play(false, folder))
		{
			play.Run("wait 1.5", "click Play", "wait 0.5", "click Tap", "wait 0.5", "click HighScore", "wait 0.5");
			var detail = play.Run("click Row(Clone)", "wait 0.5", "screen");
			Assert.StartsWith("Played by local player at ", Play.Text(detail, "PlayDetail"));
			Assert.Equal("2", Play.Text(detail, "Score"));
			Assert.Contains("Point(Clone)", detail);
			Assert.Contains("Replay (240, 100)", detail);
			var list = play.Run("click Delete", "wait 0.5", "screen");
			Assert.DoesNotContain("Row(Clone)", list);
			Assert.False(File.Exists(data));
		}
	}

	[Fact]
	public void SettingsAreSavedWhenClosedAndMusicFollows()
	{
		using (var play = new Play())
		{
			var settings = play.Run("wait 1.5", "click Settings", "wait 0.5", "type PlayerName bob", "click Music", "screen");
			Assert.Contains("Label (240, 500) Off", settings);
			play.Run("key Escape", "wait 1");
			Assert.True(Game.instance.bgm.volume < 0.06f);
			var saved = XmlHelper.Deserialize<Settings.LocalSettings>("localSettings.xml");
			Assert.Equal("bob", saved.currentPlayerName);
			Assert.False(saved.openMusic);
			Assert.True(saved.openSoundFx);
		}
	}

	[Fact]
	public void AboutShowsTheVersionAndTheServersText()
	{
		using (var play = new Play(true))
		{
			var about = play.Run("wait 1.5", "click About", "wait 0.5", "screen");
			Assert.Equal("Version 1.0", Play.Text(about, "Version"));
			Assert.Equal(play.Server.about, Play.Text(about, "Info"));
		}
	}

	[Fact]
	public void WithoutTheServerScreensShowTheirErrorText()
	{
		using (var play = new Play())
		{
			play.Login("alice");
			// Without a server the About text falls back to this message, and the main screen
			// shows no NewVersion.
			Assert.Equal("Network is unable.", Play.Text(play.Run("click About", "wait 0.5", "screen"), "Info"));
			Assert.DoesNotContain("NewVersion", play.Run("key Escape", "wait 0.5", "screen"));
			play.StartMode("Tap");
			var result = play.Run("tap 1 1", "tap 1 1", "wait 12", "screen");
			Assert.Equal("Global Rank\t #Server error.", Play.Text(result, "WorldRankDetail"));
			var world = play.Run("click Rank", "wait 0.5", "click World", "screen");
			// A failed World download still lists a Rank of 0, and does not show the message seen
			// when the server answers with no scores.
			Assert.Equal("0", Play.Text(world, "Rank"));
			Assert.NotEqual("No score list.", Play.Text(world, "Name"));
		}
	}
}
