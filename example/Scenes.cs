// The engine's part: builds the menu and the game scene in code, as the engine would load them from
// their scene files, sets the public fields as the inspector would, and registers the prefabs that
// the code instantiates by name (blank placeholders with the components the code reads).
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
	public static void Register()
	{
		Application.RegisterScene(WorkerMenu.SceneNameMenu, Menu);
		// "Loading" builds the game scene, whichever level (2 or 5) was asked.
		Application.RegisterScene("Loading", Game);
	}

	// A fresh program: an empty engine and network, what setup does (a saved pref, a room that exists),
	// then this scene loaded and its first frame run.
	public static void Open(string scene, Action setup = null)
	{
		Application.Reset();
		PhotonNetwork.HostReset();
		Register();
		// Runs after Reset, which deletes all prefs, and before the scene is built, so prefs saved
		// here are already in place when the scene's scripts first wake.
		setup?.Invoke();
		Application.LoadLevel(scene);
		// LoadLevel only records the name; this first frame builds the scene, wakes its objects,
		// then runs Start and one Update on each active script.
		Application.Step(.02f);
	}

	// Runs the frames of that many seconds.
	public static void Run(float seconds, float deltaTime = .1f)
	{
		// The frame count is seconds over deltaTime, rounded: Run(1) gives 10 frames of .1 and
		// Run(.24) gives 2.
		for (int i = 0; i < Math.Round(seconds / deltaTime); i++) Application.Step(deltaTime);
	}

	static GameObject Child(Transform parent, string name, params Type[] types)
	{
		var g = new GameObject(name, types);
		g.transform.parent = parent;
		return g;
	}

	/// <summary>
	/// Register takes the object out of the scene, so Find and the tag searches miss it and its
	/// scripts get no Awake or Update, even for components added after this call; only Instantiate
	/// copies run.
	/// </summary>
	static GameObject Prefab(string name, params Type[] types)
	{
		var g = new GameObject(name, types);
		Resources.Register(g);
		return g;
	}

	// Each empty public widget field gets a child of its name, as the scene holds one.
	static void Fill(Component c)
	{
		// Only null fields get a child, so each Fill must come after the explicit assignments of
		// its component; the inherited gameObject field is public but already set, so it is
		// skipped.
		foreach (FieldInfo f in c.GetType().GetFields())
			if (f.GetValue(c) == null)
			{
				if (f.FieldType == typeof(GameObject)) f.SetValue(c, Child(c.transform, f.Name));
				if (f.FieldType == typeof(Transform)) f.SetValue(c, Child(c.transform, f.Name, typeof(RawImage)).transform);
				if (f.FieldType == typeof(Text) || f.FieldType == typeof(Image) || f.FieldType == typeof(RawImage))
					f.SetValue(c, Child(c.transform, f.Name).AddComponent(f.FieldType));
			}
	}

	static void Menu()
	{
		// One object carries the four menu scripts, so their GetComponent calls on each other
		// resolve, as in MenuEngine.PickMap reaching WorkerMenu.
		var menu = new GameObject("Menu");
		WorkerMenu worker = menu.AddComponent<WorkerMenu>();
		Users users = menu.AddComponent<Users>();
		MenuEngine engine = menu.AddComponent<MenuEngine>();
		menu.AddComponent<FuelTimer>();
		worker.RandomCount = 3;
		engine.MapText = Child(menu.transform, "MapText", typeof(Text), typeof(Button)).GetComponent<Text>();
		engine.Layers = new[] { Child(menu.transform, "FriendsLayer"), Child(menu.transform, "SettingsLayer") };
		users.IDs = new InputField[3];
		for (int i = 0; i < 3; i++) users.IDs[i] = Child(menu.transform, "ID" + i).AddComponent<InputField>();
		FriendAsker asker = Prefab("FriendAsker").AddComponent<FriendAsker>();
		// Instantiate remaps only references into the copied hierarchy, so every copy of this
		// prefab still points at the scene's Users.
		asker.users = users;
		Fill(asker);
		users.FriendInvitator = asker.gameObject;
		OnlineFriend row = Prefab("FriendRow", typeof(RectTransform)).AddComponent<OnlineFriend>();
		row.users = users;
		Fill(row);
		users.FriendObject = row.gameObject;
		Fill(worker);
		Fill(users);
		Fill(engine);
		// Fill creates its children active, so a panel that starts hidden is turned off here,
		// after Fill.
		users.InviteBox.SetActive(false);
	}

	static Texture[] Textures(string name, int count)
	{
		var t = new Texture[count];
		for (int i = 0; i < count; i++) t[i] = new Texture { name = name + i };
		return t;
	}

	static Transform Icon(Transform canvas, string name)
	{
		GameObject icon = Child(canvas, name, typeof(RawImage));
		Child(icon.transform, name + "Child", typeof(RawImage));
		return icon.transform;
	}

	static void Game()
	{
		var canvas = new GameObject("MyGameCanvas", typeof(RewardedAds), typeof(ReklamInterstitial), typeof(AudioSource), typeof(PhotonView));
		ControlObject co = canvas.AddComponent<ControlObject>();
		co.touchCtrl = canvas.AddComponent<TouchController>();
		var engine = new GameObject("Gameengine", typeof(WorkerInGame));
		engine.AddComponent<WeaponTaker>().FleshHit = new[] { new AudioClip { name = "FleshHit0" }, new AudioClip { name = "FleshHit1" } };
		new GameObject("ChopperPos");
		new GameObject("ChopperRoute").AddComponent<ChopperRandomizer>().range = 300;
		// The tag carries over to instances; the prefab itself is out of the scene, so the tag
		// search in Controller.GoToPlane finds only an instantiated chopper.
		Prefab("Chopper").tag = "Chopper";
		var startArea = new GameObject("StartAreaFields");
		Child(startArea.transform, "WaitingPlace").tag = "WaitingPlayer";
		// Thirty loot slots 10 apart along x at z 100, e.g. LootSlot3 at (30, 0, 100); the three
		// car slots sit 50 apart at z 200.
		for (int i = 0; i < 30; i++) new GameObject("LootSlot" + i) { tag = "LootSlot" }.transform.position = new Vector3(i * 10, 0, 100);
		for (int i = 0; i < 3; i++) new GameObject("CarSlot" + i) { tag = "CarSlot" }.transform.position = new Vector3(i * 50, 0, 200);

		var player = new GameObject("Player", typeof(DanceAnimator), typeof(PhotonView)) { tag = "Player" };
		Controller man = player.AddComponent<Controller>();
		PlayerBehaviour me = player.AddComponent<PlayerBehaviour>();
		man.Backpack = Child(player.transform, "Backpack");
		man.Helmet = Child(player.transform, "Helmet");
		man.Backpack.SetActive(false);
		man.Helmet.SetActive(false);
		GameObject cam = Child(Child(player.transform, "CameraPivot").transform, "Camera", typeof(Camera));
		me.cam = cam.transform;
		me.cameraBehaviour = cam.AddComponent<CameraBehaviour>();
		me.cameraBehaviour.AimLooker = Child(cam.transform, "AimLooker").transform;
		string[] guns = { "AR", "Pistol", "SMG" };
		// Ammo ids by gun, AR 4, Pistol 7, SMG 5, match the ids PlayerBehaviour.Ammo maps to
		// stocks; only the AR is scopable, and each gun starts with an empty magazine and stays
		// hidden until SwitchWeapon shows it.
		int[] ammo = { 4, 7, 5 };
		me.weapons = new Weapon[3];
		co.Weapons = new GameObject[3];
		co.GrabList = new Transform[3];
		for (int i = 0; i < 3; i++)
		{
			me.weapons[i] = Child(player.transform, guns[i]).AddComponent<Weapon>();
			me.weapons[i].AmmoType = ammo[i];
			me.weapons[i].MagazineSize = 30;
			me.weapons[i].Scopable = i == 0;
			me.weapons[i].gameObject.SetActive(false);
			co.Weapons[i] = Prefab(guns[i]);
			co.GrabList[i] = Child(canvas.transform, guns[i] + "Icon", typeof(RawImage)).transform;
			Child(co.GrabList[i], "Drag", typeof(DropDragWeapon));
		}
		co.WeaponPercents = new float[] { 40, 30, 30 };
		co.myManController = man;
		co.myPlayerBehav = me;

		// Items by id: 0 medkit, 1 pills, 2 scope, 3 silencer, 4-8 ammo, 9 bag, 10-12 vests, 13-15 helmets,
		// 16 mine, 17 the planted mine.
		co.Items = Textures("Item", 18);
		co.ItemList = new GameObject[18];
		for (int i = 0; i < 18; i++) co.ItemList[i] = Prefab("Item" + i, typeof(ItemGround));
		co.ItemList[17].AddComponent<MineScript>();
		// One chance per item id, summing to 100; ammo ids 4 to 8, the higher vest and helmet
		// tiers and the planted mine get 0.
		co.ItemPercent = new float[] { 20, 20, 10, 10, 0, 0, 0, 0, 0, 10, 10, 0, 0, 10, 0, 0, 10, 0 };
		co.Bag = new int[0];
		co.IT1no = co.IT2no = -1;
		co.ItemPics = new RawImage[6];
		for (int i = 0; i < 6; i++) co.ItemPics[i] = Child(canvas.transform, "ItemPic" + i).AddComponent<RawImage>();
		co.BagHandlerIcon = Child(canvas.transform, "BagHandlerIcon").transform;
		for (int i = 0; i < 6; i++) Child(co.BagHandlerIcon, "BagSlot" + i).SetActive(false);
		co.nllTexture = new Texture { name = "Empty" };
		co.Crouchers = Textures("Crouch", 2);
		co.Helmets = Textures("Helmet", 4);
		co.Vests = Textures("Vest", 4);
		co.winmsgs = new[] { "Winner!", "Last one standing!" };
		co.almstmsg = new[] { "So close!", "Almost there!" };
		co.It1 = Icon(canvas.transform, "It1");
		co.It2 = Icon(canvas.transform, "It2");
		co.CamLockIcon = Icon(canvas.transform, "CamLockIcon");
		co.Bloods = new[] { Prefab("Blood") };
		co.blinker = Prefab("Blinker");
		co.BulletCountertext = Prefab("BulletCounter", typeof(Text), typeof(BulletCountScript));
		co.Car = Prefab("Car");
		// The ads component is filled first so ControlObject shares its MultipleButton; Fill(co)
		// then leaves that field alone since it is no longer null.
		RewardedAds ads = canvas.GetComponent<RewardedAds>();
		Fill(ads);
		co.MultipleButton = ads.MultipleButton;
		Fill(co);
		// Fill made these active: the test button and the end, pause and map panels start hidden,
		// the inventory layer at zero scale.
		co.TestButton.gameObject.SetActive(false);
		co.GameEndMenu.SetActive(false);
		co.GamePauseMenu.SetActive(false);
		co.BigMap.SetActive(false);
		co.InventoryLayer.localScale = Vector3.zero;
	}
}
