/*
 * A Line whose two endpoints have separate widths, giving a tapered quad. Edges are offset along
 * y, by minus and plus each endpoint's half-width, instead of along x.
 */
using UnityEngine;

public class LineBeveled : Line {
	
	public float[] halfs;
	Vector3[] a,b;
	
	/// <summary>
	/// The base constructor runs first with widths[0] and builds an x-offset quad that is then
	/// replaced; widths needs at least two entries.
	/// </summary>
	LineBeveled(Vector3[] pts, float[] widths, LineColorer color) : base(pts,widths[0],color) { 
		
		points = pts;
		
		half = widths[0]/2;
		
		verts = new Vector3[4];
		colors = new Color[verts.Length];
		tris = new int[6];
		col = color;

		halfs = new float[]{half, widths[1]/2};

		mesh = new Mesh();
		MergeEdges(MakeEdge(new float[]{-halfs[0], -halfs[1]}), MakeEdge(halfs));
		// A fresh colors array leaves the mesh with default colors until the first Update.
		colors = new Color[verts.Length];
		mesh.vertices = verts;
		mesh.colors = colors;
		mesh.triangles = tris;
	}

	public static LineBeveled makeLineBeveled(Vector3[] pts, float[] widths, LineColorer color){
		
		return new LineBeveled(pts, widths, color);
		
	}
	
	public static LineBeveled makeLineBeveled(Vector3 a, Vector3 b, float widthA, float widthB, LineColorer color){
		Vector3[] temp = {a,b};
		float[] tempA = {widthA,widthB};
		return new LineBeveled(temp,tempA, color);
	}


    public override void Update()
    {
		
		a = MakeEdge(new float[]{-halfs[0], -halfs[1]});
		b = MakeEdge(halfs);
		
		MergeEdges(a,b);
		 
		// temp is the field MergeEdges filled as a then b; these loops write that same order
		// before recoloring.
		for(int i = 0; i < temp.Length/2; i++){
			temp[i] = a[i];
		}
		for(int i = 0; i < temp.Length/2; i++){
			temp[i+temp.Length/2] = b[i];
		}
		
		UpdateColors(temp);

		mesh.vertices = verts;
		mesh.colors = colors;
		mesh.triangles = tris;

    }
	

	protected Vector3[] MakeEdge(float[] offsets) {

		
		Vector3[] x = {new Vector3(points[0].x, points[0].y + offsets[0], points[0].z), 
 							  new Vector3(points[1].x, points[1].y + offsets[1], points[1].z)};
		return x;

	}
}
