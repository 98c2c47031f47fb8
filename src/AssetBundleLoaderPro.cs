/*
 * Coroutine that loads an asset bundle from a URL, going through Unity's cache when caching is on
 * and version is zero or more. It loads one named asset of type T into Obj, then unloads the
 * bundle but keeps that asset.
 */
using UnityEngine;
using System.Collections;

public class AssetBundleLoaderPro
{
	public Object Obj;

	public IEnumerator LoadBundle<T>(string url, int version, string assetName) where T : UnityEngine.Object
	{
		if ((assetName == string.Empty) || ( assetName == null ))
		{
			yield break;
		}

		Obj = null;

		WWW download = null;
		if ((Caching.enabled) && (version >= 0))
		{
			while (!Caching.ready)
			{
				yield return null;
			}

			download = WWW.LoadFromCacheOrDownload(url, version);
		}
		else
		{
			download = new WWW(url);
		}

		yield return download;

		// On a download error Obj stays null, which callers check.
		if (!string.IsNullOrEmpty(download.error))
		{
			download.Dispose();
			yield break;
		}

		AssetBundle assetBundle = download.assetBundle;
		Obj = assetBundle.LoadAsset(assetName, typeof(T));

		assetBundle.Unload(false);

		download.Dispose();
		download = null;
	}
}
