using UnityEngine;

public class AdvancedMath {

	//AdvancedMath is a collection of operations that solve for certain values that use advanced techniques
	//that cannot be explained on this page.  Please reference various math textbooks or webpages related to
	//the advanced math techniques.

	//The value of [e]. (Mathf.E doesn't exist for some reason, so I had to construct it from google.)
	public const float E = 2.71828174f; // 2.7182817459106445f OR 2.718281828459045235360287471352662

	private static SquareMatrix smA;
	private static Matrix mB;
	private static Matrix mC;
	private static float[] tempArray;

	private static float x;
	private static float y;
	private static double length;
	private static Vector2 endPt;
	private static double dx;
	private static double dy;
	private static float temp;

	/// <summary>
	/// SolvePolynomial will take a set of Vector2's and solve for the coeffients of the polynomial passing through those Vector2's.
	/// <para>The numberof coeffients is determined by the nubmer of vectors you pass into the function minus one.</para>
	/// <para>Currently, the Matrix and SquareMatrix classes used to solve for the polynomial's coeffients can't solve into the
	/// infintes, so don't pass Vectors in that cause a polynomial that's undefined to be solved, as then the matrix will contain
	/// infinites, and although the matrix will be solved correctly with the infinites in it, I haven't implemented the check for
	/// infiniteness into the various for loops within the matrix's methods' code to that they avoid infinte numbers and just don't
	/// run the math in those cases.  In other words, don't pass in Vector2's like (0,0),(0,1),(0,2), as the first coeffient will be
	/// divided by zero, resulting in infinity, so the function will run correctly, but the array index will be filled with "inf"
	/// (which is what /0 = to in C# and JavaScript.</para>
	/// </summary>
	/// <returns> Returns a new CoEffs object that has an array of it's coeffients from greatest polynomial degree to least.
	/// (See the CoEffs class inside this class (AdvancedMath) to find the array values of the coeffients.)</returns>
	public static AdvancedMath.CoEffs SolvePolynomial(Vector2[] v2) {
		smA = new SquareMatrix (v2.Length);
		mB = new Matrix (v2.Length, 1);
		mC = new Matrix (v2.Length, 1);
		tempArray = new float[v2.Length];
		
		for (int j = 0; j < v2.Length; j++) {
			for (int i = 0; i < tempArray.Length; i++) {
				tempArray[tempArray.Length - i - 1] = Mathf.Pow(v2[j].x, i);
			}
			smA.SetRow (j, tempArray);
			mB[j, 0] = v2[j].y;
		}

		mC = (Matrix)smA.Inverse * mB;

		if (!(float.IsInfinity(mC [0,0]) || float.IsNaN(mC [0,0]))) {
			return new AdvancedMath.CoEffs (mC.GetColumn (0), true);
		} else {
			smA = new SquareMatrix (v2.Length);
			mB = new Matrix (v2.Length, 1);
			mC = new Matrix (v2.Length, 1);
			tempArray = new float[v2.Length];
			
			for (int j = 0; j < v2.Length; j++) {
				for (int i = 0; i < tempArray.Length; i++) {
					tempArray[tempArray.Length - i - 1] = Mathf.Pow(v2[j].y, i);
				}
				smA.SetRow (j, tempArray);
				mB[j, 0] = v2[j].x;
			}
			
			mC = (Matrix)smA.Inverse * mB;
			
			return new AdvancedMath.CoEffs (mC.GetColumn (0), false);
		}
	}

	/// <summary>
	/// Gets the value of the polynomial when given a value (the x or y of a point on a function) and the coeffients of a polynomial.
	/// This function is the same as simply inserting numbers into the function y = ax^n + bx^n-1 + ... + cx.
	/// <para>Use SolvePolynomial() to get a CoEffs object in order to utilize this function.</para>
	/// </summary>
	/// <returns> The value of the polynomial.</returns>
	public static float GetPolynomialValue(float f, AdvancedMath.CoEffs coEffs) {
		temp = 0;
		for (int i = 0; i < coEffs.coEffs.Length; i++) {
			temp += Mathf.Pow(f, i)*coEffs.coEffs[coEffs.coEffs.Length-i-1];
		}
		return temp;
	}

