/*
 * Runs the main menu's online matchmaking over Photon. On Awake it connects and joins the lobby
 * and starts in solo mode. It then looks for, or creates, a room tagged with Aim and Duo
 * properties. Picking solo or duo updates the sibling MenuEngine and Users components and stores a
 * "Duo" flag in PlayerPrefs. In duo mode Update checks both players' ready flags every frame; the
 * master starts a random join, and failed joins retry through a one-second coroutine until
 * RandomCount runs out, after which a new room is created. Joining or creating a room writes
 * PlayerPrefs for the Loading scene and then loads it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class WorkerMenu : Photon.MonoBehaviour
{

public static string SceneNameMenu = "MainMenu";
/// <summary>
/// This is static, so the switch Update makes (to "SceneGame" while autoaim is on) is seen by every
/// reader of the field.
/// </summary>
public static string SceneNameGame = "DuoScene";

    public GUISkin Skin;
    public Vector2 WidthAndHeight = new Vector2(600, 400);
    
    private bool connectFailed = false;
    
    private string roomName = "myRoom";
    private Vector2 scrollPos = Vector2.zero;
    private string errorDialog;
    /// <summary>
    /// Set to Time.time plus four seconds whenever a non-empty ErrorDialog is assigned; a null or
    /// empty value leaves it unchanged.
    /// </summary>
    private double timeToClearDialog;

    /// <summary>
    /// Counts the one-second retries left after random joins fail; at zero a failure creates a room
    /// instead of searching again.
    /// </summary>
    public int RandomCount;

    public string ErrorDialog
    {
        get { return this.errorDialog; }

        private set
        {
            this.errorDialog = value;
            if (!string.IsNullOrEmpty(value))
            {
                this.timeToClearDialog = Time.time + 4.0f;
            }
        }
    }

  /// <summary>
  /// Joins by exact room name; a failure arrives in OnPhotonJoinRoomFailed.
  /// </summary>
  public void ConnectSpesificRoom(string room)
  {
     
      PhotonNetwork.JoinRoom(room); 

  }


public Text PlayText;

IEnumerator myRutin;

    public bool duo,Master,Ready,autoaim;

   public Text DuoSoloInfo;

    /// <summary>
    /// Duo forces map 1 and disables and greys the map button, so the pair cannot choose another
    /// map; InSolo turns the button back on.
    /// </summary>
    public void InDuo()
    {
        duo = true;
        DuoSoloInfo.text = "Duo";
        PlayerPrefs.SetInt("Duo", 1);

        GetComponent<MenuEngine>().DuoMenu.SetActive(false);

        GetComponent<MenuEngine>().CloseMapMenu();
        GetComponent<MenuEngine>().PickMap(1);
        GetComponent<MenuEngine>().MapText.gameObject.GetComponent<Button>().enabled = false;

        GetComponent<MenuEngine>().MapText.color = Color.gray;
    }

    public void InSolo()
    {
        duo = false;
        Master = false;
        DuoSoloInfo.text = "Solo";
        PlayerPrefs.SetInt("Duo", 0);

    GetComponent<Users>().Validate();

    GetComponent<Users>().LobbyFriend.SetActive(false);

        GetComponent<MenuEngine>().DuoMenu.SetActive(false);

        GetComponent<MenuEngine>().MapText.gameObject.GetComponent<Button>().enabled = true;

        GetComponent<MenuEngine>().MapText.color = Color.white;
    }

    /// <summary>
    /// RandomTry sets this and StopTry clears it. It is separate from MenuEngine.Matching, which is
    /// the flag Update reads.
    /// </summary>
    private bool Matching;
    void Update()
    {

if(autoaim)
{
SceneNameGame = "SceneGame";

}
    else
        {
SceneNameGame = "DuoScene";
        }


        if (duo)
        {

            // Fires only while both sides are ready and MenuEngine is not already matching, so it
            // runs once per ready state; only the Master instance issues the random join.
            if (GetComponent<Users>().OtherClientReady && Ready && !GetComponent<MenuEngine>().Matching)
            {
                GetComponent<MenuEngine>().StartDuoMatch();
        if (Master)
        {
            RandomTry();
            }
    
            }

            if (GetComponent<MenuEngine>().Matching)
            {
              // If either side drops its ready flag during a search, the duo match is cancelled
              // and the master stops retrying.
              if(!GetComponent<Users>().OtherClientReady || !Ready) {
            GetComponent<MenuEngine>().CancelDuo();
                    if (Master)
                    {
                        StopTry();
                    }
                }

            }

        }

    
    

    }

    public void MasterName()
    {
        PhotonNetwork.playerName = "Master_" + PlayerPrefs.GetInt("game_id");
    }

    public void ClientName()
    {
        PhotonNetwork.playerName = "Client_" + PlayerPrefs.GetInt("game_id");
    }




    public bool connected;
    public void InitiateServer()
    {

        GetComponent<MenuEngine>().OpenLines();
        GetComponent<MenuEngine>().CloseLayers();

        PhotonNetwork.JoinLobby();


// When not yet in the lobby, the button shows "Wait"; readiness is set later by OnJoinedLobby or
// OnConnectedToMaster.
if(!PhotonNetwork.insideLobby)
{
PlayText.text = "Wait";
connected = false;

        PhotonNetwork.automaticallySyncScene = true;

        // Connects only while the client is still in its initial PeerCreated state.
        if (PhotonNetwork.connectionStateDetailed == ClientState.PeerCreated)
        {
            PhotonNetwork.ConnectUsingSettings("0.9");
        }

        if (string.IsNullOrEmpty(PhotonNetwork.playerName))
        {
            // Gives an unnamed player a Guest name numbered 1 to 9998, since the integer
            // Random.Range leaves out the upper bound.
            PhotonNetwork.playerName = "Guest" + Random.Range(1, 9999);
        }
}
else
{
connected = true;
PlayText.text = "Ready";

        print(PhotonNetwork.LobbyStatistics.Count);
}

    }

public const byte MaxPlayerFromTable = 15;

public void Awake()
    {

    myRutin = Say();


        InitiateServer();

        InSolo();
        
    }

public void RandomTry()
{
Matching = true;


// Room filters are strings: Duo is "1" or "0", and Aim is "4" with autoaim or "5" without. For
// example, duo with autoaim off searches for Aim "5" and Duo "1".
string duof = (duo) ? "1" : "0";
string aim = (autoaim) ? "4" : "5";

        JoinRandom(aim, duof, MaxPlayerFromTable);

   
}

public void StopTry()
{
Matching = false;
}

    public void OnJoinedLobby()
    {

        connected = true;
        PlayText.text = "Ready";

        print(PhotonNetwork.LobbyStatistics.Count);
    }

    public void OnJoinedRoom()
    {

        gameObject.GetComponent<FuelTimer>().LeaveScene();
        // Sets the level index the Loading scene reads: 2 without autoaim, 5 with it.
        if (!autoaim)
        {
        PlayerPrefs.SetInt("LoadLevel", 2);
        }
        else
        {
            PlayerPrefs.SetInt("LoadLevel", 5);
        }

        PlayerPrefs.SetInt("Ekran", 1);
        Application.LoadLevel("Loading");

}

    public void OnPhotonCreateRoomFailed()
    {
        ErrorDialog = "Error: Can't create room (room name maybe already used).";
        Debug.Log("OnPhotonCreateRoomFailed got called. This can happen if the room exists (even if not visible). Try another room name.");
    }

    public void OnPhotonJoinRoomFailed(object[] cause)
    {
        // cause[1] is added to the message, so the callback relies on the array having at least
        // two elements.
        ErrorDialog = "Error: Can't join room (full or unknown room name). " + cause[1];
        Debug.Log("OnPhotonJoinRoomFailed got called. This can happen if the room is not existing or full or closed.");
    }

    IEnumerator Say()
    {

        // The one-second wait spaces out retries; duo and autoaim are read after the wait, so a
        // change made during it applies to the retry.
        yield return new WaitForSeconds(1);


        string duof = (duo) ? "1" : "0";
        string aim = (autoaim) ? "4" : "5";

        JoinRandom(aim, duof, MaxPlayerFromTable);

    }

    public void OnPhotonRandomJoinFailed()
    {
        ErrorDialog = "Error: Can't join random room (none found).";
        Debug.Log("OnPhotonRandomJoinFailed got called. Happens if no room is available (or all full or invisible or closed). JoinrRandom filter-options can limit available rooms.");

        // Each failed random join uses one retry. A new search only starts if matching is still
        // on, so StopTry stops the retry chain, and the room made when it ends, at the next failure.
        if (RandomCount > 0)
        {
            RandomCount--;

            if (Matching)
            {
                StartCoroutine(Say());
            }
            return;
        }
        else if (Matching)
        {

            string duof = (duo) ? "1" : "0";
            string aim = "3";


            // The random suffix, 0 to 999999998, makes a name clash with an existing room
            // unlikely.
            CreateRoom(roomName + Random.Range(0, 999999999).ToString(), MaxPlayerFromTable, aim, duof);

        }
    }

    public void CreateRoom(string name, byte maxPlayers, object Aim, object Duo)
    {
        ExitGames.Client.Photon.Hashtable roomProps = new ExitGames.Client.Photon.Hashtable() { { "Aim", Aim }, { "Duo", Duo } };
        print(Aim);
        print(Duo);
        print(roomProps);


        // JoinRandomRoom can only match on properties listed for the lobby, so both keys are
        // exposed here.
        string[] roomPropsForLobby = new string[] { "Aim", "Duo" };
        RoomOptions roomOptions = new RoomOptions() { customRoomProperties = roomProps, customRoomPropertiesForLobby = roomPropsForLobby, maxPlayers = maxPlayers };

        PhotonNetwork.CreateRoom(name, roomOptions, TypedLobby.Default);
    }



    public void JoinRandom(object aim, object Duo, byte maxPlayers)
    {
        ExitGames.Client.Photon.Hashtable desiredProperties = new ExitGames.Client.Photon.Hashtable() { { "Aim", aim }, { "Duo", Duo } };
        print(aim);
        print(Duo);
        print(desiredProperties);

        // Matches only rooms whose Aim and Duo equal these values and whose player limit equals
        // maxPlayers; a miss calls OnPhotonRandomJoinFailed.
        PhotonNetwork.JoinRandomRoom(desiredProperties, maxPlayers);
    }

    public void OnCreatedRoom()
    {
      
        Debug.Log("OnCreatedRoom");

        // Writes the same PlayerPrefs as OnJoinedRoom but does not call FuelTimer.LeaveScene.
        if (!autoaim)
        {
            PlayerPrefs.SetInt("LoadLevel", 2);
        }
        else
        {
            PlayerPrefs.SetInt("LoadLevel", 5);
        }
        PlayerPrefs.SetInt("Ekran", 1);
        Application.LoadLevel("Loading");
    }

    public void OnDisconnectedFromPhoton()
    {
        // The button shows "Err." while the full message is kept in PlayerPrefs.
        PlayText.text = "Err.";

        PlayerPrefs.SetString("ErrorMsg", "Disconnected from server. Check your internet connection.");

        connected = false;
        Debug.Log("Disconnected from Photon.");
    }

    public void OnFailedToConnectToPhoton(object parameters)
    {
        // Unlike a disconnect, this leaves PlayText unchanged.
        connectFailed = true;

        PlayerPrefs.SetString("ErrorMsg", "Connection Problem. Check your internet connection.");

        connected = false;

        Debug.Log("OnFailedToConnectToPhoton. StatusCode: " + parameters + " ServerAddress: " + PhotonNetwork.ServerAddress);
    }

    public void OnConnectedToMaster()
    {
        Debug.Log("As OnConnectedToMaster() got called, the PhotonServerSetting.AutoJoinLobby must be off. Joining lobby by calling PhotonNetwork.JoinLobby().");
        // With auto-join off, the lobby is joined here, and the button shows Ready at once instead
        // of waiting for OnJoinedLobby.
        PhotonNetwork.JoinLobby();
        connected = true;
        PlayText.text = "Ready";
    }

}
