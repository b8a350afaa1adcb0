using UnityEngine;

namespace Castle
{
	/// <summary>
	/// A line graph whose drawing lives in a GameObject of its own (goLine): SetLine draws the points as a line,
	/// FillLine fills the area between the points and the bottom of the Y range.
	/// </summary>
	public abstract class cuiGraphWindow : cuiLineGraphWindow
	{
		protected GameObject goLine;
		private MeshFilter meshFilter;

		protected cuiGraphWindow(cuiWindow parent, string name) : base(parent, name)
		{
		}

		public override void createLine()
		{
			SetLine();
		}

		/// <summary>
		/// Draws the points as a line of LineWidth.
		/// </summary>
		public virtual void SetLine()
		{
			if (Points.Count < 2)
			{
				Debug.LogError("cuiGraphWindow.SetLine - cannot create line mesh from less than 2 points");
				return;
			}
			makeLineObject();
			meshFilter.mesh = Line.makeLine(graphPoints(), LineWidth, LineColorer.makeLineColorer(Color)).mesh;
		}

		/// <summary>
		/// Fills the area under the points (down to the bottom of the Y range).
		/// </summary>
		public virtual void FillLine()
		{
			if (Points.Count < 2)
			{
				Debug.LogError("cuiGraphWindow.FillLine - cannot create fill mesh from less than 2 points");
				return;
			}
			makeLineObject();

			Vector3[] top = graphPoints();
			Vector3[] verts = new Vector3[top.Length * 2];
			Color[] colors = new Color[verts.Length];
			int[] tris = new int[(top.Length - 1) * 6];
			for (int i = 0; i < top.Length; i++)
			{
				verts[i * 2] = top[i];
				verts[i * 2 + 1] = new Vector3(top[i].x, 0f, 0f);
				colors[i * 2] = colors[i * 2 + 1] = Color;
			}
			for (int i = 0; i < top.Length - 1; i++)
			{
				int v = i * 2;
				tris[i * 6] = v;
				tris[i * 6 + 1] = v + 2;
				tris[i * 6 + 2] = v + 1;
				tris[i * 6 + 3] = v + 1;
				tris[i * 6 + 4] = v + 2;
				tris[i * 6 + 5] = v + 3;
			}

			Mesh mesh = new Mesh();
			mesh.vertices = verts;
			mesh.colors = colors;
			mesh.triangles = tris;
			mesh.RecalculateNormals();
			meshFilter.mesh = mesh;
		}

		// the points scaled to 0..1 by RangeX and RangeY
		private Vector3[] graphPoints()
		{
			Vector3[] v = new Vector3[Points.Count];
			for (int i = 0; i < Points.Count; i++)
			{
				float x = (Points[i].x - RangeX.min) / (RangeX.max - RangeX.min);
				float y = (Points[i].y - RangeY.min) / (RangeY.max - RangeY.min);
				v[i] = new Vector3(x, y, 0);
			}
			return v;
		}

		private void makeLineObject()
		{
			if (goLine != null)
				return;
			goLine = cauGameObjectPool.Withdraw(Name);
			MeshRenderer renderer = goLine.AddComponent<MeshRenderer>();
			renderer.material = caResourcePool.withdraw<Material>("Lines2/Resources/Materials/VertexColor_TwoSided", true, true);
			meshFilter = goLine.AddComponent<MeshFilter>();
		}

		protected override void destroyThis()
		{
			base.destroyThis();
			if (goLine != null)
			{
				GameObject.Destroy(goLine);
				goLine = null;
				meshFilter = null;
			}
		}
	}
}
