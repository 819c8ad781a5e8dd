/*
 * Holds the data model that XmlSerializer reads and writes for one job. A Job root holds
 * communication settings, device information, account and frame data, and one SideData per side,
 * and each SideData nests further per-stage records. Every type is a plain container of public
 * fields. The strings in the XmlElement attributes, not the field names, fix the element names in
 * the document, so editing one of those strings changes the format. Field initializers act as
 * defaults, because the serializer creates each object through its parameterless constructor and
 * then sets only the elements it finds. Enum fields are written as member names, so renaming an
 * enum member also changes the XML.
 */
using System.Text;
using System.Xml.Serialization;


namespace galraVel
{
	/// <summary>
	/// Job: Root Element of the pelvedor Generic ASC -> XML data format
	///		Represents a job, meaning both right and left sides, of a product to be ordered/produced.
	///		Serializes to/from XML.
	/// </summary>
	[XmlRootAttribute("Job")]
	public class Job
	{
		/// <summary>
		/// XmlSerializer needs this public parameterless constructor to create a Job while reading.
		/// Every nested record then comes from the field initializers below, so a new Job starts
		/// with all of its sub-records already created.
		/// </summary>
		public Job()
		{
		}

		/// <summary>
		/// The underlying values are character codes, so a cast gives the letter back:
		/// (int)JobSides.Both is 66 and (char)JobSides.Right is 'R'. The serializer ignores these
		/// codes and writes the member name, such as Both.
		/// </summary>
		public enum JobSides : int
		{
			/// <summary>
			/// Unknown uses the code of 'N' here, while the other Unknown members in this file are
			/// -1.
			/// </summary>
			Unknown = (int)'N',
			Both = (int)'B',	//Do BOTH SIDES of the job
			Right = (int)'R',	//Do ONLY THE RIGHT SIDE of the job
			Left = (int)'L'		//Do ONLY THE LEFT SIDE of the job
		}

		/// <summary>
		/// Written as true or false. It starts false, so a job reads as unsuccessful until
		/// something sets it.
		/// </summary>
		[XmlElementAttribute("JobSuccess")]
		public bool JobSuccess = false;			//Job status successful

		[XmlElementAttribute("JobResponse")]
		public string JobResponse = "";			//Job status error messages

		/// <summary>
		/// Defaults to Both, so a document without a JobSide element asks for both sides.
		/// </summary>
		[XmlElementAttribute("JobSide")]
		public JobSides JobSide = JobSides.Both;	//Side(s) of the job to process

		[XmlElementAttribute("JobNumber")]
		public string JobNumber = "";			//Client Generated Job ID

		/// <summary>
		/// The field is named Com, but its element is ComCfg, and documents must use the element
		/// name.
		/// </summary>
		[XmlElementAttribute("ComCfg")]
		public ComCfg Com = new ComCfg();		//Communication settings instructions

		/// <summary>
		/// The element name OMA replaces the OMAData root name. A class's XmlRoot name applies only
		/// when that class is serialized as the top-level object.
		/// </summary>
		[XmlElementAttribute("OMA")]
		public OMAData OMA = new OMAData();		//OMA device information

		[XmlElementAttribute("General")]
		public GeneralData General = new GeneralData();		//Account information

		[XmlElementAttribute("Frame")]
		public FrameData Frame = new FrameData();		//Frame data

		/// <summary>
		/// Right and Left each get their own SideData instance, so a change to one side never
		/// reaches the other. Both sides are written out even when JobSide names only one of them.
		/// </summary>
		[XmlElementAttribute("Right")]
		public SideData Right = new SideData();	//Right side lens data

		[XmlElementAttribute("Left")]
		public SideData Left = new SideData();	//Left side lens data

		/// <summary>
		/// With XmlElement on an array, each item is written as its own ExtraInfo element directly
		/// inside Job, with no wrapping list element. The empty default writes none.
		/// </summary>
		[XmlElementAttribute("ExtraInfo")]
		public ExtraData[] ExtraInfo = new ExtraData[]{};	//General additional data objects

	}//class Job

