/*
 * Answers job requests from a lens maker on a serial port, and holds the OMA device tables and the
 * string helpers that read "right;left" values. LensMakerReceiveData collects bytes between STX
 * and ETX in a buffer kept in fields across calls. It turns each finished packet into a
 * Lensmaker_JobPacket and asks the needJobHandler delegate for the job. It then writes back either
 * a fixed-layout response built by FillOutLensMaker or a single NAK byte. OMAReset rebuilds the
 * per-slot buffer lists (OMAAddBuffers appends one slot) and the tables keyed by three-letter
 * device codes, while the remaining helpers split side values, strip quotes and map drill location
 * codes to and from DrillData.FeatureLocations.
 */
using System;
using System.Text;
using System.Collections;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.IO.Ports;//must add reference

namespace galraVel
{
	public partial class galraVel
	{

		private Lensmaker_Response FillOutLensMaker(Job j, bool ver170)
		{
			// The STX and ETX framing bytes go into the first and last fields of the response
			// struct.
			byte stx = 0x02; //stx
			byte etx = 0x03; //etx
			// Every byte of the response starts as this fill byte, so any field not set below is
			// sent as fill, for example all of eye2 on a single-eye job.
			byte blank = 0x16; //PA character in most fields

			// The buffer is exactly the marshalled size of Lensmaker_Response, so RawDeserialize
			// maps it field for field and every field, fixed char arrays included, comes out
			// holding the fill byte.
			byte[] b = new byte[Marshal.SizeOf(typeof(Lensmaker_Response))];
			for (int i=0; i<b.Length; i++)
			{
				b[i] = blank;
			}
			Lensmaker_Response lm = (Lensmaker_Response)RawDeserialize(b, typeof(Lensmaker_Response));
			lm.stx = stx;
			lm.etx = etx;

			// One flag byte per side, with a fallback byte for any JobSides value other than Both,
			// Right or Left.
			if (j.JobSide == Job.JobSides.Both)
			{
				lm.header.eyeflag = 0x42;
			}
			else if (j.JobSide == Job.JobSides.Right)
			{
				lm.header.eyeflag = 0x52;
			}
			else if (j.JobSide == Job.JobSides.Left)
			{
				lm.header.eyeflag = 0x4C;
			}
			else
			{
				lm.header.eyeflag = 0x3F;
			}

			// The version text depends only on the caller's flag and is padded to the VER field
			// format by mypad.
			if (ver170)
			{
				lm.header.version = mypad("01.70",MyPadEnum.VER);
			}
			else
			{
				lm.header.version = mypad("01.50",MyPadEnum.VER);
			}

			lm.header.job = mypad(j.JobNumber,MyPadEnum.XXXXXXXXXX);

			// A Left job puts left data in eye1, so eye1 always holds the first eye sent. Right,
			// Both and any other side value put right data in eye1 instead.
			if (j.JobSide == Job.JobSides.Left)
			{
				lm.eye1.lens_base = mypad(j.Left.Generator.Base.ToString(),MyPadEnum.PXX_XX);
				lm.eye1.lens_cross = mypad(j.Left.Generator.Cross.ToString(),MyPadEnum.PXX_XX);
				lm.eye1.gt_actual = mypad(j.Left.Generator.ThicknessActual.ToString(),MyPadEnum.PXX_XX);
				lm.eye1.gt_compen = mypad(j.Left.Generator.ThicknessCompensated.ToString(),MyPadEnum.PXX_XX);
				lm.eye1.prism = mypad(j.Left.Generator.Prism.ToString(),MyPadEnum.PXX_XX);
				lm.eye1.prism_axis = mypad(j.Left.Generator.PrismAxis.ToString(),MyPadEnum.PXXX);
				lm.eye1.cylinder_axis = mypad(j.Left.Prescription.CylinderAxis.ToString(),MyPadEnum.PXXX);
				lm.eye1.cribbing_diam = mypad(j.Left.Generator.CribbingDiameterHorizontal.ToString(),MyPadEnum.XX_X);
				lm.eye1.horiz_decentration = mypad(j.Left.Generator.HorizontalDecentration.ToString(),MyPadEnum.PXX_XX);
				lm.eye1.vert_decentration = mypad(j.Left.Generator.VerticalDecentration.ToString(),MyPadEnum.PXX_XX);
				lm.eye1.blank_front = mypad(j.Left.Lens.BlankFront.ToString(),MyPadEnum.PXX_XX);
				lm.eye1.blank_back = mypad(j.Left.Lens.BlankBack.ToString(),MyPadEnum.PXX_XX);
				lm.eye1.blank_diam = mypad(j.Left.Lens.BlankDiameter.ToString(),MyPadEnum.XX_X);
				lm.eye1.blank_edge_thickness = mypad(j.Left.Lens.BlankEdgeThickness.ToString(),MyPadEnum.PXX_XX);
				lm.eye1.material_index = mypad(j.Left.Lens.MaterialIndex.ToString(),MyPadEnum.PX_XXX);
				lm.eye1.tool_index = mypad(j.Left.Generator.ToolIndex.ToString(),MyPadEnum.PX_XXX);
				lm.eye1.prism_index = mypad(j.Left.Generator.PrismIndex.ToString(),MyPadEnum.PX_XXX);
				lm.eye1.block_base_curve = mypad(j.Left.Generator.BlockBaseCurve.ToString(),MyPadEnum.PXX_XX);
				lm.eye1.block_diam = mypad(j.Left.Generator.BlockDiameter.ToString(),MyPadEnum.XX_X);
				// The probe method enum value becomes one ASCII character counted from '0', so
				// value 2 is sent as '2'.
				lm.eye1.lens_probe_method = (byte)('0' + (int)j.Left.Generator.LensProbeMethod);
				lm.eye1.lap_base = mypad(j.Left.Generator.LapBase.ToString(),MyPadEnum.PXX_XX);
				lm.eye1.lap_cross = mypad(j.Left.Generator.LapCross.ToString(),MyPadEnum.PXX_XX);
				lm.eye1.pad_thickness = mypad(j.Left.Generator.PadThickness.ToString(),MyPadEnum.X_XXX);
				lm.eye1.lap_probe_method = (byte)('0' + (int)j.Left.Generator.LapProbeMethod);
			}
			else
			{
				lm.eye1.lens_base = mypad(j.Right.Generator.Base.ToString(),MyPadEnum.PXX_XX);
				lm.eye1.lens_cross = mypad(j.Right.Generator.Cross.ToString(),MyPadEnum.PXX_XX);
				lm.eye1.gt_actual = mypad(j.Right.Generator.ThicknessActual.ToString(),MyPadEnum.PXX_XX);
				lm.eye1.gt_compen = mypad(j.Right.Generator.ThicknessCompensated.ToString(),MyPadEnum.PXX_XX);
				lm.eye1.prism = mypad(j.Right.Generator.Prism.ToString(),MyPadEnum.PXX_XX);
				lm.eye1.prism_axis = mypad(j.Right.Generator.PrismAxis.ToString(),MyPadEnum.PXXX);
				lm.eye1.cylinder_axis = mypad(j.Right.Prescription.CylinderAxis.ToString(),MyPadEnum.PXXX);
				lm.eye1.cribbing_diam = mypad(j.Right.Generator.CribbingDiameterHorizontal.ToString(),MyPadEnum.XX_X);
				lm.eye1.horiz_decentration = mypad(j.Right.Generator.HorizontalDecentration.ToString(),MyPadEnum.PXX_XX);
				lm.eye1.vert_decentration = mypad(j.Right.Generator.VerticalDecentration.ToString(),MyPadEnum.PXX_XX);
				lm.eye1.blank_front = mypad(j.Right.Lens.BlankFront.ToString(),MyPadEnum.PXX_XX);
				lm.eye1.blank_back = mypad(j.Right.Lens.BlankBack.ToString(),MyPadEnum.PXX_XX);
				lm.eye1.blank_diam = mypad(j.Right.Lens.BlankDiameter.ToString(),MyPadEnum.XX_X);
				lm.eye1.blank_edge_thickness = mypad(j.Right.Lens.BlankEdgeThickness.ToString(),MyPadEnum.PXX_XX);
				lm.eye1.material_index = mypad(j.Right.Lens.MaterialIndex.ToString(),MyPadEnum.PX_XXX);
				lm.eye1.tool_index = mypad(j.Right.Generator.ToolIndex.ToString(),MyPadEnum.PX_XXX);
				lm.eye1.prism_index = mypad(j.Right.Generator.PrismIndex.ToString(),MyPadEnum.PX_XXX);
				lm.eye1.block_base_curve = mypad(j.Right.Generator.BlockBaseCurve.ToString(),MyPadEnum.PXX_XX);
				lm.eye1.block_diam = mypad(j.Right.Generator.BlockDiameter.ToString(),MyPadEnum.XX_X);
				lm.eye1.lens_probe_method = (byte)('0' + (int)j.Right.Generator.LensProbeMethod);
				lm.eye1.lap_base = mypad(j.Right.Generator.LapBase.ToString(),MyPadEnum.PXX_XX);
				lm.eye1.lap_cross = mypad(j.Right.Generator.LapCross.ToString(),MyPadEnum.PXX_XX);
				lm.eye1.pad_thickness = mypad(j.Right.Generator.PadThickness.ToString(),MyPadEnum.X_XXX);
				lm.eye1.lap_probe_method = (byte)('0' + (int)j.Right.Generator.LapProbeMethod);

				// Only a Both job fills eye2, and it gets the left eye. Right-only jobs leave eye2
				// as fill bytes.
				if (j.JobSide == Job.JobSides.Both)
				{
					lm.eye2.lens_base = mypad(j.Left.Generator.Base.ToString(),MyPadEnum.PXX_XX);
					lm.eye2.lens_cross = mypad(j.Left.Generator.Cross.ToString(),MyPadEnum.PXX_XX);
					lm.eye2.gt_actual = mypad(j.Left.Generator.ThicknessActual.ToString(),MyPadEnum.PXX_XX);
					lm.eye2.gt_compen = mypad(j.Left.Generator.ThicknessCompensated.ToString(),MyPadEnum.PXX_XX);
					lm.eye2.prism = mypad(j.Left.Generator.Prism.ToString(),MyPadEnum.PXX_XX);
					lm.eye2.prism_axis = mypad(j.Left.Generator.PrismAxis.ToString(),MyPadEnum.PXXX);
					lm.eye2.cylinder_axis = mypad(j.Left.Prescription.CylinderAxis.ToString(),MyPadEnum.PXXX);
					lm.eye2.cribbing_diam = mypad(j.Left.Generator.CribbingDiameterHorizontal.ToString(),MyPadEnum.XX_X);
					lm.eye2.horiz_decentration = mypad(j.Left.Generator.HorizontalDecentration.ToString(),MyPadEnum.PXX_XX);
					lm.eye2.vert_decentration = mypad(j.Left.Generator.VerticalDecentration.ToString(),MyPadEnum.PXX_XX);
					lm.eye2.blank_front = mypad(j.Left.Lens.BlankFront.ToString(),MyPadEnum.PXX_XX);
					lm.eye2.blank_back = mypad(j.Left.Lens.BlankBack.ToString(),MyPadEnum.PXX_XX);
					lm.eye2.blank_diam = mypad(j.Left.Lens.BlankDiameter.ToString(),MyPadEnum.XX_X);
					lm.eye2.blank_edge_thickness = mypad(j.Left.Lens.BlankEdgeThickness.ToString(),MyPadEnum.PXX_XX);
					lm.eye2.material_index = mypad(j.Left.Lens.MaterialIndex.ToString(),MyPadEnum.PX_XXX);
					lm.eye2.tool_index = mypad(j.Left.Generator.ToolIndex.ToString(),MyPadEnum.PX_XXX);
					lm.eye2.prism_index = mypad(j.Left.Generator.PrismIndex.ToString(),MyPadEnum.PX_XXX);
					lm.eye2.block_base_curve = mypad(j.Left.Generator.BlockBaseCurve.ToString(),MyPadEnum.PXX_XX);
					lm.eye2.block_diam = mypad(j.Left.Generator.BlockDiameter.ToString(),MyPadEnum.XX_X);
					lm.eye2.lens_probe_method = (byte)('0' + (int)j.Left.Generator.LensProbeMethod);
					lm.eye2.lap_base = mypad(j.Left.Generator.LapBase.ToString(),MyPadEnum.PXX_XX);
					lm.eye2.lap_cross = mypad(j.Left.Generator.LapCross.ToString(),MyPadEnum.PXX_XX);
					lm.eye2.pad_thickness = mypad(j.Left.Generator.PadThickness.ToString(),MyPadEnum.X_XXX);
					lm.eye2.lap_probe_method = (byte)('0' + (int)j.Left.Generator.LapProbeMethod);
				}
			}
			return lm;
		}

