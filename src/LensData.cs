/*
 * Describes a lens blank and its options as a record that XmlSerializer maps field by field onto
 * child elements of a LensData root. Text fields start as empty strings and numbers at 0.0M, while
 * the enum fields either carry an explicit default or fall back to their zero member. Five nested
 * enums give the named values those fields can hold, and the member names are what appear in the
 * XML.
 */
using System;
using System.Xml.Serialization;

namespace galraVel
{
	[XmlRootAttribute("LensData")]
	public class LensData
	{
		public enum LensMaterialIDs : int
		{
			Unknown = -1,
			Undefined = 0,
		}

		public enum LensMaterialTypes : int
		{
			Unknown = -1,
			Undefined = 0,
			Plastic = 1,
			Polycarbonate = 2,
			Glass = 3,
			Pattern = 4,
			HiIndex = 5,
			Trivex = 6,
		}

		public enum LensPolars : int
		{
			Unknown = -1,
			NotPolarized = 0,
			Polarized = 1,
		}

		/// <summary>
		/// LensTypes has no member with value zero, which is why LensType is initialized to
		/// SingleVision; a value of 0 would have no name for XmlSerializer to write.
		/// </summary>
		public enum LensTypes : int
		{
			Unknown = -1,
			SingleVision = 1,
			Progressive = 2,
			FlatTop = 3,
			RoundSeg = 4,
			Executive = 5,
			Special = 6,
		}

		/// <summary>
		/// Unlike the other enums here, ReferenceMarkings has no Unknown member, so an unset
		/// ReferenceMarking reads as NotPresent.
		/// </summary>
		public enum ReferenceMarkings : int
		{
			NotPresent = 0,
			Present = 1,
		}

		[XmlElement("LensName")]
		public String LensName = "";
		[XmlElement("LensMaterialName")]
		public String LensMaterialName = "";
		[XmlElement("LensStyleName")]
		public String LensStyleName = "";
		[XmlElement("LensColor")]
		public String LensColor = "";
		[XmlElement("LensTint")]
		public String LensTint = "";
		[XmlElement("FactoryCoating")]
		public String FactoryCoating = "";
		[XmlElement("LensManufacturer")]
		public String LensManufacturer = "";
		[XmlElement("LensType")]
		public LensTypes LensType = LensTypes.SingleVision;
		/// <summary>
		/// LensMaterialID, LensMaterialType and LensPolar have no initializer, so they start at
		/// Undefined, Undefined and NotPolarized.
		/// </summary>
		[XmlElement("LensMaterialID")]
		public LensMaterialIDs LensMaterialID;
		[XmlElement("LensMaterialType")]
		public LensMaterialTypes LensMaterialType;
		[XmlElement("MaterialIndex")]
		public decimal MaterialIndex = 0.0M;
		[XmlElement("BlankDiameter")]
		public decimal BlankDiameter = 0.0M;
		[XmlElement("BlankFront")]
		public decimal BlankFront = 0.0M;
		[XmlElement("BlankFrontForPower")]
		public decimal BlankFrontForPower = 0.0M;
		[XmlElement("BlankFrontImplied")]
		public decimal BlankFrontImplied = 0.0M;
		[XmlElement("BlankBack")]
		public decimal BlankBack = 0.0M;
		[XmlElement("BlankCenterThickness")]
		public decimal BlankCenterThickness = 0.0M;
		[XmlElement("BlankEdgeThickness")]
		public decimal BlankEdgeThickness = 0.0M;
		[XmlElement("Abbe")]
		public decimal Abbe = 0.0M;
		[XmlElement("Weight")]
		public decimal Weight = 0.0M;
		[XmlElement("LensPolar")]
		public LensPolars LensPolar;
		[XmlElement("UpperAddPower")]
		public decimal UpperAddPower = 0.0M;
		[XmlElement("BackVertexDistance")]
		public decimal BackVertexDistance = 0.0M;
		[XmlElement("WearersPriorLensFrontCurve")]
		public decimal WearersPriorLensFrontCurve = 0.0M;
		[XmlElement("OPC")]
		public String OPC = "";
		[XmlElement("FrontWaferOPC")]
		public String FrontWaferOPC = "";
		[XmlElement("BackWaferOPC")]
		public String BackWaferOPC = "";
		[XmlElement("BaseCurveName")]
		public String BaseCurveName = "";
		[XmlElement("SegInset")]
		public decimal SegInset = 0.0M;
		[XmlElement("SegDown")]
		public decimal SegDown = 0.0M;
		[XmlElement("SegWidth")]
		public decimal SegWidth = 0.0M;
		[XmlElement("SegDepth")]
		public decimal SegDepth = 0.0M;
		/// <summary>
		/// LensTypeString and LensTypeStringLong are stored apart from LensType, and nothing here
		/// keeps them in step with the enum.
		/// </summary>
		[XmlElement("LensTypeString")]
		public String LensTypeString = "";
		[XmlElement("LensTypeStringLong")]
		public String LensTypeStringLong = "";
		[XmlElement("ReferenceMarking")]
		public ReferenceMarkings ReferenceMarking;
		[XmlElement("SagAtBlankDiameter")]
		public decimal SagAtBlankDiameter = 0.0M;
		[XmlElement("SagAtCribDiameter")]
		public decimal SagAtCribDiameter = 0.0M;
		[XmlElement("SagAtRingDiameter")]
		public decimal SagAtRingDiameter = 0.0M;
		[XmlElement("MarkingMask")]
		public String MarkingMask = "";
	}
}
