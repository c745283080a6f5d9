// Stand-in for UnityEngine.Behaviour: a component that can be enabled; toggling it sends OnEnable/OnDisable to MonoBehaviours.

namespace UnityEngine
{
	public partial class Behaviour : Component
	{
		internal bool m_Enabled = true;
		public bool enabled
		{
			get { return m_Enabled; }
			set { if (m_Enabled == value) return; m_Enabled = value; if (this is MonoBehaviour mb && (object)m_GameObject != null && m_GameObject.m_Live) Engine.Sync(mb); }
		}
		public bool isActiveAndEnabled { get { return m_Enabled && (object)m_GameObject != null && m_GameObject.activeInHierarchy; } }
	}
}
