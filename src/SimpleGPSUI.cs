/*
 * Shows a GPS overlay that lists nearby patients on emergency buttons next to fuel and depot
 * choices, pausing the game while it is open. Show fills the buttons, disables the vehicle camera
 * script, fades the panel in and sets time scale and audio to paused. Each navigation handler
 * passes the choice to the game manager and then calls OnCancel, which stops the timer, re-enables
 * the camera and fades out; time and audio resume only when the fade-out finishes. _done blocks
 * further handling once a choice or cancel has happened.
 */
using UnityEngine;

public class SimpleGPSUI : MonoBehaviour
{
	public UIButton[] Emergencies;
	public UILabel NewItems;
	protected IWGameManager _ggm;
	protected bool _done;
	protected vp_Timer _timer;
	protected string _emergencySprite;

	protected IWGameManager GGM
	{
		get
		{
			// Lazily looks up and caches the game manager; the handlers below read _ggm directly,
			// so they depend on Show having run this getter first.
			if (_ggm==null) _ggm = GameManager.Instance() as IWGameManager;
			return _ggm;
		}
	}


	public void OnNavigateFuel()
	{
		if (_done) return;
		_ggm.OnNavigateToFuel();
		OnCancel();
	}
	public void OnNavigateDepot()
	{
		if (_done) return;
		_ggm.OnNavigateToDepot();
		OnCancel();
	}
	public void OnNavigateEmergency()
	{
		if (_done) return;
		// The clicked button's Tag carries the patient assigned to it in Show.
		Tag tag = UIButton.current.GetComponent<Tag>();
		_ggm.OnNavigateToEmergency(tag.ObjectValue as PatientObjectData);
		OnCancel();
	}

	public void OnCancel()
	{
		_done = true;

		if (_timer)
		{
			_timer.Cancel();
			_timer = null;
		}
		VehicleInputManager vim = _ggm.LocalVehicle.GetComponent<VehicleInputManager>();
		if (vim)
			vim.CameraScript.enabled = true;

		TweenAlpha ta = GetComponent<TweenAlpha>();
		// Time and audio are restored only after the fade completes, so the panel stays paused
		// while fading.
		ta.SetOnFinished(() => {
			gameObject.SetActive(false);
			Time.timeScale = 1;
			AudioListener.pause = false;
		});
		ta.PlayReverse();

		UIHelper.Instance.RemoveAll(transform);
	}

	public void Show(PatientObjectData[] patients, int newitems)
	{
		_done = false;
		VehicleInputManager vim = GGM.VIM;
		if (vim)
			vim.CameraScript.enabled = false;

		for (int i=0; i<Emergencies.Length; i++)
		{
			// Buttons past the number of patients are disabled; extra patients beyond the button
			// count are not shown.
			Emergencies[i].isEnabled = (i < patients.Length);
			Tag tag = Emergencies[i].GetComponent<Tag>();
			if (i < patients.Length)
			{
				PatientObjectData p = patients[i];
				tag.ObjectValue = p;
				WidgetHelper wh = Emergencies[i].GetComponent<WidgetHelper>();
				UILabel label = wh.Widgets[0] as UILabel;
				UISprite spr = wh.Widgets[1] as UISprite;
				// Restores the real icon that an earlier empty slot replaced with "Empty".
				if (_emergencySprite != null)
					spr.spriteName = _emergencySprite;
				label.text = p.Name + ", " + p.LastGPSDistance + " km";
				// Category 1 is dark green, 2 orange, 3 red, anything else orange.
				if (p.Category == 1)
				{
					label.color = SSTools.darkgreen;
					spr.color = SSTools.darkgreen;
				}
				else if (p.Category == 2)
				{
					label.color = SSTools.orange;
					spr.color = SSTools.orange;
				}
				else if (p.Category == 3)
				{
					label.color = Color.red;
					spr.color = Color.red;
				}
				else
				{
					label.color = SSTools.orange;
					spr.color = SSTools.orange;
				}
			}
			else
			{
				tag.ObjectValue = null;
				WidgetHelper wh = Emergencies[i].GetComponent<WidgetHelper>();
				UILabel label = wh.Widgets[0] as UILabel;
				UISprite spr = wh.Widgets[1] as UISprite;
				label.text = string.Empty;
				// Remembers the original icon name once, before the first empty slot overwrites
				// it.
				if (_emergencySprite == null)
					_emergencySprite = spr.spriteName;
				spr.spriteName = "Empty";
			}
		}

		NewItems.gameObject.SetActive(newitems > 0);
		// NGUI color markup, e.g. newitems 3 gives a red "3" followed by orange " new items
		// available!"; with 1 the plural "s" is dropped.
		NewItems.text = "[ff0000]" + newitems.ToString() + "[-] [" + NGUIText.EncodeColor32(SSTools.orange) + "] new item" + (newitems > 1 ? "s" : string.Empty) + " available![-]";

		gameObject.SetActive(true);
		TweenAlpha ta = GetComponent<TweenAlpha>();
		ta.onFinished.Clear();
		// Restarting from the start keeps a half-finished fade-out from continuing.
		ta.ResetToBeginning();
		ta.PlayForward();

		Time.timeScale = 0;
		AudioListener.pause = true;

		UIHelper.Instance.AddAll(transform, true);
	}
}
