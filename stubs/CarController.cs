// Stand-in for the car's driving physics, an engine-side script that is not rebuilt here. JFinish
// enables it at "GO !"; the example's driver moves the player's car only while it is enabled.
using UnityEngine;

public class CarController : MonoBehaviour {
}
