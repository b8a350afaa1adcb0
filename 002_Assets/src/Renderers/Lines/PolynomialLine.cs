/*
 * Builds a ribbon mesh along a curve fitted through the control points. The points go to
 * AdvancedMath.SolvePolynomial with y as input and x as output. The curve is sampled at evenly
 * spaced y values, and each sample is shifted in x by minus and plus half the width to give two
 * edges. These are interleaved into a triangle strip colored by a LineColorer, and Update refits
 * from the current pts.
 */
using UnityEngine;

public class PolynomialLine {
	
	public Vector3[] pts;
	private float half;
	private LineColorer col;
	private int numVerts;
	private int lineLength;
	
	private AdvancedMath.CoEffs coefficients;
	
	private Vector3[] verts;
	private Color[] colors;
	private int[] tris;
	
	public Mesh mesh;
	
	private PolynomialLine(Vector3[] points, float width, LineColorer color, int numberOfVerts) {
		
		
		numVerts = numberOfVerts;
		// Each edge gets numVerts/2 samples; for example, 10 vertices give 5 per edge.
		lineLength = numVerts/2;
		
		half = width/2;
		
		pts = points;
		
		col = color;
		// The colorer's array is sized to the vertex count before the first col.Update.
		col.Colors = new Color[numberOfVerts];
		
		verts = new Vector3[numberOfVerts];
		colors = new Color[numberOfVerts];
		tris = new int[(numberOfVerts-2)*3];
		
		mesh = new Mesh();
		Vector2[] p = new Vector2[pts.Length];
		for(int i = 0; i < p.Length; i++){
			// Swapping to (y, x) fits x as a function of y, so the curve bends sideways as it runs
			// along y.
			p[i] = new Vector2(pts[i].y,  pts[i].x);
		}
		
		coefficients = (AdvancedMath.SolvePolynomial(p));
		
		MergeEdges(MakeEdge(coefficients, -half), MakeEdge(coefficients, half));
		
	}
	
	public static PolynomialLine makePolynomalLine(Vector3[] points, float width, LineColorer color, int numberOfVerts){
		return new PolynomialLine(points, width, color, numberOfVerts);
	}


    public void Update()
    {
 
		Vector2[] p = new Vector2[pts.Length];
		for(int i = 0; i < p.Length; i++){
			p[i] = new Vector2(pts[i].y,  pts[i].x);
		}
		
		coefficients = (AdvancedMath.SolvePolynomial(p));
		
		Vector3[] tempA = MakeEdge(coefficients, -half);
		Vector3[] tempB = MakeEdge(coefficients, half);
		
		MergeEdges(tempA, tempB);
		
		Vector3[] temp = new Vector3[tempA.Length+tempB.Length];
		
		for(int i = 0; i < tempA.Length; i++){
			temp[i] = tempA[i];
		}
		
		for(int i = 0; i < tempB.Length; i++){
			temp[i+tempA.Length] = tempB[i];
		}
		
	}
	
	
	
	private Vector3[] MakeEdge(AdvancedMath.CoEffs coEffs, float offset){
		//Divisions is the number of points along the polyline / 2 because there will be 2 lines made from all the points.
		
		Vector3[] v = new Vector3[lineLength];
		
		// With first y 0, last y 10 and lineLength 5, the step is 2 and samples sit at y 0, 2, 4,
		// 6, 8.
		float tempPt = (pts[pts.Length-1].y - pts[0].y)/lineLength;
		
		for(int i = 0; i < lineLength; i++){
			// Every vertex has z set to 0, whatever the control points' z.
			v[i] = new Vector3(AdvancedMath.GetPolynomialValue(pts[0].y+tempPt*i, coEffs)+offset, 
				pts[0].y+tempPt*i, 0);
		}
		
		return v;
	}
	
	protected void MergeEdges(Vector3[] a, Vector3[] b) { 
		
		Vector3[] temp = new Vector3[a.Length+b.Length];
		
		
		// Unlike Line, col.Update receives the points already interleaved, in the same order as
		// verts.
		for(int i = 0; i < a.Length; i++){
			temp[i*2] = a[i];
			temp[i*2+1] = b[i];
		}
		
		col.Update(temp);
		
		for(int i = 0; i < a.Length; i++){
			verts[i*2] = a[i];
			verts[i*2+1] = b[i];
			colors[i*2] = col.Colors[i*2];
			colors[i*2+1] = col.Colors[i*2+1];
			
		}
		
		int m = 0;
		
		// Even i gives (i, i+1, i+2) and odd i gives (i+2, i+1, i), so all strip triangles share
		// one winding; four vertices give 0,1,2 and 3,2,1.
		for(int i = 0; i < verts.Length-2; i += 2) {
			
			tris[0+i*3] = i+m;
			tris[1+i*3] = i+1+m;
			tris[2+i*3] = i+2+m;
			
		}
		
		for(int i = 1; i < verts.Length-2; i += 2) {
			tris[0+i*3] = i+2+m;
			tris[1+i*3] = i+1+m;
			tris[2+i*3] = i+m;
		}
		
		mesh.vertices = verts;
		mesh.colors = colors;
		mesh.triangles = tris;
		
	} 
	
	private void UpdateColors(Vector3[] temp){
		
		col.Update(temp);
		
		for(int i = 0; i < temp.Length/2; i++){
			
			colors[i*2] = col.Colors[i*2];
			colors[i*2+1] = col.Colors[i*2+1];
			
				
		}
		
		mesh.colors = colors;
		
	}
}
