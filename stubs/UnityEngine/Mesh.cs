// A plain stand-in for Unity's Mesh: keeps its arrays (copied in and out, as Unity does); nothing is drawn.
using System;
using System.Linq;

namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		private Vector3[] m_Vertices = new Vector3[0];
		private Vector3[] m_Normals = new Vector3[0];
		private Color[] m_Colors = new Color[0];
		private Vector2[] m_UV = new Vector2[0];
		private int[] m_Triangles = new int[0];
		private int[][] m_SubMeshes = { new int[0] };

		public Mesh()
		{
		}

		private static T[] Copy<T>(T[] a)
		{
			if (a == null)
				return new T[0];
			return (T[])a.Clone();
		}

		public Vector3[] vertices { get { return Copy(m_Vertices); } set { m_Vertices = Copy(value); } }
		public Vector3[] normals { get { return Copy(m_Normals); } set { m_Normals = Copy(value); } }
		public Color[] colors { get { return Copy(m_Colors); } set { m_Colors = Copy(value); } }
		public Vector2[] uv { get { return Copy(m_UV); } set { m_UV = Copy(value); } }
		public int[] triangles { get { return Copy(m_Triangles); } set { m_Triangles = Copy(value); m_SubMeshes = new int[][] { m_Triangles }; } }
		public int vertexCount { get { return m_Vertices.Length; } }

		// triangles holds every submesh's triangles, one after the other.
		public int subMeshCount
		{
			get { return m_SubMeshes.Length; }
			set
			{
				int[][] s = new int[value][];
				for (int i = 0; i < value; i++)
					s[i] = i < m_SubMeshes.Length ? m_SubMeshes[i] : new int[0];
				m_SubMeshes = s;
				m_Triangles = m_SubMeshes.SelectMany(t => t).ToArray();
			}
		}

		public void SetTriangles(int[] triangles, int submesh)
		{
			// A submesh index out of range throws IndexOutOfRangeException here, where Unity logs
			// an error and leaves the mesh unchanged; no index is checked against the vertex
			// count, which Unity does.
			m_SubMeshes[submesh] = Copy(triangles);
			m_Triangles = m_SubMeshes.SelectMany(t => t).ToArray();
		}

		// the vertices alone, without a copy (Renderer.bounds).
		internal Vector3[] VerticesNoCopy { get { return m_Vertices; } }

		public void Clear()
		{
			m_Vertices = new Vector3[0];
			m_Normals = new Vector3[0];
			m_Colors = new Color[0];
			m_UV = new Vector2[0];
			m_Triangles = new int[0];
			m_SubMeshes = new int[][] { m_Triangles };
		}

		/// <summary>
		/// Empty here; in Unity it only hints that the mesh will be updated often, which changes no
		/// mesh data.
		/// </summary>
		public void MarkDynamic()
		{
		}

		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[m_Vertices.Length];
			for (int i = 0; i + 2 < m_Triangles.Length; i += 3)
			{
				int a = m_Triangles[i], b = m_Triangles[i + 1], c = m_Triangles[i + 2];
				if (a >= n.Length || b >= n.Length || c >= n.Length)
					continue;
				Vector3 face = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
				n[a] = n[a] + face;
				n[b] = n[b] + face;
				n[c] = n[c] + face;
			}
			for (int i = 0; i < n.Length; i++)
				n[i] = n[i].normalized;
			m_Normals = n;
		}
	}
}
