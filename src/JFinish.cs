/*
 * Tracks the player's laps. Start collects every JPort, orders them by name (reversed on the
 * reverse layout) and numbers them, and PassPort advances only on the next port in order. Crossing
 * this trigger after all ports counts a lap and updates the counter, eliminating a car first in
 * every-lap elimination. Exceeding the lap limit, or being left alone in timed elimination, runs
 * ApplyFinishTasks, which freezes the place and shows the restart menu. Update publishes
 * distToTarget, which GameManager subtracts from the score.
 */
using UnityEngine;
using System.Collections;
using System;

public class JFinish : MonoBehaviour {
	public GameObject levelDirection;
	public JPort[] ports;
	public static int portsLength; 
	public GameManager cars_Position_Manager;
	public MenuRestartGUI menuRestartGUI;
	public GUIText countdown;
	public GUIText lapNumberCounter;
	public GUIText totalTimeCounter;
	private int minutes;
	private int seconds;
	private int fraction;
	private float totalTime;

	private int minutes1;
	private int seconds1;
	private int fraction1;

	public Rigidbody who;
	private CarController carController;

	public int round = 1;
	private float roundTime = -1;
	private bool started;
	private float startTime;
	private float passTime;
	public int targetPort;
	[HideInInspector]
	public float distToTarget;

	private int lapsPrefs;
	private int nr_Of_Laps;
	private string elimModePref;
	private string raceModePref;
	private GameObject[] compCars;
	private int nrOfCars;
	
	void Start ()
	{	
		GetPorts ();
		if (!cars_Position_Manager) {
			cars_Position_Manager = FindObjectOfType (typeof(GameManager)) as GameManager;
		}

		if (!menuRestartGUI) {
			menuRestartGUI = FindObjectOfType (typeof(MenuRestartGUI)) as MenuRestartGUI;
		}

		if (!lapNumberCounter) {
			lapNumberCounter = GameObject.Find ("Lap_Number_Counter").guiText;
		}
		
		if (!countdown) {
			countdown = GameObject.Find ("Countdown").guiText;
		}
		
		if (!totalTimeCounter) {
			totalTimeCounter = GameObject.Find ("Total_time_Counter").guiText;
		}

		if ((who == null) && (GameObject.FindWithTag ("Player"))) {
			who = GameObject.FindWithTag ("Player").rigidbody;
		}

		raceModePref = PlayerPrefs.GetString ("raceModePref", "Race");
		elimModePref = PlayerPrefs.GetString ("elimModePref", "EveryLapElim");
		// lapsPrefs n maps to 2*(n+1) laps, from 2 up to 10. Any other value leaves nr_Of_Laps at
		// 0.
		lapsPrefs = PlayerPrefs.GetInt ("lapsPrefs", 0);
		if (lapsPrefs == 0) {
			nr_Of_Laps = 2;
		} else if (lapsPrefs == 1) {
			nr_Of_Laps = 4;
		} else if (lapsPrefs == 2) {
			nr_Of_Laps = 6;
		} else if (lapsPrefs == 3) {
			nr_Of_Laps = 8;
		} else if (lapsPrefs == 4) {
			nr_Of_Laps = 10;
		} 
		lapNumberCounter.text = "1" + "/" + nr_Of_Laps.ToString();
		// Every-lap elimination lasts one lap per computer car active at start, since each
		// completed lap triggers one elimination.
		if (raceModePref == "Elimination" && elimModePref == "EveryLapElim") {
			nr_Of_Laps = CountCompCars ();
			lapNumberCounter.text = "1" + "/" + nr_Of_Laps.ToString();
		}
		if (raceModePref == "Elimination") {
			// Timed elimination and test drive hide the limit with "/-" but still keep 10 and 100
			// laps as the finishing bound.
			if (elimModePref == "TimedElim") {
				nr_Of_Laps = 10;
				lapNumberCounter.text = "1" + "/-";
			}
		}
		if (raceModePref == "TestDrive") {
			nr_Of_Laps = 100;
			lapNumberCounter.text = "1" + "/-";
		}

			carController = who.GetComponent ("CarController") as CarController;		
			StartCoroutine (Countdown ());
			// From 21.3 s on, every 6.1 s, holding F8 at the sampled moment ends the race.
			InvokeRepeating ("Activate_ApplyFinishTasks", 21.3f, 6.1f);

	}

	/// <summary>
	/// Port order comes from GameObject names. Any other levelDirection name keeps the unsorted
	/// FindObjectsOfType order. Each port gets this finish and its index, which PassPort compares
	/// with targetPort.
	/// </summary>
	void GetPorts() {
		ports = FindObjectsOfType(typeof(JPort)) as JPort[];
		if (levelDirection.name == "Level_Normal"){
			Array.Sort(ports, (w1, w2) => w1.name.CompareTo(w2.name));
		} else if (levelDirection.name == "Level_Reverse") {
			Array.Sort(ports, (w1, w2) => w2.name.CompareTo(w1.name));
		}
		for (var i=0; i<ports.Length; i++) {
			var port = ports[i];
			port.finish = this;
			port.nr = i;
		}
		portsLength = ports.Length;

	}
	
	public int CountCompCars ()
	{
		compCars = GameObject.FindGameObjectsWithTag ("CompCar");
		return (compCars.Length);
	}

