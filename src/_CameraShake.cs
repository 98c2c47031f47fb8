using UnityEngine;

// Camera shake component.
[AddComponentMenu("Utilities/Camera Shake")]
public class _CameraShake : ThinksquirrelSoftware.Utilities.CameraShake
{
}