	/// <summary>
	/// Gets the value of the sigmoidal function with given input and coeffients.
	/// </summary>
	/// <returns> The value of the sigmoidal function.</returns>
	public static float GetSigmoidalValue(float f, AdvancedMath.CoEffs coEffs) {
		if (coEffs.coEffs.Length == 3) {
			return (coEffs.coEffs[2] / (1f + coEffs.coEffs[0] * Mathf.Pow (AdvancedMath.E, -coEffs.coEffs[1] * f)));
		} else if (coEffs.coEffs.Length == 4) {
			return (coEffs.coEffs[2] / (1f + coEffs.coEffs[0] * Mathf.Pow (AdvancedMath.E, -coEffs.coEffs[1] * f))) + coEffs.coEffs[3];
		}
		return 0;
	}

	/// <summary>
	/// Gets the intersection point of two polynomial equations, made from the coeffients a and b.
	/// </summary>
	/// <returns> The intersection point of the equations made from a and b.</returns>
	public static Vector2 GetIntersection(AdvancedMath.CoEffs a, AdvancedMath.CoEffs b) {
		x = 0;
		y = 0;

		if (a.coEffs[0] - b.coEffs[0] != 0) {
			x = ((b.coEffs[1] - a.coEffs[1])/(a.coEffs[0] - b.coEffs[0]));
			y = GetPolynomialValue(x, a);
		} else {
			Debug.LogError ("I have a dividing by 0 problem");
		}

		return new Vector2(x, y);
	}

	/// <summary>
	/// Takes a CoEffs object of the function and returns a CoEffs object of the derivative of that function.
	/// </summary>
	/// <returns> The deriviative of the CoEffs object.</returns>
	public static AdvancedMath.CoEffs GetDeriviative(AdvancedMath.CoEffs coEffs) {
		tempArray = new float[coEffs.coEffs.Length-1];
		for (int i = coEffs.coEffs.Length-2; i >= 0; i--) {
			tempArray [i] = (coEffs.coEffs.Length-i-1) * coEffs.coEffs[i];
		}
		return new AdvancedMath.CoEffs (tempArray, coEffs.xDirection);
	}

	/// <summary>
	/// Gets the deriviative value of a sigmoid function.  This function is simpler to solve than a standard derivative.
	/// Usually given the format of: f(x) = x * (1-x) and the point where this will be solved is already known.
	/// This function returns the deriviative value at that unknown point, which is x.
	/// </summary>
	/// <returns> The deriviative of a sigmoid function, given x.</returns>
	public static float GetSigmoidDeriviativeValue(float x, AdvancedMath.CoEffs coEffs) {
		float fx = GetSigmoidalValue (x, coEffs);
		return fx * (1 - fx);
	}

