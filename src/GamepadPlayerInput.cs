/*
 * Turns gamepad axes into throttle, brake and steering values and turns button presses into left,
 * right and horn actions. GetInput is polled for the analogue values, while Update fires the
 * actions bound through the base class on the frames the buttons change.
 */
using UnityEngine;


public class GamepadPlayerInput : PlayerInput
{
    private bool _brake;
    private bool _throttle;

    public GamepadPlayerInput()
    {

    }

    public override void GetInput(out float throttleInput,  out float brakeInput, out float steerInput, out float handbrakeInput)
    {
        throttleInput = 0.0f;
        steerInput    = 0.0f;
        brakeInput    = 0.0f;
        handbrakeInput = 0.0f;

        // A trigger counts as live only after it has once moved more than 0.1 from zero, and until
        // then its output stays 0. After that its -1..1 reading maps to 0..1, so -1 gives 0 and
        // 0.5 gives 0.75.
        float val  = Input.GetAxisRaw("ThrottleAxis");  // -1, 1
        if (Mathf.Abs(val) > 0.1f)
        { 
            _throttle = true;
        }

        val += 1.0f;  // 0, 2

        if (_throttle)
            throttleInput = Mathf.Lerp(0, 1, val / 2.0f);


        val = Input.GetAxisRaw("BrakeAxis"); // -1, 1
        if (Mathf.Abs(val) > 0.1f)
        {
            _brake = true;
        }

        val += 1.0f;

        if (_brake)
            brakeInput = Mathf.Lerp(0, 1, val / 2.0f);


    
        steerInput +=  Input.GetAxisRaw("SteeringAxis");
        // Steering readings under 0.2 either way count as centred.
        if (Mathf.Abs(steerInput) < 0.2f) 
            steerInput = 0.0f;

    }

    public override void  BindCallbacks(SSTools.Callback dirleft, SSTools.Callback dirright, SSTools.CallbackArg horn)
    {
        base.BindCallbacks(dirleft, dirright, horn);
    }


    protected override void Update()
    {
        base.Update();

        if (Input.GetButtonDown("DirLeft"))
            _DirLeftAction();

        if (Input.GetButtonDown("DirRight"))
            _DirRightAction();

        if (Input.GetButtonDown("Horn"))
        {
            _HornAction(true);
        }

        if (Input.GetButtonUp("Horn"))
        {
            _HornAction(false);
        }

    }

}
