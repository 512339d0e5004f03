// The sheets of the garage menu and the dialogs they open, each with the fields its code reads and every
// button wired to its handler as the editor did. The camera paths between sheets move the main camera from
// one pose of the garage to the next. Carousel items are named Item0, Item1... in list order, so that a
// player can tap them; their labels on the text screen say what each is.
using TMPro;
using UnityEngine;

namespace Host
{
	public class MenuBuilder
	{
		// The products IAPManager registers: three funds packs (the add-funds buttons), then the boosters.
		private static readonly string[] Products = { "com.jallerel.eas.12k", "com.jallerel.eas.30k", "com.jallerel.eas.100k", "com.jallerel.eas.b1", "com.jallerel.eas.b7", "com.jallerel.eas.b30" };
		private const int FundsPacks = 3;

		// Input modes in the order of IWGameManager.PlayerInput; gearboxes by GearboxType (0: the vehicle's own).
		private static readonly (string, int, string)[] Inputs = { ("Tilt", 0, "Tilt"), ("Buttons", 1, "Buttons"), ("Wheel", 2, "Steering wheel"), ("Sliders", 3, "Sliders") };
		private static readonly (string, int, string)[] Gearboxes = { ("GearDefault", 0, "Vehicle's gearbox"), ("Automatic", 1, "Automatic"), ("Manual", 2, "Manual"), ("Shifter", 3, "Manual with shifter") };

		// Camera poses in the garage: the welcome view, then each sheet's view.
		private static readonly Vector3 Home = new Vector3(0f, 2f, -10f);
		private static readonly Vector3 GarageView = new Vector3(4f, 1.8f, -6f);
		private static readonly Vector3 AccessoriesView = new Vector3(0f, 3f, -5f);

		private static readonly Color Centered = new Color(1f, 0.8f, 0f);
		private static readonly Color Owned = new Color(0.3f, 0.9f, 0.3f);

		private readonly MenuGameManager _gm;
		private readonly MenuSheetManager _sm;
		private readonly DepotConfigurator _depot;
		private readonly Transform _ui;
		private readonly Transform _camera;
		private int _group;

		public MenuBuilder(MenuGameManager gm, MenuSheetManager sm, DepotConfigurator depot, Camera camera)
		{
			_gm = gm;
			_sm = sm;
			_depot = depot;
			_ui = sm.transform.parent;
			_camera = camera.transform;
			_camera.position = Home;
			_camera.rotation = Quaternion.LookRotation(-Home);
		}

