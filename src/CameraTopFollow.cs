/*
 * Raises a camera under a Drivetrain and moves it along local z as the vehicle speeds up, using a
 * ten-frame average of speed over MaxSpeed. Reset must run first.
 */
using UnityEngine;

public class CameraTopFollow : MonoBehaviour 
{
  public float MaxSpeed = 10.0f;
  public float MoveAmount;
  public float ZoomAmount;
  public float FOV = 60.0f;

  private float[] _smooth = new float[10];
  private Transform _target;
  private Drivetrain _drivetrain;
  private Vector3 _pos;
  private Transform _transf;
  int _idx;


  private void Awake()
  {
    _transf = transform;
  }

  public void Reset()
  {
    _drivetrain = GetComponentInParent<Drivetrain>();
    if(_drivetrain != null)
    {
      _target = _drivetrain.transform;
      _pos = _transf.localPosition;
    }
    GetComponent<Camera>().fieldOfView = FOV;
  }

  private void LateUpdate()
  {
    if(_drivetrain != null)
    {
      _idx = (_idx + 1) % _smooth.Length;
      // Lerp clamps the ratio to 0..1, so ten frames at full speed give d = 1 and the full
      // ZoomAmount and MoveAmount.
      _smooth[_idx] = Mathf.Lerp(0, 1, _drivetrain.velo / MaxSpeed);
      float d = 0.0f;
      foreach(float f in _smooth)
        d += f;

      d /= _smooth.Length;
      
      Vector3 lpos = _pos;
      lpos.y += ZoomAmount * d;
      lpos.z += MoveAmount * d;

      _transf.localPosition = lpos;
    }
  }
}
