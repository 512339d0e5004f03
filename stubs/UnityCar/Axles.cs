// Stand-in for UnityCar's Axles, Axle and Wheel (vehicle-physics asset): the vehicle's axles and their wheels as
// plain settings. The speed/heading model of CarController uses only the front axle's maxSteeringAngle; the
// suspension and grip values the game sets are kept, and the wheels report no lateral slip.
using System;
using System.Collections.Generic;
using UnityEngine;

public class Axles : MonoBehaviour
{
	public Axle frontAxle = new Axle();
	public Axle rearAxle = new Axle();
	public Axle[] otherAxles = new Axle[0];

	public Wheel[] allWheels
	{
		get
		{
			List<Wheel> wheels = new List<Wheel>(frontAxle.wheels);
			wheels.AddRange(rearAxle.wheels);
			foreach (Axle a in otherAxles)
				wheels.AddRange(a.wheels);
			return wheels.ToArray();
		}
	}
}

[Serializable]
public class Axle
{
	public Wheel[] wheels = new Wheel[0];
	public float maxSteeringAngle = 30f;
	public float suspensionTravel = 0.2f;
	public float suspensionRate;
}

public class Wheel : MonoBehaviour
{
	public GameObject model;
	public float suspensionRate;
	public float gripSlip;
	public float gripVelo;
	public float lateralSlip;
}
