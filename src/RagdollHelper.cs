/*
 * Switches a character between Animator control and a physics ragdoll by toggling isKinematic on
 * rigidbodies tagged "Skeleton" and enabling or disabling the Animator. Initialize collects the
 * Skeleton-tagged transforms as body parts, takes the first one as SkeletonRoot, and stops the
 * root collider from colliding with child colliders. AddForce sets up a short impulse on a named
 * part, which Update applies. LateUpdate holds a blend path that realigns the root to stored
 * ragdoll positions and eases the bones back toward stored poses.
 */
using UnityEngine;
using System.Collections.Generic;

public class RagdollHelper : MonoBehaviour
{
    public float RagdollToMecanimBlendTime = 0.5f;

    private float _mecanimToGetUpTransitionTime = 0.05f;

    public class BodyPart
    {
        public Transform transform;
        public Vector3 storedPosition;
        public Quaternion storedRotation;
    }

    List<BodyPart> _bodyParts = new List<BodyPart>();

    private enum RagdollState
    {
        animated,
        ragdolled,
        blendToAnim
    }

    bool _initialized = false;
    RagdollState _state = RagdollState.animated;

    Vector3 _ragdolledHipPosition, _ragdolledHeadPosition, _ragdolledFeetPosition;

    float _ragdollingEndTime = -100;

    Animator _anim;

    float _impactEndTime = 0f;
    Rigidbody _impactTarget;
    Vector3 _impact;

    GameObject _skeletonRoot;

    public GameObject SkeletonRoot
    {
        get
        {
            // Calling Initialize here lets the root be read before Start has run.
            if ( _skeletonRoot == null )
                Initialize();
            return _skeletonRoot;
        }
    }

    public Animator Animator
    {
        get
        {
            return _anim;
        }
    }

    public bool Ragdolled
    {
        get
        {
            // True in both the ragdolled and blendToAnim states.
            return _state != RagdollState.animated;
        }
        set
        {
            if ( value == true )
            {
                // Each direction only changes the state from the matching opposite state, so
                // repeated assignments do nothing.
                if ( _state == RagdollState.animated )
                {
                    setKinematic( false );
                    _anim.enabled = false;
                    _state = RagdollState.ragdolled;
                }
            }
            else
            {
                if ( _state == RagdollState.ragdolled )
                {
                    setKinematic( true );
                    // Marks the start of the blend timing used in LateUpdate.
                    _ragdollingEndTime = Time.time;
                    _anim.enabled = true;
                    _state = RagdollState.animated;
                }
            }
        }
    }

    public void setKinematic( bool newValue )
    {
        //potentially a rather expensive way to go about this right now, but we only do it on ragdoll transition ...
        Component[] components = GetComponentsInChildren( typeof( Rigidbody ) );
        foreach ( Component c in components )
        {
            // Only Skeleton-tagged rigidbodies are switched, so other rigidbodies under this
            // object are left as they are.
            if ( c.tag == "Skeleton" )
            {
                Rigidbody rb = c as Rigidbody;
                rb.isKinematic = newValue;
            }
        }
    }

	void Start ()
    {
        Initialize();
    }

    public void Initialize()
    {
        if ( _initialized == true )
            return;
        // Starting kinematic keeps the bones following the animation until ragdolling is turned
        // on.
        setKinematic( true );

        Component[] components = GetComponentsInChildren( typeof( Transform ) );
        foreach ( Component c in components )
        {
            if ( c.tag == "Skeleton" )
            {
                if ( _skeletonRoot == null )
                    _skeletonRoot = c.gameObject;

                BodyPart bp = new BodyPart();
                bp.transform = c as Transform;
                _bodyParts.Add( bp );
            }
        }
        UpdateColliders();
        _anim = GetComponent<Animator>();

        _initialized = true;
    }

    public void UpdateColliders()
    {
        // Runs only if this object has its own collider. Disabled colliders and that root collider
        // itself are skipped.
        if ( ReferenceEquals( GetComponent<Collider>(), null ) )
            return;
        Collider[] colliders = GetComponentsInChildren<Collider>();
        foreach ( Collider c in colliders )
        {
            if ( c.enabled == false )
                continue;
            if ( c == GetComponent<Collider>() )
                continue;
            Physics.IgnoreCollision( this.GetComponent<Collider>(), c );
        }
    }

