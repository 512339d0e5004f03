/*
 * Abstract base for on-screen driving controls. Derived classes supply throttle, brake, steering
 * and handbrake through GetInput, while the base class forwards indicator, horn and gear button
 * presses to callbacks that the owner binds. SetGearbox must run before SetGear or OnGear, because
 * it stores the Drivetrain they read, shows one of the Gearboxes layouts and counts the forward
 * gears. SetGear then either relabels the semi-automatic drive/reverse buttons or scrolls and
 * highlights a row of gear buttons. Update watches the drivetrain's burnClutch flag and flashes
 * the current gear button after it has stayed set for a second.
 */
using UnityEngine;
using System.Collections;
using static SSTools;

/// <summary>
/// Base class for player input devices.<br/>
/// <br/>
/// As this is an abstract class it can be used as a starting point for other inputs- (Tilt, bluetooth etc.)<br/>
/// <br/>
/// </summary>
public abstract class PlayerInput : MonoBehaviour
{
    /// <summary>
    /// Indicator buttons, shown or hidden by ShowDirections and tinted by SetDirLights.
    /// </summary>
    public GameObject DirLeft;
    public GameObject DirRight;
    public GameObject Horn;
    /// <summary>
    /// The index chosen in SetGearbox is the only active entry; SetGear treats entry 1 as the
    /// semi-automatic layout and entry 2 as the scrolling row of gear buttons.
    /// </summary>
    public GameObject[] Gearboxes;
    /// <summary>
    /// The entries before the last are numbered forward-gear buttons filled by UpdateGears, and
    /// Gears[5] is used as the reverse button.
    /// </summary>
    public GameObject[] Gears;
    public GameObject SemiautoDrive;
    public GameObject SemiautoReverse;

    protected Callback _doorsAction;
    protected Callback _DirLeftAction;
    protected Callback _DirRightAction;
    protected CallbackArg _HornAction;
    protected CallbackArg _GearboxAction;

    /// <summary>
    /// Last gear accepted by SetGear, in drivetrain numbering; stays -1 until a gear is set.
    /// </summary>
    int _gear = -1;
    protected LocalPlayer _local;
    /// <summary>
    /// Zero-based forward-gear index shown on Gears[0]; SetGear moves it in steps of two to scroll
    /// the row.
    /// </summary>
    int _uigearstart;
    /// <summary>
    /// Number of positive entries in the drivetrain's gearRatios, counted in SetGearbox.
    /// </summary>
    int _maxgears;

    /// <summary>
    /// -1 means idle, a positive value is the time at which the clutch warning starts, and 0 means
    /// the warning coroutine is running.
    /// </summary>
    float _clutchWarningTime = -1;
    Drivetrain _drivetrain;

    public int Gear { get { return _gear; } }

    /// <summary>
    /// Receives a two-element object array: a flag that is false from OnDrive/OnReverse and true
    /// from OnGear, followed by the gear value.
    /// </summary>
    public CallbackArg GearboxAction
    {
        get { return _GearboxAction; }
        set { _GearboxAction = value; }
    }

    /// <summary>
    /// Derived class obtains motor values here
    /// </summary>
    /// <param name="throttleInput"></param>
    /// <param name="steerInput"></param>
    public abstract void GetInput( out float throttleInput, out float brakeInput, out float steerInput, out float handbrakeInput );

    protected virtual void Start()
    {
        // Horn presses go through OnHornPress, which passes the pressed state to the bound horn
        // callback.
        if ( ReferenceEquals( Horn, null ) == false )
            UIEventListener.Get( Horn ).onPress += OnHornPress;
        _local = LocalPlayer.Instance();
    }

    public virtual void Initialize()
    {
        // Every one of these objects and every Gears entry must be assigned, since GetComponent is
        // called on each of them without a check.
        UIHelper.Instance.AddWidget( DirLeft.GetComponent<UIWidget>() );
        UIHelper.Instance.AddWidget( DirRight.GetComponent<UIWidget>() );
        UIHelper.Instance.AddWidget( Horn.GetComponent<UIWidget>() );
        UIHelper.Instance.AddWidget( SemiautoDrive.GetComponent<UIWidget>() );
        UIHelper.Instance.AddWidget( SemiautoReverse.GetComponent<UIWidget>() );
        for ( int g = 0; g < Gears.Length; g++ )
            UIHelper.Instance.AddWidget( Gears[g].GetComponent<UIWidget>() );
    }

    protected virtual void Update()
    {
        // Example: burnClutch turns true in a gear above first at Time.time 10, so the deadline
        // becomes 11. The first Update after 11 sets 0 and starts the flash, and 0 blocks a
        // restart until the coroutine resets the value. If the condition drops first, the deadline
        // goes back to -1.
        if ( _drivetrain != null && _gear > _drivetrain.first && _drivetrain.burnClutch )
        {
            if ( _clutchWarningTime == -1 )
                _clutchWarningTime = Time.time + 1;
            else if ( _clutchWarningTime > 0 && _clutchWarningTime < Time.time )
            {
                _clutchWarningTime = 0;
                StartCoroutine( ShowClutchWarning( _gear ) );
            }
        }
        else
            _clutchWarningTime = -1;
    }

