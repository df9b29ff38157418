// Stand-in for the friends server (http://game-server.example/*.php): players, friend requests,
// friendships, lobby invitations and lobbies (team id, ready state, room) kept in memory, served over
// HTTP on 127.0.0.1 at the port given on the command line, answering in the formats Users parses.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;

public static class FriendsServer
{
	class Ask { public int id, from, to; public bool open = true; }
	class Lobby { public int team, a, b; public string room = "none"; }

	static Dictionary<int, string> names = new Dictionary<int, string>();
	static Dictionary<int, int> ready = new Dictionary<int, int>();
	static List<Ask> requests = new List<Ask>(), invitations = new List<Ask>();
	static List<(int, int)> friends = new List<(int, int)>();
	static List<Lobby> lobbies = new List<Lobby>();
	static int lastId;

	public static void Main(string[] args)
	{
		Start(int.Parse(args[0]));
		System.Console.WriteLine("friends server on 127.0.0.1:" + args[0]);
		Thread.Sleep(Timeout.Infinite);
	}

	public static void Start(int port)
	{
		var listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		new Thread(() =>
		{
			while (true)
			{
				HttpListenerContext c = listener.GetContext();
				NameValueCollection form = HttpUtility.ParseQueryString(new StreamReader(c.Request.InputStream).ReadToEnd());
				string answer;
				lock (names) answer = Answer(c.Request.Url.AbsolutePath.Trim('/'), form);
				if (answer == null) c.Response.StatusCode = 404;
				c.Response.OutputStream.Write(Encoding.UTF8.GetBytes(answer ?? "not found"));
				c.Response.Close();
			}
		}) { IsBackground = true }.Start();
	}

	static string Name(int id) => names.TryGetValue(id, out string n) ? n : "";
	static Lobby LobbyOf(int id) => lobbies.Find(l => l.a == id || l.b == id);
	static string Oldest(List<Ask> asks, int to)
	{
		Ask a = asks.Find(x => x.open && x.to == to);
		return a == null ? "" : Name(a.from) + "|" + a.id;
	}

	// Closes the open ask of that id and returns it; null where there is none.
	static Ask Close(List<Ask> asks, int id)
	{
		Ask a = asks.Find(x => x.id == id && x.open);
		if (a != null) a.open = false;
		return a;
	}

	static string Answer(string page, NameValueCollection form)
	{
		int Id(string field) => int.Parse(form[field]);
		switch (page)
		{
			case "gamerec.php":
				names[Id("game_id")] = form["name"];
				return "ok";
			case "addFriend.php":
				requests.Add(new Ask { id = ++lastId, from = Id("my_id"), to = Id("friend_id") });
				return "ok";
			case "CheckFriendReqs.php":
				return Oldest(requests, Id("game_id"));
			case "AcceptCancelFriend.php":
				Ask request = Close(requests, Id("oid"));
				if (request != null && form["state"] == "1") friends.Add((request.from, request.to));
				return "ok";
			case "FriendList.php":
				int me = Id("game_id");
				return string.Concat(friends.Where(f => f.Item1 == me || f.Item2 == me).Select(f =>
				{
					int other = f.Item1 == me ? f.Item2 : f.Item1;
					return Name(other) + "/" + other + "/" + (LobbyOf(other) == null ? 0 : 1) + "|";
				}));
			case "InviteFr.php":
				invitations.Add(new Ask { id = ++lastId, from = Id("game_id"), to = Id("friend_id") });
				return "ok";
			case "CheckInvites.php":
				return Oldest(invitations, Id("game_id"));
			case "UpdateMatchInv.php":
				Ask invitation = Close(invitations, Id("event_id"));
				if (invitation != null && form["stat"] == "1")
				{
					lobbies.Remove(LobbyOf(invitation.from));
					lobbies.Remove(LobbyOf(invitation.to));
					lobbies.Add(new Lobby { team = invitation.id, a = invitation.from, b = invitation.to });
				}
				return "ok";
			case "ChangeMyStat.php":
				ready[Id("my_id")] = Id("stat");
				return "ok";
			case "GameCheck.php":
				int id = Id("game_id");
				Lobby lobby = LobbyOf(id);
				if (lobby == null) return "";
				int partner = lobby.a == id ? lobby.b : lobby.a;
				return Name(partner) + "|" + lobby.room + "|" + ready.GetValueOrDefault(partner) + "|" + lobby.team;
			case "RoomCheck.php":
				Lobby inLobby = LobbyOf(Id("game_id"));
				if (inLobby != null) inLobby.room = form["room"];
				return "ok";
		}
		return null;
	}
}