    void Update()
    {
        //to drive ragdoll from external scripts, even though we have no animation playing!
        if ( !_initialized )
            return;

        if ( Time.time < _impactEndTime )
        {
            // The impulse is applied once per rendered frame, so the total force depends on the
            // frame rate.
            _impactTarget.AddForce( _impact, ForceMode.Impulse );
        }
    }

    public void AddForce( Vector3 force, string bodyPart )
    {
        foreach ( BodyPart b in _bodyParts )
        {
            // Uses the first part whose name matches; when no name matches, any earlier impulse
            // stays as it was.
            if ( b.transform.name == bodyPart )
            {
                _impactTarget = b.transform.GetComponent<Rigidbody>();
                _impact = force;
                _impactEndTime = Time.time + ( 1 / 4f );
                break;
            }
        }
    }

    void LateUpdate()
    {
        if ( _initialized == false )
            return;
        
        // Both get-up flags are cleared every frame, so any value set elsewhere lasts only until
        // the next LateUpdate.
        _anim.SetBool( "GetUpFromBelly", false );
        _anim.SetBool( "GetUpFromBack", false );

        if ( _state == RagdollState.blendToAnim )
        {
            // During the short transition window, the root is moved by the offset between the
            // stored ragdoll hips and the animated hips.
            if ( Time.time <= ( _ragdollingEndTime + _mecanimToGetUpTransitionTime ) )
            {
                Vector3 animatedToRagdolled = _ragdolledHipPosition - _anim.GetBoneTransform( HumanBodyBones.Hips ).position;
                Vector3 newRootPosition = transform.position + animatedToRagdolled;
                RaycastHit[] hits = Physics.RaycastAll( new Ray( newRootPosition, Vector3.down ) );
                // Height starts at 0 and is raised to the highest ray hit that is not part of this
                // character, so the root never ends up below 0.
                newRootPosition.y = 0;
                foreach ( RaycastHit hit in hits )
                {
                    if ( hit.transform.IsChildOf( transform ) == false )
                    {
                        newRootPosition.y = Mathf.Max( newRootPosition.y, hit.point.y );
                    }
                }
                transform.position = newRootPosition;

                Vector3 ragdolledDirection = _ragdolledHeadPosition - _ragdolledFeetPosition;
                ragdolledDirection.y = 0;

                Vector3 meanFeetPosition = 0.5f * ( _anim.GetBoneTransform( HumanBodyBones.LeftFoot ).position + _anim.GetBoneTransform( HumanBodyBones.RightFoot ).position );
                Vector3 animatedDirection = _anim.GetBoneTransform( HumanBodyBones.Head ).position - meanFeetPosition;
                animatedDirection.y = 0;

                Debug.Log( "RD: " + ragdolledDirection.normalized + ", AD: " + animatedDirection.normalized );

                // Turns the root so the animated head-to-feet direction on the ground plane
                // matches the stored ragdoll direction.
                transform.rotation *= Quaternion.FromToRotation( animatedDirection.normalized, ragdolledDirection.normalized );

            }
            // Falls from 1 to 0 over RagdollToMecanimBlendTime after the transition window.
            // Example: end 10, transition 0.05, blend 0.5 gives 0.5 at time 10.30.
            float blendAmount = 1 - ( ( Time.time - _ragdollingEndTime - _mecanimToGetUpTransitionTime ) / RagdollToMecanimBlendTime );

            blendAmount = Mathf.Clamp01( blendAmount );
            foreach ( BodyPart b in _bodyParts )
            {
                if ( b.transform != transform ) //this is the root!
                {
                    // Only the hips blend their position; all other bones blend rotation only.
                    if ( b.transform == _anim.GetBoneTransform( HumanBodyBones.Hips ) )
                    {
                        b.transform.position = Vector3.Lerp( b.transform.position, b.storedPosition, blendAmount );
                    }
                    b.transform.rotation = Quaternion.Slerp( b.transform.rotation, b.storedRotation, blendAmount );
                }

            }
            // Once the blend reaches 0, the character is fully animated again.
            if ( blendAmount == 0 )
            {
                _state = RagdollState.animated;
                return;
            }
        }
    }
}
