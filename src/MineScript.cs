/*
 * Stores a mine's owner id; the planted mine prefab carries it.
 */
using UnityEngine;

public class MineScript : MonoBehaviour {
	public int OwnerID;
}