		// Every sheet MenuGameManager finds under `Sheets`, then the dialogs (made last, so their buttons win a tap).
		public void Sheets()
		{
			WelcomeSheet welcome = Sheet<WelcomeSheet>("Welcome");
			GarageSheet garage = Sheet<GarageSheet>("Garage");
			VehiclesSheet vehicles = Sheet<VehiclesSheet>("Vehicles");
			PaintsSheet paints = Sheet<PaintsSheet>("Paints");
			WheelsSheet wheels = Sheet<WheelsSheet>("Wheels");
			AccessoriesSheet accessories = Sheet<AccessoriesSheet>("Accessories");
			AccessorySheet accessory = Sheet<AccessorySheet>("Accessory");
			UpgradeSheet upgrades = Sheet<UpgradeSheet>("Upgrades");
			LifeSupportSheet lifeSupport = Sheet<LifeSupportSheet>("LifeSupport");
			DepotSheet depot = Sheet<DepotSheet>("Depot");
			ShopSheet shop = Sheet<ShopSheet>("Shop");
			OptionsSheet options = Sheet<OptionsSheet>("Options");
			AdvOptionsSheet advanced = Sheet<AdvOptionsSheet>("AdvOptions");
			ControlsSheet controls = Sheet<ControlsSheet>("Controls");
			LoadLevelSheet loadLevel = Sheet<LoadLevelSheet>("LoadLevel");
			ExitGameSheet exitGame = Sheet<ExitGameSheet>("ExitGame");
			_gm.WelcomeSheet = welcome;
			_gm.GarageSheet = garage;

			welcome.Garage = garage;
			welcome.GarageAnim = Path("ToGarage", Home, GarageView);
			welcome.Depot = depot;
			welcome.DepotAnim = Path("ToDepot", Home, new Vector3(-6f, 3f, -4f));
			welcome.ShopSheet = shop;
			welcome.ShopAnim = Path("ToShop", Home, new Vector3(8f, 2f, -8f));
			welcome.OptionsSheet = options;
			welcome.OptionsAnim = Path("ToOptions", Home, new Vector3(0f, 5f, -12f));
			welcome.Controls = controls;
			welcome.Loadlevel = loadLevel;
			welcome.ExitGame = exitGame;
			Welcome(welcome);

			garage.VehiclesSheet = vehicles;
			garage.Paints = paints;
			garage.Wheels = wheels;
			garage.Accessories = accessories;
			garage.Upgrades = upgrades;
			garage.LifeSupport = lifeSupport;
			garage.ToWheelsAnim = Path("ToWheels", GarageView, new Vector3(3f, 0.8f, -3f));
			garage.ToAccessoriesAnim = Path("ToAccessories", GarageView, AccessoriesView);
			garage.ToLifeSupportAnim = Path("ToLifeSupport", GarageView, new Vector3(0f, 2f, 6f));
			Garage(garage, welcome);

			Vehicles(vehicles, garage);
			Paints(paints, garage);
			Wheels(wheels, garage);
			Accessories(accessories, accessory, garage);
			Accessory(accessory, accessories);
			Upgrades(upgrades, garage);
			LifeSupport(lifeSupport, garage);
			Depot(depot, welcome);
			Shop(shop, welcome);
			Options(options, advanced, welcome);
			Advanced(advanced, options, exitGame);
			Controls(controls, loadLevel, welcome);
			loadLevel.MenuVolume = exitGame.MenuVolume = _gm.GetComponent<TweenVolume>();
			loadLevel.DepConf = exitGame.DepConf = _depot;

			AddFundsUI addFunds = AddFunds();
			foreach (SSMenuSheet s in _sm.GetComponentsInChildren<SSMenuSheet>(true))
			{
				s.AddFunds = addFunds;
				s.Shop = shop;
			}
			welcome.BuyFuel = WorldDialogs.BuyFuel(_ui);
			welcome.Rate = Rate();
			Offers();
		}

		// A sheet under `Sheets`, its widgets under one panel object that the sheet shows and hides.
		private T Sheet<T>(string name) where T : MenuSheet
		{
			T sheet = Build.Add<T>(name, _sm);
			sheet.Objs = new[] { Build.Make(name + "Panel", sheet) };
			return sheet;
		}

		private static Transform Panel(MenuSheet sheet)
		{
			return sheet.Objs[0].transform;
		}

		// A camera path from one pose to the next, looking at the garage's centre.
		private CameraPathAnimator Path(string name, Vector3 from, Vector3 to, float duration = 1.5f)
		{
			CameraPathAnimator a = Build.Add<CameraPathAnimator>(name, (Transform)null);
			a.animationDuration = duration;
			a.animationObject = _camera;
			a.points = new[] { Pose("Start", a, from), Pose("End", a, to) };
			return a;
		}

		private static Transform Pose(string name, Component parent, Vector3 position)
		{
			Transform t = Build.Make(name, parent).transform;
			t.position = position;
			t.rotation = Quaternion.LookRotation(-position);
			return t;
		}

		private static TMP_Text Text(string name, Transform parent)
		{
			return Build.Add<TextMeshPro>(name, parent);
		}

		// The back button goes to PrevSheet, playing `anim` backwards when the sheet came by it.
		private static void Back(MenuSheet sheet, MenuSheet prev, CameraPathAnimator anim = null)
		{
			sheet.PrevSheet = prev;
			sheet.PrevAnim = anim;
			sheet.ReversePrevAnim = true;
			Build.Button("BackBtn", Panel(sheet), sheet, "OnPrevButton");
		}

