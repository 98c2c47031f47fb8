// Stand-in for UnityEngine.Renderer: holds its enabled flag and materials; draws nothing.
using System;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		Material[] m_materials;

		// The first material; made on first use, as Unity gives each renderer its own instance.
		public Material material
		{
			get
			{
				if (m_materials == null || m_materials.Length == 0) {
					m_materials = new Material[] { new Material((Shader)null) };
				}
				return m_materials[0];
			}
			set
			{
				if (m_materials == null || m_materials.Length == 0) {
					m_materials = new Material[1];
				}
				m_materials[0] = value;
			}
		}

		public Material[] materials
		{
			get
			{
				if (m_materials == null) {
					return new Material[] { material };
				}
				return (Material[])m_materials.Clone();
			}
			set { m_materials = value; }
		}
	}
}
