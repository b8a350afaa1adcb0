/*
 * Draws a bent line through three points as two Line segments, a to b and b to c, sharing one
 * width and colorer, and packs both into one mesh. The constructor sizes the combined vertex,
 * color and triangle buffers from the segment meshes once. SetPoints only moves endpoints; Update
 * applies X to the middle point, sets widths and gradient direction, updates each Line, then
 * copies vertices, triangles and colors into the combined mesh.
 */
using UnityEngine;
using Castle.Serialization;

public class Chevron{
	private Vector3[] pts;
	private Line[] lines;
	private Mesh mesh;
	public LineColorer colorer;
	
	public Vector3[] verts;
	public Color[] colors;
	public int[] tris;
	
	/// <summary>
	/// x sets the shared middle point's x coordinate in Update; zero collapses both segments to
	/// width 0.
	/// </summary>
	private float x;
	private float w;
	
	
	private Chevron(Vector3 a, Vector3 b, Vector3 c, float width, LineColorer color)
	{
		pts = new Vector3[3];
		pts[0] = a;
		pts[1] = b;
		pts[2] = c;
		
		colorer = color;
		lines = new Line[2];
		
		lines[0] = Line.makeLine(pts[0],pts[1],width,color);
		lines[1] = Line.makeLine(pts[1],pts[2],width,color);
		w = width;
		
		mesh = new Mesh();
		
		int vNum = 0;
		int tNum = 0;
		for (int i = 0;i < lines.Length; i++)
		{
			vNum += lines[i].mesh.vertexCount;
			tNum += lines[i].mesh.triangles.Length;
		}
		colorer.Colors = new Color[vNum];
		
		verts 	= new Vector3[vNum];
		colors 	= new Color[vNum];
		tris 	= new int[tNum];
		
		CombineLines(lines);
	}
	public static Chevron makeChevron(Vector3[] points, float width, LineColorer color)
	{
		return new Chevron(points[0],points[1],points[2], width, color);
	}
	public static Chevron makeChevron(Vector3 a, Vector3 b, Vector3 c, float width, LineColorer color){
		return new Chevron(a,b,c,width,color);
	}
	
	public void SetPoints(Vector3 a, Vector3 b, Vector3 c){
		// Point b is written to both segments so they stay joined; nothing is rebuilt until
		// Update.
		lines[0].points[0] = pts[0] = a;
		lines[0].points[1] = pts[1] = b;
		lines[1].points[0] = b;
		lines[1].points[1] = pts[2] = c;
	}
	
	public void SetPoints(Vector3[] points){
		SetPoints(points[0],points[1],points[2]);
	}
	
	public float X{
		get{
			return x;
		}
		set{
			x = value;
		}
	}
	
	public void Update(){
		// A nonzero X restores the stored width and overrides the middle x; zero keeps the points
		// but sets both widths to 0.
		if(x != 0){
			lines[0].Width = w;
			lines[1].Width = w;
			lines[0].points[1] = new Vector3(x,lines[0].points[1].y,lines[0].points[1].z);
			lines[1].points[0] = new Vector3(x,lines[1].points[0].y,lines[1].points[0].z);
		} else {
			lines[0].Width = 0;
			lines[1].Width = 0;
		}
		// Negative X sets flip, positive clears it, zero leaves it as it was. GetType is compared
		// exactly, so only that type matches, directly or inside a HighlightLineColorer's
		// BaseColorer.
		if(x < 0){
			for (int i = 0; i < lines.Length; i++)
			{
				if(lines[i].col.GetType() == typeof(FlippingLocalGradientLineColorer)){
					FlippingLocalGradientLineColorer final = (FlippingLocalGradientLineColorer)lines[i].col;
					final.flip = true;
				} else if(lines[i].col.GetType() == typeof(HighlightLineColorer)){
					HighlightLineColorer next = (HighlightLineColorer)lines[i].col;
					if(next.BaseColorer.GetType() == typeof(FlippingLocalGradientLineColorer)){
						FlippingLocalGradientLineColorer final = (FlippingLocalGradientLineColorer)next.BaseColorer;
						final.flip = true;
					}
				}
			}
		}else if(x > 0){
			for (int i = 0; i < lines.Length; i++)
			{
				if(lines[i].col.GetType() == typeof(FlippingLocalGradientLineColorer)){
					FlippingLocalGradientLineColorer final = (FlippingLocalGradientLineColorer)lines[i].col;
					final.flip = false;
				} else if(lines[i].col.GetType() == typeof(HighlightLineColorer)){
					HighlightLineColorer next = (HighlightLineColorer)lines[i].col;
					if(next.BaseColorer.GetType() == typeof(FlippingLocalGradientLineColorer)){
						FlippingLocalGradientLineColorer final = (FlippingLocalGradientLineColorer)next.BaseColorer;
						final.flip = false;
					}
				}
			}
		}
		
		for (int i = 0; i < lines.Length; i++)
			lines[i].Update();
		
		CombineLines(lines);
		UpdateColors(lines);
	}
	
	
	
	private void CombineLines(Line[] l){
		int offsetV = 0;
		int offsetT = 0;
		for (int c = 0; c < l.Length; c++){
			for (int i = 0; i < l[c].mesh.vertexCount; i++)
				verts[offsetV + i] = l[c].mesh.vertices[i];
			for ( int i = 0; i < l[c].mesh.triangles.Length; i++ )
				tris[offsetT + i] = l[c].mesh.triangles[i] + c * l[c].mesh.vertexCount;
			offsetV += l[c].mesh.vertexCount;
			offsetT += l[c].mesh.triangles.Length;
		}
		mesh.vertices = verts;
		mesh.triangles = tris;
	}
	
	/// <summary>
	/// Colors are copied in the same segment order as CombineLines, so vertex i and color i match.
	/// </summary>
	private void UpdateColors(Line[] l){
		int offsetV = 0;
		for (int c = 0; c < l.Length; c++){
			for (int i = 0; i < l[c].mesh.vertexCount; i++)
				colors[offsetV + i] = l[c].mesh.colors[i];
			offsetV += l[c].mesh.vertexCount;
		}
		mesh.colors = colors;
	}
}