		/// <summary>
		/// Runs on the serial port's DataReceived event. A packet may arrive across several calls,
		/// because the fields currentlensmakerpacket and currentlensmakerpacketpos keep the partial
		/// packet between them.
		/// </summary>
		private void LensMakerReceiveData(object sender, SerialDataReceivedEventArgs e)
		{
			// While one call is still running, a new call returns at once without reading, so its
			// bytes are left in the port for a later read.
			if (this.bBusyWithReceive) {return;}
			this.bBusyWithReceive = true;

			// Reads only the count available at this moment, and the loop below uses br, the
			// number of bytes actually read.
			byte[] inbuf = new byte[serialPort.BytesToRead];
			int br = serialPort.BaseStream.Read(inbuf, 0, inbuf.Length);

			byte STX = 0x02;
			byte ETX = 0x03;
			byte NAK = 0x15;
			for(int i = 0; i < br; i++)
			{
				// STX always restarts the packet at position 0, dropping any partial packet that
				// came before it.
				if(inbuf[i] == STX)
				{
					this.currentlensmakerpacketpos = 0;
					this.currentlensmakerpacket[this.currentlensmakerpacketpos++] = inbuf[i];
				}
				else if(inbuf[i] == ETX)
				{
					// If the buffer is already full when ETX arrives, the packet is dropped and
					// the position reset, with no reply sent.
					if (this.currentlensmakerpacketpos >= this.currentlensmakerpacket.Length)
					{
						this.currentlensmakerpacketpos = 0;
						continue;
					}
					this.currentlensmakerpacket[this.currentlensmakerpacketpos++] = inbuf[i];
					// The whole buffer is deserialized. Bytes past the current position may still
					// hold data from an earlier, longer packet.
					Lensmaker_JobPacket h = (Lensmaker_JobPacket)RawDeserialize(this.currentlensmakerpacket, typeof(Lensmaker_JobPacket));

					// With no handler attached, a packet is parsed but gets no reply of any kind.
					// It is read once, as another thread may remove the last one.
					OnHostEventNeedHandler handler = needJobHandler;
					if (handler != null)
					{
						// The job number comes from the packet's job chars, normalised by
						// FixJobNum, and the handler returns the Job to answer with.
						Job j = handler(this,new OnHostEventArgs(FixJobNum(new String(h.job))));
						// On success the tracer strings of the returned job are replaced in place
						// with cleaned versions before the response is built.
						if (j.JobSuccess)
						{
							j.Right.Tracer.Shape = CleanShapeString(j.Right.Tracer.Shape);
							j.Right.Tracer.ZData = CleanShapeString(j.Right.Tracer.ZData);
							j.Right.Tracer.ZDataAngles = CleanShapeString(j.Right.Tracer.ZDataAngles);
							j.Right.Tracer.ShapeAngles = CleanShapeString(j.Right.Tracer.ShapeAngles);
							j.Left.Tracer.Shape = CleanShapeString(j.Left.Tracer.Shape);
							j.Left.Tracer.ZData = CleanShapeString(j.Left.Tracer.ZData);
							j.Left.Tracer.ZDataAngles = CleanShapeString(j.Left.Tracer.ZDataAngles);
							j.Left.Tracer.ShapeAngles = CleanShapeString(j.Left.Tracer.ShapeAngles);

							// isVersion170 picks the version text. The struct is turned back into
							// bytes and sent in one write.
							Lensmaker_Response lm = this.FillOutLensMaker(j,isVersion170);
							byte[] writearr = RawSerialize(lm);
							serialPort.Write(writearr, 0, writearr.Length);
						}
						else
						{
							// A failed job lookup is answered with the single NAK byte.
							byte[] writearr = new byte[1];
							writearr[0] = NAK;
							serialPort.Write(writearr, 0, 1);
						}
					}
					// The position is reset after every complete packet, whether or not a reply
					// was sent.
					this.currentlensmakerpacketpos = 0;
				}
				else if (this.currentlensmakerpacketpos < this.currentlensmakerpacket.Length)
				{
					this.currentlensmakerpacket[this.currentlensmakerpacketpos++] = inbuf[i];
				}
			}
			// The flag is cleared only here, so any exception thrown above leaves it set and every
			// later call returns at once.
			this.bBusyWithReceive = false;
		}

