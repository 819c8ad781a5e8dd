/*
 * Holds frame tracing results as an XML-serializable record: a Source enum, numeric frame
 * measurements and several string fields for shape, Z, crib and thickness data, three of which are
 * paired by name with an angles string. The class neither parses those strings nor checks that
 * paired strings hold matching counts.
 */
using System;
using System.Xml.Serialization;

namespace galraVel
{
	[XmlRootAttribute("TracerData")]
	public class TracerData
	{
		public enum Sources : int
		{
			Unknown = -1,
			NotKnown = 0,
			Frame = 1,
			Pattern = 2,
			Demo = 3,
		}

		/// <summary>
		/// Source starts at Unknown, -1, distinct from NotKnown, 0, so a fresh instance differs
		/// from one explicitly set to NotKnown.
		/// </summary>
		[XmlElement("Source")]
		public Sources Source = Sources.Unknown;
		[XmlElement("LibraryName")]
		public String LibraryName = "";
		[XmlElement("DistanceBetweenLenses")]
		public decimal DistanceBetweenLenses = 0.0M;
		[XmlElement("Circumference")]
		public decimal Circumference = 0.0M;
		[XmlElement("FrameA")]
		public decimal FrameA = 0.0M;
		[XmlElement("FrameB")]
		public decimal FrameB = 0.0M;
		[XmlElement("SideToSideZTilt")]
		public decimal SideToSideZTilt = 0.0M;
		[XmlElement("MaximumLensCurveBack")]
		public decimal MaximumLensCurveBack = 0.0M;
		[XmlElement("MaximumLensCurveFront")]
		public decimal MaximumLensCurveFront = 0.0M;
		[XmlElement("MinimumLensCurveBack")]
		public decimal MinimumLensCurveBack = 0.0M;
		[XmlElement("MinimumLensCurveFront")]
		public decimal MinimumLensCurveFront = 0.0M;
		[XmlElement("Shape")]
		public String Shape = "";
		[XmlElement("ShapeAngles")]
		public String ShapeAngles = "";
		[XmlElement("ZData")]
		public String ZData = "";
		[XmlElement("ZDataAngles")]
		public String ZDataAngles = "";
		[XmlElement("CribData")]
		public String CribData = "";
		[XmlElement("SurfaceThick")]
		public String SurfaceThick = "";
		[XmlElement("SurfaceThickness")]
		public String SurfaceThickness = "";
		[XmlElement("SurfaceThickAngles")]
		public String SurfaceThickAngles = "";
	}
}
