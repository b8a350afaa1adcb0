/*
 * Builds a double-headed arrow between two points out of three line segments: a beveled piece at
 * each end that tapers from zero width to full width over sizeOfArrow, and a straight full-width
 * piece between them.
 */
using UnityEngine;
using Castle.Serialization;

public class DoubleSidedArrow{
	Vector3[] pts;
	Line[] lines;
	private DoubleSidedArrow(Vector3 a, Vector3 b, float width, float sizeOfArrow, LineColorer color){
		pts = new Vector3[4];
		lines = new Line[3];		
		
		pts[0] = a;
		
		Ray ray = new Ray(a,b-a);
		pts[1] = ray.GetPoint(sizeOfArrow);
		
		ray = new Ray(b, a-b);
		pts[2] = ray.GetPoint(sizeOfArrow);
		
		pts[3] = b;
		
		
		lines[0] = LineBeveled.makeLineBeveled(pts[0],pts[1],0,width,color);
		lines[1] = Line.makeLine(pts[1],pts[2],width,color);
		lines[2] = LineBeveled.makeLineBeveled(pts[2],pts[3],width,0,color);
	}
	
	
	/// <summary>
	/// Only points[0] and points[1] are read, so the array needs at least two entries.
	/// </summary>
	public static DoubleSidedArrow makeDoubleSidedArrow( Vector3[] points, float width, float sizeOfArrow, LineColorer color){
		return new DoubleSidedArrow(points[0],points[1],width,sizeOfArrow,color);
	}
}
