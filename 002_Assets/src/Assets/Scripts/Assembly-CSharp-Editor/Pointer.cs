/*
 * Wraps one beveled line whose end follows X along the x axis, with its own half width at each
 * end.
 */
using UnityEngine;
using Castle.Serialization;

public class Pointer{
	public Mesh mesh;
	
	private LineBeveled line;
	
	private float x;
	private bool flip;
	
	
	private Pointer(Vector3 a, Vector3 b, float w1, float w2, LineColorer col){
		line = LineBeveled.makeLineBeveled(a,b,w1,w2,col);
		col.Colors = new Color[line.mesh.vertexCount];
		x = 1;
		mesh = line.mesh;
		
	}
	
	public static Pointer makePointer(Vector3[] pts, float[] widths, LineColorer color){
		return new Pointer(pts[0],pts[1],widths[0],widths[1], color);
	}
	
	public float X{
		get{
			return x;
		}
		set{
			x = value;
		}
	}
	
	/// <summary>
	/// On a sign change the endpoints and half widths are swapped once, tracked by flip, and the x
	/// write moves to the other index, so original endpoint b always follows X while a stays put.
	/// </summary>
	public void Update(){
		if(x < 0){
			if(!flip){
				Vector3 temp = line.points[0];
				line.points[0] = line.points[1];
				line.points[1] = temp;
				
				float temp2 = line.halfs[0];
				
				line.halfs[0] = line.halfs[1];
				line.halfs[1] = temp2;
				
				flip = true;
			}
			line.points[0] = new Vector3(x, line.points[0].y, line.points[0].z);
		} else {
			if(flip){
				Vector3 temp = line.points[0];
				line.points[0] = line.points[1];
				line.points[1] = temp;
				
				float temp2 = line.halfs[0];
				
				line.halfs[0] = line.halfs[1];
				line.halfs[1] = temp2;
				
				
				flip = false;
			}
			line.points[1] = new Vector3(x, line.points[1].y, line.points[1].z);
		}
		line.Update();
		// The mesh reference is read again after the line updates.
		mesh = line.mesh;
	}
}
