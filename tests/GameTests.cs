/*
 * Tests of a match scene. Each opens the match with Play.Game, calls ControlObject's handlers
 * directly as the on-screen buttons would, and advances scene time with Scenes.Run. They then
 * check its fields, its widgets, the objects the match spawns and the state of the Photon room.
 * Spawned copies are found by Unity's "(Clone)" name suffix, and Play.Game(1) gives a duo match.
 * Seconds passed to Scenes.Run add up, so thresholds are reached as sums: 0.2 + 41 + 19 passes the
 * 60 s countdown in SoloMatchStart.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameTests
{
	/// <summary>
	/// Gives the ItemGround of every spawned copy of an item, including loot and anything dropped.
	/// </summary>
	static ItemGround[] Ground(string item) => Play.Named(item + "(Clone)").Select(g => g.GetComponent<ItemGround>()).ToArray();

	[Fact]
	public void SoloMatchStart()
	{
		ControlObject co = Play.Game();
		// The field is cleared so the following check shows the match fills it in again at start.
		co.myPlayerBehav = null;
		Scenes.Run(.2f);
		Assert.Empty(Application.Errors);
		Assert.NotNull(co.myPlayerBehav);
		Assert.NotNull(GameObject.FindGameObjectWithTag("Chopper"));
		// After 0.2 s the countdown reads 59, so a solo match starts counting from 60.
		Assert.Equal("Game Starts in 59", co.InfoText.text);
		Assert.Equal("1", co.Alives.text);
		Scenes.Run(41);
		// About 41 s in, the room is hidden from random joins and its "Aim" property becomes "3".
		Assert.False(PhotonNetwork.room.IsVisible);
		Assert.Equal("3", PhotonNetwork.room.options.customRoomProperties["Aim"]);
		Assert.Equal(1, co.StartPlayerCount);
		Scenes.Run(19);
		Assert.True(co.myManController.InPlane);
		Assert.Null(GameObject.Find("StartAreaFields"));
		// The alive count follows objects tagged Enemy: one more such object raises it from 1 to
		// 2.
		GameObject.Find("ChopperPos").tag = "Enemy";
		Scenes.Run(.1f);
		Assert.Equal("2", co.Alives.text);
	}

	[Fact]
	public void DuoWaitsForThePartner()
	{
		ControlObject co = Play.Game(1);
		Scenes.Run(3);
		// Alone in a duo room, the countdown holds at 90 and no chopper spawns.
		Assert.Equal(90, co.LeftTime);
		Assert.Null(GameObject.FindGameObjectWithTag("Chopper"));
		PhotonNetwork.room.players.Add(new PhotonPlayer());
		Scenes.Run(1.1f);
		Assert.Equal(1, co.DuoCount);
		Assert.NotNull(GameObject.FindGameObjectWithTag("Chopper"));
		// Once a second player is in the room, the chopper spawns and the countdown leaves 90.
		Assert.StartsWith("Game Starts in 8", co.InfoText.text);
	}

	[Theory]
	[InlineData(0, "5")]
	[InlineData(1, "4")]
	public void Loot(int map, string aim)
	{
		Play.Game(0, map);
		Scenes.Run(3);
		Assert.Equal(new[] { 4, 3, 3 }, new[] { "AR", "Pistol", "SMG" }.Select(w => Play.Named(w + "(Clone)").Length));
		// Items 4, 7 and 5 lie on the ground in the same counts as the AR, Pistol and SMG copies:
		// 4, 3 and 3.
		Assert.Equal(new[] { 4, 3, 3 }, new[] { 4, 7, 5 }.Select(i => Ground("Item" + i).Length));
		Assert.Equal(new[] { 2, 2, 1, 1, 1, 1, 1, 1 }, new[] { 0, 1, 2, 3, 9, 10, 13, 16 }.Select(i => Ground("Item" + i).Length));
		Assert.Single(Play.Named("Car(Clone)"));
		Assert.Equal(21, GameObject.FindGameObjectsWithTag("Finish").Length);
		Assert.True(PhotonNetwork.room.IsOpen && PhotonNetwork.room.IsVisible);
		// Before the match starts the room stays open and visible, and its "Aim" depends on the
		// map: "5" for map 0 and "4" for map 1.
		Assert.Equal(aim, PhotonNetwork.room.options.customRoomProperties["Aim"]);
	}

	[Fact]
	public void TestMatch()
	{
		ControlObject co = Play.Game();
		co.needplayer = 1;
		float left = co.LeftTime;
		Scenes.Run(60.1f);
		Assert.True(co.TestButton.gameObject.activeSelf);
		// With a player still needed, the countdown stays where it was, and after 60 s a button
		// offering a test match appears.
		Assert.Equal(left, co.LeftTime);
		co.NoThanks();
		Assert.False(co.TestButton.gameObject.activeSelf);
		co.StartTest();
		// Starting the test match clears the players needed, and 10 s later the player is in the
		// plane.
		Assert.Equal(0, co.needplayer);
		Scenes.Run(10.1f);
		Assert.True(co.myManController.InPlane);
		co.CloseAnotherMenu();
		Assert.False(co.FoundAnotherRoomMenu.gameObject.activeSelf);
	}

	[Fact]
	public void WeaponSlots()
	{
		ControlObject co = Play.Game();
		co.GrabWeapon(0);
		Assert.Equal((true, 0, 1), (co.Item1Has, co.IT1no, co.SelectedWeaponSlot));
		Assert.Equal("AR", co.myPlayerBehav.currentWeapon.name);
		co.GrabWeapon(1);
		// The second grab fills slot 2, and the draggable item in that slot carries the slot
		// number 2 in WeaponNo.
		Assert.Equal((true, 1, 2), (co.Item2Has, co.IT2no, co.GrabList[1].GetChild(0).GetComponent<DropDragWeapon>().WeaponNo));
		int onGround = Play.Named("AR(Clone)").Length;
		// With both slots full, the grab replaces slot 1 and drops its AR, so the ground holds one
		// AR more.
		co.GrabWeapon(2);
		Assert.Equal(2, co.IT1no);
		Assert.Equal(onGround + 1, Play.Named("AR(Clone)").Length);
		co.SwitchWeapon(1);
		Assert.Equal(2, co.SelectedWeaponSlot);
		Assert.Equal(Color.green, co.It2.GetComponent<RawImage>().color);
		// After switching to slot 2, the grab replaces slot 2 instead. Dropping both slots then
		// adds the AR now in slot 2, for a total of onGround + 2.
		co.GrabWeapon(0);
		Assert.Equal((2, 0), (co.IT1no, co.IT2no));
		co.DropButton(1);
		co.DropButton(2);
		Assert.False(co.Item1Has || co.Item2Has);
		Assert.Equal(onGround + 2, Play.Named("AR(Clone)").Length);
	}

	[Fact]
	public void Bag()
	{
		ControlObject co = Play.Game();
		co.GrabbedAmmo = 30;
		co.GrabItem(4);
		Scenes.Run(.1f);
		Assert.Equal(30, co.myPlayerBehav.ARAmmo);
		Assert.Equal("30", GameObject.Find("BulletCountSlot0").GetComponent<Text>().text);
		co.GrabItem(2);
		co.GrabItem(3);
		Assert.True(co.hasScope && co.hasSilencer);
		// Three items without a bag leave no free slot, and the bag raises the slot count to 6.
		Assert.False(co.HasSlot());
		co.GrabBag();
		Assert.Equal(6, co.Bag.Length);
		Assert.True(co.HasSlot());
		co.GrabItem(4);
		co.GrabItem(4);
		co.DropItem(0);
		// Three AR ammo grabs of 30 give 90, and dropping one leaves 60. The dropped pack lies on
		// the ground with 30 bullets.
		Assert.Equal(60, co.myPlayerBehav.ARAmmo);
		Assert.Contains(Ground("Item4"), g => g.BulletCount == 30);
		Assert.Null(GameObject.Find("BulletCountSlot0"));
		co.DropItem(1);
		Assert.False(co.hasScope);
		// Dropping slot 1 takes away the scope grabbed second, so slots do not shift after slot 0
		// is dropped. Exactly one Item2 copy lies at z 0.
		Assert.Single(Ground("Item2"), g => g.transform.position.z == 0);
	}

	[Fact]
	public void MedkitAndPillsCancelledByWalking()
	{
		ControlObject co = Play.Game();
		co.myPlayerBehav.life = 50;
		co.GrabItem(0);
		co.UseItem(0);
		co.Walker(new Vector2(1, 0));
		Scenes.Run(4.1f);
		// Walking during the 4 s medkit use cancels it, and life stays at 50.
		Assert.Equal(50, co.myPlayerBehav.life);
		co.Walker(Vector2.zero);
		co.UseItem(0);
		Scenes.Run(4.1f);
		// Standing still, 50 + 40 would be 90, which the medkit caps at 85.
		Assert.Equal(85, co.myPlayerBehav.life);
		co.GrabItem(1);
		co.UseItem(0);
		co.Walker(new Vector2(1, 0));
		Scenes.Run(6.1f);
		Assert.Equal(85, co.myPlayerBehav.life);
		co.Walker(Vector2.zero);
		co.UseItem(0);
		Scenes.Run(6.1f);
		Assert.True(co.myPlayerBehav.life > 85);
		// Used again, a pill waits anew; a pill on top of another heals once every 3 s.
		co.myPlayerBehav.life = 20;
		co.GrabItem(1);
		co.UseItem(0);
		Scenes.Run(1);
		co.UseItem(0);
		Scenes.Run(1.5f);
		Assert.Equal(1, co.Bag[0]);
		Scenes.Run(1);
		// Life is sampled here and compared 3 s later. The gain must fall between 0.1 and 5.
		float life = co.myPlayerBehav.life;
		Scenes.Run(3);
		Assert.InRange(co.myPlayerBehav.life - life, .1f, 5);
	}

	// A medkit heals 40 up to 85, and only under 75.
	[Fact]
	public void MedkitLimits()
	{
		ControlObject co = Play.Game();
		co.myPlayerBehav.life = 30;
		co.GrabItem(0);
		co.UseItem(0);
		Scenes.Run(4.1f);
		Assert.Equal(70, co.myPlayerBehav.life);
		co.myPlayerBehav.life = 80;
		co.GrabItem(0);
		co.UseItem(0);
		Scenes.Run(4.1f);
		Assert.Equal(80, co.myPlayerBehav.life);
		// Bag entries hold item numbers, with -1 for an empty slot as the mine test shows. So 0
		// here means the medkit was not used at 80 life.
		Assert.Equal(0, co.Bag[0]);
	}

	[Fact]
	public void Mine()
	{
		ControlObject co = Play.Game();
		co.GrabItem(16);
		co.UseItem(0);
		Assert.Equal(-1, co.Bag[0]);
		// The placed mine records the player's PhotonView viewID as its owner.
		Assert.Equal(co.myPlayerBehav.GetComponent<PhotonView>().viewID, Play.Named("Item17(Clone)").Single().GetComponent<MineScript>().OwnerID);
	}

	[Fact]
	public void Armour()
	{
		ControlObject co = Play.Game();
		co.WearVest(1, 100);
		co.WearHelmet(1, 50);
		Scenes.Run(.1f);
		Assert.Equal((co.Vests[1], co.Helmets[1]), (co.VestIcon.texture, co.HelmetIcon.texture));
		// Vest and helmet strengths of 100 and 50 show as fills of 0 and 0.5.
		Assert.Equal((0f, .5f), (co.VestLive.fillAmount, co.helmetLive.fillAmount));
		Assert.True(co.myManController.Helmet.activeSelf);
		co.WearVest(2, 60);
		co.WearHelmet(3, 80);
		// Putting on new armour drops the old pieces as Item10 and Item13, which keep the
		// strengths they were worn with. The multipliers then equal the new levels, 2 and 3.
		Assert.Equal(100, Ground("Item10").Single().Live);
		Assert.Equal(50, Ground("Item13").Single().Live);
		Assert.Equal((2f, 3f), (co.myPlayerBehav.VestMultipler, co.myPlayerBehav.HelmetMultipler));
		co.BreakVest();
		co.BreakHelmet();
		Assert.Equal((0f, 0f), (co.myPlayerBehav.VestMultipler, co.myPlayerBehav.HelmetMultipler));
		Assert.Equal(Vector3.zero, co.VestIcon.transform.localScale);
		Assert.False(co.myManController.Helmet.activeSelf);
	}

	[Fact]
	public void Controls()
	{
		ControlObject co = Play.Game();
		Controller man = co.myManController;
		PlayerBehaviour me = co.myPlayerBehav;
		co.Walker(new Vector2(0, 1));
		Scenes.Run(1);
		// Walking at full stick straight ahead for 1 s moves the player about 4 units along z,
		// checked to one decimal.
		Assert.Equal(4, man.transform.position.z, 1);
		co.Run();
		co.Walker(new Vector2(0, .2f));
		// While running, even a 0.2 stick gives full forward input.
		Assert.Equal(1, me.yAxis);
		co.Walker(Vector2.zero);
		co.touchCtrl.GetZone(0).HostPress(Vector2.zero);
		co.touchCtrl.GetZone(0).HostMove(new Vector2(10, 0));
		Scenes.Run(.1f);
		co.touchCtrl.GetZone(0).HostRelease();
		// A 10-unit horizontal drag on touch zone 0 turns the player 10 degrees.
		Assert.Equal(10, man.transform.eulerAngles.y);
		co.Jump();
		Scenes.Run(.1f);
		Assert.True(man.transform.position.y > 0);
		co.Crouch();
		co.Prone();
		Scenes.Run(.2f);
		Assert.Equal(co.Crouchers[1], co.Croucht.texture);
		Assert.True(man.Proned);
		co.GrabWeapon(0);
		co.GrabItem(2);
		co.AimOnWeapon();
		Assert.Equal(25, me.cam.GetComponent<Camera>().fieldOfView);
		co.AimOnWeapon();
		Assert.Equal(75, me.cam.GetComponent<Camera>().fieldOfView);
		me.ARAmmo = 50;
		co.Reload();
		co.StartShooting();
		Scenes.Run(.5f);
		co.StopShooting();
		Scenes.Run(.5f);
		// With 50 rounds in reserve, reloading and half a second of fire leave 25 in the magazine
		// and 20 in reserve.
		Assert.Equal((25, 20), (me.currentWeapon.Magazine, me.ARAmmo));
		co.Equiping();
		Scenes.Run(.1f);
		Assert.False(me.equippedWeapon);
		co.CameLocker();
		Assert.True(me.cameraBehaviour.autoAim);
		man.Car = GameObject.Find("CarSlot0").transform;
		man.transform.parent = man.Car;
		co.GetOutOfCar();
		Assert.Null(man.transform.parent);
		man.GoToPlane();
		co.JumpFromPlane();
		Assert.False(man.InPlane);
		co.StartDancing();
		Assert.True(man.GetComponent<DanceAnimator>().Dancing);
	}

	[Fact]
	public void KillsAndDamage()
	{
		ControlObject co = Play.Game();
		PlayerPrefs.SetString("NickName", "Ana");
		co.GrabWeapon(0);
		co.GotKill("Bea");
		Assert.Equal("1 kill", co.KillOnScreen.text);
		co.GotKill("Cid");
		Assert.Equal(("2", "2 kills"), (co.Kills.text, co.KillOnScreen.text));
		Assert.Equal("Ana killed Cid with AR", co.KillInfoTxt.text);
		Scenes.Run(10.1f);
		// The kill counter and the kill message clear after about 10 s.
		Assert.Equal("", co.KillOnScreen.text + co.KillInfoTxt.text);
		co.HitPoint(10);
		co.HitPoint(5.5f);
		// Hit points add up: 10 + 5.5 = 15.5.
		Assert.Equal(15.5f, co.dmgTotal);
		co.GetDamege();
		Assert.Equal(1, co.BloodBox.childCount);
		Assert.Contains(co.GetComponent<AudioSource>().clip, GameObject.Find("Gameengine").GetComponent<WeaponTaker>().FleshHit);
		co.FullBlinker();
		Assert.Single(Play.Named("Blinker(Clone)"));
		new GameObject("EditorOnly") { tag = "EditorOnly" };
		co.FullBlinker();
		// While an object tagged EditorOnly exists, FullBlinker spawns no new blinker.
		Assert.Single(Play.Named("Blinker(Clone)"));
	}

	[Fact]
	public void GameOver()
	{
		ControlObject co = Play.Game();
		Scenes.Run(.1f);
		new GameObject("Enemy1") { tag = "Enemy" };
		new GameObject("Enemy2") { tag = "Enemy" };
		co.StartPlayerCount = 4;
		co.GrabWeapon(0);
		co.GrabItem(0);
		co.GrabBag();
		co.HitPoint(10);
		int onGround = Play.Named("AR(Clone)").Length;
		co.PlayerDead();
		// The rank is #3 with two Enemy objects still alive. The 18 total points are also stored
		// in rpdepot.
		Assert.Equal(("#3", "10", "0", "26", "18"), (co.QueryText.text, co.HitScore.text, co.KillScore.text, co.RankScore.text, co.TotalPointText.text));
		Assert.Contains(co.EndMsg.text, co.almstmsg);
		Assert.Equal(18, PlayerPrefs.GetInt("rpdepot"));
		// On death the weapon, the medkit (Item0) and the bag (Item9) are dropped on the ground.
		Assert.Equal(onGround + 1, Play.Named("AR(Clone)").Length);
		Assert.Single(Ground("Item0"));
		Assert.Single(Ground("Item9"));
		co.GetComponent<RewardedAds>().ShowRewardedAd();
		// The rewarded ad doubles the total from 18 to 36, stores it and hides its button.
		Assert.Equal("36", co.TotalPointText.text);
		Assert.False(co.MultipleButton.activeSelf);
		Assert.Equal(36, PlayerPrefs.GetInt("rpdepot"));

		co = Play.Game();
		PlayerPrefs.SetInt("ADS", 2);
		co.StartPlayerCount = 1;
		co.PlayerDead();
		Assert.Contains(co.EndMsg.text, co.winmsgs);
		// With StartPlayerCount 1, dying counts as a win and gives 80 points. With ADS set to 2
		// the multiply button stays hidden.
		Assert.Equal("80", co.TotalPointText.text);
		Assert.False(co.MultipleButton.activeSelf);
	}

	[Fact]
	public void Menus()
	{
		ControlObject co = Play.Game();
		co.MapFocuser();
		Assert.True(co.BigMap.activeSelf);
		co.MapFocuser();
		Assert.False(co.BigMap.activeSelf);
		co.Inventory();
		Assert.Equal(new Vector3(1, 1, 1), co.InventoryLayer.localScale);
		co.Walker(new Vector2(0, 1));
		// While the inventory is open, walking input is ignored.
		Assert.Equal(0, co.myPlayerBehav.yAxis);
		co.ResumePause();
		Assert.True(co.GamePauseMenu.activeSelf);
		co.ResumePause();
		Assert.False(co.GamePauseMenu.activeSelf);
		co.ReturnMainMenu();
		Scenes.Run(.2f);
		Assert.NotNull(GameObject.Find("Menu"));

		co = Play.Game();
		co.GetComponent<ReklamInterstitial>().Loaded = true;
		co.ReturnMainMenu();
		Assert.False(co.GetComponent<ReklamInterstitial>().Loaded);
		// With an interstitial loaded, leaving uses it up and keeps the room for at least 2.5 s.
		// The menu is open a second later.
		Scenes.Run(2.5f);
		Assert.NotNull(PhotonNetwork.room);
		Scenes.Run(1);
		Assert.NotNull(GameObject.Find("Menu"));
	}

	[Fact]
	public void CountdownSyncAndFocus()
	{
		ControlObject co = Play.Game();
		Scenes.Run(5);
		ControlObject copy = Object.Instantiate(co.gameObject, Vector3.zero, Quaternion.identity).GetComponent<ControlObject>();
		co.GetComponent<PhotonView>().HostSerializeTo(copy.GetComponent<PhotonView>());
		// HostSerializeTo writes the match's state and reads it into the copy, so both hold the
		// same countdown, which has dropped below 60.
		Assert.Equal(co.LeftTime, copy.LeftTime);
		Assert.True(co.LeftTime < 60);

		co = Play.Game();
		co.LeftTime = 0;
		Application.SendFocus(false);
		Assert.NotNull(PhotonNetwork.room);
		co.LeftTime = 30;
		// Losing focus at 0 seconds left keeps the room. At 30 seconds left it leaves the room and
		// returns to the menu.
		Application.SendFocus(false);
		Scenes.Run(.2f);
		Assert.Null(PhotonNetwork.room);
		Assert.NotNull(GameObject.Find("Menu"));
	}
}
