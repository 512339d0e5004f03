/*
 * Fades a reverse-light material's "_Intensity" up toward startValue + 1 while the drivetrain is
 * in firstReverse, and back down to startValue otherwise. Awake reads the start value from the
 * material when InitialIntensity is 0, and otherwise writes InitialIntensity to it.
 */
using UnityEngine;

public class ReverseLights : MonoBehaviour
{
	public Material ReverseMat;
	public float InitialIntensity;
	[HideInInspector] public Drivetrain drivetrain;
	
	private float startValue;
	private float intensityValue;
	
	void Awake()
	{
		drivetrain = transform.GetComponent<Drivetrain>();
		if ( ReverseMat  && InitialIntensity == 0)
		{
			startValue = ReverseMat.GetFloat("_Intensity");
		}
		else
		{
			startValue = InitialIntensity;
			if ( ReverseMat )
				ReverseMat.SetFloat("_Intensity", startValue);
		}
	}

	public void Initialize( Material mat)
	{
		ReverseMat = mat;
		if ( InitialIntensity == 0 )
			intensityValue = mat.GetFloat("_Intensity");
		else
		{
			intensityValue = InitialIntensity;
			ReverseMat.SetFloat( "_Intensity", intensityValue );
		}
	}
	
	void FixedUpdate()
	{
		if ( ReverseMat )
		{
			if ( drivetrain.firstReverse == drivetrain.gear )
			{
				if ( intensityValue < ( startValue + 1 ) )
				{
					// Changes by 10 units per second; with a 0.02 s fixed step that is 0.2 per
					// step, so the last step can overshoot by up to 0.2.
					intensityValue += Time.deltaTime / 0.1f;
					ReverseMat.SetFloat( "_Intensity", intensityValue );
				}
			}
			else
			{
				if ( intensityValue > startValue )
				{
					intensityValue -= Time.deltaTime / 0.1f;
					ReverseMat.SetFloat( "_Intensity", intensityValue );
				}
			}
		}
	}
}
