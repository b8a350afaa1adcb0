/*
 * Checks the maths, mesh, colourer, graph-window and MonoBehaviour utilities against values worked
 * out by hand. The Near overloads compare floats, vectors, vector arrays and colours within 1e-4.
 * V builds a Vector3 with z defaulting to 0, Square fills a SquareMatrix row by row, and
 * IsIdentity compares a matrix with the identity entry by entry. Mesh tests build a shape with a
 * colourer, read its vertices, triangles and colours, then change a property, call Update and read
 * them again. The graph and MonoBehaviour tests run in Host's frame loop and put back the
 * FrameStep or DataPath they change in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Castle;
using Castle.Units;
using Castle.Utilities;
using UnityEngine;
using Xunit;
using static Game.Tests.TestScene;

namespace Game.Tests
{
	// Graphics and maths: matrix and polynomial maths, the line and shape meshes, the colourers,
	// the line graph windows from a layout, and the MonoBehaviour utilities on GameObjects built as a scene would.
	[Collection("Host")]
	public class GraphicsTests
	{
		static void Near(float expected, float actual)
		{
			// An absolute tolerance of 1e-4 absorbs float rounding from inverses, splines and
			// trigonometry, and the message shows both values when it fails.
			Assert.True(Math.Abs(expected - actual) < 1e-4f, "expected " + expected + " but was " + actual);
		}

		static void Near(Vector3 expected, Vector3 actual)
		{
			Assert.True(Math.Abs(expected.x - actual.x) < 1e-4f && Math.Abs(expected.y - actual.y) < 1e-4f && Math.Abs(expected.z - actual.z) < 1e-4f,
				"expected " + expected + " but was " + actual);
		}

		static void Near(Vector3[] expected, Vector3[] actual)
		{
			Assert.Equal(expected.Length, actual.Length);
			for (int i = 0; i < expected.Length; i++)
				Near(expected[i], actual[i]);
		}

		static void Near(Color expected, Color actual)
		{
			Assert.True(Math.Abs(expected.r - actual.r) < 1e-4f && Math.Abs(expected.g - actual.g) < 1e-4f && Math.Abs(expected.b - actual.b) < 1e-4f && Math.Abs(expected.a - actual.a) < 1e-4f,
				"expected " + expected + " but was " + actual);
		}

		static Vector3 V(float x, float y, float z = 0f)
		{
			return new Vector3(x, y, z);
		}

		static SquareMatrix Square(params float[][] rows)
		{
			// The matrix size comes from the row count, so callers pass as many rows as each row
			// has entries.
			SquareMatrix m = new SquareMatrix(rows.Length);
			for (int r = 0; r < rows.Length; r++)
				m.SetRow(r, rows[r]);
			return m;
		}

		static void IsIdentity(Matrix m, int size)
		{
			for (int r = 0; r < size; r++)
				for (int c = 0; c < size; c++)
					Near(r == c ? 1f : 0f, m[r, c]);
		}

		// ---- maths ----

		[Fact]
		public void MatrixDeterminantsInverseIdentityProductAndTransposeGiveKnownResults()
		{
			// 3·6 − 8·4 = 18 − 32 = −14.
			Near(-14f, Square(new float[] { 3, 8 }, new float[] { 4, 6 }).Determinate);
			Near(-8f, Square(new float[] { 2, 0 }, new float[] { 0, -4 }).Determinate);
			// Expanding along the first row: 6·(−2·7 − 5·8) − 1·(4·7 − 5·2) + 1·(4·8 + 2·2) = −324
			// − 18 + 36 = −306.
			Near(-306f, Square(new float[] { 6, 1, 1 }, new float[] { 4, -2, 5 }, new float[] { 2, 8, 7 }).Determinate);
			SquareMatrix m4 = Square(new float[] { 1, 0, 2, -1 }, new float[] { 3, 0, 0, 5 }, new float[] { 2, 1, 4, -3 }, new float[] { 1, 0, 5, 0 });
			// The second column has a single 1, in the third row; its minor is −30 and the
			// cofactor sign is −1, which gives 30.
			Near(30f, m4.Determinate);
			// A diagonal matrix's determinant is the product 1·2·3·4 = 24.
			Near(24f, Square(new float[] { 1, 0, 0, 0 }, new float[] { 0, 2, 0, 0 }, new float[] { 0, 0, 3, 0 }, new float[] { 0, 0, 0, 4 }).Determinate);

			// an inverse times its matrix is the identity (2x2, 3x3, 4x4); two inverses of one size are kept apart
			SquareMatrix a = Square(new float[] { 4, 7 }, new float[] { 2, 6 });
			SquareMatrix b = Square(new float[] { 1, 2 }, new float[] { 3, 4 });
			SquareMatrix aInv = a.Inverse, bInv = b.Inverse;
			// a's determinant is 4·6 − 7·2 = 10, so its inverse is [6, −7; −2, 4] / 10.
			Near(0.6f, aInv[0, 0]);
			Near(-0.7f, aInv[0, 1]);
			Near(-0.2f, aInv[1, 0]);
			Near(0.4f, aInv[1, 1]);
			IsIdentity(aInv * a, 2);
			IsIdentity(bInv * b, 2);
			SquareMatrix m3 = Square(new float[] { 2, -1, 0 }, new float[] { -1, 2, -1 }, new float[] { 0, -1, 2 });
			IsIdentity(m3.Inverse * m3, 3);
			IsIdentity(m4.Inverse * m4, 4);
			IsIdentity(m4.Identity, 4);

			// the square product, kept while another product is made
			Matrix p = b * Square(new float[] { 5, 6 }, new float[] { 7, 8 });
			Matrix q = a * a;
			// p is [1,2;3,4]·[5,6;7,8] = [19,22;43,50]; q is [4,7;2,6] squared = [30,70;20,50],
			// and making q must not change p.
			Assert.Equal(new float[] { 19, 22, 43, 50 }, new float[] { p[0, 0], p[0, 1], p[1, 0], p[1, 1] });
			Assert.Equal(new float[] { 30, 70, 20, 50 }, new float[] { q[0, 0], q[0, 1], q[1, 0], q[1, 1] });
			// twice[0,0] becomes 38 while p[0,0] stays 19, so scaling returns a new matrix rather
			// than changing p.
			Matrix twice = p * 2f;
			Assert.Equal(38f, twice[0, 0]);
			Assert.Equal(19f, p[0, 0]);

			// Transpose of another matrix
			Matrix m23 = new Matrix(2, 3);
			m23.SetRow(0, new float[] { 1, 2, 3 });
			m23.SetRow(1, new float[] { 4, 5, 6 });
			// Transpose runs on a 1×1 matrix yet returns 3×2 from the 2×3 argument, so the
			// result's shape follows the argument.
			Matrix t = new Matrix(1, 1).Transpose(m23);
			Assert.Equal(new float[] { 1, 4, 2, 5, 3, 6 }, new float[] { t[0, 0], t[0, 1], t[1, 0], t[1, 1], t[2, 0], t[2, 1] });
			// Four items have 4! = 24 permutations.
			Assert.Equal(24, PermutationManager.getPermuationList(4).Count);
		}

		[Fact]
		public void AdvancedMathSolvesPolynomialsSigmoidsAndIntersections()
		{
			// through (0,1), (1,3), (2,7): y = x^2 + x + 1
			AdvancedMath.CoEffs c = AdvancedMath.SolvePolynomial(new Vector2[] { new Vector2(0, 1), new Vector2(1, 3), new Vector2(2, 7) });
			Assert.True(c.xDirection);
			Assert.Equal(3, c.coEffs.Length);
			for (int i = 0; i < 3; i++)
				Near(1f, c.coEffs[i]);
			// 3² + 3 + 1 = 13.
			Near(13f, AdvancedMath.GetPolynomialValue(3f, c));
			// through four points: y = x^3 - 2x
			AdvancedMath.CoEffs cubic = AdvancedMath.SolvePolynomial(new Vector2[] { new Vector2(-1, 1), new Vector2(0, 0), new Vector2(1, -1), new Vector2(2, 4) });
			// The cubic's coefficients 1, 0, −2, 0 show the order is highest power first, which
			// the all-ones quadratic can't reveal.
			Near(1f, cubic.coEffs[0]);
			Near(0f, cubic.coEffs[1]);
			Near(-2f, cubic.coEffs[2]);
			Near(0f, cubic.coEffs[3]);

			// y = 2x + 1 and y = -x + 4 meet at (1,3)
			Vector2 meet = AdvancedMath.GetIntersection(new AdvancedMath.CoEffs(new float[] { 2, 1 }, true), new AdvancedMath.CoEffs(new float[] { -1, 4 }, true));
			Near(1f, meet.x);
			Near(3f, meet.y);
			AdvancedMath.CoEffs sig = new AdvancedMath.CoEffs(new float[] { 1, 1, 2 }, true);
			Near(1f, AdvancedMath.GetSigmoidalValue(0f, sig));
			// Both values fit 2 / (1 + e^(−x)): at x = 0 that is 2 / 2 = 1, and at x = 1 it is 2 /
			// (1 + 1/e).
			Near(2f / (1f + 1f / AdvancedMath.E), AdvancedMath.GetSigmoidalValue(1f, sig));

			// segments: crossing, apart, collinear-free parallel, and in 3D one that passes above the other
			Assert.True(AdvancedMath.LineSegIntersect(new Vector2(0, 0), new Vector2(2, 2), new Vector2(0, 2), new Vector2(2, 0)));
			Assert.False(AdvancedMath.LineSegIntersect(new Vector2(0, 0), new Vector2(1, 1), new Vector2(3, 0), new Vector2(2, 1)));
			Assert.True(AdvancedMath.LineSegIntersect(V(0, 0), V(2, 2), V(0, 2), V(2, 0)));
			Assert.False(AdvancedMath.LineSegIntersect(V(0, 0), V(4, 0), V(1, 1), V(2, 3)));
			Assert.False(AdvancedMath.LineSegIntersect(V(0, 0), V(2, 2), V(3, 0), V(2, 1)));
			// Seen from above, these segments cross at (1, 1), but their z of 0 and 1 keeps them
			// apart, so the Vector3 overload must take z into account.
			Assert.False(AdvancedMath.LineSegIntersect(V(0, 0, 0), V(2, 2, 0), V(0, 2, 1), V(2, 0, 1)));
			Assert.False(AdvancedMath.LineSegIntersect(V(0, 0), V(1, 0), V(0, 1), V(1, 1)));
		}

		// ---- meshes ----

		[Fact]
		public void LineAndLineBeveledMakeAQuadBetweenTwoPoints()
		{
			Color red = new Color(1, 0, 0, 1);
			Line line = Line.makeLine(V(0, 0), V(0, 2), 0.5f, LineColorer.makeLineColorer(red));
			// The vertical segment gets a quad offset ±0.25 in x, half the 0.5 width, and the six
			// indices make the quad's two triangles.
			Near(new Vector3[] { V(-0.25f, 0), V(0.25f, 0), V(-0.25f, 2), V(0.25f, 2) }, line.mesh.vertices);
			Assert.Equal(new int[] { 2, 1, 0, 1, 2, 3 }, line.mesh.triangles);
			foreach (Color col in line.mesh.colors)
				Near(red, col);
			// The points array is edited in place, so Update is needed to rebuild the mesh.
			line.points[1] = V(1, 2);
			line.Width = 1f;
			line.Update();
			// For this slanted segment the offsets stay ±0.5 in x at both ends rather than turning
			// perpendicular to it.
			Near(new Vector3[] { V(-0.5f, 0), V(0.5f, 0), V(0.5f, 2), V(1.5f, 2) }, line.mesh.vertices);

			LineBeveled bev = LineBeveled.makeLineBeveled(V(0, 0), V(2, 0), 1f, 0.5f, LineColorer.makeLineColorer(red));
			// The beveled line's width goes from 1 at its start to 0.5 at its end, giving offsets
			// ±0.5 and then ±0.25 in y along this horizontal segment.
			Near(new Vector3[] { V(0, -0.5f), V(0, 0.5f), V(2, -0.25f), V(2, 0.25f) }, bev.mesh.vertices);
			Assert.Equal(new int[] { 2, 1, 0, 1, 2, 3 }, bev.mesh.triangles);
			bev.Update();
			foreach (Color col in bev.mesh.colors)
				Near(red, col);
		}

		[Fact]
		public void MultiDataPointLineSamplesRowsLinearlyAndBySpline()
		{
			Vector3[] pts = { V(0, 0), V(1, 1), V(2, 2) };
			MultiDataPointLine lin = MultiDataPointLine.makeMulitDataPointLine(pts, 0.2f, LineColorer.makeLineColorer(Color.white), 8, false);
			// Eight vertices make four rows, at y = 0.5, 1, 1.5 and 2, each at the interpolated x
			// (equal to y on this line) ± 0.1. The first point's row at y = 0 isn't emitted.
			Near(new Vector3[] { V(0.4f, 0.5f), V(0.6f, 0.5f), V(0.9f, 1), V(1.1f, 1), V(1.4f, 1.5f), V(1.6f, 1.5f), V(1.9f, 2), V(2.1f, 2) }, lin.mesh.vertices);
			// Four rows give three quads, and so 18 indices; each new row adds triangles linking
			// it to the row before.
			Assert.Equal(18, lin.mesh.triangles.Length);
			Assert.Equal(new int[] { 2, 1, 0, 1, 2, 3, 4, 3, 2 }, new List<int>(lin.mesh.triangles).GetRange(0, 9).ToArray());

			MultiDataPointLine spl = MultiDataPointLine.makeMulitDataPointLine(pts, 0.2f, LineColorer.makeLineColorer(Color.white), 8, true);
			Vector3[] v = spl.mesh.vertices;
			Assert.Equal(8, v.Length);
			Assert.Equal(18, spl.mesh.triangles.Length);
			for (int k = 0; k < 4; k++)
			{
				// Spline sampling keeps the same row heights and the 0.2 width, and its x values
				// must stay finite.
				Near(0.5f * (k + 1), v[k * 2].y);
				Near(v[k * 2].y, v[k * 2 + 1].y);
				Near(0.2f, v[k * 2 + 1].x - v[k * 2].x);
				Assert.False(float.IsNaN(v[k * 2].x) || float.IsInfinity(v[k * 2].x));
			}
		}

		[Fact]
		public void PolynomialLineAndArchFollowTheCurveThroughTheirPoints()
		{
			// x = -y^2 + 2y through (0,0), (1,1), (0,2); rows at y = 0, 2/3, 4/3
			Vector3[] pts = { V(0, 0), V(1, 1), V(0, 2) };
			PolynomialLine poly = PolynomialLine.makePolynomalLine(pts, 0.2f, LineColorer.makeLineColorer(Color.white), 6);
			// At y = 2/3, x = −4/9 + 12/9 = 8/9; at y = 4/3, x = −16/9 + 24/9 = 8/9. Six vertices
			// give three rows stepping 2/3 from y = 0, so the row at y = 2 isn't emitted.
			float y1 = 2f / 3f, y2 = 4f / 3f, x1 = 8f / 9f;
			Near(new Vector3[] { V(-0.1f, 0), V(0.1f, 0), V(x1 - 0.1f, y1), V(x1 + 0.1f, y1), V(x1 - 0.1f, y2), V(x1 + 0.1f, y2) }, poly.mesh.vertices);
			// The winding here, 0,1,2 then 3,2,1, differs from the 2,1,0 order of Line.
			Assert.Equal(new int[] { 0, 1, 2, 3, 2, 1, 2, 3, 4, 5, 4, 3 }, poly.mesh.triangles);

			// the arch moves its middle point to X: x = -y^2/2 + y
			Arch arch = Arch.makeArch(new Vector3[] { V(0, 0), V(1, 1), V(0, 2) }, 0.2f, LineColorer.makeLineColorer(Color.white), 6);
			Near(x1 + 0.1f, arch.mesh.vertices[3].x);
			arch.X = 0.5f;
			arch.Update();
			// With X = 0.5 the row at y = 2/3 gives x = −(4/9)/2 + 2/3 = 4/9.
			Near(4f / 9f - 0.1f, arch.mesh.vertices[2].x);
			Near(4f / 9f + 0.1f, arch.mesh.vertices[5].x);
		}

		[Fact]
		public void SigmoidalLineBuildsItsMeshOnUpdate()
		{
			AdvancedMath.CoEffs sig = new AdvancedMath.CoEffs(new float[] { 1, 1, 2 }, true);
			Color blue = new Color(0, 0, 1, 1);
			SigmoidalLine s = SigmoidalLine.makeSigmoidalLine(sig, -1f, 1f, 0.2f, LineColorer.makeLineColorer(blue), 6);
			// The mesh stays empty until Update first runs.
			Assert.Equal(0, s.mesh.vertexCount);
			s.Update();
			float lo = 2f / (1f + AdvancedMath.E), hi = 2f / (1f + 1f / AdvancedMath.E);
			// Rows sit at x = −1, 0 and 1, offset ±0.1 in x, at heights 2/(1+e), 1 and 2/(1+1/e).
			Near(new Vector3[] { V(-1.1f, lo), V(-0.9f, lo), V(-0.1f, 1), V(0.1f, 1), V(0.9f, hi), V(1.1f, hi) }, s.mesh.vertices);
			Assert.Equal(new int[] { 0, 1, 2, 3, 2, 1, 2, 3, 4, 5, 4, 3 }, s.mesh.triangles);
			foreach (Color col in s.mesh.colors)
				Near(blue, col);
			// Setting MaxX alone rebuilds the mesh, with no Update call: the last row moves to x =
			// 3, so vertex 5 is at 3.1.
			s.MaxX = 3f;
			Near(3.1f, s.mesh.vertices[5].x);
		}

		[Fact]
		public void ChevronAndPointerMoveTheirTipToX()
		{
			Color red = new Color(1, 0, 0, 1), blue = new Color(0, 0, 1, 1);
			Chevron chev = Chevron.makeChevron(new Vector3[] { V(0, 0), V(1, 1), V(0, 2) }, 0.2f, LineColorer.makeLineColorer(red));
			// Each arm is its own quad, so the tip row at y = 1 appears twice (vertices 2–3 and
			// 4–5), and the triangles never join the two arms.
			Near(new Vector3[] { V(-0.1f, 0), V(0.1f, 0), V(0.9f, 1), V(1.1f, 1), V(0.9f, 1), V(1.1f, 1), V(-0.1f, 2), V(0.1f, 2) }, chev.verts);
			Assert.Equal(new int[] { 2, 1, 0, 1, 2, 3, 6, 5, 4, 5, 6, 7 }, chev.tris);
			chev.X = 0.5f;
			chev.Update();
			Near(new Vector3[] { V(-0.1f, 0), V(0.1f, 0), V(0.4f, 1), V(0.6f, 1), V(0.4f, 1), V(0.6f, 1), V(-0.1f, 2), V(0.1f, 2) }, chev.verts);
			foreach (Color col in chev.colors)
				Near(red, col);

			// a flipping gradient flips when X goes below zero
			Chevron grad = Chevron.makeChevron(V(0, 0), V(1, 1), V(0, 2), 0.2f, FlippingLocalGradientLineColorer.makeFlippingLocalGradientColorer(new Color[] { red, blue }));
			grad.X = -0.5f;
			grad.Update();
			// With X = −0.5 the tip row is centred at −0.5, so its left vertex is at −0.6.
			Near(-0.6f, grad.verts[2].x);
			for (int i = 0; i < grad.colors.Length; i++)
				Near(i % 2 == 0 ? red : blue, grad.colors[i]);

			// The per-point widths 0.4 and 0.1 give offsets ±0.2 and ±0.05 in y.
			Pointer ptr = Pointer.makePointer(new Vector3[] { V(0, 0), V(2, 0) }, new float[] { 0.4f, 0.1f }, LineColorer.makeLineColorer(red));
			Near(new Vector3[] { V(0, -0.2f), V(0, 0.2f), V(2, -0.05f), V(2, 0.05f) }, ptr.mesh.vertices);
			// Update alone moves the tip from x = 2 to x = 1, so once updated, the tip position
			// comes from X rather than the second point.
			ptr.Update();
			Near(new Vector3[] { V(0, -0.2f), V(0, 0.2f), V(1, -0.05f), V(1, 0.05f) }, ptr.mesh.vertices);
			ptr.X = -1f;
			ptr.Update();
			// With X = −1 the tip's vertices come first and the base's second.
			Near(new Vector3[] { V(-1, -0.05f), V(-1, 0.05f), V(0, -0.2f), V(0, 0.2f) }, ptr.mesh.vertices);
		}

		[Fact]
		public void CircleAndTubeMakeRingsAndTheTubeComesBackFromXml()
		{
			Circle circle = Circle.makeCircle(1f, 0.25f, null);
			Vector3[] v = circle.mesh.vertices;
			// 100 vertices are 50 inner/outer pairs, with inner radius 1 − 0.25 = 0.75. The angle
			// steps by 2π/49, so pair 49 lands back at 2π and closes the ring.
			Assert.Equal(100, v.Length);
			Assert.Equal(300, circle.mesh.triangles.Length);
			float step = 2 * Mathf.PI / 49;
			Near(V(0.75f, 0), v[0]);
			Near(V(1, 0), v[1]);
			// Vertices 24 and 25 are pair 12, at angle 12·step.
			Near(V(0.75f * Mathf.Cos(12 * step), 0.75f * Mathf.Sin(12 * step)), v[24]);
			Near(V(Mathf.Cos(12 * step), Mathf.Sin(12 * step)), v[25]);
			Near(v[0], v[98]);
			// Each triangle uses three consecutive vertices with alternating winding, as in a
			// triangle strip.
			Assert.Equal(new int[] { 0, 1, 2, 2, 1, 3, 2, 3, 4, 4, 3, 5 }, new List<int>(circle.mesh.triangles).GetRange(0, 12).ToArray());
			// An extra angle of π/2 moves the outer vertex at angle 0 from (1, 0, 0) to (0, 0,
			// −1), turning the ring out of the xy-plane.
			Near(V(0, 0, -1), Circle.makeCircle(1f, 0.25f, null, Mathf.PI / 2).mesh.vertices[1]);

			Tube tube = Tube.makeTube(1f, 0.25f, 2f, LineColorer.makeLineColorer(Color.white));
			Vector3[] tv = tube.mesh.vertices;
			// Vertices 0–99 form the ring at z = 0 and 100–199 the same ring at z = 2, as shown by
			// vertex 101 lying at vertex 1's x and y with z = 2.
			Assert.Equal(200, tv.Length);
			Assert.Equal(1200, tube.mesh.triangles.Length);
			Assert.Equal(200, tube.mesh.normals.Length);
			Near(V(1, 0, 0), tv[1]);
			Near(V(1, 0, 2), tv[101]);
			Near(V(0.75f * Mathf.Cos(12 * step), 0.75f * Mathf.Sin(12 * step), 2), tv[124]);

			// The XML holds Radius as an element, and the tube read back must rebuild identical
			// vertices.
			string xml = cauSerializer.serializeString(tube);
			Assert.Contains("<Radius>1</Radius>", xml);
			Tube back = cauSerializer.deserializeString<Tube>(xml);
			Assert.Equal(1f, back.Radius);
			Assert.Equal(0.25f, back.Width);
			Assert.Equal(2f, back.Depth);
			Near(tv, back.mesh.vertices);
		}

		[Fact]
		public void ColorersColourEachVertex()
		{
			Color red = new Color(1, 0, 0, 1), blue = new Color(0, 0, 1, 1);
			Vector3[] verts = { V(-1, 0), V(0, 0), V(1, 0), V(1, 1) };

			LineColorer plain = LineColorerFactory.makeLineColorer(red);
			plain.Update(verts);
			Assert.Equal(red, plain.LineColor);
			Assert.Equal(new Color[] { red, red, red, red }, plain.Colors);

			LocalGradientLineColorer local = LocalGradientLineColorer.makeLocalGradientColorer(new Color[] { red, blue });
			local.Update(verts);
			// The local gradient alternates by vertex index, starting with the second colour; with
			// flip set, the order runs the other way.
			Assert.Equal(new Color[] { blue, red, blue, red }, local.Colors);

			FlippingLocalGradientLineColorer flipping = FlippingLocalGradientLineColorer.makeFlippingLocalGradientColorer(new Color[] { red, blue });
			flipping.flip = true;
			flipping.Update(verts);
			Assert.Equal(new Color[] { red, blue, red, blue }, flipping.Colors);

			GlobalGradientLineColorer global = GlobalGradientLineColorer.makeGlobalGradientLineColorer(new Color[] { red, blue }, new float[] { -1, 1 });
			// The global gradient maps x from −1 to 1 onto red to blue, so x = 0 gives the halfway
			// (0.5, 0, 0.5). Vertex 3 is blue because only its x of 1 counts.
			global.Update(verts);
			Near(red, global.Colors[0]);
			Near(new Color(0.5f, 0, 0.5f, 1), global.Colors[1]);
			Near(blue, global.Colors[3]);

			Color dark = new Color(0.5f, 0.5f, 0.5f, 1);
			HighlightLineColorer high = HighlightLineColorer.makeHighlightLineColorer(dark, Color.white, LineColorer.makeLineColorer(red));
			high.Update(verts);
			// With the default highlight type the wrapped colourer's red passes through unchanged.
			Assert.Equal(new Color[] { red, red, red, red }, high.Colors);
			high.Type = HighlightLineColorer.HighlightTypes.dark;
			high.Timer = 1f;
			high.Update(verts);
			// The dark type with Timer 1 gives red scaled component-wise by dark: (1·0.5, 0·0.5,
			// 0·0.5, 1·1).
			Near(new Color(0.5f, 0, 0, 1), high.Colors[2]);

			// a gradient colourer on a line mesh
			Line line = Line.makeLine(V(0, 0), V(0, 1), 0.2f, LocalGradientLineColorer.makeLocalGradientColorer(new Color[] { red, blue }));
			// The line mesh takes its vertex colours from the colourer, so it shows the same
			// alternating pattern.
			Assert.Equal(new Color[] { blue, red, blue, red }, line.mesh.colors);
		}

		// ---- graph windows ----

		[Fact]
		public void LineGraphFromALayoutBuildsItsMeshFromItsPoints()
		{
			cuiWindow root = Load(StartManager(), "Layouts/LineGraph");

			cuiLineGraphWindow_Unity3D graph = Assert.IsType<cuiLineGraphWindow_Unity3D>(root);
			Assert.Equal(2, graph.Points.Count);
			Assert.Equal(0.2f, graph.LineWidth);
			Mesh mesh = graph.UnityGameObject.GetComponent<MeshFilter>().mesh;
			// The layout's two points yield one quad of width 0.2, with a second row centred at x
			// = 0.5.
			Near(new Vector3[] { V(-0.1f, 0), V(0.1f, 0), V(0.4f, 1), V(0.6f, 1) }, mesh.vertices);
			Assert.Equal(new int[] { 2, 1, 0, 1, 2, 3 }, mesh.triangles);
			Near(new Color(1, 0, 0, 1), mesh.colors[0]);
			Assert.NotNull(graph.UnityGameObject.GetComponent<MeshRenderer>().sharedMaterial);

			// A new RangeX takes effect after one frame: the second row's centre moves from 0.5 to
			// 1.
			graph.RangeX = new Vector2f(0, 5);
			Host.Step();
			Near(new Vector3[] { V(-0.1f, 0), V(0.1f, 0), V(0.9f, 1), V(1.1f, 1) }, graph.UnityGameObject.GetComponent<MeshFilter>().mesh.vertices);

			// the graph window with its own line object, under the layout's window, in the frame loop
			cuiGraphWindow_Unity3D fill = cuiGraphWindow_Unity3D.makeGraphWindow_Unity3D(root, "Fill");
			fill.Points.Clear();
			fill.Points.AddRange(new Vector2f[] { new Vector2f(0, 0.5f), new Vector2f(0.5f, 1), new Vector2f(1, 0.5f) });
			Host.RunFrames(2);
			Assert.NotNull(fill.UnityGameObject);
			Near(new Vector3[] { V(-0.05f, 0.5f), V(0.05f, 0.5f), V(0.45f, 1), V(0.55f, 1) }, fill.UnityGameObject.GetComponent<MeshFilter>().mesh.vertices);
			fill.FillLine();
			Mesh area = fill.UnityGameObject.GetComponent<MeshFilter>().mesh;
			// FillLine pairs each point with its foot at y = 0, so three points give six vertices
			// and two quads, or 12 indices.
			Near(new Vector3[] { V(0, 0.5f), V(0, 0), V(0.5f, 1), V(0.5f, 0), V(1, 0.5f), V(1, 0) }, area.vertices);
			Assert.Equal(12, area.triangles.Length);
			Assert.Equal(typeof(cuiGraphWindow), fill.getUnityType());
		}

		// ---- MonoBehaviour utilities ----

		static Vector2 Offset(Material m, string field)
		{
			// Reads the material's non-public per-property dictionary by reflection and returns
			// the entry stored for _MainTex.
			Dictionary<string, Vector2> d = (Dictionary<string, Vector2>)typeof(Material).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(m);
			return d["_MainTex"];
		}

		[Fact]
		public void AnimatedTextureMovesTheTextureOffsetFrameByFrame()
		{
			Host.Reset();
			double step = Host.FrameStep;
			// A 0.25 s frame step with fps 4 advances the animation exactly one frame per Host
			// frame.
			Host.FrameStep = 0.25;
			try
			{
				GameObject go = new GameObject("Sprite");
				MeshRenderer renderer = go.AddComponent<MeshRenderer>();
				renderer.sharedMaterial = new Material((Shader)null);
				AnimatedTexture anim = go.AddComponent<AnimatedTexture>();
				anim.fps = 4;
				Host.Step();
				// The first Step sets the static singleton to this component.
				Assert.Equal(anim, AnimatedTexture.singleton);

				anim.ShowFrame(5);
				Vector2 offset = Offset(renderer.sharedMaterial, "m_TextureOffsets");
				// A scale of 0.25 means a 4×4 sheet. Frame i sits at x = (i mod 4)·0.25 and y = 1
				// − (i div 4 + 1)·0.25, so frame 5 is at (0.25, 0.5).
				Near(0.25f, offset.x);
				Near(0.5f, offset.y);
				Vector2 scale = Offset(renderer.sharedMaterial, "m_TextureScales");
				Near(0.25f, scale.x);
				Near(0.25f, scale.y);

				anim.Play();
				Host.RunFrames(3);
				Assert.Equal(3, anim.myIndex);
				// Frame 3 is at (0.75, 1 − 0.25) = (0.75, 0.75).
				Near(0.75f, Offset(renderer.sharedMaterial, "m_TextureOffsets").x);
				Near(0.75f, Offset(renderer.sharedMaterial, "m_TextureOffsets").y);
				anim.Pause();
				Host.RunFrames(2);
				// While paused, two more frames leave myIndex unchanged.
				Assert.Equal(3, anim.myIndex);

				anim.PlayOnce();
				Host.RunFrames(20);
				// PlayOnce stops at the last of the 16 frames instead of wrapping; frame 15 is at
				// (0.75, 1 − 1) = (0.75, 0).
				Assert.Equal(15, anim.myIndex);
				Near(0.75f, Offset(renderer.sharedMaterial, "m_TextureOffsets").x);
				Near(0f, Offset(renderer.sharedMaterial, "m_TextureOffsets").y);
			}
			finally
			{
				Host.FrameStep = step;
			}
		}

		[Fact]
		public void ScreenshotButtonShownByF6WritesAScreenshotFile()
		{
			Host.Reset();
			Host.SetScreenSize(1000, 800);
			string data = Host.DataPath;
			string dir = Path.Combine(Path.GetTempPath(), "GraphicsTests_shots_" + Guid.NewGuid().ToString("N"));
			// The Screenshots folder checked below sits beside Assets, one level above DataPath.
			Host.DataPath = Path.Combine(dir, "Assets");
			try
			{
				GameObject go = new GameObject("Screenshot");
				AnimatedTexture other = go.AddComponent<AnimatedTexture>();
				go.AddComponent<MeshRenderer>();
				ScreenshotButton button = go.AddComponent<ScreenshotButton>();
				button.AlwaysShowButton = false;
				button.DisableBeforeScreenShot = new MonoBehaviour[] { other };
				Host.Step();
				string shots = Path.Combine(dir, "Screenshots");

				// With AlwaysShowButton false, a click before F6 must not produce any file.
				Host.Click(800, 20);
				Host.RunFrames(12);
				Assert.False(Directory.Exists(shots) && Directory.GetFiles(shots).Length > 0);

				Host.PressKey(KeyCode.F6);
				Host.Step();
				Host.Click(800, 20);
				Host.Step();
				// The components in DisableBeforeScreenShot are turned off right after the click
				// and turned back on once the frames have written the PNG.
				Assert.False(other.enabled);
				Host.RunFrames(12);
				string[] files = Directory.GetFiles(shots, "*.png");
				Assert.Single(files);
				Assert.True(other.enabled);
			}
			finally
			{
				// DataPath is restored, and the temporary tree is removed only if the button
				// created it.
				Host.DataPath = data;
				if (Directory.Exists(dir))
					Directory.Delete(dir, true);
			}
		}
	}
}
