/*
 * A number display on the depot wall.
 */
using UnityEngine;

public class NumberDisplay : MonoBehaviour
{
}
