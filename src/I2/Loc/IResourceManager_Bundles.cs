/*
 * Interface that loads a UnityEngine.Object of a requested type by path.
 */
namespace I2.Loc
{
    public interface IResourceManager_Bundles
    {
        UnityEngine.Object LoadFromBundle(string path, System.Type assetType);
    }
}
