/*
 * Checks galraVel's shape helpers, where a shape is an array of radii, by building known polygons
 * and circles and comparing radii at chosen indices within a tolerance. Circle supplies the radii
 * of a circle off the origin, and the centring test uses it as both input and expected output.
 * CenterShape writes center.txt, so that test deletes the file first and then reads back what it
 * holds.
 */
using System;
using System.IO;
using Xunit;

namespace galraVel.Tests {
	/// <summary>
	/// Shapes are radii at equal steps of a full turn; index 0 points along +Y, a quarter turn
	/// along +X.
	/// </summary>
	public class ShapeTests {
		/// <summary>
		/// With 64 points, N / 8 is 45°, N / 4 is the quarter turn along +X and N / 2 points along
		/// −Y.
		/// </summary>
		const int N = 64;

		/// <summary>
		/// Absolute tolerance; the default 0.06 absorbs rounding in helpers that resample or print
		/// two decimals.
		/// </summary>
		static void Near(double expected, double actual, double tolerance = 0.06) {
			Assert.True(Math.Abs(expected - actual) <= tolerance, "expected " + expected + ", got " + actual);
		}

		/// <summary>
		/// Ray from the origin at i / N of a turn: along is the centre projected onto the ray,
		/// across its distance off the ray, and the far crossing is along + √(r² − across²). For
		/// radius 10 centred at (2, 0): at N / 4 along is 2 and across is 0, giving 12; at index 0
		/// along is 0 and across is 2, giving √96 ≈ 9.80. When across exceeds radius the root is
		/// NaN.
		/// </summary>
		static double[] Circle(double radius, double cx, double cy) {
			var pt = new double[N];
			for (int i = 0; i < N; i++) {
				double sx = Math.Sin(2 * Math.PI * i / N), cy1 = Math.Cos(2 * Math.PI * i / N);
				double along = cx * sx + cy * cy1, across = cx * cy1 - cy * sx;
				pt[i] = along + Math.Sqrt(radius * radius - across * across);
			}
			return pt;
		}

		[Fact]
		public void ShapesHaveTheRadiiOfTheirPolygons() {
			// Half-side 10: face centres at index 0 and N / 4 give 10, and the corner at 45° gives
			// 10√2.
			double[] square = galraVel.GetSquare(N, 10);
			Near(10, square[0]);
			Near(10 * Math.Sqrt(2), square[N / 8]);
			Near(10, square[N / 4]);

			// A regular hexagon of edge 10: vertex radius 10, edge distance 10·cos 30°.
			double apothem = 10 * Math.Cos(Math.PI / 6);
			// 192 points make N * 3 / 4 = 48 the quarter turn. With true, index 0 meets a flat
			// edge at the apothem and the quarter turn meets a vertex; false swaps them.
			double[] flatTop = galraVel.GetHex(N * 3, 10, true);
			Near(apothem, flatTop[0]);
			Near(10, flatTop[N * 3 / 4]);
			double[] pointTop = galraVel.GetHex(N * 3, 10, false);
			Near(10, pointTop[0]);
			Near(apothem, pointTop[N * 3 / 4]);

			// 6 sides with true puts a vertex at index 0; index 16 of 192 is 30°, the middle of an
			// edge, so the apothem. With 4 sides and false the jewel matches GetSquare.
			double[] jewel = galraVel.GetJewel(N * 3, 10, 6, true);
			Near(10, jewel[0]);
			Near(apothem, jewel[N / 4]);
			double[] flatJewel = galraVel.GetJewel(N, 10, 4, false);
			Near(10, flatJewel[0]);
			Near(10 * Math.Sqrt(2), flatJewel[N / 8]);
		}

		[Fact]
		public void ShapeTextFillsHolesFromTheirNeighbours() {
			// The leading line break is dropped, lone \r and \n become \r\n and the trailing
			// blanks go; a text holding only the single value 7 comes out empty.
			Assert.Equal("1\r\n2", galraVel.CleanShapeString("\r\n1\r2\n\n"));
			Assert.Equal("", galraVel.CleanShapeString("7\n"));

			// A zero or an unreadable line counts as a hole: the 0 between 5 and 7 becomes 6, and
			// the x between 7 and 9 becomes 8. ShapeFromDouble prints two decimals joined by \r\n.
			double[] pt = galraVel.ShapeToDouble("5\r\n0\r\n7\n\nx\r\n9\r\n0\r\n0");
			Assert.Equal(new[] { 5.0, 6.0, 7.0, 8.0, 9.0, 9.0, 7.0 }, pt);
			Assert.Equal("5.00\r\n6.00\r\n7.00\r\n8.00\r\n9.00\r\n9.00\r\n7.00", galraVel.ShapeFromDouble(pt));
			Assert.Empty(galraVel.ShapeToDouble(null));
		}

		[Fact]
		public void ShapeConvertResamplesToAnotherPointCount() {
			double[] square = galraVel.GetSquare(N, 10);
			// At twice the count every index doubles, so 45° moves from N / 8 to N / 4 and the
			// quarter turn to N / 2.
			double[] more = galraVel.ShapeConvert(square, N * 2);
			Assert.Equal(N * 2, more.Length);
			Near(10, more[0]);
			Near(10 * Math.Sqrt(2), more[N / 4]);
			Near(10, more[N / 2]);
			Assert.Equal(square, galraVel.ShapeConvert(square, N));
		}

