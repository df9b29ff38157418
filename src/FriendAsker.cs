/*
 * A friend request row: Isle shows the sender, and Answer passes the choice and the numeric sender
 * id to Users, then removes the row.
 */
using UnityEngine;
using UnityEngine.UI;

public class FriendAsker : MonoBehaviour {
	public string olayId,sendername;
	public Text SenderText;
	public Users users;
	public void Isle(){
		SenderText.text = sendername;
	}
	//accept button: 1, decline button: 0
	public void Answer(int state){
		users.AcceptCancelFriend (state, System.Convert.ToInt32 (olayId));
		Destroy (gameObject);
	}
}
