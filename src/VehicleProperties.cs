/*
 * Holds one vehicle's per-player state and the parts attached beneath it. Wheels, paints, upgrades
 * and life-support parts are found lazily among child components and then cached. The active wheel
 * and paint, fuel, climate, dirt, spawn cell, map and story state round-trip through the Data
 * dictionary. The Get methods start from the built-in Engine, Gearbox, Tank and LifeSupport and
 * fold in every owned upgrade. Gearbox values are replaced by the last owned upgrade that has one,
 * while fuel consumption, tank, life support and torque are summed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class VehicleProperties : MonoBehaviour {
	
	public int ID;
	public string Name;
	public string IAPId;
	public int Price;
	public GameObject Prefab;
	
	//Vehicle has built-in engine, gearbox, tank and lifesupport
	public EngineData Engine;
	public GearboxData Gearbox;
	public float Tank;
	public float LifeSupport;
	
	int _dataIdx;
	
	bool _owned;
		
	float _fuellevel = 100;
	int _activewheel;
	int _activepaint;
	/// <summary>
	/// Indexed by (int)AccessoryType, with five slots where zero means none; when all five are zero
	/// the array is left out of saved Data.
	/// </summary>
	int[] _accessories = new int[5];
	int _mileage;
	
	//Components added with upgrades
	WheelProperties[] _wheels;
	PaintProperties[] _paints;
	UpgradeProperties[] _upgrades;
	LifeSupportProperties[] _lifesupport;
	
	//Data for story areas
	int _patients;
	string _spawncell;
	string _map;
	/// <summary>
	/// 1.0 is the default and is not saved; only values below 1.0 are written, rounded to two
	/// decimal places.
	/// </summary>
	float _dirt = 1.0f;
	bool _indepot = true;
	
	
	/// <summary>
	/// Bit field where bit 1 set means not outside and bit 2 set means snow; SetClimate builds it
	/// and Snow and Outside read it, so snow indoors is 1 + 2 = 3.
	/// </summary>
	int _climate;
	bool _ticket=false;
	
	//Special custom data from story code
	IDictionary _state;
	
	Color _customColor = Color.white;
	
	//
	//Unlocking
	//
	public int UnlockValue {
		get
		{
			return 0;
		}
	}
	
	//
	// Custom Color
	//
	public Color CustomColor {
		get
		{
			return _customColor;
		}
		set
		{
			_customColor = value;
		}
	}
	
	//
	// Climate
	//
	public bool Snow
	{
		get { return (_climate & 2) > 0; }
	}
	
	public bool Outside
	{
		get { return (_climate & 1) == 0; }
	}
	

	//
	//SpawnCell
	//
	public string SpawnCell
	{
		get
		{
			return _spawncell;
		}
		set
		{
			_spawncell = value;
		}
	}
	
	public float Dirt {
		get
		{
			return _dirt;
		}
		set
		{
			_dirt = value;
		}
	}
	
	//
	//WorldMap
	//
	public string WorldMap
	{
		get
		{
			return _map;
		}
		set
		{
			_map = value;
		}
	}
	
	//
	// Ticket
	//
	public bool Ticket
	{
		get
		{
			return _ticket;
		}
		set
		{
			_ticket = value;
				
		}
	}
	
	//
	// Custom State
	//
	public IDictionary State
	{
		get
		{
			return _state;
		}
		set
		{
			_state = value;
		}
	}
	
	//
	//Mileage Driven by Player
	//
	public int Mileage {
		get { return _mileage; }
		set { _mileage = value; }
	}
	
	//
	//Number of Patients
	//
	public int Patients
	{
		get { return _patients; }
		set { _patients = value; }
	}
	
	//
	//InDepot
	//
	public bool InDepot
	{
		get { return _indepot; }
		set { _indepot = value; }
	}
	
	//
	//Wheel and Paint Accessories
	//
	public int[] Accessories
	{
		get
		{
			return _accessories;	
		}
	}
	
	//
	//Data Index
	//
	public int DataIdx
	{
		get
		{
			return _dataIdx;
		}
		set
		{
			_dataIdx = value;
		}
	}
	
	//
	//Fuel Level
	//
	public float Fuel {
		get { return _fuellevel; }
		set {
			// A NaN value is stored as an empty tank (0) instead of being kept.
			if(float.IsNaN(value))
				_fuellevel = 0;
			else
				_fuellevel = value;
		}
	}
	
	//
	//Owned
	//
	public bool Owned {
		get { return _owned; }
		set { _owned = value;  }
	}
	
	//
	//Paints
	//
	public int ActivePaint {
		get { return _activepaint; }
		set { _activepaint = value; }
	}
	
	//
	//Wheels
	//
	public int ActiveWheel {
		get { return _activewheel; }
		set { _activewheel = value; }
	}
	
	//
	//Accessories
	//
	public int GetAccessory (AccessoryType t){
		return _accessories[(int)t];
	}
	
	public void SetAccessory (AccessoryType t, int id){
		_accessories[(int)t] = id;
	}
	
	//
	//Upgrades
	//
	public UpgradeProperties[] Upgrades {
		get 
		{
			// The cache is refilled whenever it is empty, so a vehicle without upgrades searches
			// its children again on every access.
			if(_upgrades == null || _upgrades.Length == 0)
				_upgrades = GetComponentsInChildren<UpgradeProperties>();
			
			return _upgrades;
		}
		
	}
	
	public UpgradeProperties GetUpgrade(int id){
		foreach(UpgradeProperties u in Upgrades){
			if(u.ID == id)
				return u;	
		}
		return null;
	}
	
	//
	//Life Support
	//
	public LifeSupportProperties[] LifeSupportArray{
		get
		{
			if(_lifesupport == null || _lifesupport.Length == 0)
				_lifesupport = GetComponentsInChildren<LifeSupportProperties>();
			
			return _lifesupport;
		}
	}
	
	public LifeSupportProperties GetLifeSupport (int id){
		foreach(LifeSupportProperties u in LifeSupportArray){
			if(u.ID == id)
				return u;	
		}
		return null;
	}
	
	/// <summary>
	/// Adds every owned life-support part to the built-in LifeSupport; parts that are not owned add
	/// nothing.
	/// </summary>
	public float GetLifeSupport(){
		float result = LifeSupport;
		foreach(LifeSupportProperties u in LifeSupportArray){
			if(u.Owned)
				result += u.LifeSupport;
		}
		return result;
	}
	
	//
	//Wheels
	//
	public WheelProperties[] Wheels {
		get
		{
			if(_wheels == null || _wheels.Length == 0)
				_wheels = GetComponentsInChildren<WheelProperties>();
			
			return _wheels;
		}
	}
	
	public WheelProperties GetWheel (int id){
		foreach(WheelProperties w in Wheels){
			if(w.ID == id)
				return w;
		}
		
		// An unknown id falls back to wheel 0 and also resets the active wheel to 0; if wheel 0 is
		// missing too, the id 0 check ends the recursion and null is returned.
		if(id != 0){
			_activewheel = 0;
			return GetWheel(0); 	//Use 0 if not found
		}
		
		return null;
	}
	
	public WheelProperties GetWheel (){
		return GetWheel (_activewheel);
	}
	
	//
	//Paints
	//
	public PaintProperties GetPaint(){
		return GetPaint(_activepaint);
	}
	
	public PaintProperties GetPaint (int id){
		foreach(PaintProperties w in Paints ){
			if(w.ID == id)
				return w;
		}
		
		// Same fallback as for wheels: an unknown id resets the active paint to 0 and returns
		// paint 0, or null if that is missing.
		if(id != 0){
			_activepaint = 0;
			return GetPaint(0); 	//Use 0 if not found
		}
		
		return null;
	}
	
	public PaintProperties[] Paints {
		get
		{
			if(_paints == null || _paints.Length == 0)
				_paints = GetComponentsInChildren<PaintProperties>();
			
			return _paints;
		}
	}
	
	//
	//Gearbox and Engine After Upgrades
	//
	public float GetShiftTime(){
		float time = Gearbox.ShiftTime;
		// Each owned gearbox upgrade overwrites the previous value, so with several owned the last
		// one in child order wins.
		for(int i = 0; i < Upgrades.Length;i++){
			UpgradeProperties up = Upgrades[i];
			if(up.Owned && up.Gearbox != null)
				time = up.Gearbox.ShiftTime;
		}
		return time;
	}
	
	public float GetFinalDrive(){
		float df = Gearbox.FinalDrive;
		for(int i = 0; i < Upgrades.Length;i++){
			UpgradeProperties up = Upgrades[i];
			if(up.Owned && up.Gearbox != null)
				df = up.Gearbox.FinalDrive;
		}
		return df;
	}
	
	public float[] GetGears(){
		float[] gears = Gearbox.Gears;
		for(int i = 0; i < Upgrades.Length;i++){
			UpgradeProperties up = Upgrades[i];
			// Gear arrays with two or fewer entries are ignored, so such an upgrade leaves the
			// previous gear set in place.
			if(up.Owned && up.Gearbox != null && up.Gearbox.Gears.Length > 2)
				gears = up.Gearbox.Gears;
		}
		return gears;
	}
	
	public float GetFuelConsumption(){
		// This value is additive, unlike the gearbox values: a base of 1.0 plus owned engine
		// upgrades of 0.2 and 0.3 gives 1.5.
		float fc = Engine.FuelConsumption;
		for(int i = 0; i < Upgrades.Length;i++){
			UpgradeProperties up = Upgrades[i];
			if(up.Owned && up.Engine != null)
				fc += up.Engine.FuelConsumption;
		}
		
		return fc;
	}
	
	public float GetTankCapacity(){
		// Every owned upgrade adds its FuelTank, including upgrades that have neither an engine
		// nor a gearbox.
		float cap = Tank;
		for(int i = 0; i < Upgrades.Length;i++){
			UpgradeProperties up = Upgrades[i];
			if(up.Owned)
				cap += up.FuelTank;
		}
		return cap;
	}
	
	public TorqueCurveData[] GetTorqueCurve(){
		// Builds new points rather than reusing the Engine's, so adding upgrade torque does not
		// write into Engine.TorqueCurve.
		TorqueCurveData[] result = new TorqueCurveData[Engine.TorqueCurve.Length];
		//create the array and copy curve
		for(int i = 0; i < result.Length;i++){
			result[i] = new TorqueCurveData();
			result[i].rpm = Engine.TorqueCurve[i].rpm;
			result[i].torque = Engine.TorqueCurve[i].torque;
		}
		
		for(int k = 0;k < Upgrades.Length;k++){			//now make changes
			UpgradeProperties up = Upgrades[k];
			if(up.Owned && up.Engine != null){
				for(int i = 0; i < result.Length;i++){
					// Upgrade torque is sampled at the base curve's rpm points, so the result
					// keeps the base curve's point count and rpm spacing.
					result[i].torque += up.Engine.GetTorqueAtRpm(result[i].rpm);
				}
			}
		}
		
		return result;
	}
	
	
	//
	//Custom Data
	//
	public object Data{
		get
		{
			// Only id is always written; every other key is added only when it differs from its
			// default.
			Dictionary<string,object> result = new Dictionary <string, object>();
			result.Add("id",ID);
			
			if(_activewheel > 0)
				result.Add("Wheel",_activewheel);
			if(_activepaint > 0)
				result.Add("Paint",_activepaint);
			if(_fuellevel != 100)
				result.Add("Fuel",_fuellevel);
			if(!string.IsNullOrEmpty(_spawncell))
				result.Add("Spawn",_spawncell);
			if(!string.IsNullOrEmpty(_map))
				result.Add("Map",_map);
			if(_ticket)
				result.Add("ticket",1);
			if(_climate > 0)
				result.Add("Climate",_climate);
			if(_dirt < 1.0f)
				result.Add ("Dirt",(float)System.Math.Round(_dirt,2));
			// Written as an NGUI color string; the setter reads it back with NGUIText.ParseColor.
			if(_customColor != Color.white)
				result.Add ("CustomColor",NGUIText.EncodeColor(_customColor));
			if(!_indepot)
				result.Add ("InDepot",_indepot);
			if(_state != null)
				result.Add("State",_state);
			if(_accessories[0] != 0 || _accessories[1] != 0 || _accessories[2] != 0 || _accessories[3] != 0 || _accessories[4] != 0)
				result.Add("Accessories",_accessories);
			
			return result;
		}
		
		set
		{
			// id, Wheel and Paint are always reassigned through SSTools.GetDictInt whether or not
			// their keys are present; every other field changes only when its key exists.
			IDictionary dict = value as IDictionary;
			
			ID = SSTools.GetDictInt("id", dict);
			
			_activewheel = SSTools.GetDictInt ("Wheel", dict);
			
			_activepaint = SSTools.GetDictInt ("Paint", dict);
			
			if(dict.Contains("Fuel"))
				_fuellevel = SSTools.GetDictFloat("Fuel", dict);
			
			if(dict.Contains("Climate"))
				_climate = SSTools.GetDictInt("Climate", dict);
			
			if(dict.Contains ("State"))
				_state = dict["State"] as IDictionary;
			
			if(dict.Contains ("Spawn"))
				_spawncell = dict["Spawn"] as string;
			
			if(dict.Contains ("Map"))
				_map = dict["Map"] as string;
			
			if(dict.Contains ("ticket"))
				_ticket = SSTools.GetDictInt("ticket", dict) == 1;
			
			if(dict.Contains("Dirt"))
				_dirt = SSTools.GetDictFloat("Dirt", dict);
			
			if(dict.Contains("CustomColor"))
				_customColor = NGUIText.ParseColor(SSTools.GetDictString("CustomColor", dict), 0);
			
			if(dict.Contains("InDepot"))
				_indepot = SSTools.GetDictBool("InDepot", dict);
			
			if(dict.Contains ("Accessories")){
				IList accees = dict["Accessories"] as IList; 
				// Copies at most five entries, and a shorter saved list leaves the remaining slots
				// unchanged; each entry is unboxed as long before narrowing to int.
				for(int i = 0; i < _accessories.Length;i++){
					if(i >= accees.Count)
						break;
					_accessories[i] = (int)(long)accees[i];
				}
			}
		}
	}
	
	public void SetClimate ( bool snow, bool outside ){
		// Resets first so bits from the previous climate do not carry into the new value.
		_climate = 0;
		if(!outside)_climate +=1;
		if(snow)_climate += 2;
	}
	
	public void CopyUnlocks (){}
}
