// A plain stand-in for Unity's RaycastHit: what Collider.Raycast fills in.
namespace UnityEngine
{
	public struct RaycastHit
	{
		private Vector3 m_Point;
		private float m_Distance;
		private Collider m_Collider;

		internal RaycastHit(Vector3 point, float distance, Collider collider)
		{
			m_Point = point;
			m_Distance = distance;
			m_Collider = collider;
		}

		public Vector3 point { get { return m_Point; } }
		public float distance { get { return m_Distance; } }
		public Collider collider { get { return m_Collider; } }
	}
}