		/// <summary>
		/// Must run before the host buffers are used. It recreates the three parallel ArrayLists,
		/// where index i in each describes one buffer slot, and OMAAddBuffers then adds slot 0. The
		/// lists must exist before that call.
		/// </summary>
		private void OMAReset()
		{
			currentid = 1;
			HostGotResponse = new ArrayList();
			HostPacketPos = new ArrayList();
			HostPacket = new ArrayList();

			OMAAddBuffers();

			// The format tables are emptied here and not refilled in this method.
			SurfaceThicknessFormats = new Hashtable();
			OMATRCFMT = new Hashtable();
			ZDataFormats = new Hashtable();
			OMACRIBFMT = new Hashtable();
			DrillFormats = new Hashtable();

			// Each device code is a key in three tables: OMADEF holds a description, OMAD a
			// semicolon-separated field list and OMADEV the code itself. Hashtable.Add throws on a
			// duplicate key, so recreating the tables first lets OMAReset run more than once.
			OMAD = new Hashtable();
			OMADEF = new Hashtable();
			OMADEV = new Hashtable();
			OMAVER = new Hashtable();
			OMAVENDOR = new Hashtable();
			OMAMODEL = new Hashtable();
			OMAMODELNAME = new Hashtable();
			OMASERIALNUMBER = new Hashtable();
			OMAMACHINEID = new Hashtable();

			OMADEF.Add("TRC","Frame Tracer Upload");
			OMAD.Add("TRC","BSIZ;CIRC;CSIZ;DBL;FCRV;FTYP;HBOX;TNORM;VBOX;ZTILT");
			OMADEV.Add("TRC","TRC");

			OMADEF.Add("PTG","Pattern Generator");
			OMAD.Add("PTG", "TNORM");
			OMADEV.Add("PTG","PTG");

			OMADEF.Add("EDG","Lens Edger");
			OMAD.Add("EDG","BEVP;BSIZ;CIRC;CLAMP;CSIZ;DBL;DIA;DRILL;EPRESS;ERDRIN;ERDRUP;ERNRIN;ERNRUP;ETYP;FBFCIN;FBFCUP;FBSGIN;FBSGUP;FCRV;FPINB;FTYP;GDEPTH;GWIDTH;IPD;LMATTYPE;LMATID;LTYP;LTYPE;MCIRC;NPD;OCHT;PINB;POLISH;SEGHT;SGERIN;SGERUP;TNORM;ZTILT");
			OMADEV.Add("EDG","EDG");

			OMADEF.Add("SBK","Surface Blocker");
			OMAD.Add("SBK","BACK;BCSGIN;BCSGUP;BCTHK;BETHK;BPRVA;BPRVM;DIA;FRNT;GAX;GPRVA;GPRVM;IFRNT;KPRVA;KPRVM;LTYP;LTYPE;OPC;SAGRD;SBBCIN;SBBCUP;SBFCIN;SBFCUP;SBOCIN;SBOCUP;SBSGIN;SBSGUP;SDEPTH;SWIDTH");
			OMADEV.Add("SBK","SBK");

			OMADEF.Add("FBK","Finish Blocker");
			OMAD.Add("FBK","AX;CYL;DBL;DIA;ERDRIN;ERDRUP;ERNRIN;ERNRUP;FBFCIN;FBFCUP;FBOCIN;FBOCUP;FBSGIN;FBSGUP;FCOCIN;FCOCUP;FCSGIN;FCSGUP;HBOX;IPD;LTYP;LTYPE;NPD;OCHT;PRVA;PRVM;SDEPTH;SEGHT;SGERIN;SGERUP;SGOCIN;SGOCUP;SPH;SWIDTH;VBOX");
			OMADEV.Add("FBK","FBK");

			OMADEF.Add("GEN","Surface Generator");
			OMAD.Add("GEN","AVAL;BACK;BCTHK;BETHK;BLKB;BLKCMP;BLKD;BLKTYP;CPRVA;CPRVM;CRIB;DIA;EECMP;ELLH;FINCMP;FLATA;FLATB;FRNT;FTTHK;GAX;GBASE;GBASEX;GCROS;GCROSX;GPRVA;GPRVM;GTHK;IFRNT;KPRVA;KPRVM;LAPBAS;LAPBASX;LAPCRS;LAPCRSX;LAPM;LAPPRB;LENPRB;LIND;LMATTYPE;LMATID;LSIZ;LTYP;LTYPE;OTHK;PADTHK;PIND;PREEDGE;RNGD;RNGH;RNGCMP;RPRVA;RPRVM;SAGBD;SAGCD;SAGRD;SBBCIN;SBBCUP;SBEV;SBOCIN;SBOCUP;SPEED;SVAL;THKCMP;TIND");
			OMADEV.Add("GEN","GEN");

			OMADEF.Add("AGN","Alternate Generating Device");
			OMAD.Add("AGN","AX;ADD;CYL;FCOAT;LIND;LNAM;LSIZ;LTYP;LTYPE;OPCB;OPCF;RXNM;SPH");
			OMADEV.Add("AGN","AGN");

			// UPL, ERR and INF have empty field lists. CreateDRecords turns "" into "\r\nD=\r\n",
			// because Split returns one empty item.
			OMADEF.Add("UPL","Generic Upload Device");
			OMAD.Add("UPL","");
			OMADEV.Add("UPL","UPL");

			OMADEF.Add("MNT","Maintence");
			OMAD.Add("MNT","MID;MODEL;OPERID;SN;VEN");
			OMADEV.Add("MNT","MNT");

			OMADEF.Add("ERR","Error Response");
			OMAD.Add("ERR","");
			OMADEV.Add("ERR","ERR");

			OMADEF.Add("INF","Information");
			OMAD.Add("INF","");
			OMADEV.Add("INF","INF");

			OMADEF.Add("COA","Surface Coater");
			OMAD.Add("COA","CPID;CRIB;DIA;FRNT;GBASEX;GPRVM;LMATTYPE;LTYP;LTYPE;TIND;TINT");
			OMADEV.Add("COA","COA");

			OMADEF.Add("LMD","Lens Measuring Device");
			OMAD.Add("LMD","ADD;ADD2;AX;BACK;BCOCIN;BCOCUP;BCSGIN;BCSGUP;CTHICK;CYL;DBL;DIA;FBFCIN;FBFCUP;FBOCIN;FBOCUP;FBSGIN;FBSGUP;FRNT;HBOX;IPD;LIND;LTYP;LTYPE;NPD;OCHT;PRVA;PRVM;SEGHT;SGOCIN;SGOCUP;SPH;SWIDTH;VBOX");
			OMADEV.Add("LMD","LMD");

			OMADEF.Add("INS","Inspection Device");
			OMAD.Add("INS","INSADD;INSAX;INSCTHK;INSCYL;INSPRVA;INSPRVM;INSSGIN;INSSGUP;INSSPH;TOLADD;TOLASPEC;TOLAX;TOLCTHK;TOLCYL;TOLPRVA;TOLPRVM;TOLSGIN;TOLSGUP;TOLSHAPE;TOLSPH");
			OMADEV.Add("INS","INS");

			OMADEF.Add("LAP","Lap Feeder");
			OMAD.Add("LAP","LAPBAS;LAPBASX;LAPBIN;LAPCRS;LAPCRSX;LAPM;TIND");
			OMADEV.Add("LAP","LAP");

			OMADEF.Add("DRL","Drill");
			OMAD.Add("DRL","BSIZ;CIRC;CSIZ;DBL;DIA;DRILLE;EPRESS;ETYP;FBFCIN;FBFCUP;FBSGIN;FBSGUP;FCRV;FTYP;IPD;LMATTYPE;LMATID;LTYPE;NPD;OCHT;SEGHT;TNORM;ZTILT");
			OMADEV.Add("DRL","DRL");

			OMADEF.Add("LDS","Lens Design System");
			OMAD.Add("LDS","LNAM;SPH;CYL;AX;ADD;PRVM;PRVA;PIND;MINCTR;MINEDG;ADJSPH;ADJCYL;ADJAX;ADJPRVM;ADJPRVA;OPC;LMATTYPE;LMATID;MBASE;FRNT;BACK;DIA;BCTHK;BETHK;LIND;TIND;CRIB;ELLH;FLATA;FLATB;PTOK;PTPRVM;PTPRVA;BLKD;RNGD;RNGH;HBOX;VBOX;FED;FEDAX;DBL;MPD;IPD;FCSGIN;FCSGUP;ENGMASK;SEGHT;FTYP;ETYP;PANTO;VBD;ZTILT;FCRV");
			OMADEV.Add("LDS","LDS");

			OMADEF.Add("LMS","Host System");
			OMAD.Add("LMS","CTHICK;THNP;THNA;THKP;THKA;BLKTYP;BLKD;RNGD;RNGH;CRIB;ELLH;FLATA;FLATB;LDPATH;OPC;FRNT;SAGBD;SAGCD;SAGRD;LDDRSPH;LDDRCYL;LDDRAX;LDNRSPH;LDNRCYL;LDNRAX;LDSGSPH;LDSGCYL;LDSGAX;LDPRVM;LDPRVA;BCERIN;BCERUP;ERDRIN;ERDRUP;ERNRIN;ERNRUP;LAPBASX;LAPCRSX;GAX;TIND;");
			OMADEV.Add("LMS","LMS");

			OMADEF.Add("FSG","Direct Surface Generator");
			OMAD.Add("FSG","AVAL;BACK;BCTHK;BETHK;BLKB;BLKCMP;BLKD;BLKTYP;CPRVA;CPRVM;CRIB;DIA;EECMP;ELLH;FINCMP;FLATA;FLATB;FTTHK;GAX;GBASE;GBASEX;GCROS;GCROSX;GPRVA;GPRVM;GTHK;IFRNT;KPRVA;KPRVM;LAPBAS;LAPBASX;LAPCRS;LAPCRSX;LAPM;LAPPRB;LAPAX;LDPATH;SAGRD;SAGBD;SAGCD");
			OMADEV.Add("FSG","FSG");

			OMADEF.Add("FSP","Direct Surface Polisher");
			OMAD.Add("FSP","AVAL;BACK;BLKB;BLKD;BLKTYP;CPRVA;CPRVM;CRIB;DIA;ELLH;FINCMP;FLATA;FLATB;GAX;GBASE;GBASEX;GCROS;GCROSX;GPRVA;GPRVM;GTHK;IFRNT;KPRVA;KPRVM;LAPBAS;LAPBASX;LAPCRS;LAPCRSX;LAPM;LAPPRB;LAPAX;LDPATH;SAGRD");
			OMADEV.Add("FSP","FSP");
		}

