// Stand-in for UnityEngine.Texture: a texture's size.
using System;

namespace UnityEngine
{
	public class Texture : Object
	{
		protected int m_width;
		protected int m_height;

		public virtual int width { get { return m_width; } }
		public virtual int height { get { return m_height; } }
	}
}
