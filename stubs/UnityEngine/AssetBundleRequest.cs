// Stand-in for UnityEngine.AssetBundleRequest: an asset load from a bundle, done by the next frame.
namespace UnityEngine
{
	public class AssetBundleRequest : AsyncOperation
	{
		Object m_asset;

		internal AssetBundleRequest(Object asset)
		{
			m_asset = asset;
			m_done = true;
		}

		public Object asset { get { return m_asset; } }
	}
}
