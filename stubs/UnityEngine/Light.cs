// Stand-in for UnityEngine.Light: a light that holds its colour.
namespace UnityEngine
{
	public class Light : Behaviour
	{
		public Color color = Color.white;
	}
}
