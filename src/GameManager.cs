/*
 * Ranks the player and up to seven computer cars and shows the player's place in a GUIText. Scores
 * come from JPort's static lap-and-port values, adjusted by each JFinish component's distance to
 * its next port. Start reads race mode, opponent count and elimination mode from PlayerPrefs, sets
 * the first counter text and schedules UpdatePosition, plus EliminateCar in timed elimination.
 * UpdatePosition leaves sorted indices in static fields that EliminateCar relies on. JFinish calls
 * EliminateCar each lap in every-lap elimination and StopUpdatePos when the race ends.
 */
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Pairs a car label with a score so that an ArrayList of them can be sorted ascending by score,
/// which puts the leader last.
/// </summary>
class RaceCar : System.IComparable
{
	public string Name;
	public float Number;
	
	public RaceCar(float Number, string Name)
	{
		this.Name = Name;
		this.Number = Number;
	}
	
	public override string ToString()
	{
		return "Points: " + Number + " , Car: " + Name;
	}
	
	/// <summary>
	/// Both arguments are cast to RaceCar and ordered by Number: 403.5 against 401.5 gives 1, and
	/// equal scores give 0.
	/// </summary>
	public int Compare(System.Object lhs, System.Object rhs)
	{	
		RaceCar _lhs = (RaceCar)lhs;
		RaceCar _rhs = (RaceCar)rhs;
		if (_lhs.Number < _rhs.Number)
			return -1;
		else if (_lhs.Number > _rhs.Number)
			return 1;
		else
			return 0;
	}
	public int CompareTo(System.Object rhs)
	{
		return Compare(this, rhs);
	}
}

public class GameManager : MonoBehaviour
{
	private int opponentsPrefs;
	private string raceModePref;
	private string elimModePref;
	public GUIText car_Position_Counter;
	public GUIText countdown;
    public GUIText messages;
	public JFinish finish;
	public JFinish0 finish0;
	public JFinish1 finish1;
	public JFinish2 finish2;
	public JFinish3 finish3;
	public JFinish4 finish4;
	public JFinish5 finish5;
	public JFinish6 finish6;
	public GameObject compCar1;
	public GameObject compCar2;
	public GameObject compCar3;
	public GameObject compCar4;
	public GameObject compCar5;
	public GameObject compCar6;
	public GameObject compCar7;
	private float playerPoints;
	private float compCar1Points;
	private float compCar2Points;
	private float compCar3Points;
	private float compCar4Points;
	private float compCar5Points;
	private float compCar6Points;
	private float compCar7Points;
	/// <summary>
	/// Zero-based positions from the last ascending sort, read by EliminateCar. Index 0 is the
	/// lowest score, and a car left out of the list gets -1 from IndexOf.
	/// </summary>
	public static int PlayerIndex;
	public static int compCar1Index;
	public static int compCar2Index;
	public static int compCar3Index;
	public static int compCar4Index;
	public static int compCar5Index;
	public static int compCar6Index;
	public static int compCar7Index;
	private ArrayList myArrayList;
	private int nrOfCars;
	private GameObject[] compCars;
	private RaceCar myPlayer;
	private RaceCar mycompCar1;
	private RaceCar mycompCar2;
	private RaceCar mycompCar3;
	private RaceCar mycompCar4;
	private RaceCar mycompCar5;
	private RaceCar mycompCar6;
	private RaceCar mycompCar7;
	public static int myArrayListCount;
	private GameObject currentLevelNr;
	private int currentPos = 8;
	
	void Start ()
	{
		// Falls back to scene objects found by name when these fields are not assigned in the
		// Inspector.
		if (!car_Position_Counter)
		{
			car_Position_Counter = GameObject.Find ("Car_Position_Counter").guiText;
		}
		if (!countdown) {
			countdown = GameObject.Find ("Countdown").guiText;
		}
        if (!messages) {
            messages = GameObject.Find("Messages").guiText;
        }
		// Tagged CompCar objects plus the player. In Race mode with opponentsPrefs 0 to 3, the
		// branch below overwrites this text.
		nrOfCars = CountCompCars () + 1;
		car_Position_Counter.text = nrOfCars.ToString() + "/" + nrOfCars.ToString();
		opponentsPrefs = PlayerPrefs.GetInt ("opponentsPrefs", 3);
		raceModePref = PlayerPrefs.GetString ("raceModePref", "Race");
		// opponentsPrefs n maps to 2*(n+1) cars: 0 gives 2/2 and 3 gives 8/8. Other values keep
		// the counted total.
		if (raceModePref == "Race") {
			if (opponentsPrefs == 0) {
				car_Position_Counter.text = 2 + "/" + 2;
			} else if (opponentsPrefs == 1) {
				car_Position_Counter.text = 4 + "/" + 4;
			} else if (opponentsPrefs == 2) {
				car_Position_Counter.text = 6 + "/" + 6;
			} else if (opponentsPrefs == 3) {
				car_Position_Counter.text = 8 + "/" + 8;
			}
		} else if (raceModePref == "TestDrive") {
			car_Position_Counter.text = 1 + "/" + 1;
		}

		// Ranking first runs 20 seconds in, later than JFinish's "GO !" at 16 seconds, and then
		// once a second.
		if (raceModePref != "TestDrive") {
			InvokeRepeating ("UpdatePosition", 20, 1);
		}

		currentLevelNr = GameObject.FindWithTag ("LevelNumber");
		elimModePref = PlayerPrefs.GetString ("elimModePref", "EveryLapElim");

		// The first timed elimination depends on the level object's name: 100.5 s on Level1, 120.5
		// s on Level2 and 80.5 s otherwise. It then repeats every 50 seconds.
		if (raceModePref == "Elimination" && elimModePref == "TimedElim") {
            if (currentLevelNr.name == "Level1") {
                InvokeRepeating("EliminateCar", 100.5f, 50);
            } else if (currentLevelNr.name == "Level2") {
                InvokeRepeating("EliminateCar", 120.5f, 50);
            } else {
                InvokeRepeating("EliminateCar", 80.5f, 50);
            }
		}

	}

