/*
 * Builds a flat ribbon mesh along a path of data points. Two edges are sampled at equal steps in
 * y, each shifted by half the width in x. At each sample, x is interpolated from nearby data
 * points, either linearly or with a three-point spline. MergeEdges interleaves the two edges, lets
 * the LineColorer pick colors for those positions, rebuilds the triangle strip and assigns all
 * three arrays to the mesh; Update repeats this from dataPts.
 */
using UnityEngine;

public class MultiDataPointLine {
	
	public Vector3[] dataPts;
	private float half;
	protected LineColorer col;
	protected int numVerts;
	protected int lineLength;
	
	protected Vector3[] verts;
	protected Color[] colors;
	protected int[] tris;
	
	public Mesh mesh;
	protected bool isSpline;
	
	protected MultiDataPointLine(Vector3[] dataPoints, float width, LineColorer color, int numberOfVerts, bool spline) {
		
		numVerts = numberOfVerts;
		// Each edge gets half the vertices, because both edges are interleaved into one array.
		lineLength = numVerts/2;
		
		half = width/2;
		
		dataPts = dataPoints;
		
		col = color;
		// The colorer's array must exist before MergeEdges reads col.Colors.
		col.Colors = new Color[numberOfVerts];
		
		verts = new Vector3[numberOfVerts];
		colors = new Color[numberOfVerts];
		// A strip of n vertices has n-2 triangles, each taking three indices.
		tris = new int[(numberOfVerts-2)*3];
		
		mesh = new Mesh();
		
		isSpline = spline;
		// Edges sit at -half and +half on x, so the ribbon is centred on the interpolated path.
		MergeEdges(MakeEdge(dataPoints, -half, isSpline), MakeEdge(dataPoints, half, isSpline));
		
	}
	
	public static MultiDataPointLine makeMulitDataPointLine(Vector3[] dataPoints, float width, LineColorer color, int numberOfVerts, bool spline){
		return new MultiDataPointLine(dataPoints, width, color, numberOfVerts, spline);
	}


    public virtual void Update()
    {

		MergeEdges(MakeEdge(dataPts, -half, isSpline),MakeEdge(dataPts, half, isSpline));
		
	}
	
