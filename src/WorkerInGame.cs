/*
 * RoomCheck starts a once-a-second repeat that copies the number of other players into
 * ControlObject.DuoCount and posts the game id and room name to the game server, printing any
 * error. Losing the Photon connection loads the menu scene.
 */
using UnityEngine;
using System.Collections;

public class WorkerInGame : MonoBehaviour {
	public void RoomCheck(){
		InvokeRepeating ("SendRoom", 0f, 1f);
	}
	void SendRoom(){
		GameObject.Find ("MyGameCanvas").GetComponent<ControlObject> ().DuoCount = PhotonNetwork.otherPlayers.Length;
		StartCoroutine (RoomPost ());
	}
	IEnumerator RoomPost(){
		WWWForm form = new WWWForm();
		form.AddField ("game_id",PlayerPrefs.GetInt("game_id"));
		form.AddField ("room",PhotonNetwork.room.name);
		WWW download = new WWW ("http://game-server.example/RoomCheck.php",form);
		yield return download;
		if(!string.IsNullOrEmpty(download.error)){
			print ("Error downloading: " + download.error);
		}
	}
	void OnDisconnectedFromPhoton(){
		Application.LoadLevel (WorkerMenu.SceneNameMenu);
	}
}
