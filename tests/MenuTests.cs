/*
 * Exercises the menu's connection and matchmaking. Each test opens a fresh menu scene through
 * Play.Menu, advances scene time with Scenes.Run, and then checks the menu texts, PlayerPrefs and
 * the PhotonNetwork room that result. Rooms made by other clients are seeded with Play.Room, which
 * lists Aim and Duo for the lobby unless told otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
	[Fact]
	public void ConnectsOnceAndNamesAGuest()
	{
		// Console output is captured before the menu opens so the connect callback's log lines can
		// be counted at the end.
		var output = Play.Output();
		WorkerMenu menu = Play.Menu();
		Assert.Equal("Wait", menu.PlayText.text);
		Assert.Matches("^Guest[0-9]+$", PhotonNetwork.playerName);
		// A second InitiateServer call after the menu's own start is expected to log no second
		// master connection.
		menu.InitiateServer();
		Scenes.Run(.5f);
		Assert.Equal("Ready", menu.PlayText.text);
		Assert.Single(output.ToString().Split('\n'), l => l.StartsWith("As OnConnectedToMaster()"));
	}

	[Fact]
	public void SoloAndDuo()
	{
		WorkerMenu menu = Play.Menu();
		MenuEngine engine = menu.GetComponent<MenuEngine>();
		menu.InDuo();
		Assert.Equal("Duo", menu.DuoSoloInfo.text);
		// Choosing duo stores Duo 1, forces Map to 1, and disables and greys the map button.
		Assert.Equal(1, PlayerPrefs.GetInt("Duo"));
		Assert.Equal(1, PlayerPrefs.GetInt("Map"));
		Assert.False(engine.MapText.GetComponent<Button>().enabled);
		Assert.Equal(Color.gray, engine.MapText.color);
		// LobbyFriend is switched on first so the test can see that switching to solo hides it
		// again.
		menu.GetComponent<Users>().LobbyFriend.SetActive(true);
		menu.InSolo();
		Assert.Equal("Solo", menu.DuoSoloInfo.text);
		Assert.Equal(0, PlayerPrefs.GetInt("Duo"));
		Assert.True(engine.MapText.GetComponent<Button>().enabled);
		Assert.Equal(Color.white, engine.MapText.color);
		Assert.False(menu.GetComponent<Users>().LobbyFriend.activeSelf);
	}

	[Fact]
	public void MapPicksSceneAimAndLevel()
	{
		WorkerMenu menu = Play.Menu();
		Scenes.Run(.5f);
		// Map 0 selects DuoScene, and map 1 selects SceneGame and turns autoaim on.
		menu.GetComponent<MenuEngine>().PickMap(0);
		Scenes.Run(.1f);
		Assert.Equal(0, PlayerPrefs.GetInt("Map"));
		Assert.Equal("DuoScene", WorkerMenu.SceneNameGame);
		menu.GetComponent<MenuEngine>().PickMap(1);
		Scenes.Run(.1f);
		Assert.True(menu.autoaim);
		Assert.Equal("SceneGame", WorkerMenu.SceneNameGame);
		// With map 1 picked, the quick match is expected to join map1 rather than map0 and to
		// store 5 in LoadLevel.
		Play.Room("map0", "5", "0");
		Play.Room("map1", "4", "0");
		menu.RandomTry();
		Scenes.Run(.3f);
		Assert.Equal("map1", PhotonNetwork.room.name);
		Assert.Equal(5, PlayerPrefs.GetInt("LoadLevel"));
		Assert.NotNull(GameObject.Find("MyGameCanvas"));
	}

	[Fact]
	public void QuickMatchRetriesThenMakesARoom()
	{
		WorkerMenu menu = Play.Menu();
		Scenes.Run(.5f);
		menu.RandomTry();
		Scenes.Run(.5f);
		// With no rooms to join, RandomCount drops from 2 to 1 over a second, and only after
		// further retries does the menu create a myRoom room with Aim "3" and Duo "0".
		Assert.Equal(2, menu.RandomCount);
		Scenes.Run(1);
		Assert.Equal(1, menu.RandomCount);
		Assert.Null(PhotonNetwork.room);
		Scenes.Run(2.5f);
		Assert.StartsWith("myRoom", PhotonNetwork.room.name);
		Assert.Equal("3", PhotonNetwork.room.options.customRoomProperties["Aim"]);
		Assert.Equal("0", PhotonNetwork.room.options.customRoomProperties["Duo"]);
		Assert.Equal(2, PlayerPrefs.GetInt("LoadLevel"));
		Assert.Equal(1, PlayerPrefs.GetInt("Ekran"));
		Assert.NotNull(GameObject.Find("MyGameCanvas"));

		menu = Play.Menu();
		Scenes.Run(.5f);
		menu.RandomTry();
		Scenes.Run(.5f);
		// Stopping mid-search freezes the count at 1 and creates no room even five seconds later.
		menu.StopTry();
		Scenes.Run(5);
		Assert.Equal(1, menu.RandomCount);
		Assert.Null(PhotonNetwork.room);
		// A stop that comes straight after the try, before any time passes, must also prevent a
		// room.
		menu.RandomCount = 0;
		menu.RandomTry();
		menu.StopTry();
		Scenes.Run(1);
		Assert.Null(PhotonNetwork.room);
	}

	// Only a visible, open room whose lobby-listed properties equal the wanted strings is joined.
	[Fact]
	public void RandomJoinFilter()
	{
		WorkerMenu menu = Play.Menu();
		Scenes.Run(.5f);
		// Each seeded room fails one test: numeric rather than string properties, closed, hidden,
		// not lobby-listed, or duo.
		Play.Room("number", 5, 0);
		Play.Room("closed", "5", "0").IsOpen = false;
		Play.Room("hidden", "5", "0").IsVisible = false;
		Play.Room("unlisted", "5", "0", new string[0]);
		Play.Room("duo", "5", "1");
		menu.RandomCount = 0;
		menu.RandomTry();
		Scenes.Run(.3f);
		Assert.StartsWith("myRoom", PhotonNetwork.room.name);

		menu = Play.Menu();
		Scenes.Run(.5f);
		Play.Room("fits", "5", "0");
		menu.RandomTry();
		Scenes.Run(.3f);
		Assert.Equal("fits", PhotonNetwork.room.name);
	}

	[Fact]
	public void PartyMatchStartsAndStopsWithReady()
	{
		WorkerMenu menu = Play.Menu();
		Users users = menu.GetComponent<Users>();
		MenuEngine engine = menu.GetComponent<MenuEngine>();
		Scenes.Run(.5f);
		menu.InDuo();
		// Matching runs only while this client is master and ready and the friend is ready, and it
		// stops when the friend unreadies.
		menu.Master = true;
		menu.Ready = true;
		users.OtherClientReady = true;
		Scenes.Run(.3f);
		Assert.True(engine.Matching);
		Assert.Equal(2, menu.RandomCount);
		users.OtherClientReady = false;
		Scenes.Run(.1f);
		Assert.False(engine.Matching);
		Scenes.Run(5);
		Assert.Equal(1, menu.RandomCount);
		Assert.Null(PhotonNetwork.room);
	}

	[Fact]
	public void JoinAFriendsRoom()
	{
		WorkerMenu menu = Play.Menu();
		Scenes.Run(.5f);
		// A missing room fills ErrorDialog and leaves the game canvas unloaded.
		menu.ConnectSpesificRoom("nowhere");
		Scenes.Run(.3f);
		Assert.StartsWith("Error: Can't join room", menu.ErrorDialog);
		Assert.Null(GameObject.Find("MyGameCanvas"));
		Play.Room("friends", "3", "1");
		menu.ConnectSpesificRoom("friends");
		Scenes.Run(.3f);
		Assert.Equal("friends", PhotonNetwork.room.name);
		Assert.NotNull(GameObject.Find("MyGameCanvas"));
	}

	[Fact]
	public void ConnectionLostOrFailed()
	{
		WorkerMenu menu = Play.Menu();
		Scenes.Run(.5f);
		PhotonNetwork.Disconnect();
		Scenes.Run(.1f);
		Assert.Equal("Err.", menu.PlayText.text);
		Assert.StartsWith("Disconnected", PlayerPrefs.GetString("ErrorMsg"));

		// The setup runs while the scene opens, so the network is unreachable before the menu
		// first connects.
		Play.Menu(() => PhotonNetwork.Unreachable = true);
		Scenes.Run(.5f);
		Assert.StartsWith("Connection Problem", PlayerPrefs.GetString("ErrorMsg"));
	}
}
