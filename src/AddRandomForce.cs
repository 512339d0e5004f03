/*
 * At start, gives the rigidbody one impulse upward with random positive X and Z components.
 */
using UnityEngine;

public class AddRandomForce : MonoBehaviour 
{
	void Start () 
	{
		GetComponent<Rigidbody>().AddForce(new Vector3 (Random.Range (1.0f, 10.0f), 8.0f, Random.Range (1.0f, 10.0f)), ForceMode.Impulse);
	}

	void Update () 
	{
		
	}
}
