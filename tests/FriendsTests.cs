/*
 * Tests of the menu's friend features against the in-memory friends server. Most tests reset that
 * server with Play.Server, register players by posting the same forms their clients would, open
 * the menu, run the scene for a set number of seconds, and then check both the menu's widgets and
 * the server's raw answers. Player, Befriend and Lobby build server state directly, without going
 * through a second menu. Ids come from one static counter, so each call gives a new id and players
 * from different tests never share one.
 */
using System;
using UnityEngine;
using Xunit;

public class FriendsTests
{
	/// <summary>
	/// The base is 300000000 plus a draw below 1000000, so ids like 300123457 keep nine digits. The
	/// counter only grows, which keeps ids apart within a run.
	/// </summary>
	static int lastId = 300000000 + new System.Random().Next(1000000);

	// A player of the friends server, as that player's client registers.
	static int Player(string name)
	{
		// Registering stores the name under the id, so the server's later answers (request
		// senders, friend rows, lobby partners) show that name instead of an empty one.
		Play.Post("gamerec.php", "game_id=" + ++lastId + "&name=" + name);
		return lastId;
	}

	// The menu of a player named Ana, whose id is returned.
	static Users Ana(out int me)
	{
		Play.Server();
		// The id is copied into a local because C# does not allow an out parameter to be used
		// inside a lambda.
		int id = me = Player("Ana");
		return Play.Menu(() =>
		{
			PlayerPrefs.SetString("NickName", "Ana");
			PlayerPrefs.SetInt("game_id", id);
		}).GetComponent<Users>();
	}

	// other asks me, and I accept: the two are friends.
	static void Befriend(int me, int other)
	{
		Play.Post("addFriend.php", "my_id=" + other + "&friend_id=" + me);
		// CheckFriendReqs answers "name|requestId" for the oldest open request to me, and the id
		// after the bar is accepted with state=1. If an older request to me is still open, that
		// one is accepted instead of the new one.
		Play.Post("AcceptCancelFriend.php", "state=1&oid=" + Play.Post("CheckFriendReqs.php", "game_id=" + me).Split('|')[1]);
	}

	// from invites to, and to accepts: the two share a lobby.
	static void Lobby(int from, int to)
	{
		Play.Post("InviteFr.php", "game_id=" + from + "&friend_id=" + to);
		// Same steps for a lobby invitation. stat=1 takes both players out of any earlier lobby
		// and puts them in a new one whose team is the invitation id.
		Play.Post("UpdateMatchInv.php", "event_id=" + Play.Post("CheckInvites.php", "game_id=" + to).Split('|')[1] + "&stat=1");
	}

	[Fact]
	public void PlayerIdDrawnShownAndRegistered()
	{
		Play.Server();
		Users users = Play.Menu(() => PlayerPrefs.SetString("NickName", "Ana")).GetComponent<Users>();
		// No game_id is set before the menu opens, so the id read here is the one the menu drew
		// for itself.
		string id = PlayerPrefs.GetInt("game_id").ToString();
		Assert.Equal(9, id.Length);
		// The label splits the nine digits into groups of three, for example 301234567 shown as
		// "301 234 567".
		Assert.Equal(id.Substring(0, 3) + " " + id.Substring(3, 3) + " " + id.Substring(6), users.IDText.text);
		int other = Player("Bea");
		Play.Post("addFriend.php", "my_id=" + id + "&friend_id=" + other);
		// A request from the drawn id shows the sender as Ana, which proves the menu registered
		// that id and name with gamerec.php.
		Assert.StartsWith("Ana|", Play.Post("CheckFriendReqs.php", "game_id=" + other));
		Application.LoadLevel(WorkerMenu.SceneNameMenu);
		Scenes.Run(.1f);
		// Loading the menu again keeps the stored id rather than drawing a new one.
		Assert.Equal(id, PlayerPrefs.GetInt("game_id").ToString());
	}

