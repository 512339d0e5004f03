// The world's dialogs, hidden until the game shows them, each fading in and out (Scenes.Dialog) with its labels
// and its buttons wired to their handlers as the editor did: fuel, roadside help, reward, toll, car wash and GPS.
using UnityEngine;

namespace Host
{
	public static class WorldDialogs
	{
		public static void All(GameMenuHelper hud, Transform ui)
		{
			hud.BuyFuel = BuyFuel(ui);
			hud.Help = Help(ui);
			hud.Reward = Reward(ui);
			hud.Toll = Toll(ui);
			hud.Carwash = Carwash(ui);
			hud.SimpleGPS = Gps(ui);
		}

		// The slider chooses the fill; the ad button previews the fuel an ad buys, then buys it.
		public static BuyFuelUI BuyFuel(Transform ui)
		{
			BuyFuelUI d = Scenes.Dialog<BuyFuelUI>("BuyFuelUI", ui);
			d.Liters = Build.Label("Liters", d);
			d.Price = Build.Label("Price", d);
			d.Tank = Build.Add<UISlider>("FuelTank", d);
			d.Tank.onChange.Add(new EventDelegate(d, "OnFuelAmountChanged"));
			d.Thumb = Build.Add<UISprite>("Thumb", d.Tank);
			UIButton ad = Build.Button("AdFuelBtn", d, d, "SetAdsValues");
			d.PayAdsLbl = Build.Label("Label", ad);
			UIButton pay = Build.Button("PayBtn", d, d, "OnBuyMoney");
			UIButton cancel = Build.Button("CancelBtn", d, d, "OnBuyCancel");
			d.StaticUIObjects = new[] { pay.gameObject, ad.gameObject, cancel.gameObject };
			return d;
		}

		private static HelpUI Help(Transform ui)
		{
			HelpUI d = Scenes.Dialog<HelpUI>("Help", ui);
			Build.Label("Text", d, "Need help? Roadside help brings 20 litres of fuel.");
			d.PayLbl = PayButtons(d, out d.AdLbl);
			return d;
		}

		private static TollUI Toll(Transform ui)
		{
			TollUI d = Scenes.Dialog<TollUI>("Toll", ui);
			d.DescLbl = Build.Label("Description", d);
			d.PayLbl = PayButtons(d, out d.AdLbl);
			return d;
		}

		private static CarwashUI Carwash(Transform ui)
		{
			CarwashUI d = Scenes.Dialog<CarwashUI>("Carwash", ui);
			Build.Label("Text", d, "Wash your vehicle?");
			d.PayLbl = PayButtons(d, out d.AdLbl);
			return d;
		}

		// Pay, free by ad and cancel, wired to OnBuyMoney, OnBuyAds and OnBuyCancel; gives the pay and ad labels.
		private static UILabel PayButtons(MonoBehaviour d, out UILabel ad)
		{
			UILabel pay = Build.Label("Label", Build.Button("PayBtn", d, d, "OnBuyMoney"));
			ad = Build.Label("Label", Build.Button("AdBtn", d, d, "OnBuyAds"));
			Build.Button("CancelBtn", d, d, "OnBuyCancel");
			return pay;
		}

		// The reward counts up (reward, new items, bonus); the bonus button adds the ad value after an ad, the booster
		// label shows while a credit booster doubles the pay, and the next emergency can be chosen at once.
		private static RewardUI Reward(Transform ui)
		{
			RewardUI d = Scenes.Dialog<RewardUI>("Reward", ui);
			d.Reward = Scroller("Reward", d);
			d.Unlocks = Scroller("Unlocks", d);
			d.Bonus = Scroller("Bonus", d);
			d.ActiveBooster = new[] { Build.Label("Booster", d, "Credit booster x2").gameObject };
			d.BoosterReward = Build.Label("BoosterReward", d);
			d.Emergency = Emergency("Emergency", d, d, "OnNavigateEmergency");
			d.AdLbl = Build.Label("Label", Build.Button("BonusBtn", d, d, "OnBonus"));
			Build.Button("OkBtn", d, d, "OnOk");
			return d;
		}

		private static ProgressScroller Scroller(string name, Component parent)
		{
			ProgressScroller s = Build.Add<ProgressScroller>(name, parent);
			s.ActiveValue = s.gameObject.AddComponent<UILabel>();
			s.ActiveValue.gameObject.AddComponent<TweenScale>().enabled = false;
			s.Progress = Build.Add<UISlider>("Progress", s);
			s.Duration = 2f;
			return s;
		}

		// An emergency to choose: its name and distance, and a dot in its category's colour.
		private static UIButton Emergency(string name, Component parent, MonoBehaviour target, string method)
		{
			UIButton b = Build.Button(name, parent, target, method);
			b.gameObject.AddComponent<Tag>();
			UISprite dot = Build.Add<UISprite>("Dot", b);
			dot.spriteName = "Dot";
			b.gameObject.AddComponent<WidgetHelper>().Widgets = new UIWidget[] { Build.Label("Label", b), dot };
			return b;
		}

		// Up to four emergencies, the newly affordable items, and the way to fuel or to the depot/hospital.
		private static SimpleGPSUI Gps(Transform ui)
		{
			SimpleGPSUI d = Scenes.Dialog<SimpleGPSUI>("SimpleGPS", ui);
			d.Emergencies = new UIButton[4];
			for (int i = 0; i < d.Emergencies.Length; i++)
			{
				d.Emergencies[i] = Emergency("Emergency" + i, d, d, "OnNavigateEmergency");
			}
			d.NewItems = Build.Label("NewItems", d);
			Build.Button("NavFuel", d, d, "OnNavigateFuel");
			Build.Button("NavDepot", d, d, "OnNavigateDepot");
			Build.Button("CancelBtn", d, d, "OnCancel");
			return d;
		}
	}
}
