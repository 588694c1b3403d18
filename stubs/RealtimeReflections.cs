// Stand-in for the realtime cubemap renderer of the car's reflections, not rebuilt here: nothing is
// rendered. Enable_RealtimeReflections turns it on and off by the quality level.
using UnityEngine;

public class RealtimeReflections : MonoBehaviour {
}
