/*
 * Options screen. On activation it copies the player's settings into its sliders and toggles. Each
 * handler writes back to LocalPlayer only while the sheet is visible, so values set during
 * activation are not taken as user changes. Leaving through the previous button applies a changed
 * quality level, updates the music tween and saves when anything changed.
 */
using UnityEngine;

public class OptionsSheet : MenuSheet
{
//================   public members   ===============
    public UISlider Music;
    public UISlider SoundFx;
    public UIToggle[] PlayerInput;
    public UIToggle[] Quality;
    public UIToggle[] Gearbox;
    public UIToggle Traffic;
    public GameObject Development;
    public Color SelectedColor;
    public Color DeSelectedColor;
    public DepotConfigurator DepConf;
//==================   members   ====================
    private bool _changed = false;
    private AudioSource _menuAudio;
    private Quality _quality;

//================   public methods   ===============
    protected override void Start()
    {
        base.Start();
        // The development section is shown only in beta builds.
        Development.SetActive(Globals.Beta);
    }
    protected override void Update ()
    {
        base.Update();
    }

    public override void ActivateSheet()
    {
        base.ActivateSheet();

        Music.value = _local.MusicVolume;
        SoundFx.value = _local.SoundFxVolume;
        // Toggle arrays are indexed by the enum value of the setting.
        PlayerInput[(int)_local.InputMode].value = true;
        Quality[(int)_local.GameQuality].value = true;

        // eNone is shown on the first gearbox toggle.
        if(_local.Gearbox == GearboxType.eNone)
            Gearbox[0].value = true;
        else
            Gearbox[(int)_local.Gearbox].value = true;
        _quality = _local.GameQuality;

        // The toggle is inverted: checked means traffic off.
        Traffic.value = _local.Traffic ? false : true;
    }

    public override void OnPrevButton()
    {
        // Changes are applied and saved whether or not the manager accepted the transition.
        base.OnPrevButton();
        if(_changed)
        {
            if(_quality != _local.GameQuality)
                QualitySettings.SetQualityLevel(_local.GameQuality == global::Quality.eLow ? 0 : 1, true);

            TweenVolume tween = GetMenuAudio().GetComponent<TweenVolume>();
            if(tween)
                tween.from = _local.MusicVolume;

            _local.Save(_data);
        }
    }
    
    public void OnMusicVolumeChanged()
    {
        if(_sheetVisible)
        {
            _changed = true;
            _local.MusicVolume = UIProgressBar.current.value;
            GetMenuAudio().volume = _local.MusicVolume;
        }
    }
    
    public void OnSoundFXVolumeChanged()
    {
        if(_sheetVisible)
        {
            _changed = true;
            _local.SoundFxVolume = UIProgressBar.current.value;
            DepConf.SetSoundVolume(_local.SoundFxVolume);
        }
    }
    
    public void OnPlayerInputChanged()
    {
        if(!_sheetVisible)
            return;

        // The toggle's color changes for both the on and off events, but only the on event applies
        // the setting.
        UIToggle.current.GetComponent<WidgetHelper>().Widgets[0].color = UIToggle.current.value ? SelectedColor : DeSelectedColor;

        if(!UIToggle.current.value)
            return;
        
        Tag tag = UIToggle.current.GetComponent<Tag>();
        _local.InputMode = (InputMode)tag.IntValue;

        // The tag's string is shown as the confirmation notice.
        _manager.Notification.Add(tag.StringValue);
        _changed = true;
    }

    public void OnGameQualityChanged()
    {
        if(!_sheetVisible)
            return;
        
        UIToggle.current.GetComponent<WidgetHelper>().Widgets[0].color = UIToggle.current.value ? SelectedColor : DeSelectedColor;

        if(!UIToggle.current.value)
            return;
        
        Tag tag = UIToggle.current.GetComponent<Tag>();
        _local.GameQuality = (Quality)tag.IntValue;

        _manager.Notification.Add(tag.StringValue);
        _changed = true;
    }

    public void OnGearboxChanged()
    {
        if(!_sheetVisible)
            return;
        
        UIToggle.current.GetComponent<WidgetHelper>().Widgets[0].color = UIToggle.current.value ? SelectedColor : DeSelectedColor;

        if(!UIToggle.current.value)
            return;
        
        Tag tag = UIToggle.current.GetComponent<Tag>();
        _local.Gearbox = (GearboxType)tag.IntValue;

        _manager.Notification.Add(tag.StringValue);
        _changed = true;
    }

    /// <summary>
    /// The music source is looked up by object name once and cached.
    /// </summary>
    private AudioSource GetMenuAudio()
    {
        if(_menuAudio == null)
            _menuAudio = GameObject.Find("_GameManager_").GetComponent<AudioSource>();
        return _menuAudio;
    }

    public void OnTrafficChanged()
    {
        if(!_sheetVisible)
            return;

        UIToggle.current.GetComponent<WidgetHelper>().Widgets[0].color = UIToggle.current.value ? SelectedColor : DeSelectedColor;
        _changed = true;

        // Inverted like the display in ActivateSheet: a checked toggle turns traffic off.
        _local.Traffic = !UIToggle.current.value;
        if(_local.Traffic)
            _manager.Notification.Add("Traffic 'On'");
        else
            _manager.Notification.Add("Traffic 'Off'");
    }

    public void ResetiOSAchievements()
    {
    }
}
