/*
 * Extends VehicleInputManager with an ambulance's patient pickup and with achievement reporting.
 * LoadPatient must come before StartPatientLoading, which reads the stored patient.
 * StartPatientLoading swaps the scene patient for the ambulance's copy, turns on the accident
 * camera and interior light, and animates the doors. Two seconds later it hands the patient to the
 * callback and clears it. While a patient is stored, GetInput holds the handbrake fully on.
 * FixedUpdate reports speed, crash, distance and fuel to AchievementManager on each physics step.
 */
using UnityEngine;

public class AmbulanceVehicle : VehicleInputManager
{
    public GameObject AccidentCamera;
    public HingeJoint[] DoorHinges;
    public GameObject Patient;
    public GameObject InteriorLight;

    private SSTools.CallbackArg _onCompleted;
    private PatientUI _pui;
    private vp_Timer _loadingTimer;
    private IWPatient _patient;
    private float _prevspeed;
    private int _prevDistance;
    private float _prevFuelConsumed;
    private Animator _anim;


    private void SetDoorSpring(float spring)
    {
        for (int i = 0; i < DoorHinges.Length; ++i)
        {
            // JointSpring is a struct, so it is copied, changed and assigned back; changing the
            // copy alone would not affect the hinge.
            JointSpring js = DoorHinges[i].spring;
            js.spring = spring;
            DoorHinges[i].spring = js;
        }
    }

    public void OpenDoors()
    {
        for (int i = 0; i < DoorHinges.Length; ++i)
        {
            HingeJoint hj = DoorHinges[i];
            if (i == 0)
            {
                // Hinge 0 is posed at +109 degrees about Z and every other hinge at -109. The
                // spring target is set to match, so the doors start fully open.
                hj.transform.localEulerAngles = new Vector3(0, 0, 109);
            }
            else
            {
                hj.transform.localEulerAngles = new Vector3(0, 0, -109);
            }

            JointSpring js = DoorHinges[i].spring;
            js.spring = 10.0f;
            js.targetPosition = (i == 0) ? 109.0f : -109.0f;
            DoorHinges[i].spring = js;
        }
    }

    public void CloseDoors()
    {
        for (int i = 0; i < DoorHinges.Length; ++i)
        {
            HingeJoint hj = DoorHinges[i];
            JointSpring js = hj.spring;
            js.spring = 10.0f;
            js.targetPosition = 0.0f;
            hj.spring = js;
        }
    }

    override protected void Awake()
    {
        base.Awake();

        _anim = Patient.GetComponent<Animator>();
        // A stiffness of 800 holds the doors firmly. A crash later lowers it to 60, and the end of
        // loading raises it back to 800.
        SetDoorSpring(800.0f);
    }
    
    public bool IsPatient()
    {
        return Patient.activeSelf;
    }

    public void LoadPatient(IWPatient p, PatientUI pui, SSTools.CallbackArg onCompleted)
    {
        _patient = p;
        _onCompleted = onCompleted;
        _pui = pui;
    }

    public void StartPatientLoading()
    {
        AccidentCamera.SetActive(true);

        InteriorLight.SetActive(true);

        _patient.HidePatient();
        // The scene patient is hidden and the ambulance's own patient model is shown in its place.
        ShowPatient(true);

        if(_patient.PatientRenderer)
        {
            SkinnedMeshRenderer smr = Patient.GetComponentInChildren<SkinnedMeshRenderer>();
            // Copies the scene patient's materials so the ambulance copy looks the same.
            smr.sharedMaterials = _patient.PatientRenderer.sharedMaterials;
        }

        OpenDoors();

        // Called straight after OpenDoors, so the doors start wide open and the weak spring of 10
        // pulls them back shut.
        CloseDoors();

        _loadingTimer = vp_Timer.In(2.0f, () =>
        {
            _patient.EnableTrigger = false;
            SetDoorSpring(800.0f);
            // The callback receives the patient before _patient is cleared. Clearing it releases
            // the handbrake hold in GetInput.
            _onCompleted(_patient);
            _patient = null;
        }, 1, 0.0f);
    }

    public void FinishPatientLoading()
    {
        InteriorLight.SetActive(false);

        AccidentCamera.SetActive(false);
    }

    public void ShowPatient(bool show)
    {
        Patient.SetActive(show);

        if(_anim != null && show)
        {
            // Random.Range with ints excludes the upper bound, so the animator's Number is 1 to 4.
            _anim.SetInteger("Number", Random.Range(1,5));
            _anim.SetTrigger("Activate");
        }
    }

    override protected void FixedUpdate()
    {
        base.FixedUpdate();

        AchievementManager.Instance.Report("speed", Mathf.RoundToInt(drivetrain.FakeVeloKmh));

        // A drop of more than 50 between two physics steps counts as a crash. Example: going from
        // 80 to 20 reports 60 and loosens the doors.
        if (_prevspeed - drivetrain.FakeVeloKmh > 50.0f)
        {
            AchievementManager.Instance.Report("crash", Mathf.RoundToInt(_prevspeed - drivetrain.FakeVeloKmh));
            SetDoorSpring(60.0f);
        }

        _prevspeed = drivetrain.FakeVeloKmh;

        int td = TravelDistance - _prevDistance;
        if(td >= 1000)
        {
            int km = td / 1000;
            // Advances the marker by whole thousands and keeps the remainder. Example: with a
            // marker of 0 and TravelDistance 2350, td is 2350 and km is 2, so the marker becomes
            // 2350 - 350 = 2000. The reported value uses integer division of this trip's distance
            // plus the player's rounded total mileage in thousands.
            _prevDistance = TravelDistance - (td - (km * 1000));
            AchievementManager.Instance.Report("distance", TravelDistance / 1000 + Mathf.RoundToInt( LocalPlayer.Instance().TotalMileage / 1000));
        }

        float fc = FuelTank.FuelConsumed - _prevFuelConsumed;
        // Reports only after more than 0.1 has been used since the last report. The value is sent
        // in tenths: trip 1.23 plus total 4.5 gives 57.3, which is rounded to 57.
        if(fc > 0.1f)
        {
            _prevFuelConsumed = FuelTank.FuelConsumed;
            AchievementManager.Instance.Report("fuel", Mathf.RoundToInt((FuelTank.FuelConsumed * 10) + (LocalPlayer.Instance().TotalFuelConsumed*10) ) );
        }
    }

    override protected void GetInput(out float throttleInput, out float brakeInput, out float steerInput,
                                 out float handbrakeInput, out float clutchInput, out bool startEngineInput, out int targetGear)
    {
        base.GetInput(out throttleInput, out brakeInput, out steerInput, out handbrakeInput, out clutchInput, out startEngineInput, out targetGear);

        if (_patient != null)
        {
                        // Overrides whatever the base input produced, so the vehicle stays braked
                        // for as long as a patient is stored.
                        handbrakeInput = 1.0f;
        }
    }

}