		[Fact]
		public void ShapeRotateTurnsByAnAngle() {
			// Turning 45° brings corners to index 0 and N / 4 and a face to N / 8; the wider
			// tolerance covers the sampling between points.
			double[] turned = galraVel.ShapeRotate(galraVel.GetSquare(N, 10), 45);
			Near(10 * Math.Sqrt(2), turned[0], 0.1);
			Near(10, turned[N / 8], 0.1);
			Near(10 * Math.Sqrt(2), turned[N / 4], 0.1);
		}

		[Fact]
		public void CenterShapeMovesAnOffCentreShapeBackToItsMiddle() {
			double[] off = Circle(10, 2, 0);
			Near(12, off[N / 4]);
			File.Delete("center.txt");
			// Shifting by (−2, 0), or letting CenterShape find the offset itself, should leave
			// every radius near 10. Afterwards center.txt holds that offset in two decimals.
			foreach (double[] centred in new[] { galraVel.ShapeDecenter(off, -2, 0), galraVel.CenterShape(off) })
				foreach (double r in centred)
					Near(10, r);
			Assert.Equal("Decentered -2.00 0.00", File.ReadAllText("center.txt").Trim());
			// A circle that is already centred comes back as the same array instance.
			Assert.Same(off = Circle(10, 0, 0), galraVel.CenterShape(off));
			double[] moved = galraVel.ShapeDecenter(off, 3, 0), expected = Circle(10, 3, 0);
			for (int i = 0; i < N; i++)
				Near(expected[i], moved[i]);
		}

		[Fact]
		public void MorphShapeStretchesByMode() {
			double[] square = galraVel.GetSquare(N, 10);
			// The first two arguments are the new A and B, the next two the current ones. Mode 0
			// scales only along X by 30 / 20, so the quarter turn goes from 10 to 15. Mode 1
			// scales only Y, and mode 3 scales both by 1.5.
			double[] wide = galraVel.MorphShape(30, 20, 20, 20, "0", square);
			Near(10, wide[0]);
			Near(15, wide[N / 4]);
			double[] tall = galraVel.MorphShape(20, 30, 20, 20, "1", square);
			Near(15, tall[0]);
			Near(10, tall[N / 4]);
			double[] even = galraVel.MorphShape(30, 20, 20, 20, "3", square);
			Near(15, even[0]);
			Near(15, even[N / 4]);

			// Mode 2 pushes each side out by half the change in A; a diamond's top vertex, on the
			// axis, stays where it is.
			double[] widened = galraVel.MorphShape(30, 20, 20, 20, "2", galraVel.GetJewel(N, 10, 4, true));
			Near(10, widened[0]);
			Near(15, widened[N / 4]);
			Near(15, widened[N * 3 / 4]);
		}

		[Fact]
		public void ReindexingMovesAndMirrorsTheRadii() {
			double[] abcd = { 1, 2, 3, 4 };
			// With true, the radii move one index up and the last wraps to the front; with false
			// they move down. The int overload of ShapeRotate behaves the same way.
			Assert.Equal(new double[] { 4, 1, 2, 3 }, galraVel.RotateShape(1, abcd, true));
			Assert.Equal(new double[] { 2, 3, 4, 1 }, galraVel.RotateShape(1, abcd, false));
			Assert.Equal(new double[] { 4, 1, 2, 3 }, galraVel.ShapeRotate(1, abcd, true));
			Assert.Equal(new double[] { 3, 4, 1, 2 }, galraVel.ShapeRotate(2, abcd, false));

			double[] pt = { 10, 11, 12, 13, 14, 15, 16, 17 };
			// FlipUpDown maps index i to (N / 2 − i) mod N, so indices 2 and 6 (the ±X axis) stay
			// put. FlipSide maps i to −i mod N, which keeps 0 and 4. FlipSideLeft gives the same
			// result as FlipUpDown here.
			Assert.Equal(new double[] { 14, 13, 12, 11, 10, 17, 16, 15 }, galraVel.ShapeFlipUpDown(pt));
			Assert.Equal(new double[] { 10, 17, 16, 15, 14, 13, 12, 11 }, galraVel.ShapeFlipSide(pt));
			Assert.Equal(new double[] { 14, 13, 12, 11, 10, 17, 16, 15 }, galraVel.ShapeFlipSideLeft(pt));
			// For four points the fixed indices are 1 and 3; the text overload answers in
			// two-decimal text.
			Assert.Equal("12.00\r\n11.00\r\n10.00\r\n13.00", galraVel.ShapeFlipSideLeft("10\r\n11\r\n12\r\n13"));
		}

		[Fact]
		public void FrameLensCurveScalesByTheArcRatio() {
			double[] pt = { 20, 25, 30 };
			// A curve of 0 returns the input array itself.
			Assert.Same(pt, galraVel.Shape_FrameLensCurve_Mod(pt, 0, 4));
			// Equal curves keep every radius; a steeper curve scales radii up and a flatter one
			// scales them down, and because this is a ratio the largest radius changes the most.
			double[] same = galraVel.Shape_FrameLensCurve_Mod(pt, 4, 4);
			double[] steeper = galraVel.Shape_FrameLensCurve_Mod(pt, 8, 4);
			double[] flatter = galraVel.Shape_FrameLensCurve_Mod(pt, 2, 4);
			for (int i = 0; i < pt.Length; i++) {
				Near(pt[i], same[i], 1e-9);
				Assert.True(steeper[i] > pt[i] && flatter[i] < pt[i]);
			}
			Assert.True(steeper[2] - pt[2] > steeper[0] - pt[0]);
		}
	}
}
