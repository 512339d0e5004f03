/*
 * Shows an upgrade on the LCD. The description is built from the engine, gearbox and fuel tank
 * parts the upgrade changes, joined by commas, and fuel use is compared with the vehicle's current
 * consumption.
 */
using UnityEngine;

public class LCDUpgrade : MonoBehaviour
{
	public UILabel Property1;
	public UILabel Property2;
	public UILabel Property3;
	
	public void Set(UpgradeProperties p, VehicleProperties vp)
	{
		if(p)
		{
			Property1.text 	= p.Name;
			Property2.text 	= GetDescription(p, vp);
			if(p.DependsOn != null)
				Property3.text 	= "Requires '" + p.DependsOn.Name + "'";
			else
				Property3.text 	= string.Empty;
		}
		else
		{
			Property1.text 	= string.Empty;
			Property2.text 	= string.Empty;
			Property3.text 	= string.Empty;
		}
	}

	/// <summary>
	/// Each part adds ", " first only when text already exists, so the result never starts with a
	/// comma, and an upgrade with none of these parts gives an empty string.
	/// </summary>
	private string GetDescription(UpgradeProperties p, VehicleProperties vp)
	{
		string result = string.Empty;

		if(p.Engine != null)
		{
			if(p.Engine.TorqueCurve != null)
			{
				int rpm, value;
				EngineData.GetMaxPower(p.Engine.TorqueCurve, out value, out rpm);
				// The "+" is added only for positive power; zero or negative values show their own
				// number, so 15 at 6000 reads "+15 HP @6000RPM".
				if(value > 0)
					result += "+";
				result += value.ToString() + " HP";
				result += " @" + rpm.ToString() + "RPM";
			}

			if(p.Engine.FuelConsumption != 0f)
			{
				if(result.Length > 0)
					result += ", ";

				if(p.Engine.FuelConsumption > 0)
					result += "+";
				else
					result += "-";
				// The change is a percentage of the vehicle's consumption, with the sign written
				// separately; a change of -0.5 on a base of 2.5 gives -20, shown as "-20% fuel
				// consumption".
				result += Mathf.Abs(Mathf.RoundToInt(p.Engine.FuelConsumption * 100 / vp.GetFuelConsumption())).ToString() + "% fuel consumption";				
			}
		}

		if(p.Gearbox != null)
		{
			// Two entries of the gear array are not counted, so a 7-entry array is listed as "5
			// gears", and arrays of two or fewer list no gear count.
			if(p.Gearbox.Gears.Length > 2)
			{
				if(result.Length > 0)
					result += ", ";

				result += (p.Gearbox.Gears.Length - 2).ToString() + " gears";
			}

			if(result.Length > 0)
				result += ", ";
			result += p.Gearbox.FinalDrive.ToString() + " final drive, " + p.Gearbox.ShiftTime.ToString() + " shift time";
		}

		if(p.FuelTank != 0f)
		{
			if(result.Length > 0)
				result += ", ";

			result += "+" + p.FuelTank.ToString() + "L";
		}

		return result;
	}
}