	/// <summary>
	/// Represents a ComCfg element within a instruction file.
	///		Used to specify complete communication settings, both host-side and net-side.
	///		Serializes to/from XML.
	/// </summary>
	[XmlRootAttribute("ComCfg")]
	public class ComCfg
	{
		/// <summary>
		/// This parameterless constructor is needed by XmlSerializer. Port defaults come from the
		/// initializers below.
		/// </summary>
		public ComCfg()
		{
		}

		//Device Types are required by the matching Receiver
		public enum DeviceTypes : int
		{
			Unknown = -1,
			OMA = 0,
			StepOne = 1,
			StepTwo = 2,
			LensMaker150 = 3,
			LensMaker170 = 4,
			WecoTraceIorII = 5,
			FTX = 6
		}

		//Parity Types
		public enum Parities : int
		{
			Unknown = -1,
			None = 0,
			Even = 1,
			Odd = 2,
			Mark = 3,
			Space = 4
		}

		//Handshake Types
		public enum HandShakes : int
		{
			Unknown = -1,
			None = 0,
			RequestToSend = 1,
			RequestToSendXOnXOff = 2,
			XOnXOff = 3,
		}

		
		//StopBits Types
		public enum StopBits : int
		{
			Unknown = -1,
			Zero = 0,
			One = 1,
			Two = 2,
			OneAndAHalf = 3,
		}

		/// <summary>
		/// This field has no initializer, so a new ComCfg holds the zero member OMA rather than
		/// Unknown. The same holds for Parity and HandShake below, which both start at None. The
		/// element is named JobDeviceType, not DeviceType.
		/// </summary>
		[XmlElementAttribute("JobDeviceType")]
		public DeviceTypes DeviceType;						//JobDevice's type to communicate with

		[XmlElementAttribute("Parity")]
		public Parities Parity;						//Port settings: Parity

		[XmlElementAttribute("HandShake")]
		public HandShakes HandShake;							//Port settings: HandShake
		
		[XmlElementAttribute("DtrEnable")]
		public bool DtrEnable = false;									//Port settings: Data Terminal Ready

		[XmlElementAttribute("RtsEnable")]
		public bool RtsEnable = false;									//Port settings: Request To Send 
		
		/// <summary>
		/// Baud, DataBits and the two timeouts start at 9600, 8, 5000 and 5000. Nothing here checks
		/// their range, so any int read from the document is kept as it is.
		/// </summary>
		[XmlElementAttribute("Baud")]
		public int Baud = 9600;											//Port settings:Baud Rate

		/// <summary>
		/// The port name is kept as a string with the default "1". It is not parsed as a number
		/// here.
		/// </summary>
		[XmlElementAttribute("Port")]
		public string Port = "1";										//Port settings:Port Name

		[XmlElementAttribute("DataBits")]
		public int DataBits = 8;										//Port settings: DataBits

		[XmlElementAttribute("ReadTimeout")]
		public int ReadTimeout = 5000;									//Port settings: Receive Timeout

		[XmlElementAttribute("WriteTimeout")]
		public int WriteTimeout = 5000;								//Port settings: Transmit Timeout

		/// <summary>
		/// Starts at One rather than at the zero member, Zero.
		/// </summary>
		[XmlElementAttribute("StopBit")]
		public StopBits StopBit = StopBits.One;								//Port settings: Stop Bit

	}//class ComCfg

	/// <summary>
	/// Represents a OMAData element within a instruction file.
	///		Used to specify optical calculation machinery settings
	///		Serializes to/from XML.
	/// </summary>
	[XmlRootAttribute("OMAData")]
	public class OMAData
	{
		/// <summary>
		/// This parameterless constructor is needed by XmlSerializer. Every field starts from its
		/// initializer.
		/// </summary>
		public OMAData()
		{
		}

		[XmlElementAttribute("OMADeviceID")]
		public string OMADeviceID = "";	

		[XmlElementAttribute("OMAHostID")]
		public string OMAHostID = "";

		[XmlElementAttribute("OMAOperatorID")]
		public string OMAOperatorID = "";

		[XmlElementAttribute("OMAFields")]
		public string OMAFields = "";

		[XmlElementAttribute("OMADeviceType")]
		public string OMADeviceType = "";

