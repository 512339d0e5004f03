/*
 * Shows turn arrows at a depot cell for the way into and out of the depot. Callers pass the
 * direction of travel: if it matches TurnRightEntry or TurnRightExit, the right-turn arrow
 * appears, otherwise the left one. The Show methods only switch arrows on, so
 * ResetDirectionArrows, which also runs on enable, is what turns them off. Arrows left unassigned
 * are skipped.
 */
using UnityEngine;

public class IWDepotCell : IWCell
{
    public IWDirection TurnRightEntry;
    public IWDirection TurnRightExit;

    public GameObject EnterTurnRight;
    public GameObject EnterTurnLeft;
    public GameObject ExitTurnRight;
    public GameObject ExitTurnLeft;
    
    public IWDepotCell()
    {
    }

    public void ResetDirectionArrows()
    {

        // A Unity object tests false when it is unassigned or destroyed.
        if (EnterTurnLeft)
        {
            EnterTurnLeft.SetActive(false);
        }
        if (EnterTurnRight)
        {
            EnterTurnRight.SetActive(false);
        }
        if (ExitTurnLeft)
        {
            ExitTurnLeft.SetActive(false);
        }
        if (ExitTurnRight)
        {
            ExitTurnRight.SetActive(false);
        }


    }

    public void ShowDepotEntryDirection(IWDirection entry)
    {
        if (TurnRightEntry == entry)
        {
            if (EnterTurnRight)
            {
                EnterTurnRight.SetActive(true);
            }
        }
        else
        {
            if (EnterTurnLeft)
            {
                EnterTurnLeft.SetActive(true);
            }
        }
    }
    public void ShowDepotExitDirection(IWDirection exit)
    {
        if (TurnRightExit == exit)
        {
            if (ExitTurnRight)
            {
                ExitTurnRight.SetActive(true);
            }
        }
        else
        {
            if (ExitTurnLeft)
            {
                ExitTurnLeft.SetActive(true);
            }
        }
    }

    void OnEnable()
    {
        ResetDirectionArrows();
    }
}
