// The start. Does the engine's part that the scene file and the players would: builds scene
// "Level1", drives the cars round a circular track and clicks the menu's buttons, printing what the
// HUD shows. Arguments KEY=VALUE are PlayerPrefs as the car selection screen writes them
// (raceModePref, elimModePref, lapsPrefs, opponentsPrefs), plus speed= (the player's) and f8=SECONDS.
using System;
using System.Collections.Generic;
using UnityEngine;

public class Race {
	/// <summary>
	/// Radius of the circular track in the x-z plane; one lap is 2π·300, about 1885 units of
	/// travelled distance.
	/// </summary>
	const float radius = 300;
	/// <summary>
	/// Seconds per frame, passed to Engine.Step; Run(1) is 50 frames.
	/// </summary>
	const float step = 0.02f;
	/// <summary>
	/// Speeds of CompCar1 to CompCar7 in units per second, read as compSpeeds[i - 1] for car i.
	/// </summary>
	static readonly float[] compSpeeds = { 34, 36, 38, 41, 43, 45, 47 };
	public float speed = 40;
	/// <summary>
	/// Slot 0 is the player and slots 1 to 7 are the computer cars; travelled holds each slot's
	/// distance along the track, which is negative while the car is behind the finish line.
	/// </summary>
	private GameObject[] cars = new GameObject[8];
	private float[] travelled = new float[8];
	private CarController carController;
	/// <summary>
	/// Latches true at the first frame the player's CarController is enabled and stays true even if
	/// the controller is disabled later.
	/// </summary>
	private bool going;

	/// <summary>
	/// Turns a distance along the track into a point. The angle is distance/radius, so 0 gives
	/// (300, 0, 0) and -12 gives a point 12 units back along the arc.
	/// </summary>
	static Vector3 OnTrack (float distance) {
		return new Vector3 (radius * (float) Math.Cos (distance / radius), 0, radius * (float) Math.Sin (distance / radius));
	}

	/// <summary>
	/// Puts a trigger sphere of radius 10 at a distance along the track; a car counts as entering
	/// it when the car's centre comes within 10 units.
	/// </summary>
	static void Trigger (GameObject thing, float distance) {
		thing.transform.position = OnTrack (distance);
		var trigger = thing.AddComponent<SphereCollider> ();
		trigger.isTrigger = true;
		trigger.radius = 10;
	}

