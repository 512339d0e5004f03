/*
 * Switches the depot between its outside and inside views. Once a second, Update casts a ray down
 * from the player and treats any hit tagged DepotGround as being inside. A change in that state,
 * or a call to OperateDoor, runs UpdateVehicleState, which shows the matching objects and applies
 * the depot mods. With the vehicle inside and the door closed, it also shuts down the surrounding
 * cell, its neighbours and the climate clock.
 */
using UnityEngine;

public class IWDepot : IWAsset
{
    public Animator   Door;
    public GameObject[] InternalObjects;
    public GameObject[] OutsideObjects;

    public NumberDisplay AmountDisplay;
    public NumberDisplay FundsDisplay;

    public DepotConfigurator DepConf;

    public LayerMask GroundLayer;

    public AudioSource DoorAudio;

    /// <summary>
    /// Saved time of day; any value of 1000 or more means nothing is saved, which is why 1001 marks
    /// it empty.
    /// </summary>
    private float _prevClimateTime = 1001f;

    private float _time;
    private bool  _vehicleInside;
    private bool  _doorOpen;

    public IWDepot()
    {
    }

    public void OperateDoor(bool open)
    {
        Door.SetBool("Open", open);

        _doorOpen = open;

        DoorAudio.volume = LocalPlayer.Instance().SoundFxVolume; 
        DoorAudio.Play();

        UpdateVehicleState();
    }

    protected void Update()
    {
        if (Time.time > _time)
        {
            _time = Time.time + 1.0f;

            IWPlayer p = IWPlayer.Instance;

            bool inside = false;

            // RaycastAll has no distance limit here, so any DepotGround collider anywhere below
            // the player counts.
            RaycastHit[] hits = Physics.RaycastAll( p.Transf.position, Vector3.down);
            foreach (RaycastHit hit in hits)
            {
                if (hit.collider.tag == "DepotGround")
                {
                    inside = true;
                    break;
                }

            }

            if (_vehicleInside != inside)
            {
                _vehicleInside = inside;
                UpdateVehicleState();
            }
        }
    }

    public override void DeSerializeCustom(object custom)
    {
        // Clears any saved time so that a time from before loading is not restored.
        _prevClimateTime = 1001.0f;

        UpdateVehicleState();
    }

    private void UpdateVehicleState()
    {
        foreach ( GameObject g in InternalObjects)
        {
            // The interior shows while the vehicle is inside or whenever the door is open. The
            // exterior shows whenever the vehicle is outside, even with the door open.
            g.SetActive(_vehicleInside || _doorOpen);
        }
        foreach (GameObject g in OutsideObjects)
        {
            g.SetActive(!_vehicleInside);
        }
 
        if (_vehicleInside || _doorOpen)
        { 
            DepConf.SetProperties((GameManager.Instance() as IWGameManager).GameData.DepotMods);
        }
    
        if ( _vehicleInside && ! _doorOpen)
        {
            IWCell c = GetComponentInParent<IWCell>();
            if (c != null)
            {
                c.enabled = false;

                IWManager.Instance.HideDirectionArrows();

                if (c.West != null)
                {
                    IWManager.Instance.ReleaseCell(c.West);
                }
                if (c.East != null)
                {
                    IWManager.Instance.ReleaseCell(c.East);
                }
                if (c.North != null)
                {
                    IWManager.Instance.ReleaseCell(c.North);
                }
                if (c.South != null)
                {
                    IWManager.Instance.ReleaseCell(c.South);
                }


                foreach (IWAsset a in c.Assets)
                {
                    if (a != this)
                        a.Show(false);
                }
            }

            // The time of day is saved, then frozen at 0.5 while the vehicle is inside.
            _prevClimateTime = IWClimate.Instance.TimeOfDay;
            IWClimate.Instance.Pause();
            IWClimate.Instance.SetTime(0.5f);


        }
        else
        {

            if( _prevClimateTime < 1000.0f)
            {
                IWClimate.Instance.SetTime(_prevClimateTime);
                IWClimate.Instance.Resume();

                _prevClimateTime = 1001.0f;
            }


            IWCell c = GetComponentInParent<IWCell>();
            if (c != null)
            {
                c.enabled = true;
                foreach (IWAsset a in c.Assets)
                {
                    // Only assets whose DrawDistance is 0 are shown again here; the others are
                    // left as they are.
                    if (a != this && (int)a.DrawDistance == 0)
                        a.Show(true);
                }
            }
        }

        // Climate effect 0 is off while the vehicle is inside and on while it is outside.
        IWClimate.Instance.OnEffectChanged(0, !_vehicleInside);

        DepConf.PlayAudio(_vehicleInside);

        if( _vehicleInside)
            DepConf.SetSoundVolume(LocalPlayer.Instance().SoundFxVolume);
        else
            DepConf.SetSoundVolume(0.0f);

    }
}