		/// <summary>
		/// This is the only OMAData field with a non-empty default, so a document without
		/// OMAVersion leaves it at "3.06".
		/// </summary>
		[XmlElementAttribute("OMAVersion")]
		public string OMAVersion = "3.06";

		[XmlElementAttribute("OMAVendor")]
		public string OMAVendor = "";

		[XmlElementAttribute("OMAModel")]
		public string OMAModel = "";

		[XmlElementAttribute("OMAModelName")]
		public string OMAModelName = "";

		[XmlElementAttribute("OMASerialNumber")]
		public string OMASerialNumber = "";

		[XmlElementAttribute("OMAMachineID")]
		public string OMAMachineID = "";

		[XmlElementAttribute("OMATracerFormat")]
		public string OMATracerFormat = "";
		
		[XmlElementAttribute("OMAZDataFormat")]
		public string OMAZDataFormat = "";
		
		[XmlElementAttribute("OMACribFormat")]
		public string OMACribFormat = "";
		
		[XmlElementAttribute("OMASurfaceThickFormat")]
		public string OMASurfaceThickFormat = "";
		
		[XmlElementAttribute("OMADrlFormat")]
		public string OMADrlFormat = "";

		[XmlElementAttribute("OMASupportTracerFormats")]
		public string OMASupportTracerFormats = "";

		[XmlElementAttribute("OMASupportZDataFormats")]
		public string OMASupportZDataFormats = "";

		[XmlElementAttribute("OMASupportCribFormats")]
		public string OMASupportCribFormats = "";

		[XmlElementAttribute("OMASupportSurfaceThickFormats")]
		public string OMASupportSurfaceThickFormats = "";

		[XmlElementAttribute("OMASupportDrlFormats")]
		public string OMASupportDrlFormats = "";

		/// <summary>
		/// Like every other OMAData field, this is plain text that nothing in this class parses.
		/// </summary>
		[XmlElementAttribute("OMAOriginalData")]
		public string OMAOriginalData = "";

	}//class OMAData


	/// <summary>
	/// Holds account, wearer and process settings shared by both sides of a job. It appears under
	/// Job as the General element, not as GeneralData.
	/// </summary>
	[XmlRootAttribute("GeneralData")]
	public class GeneralData
	{
		public GeneralData()
		{
		}
		//Coating Process Types
		public enum CoatingProcesses : int
		{
			/// <summary>
			/// Only Unknown and None are defined. The CoatingProcess field has no initializer, so
			/// it starts at None.
			/// </summary>
			Unknown = -1,
			None = 0,
		}

		//Azimuth Encoder Pressure Types
		public enum EdgerWheelPressures : int
		{
			/// <summary>
			/// Unknown is -1, so the EdgerWheelPressure field, which has no initializer, starts at
			/// Undefined (0) rather than Unknown.
			/// </summary>
			Unknown = -1,
			Undefined = 0,
			VeryFragile = 1,
			SoftPressure = 2,
			MediumPressure = 3,
			HardPressure = 4,
		}
		
		//Gradient Types
		public enum GradientTypes : int
		{
			/// <summary>
			/// There is no Unknown member, and 0 is SolidOrNone, which is where the GradientType
			/// field starts.
			/// </summary>
			SolidOrNone = 0,
			Gradient = 1,
		}
		
		//Engraving Surface Types
		public enum EngravingSurfaces : int
		{
			/// <summary>
			/// Front, Back and None use the codes of 'F', 'B' and 'N', while Unknown stays -1. The
			/// EngravingSurface field below starts at None.
			/// </summary>
			Unknown = -1,
			Front = (int)'F',
			Back = (int)'B',
			None = (int)'N',
		}

		//EdgeType Types
		public enum EdgeTypes : int
		{
			/// <summary>
			/// No member has the value 0, so the EdgeType field relies on its Bevel initializer to
			/// hold a named value. XmlSerializer cannot write an enum value that matches no member.
			/// </summary>
			Uncut = -1,
			Bevel = 1,
			Rimless = 2,
			Groove = 3,
			MiniBevel = 4,
		}


