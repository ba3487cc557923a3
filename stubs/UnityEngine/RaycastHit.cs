// Stand-in for the Unity engine (headless): RaycastHit and QueryTriggerInteraction.
namespace UnityEngine
{
	public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }

	public struct RaycastHit
	{
		internal Collider m_Collider;
		internal Vector3 m_Point, m_Normal;
		internal float m_Distance;
		public Collider collider => m_Collider;
		/// <summary>
		/// Unity gives the attached Rigidbody's transform first; this stub uses only the
		/// collider's.
		/// </summary>
		public Transform transform => m_Collider?.transform;
		public Vector3 point { get => m_Point; set => m_Point = value; }
		public Vector3 normal { get => m_Normal; set => m_Normal = value; }
		public float distance { get => m_Distance; set => m_Distance = value; }
	}
}