	/// <summary>
	/// "3" appears at 13 s, "2" at 14 s, and "1" at 15 s, when Time.timeScale is restored to 1. "GO
	/// !" and car control come at 16 s, and the text is cleared at 18 s.
	/// </summary>
	IEnumerator Countdown () {
		yield return new WaitForSeconds (13);
		countdown.text = "3";
		yield return new WaitForSeconds (1);
		countdown.text = "2";
		yield return new WaitForSeconds (1);
		countdown.text = "1";
		Time.timeScale = 1;
		yield return new WaitForSeconds (1);
		countdown.text = "GO !";
		carController.enabled = true;
		yield return new WaitForSeconds (2);
		countdown.text = string.Empty;
		yield return new WaitForSeconds (2);
 
	}


	void ClearPorts () {
		foreach (var port in ports)
			port.passed = false;
		targetPort = 0;
	}

	/// <summary>
	/// Example with targetPort 3: hitting port 3 advances it to 4 and returns true. An already
	/// passed port 1 returns true with no change, and a skipped-ahead port 5 returns false.
	/// </summary>
	public bool PassPort (int nr) {
		if (!started)
			return false;
		if (targetPort == nr) {
			targetPort = nr + 1;
			return true;
		} else 
			return nr < targetPort;
	}
	
	/// <summary>
	/// Before the first crossing, or once every port is passed, the target is the finish line
	/// itself.
	/// </summary>
	public Vector3 Target () {
		if (started && targetPort < ports.Length)
			return ports[targetPort].transform.position;
		else
			return transform.position;
	}

	/// <summary>
	/// The first player crossing only starts the clock. A lap counts only when targetPort has
	/// reached ports.Length, meaning every port was passed in order.
	/// </summary>
	void OnTriggerEnter (Collider colInfo) {
		if (colInfo.attachedRigidbody != who)
			return;
		if (!started) {
			started = true;
			startTime = Time.time;
			passTime = startTime;
		} else if (targetPort >= ports.Length) {
			// Elimination runs before the lap counter changes, and only while a computer car is
			// still active.
			if (raceModePref == "Elimination" && elimModePref == "EveryLapElim" && CountCompCars () > 0) {
				cars_Position_Manager.EliminateCar ();
			}
			ClearPorts ();
			round++;
			var time = Time.time;
			roundTime = time - passTime;
			passTime = time;

			if (raceModePref == "Elimination" && elimModePref == "TimedElim") {
				lapNumberCounter.text = round.ToString() + "/-";
			} else if (raceModePref == "TestDrive") {
				lapNumberCounter.text = round.ToString() + "/-";
			} else {
				lapNumberCounter.text = round.ToString() + "/" + nr_Of_Laps.ToString();
			}
			nrOfCars = CountCompCars () + 1;
			// With 2 laps, round starts at 1 and reaches 3 at the second completed lap, which ends
			// the race.
			if (round > nr_Of_Laps) {
				StartCoroutine (ApplyFinishTasks ());
			}
			if (raceModePref == "Elimination" && elimModePref == "TimedElim" && nrOfCars < 2) {
				StartCoroutine (ApplyFinishTasks ());
			}
		} 
	}
	
	/// <summary>
	/// Called from the lap logic, from F8, and from GameManager when the player is eliminated.
	/// Ranking is refreshed only when the race ended by laps, with round one past the limit. After
	/// half a second the place is frozen and the restart menu is enabled.
	/// </summary>
	public IEnumerator ApplyFinishTasks () {
		if (raceModePref == "Elimination" && elimModePref == "TimedElim") {
			lapNumberCounter.text = round.ToString() + "/-";
		} else if (raceModePref == "TestDrive") {
			lapNumberCounter.text = round.ToString() + "/-";
		} else {
			lapNumberCounter.text = nr_Of_Laps.ToString () + "/" + nr_Of_Laps.ToString ();
		}
		if (round == nr_Of_Laps + 1) {
			cars_Position_Manager.UpdatePosition ();
		}
		yield return new WaitForSeconds (0.5f);
		cars_Position_Manager.StopUpdatePos ();
		menuRestartGUI.enabled = true;
	}

	/// <summary>
	/// Formats seconds as m:ss.hh, so 125.5 gives 2:05.50.
	/// </summary>
	string FmtTime (float t) {
		var s = (int) (t % 60);
		var m = (int) (t / 60);
		var h = (int) (t * 100 % 100);
		return String.Format ("{0:0}:{1:00}.{2:00}", m, s, h);
	}
	
	/// <summary>
	/// Until the first crossing startTime is 0, so the clock shows time since startup.
	/// </summary>
	void Update () {
		distToTarget = Vector3.Distance (Target(), who.transform.position);
		totalTime = Time.time - startTime;
		minutes = (int)(totalTime/60f);
		seconds = (int)(totalTime%60f);
		fraction = (int)((totalTime*100)%100);
		totalTimeCounter.text = String.Format("{0:0}:{1:00}.{2:00}", minutes, seconds, fraction);
	}

	void Activate_ApplyFinishTasks () {
		if (Input.GetKey (KeyCode.F8)) {
				StartCoroutine (ApplyFinishTasks ());
		}
	}

}