		//TracingNomal Types
		public enum TracingNormals : int
		{
			Unknown = -1,
			NormalizedForTilt = 0,
			TiltedLaterallyByZTilt = 1,
			RawUseZData = 2,
			Flattened = 3,
		}

		//PatientVision Types
		public enum PatientVisions : int
		{
			Unknown = -1,
			Biocular = 0,
			Monocular = 1,
		}

		//ARCoating Types
		public enum ARCoatings : int
		{
			Unknown = -1,
			NoAR = 0,
			AR = 1,
		}

		//EngravingLocation Types
		public enum EngravingLocations : int
		{
			Unknown = -1,
			None = 0,
			Front = 1,
			Back = 2,
		}

		//InsepectionType Types
		public enum InsepectionTypes : int
		{
			/// <summary>
			/// This enum also has no member with the value 0, so the InsepectionType field is
			/// initialized to Unknown.
			/// </summary>
			Unknown = -1,
			FocimeterUses4Point = 1,
			FocimeterUsesEllipse = 2,
		}

		[XmlElementAttribute("AccountNumber")]
		public string AccountNumber = "";
		
		[XmlElementAttribute("AppliedCoating")]
		public string AppliedCoating = "";

		/// <summary>
		/// These three fields have no initializer and start at their zero members: None, Undefined
		/// and SolidOrNone.
		/// </summary>
		[XmlElementAttribute("CoatingProcess")]
		public CoatingProcesses CoatingProcess;

		[XmlElementAttribute("EdgerWheelPressure")]
		public EdgerWheelPressures EdgerWheelPressure;

		[XmlElementAttribute("GradientType")]
		public GradientTypes GradientType;

		[XmlElementAttribute("LabIdentifier")]
		public string LabIdentifier = "";
		
		[XmlElementAttribute("RXNumber")]
		public string RXNumber = "";

		[XmlElementAttribute("AuthenticationToken")]
		public string AuthenticationToken = "";
		
		[XmlElementAttribute("WearersName")]
		public string WearersName = "";
		
		/// <summary>
		/// Value-type fields are always written, so WearersAge and WearersHeightInMeters appear as
		/// 0 in the output even when never set. A fractional age in a document fails to read into
		/// this int.
		/// </summary>
		[XmlElementAttribute("WearersAge")]
		public int WearersAge = 0;

		[XmlElementAttribute("WearersHeightInMeters")]
		public decimal WearersHeightInMeters = (decimal)0.0;
		
		[XmlElementAttribute("WearersLifeStyleOrHobby")]
		public string WearersLifeStyleOrHobby = "";
		
		[XmlElementAttribute("WearersPriorLensBrandOrType")]
		public string WearersPriorLensBrandOrType = "";

		[XmlElementAttribute("EngravingSurface")]
		public EngravingSurfaces EngravingSurface = EngravingSurfaces.None;

		[XmlElementAttribute("EdgeType")]
		public EdgeTypes EdgeType = EdgeTypes.Bevel;
		
		[XmlElementAttribute("TracingNormal")]
		public TracingNormals TracingNormal = TracingNormals.Unknown;

		[XmlElementAttribute("ToleranceTable")]
		public int ToleranceTable = 0;

		[XmlElementAttribute("PatientVision")]
		public PatientVisions PatientVision = PatientVisions.Unknown;

		/// <summary>
		/// Time is kept as free text. Nothing here parses or formats it.
		/// </summary>
		[XmlElementAttribute("Time")]
		public string Time = "";

		[XmlElementAttribute("ARCoating")]
		public ARCoatings ARCoating = ARCoatings.Unknown;

		/// <summary>
		/// Element names such as ToleranceProceedure and InsepectionType must match documents
		/// exactly as spelled here.
		/// </summary>
		[XmlElementAttribute("ToleranceProceedure")]
		public string ToleranceProceedure = "";

		[XmlElementAttribute("FittingInstrumentMap")]
		public string FittingInstrumentMap = "";

		[XmlElementAttribute("EngravingLocation")]
		public EngravingLocations EngravingLocation = EngravingLocations.Unknown;

		[XmlElementAttribute("InsepectionType")]
		public InsepectionTypes InsepectionType = InsepectionTypes.Unknown;
	}//class GeneralData

