using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using Xunit;

// The engine and the network are global, as in the engine: one test at a time, each from a fresh scene.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Play
{
	static int port;

	// The friends server stand-in, started once on a free loopback port; the engine's WWW points at it.
	public static void Server()
	{
		if (port == 0)
		{
			var free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			port = ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			FriendsServer.Start(port);
		}
		Environment.SetEnvironmentVariable("GAME_SERVER", "127.0.0.1:" + port);
	}

	// A post to the friends server, as another player's client makes it.
	public static string Post(string page, string form) =>
		new HttpClient().PostAsync("http://127.0.0.1:" + port + "/" + page, new StringContent(form, Encoding.UTF8, "application/x-www-form-urlencoded")).Result.Content.ReadAsStringAsync().Result;

	public static WorkerMenu Menu(Action setup = null)
	{
		Scenes.Open(WorkerMenu.SceneNameMenu, setup);
		return GameObject.Find("Menu").GetComponent<WorkerMenu>();
	}

	// The game scene, as the master of a new room.
	public static ControlObject Game(int duo = 0, int map = 0)
	{
		Scenes.Open("Loading", () =>
		{
			PlayerPrefs.SetInt("Duo", duo);
			PlayerPrefs.SetInt("Map", map);
			PhotonNetwork.CreateRoom("game", new RoomOptions { maxPlayers = 15 }, TypedLobby.Default);
		});
		return GameObject.Find("MyGameCanvas").GetComponent<ControlObject>();
	}

	// A room that another client made.
	public static Room Room(string name, object aim, object duo, string[] listed = null)
	{
		var props = new ExitGames.Client.Photon.Hashtable { { "Aim", aim }, { "Duo", duo } };
		var room = new Room(name, new RoomOptions { customRoomProperties = props, customRoomPropertiesForLobby = listed ?? new[] { "Aim", "Duo" }, maxPlayers = 15 });
		room.players.Add(new PhotonPlayer());
		PhotonNetwork.Rooms.Add(room);
		return room;
	}

	public static GameObject[] Named(string name) => Application.objects.Where(o => o.name == name).ToArray();

	public static StringWriter Output()
	{
		var output = new StringWriter();
		Console.SetOut(output);
		return output;
	}
}
