/*
 * Checks the gameplay scene that Example.BuildScene builds, one test per job, by driving 0.1 s
 * frames and reading fields, PlayerPrefs and captured console output. The tests share static
 * state: PlayerPrefs, Time.timeScale, the purchase set, the ad counter, the chosen model and the
 * level configuration. The constructor therefore resets all of it before each test, and parallel
 * runs are turned off. Debug output is redirected into a StringWriter per test, so Log holds only
 * that test's lines.
 */
using System;
using System.IO;
using MadLevelManager;
using SIS;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>One test a job of shared/jobs.md, on the scene the example builds, then the branches.</summary>
public class JobTests
{
	readonly StringWriter log = new StringWriter();

	public JobTests()
	{
		PlayerPrefs.DeleteAll();
		Time.timeScale = 1;
		DBManager.SetPurchased("no_ads", false);
		ConsoliAds.Instance.interstitialsShown = 0;
		inappurchase.count = 0;
		// Null makes the next read reload the JSON, undoing the levels the level-select test
		// removes.
		MadLevel.activeConfiguration = null;
		// The stub Debug writes to Console, so every logged line ends up in log.
		Console.SetOut(log);
		// Removed, then added, so the handler stays subscribed exactly once however many tests
		// have run.
		SceneManager.sceneLoaded -= Example.BuildScene;
		SceneManager.sceneLoaded += Example.BuildScene;
	}

	string Log => log.ToString();

	static string Scene => SceneManager.GetActiveScene().name;

	/// <summary>
	/// Outside a frame the load happens at once, so this returns the newly built gameplay, or null
	/// if the level's scene is not Gameplay.
	/// </summary>
	static gameplay Load(string level)
	{
		MadLevel.LoadLevelByName(level);
		return Example.game;
	}

	static void Wait(float seconds)
	{
		// Same rounding as the example's wait: 148.5 s becomes 1485 frames.
		for (int frames = (int)Math.Round(seconds * 10); frames > 0; frames--)
			Engine.Frame(0.1f);
	}

	// 1. level set-up
	[Fact]
	public void Level1SetsTimerSpawnTargetAndStartWindow()
	{
		gameplay game = Load("Level 1");
		Assert.Equal(150, game.MyTimer);
		// With count 0, the player starts on Spawn 0 at (0, 0, -10).
		Assert.Equal(game.Player_pos[0].transform.position, game.Player_1[0].position);
		Assert.Equal("Score 150 points by destroying every thing in your way to complete level", game.lvl.text);
		Assert.True(game.Startcanvas.enabled && !game.RateWind.enabled);
		Assert.True(game.cam1.activeSelf && !game.cam2.activeSelf && !game.joystick.activeSelf);
		Assert.Equal(new[] { true, false, false }, Array.ConvertAll(game.Current_player, m => m.activeSelf));
	}

	[Fact]
	public void OddLevelFromA3ShowsRateWindowAndCivilianMeasuresToTheChosenModel()
	{
		inappurchase.count = 1;
		gameplay game = Load("Level 3");
		Assert.True(game.RateWind.enabled && !game.Startcanvas.enabled);
		Assert.Equal(new[] { false, true, false }, Array.ConvertAll(game.Current_player, m => m.activeSelf));
		// The chosen model is placed 20 units from the civilian's start at (50, 0, 0); one frame
		// later the civilian runs.
		game.Current_player[1].transform.position = new Vector3(50, 0, -20);
		Wait(0.1f);
		Assert.Equal("Run", Example.civilian.GetComponent<Animator>().currentState);
	}

	// 2. rate window
	[Fact]
	public void RateWindowChoicesOpenTheStartWindow()
	{
		gameplay game = Load("Level 3");
		game.NoRate();
		Assert.True(game.Startcanvas.enabled && !game.RateWind.enabled);
		Assert.DoesNotContain("Sound: click", Log);
		// Reloaded so the rate window shows again; Rate1, unlike NoRate, plays the click and opens
		// the store page.
		game = Load("Level 3");
		game.Rate1();
		Assert.True(game.Startcanvas.enabled && !game.RateWind.enabled);
		Assert.Contains("Sound: click", Log);
		Assert.Contains("Opened https://play.google.com/store/apps/details?id=", Log);
	}

	// 3. start
	[Fact]
	public void OkStartsTheCountdown()
	{
		gameplay game = Load("Level 1");
		// Before ok the timer does not run, so a full second leaves it at 150.
		Wait(1);
		Assert.Equal(150, game.MyTimer);
		game.ok();
		Wait(0.5f);
		Assert.True(!game.Startcanvas.enabled && game.joystick.activeSelf);
		Assert.Equal("149", game.Time1.text);
	}

