/*
 * What the world keeps of one asset between builds of its cell: the asset and its custom data.
 */
public class IWAssetData
{
	public IWAsset asset;
	public object custom;
}
