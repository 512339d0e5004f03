/*
 * Holds one depot upgrade's data, with ownership kept in the local player's item list.
 */
using UnityEngine;

public class DepotProperties : MonoBehaviour
{
  public int    ID = -1;
	public string Name;
  public string[] ObjectName;
  
  public float BurnModifier;
	public float CapacityModifier;
  
  public int    Price;
  public int    UnlockValue;
  public DepotProperties DependsOn;
  
  public string SpriteName;

  public string IAPId;

  LocalPlayer _local;

  public bool Owned
  {
    get
    {
      if(_local == null)
        _local = LocalPlayer.Instance();

      // ID 0 always counts as owned; the setter ignores IDs 0 and below, including the default -1.
      return (ID == 0 || _local.IsItem(ID));
    }
    set
    {
      if(_local == null)
        _local = LocalPlayer.Instance();
      if(ID > 0)
      {
        if(value)
          _local.AddItem(ID);
        else
          _local.RemoveItem(ID);
      }
    }
  }
}
