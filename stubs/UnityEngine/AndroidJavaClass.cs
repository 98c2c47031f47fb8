// Stand-in for UnityEngine.AndroidJavaClass: a Java class with no VM behind it.
namespace UnityEngine
{
	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}
}
