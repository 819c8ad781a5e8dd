/*
 * Holds surface-blocking offsets and prism settings as an XML-serializable record under a
 * SurfaceBlockerData root, with each public field written as a same-named child element. Most
 * fields are decimals starting at 0.0M, but the two enum fields start at explicit non-zero
 * members, so a fresh instance is not all zeros.
 */
using System.Xml.Serialization;

namespace galraVel
{
	[XmlRootAttribute("SurfaceBlockerData")]
	public class SurfaceBlockerData
	{
		/// <summary>
		/// The values skip 2: XmlSerializer writes names, so only names matter in XML, but casting
		/// the int 2 to this enum yields a value with no name that XmlSerializer cannot write.
		/// </summary>
		public enum GerberBlocks : int
		{
			Unknown = -1,
			GerberBlocksNotUsed = 0,
			GerberBlocksUsed = 1,
			DontUse = 3,
		}

		public enum PrismBlocks : int
		{
			Unknown = -1,
			Allowed = 0,
			NotAllowed = 1,
		}

		[XmlElement("PrismAngle")]
		public decimal PrismAngle = 0.0M;
		[XmlElement("EdgingDecentrationA")]
		public decimal EdgingDecentrationA = 0.0M;
		[XmlElement("EdgingDecentrationB")]
		public decimal EdgingDecentrationB = 0.0M;
		[XmlElement("EffectiveDiameter")]
		public decimal EffectiveDiameter = 0.0M;
		[XmlElement("EffectiveDiameterAxis")]
		public decimal EffectiveDiameterAxis = 0.0M;
		/// <summary>
		/// GerberBlock defaults to DontUse, value 3, not to the zero member GerberBlocksNotUsed.
		/// </summary>
		[XmlElement("GerberBlock")]
		public GerberBlocks GerberBlock = GerberBlocks.DontUse;
		[XmlElement("LenticularDiameter")]
		public decimal LenticularDiameter = 0.0M;
		[XmlElement("BlankGeoCenterToOpticalCenterIn")]
		public decimal BlankGeoCenterToOpticalCenterIn = 0.0M;
		[XmlElement("BlankGeoCenterToOpticalCenterUp")]
		public decimal BlankGeoCenterToOpticalCenterUp = 0.0M;
		[XmlElement("BlockedPrismAxis")]
		public decimal BlockedPrismAxis = 0.0M;
		[XmlElement("BlockedPrism")]
		public decimal BlockedPrism = 0.0M;
		/// <summary>
		/// PrismBlock defaults to NotAllowed and stays so unless a document or caller sets Allowed,
		/// which is the zero member.
		/// </summary>
		[XmlElement("PrismBlock")]
		public PrismBlocks PrismBlock = PrismBlocks.NotAllowed;
		[XmlElement("PrismRingDiameter")]
		public decimal PrismRingDiameter = 0.0M;
		[XmlElement("PrismRingHeight")]
		public decimal PrismRingHeight = 0.0M;
		[XmlElement("SurfaceBlockToBlankCenterIn")]
		public decimal SurfaceBlockToBlankCenterIn = 0.0M;
		[XmlElement("SurfaceBlockToBlankCenterUp")]
		public decimal SurfaceBlockToBlankCenterUp = 0.0M;
		[XmlElement("SurfaceBlockToFrameCenterIn")]
		public decimal SurfaceBlockToFrameCenterIn = 0.0M;
		[XmlElement("SurfaceBlockToFrameCenterUp")]
		public decimal SurfaceBlockToFrameCenterUp = 0.0M;
		[XmlElement("SurfaceBlockToPrismReferenceIn")]
		public decimal SurfaceBlockToPrismReferenceIn = 0.0M;
		[XmlElement("SurfaceBlockToPrismReferenceUp")]
		public decimal SurfaceBlockToPrismReferenceUp = 0.0M;
		[XmlElement("SurfaceBlockToLayoutReferenceIn")]
		public decimal SurfaceBlockToLayoutReferenceIn = 0.0M;
		[XmlElement("SurfaceBlockToLayoutReferenceUp")]
		public decimal SurfaceBlockToLayoutReferenceUp = 0.0M;
		[XmlElement("LayoutReferenceToPrismReferenceIn")]
		public decimal LayoutReferenceToPrismReferenceIn = 0.0M;
		[XmlElement("LayoutReferenceToPrismReferenceUp")]
		public decimal LayoutReferenceToPrismReferenceUp = 0.0M;
		[XmlElement("SurfaceMatrixToPrismReferenceIn")]
		public decimal SurfaceMatrixToPrismReferenceIn = 0.0M;
		[XmlElement("SurfaceMatrixToPrismReferenceUp")]
		public decimal SurfaceMatrixToPrismReferenceUp = 0.0M;
	}
}
