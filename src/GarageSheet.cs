/*
 * Runs the garage screen and its showroom vehicle. It spawns the selected vehicle's prefab at the
 * spawn point with input turned off, applies its stored properties and shows them on the LCD. Its
 * buttons open sub-sheets, and some of them play a camera path. The wheels, paints and accessories
 * sheets get the live vehicle's input manager, so a vehicle must be spawned before those buttons
 * are used.
 */
using UnityEngine;

public class GarageSheet : SSMenuSheet
{
    public LCDVehicle             LCD;
    public MenuSheet              VehiclesSheet;
    public MenuSheet              LifeSupport;
    public MenuSheet              Upgrades;
    public WheelsSheet            Wheels;
    public PaintsSheet            Paints;
    public AccessoriesSheet       Accessories;

    public Transform              VehicleSpawnLocation;

    public CameraPathAnimator     ToWheelsAnim;
    public CameraPathAnimator     ToAccessoriesAnim;
    public CameraPathAnimator     ToLifeSupportAnim;

    private GameObject            _activeVehicle;
    /// <summary>
    /// Starts at -1 so the first SpawnVehicle call is never skipped as a repeat.
    /// </summary>
    private int                   _spawnedid = -1;

	/// <summary>
	/// Returns null when no vehicle is spawned; callers such as LifeSupportSheet check this before
	/// using it.
	/// </summary>
	public VehicleInputManager	 VIM
	{
		get
		{
			if(_activeVehicle)
				return _activeVehicle.GetComponent<VehicleInputManager>();
			else
				return null;
		}
	}

	public void SpawnVehicle(int id)
	{
		// Asking for the id already recorded returns at once, so the current car is not rebuilt.
		if (_spawnedid == id)
			return;

		// destroy old vehicle
		if(_activeVehicle)
		{
			Object.DestroyObject(_activeVehicle);
		}
		_activeVehicle          	= null;
		VehicleProperties current 	= _data.GetVehicle(id);
		// The id is recorded even when no vehicle matches it, so later calls with that id return
		// at once and ResetProperties looks it up again.
		_spawnedid              	= id;

	    if (current == null)
		    return;
		
		// spawn new one, set up properties based off id
        _activeVehicle = Instantiate<GameObject>(current.Prefab, VehicleSpawnLocation.position, VehicleSpawnLocation.rotation);
        var vim        = _activeVehicle.GetComponent<VehicleInputManager>();
        // Input is disabled, and the exterior and interior object lists are hidden, so the garage
        // car takes no driving input.
        vim.enabled    = false;

        foreach(var go in vim.ExteriorObjects)
            go.SetActive(false);
        
        foreach(var go in vim.InteriorObjects)
            go.SetActive(false);
        
        Drivetrain de           = _activeVehicle.GetComponent<Drivetrain>();
        de.canStall             = true;
        SetProperties(current);
		vim.SetSuspensionProperties(vim.GetComponent<Rigidbody>().mass, 0.9f, 1.1f);
	}

    public void OnVehicles()
    {
        _manager.ActivateSheet(VehiclesSheet, false, 0.6f);
    }

    public void OnLifeSupport()
    {
		// The camera path plays only when the manager accepts the sheet change, and the sheet's
		// transition time is set to the path's duration so the two finish together.
		if(_manager.ActivateSheet(LifeSupport, false, ToLifeSupportAnim.animationDuration))
			ToLifeSupportAnim.PlayForward();
    }

    public void OnUpgrades()
    {
        _manager.ActivateSheet(Upgrades, false, 0.6f);
    }

	public void OnWheels()
	{
		Wheels.VIM         	= _activeVehicle.GetComponent<VehicleInputManager>();
		if(_manager.ActivateSheet(Wheels, false, ToWheelsAnim.animationDuration))
			ToWheelsAnim.PlayForward();
	}

	public void OnPaints()
	{
		Paints.VIM         	= _activeVehicle.GetComponent<VehicleInputManager>();
        _manager.ActivateSheet(Paints, false, 1f);
	}

    public void OnAccessories()
    {
        Accessories.VIM     = _activeVehicle.GetComponent<VehicleInputManager>();
		if(_manager.ActivateSheet(Accessories, false, ToAccessoriesAnim.animationDuration))
			ToAccessoriesAnim.PlayForward();
    }

    /// <summary>
    /// Reapplies the stored properties for the spawned id, dropping changes made only to the live
    /// vehicle.
    /// </summary>
    public void ResetProperties()
    {
		// reset vehicle to server version
		VehicleProperties vp = _data.GetVehicle(_spawnedid);
		SetProperties(vp);
    }

	private void SetProperties(VehicleProperties vp)
	{
		// Does nothing without a spawned vehicle or stored properties; the LCD is updated only
		// when one is assigned.
		if(_activeVehicle == null)
			return;

		if(vp == null)
			return;

		Drivetrain dt   	 = _activeVehicle.GetComponent<Drivetrain>();
        VehicleInputManager vim = _activeVehicle.GetComponent<VehicleInputManager>();
        vim.SetProperties(vp);
        
        if(LCD)
       		LCD.SetVehicle(vp, dt);
	}
	
	public override void OnFadeInStarted()
	{
		base.OnFadeInStarted();
		SpawnVehicle(_local.VehicleID);
        // SpawnVehicle returns early when the same vehicle is already spawned, so the properties
        // are applied again here to show any changes saved since the last visit.
        VehicleProperties vp = _data.GetVehicle(_spawnedid);
        if(_activeVehicle != null && vp != null)
        {
            SetProperties(vp);
        }
	}
	
	public void WashVehicle()
	{
		var vim 			 = _activeVehicle.GetComponent<VehicleInputManager>();

        VehicleProperties vp = _data.GetVehicle(_spawnedid);
        // Sets the same Dirt value on the stored data and on the live vehicle, so the two stay in
        // step.
        vp.Dirt 		     = 1f;

		vim.Dirt			 = 1f;
	}
}