	/// <summary>
	/// Works exactly the same as GetLineLengthDirvAprox(), but with floats instead.  They are exactly the same function otherwise.
	/// </summary>
	/// <returns> The line length dirv aprox.</returns>
	public static float GetLineLengthDirvAprox(Vector2[] pts, AdvancedMath.CoEffs coEffs, float interval) {
		temp = 0;
		
		if (coEffs.xDirection) {
			
			if(Mathf.Sign(interval) == 1){
				for (float f = pts[0].x + interval; f <= pts[pts.Length-1].x; f += interval) {
					temp += Mathf.Sqrt(Mathf.Pow(f - (f - interval), 2) + Mathf.Pow(GetPolynomialValue(f, coEffs) - GetPolynomialValue(f - interval, coEffs), 2));
				}
			}else{
				for (float f = pts[0].x; f > pts[pts.Length-1].x; f += interval) {
					temp += Mathf.Sqrt(Mathf.Pow(f - (f - interval), 2) + Mathf.Pow(GetPolynomialValue(f, coEffs) - GetPolynomialValue(f - interval, coEffs), 2));
				}
			}
			
		} else {
			
			if(Mathf.Sign(interval) == 1){
				for (float f = pts[0].y + interval; f <= pts[pts.Length-1].y; f += interval) {
					temp += Mathf.Sqrt(Mathf.Pow(f - (f - interval), 2) + Mathf.Pow(GetPolynomialValue(f, coEffs) - GetPolynomialValue(f - interval, coEffs), 2));
				}
			}else{
				for (float f = pts[0].y; f > pts[pts.Length-1].y; f += interval) {
					temp += Mathf.Sqrt(Mathf.Pow(f - (f - interval), 2) + Mathf.Pow(GetPolynomialValue(f, coEffs) - GetPolynomialValue(f - interval, coEffs), 2));
				}
			}
		}
		return temp;
	}

	/// <summary>
	/// Works exactly the same as GetLineLengthDirvAprox(), but with doubles instead.  They are exactly the same function otherwise.
	/// </summary>
	/// <returns> The line length dirv aprox.</returns>
	public static double GetLineLengthDirvAprox(Vector2[] pts, AdvancedMath.CoEffs coEffs, double interval) {
		length = 0;
		
		if (coEffs.xDirection) {
			
			if(Mathf.Sign((float)interval) == 1){
				for (double f = pts[0].x + interval; f <= pts[pts.Length-1].x; f += interval) {
					length += System.Math.Sqrt(System.Math.Pow(f - (f - interval), 2) + System.Math.Pow(GetPolynomialValue((float)f, coEffs) - GetPolynomialValue((float)(f - interval), coEffs), 2));
				}
			}else{
				for (double f = pts[0].x; f > pts[pts.Length-1].x; f += interval) {
					length += System.Math.Sqrt(System.Math.Pow(f - (f - interval), 2) + System.Math.Pow(GetPolynomialValue((float)f, coEffs) - GetPolynomialValue((float)(f - interval), coEffs), 2));
				}
			}
			
		} else {
			
			if(Mathf.Sign((float)interval) == 1){
				for (double f = pts[0].y + interval; f <= pts[pts.Length-1].y; f += interval) {
					length += System.Math.Sqrt(System.Math.Pow(f - (f - interval), 2) + System.Math.Pow(GetPolynomialValue((float)f, coEffs) - GetPolynomialValue((float)(f - interval), coEffs), 2));
				}
			}else{
				for (double f = pts[0].y; f > pts[pts.Length-1].y; f += interval) {
					length += System.Math.Sqrt(System.Math.Pow(f - (f - interval), 2) + System.Math.Pow(GetPolynomialValue((float)f, coEffs) - GetPolynomialValue((float)(f - interval), coEffs), 2));
				}
			}
		}
		return length;
	}

	/// <summary>
	/// Gets the position on the line from a length distance along the line.
	/// </summary>
	/// <returns> The position on line by a given length.</returns>
	public static Vector2 GetPosOnLineFromLength(Vector2 startPt, AdvancedMath.CoEffs coEffs, float length, float interval) {
		x = startPt.x;
		y = startPt.y;
		endPt = new Vector2 (x, y);
		
		if (coEffs.xDirection) {
			while (GetLineLengthDirvAprox (new Vector2[2]{ startPt, endPt }, coEffs, interval) < length) {
				x += interval;
				y = GetPolynomialValue (x, coEffs);
				endPt = new Vector2 (x, y);
			}           
		} else {
			while (GetLineLengthDirvAprox (new Vector2[2]{ startPt, endPt }, coEffs, interval) < length) {
				y += interval;
				x = GetPolynomialValue (y, coEffs);
				endPt = new Vector2 (x, y);
			}
		}
		return endPt;
	}

