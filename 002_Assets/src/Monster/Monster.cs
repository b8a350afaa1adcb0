/*
 * Wraps a PolynomialLine and exposes its mesh; setting X moves the second control point's x, which
 * takes effect when Update refits the curve.
 */
using UnityEngine;

public class Arch {

    private PolynomialLine line;
	public Mesh mesh;
	private float x;
	
    private Arch(Vector3[] points, float width, LineColorer color, int numberOfVerts)
    {
		line = PolynomialLine.makePolynomalLine(points, width, color,numberOfVerts);
		mesh = line.mesh;

    }
	
	public static Arch makeArch(Vector3[] points, float width, LineColorer color, int numberOfVerts){
		return new Arch(points, width, color, numberOfVerts);
	}
	
	public void Update(){
		// Index 1 needs at least two points, and pts is the same array the caller passed to
		// makeArch.
		line.pts[1] = new Vector3(x,line.pts[1].y,line.pts[1].z);
		line.Update();
		
	}
	
	public float X{
		get{
			return x;
		}
		set{
			x = value;
		}
	}
}
