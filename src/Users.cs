/*
 * Runs the client side of a friend and lobby system through form POSTs to a web backend. Start
 * makes sure a persistent nine-digit player ID exists, registers it with the nickname, loads the
 * friend list once, and then polls for friend requests and lobby invitations every five seconds.
 * Accepting an invitation or inviting a friend sets InDuo, after which Update polls the game state
 * once a second to show the partner, their readiness, and any room to join through WorkerMenu.
 * Replies are '|'-separated fields read by position, and request errors are only printed. The
 * eventID stored by invite polling is what AcceptDeclineMatchReqs later sends back.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Users : MonoBehaviour
{
	public Transform FriendReqBox;
	public GameObject FriendInvitator;
	public Transform FriendBox;
	public GameObject FriendObject;
	/// <summary>
	/// Set by accepting or sending an invitation and never cleared in this class; it gates the
	/// once-a-second game-state polling in Update.
	/// </summary>
	private bool InDuo;
	/// <summary>
	/// Seconds left until the next game-state poll; it starts at 0, so the first poll runs on the
	/// first frame after InDuo is set.
	/// </summary>
	private float CheckTimer;
	public Text IDText;
	public Text InvitationText;
	public GameObject InviteBox;
	public Image ReadyCheck;
	/// <summary>
	/// Taken from field 1 of the latest invitation reply and sent back when that invitation is
	/// answered.
	/// </summary>
	int eventID;
	public GameObject LobbyFriend;
	public Text LobbyFriendName;
	public bool OtherClientReady;
	private int readyStat;
	public Image ReadyShow;
	/// <summary>
	/// Three inputs that AddFriend expects to hold three digits each.
	/// </summary>
	public InputField[] IDs;
	int AddFriendId;
	void Start ()
	{
		// Generated only once, so the player keeps the same ID across sessions; the range gives a
		// nine-digit number.
		if (!PlayerPrefs.HasKey("game_id"))
			PlayerPrefs.SetInt("game_id",Random.Range(100000000,999999999));
		string IDval =PlayerPrefs.GetInt("game_id").ToString();
		// The Substring calls need nine characters; for example, 123456789 is shown as "123 456
		// 789".
		IDText.text = IDval.Substring(0,3) +" "+IDval.Substring(3,3)+" "+IDval.Substring(6,3);
		Validate();
		// InvokeRepeating finds the method by its string name, so renaming CheckFriendRequest or
		// CheckInvites stops the polling without any error.
		InvokeRepeating("CheckFriendRequest",2f,5f);
		GetFriendList();
			InvokeRepeating("CheckInvites",3f,5f);
	}
	public void CheckInvites()
	{
	StartCoroutine(InviteRut ());
	}
	IEnumerator InviteRut()
	{
		WWWForm form = new WWWForm();
		form.AddField ("game_id",PlayerPrefs.GetInt("game_id"));
		WWW download = new WWW ("http://game-server.example/CheckInvites.php",form);
		yield return download;
		if(!string.IsNullOrEmpty(download.error)){
			print ("Error downloading: " + download.error);
		}
		else {
			print (download.text);
			// A reply shaped like "name|eventId" opens the box, and replies of one character or
			// less count as no invitation. The check is skipped while the box is open, so an
			// invitation that is already shown is not replaced.
			if (download.text.Length>1&&!InviteBox.activeInHierarchy) {
				string[] someText = download.text.Split('|');

				eventID = System.Convert.ToInt32(someText[1]);
				InvitationText.text = someText[0] +" send you a lobby invitation.";
				InviteBox.SetActive(true);
			}
		}
	}
	/// <summary>
	/// Stat is sent to the server as is. Only 1 puts this client into the duo as the joining side,
	/// and the box closes at once instead of waiting for the reply.
	/// </summary>
	public void AcceptDeclineMatchReqs(int Stat)
	{
	StartCoroutine (	AcceptDecMatchRot(Stat));
		InviteBox.SetActive(false);
		if(Stat==1)
		{
			InDuo=true;
			GetComponent<WorkerMenu>().InDuo();
			GetComponent<WorkerMenu>().ClientName();
		}

	}
	IEnumerator AcceptDecMatchRot(int stat)
	{

		WWWForm form = new WWWForm();
		form.AddField ("event_id",eventID);
		form.AddField ("stat",stat);
		WWW download = new WWW ("http://game-server.example/UpdateMatchInv.php",form);
		print (stat);
		print (eventID);
		yield return download;
		if(!string.IsNullOrEmpty(download.error)){
			print ("Error downloading: " + download.error);
		}
		else {
			print (download.text);
		}
	}
	/// <summary>
	/// The inviter becomes the master side in WorkerMenu and starts duo polling at once, without
	/// waiting for the server reply.
	/// </summary>
	public void InviteFriend(int id)
	{
		StartCoroutine(InviteFriendPost(id));
		InDuo=true;
		GetComponent<WorkerMenu>().InDuo();
		GetComponent<WorkerMenu>().Master = true;
		GetComponent<WorkerMenu>().MasterName();
	}
	IEnumerator InviteFriendPost(int id)
	{
		WWWForm form = new WWWForm();
		form.AddField ("game_id",PlayerPrefs.GetInt("game_id"));
		form.AddField ("friend_id",id);
		WWW download = new WWW ("http://game-server.example/InviteFr.php",form);
		yield return download;
		print ("x");
		print (PlayerPrefs.GetInt("game_id"));
		if(!string.IsNullOrEmpty(download.error)){
			print ("Error downloading: " + download.error);
		}
		else {
			print (download.text);
		}
	}
		public void GetFriendList()
		{
				StartCoroutine(FriendListRoutine());
		}
		IEnumerator FriendListRoutine() 
		{
				WWWForm form = new WWWForm();
				form.AddField ("game_id",PlayerPrefs.GetInt("game_id"));
				WWW download = new WWW ("http://game-server.example/FriendList.php",form);
		print ("ss2");
				yield return download;
				if(!string.IsNullOrEmpty(download.error)){
						print ("Error downloading: " + download.error);
				}
				else {
						print (download.text);
						print ("ss");
						if (download.text!=null)
						{
								string[] someText = download.text.Split('|');

								// Each record is "name/id/flag", and the loop stops one short of
								// the split count, so the text after the last '|' never becomes a
								// row. For example, "A/1/0|B/2/1|" splits into three parts and
								// makes two rows.
								for(int i=0;i<someText.Length-1;i++)
								{
										GameObject FriendBoxy = Instantiate (FriendObject,FriendObject.transform.position,FriendObject.transform.rotation);
										FriendBoxy.transform.parent=FriendBox;
										FriendBoxy.transform.localPosition=Vector3.zero;
					// Rows are placed 10 units apart starting at -14, so row 0 is at -14 and row 1
					// is at -24.
					FriendBoxy.GetComponent<RectTransform>().localPosition=new Vector3(0,-14-(i*10),0);
										FriendBoxy.transform.localScale = new Vector3(1,0.09f,1);
										string[] SingleObject = someText[i].Split('/');

					FriendBoxy.GetComponent<OnlineFriend>().myName.text = SingleObject[0];
					  FriendBoxy.GetComponent<OnlineFriend>().FriendID =SingleObject[1];
					// The invite icon is shown only when the third field is exactly "0".
					FriendBoxy.GetComponent<OnlineFriend>().InvIcon.SetActive(SingleObject[2]=="0");
								}
						}
				}
		}
	private void CheckFriendRequest()
	{
		StartCoroutine (CheckFriendReq ());
	}
	IEnumerator CheckFriendReq()
	{
		WWWForm form = new WWWForm();
		form.AddField ("game_id",PlayerPrefs.GetInt("game_id"));
		WWW download = new WWW ("http://game-server.example/CheckFriendReqs.php",form);
		yield return download;
		if(!string.IsNullOrEmpty(download.error)){
			print ("Error downloading: " + download.error);
		}
		else {
			print (download.text);
			// Only one request panel is shown at a time, because nothing is created while
			// FriendReqBox already has a child. The reply is read as "senderName|requestId".
			if (download.text.Length>1&&FriendReqBox.childCount == 0) {
				string[] someText = download.text.Split('|');

				GameObject FriendReq = Instantiate (FriendInvitator,FriendInvitator.transform.position,FriendInvitator.transform.rotation);
				FriendReq.transform.parent=FriendReqBox;
				FriendReq.transform.localScale =new Vector3(1,1,1);
				FriendReq.transform.localPosition=Vector3.zero;
				FriendReq.transform.localEulerAngles=Vector3.zero;
				FriendReq.GetComponent<FriendAsker>().olayId=someText[1];
				FriendReq.GetComponent<FriendAsker>().sendername=someText[0];
				FriendReq.GetComponent<FriendAsker>().Isle();
			}
		}
	}
		public void Validate()
		{
				StartCoroutine(Upload());
		}
		/// <summary>
		/// Sends the player ID together with the stored nickname so the server knows this player.
		/// </summary>
		IEnumerator Upload() 
		{
		
				WWWForm form = new WWWForm();
		form.AddField ("game_id",PlayerPrefs.GetInt("game_id"));
		form.AddField ("name",PlayerPrefs.GetString("NickName"));
		WWW download = new WWW ("http://game-server.example/gamerec.php",form);
		yield return download;
		print ("x");
		print (PlayerPrefs.GetInt("game_id"));
				if(!string.IsNullOrEmpty(download.error)){
						print ("Error downloading: " + download.error);
				}
				else {
						print (download.text);
				}
		}
	/// <summary>
	/// Runs a poll when the countdown reaches zero and then resets it to one second, giving about
	/// one request per second while in a duo.
	/// </summary>
	void Update()
	{
	if(InDuo)
	{
		CheckTimer -=Time.deltaTime;
		if(CheckTimer<=0)
		{
			CheckTimer =1;
			GameStateCheck ();
		}
	}
	}
	private void GameStateCheck()
	{
		StartCoroutine (GameCheck());
	}
	IEnumerator GameCheck()
	{
		WWWForm form = new WWWForm();
		form.AddField ("game_id",PlayerPrefs.GetInt("game_id"));
		WWW download = new WWW ("http://game-server.example/GameCheck.php",form);
		yield return download;
		print ("x");
		print (PlayerPrefs.GetInt("game_id"));
		if(!string.IsNullOrEmpty(download.error)){
			print ("Error downloading: " + download.error);
		}
		else {
			print (download.text);
			// The reply is read as "partnerName|room|partnerReady|teamId", and every field is read
			// by position.
			if (download.text.Length > 1) {
				string[] someText = download.text.Split('|');

				LobbyFriend.SetActive(true);
				LobbyFriendName.text = 	someText[0];
					// When the room is not "none", team_id is saved before the connect call, so it
					// is already stored when WorkerMenu joins the room.
					if(someText[1]!="none"){
				PlayerPrefs.SetInt("team_id",System.Convert.ToInt32(someText[3]));
					GetComponent<WorkerMenu>().ConnectSpesificRoom(someText[1]);
					}
				// A 1 in the third field marks the partner as ready and turns the check green, and
				// any other number turns it gray.
				if(System.Convert.ToInt32(someText[2]) == 1)
				{
					ReadyCheck.color = Color.green;
					OtherClientReady =true;
				}
				else
				{
					ReadyCheck.color = Color.gray;
					OtherClientReady=false;
				}
			}
		}
	}
	/// <summary>
	/// Flips WorkerMenu's Ready flag, then uses the new value for both the indicator colour and the
	/// 1/0 status sent to the server.
	/// </summary>
	public void ReadyStat()
	{

		GetComponent<WorkerMenu>().Ready=!GetComponent<WorkerMenu>().Ready;
		 readyStat = GetComponent<WorkerMenu>().Ready?1:0;
		ReadyShow.color = GetComponent<WorkerMenu>().Ready?Color.green:Color.white;
		StartCoroutine(ChangeStats(readyStat));

	}
	 IEnumerator ChangeStats(int readyStat)
	{
		WWWForm form = new WWWForm();
		form.AddField ("my_id",PlayerPrefs.GetInt("game_id"));
		form.AddField ("stat",readyStat);
		WWW download = new WWW ("http://game-server.example/ChangeMyStat.php",form);
		yield return download;
		if(!string.IsNullOrEmpty(download.error)){
			print ("Error downloading: " + download.error);
		}
		else {
			print (download.text);
		}
	}
	public void AddFriend()
	{
		// The add-friend panel closes whether or not the typed ID is accepted.
		GetComponent<MenuEngine>().AddFriendO.SetActive(false);
		// Only the length is checked, and Convert.ToInt32 throws on non-digit text.
		if(IDs[0].text .Length == 3 && IDs[1].text.Length == 3  && IDs[2].text.Length ==3)
		{
			// The three groups are joined back into one ID, for example "123", "456", "789" gives
			// 123×1000000 + 456×1000 + 789 = 123456789.
			AddFriendId = System.Convert.ToInt32 (IDs[0].text ) * 1000000 + System.Convert.ToInt32 (IDs[1].text ) * 1000 + System.Convert.ToInt32 (IDs[2].text ) ;
			StartCoroutine(AddFriendRoutine(AddFriendId));
		}

	}
	 IEnumerator AddFriendRoutine( int friendId )
	{
		WWWForm form = new WWWForm();
		form.AddField ("my_id",PlayerPrefs.GetInt("game_id"));
		form.AddField ("friend_id",friendId);
		WWW download = new WWW ("http://game-server.example/addFriend.php",form);
		yield return download;
		if(!string.IsNullOrEmpty(download.error)){
			print ("Error downloading: " + download.error);
		}
		else {
			print (download.text);
		}
	}
	/// <summary>
	/// Sends x as "state" and olayId as "oid" without changing anything locally.
	/// </summary>
	public void AcceptCancelFriend( int x , int olayId)
	{
		StartCoroutine(AcceptCancelFriendRoutine(x,olayId));

	}
	 IEnumerator AcceptCancelFriendRoutine( int state ,int Oid)
	{
		WWWForm form = new WWWForm();
		form.AddField ("state",state);
		form.AddField ("oid",Oid);
		WWW download = new WWW ("http://game-server.example/AcceptCancelFriend.php",form);
		yield return download;
		if(!string.IsNullOrEmpty(download.error)){
			print ("Error downloading: " + download.error);
		}
		else {
			print (download.text);
		}
	}
}
