// A plain stand-in for Unity's Renderer: keeps its materials (material/materials make per-renderer copies, as in Unity); bounds come from the MeshFilter's mesh and the transform. Nothing is drawn.
using System;

namespace UnityEngine
{
	public class Renderer : Component
	{
		private Material[] m_Materials = new Material[0];
		private bool[] m_Instanced = new bool[0];

		public bool enabled { get; set; }

		public Renderer()
		{
			enabled = true;
		}

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set
			{
				if (m_Materials.Length == 0)
				{
					m_Materials = new Material[1];
					m_Instanced = new bool[1];
				}
				m_Materials[0] = value;
				m_Instanced[0] = false;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_Materials.Clone(); }
			set
			{
				m_Materials = value == null ? new Material[0] : (Material[])value.Clone();
				m_Instanced = new bool[m_Materials.Length];
			}
		}

		public Material material
		{
			get
			{
				if (m_Materials.Length == 0)
					return null;
				return Instance(0);
			}
			set
			{
				sharedMaterial = value;
				m_Instanced[0] = true;
			}
		}

		public Material[] materials
		{
			get
			{
				Material[] result = new Material[m_Materials.Length];
				for (int i = 0; i < m_Materials.Length; i++)
					result[i] = Instance(i);
				return result;
			}
			set
			{
				sharedMaterials = value;
				for (int i = 0; i < m_Instanced.Length; i++)
					m_Instanced[i] = true;
			}
		}

		// Unity copies a shared material the first time a renderer's own material is asked for.
		private Material Instance(int i)
		{
			if (!m_Instanced[i] && m_Materials[i] != null)
			{
				Material copy = new Material(m_Materials[i]);
				copy.name = m_Materials[i].name + " (Instance)";
				m_Materials[i] = copy;
			}
			m_Instanced[i] = true;
			return m_Materials[i];
		}

		public Bounds bounds
		{
			get
			{
				Transform t = transform;
				MeshFilter filter = GetComponent<MeshFilter>();
				Mesh mesh = filter != null ? filter.sharedMesh : null;
				if (mesh == null || mesh.vertexCount == 0)
					return new Bounds(t.position, Vector3.zero);
				Vector3 position = t.position;
				Quaternion rotation = t.rotation;
				Vector3 scale = t.lossyScale;
				Vector3[] vertices = mesh.VerticesNoCopy;
				// The box is built around every world-space vertex, so a rotated mesh gets a tight
				// box. Unity instead boxes the eight transformed corners of the mesh's local
				// bounds, and that box can be larger.
				Bounds b = new Bounds(position + rotation * Vector3.Scale(scale, vertices[0]), Vector3.zero);
				for (int i = 1; i < vertices.Length; i++)
					b.Encapsulate(position + rotation * Vector3.Scale(scale, vertices[i]));
				return b;
			}
		}
	}
}
