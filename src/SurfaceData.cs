/*
 * Describes a sampled surface for XML exchange: point counts and grid widths, three nested
 * intersection records and a height matrix of string rows, all mapped to child elements under a
 * SurfaceData root.
 */
using System;
using System.Xml.Serialization;

namespace galraVel
{
	[XmlRootAttribute("SurfaceData")]
	public class SurfaceData
	{
		public enum SurfaceSides : int
		{
			Unknown = -1,
			Front = 1,
			Back = 2,
		}

		[XmlElement("HorizontalPoints")]
		public int HorizontalPoints = 0;
		[XmlElement("HorizontalGridWidthInMM")]
		public decimal HorizontalGridWidthInMM;
		[XmlElement("VerticalPoints")]
		public int VerticalPoints = 0;
		[XmlElement("VerticalGridWidthInMM")]
		public decimal VerticalGridWidthInMM;
		[XmlElement("SurfaceSide")]
		public SurfaceSides SurfaceSide = SurfaceSides.Unknown;
		/// <summary>
		/// Each intersection record is created up front, so these fields are non-null on a new
		/// instance and their coordinates and tilt start at zero.
		/// </summary>
		[XmlElement("IntersectionDistanceReferencePointBack")]
		public SurfaceIntersectionData IntersectionDistanceReferencePointBack = new SurfaceIntersectionData();
		[XmlElement("IntersectionNearReferencePointBack")]
		public SurfaceIntersectionData IntersectionNearReferencePointBack = new SurfaceIntersectionData();
		[XmlElement("IntersectionPrismReferencePointBack")]
		public SurfaceIntersectionData IntersectionPrismReferencePointBack = new SurfaceIntersectionData();
		/// <summary>
		/// With XmlElement on an array, XmlSerializer writes one HeightMatrix element per
		/// HeightData with no wrapping element, and the empty starting array writes none.
		/// </summary>
		[XmlElement("HeightMatrix")]
		public HeightData[] HeightMatrix = new HeightData[0];
		[XmlElement("DZX")]
		public String DZX = "";
		[XmlElement("DZY")]
		public String DZY = "";
		[XmlElement("DZXY")]
		public String DZXY = "";
	}
}
