/*
 * Carries one set of generator settings and results as an XML-serializable record: five nested
 * enums type the mode fields, and the rest are decimals, one int and one string, all public fields
 * mapped to same-named elements under a GeneratorData root. XmlSerializer writes enums by member
 * name, so each member name is part of the XML format. Fields without an initializer take their
 * type's zero, and every enum here has a named member at zero.
 */
using System;
using System.Xml.Serialization;

namespace galraVel
{
	[XmlRootAttribute("GeneratorData")]
	public class GeneratorData
	{
		/// <summary>
		/// Unknown is -1 in each enum here, separate from the zero member that an uninitialized
		/// field gets, so CribbingType defaults to Uncut, not Unknown.
		/// </summary>
		public enum CribbingTypes : int
		{
			Unknown = -1,
			Uncut = 0,
			Disabled = 1,
			Oval = 2,
			Circular = 3,
		}

		/// <summary>
		/// Only Unknown and Undefined are named, so XmlSerializer cannot read a LapMaterial element
		/// holding any other name into this enum.
		/// </summary>
		public enum LapMaterials : int
		{
			Unknown = -1,
			Undefined = 0,
		}

		public enum LapProbeMethods : int
		{
			Unknown = -1,
			Default = 0,
			Normal = 1,
			ReTrue = 2,
			Off = 3,
		}

		public enum LensProbeMethods : int
		{
			Unknown = -1,
			Default = 0,
			TurnOff = 1,
			OffCenter = 2,
			OnCenter = 3,
			PreCut = 4,
		}

		public enum PreEdges : int
		{
			Unknown = -1,
			Disable = 0,
			Enable = 1,
		}

		/// <summary>
		/// These four enum fields have no initializer: a new instance holds Uncut, Default,
		/// Undefined and Default in that order, and those zero members are written if nothing sets
		/// them.
		/// </summary>
		[XmlElement("CribbingType")]
		public CribbingTypes CribbingType;
		[XmlElement("LensProbeMethod")]
		public LensProbeMethods LensProbeMethod;
		[XmlElement("LapMaterial")]
		public LapMaterials LapMaterial;
		[XmlElement("LapProbeMethod")]
		public LapProbeMethods LapProbeMethod;
		/// <summary>
		/// AvailBlankThickness has no initializer, but as a decimal it still starts at zero, the
		/// same as the fields set to 0.0M.
		/// </summary>
		[XmlElement("AvailBlankThickness")]
		public decimal AvailBlankThickness;
		[XmlElement("BlockType")]
		public int BlockType = 0;
		[XmlElement("Base")]
		public decimal Base = 0.0M;
		[XmlElement("BaseUnRounded")]
		public decimal BaseUnRounded = 0.0M;
		[XmlElement("Cross")]
		public decimal Cross = 0.0M;
		[XmlElement("CrossUnRounded")]
		public decimal CrossUnRounded = 0.0M;
		[XmlElement("ThicknessActual")]
		public decimal ThicknessActual = 0.0M;
		[XmlElement("ThicknessCompensation")]
		public decimal ThicknessCompensation = 0.0M;
		[XmlElement("ThicknessCompensated")]
		public decimal ThicknessCompensated = 0.0M;
		[XmlElement("Prism")]
		public decimal Prism = 0.0M;
		[XmlElement("PrismAxis")]
		public decimal PrismAxis = 0.0M;
		[XmlElement("CribbingDiameterHorizontal")]
		public decimal CribbingDiameterHorizontal = 0.0M;
		[XmlElement("CribbingDiameterVertical")]
		public decimal CribbingDiameterVertical = 0.0M;
		[XmlElement("HorizontalDecentration")]
		public decimal HorizontalDecentration = 0.0M;
		[XmlElement("VerticalDecentration")]
		public decimal VerticalDecentration = 0.0M;
		/// <summary>
		/// PreEdge starts at Disable, the zero member, not at Unknown.
		/// </summary>
		[XmlElement("PreEdge")]
		public PreEdges PreEdge;
		[XmlElement("ToolIndex")]
		public decimal ToolIndex = 0.0M;
		[XmlElement("PrismIndex")]
		public decimal PrismIndex = 0.0M;
		[XmlElement("BlockBaseCurve")]
		public decimal BlockBaseCurve = 0.0M;
		[XmlElement("BlockDiameter")]
		public decimal BlockDiameter = 0.0M;
		[XmlElement("LapBase")]
		public decimal LapBase = 0.0M;
		[XmlElement("LapBaseUnRounded")]
		public decimal LapBaseUnRounded = 0.0M;
		[XmlElement("LapCross")]
		public decimal LapCross = 0.0M;
        [XmlElement("LapCrossUnRounded")]
        public decimal LapCrossUnRounded = 0.0M;
        /// <summary>
        /// LapLocation starts as an empty string rather than null, so XmlSerializer writes an empty
        /// element for it instead of leaving it out.
        /// </summary>
        [XmlElement("LapLocation")]
		public String LapLocation = "";
		[XmlElement("PadThickness")]
		public decimal PadThickness = 0.0M;
		[XmlElement("BlankPrismAngle")]
		public decimal BlankPrismAngle = 0.0M;
		[XmlElement("BlankPrism")]
		public decimal BlankPrism = 0.0M;
		[XmlElement("CompensatedPrismAngle")]
		public decimal CompensatedPrismAngle = 0.0M;
		[XmlElement("CompensatedPrism")]
		public decimal CompensatedPrism = 0.0M;
		[XmlElement("EllipticalErrorCurveCompensation")]
		public decimal EllipticalErrorCurveCompensation = 0.0M;
		[XmlElement("FineOffAllowance")]
		public decimal FineOffAllowance = 0.0M;
		[XmlElement("FinishTouchThickness")]
		public decimal FinishTouchThickness = 0.0M;
		[XmlElement("ThicknessAtPrismReferencePoint")]
		public decimal ThicknessAtPrismReferencePoint = 0.0M;
		[XmlElement("BlockThicknessCompensation")]
		public decimal BlockThicknessCompensation = 0.0M;
		[XmlElement("PrismRingThicknessCompensation")]
		public decimal PrismRingThicknessCompensation = 0.0M;
		[XmlElement("FinalThicknessFromChuck")]
		public decimal FinalThicknessFromChuck = 0.0M;
		[XmlElement("LapBestFitToricAxisForDirectSurface")]
		public decimal LapBestFitToricAxisForDirectSurface = 0.0M;
		[XmlElement("PrismAxisAfterDecentration")]
		public decimal PrismAxisAfterDecentration = 0.0M;
		[XmlElement("PrismAfterDecentration")]
		public decimal PrismAfterDecentration = 0.0M;
	}
}