		/// <summary>
		/// Appends one entry at the same index in all three lists so they stay the same length: a
		/// response state, a write position of 0 and a new 20000-byte buffer.
		/// </summary>
		private void OMAAddBuffers()
		{
			HostGotResponse.Add(omapacketgotresponses.TimeOut); //not necessarily time out, but its not ack or nack.
			HostPacketPos.Add(0);
			HostPacket.Add(new byte[20000]);
		}

		/// <summary>
		/// Turns a semicolon-separated field list into lines of up to eight items, each line
		/// starting with "D=". For example, ten items A to J give
		/// "\r\nD=A;B;C;D;E;F;G;H\r\nD=I;J\r\n", so the result starts and ends with a line break.
		/// </summary>
		private string CreateDRecords(string OMAFields)
		{
			StringBuilder OMAString = new StringBuilder();
			string[] arr = OMAFields.Split(';');
			for (int loop=0; loop<arr.Length; loop++)
			{
				if (loop % 8 == 0)
				{
					OMAString.Append("\r\nD=" + arr[loop]);
				}
				else
				{
					OMAString.Append(";" + arr[loop]);
				}
			}
			OMAString.Append("\r\n");
			return OMAString.ToString();
		}

		/// <summary>
		/// Trims the value and passes it through OnlyNumericVal, then strips leading zeros only
		/// when a '0' appears somewhere. For example, "00420" gives "420" and "000" gives "0",
		/// while a value with no '0' is returned as it is.
		/// </summary>
		private string OMAFixJobNum(string jobnum)
		{
			jobnum = jobnum.Trim();
			jobnum = OnlyNumericVal(jobnum);
			if (jobnum.IndexOf('0')!=-1)
			{
				jobnum = jobnum.TrimStart('0');
				if (jobnum.Length == 0)
				{
					jobnum = "0";
				}
			}
			return jobnum;
		}