		// The funds label with its add-funds button, and the shop button of a store sheet.
		private static void Funds(SSMenuSheet sheet, string shopMethod = "OnOpenShop")
		{
			UILabel funds = Build.Label("Funds", Panel(sheet));
			funds.gameObject.AddComponent<TweenScale>().enabled = false;
			sheet.Funds = funds;
			Build.Button("AddFundsBtn", Panel(sheet), sheet, "OnAddFundsBtn");
			if (shopMethod != null)
			{
				Build.Button("ShopBtn", Panel(sheet), sheet, shopMethod);
			}
		}

		// The buy button with its caption, the price, the lock note (WidgetHelper's first widget) and the in-app button.
		private static UIButton Buying(SSMenuSheet sheet, out UILabel price, string iapMethod = "OnBuyIAP")
		{
			Transform p = Panel(sheet);
			UIButton buy = Build.Button("BuyBtn", p, sheet, "OnBuySellButton");
			Build.Label("Label", buy);
			price = Build.Label("Price", p);
			UILabel locked = Build.Label("Locked", p);
			locked.gameObject.AddComponent<WidgetHelper>().Widgets = new UIWidget[] { locked };
			sheet.Locked = locked.gameObject;
			sheet.BuyIAP = Build.Button("BuyIAPBtn", p, iapMethod != null ? sheet : null, iapMethod).gameObject;
			sheet.BuyIAP.AddComponent<WidgetHelper>();
			return buy;
		}

		// The carousel: a grid that centres on the tapped item; each item a Tag and a label.
		private static UIGrid List(SSMenuSheet sheet, out UICenterOnChild centre, out GameObject itemPrefab)
		{
			UIGrid grid = Build.Add<UIGrid>("Grid", Panel(sheet));
			centre = grid.gameObject.AddComponent<UICenterOnChild>();
			itemPrefab = Build.Prefab("MenuItem", go =>
			{
				go.AddComponent<Tag>();
				go.AddComponent<UICenterOnClick>();
				go.AddComponent<ListItem>();
				Build.Label("Label", go.transform);
			});
			return grid;
		}

		// A row of part buttons (a toggle group): Tag, UIToggle, WidgetHelper whose first widget is the icon.
		private GameObject[] Mods(MenuSheet sheet, int count, string method, int[] tags = null)
		{
			int group = ++_group;
			var mods = new GameObject[count];
			for (int i = 0; i < count; i++)
			{
				UIToggle t = Build.Toggle("Mod" + (i + 1), Panel(sheet), sheet, method, group);
				t.gameObject.AddComponent<Tag>().IntValue = tags != null ? tags[i] : i;
				t.gameObject.AddComponent<WidgetHelper>().Widgets = new UIWidget[] { Build.Add<UISprite>("Icon", t) };
				mods[i] = t.gameObject;
			}
			return mods;
		}

		// A choice of an option sheet (a toggle group): Tag with the value and its name, WidgetHelper with the checkmark.
		private UIToggle[] Choices(MenuSheet sheet, string method, params (string name, int value, string text)[] choices)
		{
			int group = ++_group;
			var toggles = new UIToggle[choices.Length];
			for (int i = 0; i < choices.Length; i++)
			{
				toggles[i] = Choice(choices[i].name, sheet, method, group, choices[i].value, choices[i].text);
			}
			return toggles;
		}

		private static UIToggle Choice(string name, MenuSheet sheet, string method, int group, int value, string text)
		{
			UIToggle t = Build.Toggle(name, Panel(sheet), sheet, method, group);
			Tag tag = t.gameObject.AddComponent<Tag>();
			tag.IntValue = value;
			tag.StringValue = text;
			t.gameObject.AddComponent<WidgetHelper>().Widgets = new UIWidget[] { Build.Add<UISprite>("Check", t) };
			return t;
		}

