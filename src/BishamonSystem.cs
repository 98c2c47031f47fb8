/*
 * Drives the plugin at scene level: creates it in Awake, releases all effects on destroy and
 * terminates it on quit. Outside iPhone and Android, each camera render sends the camera's 1-based
 * index, time, view and GPU projection matrices and culling mask, then issues the plugin render
 * event with that index.
 */
using UnityEngine;

public class BishamonSystem : MonoBehaviour
{
	/// <summary>
	/// プラグインを準備する
	/// </summary>
	void Awake()
	{
		BMManager.Instance.CreatePlugin();
	}

	void OnDestroy()
	{
		BMManager.Instance.ReleaseAll();
	}

	void OnApplicationQuit()
	{
		BMManager.Instance.Terminate();
	}

	void OnRenderObject()
	{
		// iOS、Androidでは動作しない
		if( Application.platform == RuntimePlatform.IPhonePlayer ||
			Application.platform == RuntimePlatform.Android )
		{
			return;
		}

		if( BMManager.Instance.Plugin != null && Camera.current != null )
		{
			int	cameraNo = 0;
			int i = 1;
			foreach( Camera cam in Camera.allCameras ) { if( Camera.current == cam ) { cameraNo = i;	break; } ++ i; }
			// A camera missing from allCameras and named "PreRenderCamera" is skipped.
			if( cameraNo == 0 && Camera.current.name == "PreRenderCamera") return;

			float[] view = BMUtility.Matrix2Array( Camera.current.worldToCameraMatrix );
			float[] proj = BMUtility.Matrix2Array( GL.GetGPUProjectionMatrix( Camera.current.projectionMatrix,false ));

			BMManager.Instance.Plugin.SetFrameParameter( cameraNo, Time.timeSinceLevelLoad, view, proj, Camera.current.cullingMask );
			GL.IssuePluginEvent( cameraNo );
		}

	}
}
