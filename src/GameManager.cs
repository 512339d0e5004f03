/*
 * Base game manager. It registers itself as the static instance, lazily finds or spawns the shared
 * game data object, and drops to low quality when the frame rate stays poor. Update relies on the
 * player fetched in Awake and the stats fetched in Start, so overrides of those virtual methods
 * need to call the base versions.
 */
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public GameObject GameDataPrefab;

    private PerformanceStats _stats;

    protected GameObject _localPlayer;

    protected int _lastReceiveTime;

    protected string _onscreenText;
    protected vp_Timer _onscreenTextTimer;

    protected LocalPlayer _local;
    private GameDataProperties _gamedata;

    private static GameManager _instance;

    protected GamepadPlayerInput _gamepadInput;

    protected bool _autoLowQuality;

    protected float _lowPerfStartTime;

    /// <summary>
    /// Returns the most recently awakened manager; the value is null before any Awake.
    /// </summary>
    public static GameManager Instance()
    {
        return _instance;
    }

    public bool IsGamepad()
    {
        return _gamepadInput != null;
    }

    public PerformanceStats PerfStats
    {
        get
        {
            return _stats;
        }
    }

    public GameObject LocalPlayer
    {
        get
        {
            return _localPlayer;
        }
    }

    public LocalPlayer Local
    {
        get
        {
            return _local;
        }
    }

    /// <summary>
    /// Reuses an object named _GameData_ when one exists, otherwise instantiates GameDataPrefab
    /// under that name, so later managers share one copy.
    /// </summary>
    public GameDataProperties GameData
    {
        get
        {
            if (_gamedata == null)
            {
                GameObject data = GameObject.Find("_GameData_");

                if (data == null)
                {
                    data = Instantiate(GameDataPrefab);
                    data.name = "_GameData_";
                }

                _gamedata = data.GetComponent<GameDataProperties>();
            }

            return _gamedata;
        }
    }

    protected virtual void Awake()
    {
        _local = global::LocalPlayer.Instance();

        _instance = this;

        Application.runInBackground = false;
    }

    /// <summary>
    /// Rotates a 32-bit value. C# masks shift counts to 5 bits, so a count of 0 returns the value
    /// unchanged, and RotateLeft(0x80000001, 1) gives 3.
    /// </summary>
    public static uint RotateLeft(uint value, int count)
    {
        return (value << count) | (value >> (32 - count));
    }

    public static uint RotateRight(uint value, int count)
    {
        return (value >> count) | (value << (32 - count));
    }

    void OnDestroy()
    {
        if (_onscreenTextTimer)
        {
            _onscreenTextTimer.Cancel();
            _onscreenTextTimer = null;
        }
    }

    protected virtual void Start()
    {
        _stats = GetComponent<PerformanceStats>();
    }

    /// <summary>
    /// Switches to low quality once FPS stays above 0 and below 20 for more than 3 seconds. A drop
    /// starting at time 10 fires after 13. It fires at most once, and never when quality is already
    /// low.
    /// </summary>
    protected virtual void Update()
    {
        if (!_autoLowQuality && _local.GameQuality != Quality.eLow)
        {
            // Any FPS outside that range, 0 included, resets the start time.
            if (PerfStats.FPS > 0.0f && PerfStats.FPS < 20.0f)
            {
                if (_lowPerfStartTime > 0.0f)
                {
                    if (Time.time - _lowPerfStartTime > 3.0f)
                    {
                        _autoLowQuality = true;
                        OnAutoLowQuality();
                    }
                }
                else
                {
                    _lowPerfStartTime = Time.time;
                }
            }
            else
            {
                _lowPerfStartTime = 0.0f;
            }
        }
    }

    /// <summary>
    /// Saves low quality on the local player and applies quality level 0, including expensive
    /// changes.
    /// </summary>
    public virtual void OnAutoLowQuality()
    {
        _local.GameQuality = Quality.eLow;
        UnityEngine.QualitySettings.SetQualityLevel(0, true);

    }

    public GameObject GetLocalSpawnPoint()
    {
        return null;
    }

    void OnApplicationQuit()
    {
    }

    /// <summary>
    /// Depth-first search that checks each child's name before descending into it. The parent
    /// itself is never compared, and null means no match.
    /// </summary>
    public static Transform FindChildTransform(string name, Transform parent)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            var child = parent.GetChild(i);

            if (child.name == name)
            {
                return child;
            }
            else if (child.childCount > 0)
            {
                var t = FindChildTransform(name, child);

                if (t != null)
                {
                    return t;
                }
            }
        }

        return null;
    }

    public virtual void EnableCharacter(bool enable, bool input = false)
    {

    }
}
