/*
 * Builds a flat four-vertex quad for a two-point segment. Each edge is the segment shifted along x
 * by minus and plus half the width, and the two edges are interleaved into vertices forming two
 * triangles. Colors come from a LineColorer given the edge points, and Update rebuilds geometry
 * and colors from the current points and width.
 */
using UnityEngine;

public class Line {

	public Vector3[] points;
    public Vector3 normal;
	protected float half;
    protected float slope;
	public LineColorer col;
	
	protected Vector3[] verts;
	protected Color[] colors;
	protected int[] tris;
	
	public Mesh mesh;
	
	protected Vector3[] temp;
	
	protected Line(Vector3[] pts, float width, LineColorer color) {
		
		points = pts;
		half = width/2;
		
		verts = new Vector3[4];
		colors = new Color[verts.Length];
		tris = new int[6];
		col = color;
		mesh = new Mesh();
		
		// MergeEdges needs col, verts, colors, tris and mesh, so it must run after they are
		// assigned.
		MergeEdges(MakeEdge(-half), MakeEdge(half));
		
	}
	
	public static Line makeLine(Vector3[] pts, float width, LineColorer color){
		
		return new Line(pts, width, color);
		
	}
	
	public static Line makeLine(Vector3 a, Vector3 b, float width, LineColorer color){
		Vector3[] temp = {a,b};
		return new Line(temp, width, color);
	}
	
	
	


    /// <summary>
    /// Recomputes both edges from points and half, then recolors from the edges in a-then-b order.
    /// </summary>
    public virtual void Update()
    {

		Vector3[] a = MakeEdge(-half);
		Vector3[] b = MakeEdge(half);
		
		MergeEdges(a, b);
		
		Vector3[] temp = new Vector3[a.Length+b.Length];
		
		for(int i = 0; i < a.Length; i++){
			temp[i] = a[i];
		}
		
		for(int j = 0; j < b.Length; j++){
			temp[j+a.Length] = b[j];
		}
		
		UpdateColors(temp);
		
    }
	
	public float Width{
		get{
			return half*2;
		}
		// Only half is stored; a new width reaches the mesh on the next Update.
		set{
			half = value/2;
		}
		
		
	}
	
	/// <summary>
	/// Offsets along x only, not perpendicular to the segment, and reads just points[0] and
	/// points[1].
	/// </summary>
	protected Vector3[] MakeEdge(float offset) {

		Vector3[] x = {new Vector3(points[0].x + offset, points[0].y, points[0].z), 
 							  new Vector3(points[1].x + offset, points[1].y, points[1].z)};

		return x;
	}
	
	protected void MergeEdges(Vector3[] a, Vector3[] b) { 
		
		temp = new Vector3[a.Length+b.Length];
		
		for(int i = 0; i < a.Length; i++){
			temp[i] = a[i];
		}
		
		for(int j = 0; j < b.Length; j++){
			temp[j+a.Length] = b[j];
		}
		
		// col.Update gets a-then-b order, while colors are copied by interleaved vertex index.
		col.Update(temp);
		
		for(int i = 0; i < a.Length; i++){
			verts[i*2] = a[i];
			verts[i*2+1] = b[i];
			colors[i*2] = col.Colors[i*2];
			colors[i*2+1] = col.Colors[i*2+1];
			
		}
		
		int m = 0;
		
		// With four vertices, this loop writes tris 0 to 2 as 2,1,0 and the next writes tris 3 to
		// 5 as 1,2,3, covering the quad.
		for(int i = 0; i < verts.Length-2; i += 2) {
			
			tris[0+i*3] = i+2+m;
			tris[1+i*3] = i+1+m;
			tris[2+i*3] = i+m;
			
		}
		
		for(int i = 1; i < verts.Length-2; i += 2) {
			tris[0+i*3] = i+m;
			tris[1+i*3] = i+1+m;
			tris[2+i*3] = i+2+m;
		}
		
		mesh.vertices = verts;
		mesh.colors = colors;
		mesh.triangles = tris;
		
	} 
	
	protected void UpdateColors(Vector3[] temp){
		
		col.Update(temp);
		
		for(int i = 0; i < temp.Length/2; i++){
			
			colors[i*2] = col.Colors[i*2];
			colors[i*2+1] = col.Colors[i*2+1];
			
				
		}
		
		mesh.colors = colors;
		
	}
}
