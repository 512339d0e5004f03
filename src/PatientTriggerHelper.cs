/*
 * The pickup zone of a patient site. While the player's IWTrigger collider is inside, the site is
 * IWPatient.current and the game shows the patient button.
 */
using UnityEngine;

public class PatientTriggerHelper : MonoBehaviour
{
	private IWPatient _patient;
	private IWGameManager _iwg;

	IWGameManager IWG
	{
		get
		{
			if (_iwg == null)
			{
				_iwg = GameManager.Instance() as IWGameManager;
			}

			return _iwg;
		}
	}

	IWPatient Patient
	{
		get
		{
			if (_patient == null)
			{
				_patient = GetComponentInParent<IWPatient>();
			}

			return _patient;
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if (other.tag != "IWTrigger")
		{
			return;
		}

		IWPatient.current = Patient;
		IWG.ShowPatientButton(true);
	}

	void OnTriggerExit(Collider other)
	{
		if (other.tag != "IWTrigger")
		{
			return;
		}

		IWPatient.current = null;
		IWG.ShowPatientButton(false);
	}
}
