/*
 * Lets the player choose steering input and gearbox type with two toggle groups, then starts the
 * game. ActivateSheet ticks the toggles matching the saved modes. Each toggle change writes its
 * Tag value to the local player at once and marks the sheet changed. OnNextButton saves if needed,
 * plays the engine sound and loads the world level through the loading sheet.
 */
using UnityEngine;

public class ControlsSheet : MenuSheet 
{
	public UIToggle[] PlayerInput;
	public UIToggle[] Gearbox;
	public Color SelectedColor;
	public Color DeSelectedColor;
	public UILabel SteeringLbl;
	public UILabel GearboxLbl;
    public AudioClip StartEngine;
    public MenuSheet Loadlevel;

	private bool _changed = false;

	public override void ActivateSheet()
	{
		base.ActivateSheet();

		// The enum value indexes the toggle array, so each array must follow the order of
		// InputMode or GearboxType.
		PlayerInput[(int)_local.InputMode].value = true;
		
		Tag tag = PlayerInput[(int)_local.InputMode].GetComponent<Tag>();
		SteeringLbl.text = tag.StringValue;

		if(_local.Gearbox == GearboxType.eNone)
		{
			// default auto for new players
			_local.Gearbox = GearboxType.eAutomatic;
		}
		
		Gearbox[(int)_local.Gearbox].value = true;

		tag = Gearbox[(int)_local.Gearbox].GetComponent<Tag>();
		GearboxLbl.text = tag.StringValue;
	}

    public override void OnNextButton()
    {
		if(_changed == true)
		{
			_local.Save(_data);
		}

        NGUITools.PlaySound(StartEngine, 0.5f);
        // The loading sheet reads this scene name.
        Globals.NextLevelName = "IW_World";

        _manager.ActivateSheet(Loadlevel, true, 0f);
    }

	public void OnPlayerInputChanged()
	{
		if(_sheetVisible == false)
		{
			return;
		}
		UIToggle.current.GetComponent<WidgetHelper>().Widgets[0].color = (UIToggle.current.value == true) ? SelectedColor : DeSelectedColor;
		// Both the member switched off and the one switched on are recoloured, but only the one
		// switched on updates the setting.
		if(UIToggle.current.value == false)
		{
			return;
		}

		Tag tag = UIToggle.current.GetComponent<Tag>();
		// store right away
		_local.InputMode = (InputMode)tag.IntValue;

		SteeringLbl.text = tag.StringValue;
		_changed = true;
	}

	public void OnGearboxChanged()
	{
		if(_sheetVisible == false)
		{
			return;
		}
		UIToggle.current.GetComponent<WidgetHelper>().Widgets[0].color = (UIToggle.current.value == true) ? SelectedColor : DeSelectedColor;
		if(UIToggle.current.value == false)
		{
			return;
		}

		Tag tag = UIToggle.current.GetComponent<Tag>();
		// store right away
		_local.Gearbox = (GearboxType)tag.IntValue;

		GearboxLbl.text = tag.StringValue;
		_changed = true;
	}
}
