/*
 * Chase camera that trails Target. Each LateUpdate picks a heading from the target's horizontal
 * velocity and eases yaw, height and distance toward wanted values. A touch drag in mid-screen
 * orbits around the target. A raycast toward the ideal spot pulls the camera in and down when
 * geometry blocks it, and this takes effect over the next frames through _dist and _wantedHeight.
 * Reset snaps the camera into place.
 */
using UnityEngine;

public class CameraSmoothFollow : MonoBehaviour {

  public Transform Target;
  public LayerMask CollisionLayers;

  public float Distance = 10.0f;
  public float Height = 5.0f;
  public float TargetHeightRatio = 0.5f;
  public float HeightDamping = 2.0f;
  public float RotationDamping = 3.0f;

  public bool FollowVelocity = true;
  public float VelocityDamping = 5.0f;

  public bool  Orbit = true;
  public bool  AutoRotateBack = true;

  public float FOV = 45.0f;

  private Vector3 _lastPos = Vector3.zero;
  private Vector3 _currentVelocity = Vector3.zero;
  private float _wantedRotationAngle;
  private int _orbitFingerId = -1;
  private float _sensitivity = 768.0f;
  private float _mouseX;
  private float _mouseY;
  private float _orbitTime;
  private Transform _transf;
  private bool  _orbitActive;
  private bool _lockWhenOrbited;
  private bool _orbited;
  private Vector2 _lastTouchPos;

  /// <summary>
  /// Setting this forgets any earlier orbit, so a lock only takes effect after a new orbit touch.
  /// </summary>
  public bool LockWhenOrbited
  {
    set
    {
      _orbited = false;
      _lockWhenOrbited = value;
    }
  }
  
  void Start() 
  {
    _transf = transform;
    // Equals the width of the orbit touch zone, three fifths of the screen: at 1280 pixels, 1024 -
    // 256 = 768, so dragging across the whole zone turns 180 degrees.
    _sensitivity = Screen.width / 5 * 4 - Screen.width / 5;
  }

  private float _dist;
  private float _wantedDistance;
  private float _wantedHeight;
  public void Reset()
  {
    if(!Target)
      return;

    _lastPos = Target.position;
    _wantedRotationAngle = Target.eulerAngles.y;
    _currentVelocity = Target.forward * 2.0f;
    _dist = Distance;
    _wantedHeight = Target.position.y + Height;
    _wantedDistance = Distance;

    float heightdamping = HeightDamping;
    float rotationdamping = RotationDamping;
    float velodamping = VelocityDamping;
    // Damping of 1000 times deltaTime makes the lerps reach their goals at once, since Lerp clamps
    // to 1, so one LateUpdate places the camera before the saved values come back.
    HeightDamping = 1000.0f;
    RotationDamping = 1000.0f;
    VelocityDamping = 1000.0f;
    LateUpdate();
    HeightDamping = heightdamping;
    RotationDamping = rotationdamping;
    VelocityDamping = velodamping;
  }

