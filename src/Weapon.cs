/*
 * Per-gun data: the ammo id used when reloading, the rounds loaded and the capacity.
 */
using UnityEngine;

public class Weapon : MonoBehaviour {
	public bool Scopable;
	public int AmmoType,Magazine,MagazineSize;
}