	// 4. time out
	[Fact]
	public void RunningOutOfTimeShowsTheFailWindowAndFreezesTime()
	{
		PlayerPrefs.SetInt("TotalScore", 400);
		gameplay game = Load("Level 1");
		game.ok();
		// After 148.5 s the fail window is still closed; one more second passes 150 s.
		Wait(148.5f);
		Assert.False(game.failwind.enabled);
		Wait(1);
		Assert.True(game.failwind.enabled && !game.joystick.activeSelf);
		// The fail text shows the stored TotalScore, the 400 set before loading.
		Assert.Equal("400", game.failed_txt.text);
		Assert.Equal(0, Time.timeScale);
	}

	// 5. scoring
	[Fact]
	public void HitFlagsAddTheirPointsAndAreCleared()
	{
		gameplay game = Load("Level 1");
		game.ForcTrig = true;
		Wait(0.1f);
		Assert.Equal("1", game.leveltxt.text);
		// ForcTrig alone gave 1; civildead and Lamposttrig together add 26, giving 27, and every
		// flag is cleared afterwards.
		game.civildead = game.Lamposttrig = true;
		Wait(0.2f);
		Assert.Equal("27", game.leveltxt.text);
		Assert.False(game.ForcTrig || game.civildead || game.Lamposttrig);
	}

	// 6. winning
	[Fact]
	public void ReachingTheTargetWinsOnceAndAddsTheBonusToTheStoredTotal()
	{
		PlayerPrefs.SetInt("TotalScore", 1000);
		gameplay game = Load("Level 1");
		game.ok();
		// Setting the score to Level 1's 150 wins in the next frame and marks the level completed.
		game.levelsore = 150;
		Wait(0.1f);
		float timer = game.MyTimer;
		Assert.True(MadLevelProfile.IsCompleted("Level 1"));
		Assert.False(game.joystick.activeSelf);
		// At 1.5 s cam1 still shows, at 1.6 s cam2 has replaced it, and at 5.1 s the success
		// window opens.
		Wait(1.4f);
		Assert.True(game.cam1.activeSelf);
		Wait(0.1f);
		Assert.True(game.cam2.activeSelf && !game.cam1.activeSelf);
		Wait(3.4f);
		Assert.False(game.successwind.enabled);
		Wait(0.1f);
		Assert.True(game.successwind.enabled);
		// 1400 is the stored 1000 plus a bonus of 400.
		Assert.Equal("1400", game.totltxt.text);
		Wait(6);
		Assert.Equal(1400, PlayerPrefs.GetInt("TotalScore"));
		Assert.Equal(timer, game.MyTimer);
		// Split yields two parts only if the win sound is logged exactly once; the timer stays
		// frozen.
		Assert.Equal(2, Log.Split("Sound: win").Length);
	}

	// 7. pause
	[Fact]
	public void PauseButtonAndEscapeFreezeTimeUnlessAWindowShows()
	{
		gameplay game = Load("Level 1");
		// While the start window shows, pausebutton does nothing, and Escape opens the pause
		// window but leaves timeScale at 1.
		game.pausebutton();
		Assert.False(game.pausewind.enabled);
		Escape();
		Assert.True(game.pausewind.enabled);
		Assert.Equal(1, Time.timeScale);
		// After ok, pausebutton and Escape each hide the joystick and set timeScale to 0;
		// ResumeButton undoes both.
		game.ok();
		game.pausebutton();
		Assert.True(game.pausewind.enabled && !game.joystick.activeSelf);
		Assert.Equal(0, Time.timeScale);
		game.ResumeButton();
		Assert.True(!game.pausewind.enabled && game.joystick.activeSelf);
		Assert.Equal(1, Time.timeScale);
		Escape();
		Assert.True(game.pausewind.enabled && !game.joystick.activeSelf);
		Assert.Equal(0, Time.timeScale);
	}

	static void Escape()
	{
		Input.keysHeld.Add(KeyCode.Escape);
		Wait(0.1f);
		Input.keysHeld.Remove(KeyCode.Escape);
	}

	// 8. next level
	[Fact]
	public void NextLevelAfterAWinLoadsTheNextLevelOfTheGroup()
	{
		gameplay game = Load("Level 1");
		game.levelsore = 150;
		Wait(0.1f);
		// After a win there is one interstitial, because no_ads is unbought, plus the click and
		// the level-up event.
		game.nextLevel();
		Assert.Equal(1, ConsoliAds.Instance.interstitialsShown);
		Assert.Contains("Sound: click", Log);
		Assert.Contains("Analytics event: level_up", Log);
		// The load waits two seconds: at 1.9 s the old gameplay remains, and at 2.0 s the next
		// level has loaded with arguments A2 and a target of 250.
		Wait(1.9f);
		Assert.Same(game, Example.game);
		Wait(0.1f);
		Assert.Equal("A2", MadLevel.arguments);
		Assert.StartsWith("Score 250 ", Example.game.lvl.text);
	}

	[Fact]
	public void NextLevelWithoutAWinGoesToLevelSelectAndShowsNoAdOnceAdsAreRemoved()
	{
		DBManager.SetPurchased("no_ads", true);
		// With no_ads bought there is no interstitial, and without a win MainLevel loads after two
		// seconds.
		Load("Level 1").nextLevel();
		Wait(2);
		Assert.Equal(0, ConsoliAds.Instance.interstitialsShown);
		Assert.Equal("MainLevel", Scene);
	}