		private static UISlider Slider(string name, Transform parent, MonoBehaviour target, string method)
		{
			UISlider s = Build.Add<UISlider>(name, parent);
			s.onChange.Add(new EventDelegate(target, method));
			return s;
		}

		private void Welcome(WelcomeSheet w)
		{
			Transform p = Panel(w);
			Funds(w, "OnShop");
			w.DepConf = _depot;
			w.FuelBtn = Build.Button("FuelBtn", p, w, "OnBuyFuel");
			w.FuelLevel = Build.Label("FuelLevel", w.FuelBtn);
			w.FuelFace = Build.Add<UISprite>("FuelFace", w.FuelBtn);
			w.Version = Build.Label("Version", p);
			w.AchievementsBtn = Build.Button("AchievementsBtn", p, w, "OnAchievements").gameObject;
			w.TMP_Funds = Text("TMP_Funds", p);
			w.TMP_Patients = Text("TMP_Patients", p);
			w.TMP_Vehicle = Text("TMP_Vehicle", p);
			w.StartEngine = new AudioClip { name = "StartEngine" };
			Build.Button("StartBtn", p, w, "OnStartGame");
			Build.Button("GarageBtn", p, w, "OnGarage");
			Build.Button("DepotBtn", p, w, "OnDepot");
			Build.Button("OptionsBtn", p, w, "OnOptions");
			Build.Button("FacebookBtn", p, w, "OnFacebook");
			Build.Button("ExitBtn", p, w, "OnExitGame");
		}

		private void Garage(GarageSheet g, WelcomeSheet welcome)
		{
			Transform p = Panel(g);
			Funds(g);
			Back(g, welcome, welcome.GarageAnim);
			g.VehicleSpawnLocation = Build.Make("VehicleSpawn", (Transform)null).transform;
			g.LCD = Build.Add<LCDVehicle>("LCD", p);
			g.LCD.VehicleName = Build.Label("VehicleName", g.LCD);
			g.LCD.EnginePower = Build.Label("EnginePower", g.LCD);
			g.LCD.Property1 = Build.Label("Torque", g.LCD);
			g.LCD.Property2 = Build.Label("Gears", g.LCD);
			g.LCD.Property3 = Build.Label("Patients", g.LCD);
			g.LCD.Property4 = Build.Label("LifeSupport", g.LCD);
			g.LCD.Mileage = Build.Label("Mileage", g.LCD);
			Build.Button("VehiclesBtn", p, g, "OnVehicles");
			Build.Button("PaintsBtn", p, g, "OnPaints");
			Build.Button("WheelsBtn", p, g, "OnWheels");
			Build.Button("AccessoriesBtn", p, g, "OnAccessories");
			Build.Button("UpgradesBtn", p, g, "OnUpgrades");
			Build.Button("LifeSupportBtn", p, g, "OnLifeSupport");
		}

		private void Vehicles(VehiclesSheet v, GarageSheet garage)
		{
			Funds(v);
			Back(v, garage);
			v.Garage = garage;
			v.Grid = List(v, out v.CoC, out v.VehicleMenuItemPrefab);
			v.BuySellBtn = Buying(v, out v.ItemPrice);
			v.CenteredColor = Centered;
			v.DefaultColor = Color.white;
		}

		private void Paints(PaintsSheet s, GarageSheet garage)
		{
			Funds(s);
			Back(s, garage);
			s.Grid = List(s, out s.CoC, out s.MenuItemPrefab);
			s.BuySellBtn = Buying(s, out s.ItemPrice);
			s.CenteredColor = Centered;
			s.DefaultColor = Color.white;
			s.CustomPaintUI = Build.Make("CustomPaint", Panel(s), false);
			s.RedSlider = ColourSlider("RedSlider", s, "OnCustomPaint_Red");
			s.GreenSlider = ColourSlider("GreenSlider", s, "OnCustomPaint_Green");
			s.BlueSlider = ColourSlider("BlueSlider", s, "OnCustomPaint_Blue");
		}

