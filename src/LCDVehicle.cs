/*
 * Fills the vehicle LCD from stored properties and the live drivetrain, and shows placeholder
 * dashes when either one is missing.
 */
using UnityEngine;

public class LCDVehicle : MonoBehaviour
{
	public UILabel VehicleName;
	public UILabel EnginePower;
	public UILabel Property1;
	public UILabel Property2;
    public UILabel Property3;
    public UILabel Property4;
	public UILabel Mileage;
	
	public void SetVehicle(VehicleProperties vp, Drivetrain drive)
	{
		if(vp && drive)
		{
			int hp, rpm;
			TorqueCurveData[] tcd = vp.GetTorqueCurve();
			EngineData.GetMaxPower(tcd, out hp, out rpm);
			VehicleName.text	= vp.Name;
			EnginePower.text 	= hp + "HP";

			// hp and rpm are reused for the torque result, so Property1 shows maximum torque in
			// Nm.
			EngineData.GetMaxTorque(tcd, out hp, out rpm);
			Property1.text 		= hp + "Nm";
			// As in LCDUpgrade, two entries of gearRatios are not counted as gears.
			Property2.text 		= (drive.gearRatios.Length - 2).ToString() + " gears";
			Property3.text 		= vp.Patients.ToString() + (vp.Patients == 1 ? " patient" : " patients"); 
			Property4.text 		= "+" + vp.GetLifeSupport() + "% Life support";
			// Mileage is divided by 1000 before it is shown with the km suffix.
			Mileage.text 		= vp.Mileage/1000 + " km";
		}
		else
		{
			VehicleName.text	= "-";
			EnginePower.text 	= "-hp";
			Property1.text 		= string.Empty;
			Property2.text 		= string.Empty;
			Property3.text 		= string.Empty;
			Property4.text 		= string.Empty;
			Mileage.text 		= "-km";
		}
	}
}
