/*
 * Coroutine that downloads an asset bundle, through the version cache when caching is on and the
 * version is non-negative, then loads all its assets and warms up shaders.
 */
using UnityEngine;
using System.Collections;

public class AssetBundleShaderLoader
{

	public IEnumerator LoadBundle(string url, int version, string assetName)
	{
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

		// On error nothing is loaded and no warmup runs.
		if (!string.IsNullOrEmpty(download.error))
		{
			download.Dispose();
			yield break;
		}

		AssetBundle assetBundle = download.assetBundle;
		download.Dispose();
		download = null;

		assetBundle.LoadAllAssets();

		Shader.WarmupAllShaders();
	}
}
