/*
 * Holds a flat record of decimal measurements that XmlSerializer reads and writes as child
 * elements of a FinishBlockerData root, one element per public field, with no behaviour of its
 * own. Every field starts at 0.0M, so a document that omits an element leaves that value at zero
 * rather than failing, and a caller cannot tell a missing element from an explicit zero.
 */
using System.Xml.Serialization;

namespace galraVel
{
	[XmlRootAttribute("FinishBlockerData")]
	public class FinishBlockerData
	{
		/// <summary>
		/// Element names are given as explicit strings, so renaming a field leaves the XML
		/// unchanged, but editing a string breaks reading of XML already written with the old name.
		/// </summary>
		[XmlElement("LenticularDiameter")]
		public decimal LenticularDiameter = 0.0M;
		[XmlElement("SegInsetFromBlockCenter")]
		public decimal SegInsetFromBlockCenter = 0.0M;
		[XmlElement("SegDownFromBlockCenter")]
		public decimal SegDownFromBlockCenter = 0.0M;
		[XmlElement("SegDownFromFrameCenter")]
		public decimal SegDownFromFrameCenter = 0.0M;
		[XmlElement("OCInFromBlockCenter")]
		public decimal OCInFromBlockCenter = 0.0M;
		[XmlElement("OCDownFromBlockCenter")]
		public decimal OCDownFromBlockCenter = 0.0M;
		[XmlElement("OCDownAlt_BelowOpticalCenter")]
		public decimal OCDownAlt_BelowOpticalCenter = 0.0M;
		[XmlElement("OCHeightFromFrameCenter")]
		public decimal OCHeightFromFrameCenter = 0.0M;
		[XmlElement("OCHeightFromFrameBottom")]
		public decimal OCHeightFromFrameBottom = 0.0M;
		[XmlElement("OCDownFromFrameCenter")]
		public decimal OCDownFromFrameCenter = 0.0M;
		[XmlElement("PatternDecentrationA")]
		public decimal PatternDecentrationA = 0.0M;
		[XmlElement("PatternDecentrationB")]
		public decimal PatternDecentrationB = 0.0M;
		[XmlElement("DimensionToleranceA")]
		public decimal DimensionToleranceA = 0.0M;
		[XmlElement("DimensionToleranceB")]
		public decimal DimensionToleranceB = 0.0M;
		/// <summary>
		/// The FinishBlockTo and FrameCenterTo fields come in In and Up pairs by name; nothing in
		/// the class ties the two halves together, so each is read or written on its own.
		/// </summary>
		[XmlElement("FinishBlockToFrameCenterIn")]
		public decimal FinishBlockToFrameCenterIn = 0.0M;
		[XmlElement("FinishBlockToFrameCenterUp")]
		public decimal FinishBlockToFrameCenterUp = 0.0M;
		[XmlElement("FinishBlockToPrismReferencePointIn")]
		public decimal FinishBlockToPrismReferencePointIn = 0.0M;
		[XmlElement("FinishBlockToPrismReferencePointUp")]
		public decimal FinishBlockToPrismReferencePointUp = 0.0M;
		[XmlElement("FinishBlockToLayoutReferencePointIn")]
		public decimal FinishBlockToLayoutReferencePointIn = 0.0M;
		[XmlElement("FinishBlockToLayoutReferencePointUp")]
		public decimal FinishBlockToLayoutReferencePointUp = 0.0M;
		[XmlElement("FrameCenterToPrismReferencePointIn")]
		public decimal FrameCenterToPrismReferencePointIn = 0.0M;
		[XmlElement("FrameCenterToPrismReferencePointUp")]
		public decimal FrameCenterToPrismReferencePointUp = 0.0M;
		[XmlElement("FrameCenterToLayoutReferencePointIn")]
		public decimal FrameCenterToLayoutReferencePointIn = 0.0M;
		[XmlElement("FrameCenterToLayoutReferencePointUp")]
		public decimal FrameCenterToLayoutReferencePointUp = 0.0M;
	}
}
