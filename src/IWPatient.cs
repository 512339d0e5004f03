/*
 * Represents an accident site with a patient and possibly crashed vehicles, rebuilt from saved
 * data. Awake records the local pose of every descendant transform. DeSerializeCustom restores
 * number, name, skin and clothes indices and vehicle colours, applies the materials, then asks the
 * game manager whether to show the site and whether the pickup is present. Reset returns every
 * recorded transform to its saved pose and toggles the patient, trigger and marker particle
 * together.
 */
using System.Collections.Generic;

using UnityEngine;

using Convert = System.Convert;
using IList = System.Collections.IList;

public class IWPatient : IWAsset
{
    [HideInInspector]
    public int Number;
    [HideInInspector]
    public string Name;

    public GameObject Patient;// if available
    public Renderer[] Vehicles;// if applicable
    public Renderer PatientRenderer;
    public AccidentColorData ColorData;
    /// <summary>
    /// Indices handed to ColorData.GetClothes and GetSkin; both start at -1 until saved data sets
    /// them.
    /// </summary>
    [HideInInspector]
    public int PatientClothes = -1;
    [HideInInspector]
    public int PatientSkin = -1;

    public EmergencyCategory Category = EmergencyCategory.eNormal;

    private IWGameManager _iwg;
    private GameObject _trigger;
    /// <summary>
    /// Set from the game manager's answer on load and ANDed into every Show call.
    /// </summary>
    private bool _visible;

    public static IWPatient current = null;

    public bool EnableTrigger { set { _trigger.SetActive(value); } }

    class StateRecord
    {
        public Vector3 pos;
        public Quaternion rot;
        public StateRecord(Vector3 p, Quaternion r) { pos = p; rot = r; }
    }

    private Dictionary<Transform, StateRecord> _state = new Dictionary<Transform, StateRecord>();

    void Awake()
    {
        _iwg = GameManager.Instance() as IWGameManager;

        PatientTriggerHelper pth = GetComponentInChildren<PatientTriggerHelper>();
        if (pth)
        {
            _trigger = pth.gameObject;
        }

        for (int i = 0; i < Transf.childCount; i++)
        {
            CollectState(Transf.GetChild(i));
        }
    }

    /// <summary>
    /// A patient the game manager rejected on load stays hidden even when asked to show.
    /// </summary>
    public override void Show(bool visible)
    {
        base.Show(visible && _visible);
    }

    public void Initialize(PatientObjectData pod)
    {
    }

    public void Reset(bool showpickup = true)
    {
        RestoreState();
        
        if (Patient != null)
            Patient.SetActive(showpickup);
        EnableTrigger = showpickup;
        ShowParticle(showpickup);
    }

#region IWSerialize
    
    public override object SerializeCustom()
    {
        // Written in the order DeSerializeCustom reads it back; no fifth vehicle-colour entry is
        // written, so vehicles loaded from this list get random colours.
        return new List<object> { Number, Name, PatientClothes, PatientSkin };
    }

    public override void DeSerializeCustom(object custom)
    {
        // Entries are read by position, and any trailing entry that is absent leaves its field as
        // it was; a non-list value goes straight to material setup.
        IList customParams = custom as IList;
        if (customParams != null)
        {
            Number = Convert.ToInt32(customParams[0]);

            if (customParams.Count > 1)
            {
                Name = customParams[1] as string;
            }

            if (customParams.Count > 2)
            {
                PatientClothes = Convert.ToInt32(customParams[2]);
            }

            if (customParams.Count > 3)
            {
                PatientSkin = Convert.ToInt32(customParams[3]);
            }

            // A colour list whose length differs from Vehicles rerolls every vehicle; otherwise a
            // negative index picks a random material and one past the end leaves that vehicle
            // alone, so with four materials the list [2, -1, 7] gives material 2, a random one,
            // and no change.
            if (customParams.Count > 4)
            {
                IList c = customParams[4] as IList;
                if (c.Count != Vehicles.Length)
                {
                    CreateVehicleColorData();
                }
                else
                {
                    if (Vehicles != null)
                    {
                        for (int i = 0; i < Vehicles.Length; i++)
                        {
                            if (i < c.Count)
                            {
                                int colorIdx = Convert.ToInt32(c[i]);
                                if (colorIdx < ColorData.VehicleMaterials.Length)
                                {
                                    Material[] mtr = Vehicles[i].sharedMaterials;
                                    // Only material slot 1 is recoloured; slot 0 keeps whatever
                                    // the renderer had.
                                    mtr[1] = colorIdx < 0
                                           ? ColorData.VehicleMaterials[Random.Range(0, ColorData.VehicleMaterials.Length)]
                                           : ColorData.VehicleMaterials[colorIdx];
                                    Vehicles[i].sharedMaterials = mtr;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                CreateVehicleColorData();
            }
        }

        SetPatientMaterials();

        bool showpickup = true;
        // The manager may clear showpickup through the ref, and Reset only runs when it returns
        // true.
        _visible = _iwg.OnPatientAssetLoaded(this, ref showpickup);
        if (_visible)
        {
            Reset(showpickup);
        }
    }
#endregion

    protected void Update()
    {
    }

    public void CreateVehicleColorData()
    {
        for (int i = 0; i < Vehicles.Length; i++)
        {
            Material[] mtr = Vehicles[i].sharedMaterials;
            mtr[1] = ColorData.VehicleMaterials[Random.Range(0, ColorData.VehicleMaterials.Length)];
            Vehicles[i].sharedMaterials = mtr;
        }
    }

    /// <summary>
    /// Slot 0 takes the skin and slot 1 the clothes for the stored indices.
    /// </summary>
    public void SetPatientMaterials()
    {
        if (PatientRenderer && ColorData != null)
        {
            Material[] mtr = PatientRenderer.sharedMaterials;
            mtr[0] = ColorData.GetSkin(PatientSkin);
            mtr[1] = ColorData.GetClothes(PatientClothes);
            PatientRenderer.sharedMaterials = mtr;
        }
    }

    public void ShowParticle(bool show)
    {
        // Hides the marker the same way as the hospital does, on the object holding
        // PatientTriggerHelper.
        ParticleSystem p = _trigger.GetComponent<ParticleSystem>();
        ParticleSystemRenderer psr = p.GetComponent<ParticleSystemRenderer>();
        psr.renderMode = show ? ParticleSystemRenderMode.Mesh : ParticleSystemRenderMode.None;

        MeshRenderer mr = _trigger.GetComponentInChildren<MeshRenderer>();
        mr.enabled = show;
    }

    public void HidePatient()
    {
        if (Patient != null)
            Patient.SetActive(false);
    }

    private void CollectState(Transform t)
    {
        // Dictionary.Add throws on a transform already recorded, so this must run only once per
        // instance.
        _state.Add(t, new StateRecord(t.localPosition, t.localRotation));
        for (int i = 0; i < t.childCount; i++)
        {
            CollectState(t.GetChild(i));
        }
    }

    private void RestoreState()
    {
        for (int i = 0; i < Transf.childCount; i++)
        { 
            RestoreState(Transf.GetChild(i));
        }
    }

    private void RestoreState(Transform t)
    {
        // Transforms added after Awake have no record and keep their pose, though their children
        // are still visited.
        if (_state.ContainsKey(t))
        {
            StateRecord sr = _state[t];
            t.localPosition = sr.pos;
            t.localRotation = sr.rot;
        }
        for (int i = 0; i < t.childCount; i++)
        {
            RestoreState(t.GetChild(i));
        }
    }
}
