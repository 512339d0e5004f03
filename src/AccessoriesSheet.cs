/*
 * Opens the accessory picker for one category. The pressed button's Tag integer selects an
 * AccessoryType, and the vehicle's accessories of that type are copied into a new list. The
 * AccessorySheet gets that list, the type and that category's camera path animator, and is then
 * activated.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AccessoriesSheet : SSMenuSheet 
{
	public AccessorySheet Accessory;
	public CameraPathAnimator ToMisc;
	public CameraPathAnimator ToBeacons;
	public CameraPathAnimator ToExhaust;
	public CameraPathAnimator ToBullbar;
	public CameraPathAnimator ToSunshade;
	
	private VehicleInputManager _vim;

	public VehicleInputManager VIM
	{
		get
		{
			return _vim;
		}
		set
		{
			_vim = value;
		}
	}

    public void OnAccessory()
    {
		Tag tag = UIButton.current.GetComponent<Tag>();
		List<AccessoryProperties> items = new List<AccessoryProperties>();
		foreach(AccessoryProperties prop in _vim.Accessories)
        {
			if(prop.Type == (AccessoryType)tag.IntValue)
            {
				items.Add(prop);
            }
        }

		CameraPathAnimator animator = null;
		AccessoryType type = (AccessoryType)tag.IntValue;
		// A type with no branch here leaves animator null. The sheet switch then uses the default
		// TransitionTime and no camera path plays.
		if(type == AccessoryType.eBeacons)
        {
			animator = ToBeacons;
        }
		else if(type == AccessoryType.eBullbar)
        {
			animator = ToBullbar;
        }
		else if(type == AccessoryType.eExhaust)
        {
			animator = ToExhaust;
        }
		else if(type == AccessoryType.eMisc)
        {
			animator = ToMisc;
        }
		else if(type == AccessoryType.eSunshade)
        {
			animator = ToSunshade;
        }

		Accessory.Accessories = items;
		Accessory.AccessoryType = type;
		Accessory.PrevAnim = animator;
		// When an animator exists, the transition lasts as long as its camera path. The path plays
		// forward only if the manager accepts the sheet switch.
		if(_manager.ActivateSheet(Accessory, false, (animator != null) ? animator.animationDuration : TransitionTime) == true)
        {
			if(animator != null)
            {
				animator.PlayForward();
            }
        }
    }
}