		/// <summary>
		/// ins is either "right;left" or a single value used for both sides, and only the first ';'
		/// splits it, so "a;b;c" gives left "b;c". A "?" side becomes "0". omado "B" returns both
		/// values, "R" returns right with 0 for left, and any other value returns 0 for right with
		/// left. For example, "1.5;?" with "B" gives "1.5 0".
		/// </summary>
		private string SidesOMAFTX(string ins, string omado)
		{
			string right = "";
			string left = "";			
			int pos = 0;

			if ((pos = ins.IndexOf(";")) == -1)
			{
				right = ins;
				left = ins;
			}
			else
			{
				right = ins.Substring(0, pos);
				left = ins.Substring(pos + 1);
			}
			if (right == "?")
			{
				right = "0";
			}
			if (left == "?")
			{
				left = "0";
			}

			if (omado == "B")
			{
				return right + " " + left;
			}
			else if (omado == "R")
			{
				return right + " 0";
			}
			else
			{
				return "0 " + left;
			}
		}

		/// <summary>
		/// Returns the first side's value with all quotes removed. For example, "\"x\";\"y\"" gives
		/// "x". If the string starts with ';', everything after it is returned, so ";y" gives "y".
		/// Quotes go before the "?" test, so "\"?\"" also gives "".
		/// </summary>
		private string FilterOMASide(string ins)
		{
			int pos = 0;
			if ((pos = ins.IndexOf(";")) == -1)
			{
				ins = ins.Replace("\"","");
			}
			else if (pos == 0)
			{
				ins = ins.Substring(1).Replace("\"","");
			}
			else
			{
				ins = ins.Substring(0, pos).Replace("\"","");
			}
			if (ins == "?")
			{
				ins = "";
			}
			return ins;
		}

