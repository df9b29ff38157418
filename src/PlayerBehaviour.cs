/*
 * Holds the player's life, armour, ammo stocks, walk axes and weapons. SwitchWeapon shows one
 * weapon and makes it current, and Ammo hands back a reference to the stock of an ammo item id, so
 * callers read and change it in place.
 */
using UnityEngine;

public class PlayerBehaviour : MonoBehaviour {
	public float life = 100;
	public bool crouch,aim,equippedWeapon;
	public float HelmetMultipler,HelmetLive,VestMultipler,VestLive;
	public int ARAmmo,SMGAmmo,SRAmmo,PSAmmo,SGAmmo;
	int NoAmmo;
	public float xAxis,yAxis;
	public Transform cam;
	public CameraBehaviour cameraBehaviour;
	public Weapon currentWeapon;
	public Weapon[] weapons;
	public void SwitchWeapon(int no){
		for (int i = 0; i < weapons.Length; i++) {
			weapons [i].gameObject.SetActive (i == no);
		}
		currentWeapon = weapons [no];
		equippedWeapon = true;
	}
	//the stock of an ammo item (4 AR, 5 SMG, 6 SR, 7 PS, 8 SG)
	public ref int Ammo(int id){
		if (id == 4) return ref ARAmmo;
		if (id == 5) return ref SMGAmmo;
		if (id == 6) return ref SRAmmo;
		if (id == 7) return ref PSAmmo;
		if (id == 8) return ref SGAmmo;
		// Every other id shares this one private slot.
		return ref NoAmmo;
	}
}
