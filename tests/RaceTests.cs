/*
 * Drives the scene from Race.Build through Race.Run and Race.Step in 0.02 s frames. The tests
 * assert on HUD texts, the number of active computer cars, the buttons of the last OnGUI, and the
 * levels and pages asked for. Times passed to Run are seconds of game time, picked around the
 * moment a change shows at the speeds set in Race. Shared static state makes the tests run one at
 * a time.
 */
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

/// <summary>
/// Each job through Race.Build and the engine stand-in's loop, as the start runs it.
/// </summary>
public class RaceTests {
	// The engine's state is static: each race starts from cleared PlayerPrefs, scores and options.
	static Race Load (string raceModePref, string elimModePref = "EveryLapElim", int opponentsPrefs = 3) {
		PlayerPrefs.DeleteAll ();
		PlayerPrefs.SetString ("raceModePref", raceModePref);
		PlayerPrefs.SetString ("elimModePref", elimModePref);
		// Three opponents give all 7 computer cars in Race mode.
		PlayerPrefs.SetInt ("opponentsPrefs", opponentsPrefs);
		JPort.PlayerScore = JPort.Comp0Score = JPort.Comp1Score = JPort.Comp2Score = JPort.Comp3Score = JPort.Comp4Score = JPort.Comp5Score = JPort.Comp6Score = 0;
		GameSettings.qualityLevel = 0;
		GameSettings.GUIEnabled = false;
		return Race.Build ();
	}

	static string Hud (string name) {
		return GameObject.Find (name).guiText.text;
	}

	static int CompCars () {
		// FindGameObjectsWithTag skips inactive objects, so this counts only the computer cars
		// still active.
		return GameObject.FindGameObjectsWithTag ("CompCar").Length;
	}

	static void Click (Race race, string label) {
		// Runs one frame after setting the label: that frame's OnGUI sees it, and Engine.Step
		// clears it at the end.
		Engine.Click (label);
		race.Step ();
	}

	[Fact]
	public void CountdownSendsThePlayerOffAtGo () {
		var race = Load ("Race");
		var carController = GameObject.FindWithTag ("Player").GetComponent ("CarController") as CarController;
		race.Run (13);
		Assert.Equal ("3", Hud ("Countdown"));
		// 13 + 2.98 = 15.98 s is the countdown's last frame before GO; it still shows 1 and the
		// car is held.
		race.Run (2.98f);
		Assert.Equal ("1", Hud ("Countdown"));
		Assert.False (carController.enabled);
		race.Run (0.02f);
		Assert.Equal ("GO !", Hud ("Countdown"));
		Assert.True (carController.enabled);
		race.Run (2);
		Assert.Equal ("", Hud ("Countdown"));
	}

	[Fact]
	public void RaceCountsLapsRanksAndFinishes () {
		var race = Load ("Race");
		race.Run (19.9f);
		Assert.Equal ("8/8", Hud ("Car_Position_Counter"));
		Assert.Equal ("1/2", Hud ("Lap_Number_Counter"));
		race.Run (0.2f);
		Assert.Equal ("2/8", Hud ("Car_Position_Counter"));
		// GO comes at 16 s. At 40 units/s the player has gone about 1887 units near 63.2 s, which
		// puts it within the finish trigger's 10 units, and lap 2 shows.
		race.Run (43.1f);
		Assert.Equal ("2/2", Hud ("Lap_Number_Counter"));
		race.Run (47.5f);
		Assert.Empty (Engine.Labels);
		race.Run (0.1f);
		Assert.Equal ("4 th", Hud ("Countdown"));
		Assert.Equal ("1:34.74", Hud ("Total_time_Counter"));
		Assert.Equal (new[] { "MENU", "RESTART", "OPTIONS", "badge", "logo" }, Engine.Labels);
	}

	[Fact]
	public void LapIsNotCountedWhenAPortIsSkipped () {
		var race = Load ("Race");
		race.Run (1);
		// A deactivated port takes no trigger entries, so the first lap is never completed.
		GameObject.Find ("Port05").SetActive (false);
		race.Run (70);
		Assert.Equal ("1/2", Hud ("Lap_Number_Counter"));
	}

	[Fact]
	public void OneOpponentRanksOutOfTwo () {
		// Gives 2·0+1 = 1 active computer car.
		var race = Load ("Race", opponentsPrefs: 0);
		race.Run (1);
		Assert.Equal ("2/2", Hud ("Car_Position_Counter"));
		race.Run (19.1f);
		Assert.Equal ("1/2", Hud ("Car_Position_Counter"));
	}

