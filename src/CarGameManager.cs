/*
 * Driving-scene manager. It spawns the player's vehicle once at a spawn point that subclasses
 * supply. It sets directional-light shadows from the local player's setting at start and again on
 * automatic quality lowering, which also shortens the camera far clip.
 */
using UnityEngine;
using System;

public class CarGameManager : GameManager
{
  public int LocalTestVehicle = -1;
  public Light DirectionalLight;
  public Camera MainCamera;
  
  protected GameObject _localVehicle;  
  
  public GameObject LocalVehicle
  {
    get { return _localVehicle; }
  }
  
  protected override void Awake()
  {
    base.Awake();
  }
  
  protected virtual Transform GetSpawnPoint(int vehicleid)
  {
    return null;
  }
  
  protected virtual void SpawnLocalVehicle(int vehicleID)
  {
    try
    {
      // Only one vehicle is spawned; later calls keep the existing one.
      if (_localVehicle != null)
        return;
      
      Transform sp = GetSpawnPoint(vehicleID);
      
      //move the spawn point to the ground
      Vector3 orgPos = sp.position;
      
      RaycastHit hit;
      // Probes 10 units down against layer 12 only (mask 1 << 12) and lifts the spawn 0.8 above
      // the hit; with no hit the spawn point is used as is.
      if(Physics.Raycast(orgPos, Vector3.down, out hit, 10.0f, 1 << 12))
      {
        sp.position = hit.point;
        sp.Translate(Vector3.up * 0.8f);
      }
      
      _localVehicle = Instantiate(GameData.GetVehicle(vehicleID).Prefab, sp.position, sp.rotation);
      _localVehicle.SetActive(true);
      
      // The shared spawn point is put back, so later spawns start from the same place.
      sp.position = orgPos;
      
      ExtractChildObjects eco = _localVehicle.GetComponent<ExtractChildObjects>();
      if (eco != null)
      {
        // Its listed objects go to the scene root, its main object becomes the local vehicle, and
        // the wrapper is destroyed.
        _localVehicle = eco.MainObject;
        foreach (GameObject go in eco.Objects)
        {
          go.transform.parent = null;
        }
        DestroyImmediate(eco.gameObject);
      }
    }
    catch(Exception e)
    {
      Debug.LogException(e);
    }
  }

  public virtual TrafficWaypoint GetPlayerVehicleWaypoint()
  {
    return null;
  }

  bool PossibleCollision(Vector3 pos)
  {
    return false;
  }
  
  protected override void Start()
  {
    base.Start();
    DirectionalLight.shadows = _local.IsShadows() ? LightShadows.Soft : LightShadows.None;
  }
  
  protected override void Update()
  {
    base.Update();
  }

  public override void EnableCharacter(bool enable, bool input)
  {
  }

  public override void OnAutoLowQuality()
  {
    base.OnAutoLowQuality();
    MainCamera.farClipPlane = GetLowQualityCameraFarClip();
    DirectionalLight.shadows = _local.IsShadows() ? LightShadows.Soft : LightShadows.None;
  }

  protected virtual float GetLowQualityCameraFarClip()
  {
    return 150.0f;
  }

  public virtual void OnFuelStation(bool enable)
  {
  }

  public virtual void OnTollGate(bool enable, IWTollGate gate)
  {
  }
}