		private static UISlider ColourSlider(string name, PaintsSheet s, string method)
		{
			UISlider slider = Slider(name, s.CustomPaintUI.transform, s, method);
			Build.Add<UISprite>("Glow", slider);
			return slider;
		}

		private void Wheels(WheelsSheet s, GarageSheet garage)
		{
			Funds(s);
			Back(s, garage, garage.ToWheelsAnim);
			s.Grid = List(s, out s.CoC, out s.MenuItemPrefab);
			s.BuySellBtn = Buying(s, out s.ItemPrice);
			s.CenteredColor = Centered;
			s.DefaultColor = Color.white;
		}

		// One button a category, its Tag the AccessoryType, and a camera path from the accessories view to it.
		private void Accessories(AccessoriesSheet s, AccessorySheet accessory, GarageSheet garage)
		{
			Funds(s);
			Back(s, garage, garage.ToAccessoriesAnim);
			s.Accessory = accessory;
			s.ToBeacons = Category(s, AccessoryType.eBeacons, "BeaconsBtn", new Vector3(0f, 4f, -3f));
			s.ToBullbar = Category(s, AccessoryType.eBullbar, "BullbarBtn", new Vector3(0f, 1f, -5f));
			s.ToExhaust = Category(s, AccessoryType.eExhaust, "ExhaustBtn", new Vector3(2f, 0.5f, 4f));
			s.ToMisc = Category(s, AccessoryType.eMisc, "MiscBtn", new Vector3(1f, 3.5f, 0f));
			s.ToSunshade = Category(s, AccessoryType.eSunshade, "SunshadeBtn", new Vector3(0f, 2.5f, -4f));
		}

		private CameraPathAnimator Category(AccessoriesSheet s, AccessoryType type, string button, Vector3 view)
		{
			Build.Button(button, Panel(s), s, "OnAccessory").gameObject.AddComponent<Tag>().IntValue = (int)type;
			return Path("To" + type.ToString().Substring(1), AccessoriesView, view, 1f);
		}

		private void Accessory(AccessorySheet s, AccessoriesSheet accessories)
		{
			Funds(s);
			Back(s, accessories);
			s.Grid = List(s, out s.CoC, out s.MenuItemPrefab);
			s.BuySellBtn = Buying(s, out s.ItemPrice);
			s.CenteredColor = Centered;
			s.DefaultColor = Color.white;
		}

		// Mod1..3 stand for the vehicle's upgrades in order.
		private void Upgrades(UpgradeSheet s, GarageSheet garage)
		{
			Funds(s);
			Back(s, garage);
			s.UpgradeMods = Mods(s, 3, "OnUpgradeModSelected");
			s.BuySellBtn = Buying(s, out s.ItemPrice);
			s.Upgrade = Build.Add<LCDUpgrade>("LCD", Panel(s));
			s.Upgrade.Property1 = Build.Label("Name", s.Upgrade);
			s.Upgrade.Property2 = Build.Label("Description", s.Upgrade);
			s.Upgrade.Property3 = Build.Label("Requires", s.Upgrade);
			s.OwnedEcuColor = new Color(0.3f, 0.6f, 1f);
			s.OwnedPwrColor = new Color(1f, 0.4f, 0.2f);
			s.OwnedEcoColor = Owned;
			s.DefaultColor = Color.white;
		}

		// Mod1..2 stand for the vehicle's life-support parts in order.
		private void LifeSupport(LifeSupportSheet s, GarageSheet garage)
		{
			Funds(s);
			Back(s, garage, garage.ToLifeSupportAnim);
			s.Garage = garage;
			s.Mods = Mods(s, 2, "OnModSelected");
			s.BuySellBtn = Buying(s, out s.ItemPrice);
			s.LifeSupport = Build.Add<LCDLifeSupport>("LCD", Panel(s));
			s.LifeSupport.Property1 = Build.Label("Name", s.LifeSupport);
			s.LifeSupport.Property2 = Build.Label("Description", s.LifeSupport);
			s.LifeSupport.Property3 = Build.Label("Requires", s.LifeSupport);
			s.OwnedColor = Owned;
			s.DefaultColor = Color.white;
		}