	public static Race Build () {
		// Wipes every object, invoke, routine and held key, so a rebuild after a restart starts
		// again from time 0.
		Engine.Clear ();
		var race = new Race ();
		var levelDirection = new GameObject ("Level_Normal");
		// A GameObject has only one tag, so the level name needs two objects to be found both by
		// LevelNumber and by SceneName.
		new GameObject ("Level1").tag = "LevelNumber";
		new GameObject ("Level1").tag = "SceneName";
		foreach (var hud in new[] { "Car_Position_Counter", "Countdown", "Messages", "Lap_Number_Counter", "Total_time_Counter" }) {
			new GameObject (hud).AddComponent<GUIText> ();
		}

		// The level is loaded with as many computer cars as the chosen race has.
		var raceModePref = PlayerPrefs.GetString ("raceModePref", "Race");
		// TestDrive loads no computer cars. Race loads 2·opponentsPrefs+1: the default of 3 gives
		// 7 and 0 gives 1. Any other mode loads all 7. Above 3 opponents all 7 are still active,
		// since only slots 1 to 7 exist.
		var compCarsActive = raceModePref == "TestDrive" ? 0 : raceModePref == "Race" ? 2 * PlayerPrefs.GetInt ("opponentsPrefs", 3) + 1 : 7;
		for (var i = 0; i < race.cars.Length; i++) {
			var car = race.cars[i] = new GameObject (i == 0 ? "Player" : "CompCar" + i);
			car.tag = i == 0 ? "Player" : "CompCar";
			car.AddComponent<Rigidbody> ();
			car.AddComponent<SphereCollider> ().radius = 2;
			// Grid slots are 4 units apart, with the player at -12 and CompCar7 at -40, so every
			// car starts more than the finish trigger's 10 units behind it.
			race.travelled[i] = -12 - 4 * i;
			car.transform.position = OnTrack (race.travelled[i]);
			// Inactive cars neither move in Step nor are seen by the engine's finds and triggers.
			car.SetActive (i <= compCarsActive);
		}
		var player = race.cars[0];
		race.carController = player.AddComponent<CarController> ();
		// The player's car stays still until the countdown enables this; Step reads the flag to
		// move the player.
		race.carController.enabled = false;
		var paint = new Material ();
		// Registers _Cube on the material, so HasProperty reports it. The texture set here is not
		// the cubemap, so ReflectionsFollowTheQualityLevel can check that the cubemap has replaced
		// it.
		paint.SetTexture ("_Cube", new Texture ());
		var renderer = player.AddComponent<Renderer> ();
		renderer.sharedMaterials = new[] { paint };
		player.AddComponent<RealtimeReflections> ();
		var reflections = player.AddComponent<Enable_RealtimeReflections> ();
		reflections.cubemap = new Cubemap ();
		reflections.renderers = new[] { renderer };

		var ports = new JPort[10];
		for (var i = 0; i < ports.Length; i++) {
			var port = new GameObject ("Port0" + i);
			// Ten ports sit a tenth of a lap apart at half-slot offsets. Port i is at (i +
			// 0.5)·188.5 units, so Port00 is near 94 and Port09 near 1791, both clear of the
			// finish at 0.
			Trigger (port, (i + 0.5f) * 2 * (float) Math.PI * radius / ports.Length);
			ports[i] = port.AddComponent<JPort> ();
		}
		var finishLine = new GameObject ("Finish");
		Trigger (finishLine, 0);
		var finish = finishLine.AddComponent<JFinish> ();
		finish.levelDirection = levelDirection;

		// Each JFinishN follows the Rigidbody of CompCar(N+1) and shares the one ports array. All
		// of them sit on the finish object, so every car's entry calls OnTriggerEnter on each one,
		// and each keeps only its own car.
		var manager = new GameObject ("GameManager").AddComponent<GameManager> ();
		manager.finish = finish;
		manager.finish0 = finishLine.AddComponent<JFinish0> ();
		manager.finish0.who = race.cars[1].rigidbody;
		manager.finish0.ports = ports;
		manager.finish1 = finishLine.AddComponent<JFinish1> ();
		manager.finish1.who = race.cars[2].rigidbody;
		manager.finish1.ports = ports;
		manager.finish2 = finishLine.AddComponent<JFinish2> ();
		manager.finish2.who = race.cars[3].rigidbody;
		manager.finish2.ports = ports;
		manager.finish3 = finishLine.AddComponent<JFinish3> ();
		manager.finish3.who = race.cars[4].rigidbody;
		manager.finish3.ports = ports;
		manager.finish4 = finishLine.AddComponent<JFinish4> ();
		manager.finish4.who = race.cars[5].rigidbody;
		manager.finish4.ports = ports;
		manager.finish5 = finishLine.AddComponent<JFinish5> ();
		manager.finish5.who = race.cars[6].rigidbody;
		manager.finish5.ports = ports;
		manager.finish6 = finishLine.AddComponent<JFinish6> ();
		manager.finish6.who = race.cars[7].rigidbody;
		manager.finish6.ports = ports;
		manager.compCar1 = race.cars[1];
		manager.compCar2 = race.cars[2];
		manager.compCar3 = race.cars[3];
		manager.compCar4 = race.cars[4];
		manager.compCar5 = race.cars[5];
		manager.compCar6 = race.cars[6];
		manager.compCar7 = race.cars[7];

		var menu = new GameObject ("MenuRestartGUI").AddComponent<MenuRestartGUI> ();
		menu.enabled = false;
		menu.cwsBadge = new Texture { name = "badge" };
		menu.btnTexture = new Texture { name = "logo" };
		new GameObject ("GameSettings").AddComponent<GameSettings> ();
		return race;
	}

	/// <summary>
	/// One frame: the player drives while its CarController is enabled, the computer cars from that
	/// moment on, and eliminated cars not at all.
	/// </summary>
	public void Step () {
		// The flag is updated before any car moves, so the computer cars start in the same frame
		// as the player.
		going |= carController.enabled;
		for (var i = 0; i < cars.Length; i++) {
			if (cars[i].activeInHierarchy && (i == 0 ? carController.enabled : going)) {
				// One frame moves the player 40·0.02 = 0.8 units and CompCar1 34·0.02 = 0.68
				// units.
				travelled[i] += (i == 0 ? speed : compSpeeds[i - 1]) * step;
				cars[i].transform.position = OnTrack (travelled[i]);
			}
		}
		// The scripts run after the cars have moved, so triggers and Update see this frame's
		// positions.
		Engine.Step (step);
	}

