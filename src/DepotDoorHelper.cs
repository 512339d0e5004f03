/*
 * Looks up the parent IWDepot at Start; the door open and door closed handlers are empty.
 */
using UnityEngine;

public class DepotDoorHelper : MonoBehaviour 
{
  private IWDepot _depot;
  
  private void Start()
  {
    _depot = GetComponentInParent<IWDepot>();
  }
  
  void OnDoorClosed()
  {
  }
  
  void OnDoorOpen()
  {
  }
}
