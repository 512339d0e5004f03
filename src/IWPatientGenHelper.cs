/*
 * Holds one inspector-set integer, StartNumber, and has no behaviour of its own.
 */
using UnityEngine;

public class IWPatientGenHelper : MonoBehaviour
{
    public int StartNumber;
}