	/// <summary>
	/// Works exactly the same as GetPosOnLineFromLength(), but with doubles instead.  They are exactly the same function otherwise.
	/// </summary>
	/// <returns> The position on line by a given length.</returns>
	public static Vector2 GetPosOnLineFromLength(Vector2 startPt, AdvancedMath.CoEffs coEffs, double length, double interval) {
		dx = startPt.x;
		dy = startPt.y;
		endPt = new Vector2 ((float)dx, (float)dy);
		
		if (coEffs.xDirection) {
			while (GetLineLengthDirvAprox (new Vector2[2]{ startPt, endPt }, coEffs, interval) < length) {
				dx += interval;
				dy = GetPolynomialValue ((float)dx, coEffs);
				endPt = new Vector2 ((float)dx, (float)dy);
			}           
		} else {
			while (GetLineLengthDirvAprox (new Vector2[2]{ startPt, endPt }, coEffs, interval) < length) {
				dy += interval;
				dx = GetPolynomialValue ((float)dy, coEffs);
				endPt = new Vector2 ((float)dx, (float)dy);
			}
		}
		return endPt;
	}

	/// <summary>
	/// Gets whether a point is on, above or below a line.
	/// </summary>
	/// <returns><c>1</c> if the point is above the line, <c>-1</c> if the point is below the line, and <c>0</c> if the point is on the line.</returns>
	public static int isPointOnAboveBelowLine(Vector2 ptToCheck, AdvancedMath.CoEffs coEffs) {
		if (coEffs.xDirection) {
			temp = GetPolynomialValue (ptToCheck.x, coEffs);
			if (ptToCheck.y > temp) {
				return 1;
			}else if (ptToCheck.y < temp) {
				return -1;
			}
			return 0;
		} else {
			temp = GetPolynomialValue (ptToCheck.y, coEffs);
			if (ptToCheck.x > temp) {
				return 1;
			}else if (ptToCheck.x < temp) {
				return -1;
			}
			return 0;
		}
	}

	/// <summary>
	/// Gets the angle between two vectors. (In degrees.) with the option to get the obtuse angle (the angle greater than 180 degrees).
	/// </summary>
	public static float Angle(Vector3 a, Vector3 b, bool getObtuse = false){
		temp = Vector3.Dot(a, b);
		temp = (getObtuse ? (360f*Mathf.Deg2Rad) - Mathf.Acos (temp / (a.magnitude * b.magnitude)) : Mathf.Acos (temp / (a.magnitude * b.magnitude)))*Mathf.Rad2Deg;
		
		return (float.IsNaN(temp) ? 0 : temp);
	}

	/// <summary>
	/// Checks to see if two line segments intersect.  This only works in 2D and with Vector2 objects.
	/// </summary>
	public static bool LineSegIntersect(Vector2 a, Vector2 b, Vector2 c, Vector2 d){
		if (ccwTest (a, c, d) == ccwTest (b, c, d)) {
			return false;
		}

		if (ccwTest (a, b, c) ==  ccwTest (a, b, d)) {
			return false;
		}

		return true;
	}

