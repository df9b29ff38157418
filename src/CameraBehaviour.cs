/*
 * With autoAim on, turns the camera each frame toward the nearest Enemy-tagged object, if any;
 * mouseSensitivity scales the turning that Controller applies.
 */
using UnityEngine;

public class CameraBehaviour : MonoBehaviour {
	public Transform AimLooker;
	public float mouseSensitivity = 1;
	public bool autoAim;
	void Update(){
		if (!autoAim) {
			return;
		}
		Transform nearest = null;
		foreach (GameObject enemy in GameObject.FindGameObjectsWithTag ("Enemy")) {
			if (!nearest || Vector3.Distance (enemy.transform.position, transform.position) < Vector3.Distance (nearest.position, transform.position)) {
				nearest = enemy.transform;
			}
		}
		if (nearest) {
			transform.LookAt (nearest.position);
		}
	}
}