	// 9. level select
	[Fact]
	public void LevelSelectFallsBackToTheFirstScreenOfTheGroupOrLogsAnError()
	{
		Load("Level 1").LoadLevelSelectScreen();
		Assert.Equal("MainLevel", Scene);
		// The removal edits the cached configuration, so the later loads in this test see it.
		MadLevel.activeConfiguration.levels.RemoveAll(l => l.name == "MainLevel");
		Load("Level 1").LoadLevelSelectScreen();
		Assert.Equal("MainMenu", Scene);
		MadLevel.activeConfiguration.levels.RemoveAll(l => l.type == MadLevel.Type.Other);
		// With no level of type Other left, the error is logged and Gameplay stays active.
		Load("Level 1").LoadLevelSelectScreen();
		Assert.Equal("Gameplay", Scene);
		Assert.Contains("Error: Cannot found level to get back to :-(", Log);
	}

	// 10. restart
	[Fact]
	public void RestartReloadsTheLevelWithTheSameArguments()
	{
		gameplay game = Load("Level 2");
		game.levelsore = 10;
		// Restart reloads at once, without a frame, so it yields a new gameplay with score 0 and
		// Level 2's target of 250.
		game.RestartButton();
		Assert.Equal(1, ConsoliAds.Instance.interstitialsShown);
		Assert.NotSame(game, Example.game);
		Assert.Equal(0, Example.game.levelsore);
		Assert.StartsWith("Score 250 ", Example.game.lvl.text);
	}

	// 11. home
	[Fact]
	public void HomeLoadsTheMainMenu()
	{
		Load("Level 1").HomeButton();
		Assert.Equal("MainMenu", Scene);
	}

	// 12. rate
	[Fact]
	public void RateButtonOpensTheStore()
	{
		Load("Level 1").RateButton();
		Assert.Contains("Opened https://play.google.com/store/apps/details?id=", Log);
	}

	// 13. civilian patrol
	[Fact]
	public void CivilianWalksItsWaypointsInTurnAndRunsFromANearPlayer()
	{
		gameplay game = Load("Level 1");
		Transform civilian = Example.civilian.transform;
		// At the stub agent's 3.5 units per second, 57 frames of 0.35 units cover the 20 units to
		// Waypoint 1; the range allows one step.
		Wait(5.7f);
		Assert.InRange(civilian.position.z, 19.5f, 20);
		Assert.Equal("Walk", Example.civilian.GetComponent<Animator>().currentState);
		Wait(5.5f);
		Assert.InRange(civilian.position.z, 0, 0.5f);
		// Placing the player on Waypoint 1 puts it about 20 units from the civilian, which then
		// runs.
		game.Player_1[0].position = new Vector3(50, 0, 20);
		Wait(0.1f);
		Assert.Equal("Run", Example.civilian.GetComponent<Animator>().currentState);
	}

	// 14. civilian death
	[Fact]
	public void CivilianAttackedWithinTenDiesOnceForTwentyPoints()
	{
		gameplay game = Load("Level 1");
		Civilian1 civilian = Example.civilian;
		game.ok();
		game.Attac_Civilian = true;
		// At (50, 0, -30) the player is 30 units away, so the attack does nothing; on the
		// civilian's own spot, it dies in the next frame.
		game.Player_1[0].position = new Vector3(50, 0, -30);
		Wait(0.1f);
		Assert.NotEqual("Die", civilian.GetComponent<Animator>().currentState);
		game.Player_1[0].position = civilian.transform.position;
		Wait(0.1f);
		Assert.Equal("Die", civilian.GetComponent<Animator>().currentState);
		Assert.Contains("Sound: die", Log);
		Assert.False(game.joystick.activeSelf);
		Vector3 where = civilian.transform.position;
		// For 2.4 s the body stays active and still; by 3.4 s it is gone, the joystick is back and
		// 20 points are scored.
		Wait(2.4f);
		Assert.True(civilian.gameObject.activeSelf);
		Assert.Equal(where, civilian.transform.position);
		Wait(1);
		Assert.True(!civilian.gameObject.activeSelf && game.joystick.activeSelf && !game.Attac_Civilian);
		Assert.Equal(20, game.levelsore);
		Assert.Equal(2, Log.Split("Sound: die").Length);
	}

	// 15. remove-ads button
	[Fact]
	public void RemoveAdsClickIsAnsweredUnpaid()
	{
		Load("Level 1");
		// The stub store answers every purchase as unpaid, so only the failure text appears until
		// PurchaseSuccess is called directly.
		Example.removeAds.GetComponent<Button>().onClick.Invoke();
		Assert.Contains("no_ads", Log);
		Assert.Contains("ads hasn't removed", Log);
		Assert.DoesNotContain("ads removed", Log);
		Example.removeAds.PurchaseSuccess("com.game.no_ads");
		Assert.Contains("ads removed", Log);
	}
}