	/// <summary>
	/// FindGameObjectsWithTag returns only active objects, so eliminated cars, which are
	/// deactivated, drop out of this count.
	/// </summary>
	public int CountCompCars ()
	{
		compCars = GameObject.FindGameObjectsWithTag ("CompCar");
		return (compCars.Length);
	}

	/// <summary>
	/// Builds a fresh list on each call. Score is the JPort lap-and-port score minus the distance
	/// to the next port divided by 100, so within the same port the nearer car ranks higher.
	/// Example: round 2, port 3, 150 units away gives 403 - 1.5 = 401.5.
	/// </summary>
	public void UpdatePosition ()
	{
		playerPoints = JPort.PlayerScore - finish.distToTarget / 100;
		compCar1Points = JPort.Comp0Score - finish0.distToTarget / 100;
		compCar2Points = JPort.Comp1Score - finish1.distToTarget / 100;
		compCar3Points = JPort.Comp2Score - finish2.distToTarget / 100;
		compCar4Points = JPort.Comp3Score - finish3.distToTarget / 100;
		compCar5Points = JPort.Comp4Score - finish4.distToTarget / 100;
		compCar6Points = JPort.Comp5Score - finish5.distToTarget / 100;
        compCar7Points = JPort.Comp6Score - finish6.distToTarget / 100;

		myArrayList = new System.Collections.ArrayList ();
		myPlayer = new RaceCar (playerPoints, "Player");
		mycompCar1 = new RaceCar (compCar1Points, "compCar1");
		mycompCar2 = new RaceCar (compCar2Points, "compCar2");
		mycompCar3 = new RaceCar (compCar3Points, "compCar3");
		mycompCar4 = new RaceCar (compCar4Points, "compCar4");
		mycompCar5 = new RaceCar (compCar5Points, "compCar5");
		mycompCar6 = new RaceCar (compCar6Points, "compCar6");
		mycompCar7 = new RaceCar (compCar7Points, "compCar7");

		// Only cars still active join the ranking, so the total shrinks as cars are eliminated,
		// and deactivated cars get index -1.
		myArrayList.Add (myPlayer);
		if (compCar1.activeInHierarchy == true) {
			myArrayList.Add (mycompCar1);
		}
		if (compCar2.activeInHierarchy == true) {
			myArrayList.Add (mycompCar2);
		}
		if (compCar3.activeInHierarchy == true) {
			myArrayList.Add (mycompCar3);
		}
		if (compCar4.activeInHierarchy == true) {
			myArrayList.Add (mycompCar4);
		}
		if (compCar5.activeInHierarchy == true) {
			myArrayList.Add (mycompCar5);
		}
		if (compCar6.activeInHierarchy == true) {
			myArrayList.Add (mycompCar6);
		}
		if (compCar7.activeInHierarchy == true) {
			myArrayList.Add (mycompCar7);
		}

		// Place is count minus index. Example: with 5 cars and the player at index 3, the second
		// branch matches and place 2 is shown as 2/5.
		myArrayList.Sort ();
		myArrayListCount = myArrayList.Count;
		PlayerIndex = myArrayList.IndexOf (myPlayer);
		compCar1Index = myArrayList.IndexOf (mycompCar1);
		compCar2Index = myArrayList.IndexOf (mycompCar2);
		compCar3Index = myArrayList.IndexOf (mycompCar3);
		compCar4Index = myArrayList.IndexOf (mycompCar4);
		compCar5Index = myArrayList.IndexOf (mycompCar5);
		compCar6Index = myArrayList.IndexOf (mycompCar6);
		compCar7Index = myArrayList.IndexOf (mycompCar7);

        if (PlayerIndex == myArrayListCount - 1) {
			currentPos = 1; 
			car_Position_Counter.text = currentPos + "/" + myArrayListCount.ToString ();
		} else if (PlayerIndex == myArrayListCount - 2) {
			currentPos = 2;
			car_Position_Counter.text = currentPos + "/" + myArrayListCount.ToString ();
		} else if (PlayerIndex == myArrayListCount - 3) {
			currentPos = 3;
			car_Position_Counter.text = currentPos + "/" + myArrayListCount.ToString ();
		} else if (PlayerIndex == myArrayListCount - 4) {
			currentPos = 4;
			car_Position_Counter.text = currentPos + "/" + myArrayListCount.ToString ();
		} else if (PlayerIndex == myArrayListCount - 5) {
			currentPos = 5;
			car_Position_Counter.text = currentPos + "/" + myArrayListCount.ToString ();
		} else if (PlayerIndex == myArrayListCount - 6) {
			currentPos = 6;
			car_Position_Counter.text = currentPos + "/" + myArrayListCount.ToString ();
		} else if (PlayerIndex == myArrayListCount - 7) {
			currentPos = 7;
			car_Position_Counter.text = currentPos + "/" + myArrayListCount.ToString ();
		} else if (PlayerIndex == myArrayListCount - 8) {
			currentPos = 8;
			car_Position_Counter.text = currentPos + "/" + myArrayListCount.ToString ();
		}
	}


