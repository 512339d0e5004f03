/*
 * The cockpit dashboard; its gauge needles show only in the first-person view.
 */
using UnityEngine;

public class VehicleDashboard : MonoBehaviour
{
	public GameObject[] Needles = new GameObject[0];

	public void ShowNeedles(bool show)
	{
		foreach (GameObject g in Needles)
		{
			g.SetActive(show);
		}
	}
}