	/// <summary>
	/// Checks if two line segments intersect.  This algorithm works for a line segment that starts at a and ends at b as well as
	/// a line segment that starts at c and ends at d.  If either line is infinite, this function will not work.
	/// I will either try to make this function work with infinte lines, or I'll mae an alternative.
	/// </summary>
	/// <returns><c>true</c> if a to b intersects c to d, <c>false</c> otherwise.</returns>
	/// <param name="a">A.</param>
	/// <param name="b">B.</param>
	/// <param name="c">C.</param>
	/// <param name="d">D.</param>
	public static bool LineSegIntersect(Vector3 a, Vector3 b, Vector3 c, Vector3 d){
		
		Debug.Log (a + " : " + b + " : " + c + " : " + d);
		Vector3 rq = Vector3.Cross (b - a, d - c);
		float f1 = Vector3.Dot (Vector3.Cross (c - a, d - c), rq) / rq.sqrMagnitude;
		float f2 = Vector3.Dot (Vector3.Cross (c - a, b - a), rq) / rq.sqrMagnitude;
		
		if (rq.sqrMagnitude == 0) {
			if (Vector3.Cross (c - a, b - a).sqrMagnitude == 0) {
				Debug.Log ("Collinear");
				return true;
			}else {
				Debug.Log ("Parallel");
				return false;
			}
		}

		if (0 <= f1 && f1 <= 1 && 0 <= f2 && f2 <= 1 && Mathf.Abs (Vector3.Dot (c - a, rq)) <= 1e-5f * rq.magnitude * (c - a).magnitude) {
			Debug.Log ("Intersect");
			return true;
		}else{
			Debug.Log ("Not Parallel do not Intersect");
			return false;
		}
	}

	/// <summary>
	/// Used in conjunction with LineSegIntersect(2D version).  Basically it checks if two line segments that come off a 
	/// common point intersect.  I don't know how it works, and it's not really important.
	/// </summary>
	/// <returns><c>true</c>, if the two line segments intersect, <c>false</c> otherwise.</returns>
	public static bool ccwTest(Vector2 a, Vector2 b, Vector2 c){
		return (c.y - a.y) * (b.x - a.x) > (b.y - a.y) * (c.x - a.x);
	}

	/// <summary>
	/// Computes factorials.
	/// </summary>
	/// <returns>The parameter's factorial.</returns>
	public static int Factorial(int n){
		return (n <= 1 ? 1 : n * Factorial(n-1));
	}

	/// <summary>
	/// Prints the Vector3 using Debug.Log
	/// </summary>
	public static void PrintVector3(Vector3 v3) {
		Debug.Log (v3.x + ", " + v3.y + ", " + v3.z);
	}

	/// <summary>
	/// Returns a comma delimitted string of the Vector3
	/// </summary>
	public static string Vector3ToString(Vector3 v3) {
		return (v3.x + ", " + v3.y + ", " + v3.z);
	}
	
	/// <summary>
	/// The CoEffs class is really simple, it has an array of coEffs for some polynomial and it has a bool "xDirection" which
	/// indicates whether the function is y = f(x) or x = f(y).  These are all functions, so I need to state whether the point is
	/// being evaluated with either direction, in order for me to write count on the function being read as y = f(x) or x = f(y).
	/// <para>=================================================</para>
	/// <para>The array that CoEffs is composed of is a list of values describing the coeffients of a particular polynomial.  It is structured
	/// in the way that "y = ax^3 + bx^2 + cx^1 + d" has 4 coeffients and the polynomial is of degree three (n^3).  Each coeffient matches
	/// from right to left with powers starting at zero.  So c matches with label x^1, b matches with label x^2 and so on.</para>
	/// </summary>
	public class CoEffs {
		public float[] coEffs;
		public bool xDirection;
		
		public CoEffs () {
			coEffs = new float[0];
			for (int i = 0; i < coEffs.Length; i++) {
				coEffs [i] = coEffs [i];
			}
			xDirection = true;
		}

		public CoEffs (float[] coEffs, bool xDirection) {
			this.coEffs = new float[coEffs.Length];
			for (int i = 0; i < coEffs.Length; i++) {
				this.coEffs [i] = coEffs [i];
			}
			this.xDirection = xDirection;
		}

		/// <summary>
		/// Used to print this class's details for debugging etc.
		/// </summary>
		public override string ToString () {
			string str = "[CoEffs] " + xDirection + " : ";
			for (int i = 0; i < this.coEffs.Length-1; i++) {
				str += coEffs[i] + ", ";
			}
			return (str += coEffs[coEffs.Length-1]);
		}
	}
}