	/// <summary>
	/// Represents a frame element within a job file.
	///	</summary>
	[XmlRootAttribute("FrameData")]
	public class FrameData
	{
		/// <summary>
		/// This parameterless constructor is needed by XmlSerializer. Every field starts from its
		/// initializer.
		/// </summary>
		public FrameData()
		{
		}

		public enum FrameTypes : int
		{
			Unknown = -1,
			Undefined = 0,
			Plastic = 1,
			Metal = 2,
			Rimless = 3,
			Optyl = 4,
		}

		[XmlElementAttribute("FrameColor")]
		public string FrameColor = "";
		
		[XmlElementAttribute("FrameMaterial")]
		public string FrameMaterial = "";

		/// <summary>
		/// EyeSize and TempleLength are whole numbers while Bridge is decimal, so a fractional
		/// EyeSize in a document fails to read.
		/// </summary>
		[XmlElementAttribute("EyeSize")]
		public int EyeSize = 0;

		/// <summary>
		/// The literal 0 converts implicitly to FrameTypes and selects Undefined, not Unknown (-1).
		/// </summary>
		[XmlElementAttribute("FrameType")]
		public FrameTypes FrameType = 0;

		[XmlElementAttribute("TempleLength")]
		public int TempleLength = 0;

		[XmlElementAttribute("Bridge")]
		public decimal Bridge = (decimal)0.0;

		[XmlElementAttribute("FrameManufacturer")]
		public string FrameManufacturer = "";

		[XmlElementAttribute("FrameName")]
		public string FrameName = "";

		[XmlElementAttribute("FrameUPC")]
		public string FrameUPC = "";

		[XmlElementAttribute("TempleType")]
		public string TempleType = "";
		
	}//class FrameData

	/// <summary>
	/// Holds a name and value pair of free text. The root name ExtraInfo matches the element name
	/// Job uses for its array, so one item reads the same on its own or nested.
	/// </summary>
	[XmlRootAttribute("ExtraInfo")]
	public class ExtraData
	{
		public ExtraData()
		{
		}

		[XmlElementAttribute("ExtraInfoName")]
		public string ExtraInfoName = "";
		
		[XmlElementAttribute("ExtraInfoData")]
		public string ExtraInfoData = "";

	}//ExtraData

	/// <summary>
	/// Represents a Side data within a instruction file.
	/// </summary>
	[XmlRootAttribute("SideData")]
	public class SideData
	{
		/// <summary>
		/// Each nested record is created through the initializers below, so every side starts with
		/// its own full set of empty records.
		/// </summary>
		public SideData()
		{
		}

		[XmlElementAttribute("Speed")]
		public int Speed = 0;		//Speed of the lens process in an alternate speed unit

		[XmlElementAttribute("Prescription")]
		public PrescriptionData Prescription = new PrescriptionData() ;	//Prescription data for the job

		[XmlElementAttribute("Lens")]
		public LensData Lens = new LensData(); //Lens data

		[XmlElementAttribute("SurfaceBlocker")]
		public SurfaceBlockerData SurfaceBlocker = new SurfaceBlockerData(); //SurfaceBlocker data

		[XmlElementAttribute("Generator")]
		public GeneratorData Generator = new GeneratorData();	//Generator data/instructions

		[XmlElementAttribute("FinishBlocker")]
		public FinishBlockerData FinishBlocker = new FinishBlockerData(); //FinishBlocker data

		[XmlElementAttribute("Edger")]
		public EdgerData Edger = new EdgerData(); //Edger data

		[XmlElementAttribute("Engraver")]
		public EngraverData Engraver = new EngraverData(); //Engraver data

		[XmlElementAttribute("Inspection")]
		public InspectionData Inspection = new InspectionData(); //Inspection data

		/// <summary>
		/// As with Job.ExtraInfo, each drill item is written as a separate Drill element inside the
		/// side, with no wrapper. The empty default writes none.
		/// </summary>
		[XmlElementAttribute("Drill")]
		public DrillData[] Drill = new DrillData[]{};

		[XmlElementAttribute("Tracer")]
		public TracerData Tracer = new TracerData(); //Tracer data

