/*
 * LeaveScene writes PlayerPrefs to storage.
 */
using UnityEngine;

public class FuelTimer : MonoBehaviour {
	public void LeaveScene(){
		PlayerPrefs.Save ();
	}
}
