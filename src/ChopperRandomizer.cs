/*
 * Holds a single range value, which the game scene sets to 300.
 */
using UnityEngine;

public class ChopperRandomizer : MonoBehaviour {
	public float range;
}
