/*
 * Counts laps of the car in who over the shared ports. Start hands each port this script and its
 * index, then starts the clock. PassPort advances targetPort only for the expected port, so ports
 * count only in order. Entering this finish trigger after the last port clears the ports, adds to
 * round2 and keeps the last and best lap times. Update keeps distToTarget to the next port or,
 * after the last port, to the finish.
 */
using UnityEngine;

public class JFinish2 : MonoBehaviour {
	public Rigidbody who;
	public int round2 = 1;
	private float bestTime = -1;
	private float roundTime = -1;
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
			port.finish2 = this;
			port.nr2 = i;
		}

		if (!started) {
			started = true;
			startTime = Time.time;
			passTime = startTime;
		}
	}

	void ClearPorts () {
		foreach (var port in ports)
			port.passed2 = false;
		targetPort = 0;
	}

	public bool PassPort (int nr2) {
		if (!started)
			return false;
		// With targetPort at 3, port 3 gives true and sets it to 4, port 1 gives true with no
		// change, and port 5 gives false.
		if (targetPort == nr2) {
			targetPort = nr2 + 1;
			return true;
		} else 
			return nr2 < targetPort;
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
			round2++;
			var time = Time.time;
			roundTime = time - passTime;
			passTime = time;
			if (roundTime < bestTime || bestTime <= 0)
				bestTime = roundTime;
		} 

	}
	
	void Update () {
		distToTarget = Vector3.Distance (Target(), who.transform.position);
	}
}
