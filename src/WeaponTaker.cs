/*
 * Holds the hit sound clips; the game scene gives it two.
 */
using UnityEngine;

public class WeaponTaker : MonoBehaviour {
	public AudioClip[] FleshHit;
}