		// Mod1..N: one a depot upgrade of the catalogue, its Tag the upgrade's ID. No depot upgrade is sold in-app.
		private void Depot(DepotSheet s, WelcomeSheet welcome)
		{
			Funds(s);
			Back(s, welcome, welcome.DepotAnim);
			s.DepConf = _depot;
			DepotProperties[] mods = Catalogue.GameData().GetComponentsInChildren<DepotProperties>(true);
			s.DepotMods = Mods(s, mods.Length, "OnDepotModSelected", System.Array.ConvertAll(mods, d => d.ID));
			s.BuySellBtn = Buying(s, out s.ItemPrice, null);
			s.OwnedColor = Owned;
			s.DefaultColor = Color.white;
		}

		// The products' objects in the showroom, named by product id; the boosters that also unlock a part carry IAPData.
		private void Shop(ShopSheet s, WelcomeSheet welcome)
		{
			Transform p = Panel(s);
			Funds(s, null);
			Back(s, welcome, welcome.ShopAnim);
			s.IAPParent = Build.Make("ShopItems", (Transform)null).transform;
			foreach (string id in Products)
			{
				GameObject item = Build.Make(id, s.IAPParent, false);
				if (id.EndsWith(".b7"))
				{
					item.AddComponent<IAPData>().Items = new[] { 32 };
				}
				else if (id.EndsWith(".b30"))
				{
					item.AddComponent<IAPData>().Vehicles = new[] { 1 };
				}
			}
			s.Grid = List(s, out s.CoC, out s.MenuItemPrefab);
			s.IAPDescription = Build.Label("Description", p);
			s.IAPPrice = Build.Label("Price", p);
			s.BuyIAP = Build.Button("BuyBtn", p, s, "OnPurchase").gameObject;
			s.BuyIAP.AddComponent<WidgetHelper>();
			Build.Button("RestoreBtn", p, s, "OnRestorePurchases");
			s.CenteredColor = Centered;
			s.DefaultColor = Color.white;
		}

		// Quality by its value: 0 (a new player's, counted as high), low, high.
		private void Options(OptionsSheet o, AdvOptionsSheet advanced, WelcomeSheet welcome)
		{
			Transform p = Panel(o);
			Back(o, welcome, welcome.OptionsAnim);
			o.NextSheet = advanced;
			Build.Button("AdvancedBtn", p, o, "OnNextButton");
			o.Music = Slider("Music", p, o, "OnMusicVolumeChanged");
			o.SoundFx = Slider("SoundFx", p, o, "OnSoundFXVolumeChanged");
			o.PlayerInput = Choices(o, "OnPlayerInputChanged", Inputs);
			o.Quality = Choices(o, "OnGameQualityChanged", ("QualityDefault", 0, "Default quality"), ("QualityLow", 1, "Low quality"), ("QualityHigh", 2, "High quality"));
			o.Gearbox = Choices(o, "OnGearboxChanged", Gearboxes);
			o.Traffic = Choice("TrafficOff", o, "OnTrafficChanged", 0, 0, "Traffic 'Off'");
			o.Development = Build.Make("Development", p);
			o.SelectedColor = Centered;
			o.DeSelectedColor = Color.white;
			o.DepConf = _depot;
		}

