/*
 * Describes one wheel option with its front and rear meshes and a second material, and ties its
 * Owned state to the local player's item list.
 */
using UnityEngine;

public class WheelProperties : MonoBehaviour {
	
	public string Name;							//Name of Wheel
	public string IAPId;						//Android Id
	public int ID = -1;							//Full ID for player items
	public int Price;							//0 If Unlockable and IAPId if it's a Purchase
	
	//
	//Unlocking
	//
	public int UnlockValue {
		get
		{
			return 0;
		}
	}
	
	public Mesh FrontMesh;
	public Mesh RearMesh;
	
	public Material SecondMaterial;
	
	LocalPlayer _local;
	
	public bool Owned
	{
		get { 
			if(_local == null)
				_local = LocalPlayer.Instance();
			// Wheel 0 always counts as owned, and setting Owned changes the item list only for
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
