/*
 * Lens shapes are arrays of radii taken at equal angle steps, with index 0 along +Y, x from sine
 * and y from cosine. Each transform turns the radii into a polygon scaled by sizeconversion and
 * changes it in a GraphicsPath by morphing, matrix rotation or shifting. It then resamples the
 * result with GetShapeFromGP, which walks outward from a known inside radius until it leaves the
 * path. Text shapes hold one value per CRLF line and pass through CleanShapeString, ShapeToDouble
 * and ShapeFromDouble, and ShapeClean fills zero radii from their neighbours. The class also logs
 * to a file and an event, dumps raw I/O bytes when debugging, marshals structs to bytes and reads
 * "name value" text records.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.IO.Ports;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace galraVel {
	public partial class galraVel {
		private SerialPort serialPort;
		public string DebugLogFileName;
		public bool bRestrictMaxTraceModeToAscii;
		public bool bDebugInputOutput;
		public bool bOMADrillSendUnknownsRatherThanEmpties;
		public bool bOMAFrameLensCurve_Mod;
		public int OMAWaitForAckTimeout = 6000;
		public bool bOMAAllowDrill = true;
		public bool bOMAAllowDrillE = true;

		public galraVel() {
			DebugLogFileName = "";

			ExpireCheck();
		}

		public galraVel(string UnLockCode) {
			DebugLogFileName = "";

			// Only an exact, case-sensitive match skips ExpireCheck; any other value, null
			// included, runs it as the parameterless constructor does.
			if (UnLockCode == "UNLOCK_CODE_PLACEHOLDER") {
				//was okay, don't need to check for expire

			} else {
				ExpireCheck();
			}
		}

		/// <summary>
		/// Resamples the closed path into dstpoints radii, measured from the centre of the path's
		/// bounding box, or from the path origin when frombounds is false. Index 0 points along +Y,
		/// because x uses sine and y uses cosine. Each radius is divided by sizeconversion, so the
		/// result is back in shape units.
		/// </summary>
		public static double[] GetShapeFromGP(GraphicsPath pp, int dstpoints, double smallestinside, bool frombounds = true) {
			double[] shape = new double[dstpoints];

			decimal cx = frombounds ? (decimal)pp.GetBounds().Left + (decimal)pp.GetBounds().Width / (decimal)2 : 0;
			decimal cy = frombounds ? (decimal)pp.GetBounds().Top + (decimal)pp.GetBounds().Height / (decimal)2 : 0;
			// offby is the radial step used both to walk outward and to back off; it must be
			// positive, or the outward walk never ends.
			decimal offby = (decimal)radiateoutby;
			decimal smallest = (decimal)smallestinside;

			// Starting 3 units under the given inside radius keeps the first probe inside the
			// path; radii of 4 or less are used as given.
			if (smallest > 4)
				smallest -= 3; //a bit smaller for safety

			Point p = new Point();

			int i;
			for (i = 0; i < dstpoints; i++) {
				bool isinregion = true;
				int oldx = 0;
				int oldy = 0;
				decimal curlen = smallest;
				// Each ray starts at curlen and grows by offby, and IsVisible is asked only when
				// the truncated pixel changes. Example: with dstpoints 4, index 1 has sine 1 and
				// cosine about 0, so it probes along +X from the centre.
				while (isinregion) {
					int x = (int)(cx + MySinM(i, dstpoints) * curlen);
					int y = (int)(cy + MyCosM(i, dstpoints) * curlen);
					if (x != oldx || y != oldy) {
						oldx = x;
						oldy = y;
						p.X = x;
						p.Y = y;
						isinregion = pp.IsVisible(p);
						// At the first outside pixel, step back until the truncated point leaves
						// that pixel, so the stored radius lies inside the edge; the ray then ends
						// because isinregion is false.
						if (isinregion == false) {// if not visible
							do {
								curlen -= offby;
								x = (int)(cx + MySinM(i, dstpoints) * curlen);
								y = (int)(cy + MyCosM(i, dstpoints) * curlen);
							} while (x == oldx && y == oldy);

							shape[i] = (double)(curlen / (decimal)sizeconversion);
						}
					}
					curlen += offby;
				}
			}

			return shape;
		}

		/// <summary>
		/// a is a fraction of Length full turns, so MySin(90, 360) = 1 and MyCos(2, 8) is about 0;
		/// a Length of zero or less returns 0 instead of dividing by zero.
		/// </summary>
		static public double MyTan(double a, int Length) {
			if (Length <= 0)
				return 0;

			return Math.Tan(2.0 * Math.PI * (a / Length));
		}

		static public double MySin(double a, int Length) {
			if (Length <= 0)
				return 0;

			return Math.Sin(2.0 * Math.PI * (a / Length));
		}

		static public double MyCos(double a, int Length) {
			if (Length <= 0)
				return 0;

			return Math.Cos(2.0 * Math.PI * (a / Length));
		}

		/// <summary>
		/// The decimal forms use the same angle with a decimal 2π, but the trigonometry still runs
		/// in double and is cast back, so they are only as precise as double.
		/// </summary>
		static public decimal MyTanM(decimal a, int Length) {
			if (Length <= 0)
				return 0;

			return (decimal)Math.Tan((double)(6.28318530717958M * (a / Length)));
		}

		static public decimal MySinM(decimal a, int Length) {
			if (Length <= 0)
				return 0;

			return (decimal)Math.Sin((double)(6.28318530717958M * (a / Length)));
		}

		static public decimal MyCosM(decimal a, int Length) {
			if (Length <= 0)
				return 0;

			return (decimal)Math.Cos((double)(6.28318530717958M * (a / Length)));
		}

		/// <summary>
		/// Scales each radius by the ratio of quarter-perimeters computed for the frame curve and
		/// the lens curve at that diameter. Equal curves give a factor of 1, which leaves the shape
		/// unchanged up to decimal rounding. If either curve is zero or negative, the same array is
		/// returned, not a copy.
		/// </summary>
		static public double[] Shape_FrameLensCurve_Mod(double[] pt, decimal FrameCurve, decimal LensCurve) {
			if (FrameCurve <= 0 || LensCurve <= 0)
				return pt;

			decimal tooling_idx = 1.530M;    // Tooling Index Value; 
			double[] correctedshape = new double[pt.Length];
			for (int i = 0; i < pt.Length; i++) {

				// Calculating Perimeter Value for Lens Curve
				decimal diameter = (decimal)pt[i] * 2.00M; //radius to diameter
				// A zero radius makes both the diameter and the sag 0, so GivePerimeter divides 0
				// by 0, and casting the NaN to decimal throws.
				decimal base_sag = BaseToSag(tooling_idx, LensCurve, diameter);
				decimal perimeter_lensCurve = GivePerimeter(diameter, base_sag) / 4.00M;

				diameter = (decimal)pt[i] * 2.00M;

				// Calculating Perimeter Value for Frame Curve
				base_sag = BaseToSag(tooling_idx, FrameCurve, diameter);
				decimal perimeter_FrameCurve = GivePerimeter(diameter, base_sag) / 4.00M;

				decimal new_scaled_factor = perimeter_FrameCurve / perimeter_lensCurve;
				correctedshape[i] = (double)((decimal)pt[i] * new_scaled_factor);
			}

			return correctedshape;
		}

		/// <summary>
		/// Sag of a spherical surface: R = (n − 1)·1000 / base and sag = R − √(R² − (d/2)²). When
		/// d/2 exceeds R the root is NaN and the decimal cast throws OverflowException. A zero base
		/// returns half the diameter.
		/// </summary>
		static private decimal BaseToSag(decimal tooling_idx, decimal dBase, decimal diameter) {
			if (dBase == 0)
				return diameter / 2.00M;

			decimal Sagi = ((tooling_idx - 1.00M) * 1000.0M / dBase) - (decimal)Math.Sqrt
					(Math.Pow((double)(((tooling_idx - 1.00M) * 1000.00M) / dBase), 2.00) - Math.Pow((double)(diameter / 2.00M), 2));
			return Sagi;
		}
		/// <summary>
		/// Ramanujan's second approximation to the perimeter of an ellipse with semi-axes A and B;
		/// if A + B is zero, h is NaN and the decimal cast throws.
		/// </summary>
		static private decimal GivePerimeter(decimal A, decimal B) {
			decimal h = (decimal)(Math.Pow((double)(A - B), 2) / Math.Pow((double)(A + B), 2));
			decimal Perimeter = 3.14159265358979M * (A + B) * (1.00M + (3 * h / (10.00M + (decimal)Math.Sqrt((double)(4.00M - 3.00M * h)))));
			return Perimeter;
		}

		//use when probing, to center the shape vertically/horizontally, to increase margin on all sides of frame of glass
		static public double[] CenterShape(double[] pt) {
			// Sentinels, so the first radius sets all four extents.
			double xmin = 100000000000;
			double xmax = -100000000000;
			double ymin = 100000000000;
			double ymax = -100000000000;

			for (int i = 0; i < pt.Length; i++) {
				double x = pt[i] * MySin(i, pt.Length);
				if (x < xmin)
					xmin = x;
				if (x > xmax)
					xmax = x;

				x = pt[i] * MyCos(i, pt.Length);
				if (x < ymin)
					ymin = x;
				if (x > ymax)
					ymax = x;
			}

			// Re-centres only when the midpoint of the extents is more than 0.5 off in either
			// axis. Example: x from −20 to 22 sums to 2, so centerx is −1 and every point moves 1
			// toward −X. Each correction appends a line to center.txt in the working directory.
			if (Math.Abs(xmax + xmin) > 0.5 || Math.Abs(ymax + ymin) > 0.5) {
				double centerx = -(xmax + xmin) / 2.0;
				double centery = -(ymax + ymin) / 2.0;

				StreamWriter sw = new StreamWriter("center.txt", true);
				sw.WriteLine("Decentered " + centerx.ToString("F2") + " " + centery.ToString("F2"));
				sw.Close();

				pt = ShapeDecenter(pt, centerx, centery);
			}

			return pt;
		}

		/// <summary>
		/// a and b are the target sizes and originalA and originalB the current ones; a zero
		/// original makes the decimal division throw. Mode "0" and any unknown mode scale x and y
		/// separately, and "3" scales both by the x ratio. Modes "1" and "2" push the upper and
		/// lower halves, or the right and left halves, apart by half the size difference. Example:
		/// mode "2" with a 52 and originalA 50 moves each point 1 outward in x.
		/// </summary>
		static public double[] MorphShape(double a, double b, double originalA, double originalB, string Mode, double[] mypt) {
			if (mypt.Length > 1) {
				PointF[] p = new PointF[mypt.Length];

				decimal xscale = (decimal)a / (decimal)originalA;
				decimal yscale = (decimal)b / (decimal)originalB;

				decimal offup = ((decimal)b - (decimal)originalB) / 2.0M;
				decimal offdown = ((decimal)a - (decimal)originalA) / 2.0M;


				decimal newsmallestval = 0;
				for (int i = 0; i < p.Length; i++) {
					decimal xx;
					decimal yy;
					switch (Mode) {
						case "0":
						default:
							xx = MySinM(i, p.Length) * (decimal)mypt[i] * xscale;
							yy = MyCosM(i, p.Length) * (decimal)mypt[i] * yscale;
							break;

						case "1":
							xx = MySinM(i, p.Length) * (decimal)mypt[i];
							yy = MyCosM(i, p.Length) * (decimal)mypt[i];
							if (yy > 0) {
								yy += offup;
							}
							else if (yy != 0) {
								yy -= offup;
							}
							break;

						case "2":
							xx = MySinM(i, p.Length) * (decimal)mypt[i];
							yy = MyCosM(i, p.Length) * (decimal)mypt[i];
							if (xx > 0) {
								xx += offdown;
							}
							else if (xx != 0) {
								xx -= offdown;
							}
							break;

						case "3":
							xx = MySinM(i, p.Length) * (decimal)mypt[i] * xscale;
							yy = MyCosM(i, p.Length) * (decimal)mypt[i] * xscale;
							break;
					}


					p[i].X = (float)(xx * (decimal)sizeconversion);
					p[i].Y = (float)(yy * (decimal)sizeconversion);

					// Modes 1 and 2 open a straight edge between points pushed apart, nearer than
					// either point; the unmorphed radius stays inside it.
					decimal curval = (decimal)Math.Min(Math.Sqrt(Math.Pow(p[i].X, 2) + Math.Pow(p[i].Y, 2)), mypt[i] * sizeconversion);

					// Zero means "not set yet", so a zero radius is replaced by the next value.
					if (newsmallestval == 0) {
						newsmallestval = curval;
					}
					else {
						if (curval < newsmallestval) {
							newsmallestval = curval;
						}
					}
				}

				GraphicsPath pp = new GraphicsPath();
				pp.AddPolygon(p);
				pp.CloseAllFigures();
				// The point count is kept, and the radii are measured from the morphed polygon's
				// bounding-box centre, which may differ from the old origin.
				double[] spt = galraVel.GetShapeFromGP(pp, p.Length, (double)newsmallestval);
				pp.Dispose();

				return spt;
			}

			return mypt;
		}

		/// <summary>
		/// Shifts the radii by notches index steps with wrap-around; 0 ≤ notches ≤ length is
		/// assumed. Counterclockwise, length 8 and notches 2 give pttemp[2..7] = pt[0..5] and
		/// pttemp[0..1] = pt[6..7]. Clockwise, they give pttemp[0..5] = pt[2..7] and pttemp[6..7] =
		/// pt[0..1].
		/// </summary>
		static public double[] RotateShape(int notches, double[] pt, bool counterclockwise) {
			if (pt.Length < 2)
				return pt;

			double[] pttemp = new double[pt.Length];

			if (counterclockwise == true) {
				int x;
				int x2 = 0;

				for (x = notches; x < pttemp.Length && x2 < pt.Length; x++, x2++) {
					pttemp[x] = pt[x2];
				}

				x2 = pt.Length - notches;
				for (x = 0; x < notches && x < pttemp.Length && x2 < pt.Length; x++, x2++) {
					pttemp[x] = pt[x2];
				}
			}
			else { //clockwise
				int x;
				int prevstart = pt.Length - notches;
				int newstart = notches;
				for (x = 0; x < prevstart; x++) {
					pttemp[x] = pt[newstart];
					newstart++;
				}
				newstart = 0;
				for (; x < pt.Length; x++) {
					pttemp[x] = pt[newstart];
					newstart++;
				}
			}

			return pttemp;
		}

		/// <summary>
		/// The corners sit at ±side, so the full width is twice side; the scaled half-width, which
		/// is the inscribed radius, is the start radius.
		/// </summary>
		static public double[] GetSquare(int dstpoints, float side) {
			double[] retShape;

			//top left clockwise
			GraphicsPath pp = new GraphicsPath();
			side = (float)(side * sizeconversion);

			PointF[] p = new PointF[4];
			p[0] = new PointF(side, side);
			p[1] = new PointF(-side, side);
			p[2] = new PointF(-side, -side);
			p[3] = new PointF(side, -side);

			pp.AddPolygon(p);
			pp.CloseAllFigures();

			double m = side;

			retShape = GetShapeFromGP(pp, dstpoints, m);
			pp.Dispose();

			return retShape;
		}

		/// <summary>
		/// The hexagon starts at a vertex placed on the origin rather than being centred, which
		/// does not matter because GetShapeFromGP measures from the bounding-box centre.
		/// </summary>
		static public double[] GetHex(int dstpoints, float side, bool pointytop) {
			GraphicsPath pp = new GraphicsPath();
			side = (float)(side * sizeconversion);

			float minvalx = 0;
			float minvaly = 0;
			float a = Hexagonal.Math.CalculateH(side);
			float r = Hexagonal.Math.CalculateR(side);

			PointF[] p = new PointF[6];

			if (pointytop == true) {
				//pointy top is rotated 90 degrees
				p[0] = new PointF(minvalx, minvaly);
				p[1] = new PointF(minvalx + side, minvaly);
				p[2] = new PointF(minvalx + side + a, minvaly + r);
				p[3] = new PointF(minvalx + side, minvaly + r + r);
				p[4] = new PointF(minvalx, minvaly + r + r);
				p[5] = new PointF(minvalx - a, minvaly + r);

			}
			else {
				p[0] = new PointF(minvalx, minvaly);
				p[1] = new PointF(minvalx + r, minvaly + a);
				p[2] = new PointF(minvalx + r, minvaly + side + a);
				p[3] = new PointF(minvalx, minvaly + side + a + a);
				p[4] = new PointF(minvalx - r, minvaly + side + a);
				p[5] = new PointF(minvalx - r, minvaly + a);
			}

			pp.AddPolygon(p);
			pp.CloseAllFigures();

			double m = side / 4.0;

			double[] ret = GetShapeFromGP(pp, dstpoints, m);
			pp.Dispose();
			return ret;
		}

		/// <summary>
		/// Places the vertices on a circle of radius side, one every 360/sides degrees. Without
		/// pointytop they are offset by half a step so that an edge is centred on +Y. The radius is
		/// then divided by the cosine of that half step, which puts the edge's midpoint at side.
		/// Example: 4 sides and side 10 give a vertex radius of about 14.14 and a top edge at y =
		/// 10.
		/// </summary>
		static public double[] GetJewel(int dstpoints, float side, int sides, bool pointytop) {
			GraphicsPath pp = new GraphicsPath();

			side = (float)(side * sizeconversion);

			PointF[] p = new PointF[sides];

			float deg = (float)(360.0 / sides);
			float offdeg = (float)(deg / 2.0);
			if (pointytop == true)
				offdeg = 0;
			//auto size
			if (pointytop == false) {
				side = (float)Math.Abs(side / MyCos(offdeg, 360));
			}
			for (int i = 0; i < sides; i++) {
				double a = i * deg + offdeg;
				float xx = (float)(MySin(a, 360) * side);
				float yy = (float)(MyCos(a, 360) * side);
				p[i] = new PointF(xx, yy);
			}

			pp.AddPolygon(p);
			pp.CloseAllFigures();


			double m = side / 4.0;

			double[] ret = GetShapeFromGP(pp, dstpoints, m);
			pp.Dispose();

			return ret;
		}

		private OnLogEventHandler logHandler;

		/// <summary>
		/// Handlers are added and removed under the instance lock, so concurrent subscribers don't
		/// lose each other's changes.
		/// </summary>
		public event OnLogEventHandler OnLog {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				logHandler += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				logHandler -= value;
			}
		}

		/// <summary>
		/// The file is written only when DebugLogFileName is non-empty, and each line is prefixed
		/// with the local date and time. A file error is swallowed and never reaches the caller.
		/// OnLog subscribers then get the same text on this thread.
		/// </summary>
		public void WriteLog(string s) {
			if (DebugLogFileName != null && DebugLogFileName.Length > 0) {
				try {
					DateTime d = DateTime.Now;
					StreamWriter sw = new StreamWriter(DebugLogFileName, true);
					sw.WriteLine(d.ToShortDateString() + " " + d.ToLongTimeString() + " : " + s);
					sw.Close();
				}
				catch {

				}
			}

			// Read once, as another thread may remove the last handler meanwhile.
			OnLogEventHandler handler = logHandler;
			if (handler != null) {
				handler(this, new OnLogEventArgs(s));
			}
		}

		/// <summary>
		/// Nothing is written unless bDebugInputOutput is set; each call opens the file, appends
		/// and closes it, and any error is ignored.
		/// </summary>
		private void WriteDebugInput(byte[] buffer) {
			if (bDebugInputOutput) {
				try {
					// Input goes to GalraVelDebugData.In and output to GalraVelData.Out, both
					// appended in the working directory.
					BinaryWriter b = new BinaryWriter(new FileStream("GalraVelDebugData.In", FileMode.Append));
					b.Write(buffer);
					b.Close();
				}
				catch {

				}
			}
		}

		private void WriteDebugOutput(byte[] buffer) {
			if (bDebugInputOutput) {
				try {
					BinaryWriter b = new BinaryWriter(new FileStream("GalraVelData.Out", FileMode.Append));
					b.Write(buffer);
					b.Close();
				}
				catch {

				}
			}
		}

		private void WriteDebugOutput(byte buffer) {
			if (bDebugInputOutput) {
				try {
					BinaryWriter b = new BinaryWriter(new FileStream("GalraVelData.Out", FileMode.Append));
					b.Write(buffer);
					b.Close();
				}
				catch {

				}
			}
		}

		/// <summary>
		/// BinaryWriter.Write(string) writes a 7-bit encoded length prefix before the UTF-8 bytes,
		/// so the dump holds more than the raw text.
		/// </summary>
		private void WriteDebugOutput(string buffer) {
			if (bDebugInputOutput) {
				try {
					BinaryWriter b = new BinaryWriter(new FileStream("GalraVelData.Out", FileMode.Append));
					b.Write(buffer);
					b.Close();
				}
				catch {

				}
			}
		}

		/// <summary>
		/// Mirrors across the horizontal axis by mapping index i to (half − i) modulo the length.
		/// Example: length 8 gives res[0] = pt[4], res[1] = pt[3] and res[5] = pt[7]. For odd
		/// lengths half is rounded down, so the mirror is off by half a step.
		/// </summary>
		static public double[] ShapeFlipUpDown(double[] pt) {
			int len = pt.Length;
			double[] res = new double[len];

			int i;
			int half = len / 2;

			for (i = 0; i < len; i++) {
				if (i <= half) {
					res[i] = pt[half - i];
				}
				else {
					res[i] = pt[len - (i - half)];
				}
			}

			return res;
		}

		/// <summary>
		/// Mirrors across the vertical axis in four quarter loops: res[j] = pt[len − j], with index
		/// 0 kept. Example: length 8 gives res[1] = pt[7] and res[2] = pt[6]. The mapping is exact
		/// only when the length is a multiple of 4, because the quarter bounds use integer
		/// division.
		/// </summary>
		static public double[] ShapeFlipSide(double[] pt) {
			int len = pt.Length;
			double[] res = new double[len];

			int i;
			int newi;

			//upper right corners to upper left corners flip (top flip)
			for (newi = len - 1, i = 1; i < len / 4; i++, newi--) {
				res[newi] = pt[i];
			}
			for (i = len / 4, newi = len * 3 / 4; i < len / 2; i++, newi--) {
				res[newi] = pt[i];
			}

			//lower left corners to lower right corners flip (bottom flip)
			for (i = len / 2, newi = len / 2; i < len * 3 / 4; i++, newi--) {
				res[newi] = pt[i];
			}
			for (i = len * 3 / 4, newi = len / 4; i < len; i++, newi--) {
				res[newi] = pt[i];
			}

			res[0] = pt[0];

			return res;
		}

		/// <summary>
		/// Returns an empty array for null or empty text. Blank lines are dropped, the rest are
		/// parsed in the current culture, and an unreadable line becomes 0, which ShapeClean then
		/// fills. Example: "10\r\nabc\r\n12" gives 10, 0, 12, which becomes 10, 11, 12.
		/// </summary>
		static public double[] ShapeToDouble(string Shape) {
			Shape = CleanShapeString(Shape);

			if (Shape == null)
				return new double[0];

			int nonblankcount = 0;
			string[] curshapeelems = Shape.Replace("\r\n", "\n").Split('\n');
			int x;
			for (x = 0; x < curshapeelems.Length; x++) {
				if (curshapeelems[x].Trim().Length > 0) {
					nonblankcount++;
				}
			}

			if (nonblankcount != curshapeelems.Length) {
				string[] newshapeelems = new string[nonblankcount];
				nonblankcount = 0;
				for (x = 0; x < curshapeelems.Length; x++) {
					if (curshapeelems[x].Trim().Length > 0) {
						newshapeelems[nonblankcount] = curshapeelems[x];
						nonblankcount++;
					}
				}

				curshapeelems = newshapeelems;
			}

			double[] res = new double[curshapeelems.Length];
			for (int i = 0; i < curshapeelems.Length; i++) {
				if (curshapeelems[i].Trim().Length > 0) {
					double val = 0;
					double.TryParse(curshapeelems[i].Trim(), out val);
					res[i] = val;
				}
				else {
					res[i] = 0;
				}
			}

			res = ShapeClean(res);

			return res;
		}

		/// <summary>
		/// Two decimals per radius in the current culture, joined by CRLF with no trailing line
		/// break; null gives an empty string.
		/// </summary>
		static public string ShapeFromDouble(double[] pt) {
			string shape = "";
			if (pt != null) {
				for (int i = 0; i < pt.Length; i++) {
					if (shape.Length > 0) {
						shape += "\r\n";
					}
					shape += pt[i].ToString("F2");
				}
			}

			return shape;
		}

		/// <summary>
		/// Works in place on arrays longer than two. Scanning forward, a zero takes the mean of its
		/// neighbours, wrapping at the ends, when the next value is set; otherwise it copies the
		/// previous one. Filled values therefore feed later zeros: 4, 0, 0, 10 becomes 4, 4, 7, 10.
		/// Index 0 stays 0 when both the last and the second values are 0.
		/// </summary>
		private static double[] ShapeClean(double[] pt) {
			if (pt != null && pt.Length > 2) {
				for (int i = 0; i < pt.Length; i++) {
					if (pt[i] == 0) {
						if (i == pt.Length - 1) {
							pt[i] = (pt[i - 1] + pt[0]) / 2.0;
						}
						else if (i > 0 && i < pt.Length - 1 && pt[i + 1] != 0) {
							pt[i] = (pt[i - 1] + pt[i + 1]) / 2.0;
						}
						else if (i == 0 && (pt[pt.Length - 1] != 0 && pt[i + 1] != 0)) {
							pt[i] = (pt[i + 1] + pt[pt.Length - 1]) / 2.0;
						}
						else if (i == 0 && pt[pt.Length - 1] != 0) {
							pt[i] = pt[pt.Length - 1];
						}
						else if (i == 0 && pt[i + 1] != 0) {
							pt[i] = pt[i + 1];
						}
						else if (i > 0) {
							pt[i] = pt[i - 1];
						}
					}
				}
			}

			return pt;
		}

		/// <summary>
		/// Null text comes back as an empty string.
		/// </summary>
		static public string ShapeFlipSideLeft(string Shape) {
			Shape = CleanShapeString(Shape);
			return ShapeFromDouble(ShapeFlipSideLeft(ShapeToDouble(Shape)));
		}

		/// <summary>
		/// Maps index i to (len/2 − i) modulo len, the same horizontal-axis mirror as
		/// ShapeFlipUpDown. ShapeClean fills zeros in the caller's array first. Example: length 8
		/// gives res[1] = pt[3], res[4] = pt[0] and res[5] = pt[7].
		/// </summary>
		static public double[] ShapeFlipSideLeft(double[] pt) {
			pt = ShapeClean(pt);

			int len = pt.Length;
			double[] res = new double[len];

			for (int i = 0; i < len; i++) {
				int j;
				if (i < len / 2) {
					j = len / 2 - i;
				}
				else {
					j = len - (i - len / 2);
				}
				if (j == len)
					j = 0;

				res[i] = pt[j];
			}

			return res;
		}

		/// <summary>
		/// Normalises CR, LF, CRLF and LFCR to LF, trims, and returns the text separated by CRLF;
		/// null and empty come back unchanged. A one-character result, such as a single digit,
		/// becomes empty.
		/// </summary>
		static public string CleanShapeString(string shape) {
			if (shape == null || shape.Length == 0)
				return shape;

			shape = shape.Replace("\r\n", "\n").Replace("\n\r", "\n").Replace("\r", "\n").Trim();

			if (shape.Length > 2 && shape[shape.Length - 1] == '\n')
				shape = shape.Substring(0, shape.Length - 1);

			if (shape.Length == 1)
				return "";

			return shape.Replace("\n", "\r\n").Trim();
		}

		/// <summary>
		/// src is cleaned in place, and an equal count returns a copy. Otherwise the polygon is
		/// resampled from its bounding-box centre, starting at its smallest vertex radius.
		/// </summary>
		static public double[] ShapeConvert(double[] src, int dstpoints) {
			src = ShapeClean(src);
			int srcpoints = src.Length;

			int i;
			if (srcpoints == dstpoints) { //check if no conversion needed
				double[] newshape = new double[dstpoints];
				for (i = 0; i < srcpoints; i++) {
					newshape[i] = src[i];
				}
				return newshape;
			}

			GraphicsPath pp = new GraphicsPath();

			PointF[] p = new PointF[srcpoints];

			double smallestval = 0;
			for (int j = 0; j < srcpoints; j++) {
				p[j].X = (float)(MySin(j, srcpoints) * src[j] * sizeconversion);
				p[j].Y = (float)(MyCos(j, srcpoints) * src[j] * sizeconversion);
				double cur = Math.Sqrt(Math.Pow(p[j].X, 2) + Math.Pow(p[j].Y, 2));
				if (smallestval == 0) {
					smallestval = cur;
				}
				else {
					if (cur < smallestval) {
						smallestval = cur;
					}
				}
			}

			pp.AddPolygon(p);
			pp.CloseAllFigures();
			double[] spt = galraVel.GetShapeFromGP(pp, dstpoints, smallestval);
			pp.Dispose();

			return spt;
		}


		/// <summary>
		/// Same index shift and notches range as RotateShape.
		/// </summary>
		static public double[] ShapeRotate(int notches, double[] pt, bool counterclockwise) {
			if (pt.Length < 2)
				return pt;

			double[] pttemp = new double[pt.Length];

			if (counterclockwise) {
				int x;
				int x2 = 0;

				for (x = notches; x < pttemp.Length && x2 < pt.Length; x++, x2++) {
					pttemp[x] = pt[x2];
				}

				x2 = pt.Length - notches;
				for (x = 0; x < notches && x < pttemp.Length && x2 < pt.Length; x++, x2++) {
					pttemp[x] = pt[x2];
				}
			}
			else { //clockwise
				int x;
				int prevstart = pt.Length - notches;
				int newstart = notches;
				for (x = 0; x < prevstart; x++) {
					pttemp[x] = pt[newstart];
					newstart++;
				}
				newstart = 0;
				for (; x < pt.Length; x++) {
					pttemp[x] = pt[newstart];
					newstart++;
				}
			}

			return pttemp;
		}

		/// <summary>
		/// Rotates by angle degrees about the origin, then resamples from the rotated bounding-box
		/// centre with the point count kept. Half the smallest vertex radius is the start, leaving
		/// room because that centre can move away from the origin.
		/// </summary>
		static public double[] ShapeRotate(double[] dst, double angle) {
			dst = ShapeClean(dst);

			GraphicsPath pp = new GraphicsPath();

			PointF[] p = new PointF[dst.Length];

			double smallestval = 80000 * sizeconversion;
			for (int i = 0; i < dst.Length; i++) {
				p[i].X = (float)(MySin(i, dst.Length) * dst[i] * sizeconversion);
				p[i].Y = (float)(MyCos(i, dst.Length) * dst[i] * sizeconversion);
				double cur = Math.Sqrt(Math.Pow(p[i].X, 2) + Math.Pow(p[i].Y, 2));
				if (cur < smallestval)
					smallestval = cur;
			}

			pp.AddPolygon(p);
			pp.CloseAllFigures();

			//rotate
			Matrix m = new Matrix();
			m.Rotate((float)angle);
			pp.Transform(m);
			m.Dispose();

			double[] spt = galraVel.GetShapeFromGP(pp, dst.Length, smallestval / 2.0);
			pp.Dispose();

			return spt;
		}

		/// <summary>
		/// Moves every vertex by xchange and ychange shape units and measures from the old origin.
		/// Example: a radius-20 circle shifted 2 along x gives about 22 toward +X and 18 toward −X.
		/// </summary>
		static public double[] ShapeDecenter(double[] dst, double xchange, double ychange) {
			GraphicsPath pp = new GraphicsPath();

			PointF[] p = new PointF[dst.Length];

			double smallestval = 0;
			xchange *= sizeconversion;
			ychange *= sizeconversion;
			for (int i = 0; i < dst.Length; i++) {
				p[i].X = (float)(MySin(i, dst.Length) * dst[i] * sizeconversion + xchange);
				p[i].Y = (float)(MyCos(i, dst.Length) * dst[i] * sizeconversion + ychange);
				double cur = Math.Sqrt(Math.Pow(p[i].X, 2) + Math.Pow(p[i].Y, 2));
				if (smallestval == 0) {
					smallestval = cur;
				}
				else {
					if (cur < smallestval) {
						smallestval = cur;
					}
				}
			}

			pp.AddPolygon(p);
			pp.CloseAllFigures();

			// Measured from the origin, which the shape has moved away from.
			double[] spt = galraVel.GetShapeFromGP(pp, dst.Length, smallestval, false);
			pp.Dispose();

			return spt;
		}

		/// <summary>
		/// Copies a struct's unmanaged layout into bytes through a temporary HGlobal block sized by
		/// Marshal.SizeOf.
		/// </summary>
		private byte[] RawSerialize(object anything) {
			int rawsize = Marshal.SizeOf(anything);
			IntPtr buffer = Marshal.AllocHGlobal(rawsize);
			Marshal.StructureToPtr(anything, buffer, false);

			byte[] rawdatas = new byte[rawsize];
			Marshal.Copy(buffer, rawdatas, 0, rawsize);
			Marshal.FreeHGlobal(buffer);

			return rawdatas;
		}

		/// <summary>
		/// Returns null when the array is shorter than the type's unmanaged size; any bytes past
		/// that size are ignored.
		/// </summary>
		private object RawDeserialize(byte[] rawdatas, System.Type anytype) {
			int rawsize = Marshal.SizeOf(anytype);
			if (rawsize > rawdatas.Length)
				return null;

			IntPtr buffer = Marshal.AllocHGlobal(rawsize);
			Marshal.Copy(rawdatas, 0, buffer, rawsize);
			object retobj = Marshal.PtrToStructure(buffer, anytype);
			Marshal.FreeHGlobal(buffer);
			return retobj;
		}

		/// <summary>
		/// Keeps digits, '.' and '-' in order, so "-12.5mm" becomes "-12.5"; the result is not
		/// checked to be a valid number.
		/// </summary>
		string OnlyNumericVal(string val) {
			string s = "";
			for (int x = 0; x < val.Length; x++) {
				if (System.Char.IsNumber(val[x]) || val[x] == '.' || val[x] == '-') {
					s += val[x];
				}
			}
			return s;
		}

		/// <summary>
		/// StepOneReset only rewinds this position, and the old bytes stay in the buffer.
		/// </summary>
		byte[] currentsteponepacket = new byte[20000]; //packetdata
		int currentsteponepacketpos = 0; //packetdata pos

		private void StepOneReset() {
			currentsteponepacketpos = 0; //0 length read
		}

		/// <summary>
		/// The match needs an LF before the name and an LF after the line, otherwise defaultvalue
		/// is returned. Space runs are collapsed and everything after the name comes back: "\nSIZE
		/// 50.0  51.2\n" with "SIZE" gives "50.0 51.2".
		/// </summary>
		private string GetStepOneData(string data, string fieldname, string defaultvalue) {
			int fieldnamepos = data.IndexOf("\n" + fieldname + " ");
			if (fieldnamepos == -1)
				return defaultvalue;

			int endfieldnamepos = data.IndexOf('\n', fieldnamepos + 1);
			if (endfieldnamepos == -1)
				return defaultvalue;

			string strout = data.Substring(fieldnamepos, endfieldnamepos - fieldnamepos).Replace("\n", "").Trim();
			while (strout.IndexOf("  ") != -1)
				strout = strout.Replace("  ", " ");

			int newstartpos = strout.IndexOf(" ");
			if (newstartpos == -1)
				return defaultvalue;

			return strout.Substring(newstartpos).Trim();
		}

		/// <summary>
		/// Returns only the first value after the name, "50.0" in the example above; a line with
		/// fewer than two values gives defaultvalue.
		/// </summary>
		private string GetStepOneData_Right(string data, string fieldname, string defaultvalue) {
			int fieldnamepos = data.IndexOf("\n" + fieldname + " ");
			if (fieldnamepos == -1)
				return defaultvalue;

			int endfieldnamepos = data.IndexOf('\n', fieldnamepos + 1);
			if (endfieldnamepos == -1)
				return defaultvalue;

			string strout = data.Substring(fieldnamepos, endfieldnamepos - fieldnamepos).Replace("\n", "").Trim();
			while (strout.IndexOf("  ") != -1)
				strout = strout.Replace("  ", " ");

			int newstartpos = strout.IndexOf(" ");
			if (newstartpos == -1)
				return defaultvalue;

			endfieldnamepos = strout.IndexOf(" ", newstartpos + 1);
			if (endfieldnamepos == -1)
				return defaultvalue;

			return strout.Substring(newstartpos + 1, endfieldnamepos - newstartpos).Trim();
		}

		/// <summary>
		/// Returns everything after the first value, "51.2" in that example; with no second value
		/// it gives defaultvalue.
		/// </summary>
		private string GetStepOneData_Left(string data, string fieldname, string defaultvalue) {
			int fieldnamepos = data.IndexOf("\n" + fieldname + " ");
			if (fieldnamepos == -1)
				return defaultvalue;

			int endfieldnamepos = data.IndexOf('\n', fieldnamepos + 1);
			if (endfieldnamepos == -1)
				return defaultvalue;

			string strout = data.Substring(fieldnamepos, endfieldnamepos - fieldnamepos).Replace("\n", "").Trim();
			while (strout.IndexOf("  ") != -1)
				strout = strout.Replace("  ", " ");

			int newstartpos = strout.IndexOf(" ");
			if (newstartpos == -1)
				return defaultvalue;

			endfieldnamepos = strout.IndexOf(" ", newstartpos + 1);
			if (endfieldnamepos == -1)
				return defaultvalue;

			return strout.Substring(endfieldnamepos).Trim();
		}

		/// <summary>
		/// Keeps only the lines whose first non-blank character is a digit, each ending with LF, so
		/// a line starting with '-' or '.' is dropped.
		/// </summary>
		private string GetStepOneData_Shape(string data) {
			if (data == null)
				return null;

			string sout = "";

			//split it up by line
			StringReader reader = new StringReader(data);

			string line;
			while ((line = reader.ReadLine()) != null) {
				line = line.Replace("\n", "").Trim();
				if (line != null && line.Length > 0) {
					//sanity check that it begins with a number
					if (char.IsNumber(line[0])) {
						sout += line + "\n";
					}
				}
			}

			return sout;
		}


		/// <summary>
		/// Each of these receive paths has its own 20000-byte buffer and fill position.
		/// </summary>
		private int currentwecopacketpos = 0;
		private byte[] currentwecopacket = new byte[20000];
		private bool wecoescapetrig;

		private byte[] currentftxpacket = new byte[20000];
		private int currentftxpacketpos = 0;

		private byte[] currentlensmakerpacket = new byte[20000];
		private int currentlensmakerpacketpos = 0;


		#region Host

		private bool bIsStepTwo;

		private bool isVersion170;

		private bool bBusyWithReceive;

		private OnHostEventGotHandler gotJobHandler;
		private OnHostEventNeedHandler needJobHandler;

		ArrayList HostGotResponse = new ArrayList();
		ArrayList HostPacketPos = new ArrayList();
		ArrayList HostPacket = new ArrayList();

		private Socket HostNetworkListener = null;

		int currentid = 1;
		#endregion

		#region OMA

		#region Tables
		Hashtable SurfaceThicknessFormats = new Hashtable();

		Hashtable OMATRCFMT = new Hashtable();

		Hashtable ZDataFormats = new Hashtable();

		Hashtable OMACRIBFMT = new Hashtable();

		Hashtable DrillFormats = new Hashtable();

		Hashtable OMAD = new Hashtable();

		Hashtable OMADEF = new Hashtable();

		Hashtable OMADEV = new Hashtable();

		Hashtable OMAVER = new Hashtable();

		Hashtable OMAVENDOR = new Hashtable();

		Hashtable OMAMODEL = new Hashtable();

		Hashtable OMAMODELNAME = new Hashtable();

		Hashtable OMASERIALNUMBER = new Hashtable();

		Hashtable OMAMACHINEID = new Hashtable();
		#endregion
		#endregion

		#region HostNetwork
		ArrayList HostNetworkSockets = new ArrayList();
		ArrayList HostNetworkBuffers = new ArrayList();
		#endregion

		//encryption
		private int KeyLength = 16;
		private int ivLength = 8;
	}
}
