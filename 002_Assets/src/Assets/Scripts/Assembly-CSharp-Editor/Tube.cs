/*
 * Builds a thick ring, straight or bent, by stacking 2 + segments Circle annuli of 100 vertices
 * each and stitching them with two end faces and inner and outer walls. Each shape setter stores
 * its value and reruns the virtual MergeCircles, which makes new rings and rewrites the verts and
 * tris buffers in place. Buffer sizes depend only on segments, so only the Segments setter
 * reallocates them. A second MergeCircles overload joins two given circles, offset along z by
 * depth, into the same buffers.
 */
using UnityEngine;
using System;
using Castle.Serialization;

public class Tube : iSerializable
{
	protected LineColorer col;
	protected float rad;
	protected float width;
	protected float depth;
	protected float height;
	/// <summary>
	/// Total bend in degrees, clamped to [-90, 90] by the setter and split evenly across the rings.
	/// </summary>
	protected float angle;
	/// <summary>
	/// Rings between the two end rings.
	/// </summary>
	protected int segments;
	protected bool symGrowth;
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

    /// <summary>
    /// segments stays 0, so the buffers fit two rings: 200 vertices and 1200 indices. No geometry
    /// exists until a setter runs MergeCircles.
    /// </summary>
    public Tube()
    {
        col = LineColorer.makeLineColorer(Color.white, null);
        verts = new Vector3[100 * (2 + segments)];
		colors = col.Colors;
        tris = new int[3 * verts.Length + 100 * segments * 3 + 600];
        col.mesh = mesh = new Mesh();
        mesh.name = "Pipe";
    }
	
	protected Tube(float radius, float width, float depth, float angle, int segments, LineColorer color, bool symGrowth){
		verts = new Vector3[100 * (2 + segments)];
		col = color;
		colors = col.Colors;
		// 300 indices per block times 4 + 2·segments blocks: two end faces plus two walls per gap
		// between rings.
		tris = new int[3 * verts.Length + 100 * segments * 3 + 600];
		col.mesh = mesh = new Mesh();
		rad = radius;
		this.width = width;
		this.depth = depth;
		// Height starts at 1 and sets how far bent rings shift along x.
		this.height = 1;
		this.angle = angle;
		this.segments = segments;
		this.symGrowth = symGrowth;
		
		MergeCircles(radius,width,depth,height,segments,color,angle);
	}
	
	
	public LineColorer Colorer{
		get{
			return col;
		}
		set{
			if(col != value){
				col = value;
				// The new colorer is computed from the current vertices before its colors reach
				// the mesh; assigning the same object does nothing.
				col.Update(verts);
				mesh.colors = col.Colors;
			}
		}
	}
	
	public float Radius{
		get{
			return rad;
		}
		set{
			if(rad != value){
				rad = value;
				MergeCircles(rad,width,depth,height,segments,col,angle);
			}
		}
	}
	
	public float Width{
		get{
			return width;
		}
		set{
			if(width != value){
				// Width is capped at the radius; at the cap the inner edge has radius 0 and each
				// ring becomes a filled disc.
				if(value < rad)
					width = value;
				else
					width = rad;
				MergeCircles(rad,width,depth,height,segments,col,angle);
			}
		}
	}
	
	public float Depth{
		get{
			return depth;
		}
		set{
			// Unlike the other setters, this rebuilds even when the value is unchanged.
			depth = value;
			MergeCircles(rad,width,depth,height,segments,col,angle);
		}
	}
	
	public float Height{
		get{
			return height;
		}
		set{
			if(height != value){
				height = value;
				MergeCircles(rad,width,depth,height,segments,col,angle);
			}
		}
	}
	
	public float Angle{
		get{
			return angle;
		}
		set{
			if(angle != value){
				// E.g. 120 becomes 90 and -100 becomes -90.
				if(value < -90)
					angle = -90;
				else if( value > 90)
					angle = 90;
				else
					angle = value;
				MergeCircles(rad,width,depth,height,segments,col,angle);
			}
		}
	}
	