		[XmlElementAttribute("Surface")]
		public SurfaceData Surface = new SurfaceData(); //Surface data

	}//class SideData

	/// <summary>
	/// Represents a generic PrescriptionData element within a instruction file.
	/// </summary>
	[XmlRootAttribute("PrescriptionData")]
	public class PrescriptionData
	{
		/// <summary>
		/// Every numeric field here is decimal and starts at 0, so a missing element reads as 0.
		/// Decimal keeps values like 0.25 exact.
		/// </summary>
		public PrescriptionData()
		{
		}

		public enum PrismThinnings : int
		{
			Unknown = -1,
			NotAllowed = 0,
			Allowed = 1,
		};

		[XmlElementAttribute("AddPower")]
		public decimal AddPower = (decimal)0.0;
		
		/// <summary>
		/// Axis values are plain decimals, and nothing here limits their range.
		/// </summary>
		[XmlElementAttribute("CylinderAxis")]
		public decimal CylinderAxis = (decimal)0.0;

		[XmlElementAttribute("CenterThickness")]
		public decimal CenterThickness = (decimal)0.0;

		[XmlElementAttribute("CylinderPower")]
		public decimal CylinderPower = (decimal)0.0;

		[XmlElementAttribute("FarInterpupillaryDistance")]
		public decimal FarInterpupillaryDistance = (decimal)0.0;

		[XmlElementAttribute("NearInterpupillaryDistance")]
		public decimal NearInterpupillaryDistance = (decimal)0.0;
		
		[XmlElementAttribute("FarWorkingDistance")]
		public decimal FarWorkingDistance = (decimal)0.0;

		[XmlElementAttribute("NearObjectDistance")]
		public decimal NearObjectDistance = (decimal)0.0;

		[XmlElementAttribute("NearWorkingDistance")]
		public decimal NearWorkingDistance = (decimal)0.0;
		
		[XmlElementAttribute("PrismAxis")]
		public decimal PrismAxis = (decimal)0.0;

		[XmlElementAttribute("Prism")]
		public decimal Prism = (decimal)0.0;

		[XmlElementAttribute("SegHeight")]
		public decimal SegHeight = (decimal)0.0;
		
		[XmlElementAttribute("FromLayoutToPrismIn")]
		public decimal FromLayoutToPrismIn = (decimal)0.0;
		
		[XmlElementAttribute("FromLayoutToPrismUp")]
		public decimal FromLayoutToPrismUp = (decimal)0.0;
		
		[XmlElementAttribute("SpherePower")]
		public decimal SpherePower = (decimal)0.0;
		
		[XmlElementAttribute("MinimumBlankDiameter")]
		public decimal MinimumBlankDiameter = (decimal)0.0;

		[XmlElementAttribute("MinimumCenterThickness")]
		public decimal MinimumCenterThickness = (decimal)0.0;

		[XmlElementAttribute("MinimumEdgeThickness")]
		public decimal MinimumEdgeThickness = (decimal)0.0;
		
		[XmlElementAttribute("MinimumEdgeAtCrib")]
		public decimal MinimumEdgeAtCrib = (decimal)0.0;

		[XmlElementAttribute("PantoscopicAngle")]
		public decimal PantoscopicAngle = (decimal)0.0;

		[XmlElementAttribute("PrismIndex")]
		public decimal PrismIndex = (decimal)0.0;

		/// <summary>
		/// Starts at Allowed (1), so a document without a PrismThinning element allows it rather
		/// than reading as Unknown.
		/// </summary>
		[XmlElementAttribute("PrismThinning")]
		public PrismThinnings PrismThinning = PrismThinnings.Allowed;

		[XmlElementAttribute("SlabOffPrism")]
		public decimal SlabOffPrism = (decimal)0.0;

		[XmlElementAttribute("SlabOffLineHeight")]
		public decimal SlabOffLineHeight = (decimal)0.0;
		
		[XmlElementAttribute("SlabOffDrop")]
		public decimal SlabOffDrop = (decimal)0.0;

		[XmlElementAttribute("ThickestEdgeAngle")]
		public decimal ThickestEdgeAngle = (decimal)0.0;
		
