/*
 * Runs a fire that the player puts out with water. IWFire picks one level of detail from the saved
 * fire data and initializes it. Each FireLod holds several Fire parts, and each part has its own
 * health, particles, sound and a collider that counts water hits. Health grows back over time and
 * falls with water hits, and particle size, speed, lifetime and volume follow health divided by
 * maximum health. Reset brings back the default object and hides every level.
 */
using System;
using UnityEngine;
using UnityStandardAssets.Effects;

public class IWFire : IWAsset
{
    [Serializable]
    public class Fire
    {
        /// <summary>
        /// Range from which the maximum health is drawn on Initialize.
        /// </summary>
        public float MinHealth;
        public float MaxHealth;
        public ParticleSystem[] Particles;
        public WaterParticles FireCollider;
        private float _activehp;
        private float _activemaxhp;
        /// <summary>
        /// Health lost per second for each water hit, set by SetWaterPower.
        /// </summary>
        private float _waterPower;

        private HUDText _ht;
        private AudioSource _fireAudio;

        /// <summary>
        /// Baseline particle multipliers captured on the first Initialize; all later scaling
        /// multiplies these.
        /// </summary>
        private ParticleSettings[] _settings;

        public ParticleSettings[] PS
        {
            get { return _settings; }
            set { _settings = value; }
        }

        public float ActiveHealth
        {
            get { return _activehp; }
        }

        public float ActiveMaxHealth
        {
            get { return _activemaxhp; }
        }

        public void SetWaterPower(float waterPower, HUDText ht)
        {
            _waterPower = waterPower;
            _ht = ht;
        }

        public void Initialize( FireObjectData fod )
        {
            // A fire that has not burned starts at half of a maximum drawn from MinHealth to
            // MaxHealth, so a maximum of 100 gives 50. A burned fire starts at 0.
            _activemaxhp = UnityEngine.Random.Range(MinHealth, MaxHealth);
            if (!fod.Burned )
                _activehp = _activemaxhp * 0.5f;
            else
                _activehp = 0;

            // Captured only once, so running Initialize again scales from the original values
            // rather than from values already scaled.
            if (PS == null)
            {
                PS = new  ParticleSettings[Particles.Length];
                for(int i = 0; i < Particles.Length; i++ )
                {
                    ParticleSystem p = Particles[i];
                    ParticleSystem.MainModule m = p.main;

                    PS[i] = new ParticleSettings();

                    PS[i]._sizemul = m.startSizeMultiplier;
                    PS[i]._speedmul = m.startSpeedMultiplier;
                    PS[i]._lifemul = m.startLifetimeMultiplier;

                    Renderer r = p.GetComponent<Renderer>();
                    r.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                    r.receiveShadows = false;

                }
            }

            float plife = fod.Burned ? 0.0f : 1.0f;

            for (int i = 0; i < Particles.Length; i++)
            {
                ParticleSystem p = Particles[i];
                ParticleSystem.MainModule m = p.main;

                ParticleSettings s = PS[i];
                m.startSizeMultiplier = s._sizemul * plife; 
                m.startSpeedMultiplier = s._speedmul * plife;
                // Lifetime sits halfway between the scaled baseline and 1: a baseline of 2 gives
                // 1.5 for a live fire and 0.5 for a burned one.
                m.startLifetimeMultiplier = Mathf.Lerp(s._lifemul * plife , 1.0f,0.5f);
            }

            if (_fireAudio == null)
            {
                _fireAudio = FireCollider.GetComponent<AudioSource>();
            }
            if (_fireAudio)
            {
                // The sound starts almost silent, and Update raises it to follow health.
                _fireAudio.volume = 0.01f;
                _fireAudio.Play();
            }
        }

        public void Update(float deltaTime)
        {
            // Health before this frame, used for the change shown in the HUD text.
            float plife = _activehp;
            
            // Health regrows at 10 per second, but only while it is between 0 and the maximum, so
            // a fire at 0 stays out.
            if( _activehp > 0 && _activehp < _activemaxhp)
            {
                _activehp += deltaTime * 10.0f;

            }

            if (FireCollider.HitCount > 0 && _activehp > 0 )
            {
                // For example, with water power 5, three hits and a 0.02 second frame, water
                // removes 0.3 while regrowth adds 0.2, a net drop of 0.1.
                _activehp -= deltaTime * FireCollider.HitCount * _waterPower;
            }

            if (_activehp < 0)
            {
                _activehp = 0;
                _ht.Add("Extinguished!", SSTools.darkgreen, 1.0f);
               
                // The frame that puts the fire out ends here, leaving the particles and sound at
                // their last values.
                return;
            }

            if (_activehp > _activemaxhp)
            {
                _activehp = _activemaxhp;
            }

            if (_ht)
            {
                float diff = _activehp - plife;
                // Falling health shows in blue and rising health in red.
                _ht.Add(diff, diff < 0 ? Color.blue : Color.red, 0.25f);
            }
 

            // Lerp clamps, so mul is health over maximum kept within 0..1. At half health, size
            // and speed are halved and the volume is 0.25.
            float mul = Mathf.Lerp(0.0f, 1.0f, ActiveHealth / ActiveMaxHealth);

            for (int i = 0; i < Particles.Length; i++)
            {
                ParticleSystem p = Particles[i];
                ParticleSystem.MainModule m = p.main;

                ParticleSettings s = PS[i];
                m.startSizeMultiplier = s._sizemul * mul;
                m.startSpeedMultiplier = s._speedmul * mul;
                m.startLifetimeMultiplier = Mathf.Lerp( s._lifemul * mul , 1.0f,0.5f);


            }
            if (_fireAudio)
            {
                _fireAudio.volume = 0.5f * mul;
            }
        }
    }