	protected void MergeEdges(Vector3[] a, Vector3[] b) { 
		
		// Even slots hold the left edge and odd slots the right edge, matching the vertex layout
		// below.
		Vector3[] temp = new Vector3[a.Length+b.Length];
		
		
		for(int i = 0; i < a.Length; i++){
			temp[i*2] = a[i];
			temp[i*2+1] = b[i];
		}
		
		
		// The colorer receives the interleaved positions; afterwards its Colors are read slot by
		// slot, so it must fill at least a.Length*2 entries.
		col.Update(temp);
		
		for(int i = 0; i < a.Length; i++){
			verts[i*2] = a[i];
			verts[i*2+1] = b[i];
			colors[i*2] = col.Colors[i*2];
			colors[i*2+1] = col.Colors[i*2+1];
			
		}
		
		int m = 0;
		
		// Even and odd starting vertices are wound in opposite orders so that all triangles face
		// the same way. For 6 vertices: [2,1,0], [1,2,3], [4,3,2], [3,4,5].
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
	
	
	protected virtual Vector3[] MakeEdge(Vector3[] dataPts, float offset, bool spline){
		//Divisions is the number of points along the polyline / 2 because there will be 2 lines made from all the points.
		
		Vector3[] temp = new Vector3[lineLength];
		
		// The y step is the span from the first to the last data point divided by the sample
		// count. y is raised before each sample, so for y from 0 to 10 with 5 samples the edge
		// sits at 2, 4, 6, 8 and 10.
		float tempPt = (dataPts[dataPts.Length-1].y - dataPts[0].y)/lineLength;
		
		// The three indices move together, so index is always the point after dataPointIndex and
		// indexTwo the point before it; -1 means there is no earlier point yet.
		int index = 1;
		int dataPointIndex = 0;
		int indexTwo = -1;
		
		
		float y = dataPts[0].y;
		
		if(spline){
			for(int k = 0; k < lineLength; k++){
				y += tempPt;
				// Moves at most one data point forward per sample, and only once y has passed the
				// current point's y.
				if(dataPointIndex>=dataPts.Length || y<=dataPts[dataPointIndex].y){
					
				}else{
					index++;
					dataPointIndex++;
					indexTwo++;
				}
				// Past the last point, the spline is given made-up points 2 and 4 units above the
				// end with x of 0.
				if(dataPointIndex>=dataPts.Length){
					
					temp[k] = new Vector3(SplineInterpol(y,dataPts[dataPts.Length-1].y+4,dataPts[dataPts.Length-1].y+2,dataPts[indexTwo].y, 0, 0,dataPts[indexTwo].x) + offset, y, 0);
					
					
				}else if(index>=dataPts.Length){
					
					temp[k] = new Vector3(SplineInterpol(y,dataPts[dataPts.Length-1].y+2,dataPts[dataPointIndex].y,dataPts[indexTwo].y,0,dataPts[dataPointIndex].x,dataPts[indexTwo].x) + offset, y, 0);
					
					
				}else if(indexTwo != -1) {
					temp[k] = new Vector3(SplineInterpol(y,dataPts[index].y,dataPts[dataPointIndex].y,dataPts[indexTwo].y,
							dataPts[index].x, dataPts[dataPointIndex].x,dataPts[indexTwo].x) 
							+ offset, y, 0);
					
				}else{
					// At the start there is no previous point, so one 2 units below the first y
					// with x 0 stands in for it.
					temp[k] = new Vector3(SplineInterpol(y,dataPts[index].y,dataPts[dataPointIndex].y,dataPts[0].y -2,dataPts[index].x, dataPts[dataPointIndex].x,0) 
							+ offset, y, 0);
					
				}
			}
		}else{
			for(int k = 0; k < lineLength; k++){
				y += tempPt;
				
				Debug.Log("dataPointIndex " +dataPointIndex+ " < dataPts.Length "+dataPts.Length+" && y "+y+" > dataPts[dataPointIndex].y "+dataPts[dataPointIndex].y);
				
				// Stopping at Length-1 keeps dataPointIndex inside the array in the linear branch.
				if(dataPointIndex>=dataPts.Length-1 || y<=dataPts[dataPointIndex].y){
				}else{
					index++;
					dataPointIndex++;
					indexTwo++;
				}
				
				// Before any advance, the sample is taken between the first two points.
				if(dataPointIndex == 0){
					Debug.Log("v[i]: "+ k + " "+temp.Length);
					Debug.Log("dataPts: "+indexTwo + " "+dataPointIndex);
					temp[k] = new Vector3(LinearInterpol(y,dataPts[index].y,dataPts[dataPointIndex].y,dataPts[index].x, dataPts[dataPointIndex].x) 
							+ offset, y, 0);
				}else if(indexTwo != 0){
					Debug.Log("v[i]: "+ k + " "+temp.Length);
					Debug.Log("dataPts: "+indexTwo + " "+dataPointIndex);
					temp[k] = new Vector3(LinearInterpol(y,dataPts[dataPointIndex].y,dataPts[indexTwo].y,dataPts[dataPointIndex].x, dataPts[indexTwo].x) 
							+ offset, y, 0);
				}else{
					Debug.Log("v[i]: "+ k + " "+temp.Length);
					Debug.Log("dataPts: "+indexTwo + " "+dataPointIndex);
					temp[k] = new Vector3(LinearInterpol(y,dataPts[dataPointIndex].y,dataPts[indexTwo].y,dataPts[dataPointIndex].x, dataPts[indexTwo].x) 
							+ offset, y, 0);
				}
			}
		}
		return temp;
	}
	
	
	protected float LinearInterpol(float x, float px1, float px2, float py1, float py2){

      // When both positions are equal, a position is returned rather than a y value, which also
      // avoids dividing by zero.
      if(px1 == px2) return px1;
   
      // t1 and t2 always sum to one. For x=3 between 2 and 4 with values 10 and 20, both are 0.5
      // and the result is 15.
      float t1 =  (px2 - x)/(px2 - px1);
      float t2 =  (x - px1)/(px2 - px1);
     
      return py1*t1 + py2*t2;
	}
	
	//Spline interpolation uses the 2nd derivitive of the combined polynomials, whereas Linear interpol is 1st
	protected float SplineInterpol(float x, float px0, float px1, float px2,float py0,float py1, float py2){
		
      if(px1 == px2) return px1;
	  
	  // px0 and py0 only shape the curvature; the value itself is blended between points 1 and 2.
	  float[] deriv = GetSecondDerivitives(px0,px1,px2,py0,py1,py2);
	  
      float t1 =  (px2 - x)/(px2 - px1);
      float t2 =  (x - px1)/(px2 - px1);
	
		// Each cubic term is zero at both ends (t=0 or t=1), so the curve still passes through py1
		// and py2.
		float z1 = (t1*t1*t1-t1)*((px2-px1)*(px2-px1))/4;
		float z2 = (t2*t2*t2-t2)*((px2-px1)*(px2-px1))/4;
		
		return py1*t1 + py2*t2 + z1*deriv[0] + z2*deriv[1];
	}
	
	float[] GetSecondDerivitives(float x0, float x1, float x2, float y0, float y1, float y2){
	  
	  float h1 = x1-x0;
	  float h2 =x2-x1;
	  
	  float differenceOneth1 = y1-y0;
	  float differenceOneth2 = y2-y1;
	  
	  float _1th1 = 1/h1;
	  float _1th2 = 1/h2;
	  
	  float two_1th1 = 2 * _1th1;
	  float two_1th2 = 2 * _1th2;
	  
	  float two1th1_2th2 = two_1th1 + two_1th2;
	  
	  float three_y1mhyosquared =  3.0f * (differenceOneth1)/(h1*h1);
	  
	  float three_y2mhosquared =3.0f * (differenceOneth2)/(h2*h2);
	  
	  float oneithplustwoth =  three_y1mhyosquared + three_y2mhosquared;
	   
	   //Matrix deriv is the answer.
	   Matrix deriv = new Matrix(3,1);
	   
	   Matrix answer3 = new Matrix(3, 1);
	   
	   // The right-hand side is 3*dy/h² per interval; the middle row adds the terms from both
	   // intervals.
	   answer3.SetColumn(0,new float[]{three_y1mhyosquared,  oneithplustwoth, three_y2mhosquared});
	   
	   // A tridiagonal system for three slopes, built from 2/h and 1/h per interval, with coupling
	   // only between neighbours.
	   SquareMatrix tridiag = new SquareMatrix(3);
	   tridiag.SetRow(0, new float[]{two_1th1,_1th1,0});
	   tridiag.SetRow(1, new float[]{_1th1,two1th1_2th2,_1th2});
	   tridiag.SetRow(2, new float[]{0,_1th2,two_1th2});
	   
	   // The system is solved by multiplying by SquareMatrix.Inverse, which needs a non-zero
	   // determinant.
	   deriv = (Matrix)tridiag.Inverse * answer3;
	   
	   // Compare the end slopes k0 and k2 with the chord rise of their interval; both combine into
	   // the two returned curvature values.
	   float zero = deriv[0,0] * h1 - differenceOneth1;
	   float two = -deriv[2,0] *h2 + differenceOneth2;
	   
	   
	   
	   float[] temp = new float[2];
	   temp[0] = 2*((two-2*zero)/(h2*h2));
	   temp[1] = 2*((zero-2*two)/(h2*h2));
	   
	   return temp;
   }
}