	[Fact]
	public void AddFriendByThreeFields()
	{
		Users users = Ana(out int me);
		Scenes.Run(.1f);
		users.IDs[0].text = "12";
		users.IDs[1].text = "456";
		users.IDs[2].text = "789";
		users.AddFriend();
		// With only "12" in the first field the digits join to eight, and no request reaches
		// 12456789.
		Assert.Equal("", Play.Post("CheckFriendReqs.php", "game_id=12456789"));
		users.IDs[0].text = "123";
		users.AddFriend();
		// With three full groups the joined id 123456789 receives a request from Ana.
		Assert.StartsWith("Ana|", Play.Post("CheckFriendReqs.php", "game_id=123456789"));
	}

	[Fact]
	public void FriendRequestAcceptedOrDeclined()
	{
		Users users = Ana(out int me);
		int bea = Player("Bea"), cid = Player("Cid");
		Play.Post("addFriend.php", "my_id=" + bea + "&friend_id=" + me);
		// The request is posted straight to the server, and the menu shows it after 2.5 s of scene
		// time.
		Scenes.Run(2.5f);
		Assert.Equal(1, users.FriendReqBox.childCount);
		FriendAsker box = users.FriendReqBox.GetChild(0).GetComponent<FriendAsker>();
		Assert.Equal("Bea", box.SenderText.text);
		box.Answer(1);
		// Friend rows come back as "name/id/inLobby|", so accepting makes each player show up in
		// the other's list.
		Assert.Contains("Ana/" + me + "/", Play.Post("FriendList.php", "game_id=" + bea));
		Assert.Contains("Bea/" + bea + "/", Play.Post("FriendList.php", "game_id=" + me));
		Play.Post("addFriend.php", "my_id=" + cid + "&friend_id=" + me);
		Scenes.Run(5);
		// Answer(0) declines. The box is gone after the next wait, and Cid never becomes a friend.
		users.FriendReqBox.GetChild(0).GetComponent<FriendAsker>().Answer(0);
		Scenes.Run(5);
		Assert.Equal(0, users.FriendReqBox.childCount);
		Assert.DoesNotContain("Cid", Play.Post("FriendList.php", "game_id=" + me));
	}

	[Fact]
	public void FriendList()
	{
		Play.Server();
		int me = Player("Ana"), bea = Player("Bea"), cid = Player("Cid");
		Befriend(me, bea);
		Befriend(me, cid);
		// Bea is now in a lobby with Dan, so her FriendList row carries 1 and Cid's row carries 0.
		Lobby(bea, Player("Dan"));
		Play.Menu(() => PlayerPrefs.SetInt("game_id", me));
		Scenes.Run(.1f);
		Transform rows = GameObject.Find("Menu").GetComponent<Users>().FriendBox;
		Assert.Equal(2, rows.childCount);
		OnlineFriend first = rows.GetChild(0).GetComponent<OnlineFriend>(), second = rows.GetChild(1).GetComponent<OnlineFriend>();
		// Rows follow the order in which the friendships were made. The invite icon is hidden for
		// Bea, who is in a lobby, and shown for Cid, who is not.
		Assert.Equal(("Bea", bea.ToString(), false), (first.myName.text, first.FriendID, first.InvIcon.activeSelf));
		Assert.Equal(("Cid", cid.ToString(), true), (second.myName.text, second.FriendID, second.InvIcon.activeSelf));
	}

	[Fact]
	public void InviteAFriend()
	{
		Users users = Ana(out int me);
		int bea = Player("Bea");
		Befriend(me, bea);
		// Ana's menu opened before the friendship existed, so the list is fetched again before a
		// row is used.
		users.GetFriendList();
		Scenes.Run(.1f);
		users.FriendBox.GetChild(0).GetComponent<OnlineFriend>().Invite();
		Assert.StartsWith("Ana|", Play.Post("CheckInvites.php", "game_id=" + bea));
		WorkerMenu menu = users.GetComponent<WorkerMenu>();
		// The inviter's side becomes the master of a duo, and its Photon name carries a "Master_"
		// prefix plus the id.
		Assert.True(menu.Master && menu.duo);
		Assert.Equal("Master_" + me, PhotonNetwork.playerName);
	}

