// Stand-in for UnityEngine.SceneManagement.Scene: a loaded scene, known by name.
namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		string m_name;

		internal Scene(string name)
		{
			m_name = name;
		}

		public string name { get { return m_name; } }
		public int buildIndex { get { return Engine.SceneIndex(m_name); } }
	}
}
