// Stand-in for HUD Text (NGUI add-on): HUDText takes the texts added to it (nothing reads
// them back); UIFollowTarget keeps the transform its label follows.
using UnityEngine;

public class HUDText : MonoBehaviour
{
	public void Add(object obj, Color c, float stayDuration)
	{
	}
}

public class UIFollowTarget : MonoBehaviour
{
	public Transform target;
}
