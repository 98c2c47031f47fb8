/*
 * Holds the stage's cameras and transforms and can remove the CamFlip component from each listed
 * camera.
 */
using UnityEngine;

public class ADVStage : MonoBehaviour
{
	public Camera[] cams;
	public Transform[] ts;

	void OnDestroy()
	{
		cams = null;
		ts = null;
	}

	public void RemoveCamFlip()
	{
		if(cams != null && cams.Length>0)
		{
			foreach(Camera cam in cams)
			{
				CamFlip flip = cam.gameObject.GetComponent<CamFlip>();
				if(flip != null)
				{
					Destroy(flip);
				}
			}
		}
	}
}
