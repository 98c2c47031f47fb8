// Stand-in for the VPaint library's VPaintObject and IVPaintIdentifier (namespace Valkyrie.VPaint): src only stores and casts to them.
using UnityEngine;

namespace Valkyrie.VPaint
{
	public interface IVPaintIdentifier
	{
	}

	public class VPaintObject : MonoBehaviour
	{
	}
}
