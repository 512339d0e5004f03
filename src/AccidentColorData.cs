/*
 * Asset holding material pools; the getters return the material at an index, or a random pool
 * entry when the index is negative.
 */
using UnityEngine;

[CreateAssetMenuAttribute]
public class AccidentColorData : ScriptableObject
{
	public Material[]	VehicleMaterials;
	public Material[]	Clothes;
	public Material[]	Skins;

	public Material GetSkin (int id)
	{
		if (id < 0)
			return Skins [Random.Range (0, Skins.Length)];
		return Skins [id];
	}

	public Material GetClothes (int id)
	{
		if (id < 0)
			return Clothes[Random.Range(0, Clothes.Length)];
		return Clothes[id];
	}
}
