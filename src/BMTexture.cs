/*
 * Owns at most one native texture handle. Load flips the Texture2D pixels vertically and creates
 * the handle through the plugin, releasing any earlier one first. Dispose, or the finalizer,
 * releases the handle and zeroes it, so a second release does nothing.
 */
using UnityEngine;
using System;

public class BMTexture : BMObject, System.IDisposable
{
	private IntPtr handle = IntPtr.Zero;

	public IntPtr Handle{ get{ return handle; } }

	~BMTexture()
	{
		Dispose();
	}

	public void Dispose()
	{
		if(handle != IntPtr.Zero){
			BMManager.Instance.Plugin.ReleaseTexture(handle);
			handle = IntPtr.Zero;
		}
	}

	public void Load(Texture2D texture)
	{
		if(handle != IntPtr.Zero){
			Dispose();
		}
		if(texture != null){
			Color32[] pixels = texture.GetPixels32(0);			
			// GetPixels32 returns rows from bottom to top. Swapping row y with row height-1-y
			// reverses that order: with height 5, rows 0 and 4 swap, rows 1 and 3 swap, and row 2
			// stays.
			for(int y=0; y<texture.height/2; y++){
				int s = y * texture.width; // set top
				int e = (texture.height-y-1) * texture.width; // set bottom
				for(int x=0; x<texture.width; x++){
					Color32 work = pixels[s+x];
					pixels[s+x] = pixels[e+x];
					pixels[e+x] = work;
				}
			}
			handle = BMManager.Instance.Plugin.CreateTexture(pixels, texture.width, texture.height);
		}
	}
}
