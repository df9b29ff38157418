/*
 * Moves the player and carries out requests: UI code raises flags such as Crouching or Reloading,
 * and the next Update applies each one to PlayerBehaviour and clears it. Walking reads
 * PlayerBehaviour's axes, gravity acts only outside the plane with the ground at y 0, and the
 * plane methods parent the player to the chopper or free it.
 */
using UnityEngine;

public class Controller : MonoBehaviour {
	public float camxAxis,camyAxis;
	public float speed = 4,jumpSpeed = 5;
	public bool Crouching,Proning,Aiming,Reloading,Equiping;
	public bool AimOnWeapon,Bagged,Proned,InPlane,Shooting;
	public GameObject Backpack,Helmet;
	public Transform Car;
	float fall;
	//the walk input is PlayerBehaviour's, written by ControlObject.Walker
	public float xAxis{ get{ return GetComponent<PlayerBehaviour> ().xAxis; } }
	public float yAxis{ get{ return GetComponent<PlayerBehaviour> ().yAxis; } }
	void Update(){
		PlayerBehaviour me = GetComponent<PlayerBehaviour> ();
		if (!InPlane) {
			// fall loses 9.81 per second and moves y by fall times deltaTime; at y 0 both are
			// clamped. A jump of 5 at .1 s frames rises for five frames.
			fall -= 9.81f * Time.deltaTime;
			Vector3 pos = transform.position + new Vector3 (xAxis * speed, fall, yAxis * speed) * Time.deltaTime;
			if (pos.y <= 0) {
				pos.y = 0;
				fall = 0;
			}
			transform.position = pos;
		}
		transform.localEulerAngles = transform.localEulerAngles + new Vector3 (-camyAxis, camxAxis, 0) * me.cameraBehaviour.mouseSensitivity;
		if (Crouching) {
			me.crouch = !me.crouch;
			Crouching = false;
		}
		if (Proning) {
			Proned = !Proned;
			Proning = false;
		}
		if (Aiming) {
			me.aim = true;
			Aiming = false;
		}
		if (Reloading) {
			Weapon w = me.currentWeapon;
			// Loads what the magazine lacks, capped by the stock, e.g. size 30, 12 loaded and 10
			// in stock gives min(18, 10) = 10, leaving 22 loaded and 0 in stock; Ammo returns a
			// ref, so the subtraction writes the stock field.
			int rounds = System.Math.Min (w.MagazineSize - w.Magazine, me.Ammo (w.AmmoType));
			w.Magazine += rounds;
			me.Ammo (w.AmmoType) -= rounds;
			Reloading = false;
		}
		if (Equiping) {
			me.equippedWeapon = false;
			me.currentWeapon.gameObject.SetActive (false);
			Equiping = false;
		}
		// One round per frame for as long as Shooting stays true.
		if (Shooting && me.equippedWeapon && me.currentWeapon.Magazine > 0) {
			me.currentWeapon.Magazine--;
		}
	}
	public void Jumper(){
		if (!InPlane && transform.position.y <= 0) {
			fall = jumpSpeed;
		}
	}
	public void GoToPlane(){
		InPlane = true;
		transform.parent = GameObject.FindGameObjectWithTag ("Chopper").transform;
		transform.localPosition = Vector3.zero;
	}
	public void JumpFromPlane(){
		InPlane = false;
		transform.parent = null;
	}
	public void ShootNow(){
		Shooting = true;
	}
	public void StopShooting(){
		Shooting = false;
	}
	public void GetBag(){
		Backpack.SetActive (true);
	}
	public void GetOutCar(){
		if (Car) {
			transform.parent = null;
			Car = null;
		}
	}
	public void WearVest(int level,float live){
		GetComponent<PlayerBehaviour> ().VestMultipler = level;
		GetComponent<PlayerBehaviour> ().VestLive = live;
	}
	public void WearHelmet(int level,float live){
		GetComponent<PlayerBehaviour> ().HelmetMultipler = level;
		GetComponent<PlayerBehaviour> ().HelmetLive = live;
		Helmet.SetActive (true);
	}
	public void HelmetOff(){
		Helmet.SetActive (false);
	}
}
