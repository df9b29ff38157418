/*
 * Runs the in-match HUD and the local player's inventory for a Photon multiplayer match. Update
 * finds the local "Player" object and runs the pre-match countdown. The master client decrements
 * LeftTime, which OnPhotonSerializeView streams to the other clients. It also closes the room to
 * newcomers and triggers the plane drop when the timer reaches zero. On the master client, Start
 * chains weaponPutter, then CarPutter and ItemPutter, which spawn scene objects on random
 * "LootSlot" positions and retag each used slot "Finish". UI handlers fill two weapon slots and
 * the Bag array, send drops as RPCs for the master client to instantiate, and PlayerDead scores
 * the match and drops everything carried.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using EasyRoads3Dv3;
using UnityEngine.EventSystems;
/// <summary>
/// Derives from Photon.MonoBehaviour so that photonView is available for the RPCs below and for
/// serializing LeftTime.
/// </summary>
public class ControlObject : Photon.MonoBehaviour {
	/// <summary>
	/// Read from the "Duo" preference in Start; it selects the starting timer and which start and
	/// room-closing conditions Update uses.
	/// </summary>
	public bool Duo;
	public GameObject FriendUI;
	/// <summary>
	/// Compared against 1 to start the chopper and against 9 to close the room, both only in duo
	/// mode.
	/// </summary>
	public int DuoCount;
	public Controller myManController;
	public PlayerBehaviour myPlayerBehav;
	/// <summary>
	/// Slot icons indexed by weapon number; the same number indexes Weapons when a dropped weapon
	/// is respawned.
	/// </summary>
	public Transform[] GrabList;
	/// <summary>
	/// Whether weapon slot 1 and slot 2 are filled; IT1no and IT2no hold the weapon number in each
	/// and are set to -1 when a slot is emptied.
	/// </summary>
	public bool Item1Has,Item2Has;
	public Transform It1,It2;
	public int IT1no,IT2no;
	/// <summary>
	/// Either 1 or 2, written by SwitchWeapon; GrabWeapon replaces the weapon in this slot when
	/// both slots are full.
	/// </summary>
	public int SelectedWeaponSlot;
	public GameObject[] Weapons;
	/// <summary>
	/// Parallel to Weapons: each entry is the percentage of WeaponCount that becomes copies of that
	/// weapon.
	/// </summary>
	public float[] WeaponPercents;
	GameObject[] WeaponSlots;
	public bool Bagged;
	/// <summary>
	/// Inventory codes per slot, with -1 for empty. 0 heals over 4 s, 1 is pills, 2 sets hasScope,
	/// 3 sets hasSilencer, 4 to 8 are ammo types, and 16 plants a mine.
	/// </summary>
	public int[] Bag;
	/// <summary>
	/// Scratch copy used only while BagLenght resizes Bag.
	/// </summary>
	int[] BagTemp;
	public Texture[] Items;
	public Texture nllTexture;
	public RawImage[] ItemPics;
	public GameObject[] ItemList;
	/// <summary>
	/// Parallel to ItemList, with the same percentage scheme as WeaponPercents.
	/// </summary>
	public float[] ItemPercent;
	public bool hasSilencer;
	public bool hasScope;
	public RawImage ScopeUI;
	/// <summary>
	/// Set in Start from the number of loot slots; ItemCount plays the same role for ItemPutter.
	/// </summary>
	public int ItemCount;
	public int WeaponCount;
	public RawImage ReloadT,AimOnWeaponT,ToggleT,FireT,Croucht;
	public Texture[] Crouchers;
	public GameObject parachuteIcon;
	/// <summary>
	/// Set once the chopper start condition is met, and also on any client whose timer has reached
	/// zero.
	/// </summary>
	bool Starting;
	/// <summary>
	/// Seconds until the drop. Start sets it to 60 or 90, only the master client counts it down,
	/// and the value is streamed to the others.
	/// </summary>
	public float LeftTime;
	bool StartOnce;
	bool startedC;
	/// <summary>
	/// Guards CountToStart so the plane transition happens once per client.
	/// </summary>
	bool JumpOnce;
	public Text InfoText,PingText;
	public Transform BagHandlerIcon;
	bool UsingHealthCare;
	/// <summary>
	/// Elapsed seconds of the current heal or pill use; ScreenStarter is its full duration, so
	/// their ratio fills CounterImage.
	/// </summary>
	float ScreenCount;
	float ScreenStarter;
	bool PillEffect;
	public Image CounterImage,HealthBar,HealthExpectBar;
	public GameObject GrabCanvas;
	bool UsingPills;
	/// <summary>
	/// Seconds of pill effect left, between 0 and 60; it tints the health bar and scales each
	/// PillMe tick.
	/// </summary>
	float pillCounter;
	public Text Kills,Alives;
	int AliveCount;
	public int KillCount;
	public Texture[] Helmets;
	public RawImage HelmetIcon;
	public Image helmetLive;
	public Texture[] Vests;
	public RawImage VestIcon;
	public Image VestLive;
	public string[] winmsgs;
	public string[] almstmsg;
	public Text EndMsg,NickNameText,QueryText,TotalPointText,TotalPlayerText;
	public GameObject MultipleButton;
	public Text HitScore,KillScore,RankScore;
	public GUITexture Mover;
	Vector2 DeltaPos;
	Vector2 ClickPos;
	/// <summary>
	/// Number of waiting players when entry closed; PlayerDead divides by it for rank scoring.
	/// </summary>
	public int StartPlayerCount;
	int FID;
	public RCC_MobileButtons mybts;
	public GameObject BulletCountertext;
	public GameObject BagObject;
	public TouchController touchCtrl;
	public Text KillOnScreen,KillInfoTxt;
	public GameObject DanceButton;
	/// <summary>
	/// Makes the room-closing block in Update run only once.
	/// </summary>
	bool FinishedEntry;
	public GameObject BigMap;
	/// <summary>
	/// Scoring terms combined in PlayerDead as queryMultipler times the sum of KillPoint, RankPoint
	/// and dmgTotal.
	/// </summary>
	float queryMultipler;
	float KillPoint;
	float RankPoint;
	float PointTotal;
	/// <summary>
	/// Only the master client hides the room, publishes the mode, and seeds loot. Every client
	/// resets the bag to three slots and shows the nickname.
	/// </summary>
	void Start(){
		FID=-1;
		if(PlayerPrefs.GetInt("Duo")==1){
			Duo=true;
			// Duo mode waits 90 seconds before the drop and asks the WorkerInGame on "Gameengine"
			// to check the room; solo mode waits 60.
			LeftTime=90;
			GameObject.Find ("Gameengine").GetComponent<WorkerInGame>().RoomCheck();
		}
		else{
			Duo=false;
			LeftTime=60;
		}
		if(PhotonNetwork.player.isMasterClient){
			// The room stays hidden while loot is spawning; ItemPutter makes it visible again when
			// seeding ends.
			PhotonNetwork.room.IsVisible=false;
			var roomProps = new ExitGames.Client.Photon.Hashtable(){
				{"Aim", "3"},
				{"Duo",((Duo==true)? "1": "0")},
			};
			PhotonNetwork.room.SetCustomProperties (roomProps);
			// Integer division: with 30 LootSlot objects, 30/2-5 gives 10 weapons and, on the next
			// line, 10 items.
			WeaponCount=GameObject.FindGameObjectsWithTag("LootSlot").Length/2-5;
			ItemCount=GameObject.FindGameObjectsWithTag("LootSlot").Length/2-5;
			PutObjects ();
		}
		Croucht.texture=Crouchers[0];
		// Slots beyond the current Bag length become -1 and their icons are enabled.
		BagLenght (3);
		NickNameText.text = PlayerPrefs.GetString("NickName");
		StartCoroutine (openButton ());
		// Found here because GetDamege plays flesh-hit clips from this WeaponTaker.
		mysoundsource = GameObject.Find ("Gameengine").GetComponent<WeaponTaker> ();
	}
	/// <summary>
	/// Unity passes false when the app loses focus. If more than one second of countdown remains,
	/// the master client disconnects.
	/// </summary>
	void OnApplicationFocus(bool pauseStatus) {
		if (pauseStatus) {

		} else {
			if (LeftTime > 1f) {
				if(PhotonNetwork.isMasterClient)
					PhotonNetwork.Disconnect ();
			}
		}
	}
	/// <summary>
	/// After one minute alone in the room, offers the test button that StartTest handles.
	/// </summary>
	IEnumerator openButton(){
		yield return new WaitForSeconds (60f);
		if (PhotonNetwork.otherPlayers.Length == 0) {
			TestButton.gameObject.SetActive(true);
		}
	}
	/// <summary>
	/// Updates the local kill counters and then announces the kill with the local nickname and
	/// current weapon name.
	/// </summary>
	public void GotKill(string VictimName){
		
		KillCount+=1;
		Kills.text = KillCount.ToString ();
		KillOnScreen.text = KillCount.ToString () + ((KillCount == 1) ? " kill" : " kills");
		StartCoroutine (KillText());
		// PhotonTargets.All includes the sender, so the killer's own feed shows the line too.
		photonView.RPC ("KillInfo", PhotonTargets.All, new object[]{PlayerPrefs.GetString("NickName"),VictimName,myPlayerBehav.currentWeapon.name});
	}
	[PunRPC]
	void KillInfo(string KillerName,string VictimName,string WeaponName){
		KillInfoTxt.text = KillerName + " killed " + VictimName + " with " +WeaponName;
		StartCoroutine (CleanKillInfo ());
	}
	/// <summary>
	/// Clears the kill feed ten seconds after each message; KillText does the same for the
	/// on-screen kill count.
	/// </summary>
	IEnumerator CleanKillInfo(){
		yield return new WaitForSeconds (10f);
		KillInfoTxt.text = string.Empty;
	}
	IEnumerator KillText(){
		yield return new WaitForSeconds (10f);
		KillOnScreen.text = string.Empty;
	}

	/// <summary>
	/// Resizes Bag to Ln slots, keeping the existing codes in order. Example: [5,-1,2] grown to 6
	/// gives [5,-1,2,-1,-1,-1], and icon children 3 to 5 are enabled. Shrinking keeps the first Ln
	/// entries.
	/// </summary>
	public void BagLenght(int Ln){
		int Lenght = Bag.Length;
		BagTemp = new int[Lenght];
		for (int a = 0; a < Lenght; a++) {
			BagTemp [a] = Bag [a];
		}
		Bag = new int[Ln];
		for (int i = 0; i < Ln; i++) {
			if (i >= Lenght) {
				Bag [i] = -1;
				BagHandlerIcon.GetChild(i).gameObject.SetActive(true);
			} else {
				Bag [i] = BagTemp [i];
			}
		}
	}
	/// <summary>
	/// True when at least one slot holds -1, meaning GrabItem has room.
	/// </summary>
	public bool HasSlot(){
		bool hasspots = false;
		for (int i = 0; i < Bag.Length; i++) {
			if (Bag [i] == -1) {
				hasspots = true;
			}
		}
		return hasspots;
	}
	public void NoThanks(){
		TestButton.gameObject.SetActive(false);
	}
	public int needplayer=0;
	/// <summary>
	/// Zero extra players means one WaitingPlayer is enough for the countdown to run, and the timer
	/// drops to 10 seconds.
	/// </summary>
	public void StartTest(){
		needplayer = 0;
		LeftTime = 10;
		TestButton.gameObject.SetActive(false);
	}
	public Transform TestButton;
	public Transform FoundAnotherRoomMenu;
	public void CloseAnotherMenu(){
		FoundAnotherRoomMenu.gameObject.SetActive(false);
	}
	public void StartDancing(){

		myManController.GetComponent<DanceAnimator> ().DanceMe ();
	}
	[PunRPC]
	void ShaereStartCount(int x){
		StartPlayerCount = x;
	}

	/// <summary>
	/// Each frame does four things: refresh the armour and crouch HUD, run the lobby and countdown
	/// logic, update health and item-use progress, and forward touch drag to the camera.
	/// </summary>
	void Update(){
		#region Lets Start
		if (myPlayerBehav && myPlayerBehav.HelmetMultipler > 0) {
			// The fill shows wear: HelmetLive 70 gives 1 - 0.7 = 0.3 filled. The vest bar below
			// uses the same rule.
			helmetLive.fillAmount = 1f-(myPlayerBehav.HelmetLive/100f);
		}
		if (myPlayerBehav && myPlayerBehav.VestMultipler > 0) {
			VestLive.fillAmount = 1f-(myPlayerBehav.VestLive/100f);
		}
		if (myPlayerBehav && myPlayerBehav.crouch) {
			Croucht.texture = Crouchers [1];
		} else {
			Croucht.texture = Crouchers [0];
		}
		// The local player may spawn after this component, so the lookup repeats every frame until
		// a "Player"-tagged object exists.
		if (!myManController) {
			if (GameObject.FindGameObjectWithTag ("Player") != null) {
				myManController = GameObject.FindGameObjectWithTag ("Player").GetComponent<Controller> ();
			}
		}
		if (!myPlayerBehav) {
			if (GameObject.FindGameObjectWithTag ("Player") != null) {
				myPlayerBehav = GameObject.FindGameObjectWithTag ("Player").GetComponent<PlayerBehaviour> ();
			}
		}
		UICheck ();
		// Only the master client starts the chopper, closes the room and decrements LeftTime;
		// other clients get LeftTime by serialization.
		if (PhotonNetwork.player.isMasterClient) {
			if (!Starting) {
				if (!Duo) {
					// Solo start condition: at least needplayer+1 waiting players.
					if (GameObject.FindGameObjectsWithTag ("WaitingPlayer").Length >= needplayer+1) {
						Starting = true;
						// With no chopper yet, ChopperPos moves to ChopperRoute with a random yaw.
						// The chopper is spawned as a scene object, parented to ChopperPos, and
						// pushed back by the route range along local -Z. It is then turned to face
						// the centre, keeping only its yaw.
						if (GameObject.FindGameObjectWithTag ("Chopper") == null) {
							GameObject.Find ("ChopperPos").transform.position = GameObject.Find ("ChopperRoute").transform.position;
							GameObject.Find ("ChopperPos").transform.eulerAngles = new Vector3 (0f, Random.Range (0, 360), 0f);
							GameObject Chopper = PhotonNetwork.InstantiateSceneObject ("Chopper", GameObject.Find ("ChopperPos").transform.position, GameObject.Find ("ChopperPos").transform.rotation, 0, null);
							Chopper.transform.parent = GameObject.Find ("ChopperPos").transform;
							Chopper.transform.localPosition = new Vector3 (0, 0, -GameObject.Find ("ChopperRoute").GetComponent<ChopperRandomizer> ().range);
							Chopper.transform.LookAt (GameObject.Find ("ChopperPos").transform.position);
							Chopper.transform.localEulerAngles = new Vector3 (0f, Chopper.transform.localEulerAngles.y, 0f);
							startedC = true;
						} else {
							// If a chopper already exists, only the countdown flag is raised.
							if (!startedC) {
								startedC = true;
							}
						}
					}
				} else {
					// Duo start condition: DuoCount of at least 1.
					if (DuoCount >= 1) {
						Starting = true;
						if (GameObject.FindGameObjectWithTag ("Chopper") == null) {
							GameObject.Find ("ChopperPos").transform.position = GameObject.Find ("ChopperRoute").transform.position;
							GameObject.Find ("ChopperPos").transform.eulerAngles = new Vector3 (0f, Random.Range (0, 360), 0f);
							GameObject Chopper = PhotonNetwork.InstantiateSceneObject ("Chopper", GameObject.Find ("ChopperPos").transform.position, GameObject.Find ("ChopperPos").transform.rotation, 0, null);
							Chopper.transform.parent = GameObject.Find ("ChopperPos").transform;
							Chopper.transform.localPosition = new Vector3 (0, 0, -GameObject.Find ("ChopperRoute").GetComponent<ChopperRandomizer> ().range);
							Chopper.transform.LookAt (GameObject.Find ("ChopperPos").transform.position);
							Chopper.transform.localEulerAngles = new Vector3 (0f, Chopper.transform.localEulerAngles.y, 0f);
							startedC = true;
						} else {
							if (!startedC) {
								startedC = true;
							}
						}
					}
				}
			}
			if (Duo) {
				// Entry closes once, when 9 duo entrants are counted or fewer than 20 seconds
				// remain. The room is then hidden and the WaitingPlayer count is sent to the
				// others as StartPlayerCount.
				if ((DuoCount >= 9 || LeftTime < 20) && PhotonNetwork.room.IsVisible && !FinishedEntry) {
					FinishedEntry = true;
					var roomProps = new ExitGames.Client.Photon.Hashtable () {
						{ "Aim", "3" },
						{ "Duo",((Duo == true) ? "1" : "0") },
					};
					PhotonNetwork.room.SetCustomProperties (roomProps);
					PhotonNetwork.room.IsVisible = false;
					StartPlayerCount = GameObject.FindGameObjectsWithTag ("WaitingPlayer").Length;
					photonView.RPC ("ShaereStartCount", PhotonTargets.Others, StartPlayerCount);
				}
			} else {
				// In solo mode only the 20-second threshold closes entry.
				if (LeftTime < 20 && PhotonNetwork.room.IsVisible && !FinishedEntry) {
					FinishedEntry = true;
					var roomProps = new ExitGames.Client.Photon.Hashtable () {
						{ "Aim", "3" },
						{ "Duo",((Duo == true) ? "1" : "0") },
					};
					PhotonNetwork.room.SetCustomProperties (roomProps);
					PhotonNetwork.room.IsVisible = false;
					StartPlayerCount = GameObject.FindGameObjectsWithTag ("WaitingPlayer").Length;
					photonView.RPC ("ShaereStartCount", PhotonTargets.Others, StartPlayerCount);
				}
			}
			if (LeftTime <= 0) {
				LeftTime = 0f;
				if (!StartOnce) {
					StartOnce = true;
				}
			}
			// The countdown runs only once the chopper has started and enough waiting players
			// remain; if the count falls below needplayer+1, the timer pauses.
			if (startedC) {
				if (Starting && GameObject.FindGameObjectsWithTag ("WaitingPlayer").Length >= needplayer+1) {
					LeftTime -= Time.deltaTime;
				}
			}
		}
		// Runs on every client. At zero the plane transition fires once, and the alive count
		// becomes the number of "Enemy" plus "Player" tagged objects.
		if (LeftTime <= 0) {
			if (!JumpOnce) {
				CountToStart ();
			}
			InfoText.text = string.Empty;
			Alives.text = (GameObject.FindGameObjectsWithTag ("Enemy").Length + GameObject.FindGameObjectsWithTag ("Player").Length).ToString ();
			if (!Starting) {
				Starting = true;
			}
		} else {
			// Values of 99 and above leave the info text unchanged.
			if (LeftTime < 99)
				InfoText.text = "Game Starts in " + Mathf.FloorToInt (LeftTime).ToString ();
			Alives.text = GameObject.FindGameObjectsWithTag ("WaitingPlayer").Length.ToString ();
			TotalPlayerText.text = "/" + Alives.text;
		}
		#endregion HealthManager
		#region FillHealthBar
		HealthBar.fillAmount = myPlayerBehav.life / 100f;
		// Progress fills while a kit or pills are in use; any joystick movement cancels both uses.
		if (UsingHealthCare || UsingPills) {
			ScreenCount += Time.deltaTime;
			CounterImage.fillAmount = ScreenCount / ScreenStarter;
			if (myManController.xAxis != 0 || myManController.yAxis != 0) {
				cancelHealth ();
				cancelPills ();
			}
		}
		// The tint fades from green to white as pillCounter drops, with 30 seconds left giving a
		// halfway blend. At zero the effect ends, and CancelInvoke stops the repeating PillMe
		// along with any other Invoke on this component.
		if (PillEffect) {
			if (pillCounter > 0) {
				pillCounter = pillCounter-Time.deltaTime;
				HealthBar.color = Color.Lerp(Color.white,Color.green,pillCounter/60f);
			} else {
				pillCounter = 0;
				HealthBar.color = Color.white;
				PillEffect = false;
				CancelInvoke ();
			}
		}
		#endregion FillHealthBar
		// Touch zone 0 is the look area; its drag delta while pressed, or zero otherwise, becomes
		// the camera input via Looker.
		TouchZone TZ = touchCtrl.GetZone (0);
		if (TZ.UniPressed (false, false)) {
			Vector2 dragDelta = TZ.GetUniDragDelta(TouchCoordSys.Frame,true);
			DeltaPos = dragDelta;
		} else {
			DeltaPos = Vector2.zero;
		}
		Looker (DeltaPos);
	}

	bool MapOpened;
	/// <summary>
	/// Toggles the big map between open and closed.
	/// </summary>
	public void MapFocuser(){
		if (MapOpened) {
			CloseMap ();
		} else {
			OpenMap ();
		}
	}
	void OpenMap(){
		MapOpened = true;
		BigMap.SetActive (true);
	}
	void CloseMap(){
		MapOpened = false;
		BigMap.SetActive (false);
	}
	/// <summary>
	/// JumpOnce is set first so Update calls this once. The controller then moves to the plane and
	/// the start area is hidden.
	/// </summary>
	void CountToStart(){
		JumpOnce = true;
		myManController.GoToPlane ();
		GameObject.Find ("StartAreaFields").gameObject.SetActive (false);
	}
	/// <summary>
	/// With no weapon, the four weapon buttons are hidden as a group. With a weapon, aim and fire
	/// follow equippedWeapon, and reload and toggle are shown.
	/// </summary>
	void UICheck(){
		if (!Item1Has && !Item2Has) {
			if (ReloadT.gameObject.activeInHierarchy) {
				AimOnWeaponT.gameObject.SetActive(false);
				ToggleT.gameObject.SetActive(false);
				FireT.gameObject.SetActive(false);
				ReloadT.gameObject.SetActive(false);
			}
		} else {
			if (myPlayerBehav.equippedWeapon) {
				AimOnWeaponT.gameObject.SetActive(true);
				FireT.gameObject.SetActive(true);
			} else {
				AimOnWeaponT.gameObject.SetActive(false);
				FireT.gameObject.SetActive(false);
			}
			if (!ReloadT.gameObject.activeInHierarchy) {
				ToggleT.gameObject.SetActive (true);
				ReloadT.gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Seeds loot on the master client; weaponPutter goes on to start the car and item spawners.
	/// </summary>
	public void PutObjects(){
			StartCoroutine (weaponPutter ());
			WeaponSlots = GameObject.FindGameObjectsWithTag ("LootSlot");
	}
	/// <summary>
	/// Each ItemList entry gets floor(ItemCount*ItemPercent[i]/100) copies. For i above 0, j starts
	/// at the previous entry's count and ends at that plus this entry's, so the loop runs this
	/// entry's count times. Example: ItemCount 10 with percents [30,20] spawns 3, then j goes from
	/// 3 to 5, spawning 2.
	/// </summary>
	IEnumerator ItemPutter(){
		int i = 0;
		while (i < ItemList.Length) {
			if (i == 0) {
				int Hm = Mathf.FloorToInt (ItemCount * ItemPercent [i] / 100f);
				int j = 0;
				while (j < Hm) {
					// Slots are searched again on each pass because the previous pick was retagged
					// "Finish", so no slot is used twice.
					WeaponSlots = GameObject.FindGameObjectsWithTag ("LootSlot");
					int randor = Random.Range (0, WeaponSlots.Length);
					PhotonNetwork.InstantiateSceneObject (ItemList [i].name, WeaponSlots [randor].transform.position, Quaternion.identity, 0, null);
					WeaponSlots [randor].transform.gameObject.tag = "Finish";
					// Spawns one object every 0.1 s instead of all in one frame.
					yield return new WaitForSeconds (.1f);
					j++;
				}
			} else {
				int Hm = Mathf.FloorToInt (ItemCount * (ItemPercent [i-1]/100f))+Mathf.FloorToInt (ItemCount * ItemPercent [i] / 100f);
				int j = Mathf.FloorToInt (ItemCount * ItemPercent [i-1] / 100f);
				while (j < Hm) {
					WeaponSlots = GameObject.FindGameObjectsWithTag ("LootSlot");
					int randor = Random.Range (0, WeaponSlots.Length);
					PhotonNetwork.InstantiateSceneObject (ItemList [i].name, WeaponSlots [randor].transform.position, Quaternion.identity, 0, null);
					WeaponSlots [randor].transform.gameObject.tag = "Finish";
					yield return new WaitForSeconds (.1f);
					j++;
				}
			}
			i++;
		}
		// Loot seeding ends here, so the room is reopened. The "Aim" property is then chosen from
		// the "Map" preference.
		PhotonNetwork.room.IsOpen = true;
		PhotonNetwork.room.IsVisible = true;
		var roomProps = new ExitGames.Client.Photon.Hashtable(){
			{"Aim", ((PlayerPrefs.GetInt("Map")==0) ? "5": "4")},
			{"Duo",((Duo==true)? "1": "0")},
		};
		PhotonNetwork.room.SetCustomProperties (roomProps);
		Resources.UnloadUnusedAssets ();
	}
	/// <summary>
	/// Same count scheme as ItemPutter over Weapons and WeaponPercents. Each spawned weapon may get
	/// a companion pickup from Items[4..8] placed near it, with the entry chosen by the weapon
	/// index.
	/// </summary>
	IEnumerator weaponPutter(){
		int i = 0;
		while (i < Weapons.Length)	 {
			if (i == 0) {
				int Hm = Mathf.FloorToInt (WeaponCount * WeaponPercents [i] / 100f);
				int j = 0;
				while (j < Hm) {
					WeaponSlots = GameObject.FindGameObjectsWithTag ("LootSlot");
					int randor = Random.Range (0, WeaponSlots.Length);
					PhotonNetwork.InstantiateSceneObject (Weapons [i].name, WeaponSlots [randor].transform.position, Quaternion.identity, 0, null);
					if (i == 0) {
						// For the first weapon the companion is also lifted two units above the
						// slot.
						PhotonNetwork.InstantiateSceneObject (Items [4].name, WeaponSlots [randor].transform.position + Random.insideUnitSphere + Vector3.up * 2f, Quaternion.identity, 0, null);
					}
					WeaponSlots [randor].transform.gameObject.tag = "Finish";
					yield return new WaitForSeconds (.1f);
					j++;
				}
			} else {
				int Hm = Mathf.FloorToInt (WeaponCount * (WeaponPercents [i-1]/100f))+Mathf.FloorToInt (WeaponCount * WeaponPercents [i] / 100f);
				int j = Mathf.FloorToInt (WeaponCount * WeaponPercents [i-1] / 100f);
				while (j < Hm) {
					WeaponSlots = GameObject.FindGameObjectsWithTag ("LootSlot");
					int randor = Random.Range (0, WeaponSlots.Length);
					PhotonNetwork.InstantiateSceneObject (Weapons [i].name, WeaponSlots [randor].transform.position, Quaternion.identity, 0, null);
					if(i==3 || i==4 || i == 9){
						PhotonNetwork.InstantiateSceneObject (Items [4].name, WeaponSlots [randor].transform.position + Random.insideUnitSphere, Quaternion.identity, 0, null);
					}
					if(i==2 || i == 5){
							PhotonNetwork.InstantiateSceneObject (Items [5].name, WeaponSlots [randor].transform.position + Random.insideUnitSphere, Quaternion.identity, 0, null);
					}
					if(i==7 || i == 8 || i==11){
						PhotonNetwork.InstantiateSceneObject (Items [6].name, WeaponSlots [randor].transform.position + Random.insideUnitSphere, Quaternion.identity, 0, null);
					}
					if (i == 1 || i == 12) {
						PhotonNetwork.InstantiateSceneObject (Items [7].name, WeaponSlots [randor].transform.position + Random.insideUnitSphere, Quaternion.identity, 0, null);
					}
					if(i == 6){
						PhotonNetwork.InstantiateSceneObject (Items [8].name, WeaponSlots [randor].transform.position + Random.insideUnitSphere, Quaternion.identity, 0, null);
					}
					WeaponSlots [randor].transform.gameObject.tag = "Finish";
					yield return new WaitForSeconds (.1f);
					j++;
				}
			}
			i++;
		}

		// Both start only after every weapon has been placed and run side by side, each retagging
		// the slots it uses.
		StartCoroutine (CarPutter ());
		StartCoroutine (ItemPutter ());
	}
	GameObject[] CarSlots;
	public GameObject Car;
	/// <summary>
	/// Places a single car on a random "CarSlot" and retags that slot "Finish".
	/// </summary>
	IEnumerator CarPutter(){
		int i = 0;
		while (i < 1) {
			CarSlots = GameObject.FindGameObjectsWithTag ("CarSlot");
			int randor = Random.Range (0, CarSlots.Length);
			PhotonNetwork.InstantiateSceneObject (Car.name, CarSlots [randor].transform.position, Quaternion.identity, 0, null);
			CarSlots [randor].transform.gameObject.tag = "Finish";
			yield return new WaitForSeconds (.1f);
			i++;
		}
	}

	public Transform InventoryLayer;
	bool Invent;
	/// <summary>
	/// Shows or hides the inventory by scaling it to one or zero; while it is open, Walker zeroes
	/// movement.
	/// </summary>
	public void Inventory(){
		Invent = !Invent;
		if (!Invent) {
			InventoryLayer.localScale = Vector3.zero;
		} else {
			InventoryLayer.localScale = new Vector3 (1, 1, 1);
		}
	}
	/// <summary>
	/// Fills slot 1, then slot 2. When both are full, the weapon in the selected slot is dropped
	/// and replaced. The automatic switch only happens when the first weapon goes into slot 1 while
	/// slot 2 is empty.
	/// </summary>
	public void GrabWeapon(int no){
		if (!Item1Has) {//check first slot
			IT1no = no;//recognize weapon
			GrabList [no].position = It1.position;//asign position
			GrabList [no].localScale =new Vector3 (1, 1, 1);//size correction. some weapons are so big.

			// Tells the drag handler on the icon which slot it belongs to.
			GrabList [no].transform.GetChild (0).gameObject.GetComponent<DropDragWeapon> ().WeaponNo = 1;
			Item1Has = true;//first slot has weapon
			// Sets the slot child's x to zero, undoing the 90000 offset DropButton uses to push it
			// out of view.
			It1.transform.GetChild (0).transform.localPosition = new Vector3 (0, It1.transform.GetChild (0).transform.localPosition.y, It1.transform.GetChild (0).transform.localPosition.z);
			if (!Item2Has) {//if we dont have second one
				SwitchWeapon (no);//auto weapon change for first time
			}
		} else if (!Item2Has) {
			IT2no = no;
			GrabList [no].position = It2.position;
			GrabList [no].localScale = new Vector3 (1, 1, 1);

			GrabList [no].transform.GetChild (0).gameObject.GetComponent<DropDragWeapon> ().WeaponNo = 2;
			It2.transform.GetChild (0).transform.localPosition = new Vector3 (0, It2.transform.GetChild (0).transform.localPosition.y, It2.transform.GetChild (0).transform.localPosition.z);
			Item2Has = true;
		} else if (SelectedWeaponSlot == 1) {
			// The replaced weapon's icon is hidden and the weapon is respawned in the world before
			// the new one takes the slot.
			GrabList [IT1no].localScale = Vector3.zero;
			DropWeapon (IT1no);
			SwitchWeapon (no);
			IT1no = no;
			GrabList [no].position = It1.position;
			GrabList [no].localScale =new Vector3 (1, 1, 1);

			GrabList [no].transform.GetChild (0).gameObject.GetComponent<DropDragWeapon> ().WeaponNo = 1;
			It1.transform.GetChild (0).transform.localPosition = new Vector3 (0, It1.transform.GetChild (0).transform.localPosition.y, It1.transform.GetChild (0).transform.localPosition.z);
			Item1Has = true;
		} else if (SelectedWeaponSlot == 2) {
			GrabList [IT2no].localScale = Vector3.zero;
			DropWeapon (IT2no);
			SwitchWeapon (no);
			IT2no = no;
			GrabList [no].position = It2.position;
			GrabList [no].localScale = new Vector3 (1, 1, 1);

			GrabList [no].transform.GetChild (0).gameObject.GetComponent<DropDragWeapon> ().WeaponNo = 2;
			It2.transform.GetChild (0).transform.localPosition = new Vector3 (0, It2.transform.GetChild (0).transform.localPosition.y, It2.transform.GetChild (0).transform.localPosition.z);
			Item2Has = true;
		}
	}
		//WeaponManager
			public void DropButton(int x){
			if (x == 1 && Item1Has) {
				if (Item2Has) {
					SwitchWeapon (IT2no);
				} else {
					Equiping ();
				}
				DropWeapon (IT1no);
				IT1no = -1;
				Item1Has = false;
				It1.transform.GetChild (0).transform.localPosition = new Vector3 (90000 , It1.transform.GetChild (0).transform.localPosition.y, It1.transform.GetChild (0).transform.localPosition.z);
				It1.GetComponent<RawImage> ().color = new Color (It1.GetComponent<RawImage> ().color.r,It1.GetComponent<RawImage> ().color.g,It1.GetComponent<RawImage> ().color.b, It1.GetComponent<RawImage> ().color.a/4f);
			}
			if (x == 2 && (Item2Has)) {
				if (Item1Has) {
					SwitchWeapon (IT1no);
				} else {
					Equiping ();
				}
				DropWeapon (IT2no);
				IT2no = -1;
				Item2Has = false;
			It2.transform.GetChild (0).transform.localPosition = new Vector3 (90000, It2.transform.GetChild (0).transform.localPosition.y, It2.transform.GetChild (0).transform.localPosition.z);
				It2.GetComponent<RawImage> ().color = new Color (It2.GetComponent<RawImage> ().color.r,It2.GetComponent<RawImage> ().color.g,It2.GetComponent<RawImage> ().color.b, It2.GetComponent<RawImage> ().color.a/4f);
			}
	}
	/// <summary>
	/// Hides the icon and asks the master client to spawn Weapons[no] at the player's position.
	/// </summary>
	public void DropWeapon(int no){
		print (no);
		GrabList [no].localScale = Vector3.zero;
		 photonView.RPC("weapondroprpc",PhotonTargets.MasterClient,no,myManController.transform.position);
	}
	[PunRPC]
	void weapondroprpc(int itemNo,Vector3 pos){
		PhotonNetwork.InstantiateSceneObject (Weapons [itemNo].name, pos, Quaternion.identity, 0, null);
	}
	//ButtonManager
	public void Jump(){
		myManController.Jumper ();
	}
	bool running;
	public RawImage RunIcon;
	/// <summary>
	/// Turns running off if it is on, since Run toggles.
	/// </summary>
	public void CheckRun(){
		if (running) {
			Run ();
		}
	}

	/// <summary>
	/// While running, Walker forces full forward input and the run icon is green.
	/// </summary>
	public void Run(){
		running = !running;
		if (running) {
			RunIcon.color = Color.green;
		} else {
			RunIcon.color = Color.white;
		}
	}
	public void Crouch(){
		myManController.Crouching = true;
	}
	public void Prone(){
		myManController.Proning = true;
	}
	public void JumpFromPlane(){
		myManController.JumpFromPlane ();
	}
	/// <summary>
	/// Toggles aiming and moves AimLooker between the camera's parent and the camera. With a scope
	/// and a scopable weapon, aiming sets FOV 25, far clip 160, fog 155 and halves sensitivity;
	/// releasing restores 75 and 80 and doubles it back. The halving and doubling only cancel when
	/// calls alternate.
	/// </summary>
	public void AimOnWeapon(){
		myManController.AimOnWeapon = !myManController.AimOnWeapon;
		if (myManController.AimOnWeapon) {
			myPlayerBehav.aim = true;
			AimOnWeaponT.color = Color.green;
			myPlayerBehav.cameraBehaviour.AimLooker.transform.parent = myPlayerBehav.cam.parent.transform;
			myPlayerBehav.cameraBehaviour.AimLooker.transform.localPosition = Vector3.zero;
		} else {
			AimOnWeaponT.color = Color.white;
			myPlayerBehav.cameraBehaviour.AimLooker.transform.parent = myPlayerBehav.cam;
			myPlayerBehav.cameraBehaviour.AimLooker.transform.localPosition = Vector3.zero;
		}
		if (myManController.AimOnWeapon) {
			if (!myPlayerBehav.aim) {
				myManController.Aiming = true;
			}
		}
		if (hasScope) {
			if(myPlayerBehav.currentWeapon.Scopable){
				if (myPlayerBehav && myManController.AimOnWeapon) {//my weapon mod
					myPlayerBehav.cam.GetComponent<Camera> ().fieldOfView = 25;
					myPlayerBehav.cam.GetComponent<Camera> ().nearClipPlane = 0.01f;
					myPlayerBehav.cam.GetComponent<Camera> ().farClipPlane = 160f;
					RenderSettings.fogEndDistance = 155f;
					myPlayerBehav.cameraBehaviour.mouseSensitivity /= 2;
				}
				if (myPlayerBehav && !myManController.AimOnWeapon) {//my weapon mod
					myPlayerBehav.cam.GetComponent<Camera> ().fieldOfView = 75;
					myPlayerBehav.cam.GetComponent<Camera> ().nearClipPlane = 0.01f;
					myPlayerBehav.cam.GetComponent<Camera> ().farClipPlane = 80f;
					RenderSettings.fogEndDistance = 80f;
					myPlayerBehav.cameraBehaviour.mouseSensitivity *= 2;
				}
			}
		}
	}
	/// <summary>
	/// Sets the controller's reload flag.
	/// </summary>
	public void Reload(){
		myManController.Reloading = true;
	}
	/// <summary>
	/// Clears the equipped state on the controller, hides the scope overlay, and resets the field
	/// of view to 75 with aiming off.
	/// </summary>
	public void Equiping(){
		myManController.Equiping = true;
		ScopeUI.enabled = false;
		myPlayerBehav.cam.GetComponent<Camera> ().fieldOfView = 75;
		myPlayerBehav.cam.GetComponent<Camera> ().nearClipPlane = 0.01f;
		myManController.AimOnWeapon = false;
	}
	/// <summary>
	/// Forwards the switch to PlayerBehaviour, then marks the slot holding x green and the other
	/// slot red at a quarter of its alpha.
	/// </summary>
	public void SwitchWeapon(int x){
		myManController.GetComponent<PlayerBehaviour>().SwitchWeapon(x);
		if (x == IT1no) {
			SelectedWeaponSlot = 1;
			It1.GetComponent<RawImage> ().color = Color.green;
			It2.GetComponent<RawImage> ().color = Color.red;
			It2.GetComponent<RawImage> ().color = new Color (It2.GetComponent<RawImage> ().color.r,It2.GetComponent<RawImage> ().color.g,It2.GetComponent<RawImage> ().color.b, It2.GetComponent<RawImage> ().color.a/4f);
		}
		if (x == IT2no) {
			SelectedWeaponSlot = 2;
			It2.GetComponent<RawImage> ().color = Color.green;
			It1.GetComponent<RawImage> ().color = Color.red;
			It1.GetComponent<RawImage> ().color = new Color (It1.GetComponent<RawImage> ().color.r,It1.GetComponent<RawImage> ().color.g,It1.GetComponent<RawImage> ().color.b, It1.GetComponent<RawImage> ().color.a/4f);
		}
	}
		//mobile control buttons end
	public void StartShooting(){
		myManController.ShootNow ();
	}
	public void StopShooting(){
		myManController.StopShooting ();
	}
	/// <summary>
	/// Picking up a bag grows inventory from three to six slots.
	/// </summary>
	public void GrabBag(){
		Bagged = true;
		myManController.GetBag ();//triggers priorG for grabbing script
		myManController.Bagged=true;//maintaining character appereance(even if magic bullets, not important detail so)
		BagLenght (6);//increase total bag slot
	}
	public void GetOutOfCar(){
		myManController.GetOutCar ();
	}
	public float dmgTotal;
	/// <summary>
	/// Running total of damage dealt; PlayerDead uses it directly as points.
	/// </summary>
	public void HitPoint(float dmg){
		dmgTotal += dmg;
	}
	public int GrabbedAmmo;
	bool IsBullet;
	/// <summary>
	/// Ammo is credited before the slot search. The item goes in the first empty slot, and ammo
	/// codes also get a counter child named "BulletCountSlot" plus the slot index, which DropItem
	/// later finds and destroys by that name.
	/// </summary>
	public void GrabItem(int item){
		bulletCheck (item);
		for (int i = 0; i < Bag.Length; i++) {
			if (Bag [i] == -1) {
				Bag [i] = item;
				if (item >= 4) {
					GameObject a = Instantiate (BulletCountertext, transform.position,Quaternion.identity);
					a.transform.parent = ItemPics [i].transform;
					a.transform.localPosition = Vector3.zero;
					a.name = "BulletCountSlot" + i.ToString ();
					a.GetComponent<BulletCountScript> ().bulletType = item;
				}
				ItemPics [i].texture =  Items [item];
				if (item == 3) {
					hasSilencer = true;
				}
				if (item == 2) {
					hasScope = true;
				}
				break;
			}
		}
	}
	public GameObject blinker,GameEndMenu,GamePauseMenu;
	/// <summary>
	/// Adds a blinker effect under this object unless an "EditorOnly"-tagged object is present.
	/// </summary>
	public void FullBlinker(){
		if (!GameObject.FindGameObjectWithTag ("EditorOnly")) {
			GameObject Blinker = Instantiate (blinker, transform.position, Quaternion.identity);
			Blinker.transform.parent = transform;
			Blinker.transform.localPosition = Vector3.zero;
			Blinker.transform.localEulerAngles = Vector3.zero;
			Blinker.transform.localScale = new Vector3 (1, 1, 1);
		}
	}
	/// <summary>
	/// Maps ammo codes to pools: 4 is AR, 5 SMG, 6 SR, 7 PS and 8 SG, each gaining GrabbedAmmo.
	/// </summary>
	void bulletCheck(int id){
		if(id == 4){
			myPlayerBehav.ARAmmo += GrabbedAmmo;
		}
		if(id == 5){
			myPlayerBehav.SMGAmmo+= GrabbedAmmo;
		}
		if(id == 6){
			myPlayerBehav.SRAmmo += GrabbedAmmo;
		}
		if(id == 7){
			myPlayerBehav.PSAmmo += GrabbedAmmo;
		}
		if(id == 8){
			myPlayerBehav.SGAmmo += GrabbedAmmo;
		}
	}
	[PunRPC]
	void itemdroprpc(int itemNo,Vector3 pos){
		PhotonNetwork.InstantiateSceneObject (ItemList [itemNo].name, pos, Quaternion.identity, 0, null);
	}
	[PunRPC]
	void bulletdroprpc(int itemNo,Vector3 pos,int count){
		GameObject g = PhotonNetwork.InstantiateSceneObject (ItemList [itemNo].name, pos, Quaternion.identity, 0, null);
		g.GetComponent<ItemGround> ().BulletCount = count;
		g.GetComponent<ItemGround> ().BulletFix (count);
	}
	/// <summary>
	/// Codes below 4 are dropped by code. For ammo, the pool is split evenly across slots holding
	/// the same code, and one share is dropped and subtracted. Example: ARAmmo 90 in two AR slots
	/// drops 45 and keeps 45.
	/// </summary>
	public void DropItem(int dropid){
		if (Bag [dropid] < 4) {
			photonView.RPC ("itemdroprpc", PhotonTargets.MasterClient, Bag [dropid], myManController.transform.position);
		} else {
			int Count=0;
			float FindMatchedBullet=0;
			for(int a=0;a<Bag.Length;a++){
				if(Bag[a]==Bag[dropid]){
					FindMatchedBullet++;
				}
			}
			if(Bag[dropid]==4){
				Count=Mathf.FloorToInt(myPlayerBehav.ARAmmo *1f / FindMatchedBullet);
				myPlayerBehav.ARAmmo -=Mathf.FloorToInt(myPlayerBehav.ARAmmo * 1f /FindMatchedBullet);
				Destroy (GameObject.Find ("BulletCountSlot" + dropid.ToString ()));
					}
			if (Bag [dropid] == 5) {
				Count=Mathf.FloorToInt(myPlayerBehav.SMGAmmo *1f / FindMatchedBullet);
				myPlayerBehav.SMGAmmo -=Mathf.FloorToInt(myPlayerBehav.SMGAmmo * 1f /FindMatchedBullet);
				Destroy (GameObject.Find ("BulletCountSlot" + dropid.ToString ()));
			}
			if(Bag[dropid]==6){
				Count=Mathf.FloorToInt(myPlayerBehav.SRAmmo *1f /FindMatchedBullet);
				myPlayerBehav.SRAmmo -=Mathf.FloorToInt(myPlayerBehav.SRAmmo * 1f /FindMatchedBullet);
				Destroy (GameObject.Find ("BulletCountSlot" + dropid.ToString ()));
			}
			if (Bag [dropid] == 7) {
				Count=Mathf.FloorToInt(myPlayerBehav.PSAmmo *1f / FindMatchedBullet);
				myPlayerBehav.PSAmmo -=Mathf.FloorToInt(myPlayerBehav.PSAmmo * 1f / FindMatchedBullet);
				Destroy (GameObject.Find ("BulletCountSlot" + dropid.ToString ()));
			}
			if (Bag [dropid] == 8) {
				Count=Mathf.FloorToInt(myPlayerBehav.SGAmmo *1f /FindMatchedBullet);
				myPlayerBehav.SGAmmo -=Mathf.FloorToInt(myPlayerBehav.SGAmmo * 1f / FindMatchedBullet);
				Destroy (GameObject.Find ("BulletCountSlot" + dropid.ToString ()));
			}
				photonView.RPC ("bulletdroprpc", PhotonTargets.MasterClient, Bag [dropid], myManController.transform.position,Count);
		}
		// The slot is freed on every path and its icon reset to the empty texture.
		Bag[dropid] = -1;
		ItemPics[dropid].texture = nllTexture;
		// Recomputes scope and silencer from what remains. Each loop writes false until it finds a
		// match, then stops on true.
		for (int i = 0; i < Bag.Length; i++) {
			if (Bag [i] == 3) {
				hasSilencer = true;
				break;
			} else {
				hasSilencer = false;
			}
		}
		for (int i = 0; i < Bag.Length; i++) {
			if (Bag [i] == 2) {
				hasScope = true;
				break;
			} else {
				hasScope = false;
			}
		}
	}
	/// <summary>
	/// Any use in progress is cancelled first. A kit (0) only starts when life is below 75 and
	/// takes 4 s, pills (1) take 2 s, and a mine (16) is placed at once and removed from the bag.
	/// </summary>
	public void UseItem(int UseId){
		cancelHealth ();
		cancelPills ();
		if (Bag [UseId] == 0) {
			if (myPlayerBehav.life < 75) {
			UsingHealthCare = true;
			ScreenCount=0;
			ScreenStarter=4;
			// Started by name so that cancelHealth's StopCoroutine("HealthCount") can stop it.
			StartCoroutine ("HealthCount", UseId);
				}
		}
		if (Bag [UseId] == 1) {
			UsingPills = true;
			ScreenCount=0;
			ScreenStarter=2;
			StartCoroutine ("PillCount", UseId);
		}
		//planting(leftmine)
		if (Bag [UseId] == 16) {
			photonView.RPC ("LeftMine", PhotonTargets.MasterClient, myPlayerBehav.GetComponent<PhotonView> ().viewID,myManController.transform.position);
			Bag[UseId] = -1;
			ItemPics[UseId].texture = nllTexture;
		}
	}
	[PunRPC]
	void LeftMine(int ID, Vector3 Pos){
		GameObject Leftmine = PhotonNetwork.InstantiateSceneObject (ItemList [17].name, Pos, Quaternion.identity, 0, null);
		Leftmine.GetComponent<MineScript> ().OwnerID = ID;
	}
	void cancelPills(){
		StopCoroutine ("PillCount");
		HealthExpectBar.fillAmount = 0;
		CounterImage.fillAmount = 0;
		UsingPills = false;
	}
	/// <summary>
	/// Called every 3 s after a 1 s delay, it heals 5*(pillCounter/60). A full 60 s gives 5 per
	/// tick and 30 s gives 2.5. The guard checks life before adding.
	/// </summary>
	void PillMe(){
		if (myPlayerBehav.life <= 100) {
			myPlayerBehav.life = myPlayerBehav.life + (5*(pillCounter/60f));
		}
	}
	/// <summary>
	/// If still active after 2 s, the pill is used up and 30 s are added to the effect, capped at
	/// 60; for example 45 becomes 60. PillMe is restarted so only one repeat runs.
	/// </summary>
	IEnumerator PillCount(int UseId){
		yield return new WaitForSeconds (2f);
		if (UsingPills) {
			CounterImage.fillAmount = 0;
			Bag [UseId] = -1;
			ItemPics [UseId].texture = nllTexture;
			if (pillCounter+30f < 60f) {
				pillCounter += 30f;
			} else {
				pillCounter = 60f;
			}
			PillEffect = true;
			CancelInvoke ("PillMe");
			InvokeRepeating ("PillMe",1,3);
			UsingPills = false;
		}
	}
	public void cancelHealth(){
		StopCoroutine ("HealthCount");
		HealthExpectBar.fillAmount = 0;
		CounterImage.fillAmount = 0;
		UsingHealthCare = false;
	}
	/// <summary>
	/// The expectation bar previews the result straight away. After 4 s without cancellation, life
	/// gains 40 capped at 85: 30 becomes 70 and 60 becomes 85.
	/// </summary>
	IEnumerator HealthCount(int UseId){
		if(myPlayerBehav.life+40f <= 85f)
			HealthExpectBar.fillAmount = (myPlayerBehav.life + 40)/100f;
		else{
			HealthExpectBar.fillAmount = .85f;
		}
		yield return new WaitForSeconds (4f);
		if (UsingHealthCare) {
			CounterImage.fillAmount = 0;
			if (myPlayerBehav.life + 40f <= 85f) {
				myPlayerBehav.life = myPlayerBehav.life + 40f;
			} else {
				myPlayerBehav.life = 85;
			}
			Bag [UseId] = -1;
			HealthExpectBar.fillAmount = 0;
			CounterImage.fillAmount = 0;
			ItemPics [UseId].texture = nllTexture;
			UsingHealthCare = false;
		}
	}
	/// <summary>
	/// Shows the doubled total and deposits PointTotal a second time, on top of GiveScore's
	/// deposit.
	/// </summary>
	public void RewardedPoint(){
		TotalPointText.text =Mathf.FloorToInt( PointTotal * 2).ToString();
		TotalPointText.color = Color.green;
		PlayerPrefs.SetInt ("rpdepot", PlayerPrefs.GetInt ("rpdepot") + Mathf.FloorToInt (PointTotal));
	}
	/// <summary>
	/// Deposits the points and picks a win message when no "Enemy" remains, otherwise a near-win
	/// message. With "ADS" set to 2, the reward is granted at once and its button hidden.
	/// </summary>
	void GiveScore(){
		PlayerPrefs.SetInt ("rpdepot", PlayerPrefs.GetInt ("rpdepot") + Mathf.FloorToInt (PointTotal));
		EndMsg.text = (GameObject.FindGameObjectsWithTag ("Enemy").Length == 0) ? winmsgs[Random.Range(0,winmsgs.Length)] : almstmsg[Random.Range(0,almstmsg.Length)];
		if (PlayerPrefs.GetInt ("ADS") == 2) {
			RewardedPoint ();
			GetComponent<RewardedAds> ().MultipleButton.SetActive (false);
		}
	}
	/// <summary>
	/// Rank is remaining enemies plus one. RankPoint is 20*StartPlayerCount/(enemies+1), the
	/// multiplier is 2 with no enemies and otherwise 1 - enemies/StartPlayerCount, and kills are
	/// worth 50 each. Example: 10 starters, 4 left, 2 kills, 150 damage gives #5, 40 rank, 100
	/// kill, ×0.6, total 174.
	/// </summary>
	public void PlayerDead(){
		QueryText.text = "#" + (GameObject.FindGameObjectsWithTag ("Enemy").Length+1).ToString ();
		HitScore.text = Mathf.FloorToInt (dmgTotal).ToString ();
		KillScore.text = (KillCount*50).ToString();
		RankScore.text = Mathf.FloorToInt (20 / ((1 + GameObject.FindGameObjectsWithTag ("Enemy").Length*1f) / StartPlayerCount)).ToString ();
		RankPoint = 20 / ((1 + GameObject.FindGameObjectsWithTag ("Enemy").Length*1f)/StartPlayerCount);
		KillPoint = KillCount * 50;
		queryMultipler =(GameObject.FindGameObjectsWithTag ("Enemy").Length == 0)? 2 : (1 - GameObject.FindGameObjectsWithTag ("Enemy").Length*1f / StartPlayerCount);
		PointTotal = queryMultipler*(KillPoint+RankPoint+dmgTotal);
		TotalPointText.text = Mathf.FloorToInt (PointTotal).ToString();
		GiveScore ();
		//gameOverMenu
		GameEndMenu.SetActive(true);
		// After the end menu opens, both weapons, every bag item and any bag are sent to the
		// master client for respawning.
		if (Item1Has) {
			DropWeapon (IT1no);
		}
		if (Item2Has) {
			DropWeapon (IT2no);
		}
		for (int i = 0; i < Bag.Length; i++) {
			if (Bag [i] != -1) {
				DropItem (i);
			}
		}
		if (myManController.Bagged) {
			photonView.RPC ("DropBags", PhotonTargets.MasterClient, myManController.transform.position);
		}
	}
	[PunRPC]
	void DropBags(Vector3 Pos){
		PhotonNetwork.InstantiateSceneObject (ItemList[9].name, Pos+Vector3.up*2, Quaternion.identity, 0, null);
	}
	bool paused;
	/// <summary>
	/// Toggles the pause menu.
	/// </summary>
	public void ResumePause(){
		if (paused) {
			GamePauseMenu.SetActive (false);
		} else {
			GamePauseMenu.SetActive (true);
		}
		paused = !paused;
	}
	/// <summary>
	/// Sets "qt" to 1. Unless "ADS" is 2, a loaded interstitial is shown and the disconnect waits 3
	/// s in RekTimer; otherwise the client disconnects at once.
	/// </summary>
	public void ReturnMainMenu(){
		PlayerPrefs.SetInt ("qt", 1);
		if (PlayerPrefs.GetInt ("ADS") != 2) {
			if (GetComponent<ReklamInterstitial> ().Loaded) {
				GameObject.Find ("MyGameCanvas").GetComponent<ControlObject> ().GetComponent<ReklamInterstitial> ().Show ();
				StartCoroutine (RekTimer ());
			} else {
				PhotonNetwork.Disconnect();
			}
		} else {
			PhotonNetwork.Disconnect();
		}
	}
	IEnumerator RekTimer(){
		yield return new WaitForSeconds (3f);
		PhotonNetwork.Disconnect();
	}
	#region TouchMappings
	/// <summary>
	/// Maps the move joystick to the player. Running forces forward input to 1, and an open
	/// inventory zeroes both axes.
	/// </summary>
	public void Walker(Vector2 Values){
		if(myPlayerBehav){
			if(!Invent){
				myPlayerBehav.xAxis = Values.x;
				if (!running) {
					myPlayerBehav.yAxis = Values.y;
				}
				else{
					myPlayerBehav.yAxis = 1;
				}
			}else{
				myPlayerBehav.xAxis= 0;
				myPlayerBehav.yAxis= 0;
			}
		}
	}
	public Transform CamLockIcon;
	/// <summary>
	/// Toggles auto-aim: white icons when off, and green with a red child when on.
	/// </summary>
	public void CameLocker(){
		myPlayerBehav.cameraBehaviour.autoAim = !myPlayerBehav.cameraBehaviour.autoAim;
		if (!myPlayerBehav.cameraBehaviour.autoAim) {
			CamLockIcon.gameObject.GetComponent<RawImage> ().color = Color.white;
			CamLockIcon.GetChild (0).gameObject.GetComponent<RawImage> ().color = Color.white;
		} else {
			CamLockIcon.gameObject.GetComponent<RawImage> ().color = Color.green;
			CamLockIcon.GetChild (0).gameObject.GetComponent<RawImage> ().color = Color.red;
		}
	}
	/// <summary>
	/// Passes camera look input to the controller once it has been found.
	/// </summary>
	public void Looker(Vector2 Values){
		if (myManController) {
			myManController.camxAxis = Values.x;
			myManController.camyAxis = Values.y;
		}
	}
	#endregion
	public Transform BloodBox;
	public GameObject[] Bloods;
	/// <summary>
	/// Spawns a random blood splat under BloodBox and plays a random flesh-hit clip.
	/// </summary>
	public void GetDamege(){
		GameObject Blood = Instantiate (Bloods [Random.Range (0, Bloods.Length)], BloodBox.position, Quaternion.identity);
		Blood.transform.parent = BloodBox;
		GetComponent<AudioSource> ().PlayOneShot (mysoundsource.FleshHit [Random.Range (0, mysoundsource.FleshHit.Length)]);
	}
	WeaponTaker mysoundsource;
	/// <summary>
	/// A vest with any life left is dropped before the new one is shown and passed to the
	/// controller.
	/// </summary>
	public void WearVest(int Level,float live){

		if (myPlayerBehav.VestMultipler > 0 && myPlayerBehav.VestLive > 0) {
			DropVest ();
		}
		VestIcon.transform.localScale = new Vector3 (1, 1, 1);
		VestIcon.texture = Vests [Level];
		myManController.WearVest (Level,live);
	}
	/// <summary>
	/// Clears vest life and multiplier and hides its icon.
	/// </summary>
	public void BreakVest(){
		myPlayerBehav.VestLive = 0;
		VestLive.fillAmount = 0;
		myPlayerBehav.VestMultipler = 0;
		VestIcon.transform.localScale = Vector3.zero;
	}
	public void DropVest(){
		// The RPC goes first so that the current life and multiplier are captured before BreakVest
		// zeroes them.
		photonView.RPC("dropVestRPC",PhotonTargets.MasterClient,myPlayerBehav.VestLive,myPlayerBehav.VestMultipler,myManController.transform.position);
		BreakVest ();
	}
	[PunRPC]
	void dropVestRPC(float live,float VestMult,Vector3 pos){
		// The prefab index is 9 plus the floored multiplier, and the remaining life is passed to
		// the ground item.
		GameObject g = PhotonNetwork.InstantiateSceneObject (ItemList [9+Mathf.FloorToInt(VestMult)].name, pos, Quaternion.identity, 0, null);
		g.GetComponent<ItemGround> ().HelmetLiver(live);
	}
	/// <summary>
	/// Same flow as WearVest, for helmets.
	/// </summary>
	public void WearHelmet(int Level,float live){
		if (myPlayerBehav.HelmetMultipler > 0 && myPlayerBehav.HelmetLive > 0) {
			DropHelmet ();
		}
		HelmetIcon.transform.localScale = new Vector3 (1, 1, 1);
		HelmetIcon.texture = Helmets[Level];
		myManController.WearHelmet (Level,live);
	}
	/// <summary>
	/// Like BreakVest, and it also tells the controller to remove the helmet.
	/// </summary>
	public void BreakHelmet(){
		myPlayerBehav.HelmetLive = 0;
		helmetLive.fillAmount = 0;
		myPlayerBehav.HelmetMultipler = 0;
		HelmetIcon.transform.localScale =Vector3.zero;
		myManController.HelmetOff ();
	}
	public void DropHelmet(){
		photonView.RPC("drophelmetRPC",PhotonTargets.MasterClient,myPlayerBehav.HelmetLive,myPlayerBehav.HelmetMultipler,myManController.transform.position);
		BreakHelmet ();
	}
	[PunRPC]
	void drophelmetRPC(float live,float multip,Vector3 pos){
		// The helmet prefab index is 12 plus the floored multiplier.
		GameObject g = PhotonNetwork.InstantiateSceneObject (ItemList[12+Mathf.FloorToInt(multip)].name, pos, Quaternion.identity, 0, null);
		g.GetComponent<ItemGround> ().HelmetLiver(live);
	}
	/// <summary>
	/// The owner writes LeftTime and receivers read it back, so the single write and single read
	/// must stay in step.
	/// </summary>
	void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info){
		if (stream.isWriting) {
			stream.SendNext (LeftTime);
		}else{
			LeftTime = (float)stream.ReceiveNext();
		}
	}
}
