/*
 * Switches menu panels, sets and clears the duo matching flag, and picks a map: PickMap saves the
 * Map pref, turns WorkerMenu's autoaim on for map 1 and off for any other, and closes the map
 * menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuEngine : MonoBehaviour {
	public GameObject DuoMenu,AddFriendO,MapMenu,MainLine;
	public GameObject[] Layers;
	public Text MapText;
	public bool Matching;
	public void CloseMapMenu(){
		MapMenu.SetActive (false);
	}
	public void PickMap(int map){
		PlayerPrefs.SetInt ("Map", map);
		GetComponent<WorkerMenu> ().autoaim = (map == 1);
		CloseMapMenu ();
	}
	public void StartDuoMatch(){
		Matching = true;
	}
	public void CancelDuo(){
		Matching = false;
	}
	public void OpenLines(){
		MainLine.SetActive (true);
	}
	public void CloseLayers(){
		for (int i = 0; i < Layers.Length; i++) {
			Layers [i].SetActive (false);
		}
	}
}