		/// <summary>
		/// A value with no ';' is parsed as is for either side. Otherwise a "?" item becomes -1,
		/// side "R" reads the first item, and any other side reads the second. For example,
		/// "1.25;?" gives 1.25 for R and -1 for L. An empty item gives 0, and Decimal.Parse uses
		/// the current culture and throws FormatException on text that is not a number.
		/// </summary>
		private decimal GetOMASideData(string side, string datastring)
		{
			if (datastring.IndexOf(";") == -1)
			{
				//single value here.
				return System.Decimal.Parse(datastring.Trim().Replace("\"",""));
			}

			string[] arr = datastring.Split(';');
			if (arr[0] == "?")
			{
				arr[0] = "-1";
			}
			if ((arr.Length > 1) && (arr[1] == "?"))
			{
				arr[1] = "-1";
			}

			if (side == "R")
			{
				if (arr[0].Trim().Replace("\"","").Length == 0)
				{
					return new decimal(0);
				}
				return System.Decimal.Parse(arr[0].Trim().Replace("\"",""));
			}
			else
			{
				if (arr[1].Length == 0)
				{
					if (arr[1].Trim().Replace("\"","").Length == 0)
					{
						return new decimal(0);
					}
					return System.Decimal.Parse(arr[0].Trim().Replace("\"",""));
				}
				return System.Decimal.Parse(arr[1].Trim().Replace("\"",""));
			}
		}