	[Fact]
	public void EveryLapTheLastCarIsEliminatedUntilThePlayerIsLast () {
		// Elimination mode loads all 7 computer cars.
		var race = Load ("Elimination");
		race.Run (63.2f);
		Assert.Equal ("2/7", Hud ("Lap_Number_Counter"));
		Assert.Equal ("Comp Car was eliminated!", Hud ("Messages"));
		Assert.Null (GameObject.Find ("CompCar1"));
		Assert.Equal (6, CompCars ());
		race.Run (1);
		Assert.EndsWith ("/7", Hud ("Car_Position_Counter"));
		race.Run (140.4f);
		Assert.Equal ("You were eliminated!", Hud ("Messages"));
		Assert.Equal (4, CompCars ());
		race.Run (0.5f);
		Assert.Equal ("5 th", Hud ("Countdown"));
		Assert.NotEmpty (Engine.Labels);
	}

	[Fact]
	public void TimedEliminationWarnsOfTheNextOne () {
		var race = Load ("Elimination", "TimedElim");
		race.Run (100.4f);
		Assert.Equal (7, CompCars ());
		race.Run (0.2f);
		Assert.Equal (6, CompCars ());
		Assert.Equal ("Comp Car was eliminated!", Hud ("Messages"));
		race.Run (11);
		Assert.Equal ("NEXT ELIMINATION IN 40 SECONDS", Hud ("Messages"));
		Assert.Equal ("3/-", Hud ("Lap_Number_Counter"));
		// Once the player is out, no warning and no elimination follow.
		race.Run (139);
		Assert.Equal ("You were eliminated!", Hud ("Messages"));
		race.Run (11);
		Assert.Equal ("", Hud ("Messages"));
		race.Run (39);
		Assert.Equal ("", Hud ("Messages"));
		Assert.Equal (4, CompCars ());
	}

	[Fact]
	public void TestDriveHasNoRankingAndF8ForcesTheFinish () {
		var race = Load ("TestDrive");
		// A test drive loads no computer cars, so the rank is 1/1.
		race.Run (64);
		Assert.Equal ("1/1", Hud ("Car_Position_Counter"));
		Assert.Equal ("2/-", Hud ("Lap_Number_Counter"));
		Engine.Hold (KeyCode.F8, true);
		race.Run (6);
		Assert.Empty (Engine.Labels);
		race.Run (0.7f);
		Assert.Equal ("8 th", Hud ("Countdown"));
		Assert.NotEmpty (Engine.Labels);
	}

	[Fact]
	public void FinishMenuAndOptionsWindow () {
		var race = Load ("Race");
		Engine.Hold (KeyCode.F8, true);
		race.Run (22);
		Click (race, "badge");
		Assert.Contains ("webstore", Engine.PageAsked);
		Click (race, "OPTIONS");
		Assert.Equal (new[] { "MENU", "RESTART", "OPTIONS", "badge", "logo", "LOW", "MEDIUM", "HIGH", "BACK" }, Engine.Labels);
		Click (race, "MEDIUM");
		Assert.Equal (1, GameSettings.qualityLevel);
		Click (race, "HIGH");
		Assert.Equal (2, GameSettings.qualityLevel);
		Click (race, "LOW");
		Assert.Equal (0, GameSettings.qualityLevel);
		Click (race, "BACK");
		// BACK clears GUIEnabled only after LOW, MEDIUM and HIGH were drawn in that frame, so
		// their labels drop out only in the next frame.
		race.Step ();
		Assert.DoesNotContain ("LOW", Engine.Labels);
		Click (race, "MENU");
		race.Step ();
		Assert.Equal ("CarSelection", Engine.LevelAsked);
		Assert.Empty (Engine.Labels);
		race.Run (6);
		Click (race, "RESTART");
		Assert.Equal ("Level1", Engine.LevelAsked);
	}

	[Fact]
	public void ReflectionsFollowTheQualityLevel () {
		var race = Load ("Race");
		var player = GameObject.FindWithTag ("Player");
		var realtime = player.GetComponent ("RealtimeReflections") as RealtimeReflections;
		var cubemap = (player.GetComponent ("Enable_RealtimeReflections") as Enable_RealtimeReflections).cubemap;
		race.Run (0.1f);
		Assert.False (realtime.enabled);
		Assert.Same (cubemap, (player.GetComponent ("Renderer") as Renderer).sharedMaterials[0].GetTexture ("_Cube"));
		GameSettings.qualityLevel = 2;
		race.Run (1);
		Assert.True (realtime.enabled);
	}
}
