/*
 * Holds a main object and an array of objects assigned in the inspector.
 */
using UnityEngine;

public class ExtractChildObjects : MonoBehaviour
{
    public GameObject MainObject;
    public GameObject[] Objects;

}