		/// <summary>
		/// With isDecimal set, the value goes through the decimal overload and is formatted with
		/// two decimals, so "1.5;2" for L gives "2.00". Otherwise "?" is kept as text, quotes are
		/// stripped, and an empty left item falls back to the right one, so "A;" for L gives "A"
		/// where the decimal overload would give 0.
		/// </summary>
		private string GetOMASideData(string side, string datastring, bool isDecimal)
		{
			if (isDecimal)
			{
				decimal d = GetOMASideData(side, datastring);
				return d.ToString("F2");
			}

			if (datastring.IndexOf(";") == -1)
			{
				return datastring.Trim().Replace("\"","");
			}

			string[] arr = datastring.Split(';');
			if (side == "R")
			{
				return arr[0].Trim().Replace("\"","");
			}
			else
			{
				if (arr[1].Length == 0)
				{
					return arr[0].Trim().Replace("\"","");
				}
				return arr[1].Trim().Replace("\"","");
			}
		}

		/// <summary>
		/// Exact, case-sensitive match on the fifteen location codes. Any other text, lowercase
		/// included, gives None.
		/// </summary>
		private DrillData.FeatureLocations GetFeatureLocation(string val)
		{
			DrillData.FeatureLocations d = DrillData.FeatureLocations.None;
			switch(val)
			{
				case "C":
					d = DrillData.FeatureLocations.Center;
					break;
				case "CF":
					d = DrillData.FeatureLocations.CenterFront;
					break;
				case "CR":
					d = DrillData.FeatureLocations.CenterRear;
					break;
				case "EN":
					d = DrillData.FeatureLocations.EdgeNasal;
					break;
				case "ENF":
					d = DrillData.FeatureLocations.EdgeNasalFront;
					break;
				case "ENR":
					d = DrillData.FeatureLocations.EdgeNasalRear;
					break;
				case "ET":
					d = DrillData.FeatureLocations.EdgeTemporal;
					break;
				case "ETF":
					d = DrillData.FeatureLocations.EdgeTemporalFront;
					break;
				case "ETR":
					d = DrillData.FeatureLocations.EdgeTemporalRear;
					break;
				case "BN":
					d = DrillData.FeatureLocations.BoxNasal;
					break;
				case "BNF":
					d = DrillData.FeatureLocations.BoxNasalFront;
					break;
				case "BNR":
					d = DrillData.FeatureLocations.BoxNasalRear;
					break;
				case "BT":
					d = DrillData.FeatureLocations.BoxTemporal;
					break;
				case "BTF":
					d = DrillData.FeatureLocations.BoxTemporalFront;
					break;
				case "BTR":
					d = DrillData.FeatureLocations.BoxTemporalRear;
					break;
			}
			return d;
		}
		/// <summary>
		/// The inverse of the method above. None or any unlisted value gives "", and both switches
		/// must change together for codes to round-trip.
		/// </summary>
		private string GetFeatureLocation(DrillData.FeatureLocations d)
		{
			string val = "";
			switch(d)
			{
				case DrillData.FeatureLocations.Center:
					val = "C";
					break;
				case DrillData.FeatureLocations.CenterFront:
					val = "CF";
					break;
				case DrillData.FeatureLocations.CenterRear:
					val = "CR";
					break;
				case DrillData.FeatureLocations.EdgeNasal:
					val = "EN";
					break;
				case DrillData.FeatureLocations.EdgeNasalFront:
					val = "ENF";
					break;
				case DrillData.FeatureLocations.EdgeNasalRear:
					val = "ENR";
					break;
				case DrillData.FeatureLocations.EdgeTemporal:
					val = "ET";
					break;
				case DrillData.FeatureLocations.EdgeTemporalFront:
					val = "ETF";
					break;
				case DrillData.FeatureLocations.EdgeTemporalRear:
					val = "ETR";
					break;
				case DrillData.FeatureLocations.BoxNasal:
					val = "BN";
					break;
				case DrillData.FeatureLocations.BoxNasalFront:
					val = "BNF";
					break;
				case DrillData.FeatureLocations.BoxNasalRear:
					val = "BNR";
					break;
				case DrillData.FeatureLocations.BoxTemporal:
					val = "BT";
					break;
				case DrillData.FeatureLocations.BoxTemporalFront:
					val = "BTF";
					break;
				case DrillData.FeatureLocations.BoxTemporalRear:
					val = "BTR";
					break;
			}
			return val;
		}
	}
}
