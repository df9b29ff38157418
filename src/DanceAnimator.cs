/*
 * DanceMe starts dancing; any nonzero walk axis stops it on the next frame.
 */
using UnityEngine;

public class DanceAnimator : MonoBehaviour {
	public bool Dancing;
	public void DanceMe(){
		Dancing = true;
	}
	void Update(){
		Controller man = GetComponent<Controller> ();
		if (man.xAxis != 0 || man.yAxis != 0) {
			Dancing = false;
		}
	}
}
