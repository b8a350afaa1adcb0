/*
 * Builds a dynamic Unity mesh strip along a sigmoidal curve from minX to maxX. Update samples the
 * curve twice, once for each edge offset by half the width, and MergeEdges interleaves the two
 * edges into vertices, takes per-vertex colors from the LineColorer, builds triangles and writes
 * the mesh. The range, coefficient and vertex-count setters rebuild at once, Width only takes
 * effect at the next Update, and Colorer only refreshes colors.
 */
using UnityEngine;
using System;
using Castle.Serialization;

public class SigmoidalLine{
	
	protected float minX, maxX;
	
	protected float half;
	protected LineColorer col;
	protected int numVerts, lineLength;
	protected AdvancedMath.CoEffs coefficients;
	
	protected Vector3[] verts;
	protected Color[] colors;
	protected int[] tris;
	public Mesh mesh;
	
	protected SigmoidalLine(AdvancedMath.CoEffs coefficients, float minX, float maxX, float width, LineColorer color, int numberOfVerts){
		numVerts = numberOfVerts;
		// Each sample gives two vertices, one per edge, so 10 vertices means 5 samples along the
		// curve.
		lineLength = numVerts / 2;
		half = width / 2;
		col = color;
		this.minX = minX;
		this.maxX = maxX;
		col.Colors = new Color[numberOfVerts];
		verts = new Vector3[numberOfVerts];
		colors = new Color[numberOfVerts];
		// A strip of n vertices has n-2 triangles of three indices each; 10 vertices gives 24
		// indices.
		tris = new int[(numberOfVerts - 2) * 3];
		mesh = new Mesh();
        mesh.MarkDynamic();
		this.coefficients = coefficients;
	}
	
	// Property Pattern allows for verification and updating
	public float MinX{
		get{
			return minX;
		}
		set{
			minX = value;
			Update();
		}
	}
	
	public float MaxX{
		get{
			return maxX;
		}
		set{
			maxX = value;
			Update();
		}
	}
	
	public float Width{
		get{
			return half*2;
		}
		// No Update here, so the new width appears only on the next rebuild.
		set{
			half = value / 2;
		}
	}
	
	public LineColorer Colorer{
		get{
			return col;
		}
		set{
			col = value;
			UpdateColors();
		}
	}
	
	public int NumVert{
		get{
			return numVerts;
		}
		// All per-vertex buffers, including the colorer's, are resized, and the mesh is cleared
		// before Update so old triangles never index past a smaller vertex array.
		set{
			numVerts = value;
			lineLength = numVerts / 2;
			col.Colors = new Color[numVerts];
			verts = new Vector3[numVerts];
			colors = new Color[numVerts];
			tris = new int[(numVerts - 2) * 3];
			mesh.Clear();
			Update();
		}
	}
	
	public AdvancedMath.CoEffs CoEffs{
		get{
			return coefficients;
		}
		set{
			coefficients = value;
			Update();
		}
	}
	
	// Static initializing
	public static SigmoidalLine makeSigmoidalLine(AdvancedMath.CoEffs coefficients, float minX, float maxX, float width, LineColorer color, int numberOfVerts){
		return new SigmoidalLine(coefficients, minX, maxX, width, color, numberOfVerts);
	}
	
	public virtual void Update(){
		
		Vector3[] a = MakeEdge(coefficients, -half);
		Vector3[] b = MakeEdge(coefficients, half);
		// Calls MakeEdge twice to find both sides of the line
		
		
		// Then MergeEdge Merges them into one, creates triangles, colors and updates the mesh
		MergeEdges(a, b);
		
		Vector3[] c = new Vector3[a.Length + b.Length];
		for (int k = 0; k < a.Length; k++){
			c[k] = a[k];
		}
		for (int k = 0; k < b.Length; k++){
			c[k + a.Length] = b[k];
		}
	}
	
	protected virtual Vector3[] MakeEdge(AdvancedMath.CoEffs coEffs, float offset){
		return MakeFilledEdge(coEffs, offset);
	}
	
	protected virtual Vector3[] MakeFilledEdge(AdvancedMath.CoEffs coEffs, float offset){
		
		Vector3[] v = new Vector3[lineLength];
		
		// Step between samples; with minX 0, maxX 4 and 5 samples the step is 1, giving x = 0, 1,
		// 2, 3, 4, both ends included.
		float increment = (maxX - minX) / (lineLength-1);
		float theata;
		float y;
		
		for (int i = 0; i < lineLength; i++)
		{
			// With theata 0, cos is 1 and sin is 0, so the offset moves x only while y stays the
			// curve value at the unshifted x.
			theata = 0;
			v[i] = new Vector3(
				minX + increment*i + Mathf.Cos(theata) * offset, 
				(y = AdvancedMath.GetSigmoidalValue(minX + increment*i,coEffs)) + Mathf.Sin(theata) * offset, 
				0);
		}
		
		return v;
	}
	
	/// <summary>
	/// Expects a and b to be the same length and verts to hold twice that many entries.
	/// </summary>
	protected void MergeEdges(Vector3[] a, Vector3[] b){
		Vector3[] c = new Vector3[a.Length + b.Length];
		for (int i = 0; i < a.Length; i++)
		{
			c[i*2] = a[i];
			c[(i*2)+1] = b[i];
			verts[i*2] = a[i];
			verts[(i*2)+1] = b[i];
		}
		// The vertices are filled first so that the colorer computes colors from the current
		// positions.
		col.Update(verts);
		for (int i = 0; i < a.Length; i++)
		{
			verts[i*2] = a[i];
			verts[(i*2)+1] = b[i];
			colors[(i*2)] = col.Colors[(i*2)];
			colors[(i*2)+1] = col.Colors[(i*2)+1];
		}
		
		int offset = 0;
		// Even i gives triangle (i, i+1, i+2) and odd i gives (i+2, i+1, i), which keeps winding
		// consistent; with 4 vertices this yields (0,1,2) and (3,2,1).
		for (int i = 0; i < verts.Length - 2; i+=2)
		{
			tris[0 + i * 3] = 0 + i + offset;
			tris[1 + i * 3] = 1 + i + offset;
			tris[2 + i * 3] = 2 + i + offset;
		}
		for (int i = 1; i < verts.Length - 2; i+=2)
		{
			tris[0 + i * 3] = 2 + i + offset;
			tris[1 + i * 3] = 1 + i + offset;
			tris[2 + i * 3] = 0 + i + offset;
		}
		// Alternating triangles
		
		try{
			mesh.vertices = verts;
			mesh.colors = colors;
			mesh.triangles = tris;			
		}catch (Exception e){
			Debug.LogError("MergeEdge exception: " + e.Message);
		}
	}
	
	public void UpdateColors(){
		col.Update(mesh.vertices);
		// Exits early when the colorer's color count differs from the vertex buffer, for example
		// before the arrays are resized.
		if(col.Colors == null || col.Colors.Length != colors.Length)
			return;
		for (int i = 0; i < mesh.colors.Length/2; i++)
		{
			colors[i*2] = col.Colors[i*2];
			colors[(i*2)+1] = col.Colors[(i*2)+1];
		}
		mesh.colors = colors;
	}
}
