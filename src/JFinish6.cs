/*
 * Tracks laps for one computer car the way JFinish does for the player, but without HUD or finish
 * handling. Start points its Inspector-assigned ports at this tracker, sets their nr6 indices and
 * starts timing at once. PassPort advances through the ports in order, and a crossing after all of
 * them adds a lap to round6 and keeps the best lap time. JPort reads round6 for Comp6Score, and
 * GameManager reads distToTarget.
 */
using UnityEngine;
using System;

public class JFinish6 : MonoBehaviour {
	public Rigidbody who;
	public int round6 = 1;
	private float bestTime = -1;
	private float roundTime = -1;
	public GameObject levelDirection;
	public JPort[] ports;
	private bool started;
	private float startTime;
	private float passTime;
	public int targetPort;
	[HideInInspector]
	public float distToTarget;
	
	void Start () {
			
		for (var i=0; i<ports.Length; i++) {
			var port = ports[i];
			port.finish6 = this;
			port.nr6 = i;
		}

		// started is still false at this point, so timing begins at scene start rather than at a
		// first crossing as for the player.
		if (!started) {
			started = true;
			startTime = Time.time;
			passTime = startTime;
		}
}

	void GetPorts () {
		ports = FindObjectsOfType(typeof(JPort)) as JPort[];
	if (levelDirection.name == "Level_Normal"){
	Array.Sort(ports, (w1, w2) => w1.name.CompareTo(w2.name));
	} else if (levelDirection.name == "Level_Reverse") {
	Array.Sort(ports, (w1, w2) => w2.name.CompareTo(w1.name));
	}
	}

	void ClearPorts () {
		foreach (var port in ports)
			port.passed6 = false;
		targetPort = 0;
	}

	public bool PassPort (int nr6) {
		if (!started)
			return false;
		if (targetPort == nr6) {
			targetPort = nr6 + 1;
			return true;
		} else 
			return nr6 < targetPort;
	}
	
	public Vector3 Target () {
		if (started && targetPort < ports.Length)
			return ports[targetPort].transform.position;
		else
			return transform.position;
	}

	void OnTriggerEnter (Collider colInfo) {
		if (colInfo.attachedRigidbody != who)
			return;
		if (targetPort >= ports.Length) {
			ClearPorts ();
			round6++;
			var time = Time.time;
			roundTime = time - passTime;
			passTime = time;
			// bestTime starts at -1, so the first completed lap always sets it.
			if (roundTime < bestTime || bestTime <= 0)
				bestTime = roundTime;
		} 

	}
	
	void Update () {
		distToTarget = Vector3.Distance (Target(), who.transform.position);
	}
}
