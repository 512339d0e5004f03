/*
 * Shows a life support item on the LCD as name, bonus percentage and prerequisite, and clears all
 * three labels when given nothing.
 */
using UnityEngine;

public class LCDLifeSupport : MonoBehaviour
{
	public UILabel Property1;
	public UILabel Property2;
	public UILabel Property3;
	
	public void Set(LifeSupportProperties p)
	{
		if(p)
		{
			Property1.text 	= p.Name;
			// For example, a LifeSupport of 10 shows "+10% life support".
			Property2.text 	= "+" + p.LifeSupport.ToString() + "% life support";
			if(p.DependsOn != null)
				Property3.text 	= "Requires '" + p.DependsOn.Name + "'";
			else
				Property3.text 	= string.Empty;
		}
		else
		{
			Property1.text 	= string.Empty;
			Property2.text 	= string.Empty;
			Property3.text 	= string.Empty;
		}
	}
}
