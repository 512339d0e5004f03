// The sheets of the garage menu and the dialogs they open, each with the fields its code reads and every
// button wired to its handler as the editor did. The camera paths between sheets move the main camera.
using TMPro;
using UnityEngine;

namespace Host
{
	public class MenuBuilder
	{
		private readonly MenuGameManager _gm;
		private readonly MenuSheetManager _sm;
		private readonly DepotConfigurator _depot;
		private readonly Transform _ui;

		public MenuBuilder(MenuGameManager gm, MenuSheetManager sm, DepotConfigurator depot)
		{
			_gm = gm;
			_sm = sm;
			_depot = depot;
			_ui = sm.transform.parent;
		}

		public void Sheets()
		{
			WelcomeSheet welcome = Sheet<WelcomeSheet>("Welcome");
			GarageSheet garage = Sheet<GarageSheet>("Garage");
			_gm.WelcomeSheet = welcome;
			_gm.GarageSheet = garage;
			Offers();

			Welcome(welcome, garage);
			Garage(garage, welcome);
		}

		// The ad offers: a funds offer (type 1) and a car-wash offer (type 3), shown by the offer timer.
		private void Offers()
		{
			OfferUI offer = Scenes.Dialog<OfferUI>("OfferUI", _ui);
			offer.Description = Build.Label("Description", offer);
			Build.Button("OkBtn", offer, offer, "OnOk");
			Build.Button("CancelBtn", offer, offer, "OnCancel");
			_gm.Offer = offer;
			_gm.OfferBtns = new[] { OfferButton("FundsOfferBtn", 1), OfferButton("WashOfferBtn", 3) };
		}

		private UIButton OfferButton(string name, int type)
		{
			UIButton b = Build.Button(name, _ui, _gm, "OnOfferBtn", false);
			b.gameObject.AddComponent<Tag>().IntValue = type;
			b.gameObject.AddComponent<TweenScale>().enabled = false;
			return b;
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

		private CameraPathAnimator Path(string name, float duration = 1.5f)
		{
			CameraPathAnimator a = Build.Add<CameraPathAnimator>(name, (Transform)null);
			a.animationDuration = duration;
			a.animationObject = Camera.main != null ? Camera.main.transform : null;
			return a;
		}

		private static TMP_Text Text(string name, Transform parent)
		{
			return Build.Add<TextMeshPro>(name, parent);
		}

		private void Funds(SSMenuSheet sheet)
		{
			UILabel funds = Build.Label("Funds", Panel(sheet));
			funds.gameObject.AddComponent<TweenScale>().enabled = false;
			sheet.Funds = funds;
			Build.Button("AddFundsBtn", Panel(sheet), sheet, "OnAddFundsBtn");
		}

		private void Welcome(WelcomeSheet w, GarageSheet garage)
		{
			Transform p = Panel(w);
			Funds(w);
			w.DepConf = _depot;
			w.Garage = garage;
			w.GarageAnim = Path("ToGarage");
			w.FuelBtn = Build.Button("FuelBtn", p, w, "OnBuyFuel");
			w.FuelLevel = Build.Label("FuelLevel", w.FuelBtn.transform);
			w.FuelFace = Build.Add<UISprite>("FuelFace", w.FuelBtn);
			w.Version = Build.Label("Version", p);
			w.AchievementsBtn = Build.Button("AchievementsBtn", p, w, "OnAchievements").gameObject;
			w.TMP_Funds = Text("TMP_Funds", p);
			w.TMP_Patients = Text("TMP_Patients", p);
			w.TMP_Vehicle = Text("TMP_Vehicle", p);
			Build.Button("StartBtn", p, w, "OnStartGame");
			Build.Button("GarageBtn", p, w, "OnGarage");
			Build.Button("FacebookBtn", p, w, "OnFacebook");
			Build.Button("ExitBtn", p, w, "OnExitGame");
		}

		private void Garage(GarageSheet g, WelcomeSheet welcome)
		{
			Transform p = Panel(g);
			Funds(g);
			g.PrevSheet = welcome;
			g.VehicleSpawnLocation = Build.Make("VehicleSpawn", (Transform)null).transform;
			g.LCD = Build.Add<LCDVehicle>("LCD", p);
			g.LCD.VehicleName = Build.Label("VehicleName", g.LCD);
			g.LCD.EnginePower = Build.Label("EnginePower", g.LCD);
			g.LCD.Property1 = Build.Label("Torque", g.LCD);
			g.LCD.Property2 = Build.Label("Gears", g.LCD);
			g.LCD.Property3 = Build.Label("Patients", g.LCD);
			g.LCD.Property4 = Build.Label("LifeSupport", g.LCD);
			g.LCD.Mileage = Build.Label("Mileage", g.LCD);
			Build.Button("BackBtn", p, g, "OnPrevButton");
		}
	}
}
