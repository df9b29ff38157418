/*
 * Shows the tagged player's stock of one ammo id as this object's Text, every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class BulletCountScript : MonoBehaviour {
	public int bulletType;
	void Update(){
		GetComponent<Text> ().text = GameObject.FindGameObjectWithTag ("Player").GetComponent<PlayerBehaviour> ().Ammo (bulletType).ToString ();
	}
}
