// A plain stand-in for Unity's MeshFilter: holds the mesh a MeshRenderer shows.
namespace UnityEngine
{
	public sealed class MeshFilter : Component
	{
		private Mesh m_Mesh;

		public Mesh sharedMesh
		{
			get { return m_Mesh; }
			set { m_Mesh = value; }
		}

		// Unity makes an empty mesh when none is set.
		public Mesh mesh
		{
			get
			{
				if (m_Mesh == null)
					m_Mesh = new Mesh();
				return m_Mesh;
			}
			set { m_Mesh = value; }
		}
	}
}