	/// <summary>
	/// Re-ranks first so the indices are current, then removes the car at index 0, the lowest
	/// score. If that is the player while a computer car remains, the player's race ends through
	/// JFinish.ApplyFinishTasks; otherwise the active computer car at index 0 is deactivated.
	/// </summary>
	public void EliminateCar ()
	{
		UpdatePosition ();
		nrOfCars = CountCompCars () + 1;

            // nrOfCars > 1 means at least one CompCar is still active. With none left, the player
            // is alone at index 0 and is not eliminated.
            if (PlayerIndex == 0 && nrOfCars > 1) {
                messages.text = "You were eliminated!";
                StartCoroutine(finish.ApplyFinishTasks());
            } else if (compCar1.activeInHierarchy == true && compCar1Index == 0) {
                compCar1.SetActive(false);
                messages.text = "Comp Car was eliminated!";
            } else if (compCar2.activeInHierarchy == true && compCar2Index == 0) {
                compCar2.SetActive(false);
                messages.text = "Comp Car was eliminated!";
            } else if (compCar3.activeInHierarchy == true && compCar3Index == 0) {
                compCar3.SetActive(false);
                messages.text = "Comp Car was eliminated!";
            } else if (compCar4.activeInHierarchy == true && compCar4Index == 0) {
                compCar4.SetActive(false);
                messages.text = "Comp Car was eliminated!";
            } else if (compCar5.activeInHierarchy == true && compCar5Index == 0) {
                compCar5.SetActive(false);
                messages.text = "Comp Car was eliminated!";
            } else if (compCar6.activeInHierarchy == true && compCar6Index == 0) {
                compCar6.SetActive(false);
                messages.text = "Comp Car was eliminated!";
            } else if (compCar7.activeInHierarchy == true && compCar7Index == 0) {
                compCar7.SetActive(false);
                messages.text = "Comp Car was eliminated!";
            }

            // Clearing is started after every call, even when nobody was eliminated.
            StartCoroutine(ClearMessageText());
 	}        

	/// <summary>
	/// Timeline after a call: the message stays 10 s, the screen is blank for 1 s, then an optional
	/// notice shows for 5 s before being cleared.
	/// </summary>
	IEnumerator ClearMessageText ()
	{
		yield return new WaitForSeconds (10);
		messages.text = string.Empty;
		yield return new WaitForSeconds (1);
		nrOfCars = CountCompCars () + 1;

		// IsInvoking becomes false once StopUpdatePos cancels EliminateCar, and every-lap mode
		// fails the elimModePref check. The notice therefore appears only during running timed
		// elimination with cars left.
		if (nrOfCars > 1 && elimModePref == "TimedElim" && IsInvoking ("EliminateCar")) {
			messages.text = "NEXT ELIMINATION IN 40 SECONDS";
		}
		yield return new WaitForSeconds (5);
		messages.text = string.Empty;
	}
	
	/// <summary>
	/// Freezes the last computed place as the final result and ends the timed eliminations;
	/// currentPos starts at 8 when no ranking ran yet.
	/// </summary>
	public void StopUpdatePos () {
		
		// Writes the ordinal into the same GUIText that JFinish uses for its start countdown,
		// since both look up the "Countdown" object.
		if (currentPos == 1) {
			countdown.text = "1 st";
		} else if (currentPos == 2) {
			countdown.text = "2 nd";
		} else if (currentPos == 3) {
			countdown.text = "3 rd";
		} else if (currentPos == 4) {
			countdown.text = "4 th";
		} else if (currentPos == 5) {
			countdown.text = "5 th";
		} else if (currentPos == 6) {
			countdown.text = "6 th";
		} else if (currentPos == 7) {
			countdown.text = "7 th";
		} else if (currentPos == 8) {
			countdown.text = "8 th";
		}

		// Cancelling both repeats keeps later ranking passes from changing the place just shown.
		CancelInvoke ("UpdatePosition");
		CancelInvoke ("EliminateCar");

	}
}
