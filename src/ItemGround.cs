/*
 * Keeps a ground item's round count and remaining life, set through its two setters.
 */
using UnityEngine;

public class ItemGround : MonoBehaviour {
	public int BulletCount;
	public float Live;
	public void BulletFix(int count){
		BulletCount = count;
	}
	public void HelmetLiver(float live){
		Live = live;
	}
}
