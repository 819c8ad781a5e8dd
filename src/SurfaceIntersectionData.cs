/*
 * Records a point's X, Y and Z with a tilt magnitude and orientation, all decimals starting at
 * zero; SurfaceData embeds three of these.
 */
using System.Xml.Serialization;

namespace galraVel
{
	[XmlRootAttribute("SurfaceIntersectionData")]
	public class SurfaceIntersectionData
	{
		[XmlElement("X")]
		public decimal X = 0.0M;
		[XmlElement("Y")]
		public decimal Y = 0.0M;
		[XmlElement("Z")]
		public decimal Z = 0.0M;
		[XmlElement("TiltMagnitude")]
		public decimal TiltMagnitude = 0.0M;
		[XmlElement("TiltOrientation")]
		public decimal TiltOrientation = 0.0M;
	}
}
