/*
 * A coroutine that downloads an asset bundle, reading through Unity's cache when caching is on and
 * the version is non-negative. It leaves the requested asset in Obj, or leaves Obj null on a
 * download error.
 */
using System.Collections;
using UnityEngine;

public class AssetBundleLoader {
	
	public Object Obj; 
	public IEnumerator LoadBundle<T>( string url, int version, string assetName ) where T : Object {
		
		Obj = null;
		
		WWW download;
		
		if( Caching.enabled && version >= 0 ) {
			while ( !Caching.ready )
				yield return null;
			download = WWW.LoadFromCacheOrDownload( url, version );
		} else {
			download = new WWW( url );
		}
		
		yield return download;
	
		if( !string.IsNullOrEmpty( download.error ) ) {
			download.Dispose();
			yield break;
		}
	
		AssetBundle assetBundle = download.assetBundle;
		download.Dispose();
		download = null;
		
		if ( assetName == string.Empty || assetName == null ) 
			Obj = assetBundle.mainAsset;
		else 
			Obj = assetBundle.LoadAsset( assetName, typeof(T) );
	
		// Unload(false) frees the bundle but keeps the assets already loaded, so Obj stays usable.
		assetBundle.Unload(false);
	}
	
}