		private void Advanced(AdvOptionsSheet a, OptionsSheet options, ExitGameSheet exitGame)
		{
			Transform p = Panel(a);
			Back(a, options);
			a.SteeringSensitivity = Slider("Sensitivity", p, a, "OnSensitivityChanged");
			a.SensitivityLbl = Build.Label("SensitivityLbl", p);
			a.DayNightBtn = IconButton("DayNightBtn", a, "OnDayNightButton");
			a.RainBtn = IconButton("RainBtn", a, "OnRainButton");
			a.ShadowsBtn = IconButton("ShadowsBtn", a, "OnShadowButton");
			a.MirrorsBtn = IconButton("MirrorsBtn", a, "OnMirrorsButton");
			a.DeleteCloudSave = Build.Button("DeleteCloudBtn", p, a, "OnDeleteCloudButton").gameObject;
			a.MainLight = _gm.MainLight;
			a.ExitGame = exitGame;
		}

		private static UIButton IconButton(string name, MenuSheet sheet, string method)
		{
			UIButton b = Build.Button(name, Panel(sheet), sheet, method);
			b.gameObject.AddComponent<UISprite>();
			return b;
		}

		private void Controls(ControlsSheet c, LoadLevelSheet loadLevel, WelcomeSheet welcome)
		{
			Transform p = Panel(c);
			Back(c, welcome);
			c.Loadlevel = loadLevel;
			c.PlayerInput = Choices(c, "OnPlayerInputChanged", Inputs);
			c.Gearbox = Choices(c, "OnGearboxChanged", Gearboxes);
			c.SteeringLbl = Build.Label("SteeringLbl", p);
			c.GearboxLbl = Build.Label("GearboxLbl", p);
			c.SelectedColor = Centered;
			c.DeSelectedColor = Color.white;
			c.StartEngine = new AudioClip { name = "StartEngine" };
			Build.Button("PlayBtn", p, c, "OnNextButton");
		}

		// Free funds for an ad, or a funds pack from the store (each button named by its product id).
		private AddFundsUI AddFunds()
		{
			AddFundsUI a = Scenes.Dialog<AddFundsUI>("AddFundsUI", _ui);
			a.AdsLbl = Build.Label("Label", Build.Button("FreeFundsBtn", a, a, "BuyAds"));
			a.BuyFundsBtn = new GameObject[FundsPacks];
			for (int i = 0; i < FundsPacks; i++)
			{
				UIButton b = Build.Button(Products[i], a, a, "BuyFunds");
				Build.Label("Label", b);
				a.BuyFundsBtn[i] = b.gameObject;
			}
			Build.Button("CancelBtn", a, a, "OnBuyCancel");
			return a;
		}

		private RateUI Rate()
		{
			RateUI r = Scenes.Dialog<RateUI>("RateUI", _ui);
			r.Description = Build.Label("Description", r);
			Build.Button("RateBtn", r, r, "OnOk");
			Build.Button("LaterBtn", r, r, "OnCancel");
			return r;
		}

		// The ad offers: a funds offer (type 1) and a car-wash offer (type 3), shown by the offer timer.
		private void Offers()
		{
			OfferUI offer = Scenes.Dialog<OfferUI>("OfferUI", _ui);
			offer.Description = Build.Label("Description", offer);
			Build.Button("OkBtn", offer, offer, "OnOk");
			Build.Button("CancelBtn", offer, offer, "OnCancel");
			_gm.Offer = offer;
			_gm.OfferBtns = new[] { OfferButton("FundsOfferBtn", 1, "Free funds!"), OfferButton("WashOfferBtn", 3, "Free car wash!") };
		}

		private UIButton OfferButton(string name, int type, string caption)
		{
			UIButton b = Build.Button(name, _ui, _gm, "OnOfferBtn", false);
			b.gameObject.AddComponent<Tag>().IntValue = type;
			b.gameObject.AddComponent<TweenScale>().enabled = false;
			Build.Label("Label", b, caption);
			return b;
		}
	}

	// A carousel item, named after its place in the list when it wakes, so that `tap Item1` centres the second.
	public class ListItem : MonoBehaviour
	{
		private void Start()
		{
			Transform parent = transform.parent;
			for (int i = 0; parent != null && i < parent.childCount; i++)
			{
				if (parent.GetChild(i) == transform)
				{
					name = "Item" + i;
				}
			}
		}
	}
}
