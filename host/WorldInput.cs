// The driving controls of the HUD, one PlayerInput per input mode in InputMode order (the value of the
// chosen input toggle): 0 tilt, 1 buttons, 2 steering wheel, 3 sliders. Each has the turn signals, the horn
// and the gearboxes (index = gearbox type: 1 automatic D/R, 2 manual gears 1-5 and R, which PlayerInput.SetGear
// lights, 3 manual with shifter: the gate of a gear stick, R and 1-5, which shows no lit gear) wired as the editor did.
using UnityEngine;

namespace Host
{
	public static class WorldInput
	{
		public static PlayerInput[] All(Transform hud)
		{
			TiltPlayerInput tilt = Common<TiltPlayerInput>("TiltInput", hud);
			tilt.AccelObject = Pedal("Accel", tilt);
			tilt.BrakeObject = Pedal("Brake", tilt);

			ButtonPlayerInput buttons = Common<ButtonPlayerInput>("ButtonInput", hud);
			buttons.SteerLeftObject = Pedal("SteerLeft", buttons);
			buttons.SteerRightObject = Pedal("SteerRight", buttons);
			buttons.AccelObject = Pedal("Accel", buttons);
			buttons.BrakeObject = Pedal("Brake", buttons);

			WheelPlayerInput wheel = Common<WheelPlayerInput>("WheelInput", hud);
			wheel.WheelObject = Pedal("Wheel", wheel);
			wheel.AccelObject = Pedal("Accel", wheel);
			wheel.BrakeObject = Pedal("Brake", wheel);

			AxisPlayerInput axis = Common<AxisPlayerInput>("AxisInput", hud);
			axis.Steering = Build.Add<UISlider>("Steering", axis);
			axis.Steering.value = 0.5f;
			axis.SteerObject = axis.Steering.gameObject;
			axis.Accelerator = Build.Add<UISlider>("Accelerator", axis);
			axis.Accelerator.value = 0.5f;
			axis.AccelObject = axis.Accelerator.gameObject;

			return new PlayerInput[] { tilt, buttons, wheel, axis };
		}

		private static GameObject Pedal(string name, Component parent)
		{
			return Build.Add<UISprite>(name, parent).gameObject;
		}

		private static T Common<T>(string name, Transform hud) where T : PlayerInput
		{
			T pi = Build.Add<T>(name, hud, false);
			pi.DirLeft = Build.Button("DirLeft", pi, pi, "OnDirLeft").gameObject;
			pi.DirLeft.AddComponent<UISprite>();
			pi.DirRight = Build.Button("DirRight", pi, pi, "OnDirRight").gameObject;
			pi.DirRight.AddComponent<UISprite>();
			pi.Horn = Pedal("Horn", pi);

			GameObject automatic = Build.Make("Automatic", pi, false);
			pi.SemiautoDrive = GearButton("Drive", automatic, pi, "OnDrive", "D");
			pi.SemiautoReverse = GearButton("Reverse", automatic, pi, "OnReverse", "R");

			GameObject manual = Build.Make("Manual", pi, false);
			pi.Gears = new GameObject[6];
			for (int g = 0; g < 5; g++)
			{
				pi.Gears[g] = Gear(manual, pi, g);
			}
			pi.Gears[5] = Gear(manual, pi, -1);
			pi.Gearboxes = new GameObject[] { null, automatic, manual, Shifter(pi) };
			return pi;
		}

		private static GameObject Shifter(PlayerInput pi)
		{
			GameObject shifter = Build.Make("Shifter", pi, false);
			for (int g = -1; g < 5; g++)
			{
				Gear(shifter, pi, g);
			}
			return shifter;
		}

		// The button of gear g (its Tag; -1 is reverse), named and labelled R, 1, 2...
		private static GameObject Gear(GameObject parent, PlayerInput pi, int g)
		{
			string gear = g < 0 ? "R" : (g + 1).ToString();
			GameObject b = GearButton("Gear" + gear, parent, pi, "OnGear", gear);
			b.AddComponent<Tag>().IntValue = g;
			return b;
		}

		private static GameObject GearButton(string name, GameObject parent, PlayerInput pi, string method, string text)
		{
			UIButton b = Build.Button(name, parent.transform, pi, method);
			b.gameObject.AddComponent<UISprite>();
			b.gameObject.AddComponent<BoxCollider>();
			Build.Label("Label", b, text);
			return b.gameObject;
		}
	}
}
