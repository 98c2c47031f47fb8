// Stand-in for the Thinksquirrel Camera Shake library's CameraShake component: an empty base, as src only derives from it.
using UnityEngine;

namespace ThinksquirrelSoftware.Utilities
{
	public class CameraShake : MonoBehaviour
	{
	}
}
