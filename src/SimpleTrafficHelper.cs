/*
 * Passes renderer visibility changes to the parent SimpleTraffic, which turns its wheels only
 * while visible.
 */
using UnityEngine;

public class SimpleTrafficHelper : MonoBehaviour
{
	SimpleTraffic _traffic;
	void Awake() {
		_traffic = GetComponentInParent<SimpleTraffic> ();
	}
	void OnBecameVisible()
	{	
		_traffic.SetVisible(true);	
	}	
	void OnBecameInvisible()
	{	
		_traffic.SetVisible(false);	
	}
}
