// Stand-in for NGUI: UIGrid (lists its children; Reposition lays nothing out, as nothing reads the layout),
// UICenterOnChild (remembers the centred child, the nearest one, the first, when asked for none, and reports at once
// through onFinished), UICenterOnClick (the "OnClick" message of a list item centres it) and SpringPanel's
// OnFinished delegate type.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public List<Transform> GetChildList()
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++)
			list.Add(transform.GetChild(i));
		return list;
	}

	public void Reposition()
	{
	}
}

public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();
}

public class UICenterOnChild : MonoBehaviour
{
	public SpringPanel.OnFinished onFinished;

	GameObject _centered;

	public GameObject centeredObject => _centered;

	public void CenterOn(Transform target)
	{
		if (target == null && transform.childCount > 0)
			target = transform.GetChild(0);
		_centered = target != null ? target.gameObject : null;
		onFinished?.Invoke();
	}
}

public class UICenterOnClick : MonoBehaviour
{
	void OnClick()
	{
		UICenterOnChild center = NGUITools.FindInParents<UICenterOnChild>(gameObject);
		if (center != null)
			center.CenterOn(transform);
	}
}
