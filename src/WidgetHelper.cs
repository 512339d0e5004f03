/*
 * Holds lists of objects and widgets plus a free Tag for other code to use.
 */
using UnityEngine;

public class WidgetHelper : MonoBehaviour {

	public GameObject[] Objects;	//All Game Objects we need to disable by wizard
	public UIWidget[] Widgets;		//All Widgets we need to disable by wizard
	
	public object Tag;				//Tag as object to store extra info
}