	public void Run (float seconds) {
		// Rounding keeps float error from dropping a frame: 0.1/0.02 gives 5 frames even if the
		// quotient lands just under 5.
		for (var frames = Math.Round (seconds / step); frames > 0; frames--) {
			Step ();
		}
	}

	static string Hud (string name) {
		// The object must exist and be active, since Find skips inactive objects and its result is
		// used without a check.
		return GameObject.Find (name).guiText.text;
	}

	static void Main (string[] args) {
		float speed = 40, f8 = -1;
		foreach (var arg in args) {
			// Each argument needs an '='; the count of 2 keeps any later '=' inside the value.
			var pair = arg.Split (new[] { '=' }, 2);
			int number;
			if (pair[0] == "speed") {
				speed = float.Parse (pair[1]);
			} else if (pair[0] == "f8") {
				f8 = float.Parse (pair[1]);
			} else if (int.TryParse (pair[1], out number)) {
				PlayerPrefs.SetInt (pair[0], number);
			} else {
				PlayerPrefs.SetString (pair[0], pair[1]);
			}
		}
		var watched = new Dictionary<string, Func<string>> ();
		foreach (var hud in new[] { "Countdown", "Lap_Number_Counter", "Car_Position_Counter", "Messages" }) {
			// Each lambda captures its own hud, because a foreach variable is fresh in each
			// iteration.
			watched[hud] = () => Hud (hud);
		}
		watched["RealtimeReflections.enabled"] = () => (GameObject.FindWithTag ("Player").GetComponent ("RealtimeReflections") as Behaviour).enabled.ToString ();
		watched["buttons"] = () => string.Join (" ", Engine.Labels);
		var shown = new Dictionary<string, string> ();
		var race = Build ();
		race.speed = speed;
		float nextClick = 0;
		while (true) {
			// F8 is held from second f8 on, and released again as soon as any button is shown.
			Engine.Hold (KeyCode.F8, f8 >= 0 && Time.time >= f8 && Engine.Labels.Count == 0);
			race.Step ();
			foreach (var item in watched) {
				var text = item.Value ();
				string before;
				// Only changes are printed. A key not yet shown counts as empty, so an empty HUD
				// text at the start prints nothing.
				if (text == (shown.TryGetValue (item.Key, out before) ? before : "")) {
					continue;
				}
				shown[item.Key] = text;
				// While the restart menu is enabled, a change of the countdown is printed together
				// with the total time.
				if (item.Key == "Countdown" && (UnityEngine.Object.FindObjectOfType (typeof(MenuRestartGUI)) as Behaviour).enabled) {
					text += "   Total_time_Counter: " + Hud ("Total_time_Counter");
				}
				Console.WriteLine ("{0,7:0.00}  {1}: {2}", Time.time, item.Key, text);
			}
			if (Engine.PageAsked != null) {
				Console.WriteLine ("{0,7:0.00}  web page asked for: {1}", Time.time, Engine.PageAsked);
				// Reset so that each page request is printed once.
				Engine.PageAsked = null;
			}
			if (Engine.LevelAsked == "Level1") {
				Console.WriteLine ("{0,7:0.00}  level asked for: Level1; the race starts again", Time.time);
				// The new scene comes with a cleared shown table, so every watched value is
				// printed afresh.
				race = Build ();
				race.speed = speed;
				shown.Clear ();
				nextClick = 0;
			} else if (Engine.LevelAsked != null) {
				Console.WriteLine ("{0,7:0.00}  level asked for: {1}, which is not part of this code; the end", Time.time, Engine.LevelAsked);
				return;
			} else if (Engine.Labels.Count > 0 && Time.time >= nextClick) {
				var label = Console.ReadLine ();
				if (label == null) {
					return;
				}
				Console.WriteLine ("{0,7:0.00}  click: {1}", Time.time, label);
				// The buttons match this label during the next Step's OnGUI.
				Engine.Click (label);
				nextClick = Time.time + 2;
			}
		}
	}
}
