/*
 * Holds one height ratio, 0.5 by default, set per object.
 */
using UnityEngine;

public class CameraSettings : MonoBehaviour 
{
  public float HeightRatio = 0.5f;
}
