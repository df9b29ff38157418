/*
 * A friend row whose Invite passes its FriendID, as a number, to Users.
 */
using UnityEngine;
using UnityEngine.UI;

public class OnlineFriend : MonoBehaviour {
	public Text myName;
	public string FriendID;
	public GameObject InvIcon;
	public Users users;
	public void Invite(){
		users.InviteFriend (System.Convert.ToInt32 (FriendID));
	}
}
