// Stand-in for the Photon networking library and its game server. The server is not rebuilt: its rooms
// live in this process, and each answer reaches every active MonoBehaviour by name on the next frame.
// Members marked "host-only" let the example and the tests act as the server or another client would.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ExitGames.Client.Photon
{
	public class Hashtable : Dictionary<object, object> { }
}

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		public PhotonView photonView => GetComponent<PhotonView>();
	}
}

public class PunRPC : System.Attribute { }

public enum PhotonTargets { All, Others, MasterClient }

public enum ClientState { PeerCreated, Connecting, ConnectedToMaster }

public class TypedLobby
{
	public static TypedLobby Default = new TypedLobby();
}

public class RoomOptions
{
	public ExitGames.Client.Photon.Hashtable customRoomProperties = new ExitGames.Client.Photon.Hashtable();
	public string[] customRoomPropertiesForLobby = { };
	public byte maxPlayers;
}

public class PhotonPlayer
{
	public bool isMasterClient => PhotonNetwork.room != null && PhotonNetwork.room.players[0] == this;
}

public class Room
{
	public string name;
	public bool IsOpen = true, IsVisible = true;
	public RoomOptions options;
	// The first player is the master: the one who made the room.
	public List<PhotonPlayer> players = new List<PhotonPlayer>();
	public Room(string name, RoomOptions options) { this.name = name; this.options = options; }
	public void SetCustomProperties(ExitGames.Client.Photon.Hashtable properties)
	{
		foreach (var p in properties) options.customRoomProperties[p.Key] = p.Value;
	}
}

public class PhotonStream
{
	public bool isWriting;
	Queue<object> values = new Queue<object>();
	public void SendNext(object value) => values.Enqueue(value);
	public object ReceiveNext() => values.Dequeue();
}

public class PhotonMessageInfo { }

public class PhotonView : Photon.MonoBehaviour
{
	static int lastID;
	public int viewID;
	void Awake() => viewID = ++lastID;

	// Runs the [PunRPC] method on this object for each target in this process.
	public void RPC(string method, PhotonTargets target, params object[] args)
	{
		if (target == PhotonTargets.All || (target == PhotonTargets.MasterClient && PhotonNetwork.isMasterClient))
			foreach (var c in gameObject.components.ToArray()) Application.Call(c, method, args);
	}

	// host-only: this view's state reaches another copy of it, as a remote client receives it.
	public void HostSerializeTo(PhotonView other)
	{
		var stream = new PhotonStream { isWriting = true };
		foreach (var c in gameObject.components.ToArray()) Application.Call(c, "OnPhotonSerializeView", stream, new PhotonMessageInfo());
		stream.isWriting = false;
		foreach (var c in other.gameObject.components.ToArray()) Application.Call(c, "OnPhotonSerializeView", stream, new PhotonMessageInfo());
	}
}

public static class PhotonNetwork
{
	public static string playerName, ServerAddress = "127.0.0.1";
	public static bool automaticallySyncScene, insideLobby;
	public static ClientState connectionStateDetailed;
	public static List<TypedLobby> LobbyStatistics = new List<TypedLobby>();
	public static PhotonPlayer player = new PhotonPlayer();
	public static Room room;
	// host-only: the server's rooms, and whether it can be reached.
	public static List<Room> Rooms = new List<Room>();
	public static bool Unreachable;

	public static bool isMasterClient => player.isMasterClient;
	public static PhotonPlayer[] otherPlayers => room == null ? new PhotonPlayer[0] : room.players.Where(p => p != player).ToArray();

	static void Answer(string callback, params object[] args) => Application.NextFrame(() => Application.Send(callback, args));

	public static void ConnectUsingSettings(string version)
	{
		connectionStateDetailed = ClientState.Connecting;
		Application.NextFrame(() =>
		{
			if (Unreachable)
			{
				connectionStateDetailed = ClientState.PeerCreated;
				Application.Send("OnFailedToConnectToPhoton", "ExceptionOnConnect");
				return;
			}
			connectionStateDetailed = ClientState.ConnectedToMaster;
			Application.Send("OnConnectedToMaster");
		});
	}

	public static void JoinLobby()
	{
		if (connectionStateDetailed != ClientState.ConnectedToMaster || insideLobby) return;
		insideLobby = true;
		Answer("OnJoinedLobby");
	}

	public static void Disconnect()
	{
		room?.players.Remove(player);
		Rooms.RemoveAll(r => r.players.Count == 0);
		room = null;
		insideLobby = false;
		connectionStateDetailed = ClientState.PeerCreated;
		Answer("OnDisconnectedFromPhoton");
	}

	static bool Fits(Room r) => r.IsOpen && (r.options.maxPlayers == 0 || r.players.Count < r.options.maxPlayers);

	static void Enter(Room r, params string[] callbacks)
	{
		r.players.Add(player);
		room = r;
		foreach (string c in callbacks) Answer(c);
	}

	public static void CreateRoom(string name, RoomOptions options, TypedLobby lobby)
	{
		if (Rooms.Any(r => r.name == name))
		{
			Answer("OnPhotonCreateRoomFailed", (object)new object[] { (short)32766, "A game with the specified id already exist." });
			return;
		}
		var created = new Room(name, options);
		Rooms.Add(created);
		Enter(created, "OnCreatedRoom", "OnJoinedRoom");
	}

	public static void JoinRoom(string name)
	{
		Room r = Rooms.Find(x => x.name == name && Fits(x));
		if (r == null) Answer("OnPhotonJoinRoomFailed", (object)new object[] { (short)32758, "Game does not exist" });
		else Enter(r, "OnJoinedRoom");
	}

	// Takes a visible, open, not full room whose lobby-listed properties equal every wanted value.
	public static void JoinRandomRoom(ExitGames.Client.Photon.Hashtable expected, byte maxPlayers)
	{
		Room r = Rooms.Find(x => x.IsVisible && Fits(x) && expected.All(e =>
			x.options.customRoomPropertiesForLobby.Contains(e.Key as string) &&
			x.options.customRoomProperties.TryGetValue(e.Key, out object v) && Equals(v, e.Value)));
		if (r == null) Answer("OnPhotonRandomJoinFailed", (object)new object[] { (short)32760, "No match found" });
		else Enter(r, "OnJoinedRoom");
	}

	public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data) =>
		Object.Instantiate(Resources.Load(prefabName), position, rotation);

	// host-only: a fresh client and an empty server.
	public static void HostReset()
	{
		Rooms.Clear();
		room = null;
		insideLobby = Unreachable = false;
		playerName = null;
		connectionStateDetailed = ClientState.PeerCreated;
	}
}
