/*
 * The patient panel of the game HUD, handed to the ambulance with the patient it loads.
 */
using UnityEngine;

public class PatientUI : MonoBehaviour
{
}