  void LateUpdate () 
  {
    if (!Target)
      return;
    
    if (Time.deltaTime == 0.0f)
      return;
    
    Vector3 velo = (Target.position - _lastPos) / Time.deltaTime;
    velo.y = 0.0f;
    // Below about 0.84 units per second the heading is kept, so a nearly stopped target does not
    // swing the camera.
    if (velo.sqrMagnitude > 0.7f)
    {
      _currentVelocity = Vector3.Lerp(_currentVelocity, velo, VelocityDamping * Time.deltaTime);
      _wantedRotationAngle = Mathf.Atan2(_currentVelocity.x, _currentVelocity.z) * Mathf.Rad2Deg;
    }
    
    _lastPos = Target.position;

    if (!FollowVelocity)
    {
      _wantedRotationAngle = Target.eulerAngles.y;
    }

    // Distance changes at a fixed speed: HeightDamping 2 at 0.02 s per frame moves 0.12 units.
    _dist = Mathf.MoveTowards(_dist, _wantedDistance, Time.deltaTime * HeightDamping * 3.0f);    

    // Calculate the current rotation angles
    float wantedHeight = _wantedHeight;
    float currentRotationAngle = _transf.eulerAngles.y;
    float currentHeight = _transf.position.y;

    currentRotationAngle = Mathf.LerpAngle (currentRotationAngle, _wantedRotationAngle, RotationDamping * Time.deltaTime);
    currentHeight = Mathf.Lerp (currentHeight, wantedHeight, HeightDamping * Time.deltaTime);
    

    // Convert the angle into a rotation
    Quaternion currentRotation = Quaternion.Euler (0, currentRotationAngle, 0);
    
    // Set the position of the camera on the x-z plane to:
    // distance meters behind the target
    Vector3 pos = Target.position;
    Quaternion rot = currentRotation;
    
    if (Orbit)
    {
      if (Input.touchCount > 0)
      {
        foreach (Touch touch in Input.touches)
        {
          if (touch.phase == TouchPhase.Began)
          {
            // An orbit starts only from a touch beginning in the middle zone (x between 1/5 and
            // 4/5 of the width, y between 40% and 80% of the height), and only while no finger is
            // already orbiting.
            if(touch.position.x > Screen.width / 5 && 
               touch.position.x < Screen.width / 5 * 4 && 
               touch.position.y > Mathf.RoundToInt((Screen.height) * 0.4f) && 
               touch.position.y < Screen.height / 5 * 4 &&  _orbitFingerId == -1)
            {
              _mouseX = _transf.eulerAngles.y;
              _mouseY = _transf.eulerAngles.x;
              _orbitActive = true;
              _orbitFingerId = touch.fingerId;
              _orbitTime = Time.time;
              _lastTouchPos = touch.position;
              _orbited = true;
              break;
            }
          }
          else if (touch.phase == TouchPhase.Moved)
          {
            if (touch.fingerId == _orbitFingerId)
            {
              _orbitTime = Time.time;
              
              float xdeg = (touch.position.x - _lastTouchPos.x) * 180.0f / _sensitivity;
              _lastTouchPos = touch.position;
              _mouseX += xdeg;
            }
          }
          else if ((touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) && touch.fingerId == _orbitFingerId)
          {
            _orbitActive = false;
            _orbitFingerId = -1;
          }
        }
      }
      // The orbit angle holds while dragging, for 1.5 s after the last drag, while AutoRotateBack
      // is off, or after an orbit while locked; otherwise the camera returns to its chase heading.
      if (_orbitActive || Time.time - _orbitTime < 1.5f || !AutoRotateBack || (_lockWhenOrbited && _orbited))
      {
        currentRotationAngle = _transf.eulerAngles.y;			
        currentRotationAngle = Mathf.LerpAngle(currentRotationAngle, _mouseX, Time.deltaTime * 4.0f);
        rot = Quaternion.Euler(0, currentRotationAngle, 0);
      }
      else
        _mouseX = 0;
    }
    
    // p is the ideal spot at full Distance and standard height and serves only the collision
    // probe; pos uses the eased _dist.
    Vector3 p = pos;
    p -= rot * Vector3.forward * Distance;
    pos -= rot * Vector3.forward * _dist;
    
    
    //The standard position
    float standardHeight = Target.position.y + Height;
    p.y = standardHeight;
    
      //check if there is a collision from the target position to the wanted position
      RaycastHit hit;      
      Vector3 dir = p - Target.position;
      // A solid hit sets the wanted height to the hit point and the wanted distance to its
      // horizontal distance: a hit 5 away and 3 up gives sqrt(25 - 9) = 4. A trigger hit changes
      // nothing.
      if (Physics.Raycast(Target.position, dir, out hit, dir.magnitude, CollisionLayers))
      {
        if (!hit.collider.isTrigger)
        {
          Debug.DrawLine(Target.position, hit.point, Color.red);
          _wantedHeight = hit.point.y;
          float y = hit.point.y - Target.position.y; //y distance from hitpoint to target pos
          _wantedDistance = Mathf.Sqrt(hit.distance * hit.distance - y * y);
        }
      }
      else
      {
        _wantedDistance = Distance;
        _wantedHeight = Target.position.y + Height;
      }     
    
    pos.y = currentHeight;
    
    // Set the camera position and look at the target
    _transf.position = pos;
    
    Vector3 target = Target.position + (Vector3.up * Height * TargetHeightRatio);
    // When the camera sits below the look point, it aims 0.2 below its own height, so it never
    // tilts upward.
    if (pos.y < target.y)
    {
      target.y = pos.y - 0.2f;
    }
    
    _transf.LookAt(target);
  }

  void OnEnable()
  {
    GetComponent<Camera>().fieldOfView = FOV;
  }
}