	[Fact]
	public void LobbyInvitationAcceptedOrDeclined()
	{
		Users users = Ana(out int me);
		WorkerMenu menu = users.GetComponent<WorkerMenu>();
		Play.Post("InviteFr.php", "game_id=" + Player("Cid") + "&friend_id=" + me);
		Scenes.Run(3.5f);
		Assert.Equal("Cid send you a lobby invitation.", users.InvitationText.text);
		users.AcceptDeclineMatchReqs(0);
		// Declining Cid's invitation leaves the menu out of duo mode.
		Assert.False(menu.duo);
		Play.Post("InviteFr.php", "game_id=" + Player("Bea") + "&friend_id=" + me);
		Scenes.Run(5);
		// A second invitation, from Bea, opens the invitation box again.
		Assert.True(users.InviteBox.activeSelf);
		users.AcceptDeclineMatchReqs(1);
		Assert.True(menu.duo);
		// The invited side that accepts gets a "Client_" prefix, in contrast to the inviter's
		// "Master_".
		Assert.Equal("Client_" + me, PhotonNetwork.playerName);
	}

	[Fact]
	public void ReadyReachesTheServer()
	{
		Users users = Ana(out int me);
		int bea = Player("Bea");
		Lobby(bea, me);
		users.ReadyStat();
		Assert.True(users.GetComponent<WorkerMenu>().Ready);
		Assert.Equal(Color.green, users.ReadyShow.color);
		// GameCheck answers "partnerName|room|partnerReady|team". Asked for Bea, the partner is
		// Ana, so field 2 is Ana's ready state. The second ReadyStat call sets it back to 0.
		Assert.Equal("1", Play.Post("GameCheck.php", "game_id=" + bea).Split('|')[2]);
		users.ReadyStat();
		Assert.Equal(Color.white, users.ReadyShow.color);
		Assert.Equal("0", Play.Post("GameCheck.php", "game_id=" + bea).Split('|')[2]);
	}

	[Fact]
	public void LobbyStateEverySecond()
	{
		Users users = Ana(out int me);
		int bea = Player("Bea");
		Play.Post("InviteFr.php", "game_id=" + bea + "&friend_id=" + me);
		Scenes.Run(3.5f);
		users.AcceptDeclineMatchReqs(1);
		// Waits of 1.1 s are enough for each lobby change to reach the menu's fields.
		Scenes.Run(1.1f);
		Assert.Equal("Bea", users.LobbyFriendName.text);
		// Bea has not sent a ready state yet, so ready.GetValueOrDefault gives 0 and the check
		// shows gray.
		Assert.Equal(Color.gray, users.ReadyCheck.color);
		Play.Post("ChangeMyStat.php", "my_id=" + bea + "&stat=1");
		Scenes.Run(1.1f);
		Assert.True(users.OtherClientReady);
		Assert.Equal(Color.green, users.ReadyCheck.color);
		Play.Room("party", "4", "1");
		// RoomCheck stores "party" as the lobby's room. The menu then joins the Photon room of
		// that name, which Play.Room has created.
		Play.Post("RoomCheck.php", "game_id=" + bea + "&room=party");
		Scenes.Run(1.1f);
		Assert.Equal("party", PhotonNetwork.room.name);
		// Both lobby members share one team, the invitation id, so Bea's GameCheck gives the
		// team_id the menu stored.
		Assert.Equal(Play.Post("GameCheck.php", "game_id=" + bea).Split('|')[3], PlayerPrefs.GetInt("team_id").ToString());
	}

	[Fact]
	public void ServerDownChangesNothing()
	{
		Play.Server();
		// Points the client at port 1 on the local host, so every request fails. The test checks
		// that the failures are logged and that no rows or invitation appear.
		Environment.SetEnvironmentVariable("GAME_SERVER", "127.0.0.1:1");
		var output = Play.Output();
		try
		{
			Users users = Play.Menu().GetComponent<Users>();
			Scenes.Run(3.5f);
			Assert.Contains("Error downloading", output.ToString());
			Assert.Equal(0, users.FriendBox.childCount + users.FriendReqBox.childCount);
			// The finally block calls Play.Server again whether or not the asserts pass.
			Assert.False(users.InviteBox.activeSelf);
		}
		finally { Play.Server(); }
	}
}