	public int Segments{
		get{
			return segments;
		}
		set{
			if(segments != value){
				segments = value;
				// Reallocated before the rebuild because MergeCircles writes 100 vertices per ring
				// and 300 indices per block; e.g. 2 segments need 400 vertices and 2400 indices.
				verts = new Vector3[100 * (2 + segments)];
				colors = new Color[verts.Length];
				tris = new int[3 * verts.Length + 100 * segments * 3 + 600];
				MergeCircles(rad,width,depth,height,segments,col,angle);
			}
		}
	}
	
	/// <summary>
	/// innerSegments becomes segments; the default 0 gives just the two end rings.
	/// </summary>
	public static Tube makeTube(float radius, float width, float depth, LineColorer color, float angle = 0, int innerSegments = 0, bool symGrowth = true){
		return new Tube(radius, width, depth, angle, innerSegments, color, symGrowth);
	}
	
	protected virtual void MergeCircles(float radius, float width, float depth, float height, int segments, LineColorer color, float angle){
		Circle[] c = new Circle[2 + segments];
		Vector3[][] v = new Vector3[c.Length][];
		float theata;
		float numLoops = c.Length - 1;
		
		for (int j = 0; j < c.Length; j++)
		{
			// v.Length - 1 equals numLoops, so ring 0 gets the full angle and the last ring none;
			// e.g. angle 90 with 1 segment tilts rings 0, 1, 2 by 90°, 45° and 0°.
			theata = (numLoops - j) * ((angle/(v.Length - 1)) * Mathf.Deg2Rad);
			c[j] = Circle.makeCircle(radius, width, color, theata);
			v[j] = c[j].mesh.vertices;			
		}
		
		for (int j = 0; j < v.Length; j++)
		{
			float jump = 1f/numLoops;
			theata = (numLoops - j) * (angle/(numLoops)) * Mathf.Deg2Rad;
			// With no bend z steps evenly, e.g. depth 2 over 2 loops gives 0, 1, 2. With a bend z
			// is |depth·sin θ| and x is height - sign(height)·|height·cos θ|, so for height 1 the
			// 90° ring sits at x 1, z depth and the 0° ring at the origin.
			float depthJump;
			if(angle == 0)
				depthJump = depth / numLoops * j;
			else
				depthJump = Mathf.Sqrt(depth * depth * Mathf.Sin(theata) * Mathf.Sin(theata));
			float heightJump = -Mathf.Sign(height) * Mathf.Sqrt(height * height * Mathf.Cos(theata) * Mathf.Cos(theata)) + height;
			for (int i = 0; i < v[j].Length; i++)
			{
				// Ring j fills vertices j·100 to j·100 + 99.
				verts[i + j * v[j].Length] = v[j][i] + new Vector3(heightJump,0,depthJump);
			}
		}
		// Makes triangles between each circle
		int[][] tr = new int[c.Length * 2 ][];
		if(angle == 0){
			for (int j = 0; j < tr.Length; j++)
			{
				// Ring 0's indices already start at 0; here each triangle's corners are written in
				// reverse order.
				if(j == 0){
					tr[j] = c[j].mesh.triangles;
					for (int i = 0; i < tr[j].Length; i+=3)
					{
						tris[i] = tr[j][i];
						tris[i] = tr[j][i+2];
						tris[i+1] = tr[j][i+1];
						tris[i+2] = tr[j][i];
					}
				}else if(j == tr.Length - 1){
					// Indices are shifted by verts.Length - 100 to address the last ring's block.
					tr[j] = c[c.Length-1].mesh.triangles;
					for (int i = 0; i < tr[j].Length; i+=3)
					{
						tris[i+(tr[j].Length * (tr.Length - 1))] = tr[j][i] + verts.Length - v[c.Length-1].Length;
						tris[i+1+(tr[j].Length * (tr.Length - 1))] = tr[j][i+1] + verts.Length - v[c.Length-1].Length;
						tris[i+2+(tr[j].Length * (tr.Length - 1))] = tr[j][i+2] + verts.Length - v[c.Length-1].Length;
					}
				} else {
					// tr[j] only supplies the block length 300, and v[j % v.Length].Length is 100
					// for every ring. The base (j-1)/2·100 uses integer division: j 1 and 2 give
					// ring 0, j 3 and 4 ring 1.
					tr[j] = new int[tr[0].Length];
					if(j % 2 == 0){ // Half makes the faces, alternate
						// Even j uses the even, inner-edge vertices and odd j the odd, outer-edge
						// ones. Each quad between i and i+2 on ring k and the same on ring k+1
						// gives two triangles in slots 3i to 3i+5; e.g. j 2, i 0 yields
						// (0,100,102) and (2,0,102).
						for (int i = 0; i < v[j % v.Length].Length; i+=2)
						{
							if(i < v[j % v.Length].Length - 2){
								tris[0 + i * 3 + (tr[j].Length * j)] = (v[j % v.Length].Length * ((j-1)/2)) + (i);
								tris[1 + i * 3 + (tr[j].Length * j)] = (v[j % v.Length].Length * ((j-1)/2)) + (i) + v[j % v.Length].Length;
								tris[2 + i * 3 + (tr[j].Length * j)] = (v[j % v.Length].Length * ((j-1)/2)) + (i) + v[j % v.Length].Length + 2;
								
								tris[4 + i * 3 + (tr[j].Length * j)] = (v[j % v.Length].Length * ((j-1)/2)) + (i);
								tris[3 + i * 3 + (tr[j].Length * j)] = (v[j % v.Length].Length * ((j-1)/2)) + (i) + 2;
								tris[5 + i * 3 + (tr[j].Length * j)] = (v[j % v.Length].Length * ((j-1)/2)) + (i) + v[j % v.Length].Length + 2;
							} else {
								tris[0 + (tr[j].Length * j)] = (v[j % v.Length].Length * ((j-1)/2));
								tris[1 + (tr[j].Length * j)] = (v[j % v.Length].Length * ((j-1)/2)) + v[j % v.Length].Length;
								tris[2 + (tr[j].Length * j)] = (v[j % v.Length].Length * ((j-1)/2)) + v[j % v.Length].Length + 2;
							} 
						}
					} else {
						for (int i = 1; i < v[j % v.Length].Length; i+=2)
						{
							if(i < v[j % v.Length].Length - 2){
								tris[0 + i * 3 + (tr[j].Length * j)] = (v[j % v.Length].Length * ((j-1)/2)) + (i);
								tris[1 + i * 3 + (tr[j].Length * j)] = (v[j % v.Length].Length * ((j-1)/2)) + (i) + 2;
								tris[2 + i * 3 + (tr[j].Length * j)] = (v[j % v.Length].Length * ((j-1)/2)) + (i) + v[j % v.Length].Length + 2;
								
								tris[4 + i * 3 + (tr[j].Length * j)] = (v[j % v.Length].Length * ((j-1)/2)) + (i);
								tris[3 + i * 3 + (tr[j].Length * j)] = (v[j % v.Length].Length * ((j-1)/2)) + (i) + v[j % v.Length].Length;
								tris[5 + i * 3 + (tr[j].Length * j)] = (v[j % v.Length].Length * ((j-1)/2)) + (i) + v[j % v.Length].Length + 2;
							} else {
								tris[0 + i * 3 + (tr[j].Length * j)] = (v[j % v.Length].Length * ((j-1)/2));
								tris[1 + i * 3 + (tr[j].Length * j)] = (v[j % v.Length].Length * ((j-1)/2)) + 2;
								tris[2 + i * 3 + (tr[j].Length * j)] = (v[j % v.Length].Length * ((j-1)/2)) + v[j % v.Length].Length + 2;
							}
						}
					}
				}
			}
		} else { // Reversed because of direction and flipped triangles
			// Same vertex sets as the straight case with corner order changed: the first face
			// keeps ring 0's order, while the last face and every wall triangle swap their first
			// two corners.
			for (int j = 0; j < tr.Length; j++)
			{
				if(j == 0){
					tr[j] = c[j].mesh.triangles;
					for (int i = 0; i < tr[j].Length; i+=3)
					{
						tris[i] = tr[j][i];
						tris[i+2] = tr[j][i+2];
						tris[i+1] = tr[j][i+1];
						tris[i] = tr[j][i];
					}
				}else if(j == tr.Length - 1){
					tr[j] = c[c.Length-1].mesh.triangles;
					for (int i = 0; i < tr[j].Length; i+=3)
					{
						tris[i+1+(tr[j].Length * (tr.Length - 1))] = tr[j][i] + verts.Length - v[c.Length-1].Length;
						tris[i+(tr[j].Length * (tr.Length - 1))] = tr[j][i+1] + verts.Length - v[c.Length-1].Length;
						tris[i+2+(tr[j].Length * (tr.Length - 1))] = tr[j][i+2] + verts.Length - v[c.Length-1].Length;
					}
				} else {
					tr[j] = new int[tr[0].Length];
					if(j % 2 == 0){ // Half makes the faces, alternate
						for (int i = 0; i < v[j % v.Length].Length; i+=2)
						{
							if(i < v[j % v.Length].Length - 2){
								tris[1 + i * 3 + (tr[j].Length * j)] = (v[j % v.Length].Length * ((j-1)/2)) + (i);
								tris[0 + i * 3 + (tr[j].Length * j)] = (v[j % v.Length].Length * ((j-1)/2)) + (i) + v[j % v.Length].Length;
								tris[2 + i * 3 + (tr[j].Length * j)] = (v[j % v.Length].Length * ((j-1)/2)) + (i) + v[j % v.Length].Length + 2;
								
								tris[3 + i * 3 + (tr[j].Length * j)] = (v[j % v.Length].Length * ((j-1)/2)) + (i);
								tris[4 + i * 3 + (tr[j].Length * j)] = (v[j % v.Length].Length * ((j-1)/2)) + (i) + 2;
								tris[5 + i * 3 + (tr[j].Length * j)] = (v[j % v.Length].Length * ((j-1)/2)) + (i) + v[j % v.Length].Length + 2;
							} else {
								tris[1 + (tr[j].Length * j)] = (v[j % v.Length].Length * ((j-1)/2));
								tris[0 + (tr[j].Length * j)] = (v[j % v.Length].Length * ((j-1)/2)) + v[j % v.Length].Length;
								tris[2 + (tr[j].Length * j)] = (v[j % v.Length].Length * ((j-1)/2)) + v[j % v.Length].Length + 2;
							}
						}
					} else {
						for (int i = 1; i < v[j % v.Length].Length; i+=2)
						{
							if(i < v[j % v.Length].Length - 2){
								tris[1 + i * 3 + (tr[j].Length * j)] = (v[j % v.Length].Length * ((j-1)/2)) + (i);
								tris[0 + i * 3 + (tr[j].Length * j)] = (v[j % v.Length].Length * ((j-1)/2)) + (i) + 2;
								tris[2 + i * 3 + (tr[j].Length * j)] = (v[j % v.Length].Length * ((j-1)/2)) + (i) + v[j % v.Length].Length + 2;
								
								tris[3 + i * 3 + (tr[j].Length * j)] = (v[j % v.Length].Length * ((j-1)/2)) + (i);
								tris[4 + i * 3 + (tr[j].Length * j)] = (v[j % v.Length].Length * ((j-1)/2)) + (i) + v[j % v.Length].Length;
								tris[5 + i * 3 + (tr[j].Length * j)] = (v[j % v.Length].Length * ((j-1)/2)) + (i) + v[j % v.Length].Length + 2;
							} else {
								tris[1 + i * 3 + (tr[j].Length * j)] = (v[j % v.Length].Length * ((j-1)/2));
								tris[0 + i * 3 + (tr[j].Length * j)] = (v[j % v.Length].Length * ((j-1)/2)) + 2;
								tris[2 + i * 3 + (tr[j].Length * j)] = (v[j % v.Length].Length * ((j-1)/2)) + v[j % v.Length].Length + 2;
							}
						}
					}
				}
			}
		}
	
		mesh.vertices = verts;
		mesh.triangles = tris;
		// Normals follow the new triangles; colors are not touched here.
		mesh.RecalculateNormals();
	}
	
