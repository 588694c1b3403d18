/*
 * Checkpoint trigger shared by the player and seven computer cars, with a separate index and
 * passed flag per car. On entry it identifies the car by rigidbody and reports to that car's
 * tracker. It also writes a static score per car, which GameManager combines with distance to rank
 * cars.
 */
using UnityEngine;

public class JPort : MonoBehaviour {
	public JFinish finish;
	public JFinish0 finish0;
	public JFinish1 finish1;
	public JFinish2 finish2;
	public JFinish3 finish3;
	public JFinish4 finish4;
	public JFinish5 finish5;
	public JFinish6 finish6;
	public static float PlayerScore = 0;
	[HideInInspector]
	public int nr;
    [HideInInspector]
    public int nr0;
    [HideInInspector]
    public int nr1;
    [HideInInspector]
    public int nr2;
    [HideInInspector]
    public int nr3;
    [HideInInspector]
    public int nr4;
    [HideInInspector]
    public int nr5;
    [HideInInspector]
    public int nr6;
	public bool passed;
	[HideInInspector]
	public bool passed0;
	[HideInInspector]
	public bool passed1;
	[HideInInspector]
	public bool passed2;
	[HideInInspector]
	public bool passed3;
	[HideInInspector]
	public bool passed4;
	[HideInInspector]
	public bool passed5;
	[HideInInspector]
	public bool passed6;

	public static float Comp0Score;
	public static float Comp1Score;
	public static float Comp2Score;
	public static float Comp3Score;
	public static float Comp4Score;
	public static float Comp5Score;
	public static float Comp6Score;

		/// <summary>
		/// The player is checked first and the first matching tracker wins. The score is written
		/// even when PassPort rejects an out-of-order port. Round 3 at port 7 gives 607, and the
		/// factor 200 keeps a later lap ahead of any earlier one while a course has fewer than 200
		/// ports.
		/// </summary>
		void OnTriggerEnter (Collider colInfo) {
			if(colInfo.attachedRigidbody == finish.who)
			{
				passed = finish.PassPort(nr);
				PlayerScore = finish.round * 200 + nr;
			}	
			else if(colInfo.attachedRigidbody == finish0.who)
			{
				passed0 = finish0.PassPort(nr0);
				Comp0Score = finish0.round0 * 200 + nr0;
			}	
			else if(colInfo.attachedRigidbody == finish1.who)
			{
				passed1 = finish1.PassPort(nr1);
				Comp1Score = finish1.round1 * 200 + nr1;
			}	
			else if(colInfo.attachedRigidbody == finish2.who)
			{
				passed2 = finish2.PassPort(nr2);
				Comp2Score = finish2.round2 * 200 + nr2;
			}	
			else if(colInfo.attachedRigidbody == finish3.who)
			{
				passed3 = finish3.PassPort(nr3);
				Comp3Score = finish3.round3 * 200 + nr3;
			}	
			else if(colInfo.attachedRigidbody == finish4.who)
			{
				passed4 = finish4.PassPort(nr4);
				Comp4Score = finish4.round4 * 200 + nr4;
			}	
			else if(colInfo.attachedRigidbody == finish5.who)
			{
				passed5 = finish5.PassPort(nr5);
				Comp5Score = finish5.round5 * 200 + nr5;
			}	
			else if(colInfo.attachedRigidbody == finish6.who)
			{
				passed6 = finish6.PassPort(nr6);
				Comp6Score = finish6.round6 * 200 + nr6;
			}	
		}
	}