    [Serializable]
    public class FireLod
    {
        public GameObject LodObject;
        public Camera FireCam;
        public Transform HoseLocation;

        public Fire[] Fires;

        public float MaxFireHealth
        {
            get
            {
                float h = 0.0f;
                foreach (Fire f in Fires)
                {
                    h += f.ActiveMaxHealth;
                }
                return h;
            }
        }
        public float FireHealth
        {
            get
            {
                float h = 0.0f;
                foreach (Fire f in Fires)
                {
                    h += f.ActiveHealth;
                }
                return h;
            }
        }
        public void UpdateFires(float deltaTime)
        {
            foreach( Fire f in Fires)
            {
                f.Update(deltaTime);
            }
        }
        public int WaterHitCount
        {
            get
            {
                int i = 0;
                foreach (Fire f in Fires)
                {
                    i += f.FireCollider.HitCount;
                }
                return i;
            }
        }

        /// <summary>
        /// Average hit location over the parts currently hit by water.
        /// </summary>
        public Vector3 WaterHitLocation
        {
            get
            {
                Vector3 v = Vector3.zero;
                int i  = 0;
                foreach (Fire f in Fires)
                {
                    if (f.FireCollider.HitCount > 0)
                    {
                        v += f.FireCollider.HitLocation;
                        i++;
                    }
                }
                return v / i;

            }
        }
        public void Initialize( FireObjectData fod )
        {
            foreach (Fire f in Fires)
            {
                f.Initialize(fod);
            }
        }

        /// <summary>
        /// Pairs fire i with the UI's HealthTarget[i] and HealthText[i], so the UI needs at least
        /// as many entries as there are fires. Each label follows that fire's first particle
        /// system.
        /// </summary>
        public void SetWaterPower( float waterPower, FireUI ui )
        {
            for( int i = 0; i < Fires.Length; i ++)
            {
                ui.HealthTarget[i].target = Fires[i].Particles[0].transform;
                Fires[i].SetWaterPower(waterPower, ui.HealthText[i]);

            }
        }


    }

    public class ParticleSettings
    {
        public float _speedmul;
        public float _sizemul;
        public float _lifemul;
    }

    public int Number;
    public string Name;
    public GameObject DefaultObject;
    public ParticleSystem Steam;
    public GameObject Hose;
    public Transform VehiclePos;

    public FireCategory FireCat = FireCategory.eNormal;

    public FireLod[] Lods;

    public static IWFire current;


    /// <summary>
    /// Level of detail chosen at Initialize; the other levels stay hidden.
    /// </summary>
    private FireLod _activelod;
    private int _lodIdx;

    private IWGameManager _iwg;
    private FireUI _ui;
    private VehicleInputManager _vim;

    private FireTriggerHelper _firetrigger;
    private FireObjectData _fod;
    private Hose _hose;
    private AudioSource _waterAudio;

    void Awake()
    {
        _iwg = GameManager.Instance() as IWGameManager;
        _firetrigger = GetComponentInChildren<FireTriggerHelper>();
        _hose = Hose.GetComponent<Hose>();
        _waterAudio = Steam.GetComponent<AudioSource>();
    }

    public FireLod ActiveLod
    {
        get { return _activelod; }
    }

    public FireObjectData FOD
    {
        get { return _fod; }
    }

    public int LodIdx
    {
        get { return _lodIdx; }
    }

    public bool Extinguished
    {
        // Each part's health is clamped at 0 and is never negative, so the sum is exactly 0 only
        // when every part is out.
        get { return _activelod.FireHealth == 0; }
    }

    public bool EnableTrigger
    {
        set { _firetrigger.gameObject.SetActive(value); }
    }

    public void Initialize(FireObjectData fod )
    {
        _fod = fod;
        // fod.FireLod must index Lods, from 0 to GetMaxLod.
        _lodIdx = fod.FireLod;
        _activelod = Lods[fod.FireLod];
        _activelod.Initialize(fod);
        _activelod.LodObject.SetActive(true);

        DefaultObject.SetActive(false);

        // The trigger and this component are active only when FireTime is nonzero.
        _firetrigger.gameObject.SetActive(fod.FireTime != 0);

        enabled = fod.FireTime != 0;
    }

    public void Reset()
    {
        DefaultObject.SetActive(true);
        foreach (FireLod l in Lods)
        {
            l.LodObject.SetActive(false);
        }
        if (Steam)
        {
            // StopEmitting lets steam already emitted finish rather than clearing it.
            Steam.Stop(true, ParticleSystemStopBehavior.StopEmitting);
        }
        Hose.SetActive(false);
        _firetrigger.gameObject.SetActive(false);
        _vim = null;
        _fod = null;
    }

    public int GetMaxLod()
    {
        return Lods.Length - 1;
    }




}
