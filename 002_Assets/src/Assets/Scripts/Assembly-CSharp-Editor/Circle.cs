/*
 * Builds a flat ring of 100 vertices: 50 points on a circle of radius minus width interleaved with
 * 50 on a circle of radius, rotated about the Y axis by angle radians. Even vertices are inner,
 * odd ones outer, and the two are zipped into a triangle strip.
 */
using UnityEngine;
using Castle.Serialization;

public class Circle{
	// Layout of mesh
	// 0 - 1
	// | / | 
	// 2 - 3
	// 3 - 4
	// | / | 
	// 5 - 6
	protected Vector3[] verts;
	protected Color[] colors;
	protected int[] tris;
	public Mesh mesh;
	
	private Vector3[] v;
	private float theata;
	
	private Circle(float outterRadius, float innerRadius, LineColorer color, float angle = 0){
		verts = new Vector3[100];
		colors = new Color[verts.Length];
		tris = new int[3 * verts.Length];
		mesh = new Mesh();
		MergeEdges(MakeEdge(outterRadius,-innerRadius, angle), MakeEdge(outterRadius, 0, angle));
	}
	
	public static Circle makeCircle(float radius, float width, LineColorer color, float angle = 0){
		return new Circle(radius,width,color, angle);
	}
	
	private Vector3[] MakeEdge(float radius, float offset, float angle){
		v = new Vector3[verts.Length / 2];
		// Dividing 2π by 49 puts point 49 back on point 0, closing the ring.
		theata = 2 * Mathf.PI / (v.Length - 1);
		for (int i = 0; i < v.Length; i++)
		{
			v[i] = new Vector3(Mathf.Cos(i * theata) * Mathf.Cos(-angle) * (radius + offset), Mathf.Sin(i * theata) * (radius + offset), Mathf.Cos(i * theata) * Mathf.Sin(-angle) * (radius + offset));
		}
		
		return v;
	}
	
	protected void MergeEdges(Vector3[] a, Vector3[] b){
		
		for (int i = 0; i < a.Length; i++)
		{
			verts[i * 2] = a[i];
			verts[(i * 2) + 1] = b[i];			
		}
		
		int offset = 0;
		// Even starts give (i, i+1, i+2) and odd starts (i+1, i, i+2), e.g. 0,1,2 then 2,1,3; the
		// last start of each loop rewrites a leading triangle instead of indexing past the end.
		for (int i = 0; i < verts.Length; i+=2)
		{
			if(i < verts.Length - 2){
				tris[0 + i * 3] = 0 + i + offset;
				tris[1 + i * 3] = 1 + i + offset;
				tris[2 + i * 3] = 2 + i + offset;
			} else {
				tris[0] = 0 + offset;
				tris[1] = 1 + offset;
				tris[2] = 2 + offset;
			}
		}
		for (int i = 1; i < verts.Length; i+=2)
		{

			if(i < verts.Length - 2){
				tris[1 + i * 3] = i + offset;
				tris[0 + i * 3] = 1 + i + offset;
				tris[2 + i * 3] = 2 + i + offset;
			} else {
				tris[4] = 1 + offset;
				tris[3] = 2 + offset;
				tris[5] = 3 + offset;
			}
		}
		
		
		mesh.vertices = verts;
		mesh.triangles = tris;
		
	}
	
	
	
}
