/*
 * Unity component that holds one upgrade's store data and reads or writes its ownership through
 * the local player's item list, keyed by ID.
 */
using UnityEngine;

public class LifeSupportProperties : MonoBehaviour
{
  public string Name;
  public string IAPId;
  public float LifeSupport;
  public int Price;
  public string SpriteName;
  public LifeSupportProperties DependsOn;
  private LocalPlayer _local;
  public int ID = -1;

  public int UnlockValue
  {
    get
    {
      return 0;
    }
  }

  public bool Owned
  {
    get
    {
      // Looked up on first use and cached, so both accessors share one player reference.
      if (this._local == null)
        this._local = LocalPlayer.Instance();
      if (this.ID != 0)
        return this._local.IsItem(this.ID);
      return true;
    }
    set
    {
      if (this._local == null)
        this._local = LocalPlayer.Instance();
      // Zero and negative IDs, including the default -1, are never passed to AddItem or
      // RemoveItem.
      if (this.ID <= 0)
        return;
      if (value)
        this._local.AddItem(this.ID);
      else
        this._local.RemoveItem(this.ID);
    }
  }
}
