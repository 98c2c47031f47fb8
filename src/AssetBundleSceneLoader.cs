/*
 * Coroutine that downloads an asset bundle, through Unity's version cache when caching is on and
 * the version is non-negative, and stores it in assetBundle for the caller.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AssetBundleSceneLoader
{
	public AssetBundle assetBundle;

	public IEnumerator LoadBundle<AssetBundle>(string url, int version)
	{
		// Reset first so a failed download leaves null.
		assetBundle = null;

		WWW download;

		if (Caching.enabled && version >= 0)
		{
			while (!Caching.ready)
				yield return null;

			// Load and retrieve the AssetBundle
			download = WWW.LoadFromCacheOrDownload(url, version);
		}
		else
			download = new WWW(url);

		yield return download;

		if (!string.IsNullOrEmpty(download.error))
		{
			download.Dispose();
			yield break;
		}

		assetBundle = download.assetBundle;
		download.Dispose();
		download = null;
	}
}
