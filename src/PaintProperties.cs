/*
 * Describes one paint option with its material, and ties its Owned state to the local player's
 * item list. A custom paint takes the colour the player picks and can be bought again.
 */
using UnityEngine;

public class PaintProperties : MonoBehaviour {
	
	public string Name;							//Name of Paint
	public string IAPId;						//Android Id
	public int ID = -1;							//Full ID for player items
	public int Price;							//0 If Unlockable and IAPId if it's a Purchase
	public bool Custom;							//Colour picked by the player
	
	//
	//Unlocking
	//
	public int UnlockValue {
		get
		{
			return 0;
		}
	}
	
	public Material Mat;
	
	LocalPlayer _local;
	
	public bool Owned
	{
		get { 
			if(_local == null)
				_local = LocalPlayer.Instance();
			// Paint 0 always counts as owned, and setting Owned changes the item list only for
			// positive IDs.
			return ID == 0 || _local.IsItem(ID); 
		}
		set
		{
			if(_local == null)
				_local = LocalPlayer.Instance();
			if( ID > 0 ){
				if(value)
					_local.AddItem(ID);
				else
					_local.RemoveItem(ID);
			}
		}
	}
}
