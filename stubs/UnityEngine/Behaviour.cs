// Stand-in for UnityEngine.Behaviour: a component that can be enabled and disabled (OnEnable/OnDisable).
using System;

namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool m_enabled = true;
		internal bool m_live;

		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value)
					return;
				m_enabled = value;
				if (m_gameObject != null && m_gameObject.activeInHierarchy && !m_destroyed)
				{
					if (value)
					{
						if (!m_awoken)
							Engine.Wake(this);
						else
							Engine.Enable(this);
					}
					else
						Engine.Disable(this);
				}
			}
		}

		public bool isActiveAndEnabled
		{
			get { return m_enabled && !m_destroyed && m_gameObject != null && m_gameObject.activeInHierarchy; }
		}
	}
}