		[XmlElementAttribute("ThickestEdgeThickness")]
		public decimal ThickestEdgeThickness = (decimal)0.0;

		[XmlElementAttribute("ThickestEdgeDistanceFromFrameCenter")]
		public decimal ThickestEdgeDistanceFromFrameCenter = (decimal)0.0;

		[XmlElementAttribute("ThinnestEdgeAngle")]
		public decimal ThinnestEdgeAngle = (decimal)0.0;

		[XmlElementAttribute("ThinnestEdgeThickness")]
		public decimal ThinnestEdgeThickness = (decimal)0.0;
		
		[XmlElementAttribute("ThinnestEdgeDistanceFromFrameCenter")]
		public decimal ThinnestEdgeDistanceFromFrameCenter = (decimal)0.0;

		[XmlElementAttribute("DeltaSpherePower")]
		public decimal DeltaSpherePower = (decimal)0.0;		
		
		[XmlElementAttribute("DeltaCylinderPower")]
		public decimal DeltaCylinderPower = (decimal)0.0;
		
		[XmlElementAttribute("DeltaCylinderAxis")]
		public decimal DeltaCylinderAxis = (decimal)0.0;

		[XmlElementAttribute("DeltaCylinderPrism")]
		public decimal DeltaCylinderPrism = (decimal)0.0;
		
		[XmlElementAttribute("DeltaCylinderPrismAxis")]
		public decimal DeltaCylinderPrismAxis = (decimal)0.0;

		[XmlElementAttribute("SpherePowerAtDistanceReferencePoint")]
		public decimal SpherePowerAtDistanceReferencePoint = (decimal)0.0;		
		
		[XmlElementAttribute("CylinderPowerAtDistanceReferencePoint")]
		public decimal CylinderPowerAtDistanceReferencePoint = (decimal)0.0;
		
		[XmlElementAttribute("CylinderAxisAtDistanceReferencePoint")]
		public decimal CylinderAxisAtDistanceReferencePoint = (decimal)0.0;

		[XmlElementAttribute("SpherePowerAtNearReferencePoint")]
		public decimal SpherePowerAtNearReferencePoint = (decimal)0.0;		
		
		[XmlElementAttribute("CylinderPowerAtNearReferencePoint")]
		public decimal CylinderPowerAtNearReferencePoint = (decimal)0.0;
		
		[XmlElementAttribute("CylinderAxisAtNearReferencePoint")]
		public decimal CylinderAxisAtNearReferencePoint = (decimal)0.0;

		/// <summary>
		/// These axis and amount fields are separate from the PrismThinning switch, and nothing in
		/// this class links them to it.
		/// </summary>
		[XmlElementAttribute("PrismThinningAxis")]
		public decimal PrismThinningAxis = (decimal)0.0;

		[XmlElementAttribute("PrismThinningAmount")]
		public decimal PrismThinningAmount = (decimal)0.0;	

		[XmlElementAttribute("PrismThinningAxisAdditional")]
		public decimal PrismThinningAxisAdditional = (decimal)0.0;

		[XmlElementAttribute("PrismThinningAmountAdditional")]
		public decimal PrismThinningAmountAdditional = (decimal)0.0;		

		[XmlElementAttribute("SpherePowerAtLayoutReferencePoint")]
		public decimal SpherePowerAtLayoutReferencePoint = (decimal)0.0;		
		
		[XmlElementAttribute("CylinderPowerAtLayoutReferencePoint")]
		public decimal CylinderPowerAtLayoutReferencePoint = (decimal)0.0;
		
		[XmlElementAttribute("CylinderAxisAtLayoutReferencePoint")]
		public decimal CylinderAxisAtLayoutReferencePoint = (decimal)0.0;

		/// <summary>
		/// The minimum and maximum are independent fields. Nothing here checks that the minimum is
		/// not above the maximum.
		/// </summary>
		[XmlElementAttribute("GradientTransmissionMinimum")]
		public decimal GradientTransmissionMinimum = (decimal)0.0;

		[XmlElementAttribute("GradientTransmissionMaximum")]
		public decimal GradientTransmissionMaximum = (decimal)0.0;

	}//class PrescriptionData
}//namespace galraVel
