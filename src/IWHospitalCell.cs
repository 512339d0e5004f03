/*
 * Shows direction arrows on a depot cell: callers clear them, then light one entry arrow and one
 * exit arrow. Each frame the first active arrow has its child pieces shown only while they point
 * roughly the way the player is driving. Enabling the cell or hiding its arrows through the base
 * class clears them all, and unassigned arrow fields are skipped.
 */
using UnityEngine;

public class IWHospitalCell: IWIntersection
{
    public Transform Spawn;
    public GameObject EnterFromNorth;
    public GameObject EnterFromSouth;
    public GameObject EnterFromWest;
    public GameObject EnterFromEast;
    public GameObject ExitToNorth;
    public GameObject ExitToSouth;
    public GameObject ExitToWest;
    public GameObject ExitToEast;

    /// <summary>
    /// Filled once in Start with entry arrows before exit arrows, and Update walks it in that
    /// order.
    /// </summary>
    protected BetterList<GameObject> _arrows = new BetterList<GameObject>();

    public void ResetDirectionArrows()
    {
        if (EnterFromNorth) { EnterFromNorth.SetActive(false); }
        if (EnterFromSouth) { EnterFromSouth.SetActive(false); }
        if (EnterFromWest) { EnterFromWest.SetActive(false); }
        if (EnterFromEast) { EnterFromEast.SetActive(false); }
        if (ExitToNorth) { ExitToNorth.SetActive(false); }
        if (ExitToSouth) { ExitToSouth.SetActive(false); }
        if (ExitToWest) { ExitToWest.SetActive(false); }
        if (ExitToEast) { ExitToEast.SetActive(false); }
    }

    /// <summary>
    /// Any value other than North, South or West falls to the last branch and lights the east
    /// arrow; arrows lit before are not cleared, so ResetDirectionArrows should come first.
    /// </summary>
    public void ShowDepotEntryDirection(IWDirection entry)// vehicle entry direction,  towards the depot
    {
        if (entry == IWDirection.IWNorth)
        {
            if (EnterFromNorth) { EnterFromNorth.SetActive(true); }
        }
        else if (entry == IWDirection.IWSouth)
        {
            if (EnterFromSouth) { EnterFromSouth.SetActive(true); }
        }
        else if (entry == IWDirection.IWWest)
        {
            if (EnterFromWest) { EnterFromWest.SetActive(true); }
        }
        else
        {
            if (EnterFromEast) { EnterFromEast.SetActive(true); }
        }
    }

    /// <summary>
    /// Same mapping as the entry method, with every other value lighting the east exit arrow.
    /// </summary>
    public void ShowDepotExitDirection(IWDirection exit)// vehicle exit direction
    {
        if (exit == IWDirection.IWNorth)
        {
            if (ExitToNorth) { ExitToNorth.SetActive(true); }
        }
        else if (exit == IWDirection.IWSouth)
        {
            if (ExitToSouth) { ExitToSouth.SetActive(true); }
        }
        else if (exit == IWDirection.IWWest)
        {
            if (ExitToWest) { ExitToWest.SetActive(true); }
        }
        else
        {
            if (ExitToEast) { ExitToEast.SetActive(true); }
        }
    }
    
    void OnEnable()
    {
        ResetDirectionArrows();
    }

    public override void HideDirectionArrow()
    {
        base.HideDirectionArrow();
        ResetDirectionArrows();
    }

    protected override void Start()
    {
        base.Start();
        _arrows.Add(EnterFromNorth);
        _arrows.Add(EnterFromSouth);
        _arrows.Add(EnterFromWest);
        _arrows.Add(EnterFromEast);
        _arrows.Add(ExitToEast);
        _arrows.Add(ExitToNorth);
        _arrows.Add(ExitToSouth);
        _arrows.Add(ExitToWest);
    }

    protected override void Update()
    {
        base.Update();

        if (IWPlayer.Instance == null) { return; }

        for (int i = 0; i < _arrows.Count; i++)
        {
            if (_arrows[i] && _arrows[i].activeSelf)
            {
                for (int j = 0; j < _arrows[i].transform.childCount; j++)
                {
                    Transform t = _arrows[i].transform.GetChild(j);
                    // A child stays visible only while the angle SSTools.SidedAngle gives between
                    // its forward and the player's forward is under 90 degrees in either sign, so
                    // a piece at 120 degrees is hidden.
                    float da = SSTools.SidedAngle(t.forward, IWPlayer.Instance.Transf.forward);
                    t.gameObject.SetActive(Mathf.Abs(da) < 90);
                }
                // Stops after the first active arrow, so when an entry and an exit arrow are both
                // lit only the entry arrow's children are updated.
                break;
            }
        }
    }
}
