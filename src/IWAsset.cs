/*
 * A placeable object of a world cell (hospital, fuel station, patient site, street light...).
 * Each time its cell is built, IWManager hands it its custom data (after the asset's Awake) and
 * shows it; when the cell is released it keeps what SerializeCustom gives back. DrawDistance 0
 * shows it whenever its cell is built, a larger value only while the player is that near.
 * Destination marks it as a place routes lead to.
 */
using UnityEngine;

public class IWAsset : MonoBehaviour
{
	public float DrawDistance;
	public IWDestinationType Destination;

	private Transform _transf;

	public Transform Transf
	{
		get
		{
			if (_transf == null)
			{
				_transf = transform;
			}
			return _transf;
		}
	}

	public virtual void Show(bool visible)
	{
		gameObject.SetActive(visible);
	}

	public virtual object SerializeCustom()
	{
		return null;
	}

	public virtual void DeSerializeCustom(object custom)
	{
	}
}