    protected virtual void OnEnable()
    {
    }

    protected virtual void OnDisable()
    {
    }

    IEnumerator ShowClutchWarning( int gear )
    {
        // Maps a drivetrain gear to a visible button slot. Example: first 2, gear 5, _uigearstart
        // 2 gives forward index 3 and slot 1.
        int gearidx = gear - _drivetrain.first;
        int uigear = gearidx - _uigearstart;
        UILabel lbl = Gears[uigear].GetComponentInChildren<UILabel>();
        // Ten 0.1 s steps alternate red and green. The flash stops early and re-arms the warning
        // if the gear changes meanwhile.
        for ( int i = 0; i < 10; i++ )
        {
            if ( _gear != gear )
            {
                _clutchWarningTime = -1;
                yield break;
            }
            lbl.color = ( i % 2 == 1 ) ? Color.green : Color.red;
            yield return new WaitForSeconds( 0.1f );
        }
        // The extra half second delays re-arming, so a clutch that is still burning restarts the
        // one-second countdown only afterwards.
        yield return new WaitForSeconds( 0.5f );
        _clutchWarningTime = -1;
    }

    void OnHornPress( GameObject go, bool state )
    {
        if ( _HornAction != null )
            _HornAction.Invoke( state );
    }

    public virtual void BindCallbacks( Callback dirleft, Callback dirright, CallbackArg horn )
    {
        _DirLeftAction = dirleft;
        _DirRightAction = dirright;
        _HornAction = horn;
    }

    public void OnDrive()
    {
        if ( _GearboxAction != null )
            _GearboxAction( new object[] { false, 1 } );
    }

    public void OnReverse()
    {
        if ( _GearboxAction != null )
            _GearboxAction( new object[] { false, -1 } );
    }

    public void OnGear()
    {
        // The pressed button's Tag holds the gear index; a negative value selects firstReverse,
        // and any other value is offset by first. _drivetrain must already be set.
        Tag tag = UIButton.current.GetComponent<Tag>();
        if ( tag != null && _GearboxAction != null )
        {
            if ( tag.IntValue < 0 )
                _GearboxAction( new object[] { true, _drivetrain.firstReverse } );
            else
                _GearboxAction( new object[] { true, tag.IntValue + _drivetrain.first } );
        }
    }

    public void SetGearbox( int box, Drivetrain drive)
    {
        _drivetrain = drive;
        if ( Gearboxes == null )
            return;
        // Null entries are skipped; each other entry is active only when its index equals box.
        for ( int g = 0; g < Gearboxes.Length; g++ )
        {
            if ( ReferenceEquals( Gearboxes[g], null ) == true )
                continue;
            Gearboxes[g].SetActive( g == box );
        }

        _maxgears = 0;

        foreach ( float gear in drive.gearRatios )
            if ( gear > 0 )
                _maxgears++;

        // Box 2 is the button row, so its labels are built starting at first gear.
        if ( box == 2 )
            UpdateGears( _drivetrain.first);
    }

    public void SetGear( int gear )
    {
        // Neutral, or any call before SetGearbox, leaves the display and _gear unchanged.
        if ( ReferenceEquals( _drivetrain, null ) == true )
            return;

        if ( gear == _drivetrain.neutral )
            return;

        if ( Gearboxes == null )
            return;

        if ( Gearboxes[1].activeSelf == true )
        {
            if ( gear != _drivetrain.firstReverse )
            {
                EnableGearObject( SemiautoDrive, true );
                EnableGearObject( SemiautoReverse, false );
                // Example with first 2: gear 4 shows "D3", and gear 2 shows "D".
                if ( gear > _drivetrain.first )
                    SemiautoDrive.GetComponentInChildren<UILabel>().text = "D" + ( gear - _drivetrain.first + 1 ).ToString();
                else
                    SemiautoDrive.GetComponentInChildren<UILabel>().text = "D";
            }
            else
            {
                EnableGearObject( SemiautoDrive, false );
                EnableGearObject( SemiautoReverse, true );
            }
            _gear = gear;
            return;
        }

        if ( Gearboxes[2].activeSelf == true )
        {
            // Button slot of the previously shown gear, used to remove its highlight.
            int oldgear = _gear - _drivetrain.first - _uigearstart;
            // Going into reverse clears the old forward highlight, moves the row back to gear 1
            // and lights only Gears[5]. Gears[0] is turned off again because UpdateGears
            // highlights it for first gear.
            if ( gear == _drivetrain.firstReverse )
            {
                if ( _gear >= _drivetrain.first )
                    EnableGearObject( Gears[oldgear], false );
                _uigearstart = 0;
                UpdateGears( _drivetrain.first);
                EnableGearObject( Gears[0], false );
                EnableGearObject( Gears[5], true );
                _gear = gear;
                return;
            }

            int uigear = gear - _drivetrain.first;
            int viewgear = uigear - _uigearstart;
            // Gears below first, other than reverse, are ignored.
            if ( uigear < 0 )
                return;

            // A gear to the left of the visible row resets the row to start at gear 1.
            if ( viewgear < 0 )
            {
                viewgear = 0;
                _uigearstart = 0;
                UpdateGears( gear );
            }

            // Gears are paired (0-1, 2-3, ...). The row scrolls forward when the new gear lands
            // two pairs past the row start and more gears remain, and it scrolls back when the new
            // gear lands in the row's first pair. Example: _maxgears 8, start 0, uigear 4 gives
            // visiblegear 2 == cursorstart 2, so start becomes 2 and the buttons read 3 to 7.
            int visiblegear = uigear / 2;
            int origstart = _uigearstart / 2;
            int cursorstart = origstart + 2;
            if ( _gear >= 0 )
            {
                if ( _gear == _drivetrain.firstReverse )
                    EnableGearObject( Gears[5], false );
                else
                    EnableGearObject( Gears[oldgear], false );
            }

            _gear = gear;

            if ( visiblegear == cursorstart )
            {
                if ( ( uigear < _maxgears ) && ( _uigearstart + 5 < _maxgears ) )
                {
                    _uigearstart += 2;
                    UpdateGears( _gear );
                }
            }
            else if ( visiblegear == origstart )
            {
                if ( ( uigear > 0 ) && ( _uigearstart > 0 ) )
                {
                    _uigearstart -= 2;
                    UpdateGears( _gear );
                }
            }
            // Recomputed because scrolling may have changed _uigearstart; in the example above the
            // highlighted slot is 4 - 2 = 2.
            viewgear = uigear - _uigearstart;
            EnableGearObject( Gears[viewgear], true );
        }
        else
            _gear = gear;
    }

