/*
 * Holds the weapon number of a drag handle.
 */
using UnityEngine;

public class DropDragWeapon : MonoBehaviour {
	public int WeaponNo;
}