	/// <summary>
	/// Joins two given circles as the faces of a short tube, a's vertices first and b's after. With
	/// symGrowth they sit depth/2 either side of z 0, otherwise a moves to z = depth and b stays.
	/// Triangles fill four blocks of a's triangle count: a's face, b's face reversed and shifted by
	/// a's vertex count, then two wall blocks; 100-vertex circles use 200 vertices and 1200
	/// indices, the sizes allocated for segments 0.
	/// </summary>
	protected void MergeCircles(Circle a, Circle b, float depth, bool symGrowth){
		Vector3[] mA = a.mesh.vertices;
		Vector3[] mB = b.mesh.vertices;
		if(symGrowth)
		{
			Vector3 half = new Vector3(0,0,depth/2f);
			for (int i = 0; i < mA.Length; i++)
			{
				verts[i] = mA[i] + half;
			}
			for (int i = 0; i < mB.Length; i++)
			{
				verts[i+mA.Length] = mB[i] - half;
			}			
		} else {
			for (int i = 0; i < mA.Length; i++)
			{
				verts[i] = mA[i] + new Vector3(0,0,depth);
			}
			for (int i = 0; i < mB.Length; i++)
			{
				verts[i+mA.Length] = mB[i];
			}	
		}	
		
		int[] localT = a.mesh.triangles;
		for (int i = 0; i < localT.Length; i++)
		{
			tris[i] = localT[i];
		}
		int[] localT2 = b.mesh.triangles;
		for (int i = 0; i < localT2.Length; i+=3)
		{
			Debug.Log(verts.Length + " : " + tris.Length + " : " + (i+localT.Length));
			tris[i+localT.Length] = localT2[i+2] + mA.Length;
			tris[i+1+localT.Length] = localT2[i+1] + mA.Length;
			tris[i+2+localT.Length] = localT2[i] + mA.Length;
		}
		
		int offset = 0;
		// The first wall block starts after both faces, with even i in slots 3i to 3i+2 and the
		// odd loops filling the slots between; the second block holds each quad's other triangle.
		// E.g. i 0 gives (100,0,102) and (0,2,102).
		for (int i = 0; i < mA.Length; i+=2)
		{
			if(i < mA.Length - 2){
				tris[1 + i * 3 + localT.Length + localT2.Length] = 0 + i + offset;
				tris[0 + i * 3 + localT.Length + localT2.Length] = 0 + i + mA.Length + offset;
				tris[2 + i * 3 + localT.Length + localT2.Length] = 0 + i + mA.Length + 2 + offset;
			} else {
				tris[1 + localT.Length + localT2.Length] = 0 + offset;
				tris[0 + localT.Length + localT2.Length] = 0 + mA.Length + offset;
				tris[2 + localT.Length + localT2.Length] = 0 + mA.Length + 2 + offset;
			}
		}
		
		for (int i = 0; i < mA.Length; i+=2)
		{
			if(i < mA.Length - 2){
				tris[0 + i * 3 + localT.Length + localT2.Length + localT.Length] = 0 + i + offset;
				tris[1 + i * 3 + localT.Length + localT2.Length + localT.Length] = 0 + i + 2 + offset;
				tris[2 + i * 3 + localT.Length + localT2.Length + localT.Length] = 0 + i + mA.Length + 2 + offset;
			} else {
				tris[0 + i * 3 + localT.Length + localT2.Length + localT.Length] = 0 + offset;
				tris[1 + i * 3 + localT.Length + localT2.Length + localT.Length] = 0 + 2 + offset;
				tris[2 + i * 3 + localT.Length + localT2.Length + localT.Length] = 0 + mA.Length + 2 + offset;
			}
		}
		
		
		for (int i = 1; i < mA.Length; i+=2)
		{
			if(i < mA.Length - 2){
				tris[0 + i * 3 + localT.Length + localT2.Length] = 0 + i + offset;
				tris[1 + i * 3 + localT.Length + localT2.Length] = 0 + i + mA.Length + offset;
				tris[2 + i * 3 + localT.Length + localT2.Length] = 0 + i + mA.Length + 2 + offset;
			}
		}
		
		for (int i = 1; i < mA.Length; i+=2)
		{
			if(i < mA.Length - 2){
				tris[1 + i * 3 + localT.Length + localT2.Length + localT.Length] = 0 + i + offset;
				tris[0 + i * 3 + localT.Length + localT2.Length + localT.Length] = 0 + i + 2 + offset;
				tris[2 + i * 3 + localT.Length + localT2.Length + localT.Length] = 0 + i + mA.Length + 2 + offset;
			}
		}
		
		mesh.vertices = verts;
		mesh.triangles = tris;
	}
}