    /// <summary>
    /// Relabels each forward button as _uigearstart + slot + 1 and stores the zero-based gear in
    /// its Tag. Slots past _maxgears are blanked, tagged 0 and lose their collider so they cannot
    /// be pressed. Example: start 2 with 6 gears blanks slot 4.
    /// </summary>
    void UpdateGears( int gear )
    {
        int uigear = gear - _drivetrain.first - _uigearstart;
        for ( int g = 0; g < Gears.Length - 1; g++ )
        {
            GameObject go = Gears[g];
            UILabel lbl = go.GetComponentInChildren<UILabel>();
            Tag tag = go.GetComponent<Tag>();
            if ( ( _uigearstart + g ) < _maxgears )
            {
                lbl.text = ( _uigearstart + g + 1 ).ToString();
                tag.IntValue = _uigearstart + g;
                EnableGearObject( go, uigear == g );
                go.GetComponent<Collider>().enabled = true;
            }
            else
            {
                lbl.text = string.Empty;
                tag.IntValue = 0;
                EnableGearObject( go, false );
                go.GetComponent<Collider>().enabled = false;
            }
        }
        EnableGearObject( Gears[5], gear == _drivetrain.firstReverse );
    }
    
    /// <summary>
    /// Highlighted means a green label with the "Gear_Knob" sprite; otherwise the label is white
    /// and the sprite is "Empty".
    /// </summary>
    void EnableGearObject( GameObject go, bool enable )
    {
        go.GetComponentInChildren<UILabel>().color = enable ? Color.green : Color.white;
        UIButton btn = go.GetComponent<UIButton>();
        btn.normalSprite = enable ? "Gear_Knob" : "Empty";
    }

    public void ShowDirections( bool show )
    {
        if ( DirRight )
            DirRight.SetActive( show );
        if ( DirLeft )
            DirLeft.SetActive( show );
    }

    public void ShowHorn( bool show )
    {
        if ( Horn )
            Horn.SetActive( show );
    }

    public void OnDirLeft()
    {
        if ( _DirLeftAction != null )
            _DirLeftAction();
    }

    public void OnDirRight()
    {
        if ( _DirRightAction != null )
            _DirRightAction();
    }

    public virtual void Show( bool show )
    {
        gameObject.SetActive( show );
    }

    /// <summary>
    /// Only active indicator objects are changed. Each one turns green only when its side flag and
    /// on are both true, and white otherwise.
    /// </summary>
    public void SetDirLights( bool left, bool right, bool on )
    {
        if ( ReferenceEquals( DirLeft, null ) == false )
        {
            if ( DirLeft.activeSelf == true )
            {
                if ( left == true )
                {
                    if ( on == true )
                        DirLeft.GetComponent<UISprite>().color = Color.green;
                    else
                        DirLeft.GetComponent<UISprite>().color = Color.white;
                }
                else
                    DirLeft.GetComponent<UISprite>().color = Color.white;
            }
        }
        if ( ReferenceEquals( DirRight, null ) == false )
        {
            if ( DirRight.activeSelf == true )
            {
                if ( right == true )
                {
                    if ( on == true )
                        DirRight.GetComponent<UISprite>().color = Color.green;
                    else
                        DirRight.GetComponent<UISprite>().color = Color.white;
                }
                else
                    DirRight.GetComponent<UISprite>().color = Color.white;
            }
        }
    }
}
