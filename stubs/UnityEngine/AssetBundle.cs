// Stand-in for UnityEngine.AssetBundle: a downloaded bundle whose assets are blank placeholders (a TextAsset holds the bundle's bytes).
using System;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		byte[] m_bytes;

		internal AssetBundle(string name, byte[] bytes)
		{
			m_name = name;
			m_bytes = bytes;
		}

		public Object mainAsset { get { return Placeholders.Make(m_name, typeof(GameObject), m_bytes); } }

		public Object LoadAsset(string name)
		{
			return LoadAsset(name, typeof(Object));
		}

		public Object LoadAsset(string name, Type type)
		{
			return Placeholders.Make(name, type, m_bytes);
		}

		public T LoadAsset<T>(string name) where T : Object
		{
			return (T)LoadAsset(name, typeof(T));
		}

		public AssetBundleRequest LoadAssetAsync(string name)
		{
			return LoadAssetAsync(name, typeof(Object));
		}

		public AssetBundleRequest LoadAssetAsync(string name, Type type)
		{
			return new AssetBundleRequest(LoadAsset(name, type));
		}

		public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object
		{
			return LoadAssetAsync(name, typeof(T));
		}

		/// <summary>
		/// Unity returns every asset in the bundle; this stub returns none.
		/// </summary>
		public Object[] LoadAllAssets()
		{
			return new Object[0];
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
		}
	}
}
