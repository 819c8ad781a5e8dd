/*
 * Serves a serial link in three dialects and builds the text and job numbers they need. In step
 * one/two mode the device sends CR/LF-ended lines: "BL1" and "BL2" switch the reply format, and
 * any other line is taken as a job request and answered through needJobHandler. In Weco and FTX
 * mode the device sends a framed trace, which is acknowledged, turned into a Job and handed to
 * GotJob on a new thread. All three receive handlers share serialPort and the bBusyWithReceive
 * flag. Each keeps its own packet buffer and position in fields, so a frame split over several
 * DataReceived calls is put back together. The Reset methods clear that state, and the padding and
 * cleaning helpers format values and job numbers.
 */
using System;
using System.Linq;
using System.Text;
using System.IO.Ports;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Threading;


namespace galraVel
{
    public partial class galraVel
    {
        /// <summary>
        /// Builds the "right left" pair for one reply line. A side the job does not run is sent as
        /// "0": for a Left job with right=1.5, left=2.25 and "F2" the result is "0 2.25". Any
        /// JobSide other than Left or Right formats both sides.
        /// </summary>
        string StepOneTwoString(Job j,double right, double left, string format)
        {
            string r = "0";
            string l = "0";
            // A bad format string makes ToString throw. That side then keeps "0", and a side
            // already formatted stays as it is.
            try
            {
                if (j.JobSide != Job.JobSides.Left)
                {
                    r = right.ToString(format);
                }
                if (j.JobSide != Job.JobSides.Right)
                {
                    l = left.ToString(format);
                }
            }
            catch { }

            if (r == null) r = "0";
            if (l == null) l = "0";
            return r + " " + l;
        }

        /// <summary>
        /// Goes through double, so a decimal with more digits than a double holds is rounded before
        /// it is formatted.
        /// </summary>
        string StepOneTwoString(Job j, decimal right, decimal left, string format)
        {
            return StepOneTwoString(j, (double)right, (double)left, format);
        }

        /// <summary>
        /// Lets whole-number fields such as type codes use the same side rule. With "F0", 2 gives
        /// "2".
        /// </summary>
        string StepOneTwoString(Job j, int right, int left, string format)
        {
            return StepOneTwoString(j, (double)right, (double)left, format);
        }

        /// <summary>
        /// Same side rule for text with no formatting. A null name on a side that runs adds
        /// nothing, because string concatenation treats null as empty, so the pair becomes " ABC".
        /// </summary>
        string StepOneTwoString(Job j, string right, string left)
        {
            string r = "0";
            string l = "0";
            if (j.JobSide != Job.JobSides.Left) r = right;
            if (j.JobSide != Job.JobSides.Right) l = left;
            return r + " " + l;
        }

        /// <summary>
        /// Handles one DataReceived call in step one/two mode. Bytes are collected into
        /// currentsteponepacket until a CR or LF. Each finished line is then either a mode command
        /// or a job number to answer, and the byte position is reset after every CR or LF.
        /// </summary>
        void StepOneTwoReceiveData(object sender, SerialDataReceivedEventArgs e)
        {
            // A call that comes while another is running returns without reading, so its bytes
            // stay in the port's buffer until a later call reads them. If an exception leaves the
            // method the flag stays set, and every later call returns here until a Reset method
            // clears it.
            if (bBusyWithReceive == true)
            {
                return;
            }
            bBusyWithReceive = true;

            // Read may return fewer bytes than BytesToRead reported, so the array is cut to the
            // count actually read.
            byte[] b = new byte[serialPort.BytesToRead];
            int byteslen = serialPort.BaseStream.Read(b, 0, b.Length);
            if (byteslen < b.Length)
            {
                try
                {
                    byte[] temp = new byte[byteslen];
                    for (int i = 0; i < byteslen; i++)
                    {
                        temp[i] = b[i];
                    }
                    b = temp;
                }
                catch
                {
                }
            }

            WriteDebugInput(b);

            byte nak = 0x15;
            byte ack = 0x06;
            byte eot = 0x04;

            // currentsteponepacketpos survives between calls, so a line that arrives over two
            // calls is still read as one line.
            for (int i = 0; i < b.Length; i++)
            {
                // A CR LF pair ends the line twice. The second time the buffer is empty and is
                // skipped by the length check, so no second reply is sent.
                if (b[i] == 0x0D || b[i] == 0x0A)
                {
                    StringBuilder sb = new StringBuilder();
                    char[] chars = new char[currentsteponepacketpos];
                    for (int byteCount = 0; byteCount < currentsteponepacketpos; byteCount++)
                    {
                        // Each byte becomes the char with the same code, so the line is compared
                        // byte for byte with the command strings.
                        chars[byteCount] = (char)currentsteponepacket[byteCount];
                    }
                    sb.Append(chars, 0, chars.Length);

                    // Empty lines, such as the second half of CR LF, are never answered.
                    if (sb.Length > 0)
                    {
                        //Check for Step 1 Command
                        switch (sb.ToString())
                        {
                            case "BL1":
                                serialPort.Write(new byte[] { ack }, 0, 1);
                                // The mode stays in bIsStepTwo and decides the format of every job
                                // reply after it.
                                bIsStepTwo = false;
                                WriteLog("Set to Step One Mode");
                                break;

                            case "BL2":
                                serialPort.Write(new byte[] { ack }, 0, 1);
                                bIsStepTwo = true;
                                WriteLog("Set to Step Two Mode");
                                break;

                            default:

                                // With no handler attached, the request gets no reply at all.
                                // It is read once, as another thread may remove the last one.
                                OnHostEventNeedHandler handler = needJobHandler;
                                if (handler != null)
                                {
                                    // The request text is reduced to its digits without leading
                                    // zeros, so "J-00123" asks the handler for "123".
                                    Job j = handler(this, new OnHostEventArgs(FixJobNum(sb.ToString())));

                                    // A job the handler marks as failed is answered with the
                                    // single NAK byte in the else branch, with no data lines.
                                    if (j.JobSuccess)
                                    {
                                        // The shape strings are cleaned before anything is sent,
                                        // because the shape values read later come from
                                        // j.Right/Left.Tracer.Shape.
                                        j.Right.Tracer.Shape = CleanShapeString(j.Right.Tracer.Shape);
                                        j.Right.Tracer.ZData = CleanShapeString(j.Right.Tracer.ZData);
                                        j.Right.Tracer.ZDataAngles = CleanShapeString(j.Right.Tracer.ZDataAngles);
                                        j.Right.Tracer.ShapeAngles = CleanShapeString(j.Right.Tracer.ShapeAngles);
                                        j.Left.Tracer.Shape = CleanShapeString(j.Left.Tracer.Shape);
                                        j.Left.Tracer.ZData = CleanShapeString(j.Left.Tracer.ZData);
                                        j.Left.Tracer.ZDataAngles = CleanShapeString(j.Left.Tracer.ZDataAngles);
                                        j.Left.Tracer.ShapeAngles = CleanShapeString(j.Left.Tracer.ShapeAngles);

                                        string newline = "\r\n";
                                        // A successful reply is always one 0x06, as the device
                                        // waits for it, then the JOB line, then the
                                        // format-specific lines, then the shape values, and
                                        // finally one 0x04 byte.
                                        serialPort.Write(new byte[] { ack }, 0, 1);
                                        // The JOB line carries j.JobNumber as the handler returned
                                        // it, not the text the device sent.
                                        serialPort.Write("JOB " + j.JobNumber + newline);

                                        if (bIsStepTwo)
                                        {

                                            // Step two lines start here. Each line is a tag, a
                                            // space, then the right and left values from
                                            // StepOneTwoString, ended by CR LF.
                                            serialPort.Write("OPC " + StepOneTwoString(j, j.Right.Lens.OPC, j.Left.Lens.OPC) + newline);
                                            // A step two device takes the eyes to run, and the
                                            // shape, from the lens names.
                                            serialPort.Write("NAME " + StepOneTwoString(j, j.Right.Lens.LensName, j.Left.Lens.LensName) + newline);
                                            // The type code is a whole number, "2" rather than "2.0",
                                            // as a device reads it.
                                            serialPort.Write("TYPE " + StepOneTwoString(j, (int)j.Right.Lens.LensType, (int)j.Left.Lens.LensType, "F0") + newline);
                                            serialPort.Write("FRNT " + StepOneTwoString(j, j.Right.Lens.BlankFront, j.Left.Lens.BlankFront, "F2") + newline);
                                            serialPort.Write("FSEGIN " + StepOneTwoString(j, j.Right.FinishBlocker.SegInsetFromBlockCenter, j.Left.FinishBlocker.SegInsetFromBlockCenter, "F2") + newline);
                                            serialPort.Write("FSEGDN " + StepOneTwoString(j, j.Right.FinishBlocker.SegDownFromBlockCenter, j.Left.FinishBlocker.SegDownFromBlockCenter, "F2") + newline);
                                            // FCYL sends the cylinder axis with two decimals, so
                                            // 90 goes out as "90.00", while step one's AXIS line
                                            // uses "F0" and sends "90".
                                            serialPort.Write("FCYL " + StepOneTwoString(j, j.Right.Prescription.CylinderAxis, j.Left.Prescription.CylinderAxis, "F2") + newline);
                                            serialPort.Write("OCIN " + StepOneTwoString(j, j.Right.FinishBlocker.OCInFromBlockCenter, j.Left.FinishBlocker.OCInFromBlockCenter, "F2") + newline);
                                            serialPort.Write("OCDN " + StepOneTwoString(j, j.Right.FinishBlocker.OCDownFromBlockCenter, j.Left.FinishBlocker.OCDownFromBlockCenter, "F2") + newline);
                                            serialPort.Write("PD " + StepOneTwoString(j, j.Right.Prescription.FarInterpupillaryDistance, j.Left.Prescription.FarInterpupillaryDistance, "F2") + newline);
                                            serialPort.Write("NPD " + StepOneTwoString(j, j.Right.Prescription.NearInterpupillaryDistance, j.Left.Prescription.NearInterpupillaryDistance, "F2") + newline);
                                            serialPort.Write("SEGH " + StepOneTwoString(j, j.Right.Prescription.SegHeight, j.Left.Prescription.SegHeight, "F2") + newline);
                                            serialPort.Write("SEG " + StepOneTwoString(j, j.Right.Lens.SegWidth, j.Left.Lens.SegWidth, "F2") + newline);
                                            serialPort.Write("OCH " + StepOneTwoString(j, j.Right.FinishBlocker.OCHeightFromFrameCenter, j.Left.FinishBlocker.OCHeightFromFrameCenter, "F2") + newline);
                                            serialPort.Write("PDA " + StepOneTwoString(j, j.Right.FinishBlocker.PatternDecentrationA, j.Left.FinishBlocker.PatternDecentrationA, "F2") + newline);
                                            serialPort.Write("PDB " + StepOneTwoString(j, j.Right.FinishBlocker.PatternDecentrationB, j.Left.FinishBlocker.PatternDecentrationB, "F2") + newline);
                                            serialPort.Write("SPHP " + StepOneTwoString(j, j.Right.Prescription.SpherePower, j.Left.Prescription.SpherePower, "F2") + newline);
                                            serialPort.Write("CYLP " + StepOneTwoString(j, j.Right.Prescription.CylinderPower, j.Left.Prescription.CylinderPower, "F2") + newline);

                                            // Only one A, B and DBL value is sent, not a pair. It
                                            // comes from the right tracer when its FrameA is above
                                            // zero, otherwise from the left. JobSide is not
                                            // checked here, and when both tracers are null these
                                            // lines are left out.
                                            if (j.Right.Tracer != null && j.Right.Tracer.FrameA > 0)
                                            {
                                                serialPort.Write("A " + j.Right.Tracer.FrameA.ToString("F2") + newline);
                                                serialPort.Write("B " + j.Right.Tracer.FrameB.ToString("F2") + newline);
                                                serialPort.Write("DBL " + j.Right.Tracer.DistanceBetweenLenses.ToString("F2") + newline);
                                            }
                                            else if (j.Left.Tracer != null)
                                            {
                                                serialPort.Write("A " + j.Left.Tracer.FrameA.ToString("F2") + newline);
                                                serialPort.Write("B " + j.Left.Tracer.FrameB.ToString("F2") + newline);
                                                serialPort.Write("DBL " + j.Left.Tracer.DistanceBetweenLenses.ToString("F2") + newline);
                                            }
                                        }
                                        else
                                        {
                                            // Step one lines start here. OPC, DIAM, AXIS, the seg
                                            // and block offsets and FRNT come first, then TYPE,
                                            // one lens-type line set, and EDA/EDB.
                                            serialPort.Write("OPC " + StepOneTwoString(j, j.Right.Lens.OPC, j.Left.Lens.OPC) + newline);
                                            serialPort.Write("DIAM " + StepOneTwoString(j, j.Right.Lens.BlankDiameter, j.Left.Lens.BlankDiameter, "F2") + newline);
                                            serialPort.Write("AXIS " + StepOneTwoString(j, j.Right.Prescription.CylinderAxis, j.Left.Prescription.CylinderAxis, "F0") + newline);
                                            serialPort.Write("SEGIN " + StepOneTwoString(j, j.Right.Lens.SegInset, j.Left.Lens.SegInset, "F2") + newline);
                                            serialPort.Write("SEGDN " + StepOneTwoString(j, j.Right.Lens.SegDown, j.Left.Lens.SegDown, "F2") + newline);
                                            serialPort.Write("FRNT " + StepOneTwoString(j, j.Right.Lens.BlankFront, j.Left.Lens.BlankFront, "F2") + newline);
                                            serialPort.Write("BLKIN " + StepOneTwoString(j, j.Right.SurfaceBlocker.SurfaceBlockToBlankCenterIn, j.Left.SurfaceBlocker.SurfaceBlockToBlankCenterIn, "F2") + newline);
                                            // The block offset is sent with its sign flipped: an
                                            // up value of 3.5 goes out as BLKDN "-3.50".
                                            serialPort.Write("BLKDN " + StepOneTwoString(j, 0 - j.Right.SurfaceBlocker.SurfaceBlockToBlankCenterUp, 0 - j.Left.SurfaceBlocker.SurfaceBlockToBlankCenterUp, "F2") + newline);

                                            serialPort.Write("TYPE " + StepOneTwoString(j, (int)j.Right.Lens.LensType, (int)j.Left.Lens.LensType, "F0") + newline);
                                            // Only the first type in this chain that either side
                                            // has is sent. With a Progressive right lens and a
                                            // SingleVision left lens only the SV line goes out.
                                            if (j.Right.Lens.LensType == LensData.LensTypes.SingleVision || j.Left.Lens.LensType == LensData.LensTypes.SingleVision)
                                            {
                                                // SV carries the type codes again rather than a
                                                // measurement.
                                                serialPort.Write("SV " + StepOneTwoString(j, (int)j.Right.Lens.LensType, (int)j.Left.Lens.LensType, "F0") + newline);
                                            }
                                            else if (j.Right.Lens.LensType == LensData.LensTypes.Progressive || j.Left.Lens.LensType == LensData.LensTypes.Progressive)
                                            {
                                                serialPort.Write("PAL " + StepOneTwoString(j, j.Right.Prescription.AddPower, j.Left.Prescription.AddPower, "F2") + newline);
                                                serialPort.Write("SEGW " + StepOneTwoString(j, j.Right.Lens.SegWidth, j.Left.Lens.SegWidth, "F2") + newline);
                                            }
                                            else if (j.Right.Lens.LensType == LensData.LensTypes.FlatTop || j.Left.Lens.LensType == LensData.LensTypes.FlatTop)
                                            {
                                                serialPort.Write("FT " + StepOneTwoString(j, j.Right.Lens.SegWidth, j.Left.Lens.SegWidth, "F2") + newline);
                                                serialPort.Write("SEGW " + StepOneTwoString(j, j.Right.Lens.SegWidth, j.Left.Lens.SegWidth, "F2") + newline);
                                            }
                                            else if (j.Right.Lens.LensType == LensData.LensTypes.RoundSeg || j.Left.Lens.LensType == LensData.LensTypes.RoundSeg)
                                            {
                                                serialPort.Write("ROUND " + StepOneTwoString(j, j.Right.Lens.SegWidth, j.Left.Lens.SegWidth, "F2") + newline);
                                            }
                                            else if (j.Right.Lens.LensType == LensData.LensTypes.Executive || j.Left.Lens.LensType == LensData.LensTypes.Executive)
                                            {
                                                serialPort.Write("EXEC " + StepOneTwoString(j, j.Right.Prescription.AddPower, j.Left.Prescription.AddPower, "F2") + newline);
                                            }

                                            // The decentrations are rounded to whole numbers, so
                                            // 1.4 goes out as "1".
                                            serialPort.Write("EDA " + StepOneTwoString(j, j.Right.SurfaceBlocker.EdgingDecentrationA, j.Left.SurfaceBlocker.EdgingDecentrationA, "F0") + newline);
                                            serialPort.Write("EDB " + StepOneTwoString(j, j.Right.SurfaceBlocker.EdgingDecentrationB, j.Left.SurfaceBlocker.EdgingDecentrationB, "F0") + newline);
                                        }


                                        //Send shape
                                        double[] shapepoints = new double[1];
                                        // The right shape is used if it has any text, otherwise
                                        // the left. Only one shape is sent even for a job with
                                        // both sides.
                                        if (j.Right.Tracer.Shape.Length > 0) shapepoints = ShapeToDouble(j.Right.Tracer.Shape);
                                        else if (j.Left.Tracer.Shape.Length > 0) shapepoints = ShapeToDouble(j.Left.Tracer.Shape);

                                        // The starting one-element array means that when neither
                                        // side has a shape, no point lines are sent and the reply
                                        // goes straight to EOT.
                                        if (shapepoints.Length > 1)
                                        {
                                            // Sends every pointstoskip-th value, normally 4. With
                                            // 400 points, 400 / (400 / 4) = 400 / 100 = 4, so
                                            // values 0, 4, 8 … 396 go out, 100 lines in all. With
                                            // 7 points, 7 / (7 / 4) = 7 / 1 = 7, so only the first
                                            // point is sent, as with 2 or 3 points.
                                            int pointstoskip = shapepoints.Length / Math.Max(shapepoints.Length / 4, 1);
                                            for (int pointIndex = 0; pointIndex < shapepoints.Length; pointIndex += pointstoskip)
                                            {
                                                serialPort.Write(shapepoints[pointIndex].ToString("F2") + newline);
                                            }
                                        }


                                        //Send EOM
                                        serialPort.Write(new byte[] { eot }, 0, 1);

                                        WriteLog("Send Job");
                                    }
                                    else
                                    {
                                        // A failed job is answered with NAK only. A request with
                                        // no handler is not answered at all.
                                        serialPort.Write(new byte[] { nak }, 0, 1);
                                    }
                                }
                                break;
                        }
                    }

                    // The position is reset after every CR or LF, whether or not the line was a
                    // command, so the next line starts empty.
                    currentsteponepacketpos = 0;
                }
                else if (b[i] == nak || b[i] == eot || b[i] == ack) continue;
                else
                {
                    // Bytes past the buffer's size are dropped, and the line is cut to what fits.
                    if (currentsteponepacketpos < currentsteponepacket.Length)
                    {
                        currentsteponepacket[currentsteponepacketpos++] = b[i];
                    }
                }
            }

            bBusyWithReceive = false;
        }



        /// <summary>
        /// Clears the shared busy flag and the Weco parse state, so the next byte starts a fresh
        /// packet with no escape pending.
        /// </summary>
        private void WecoReset()
        {
            bBusyWithReceive = false;

            wecoescapetrig = false;
            currentwecopacketpos = 0;
        }

        /// <summary>
        /// Handles one DataReceived call in Weco mode. Bytes are gathered into currentwecopacket
        /// between the start byte 0x16 and the end byte 0x19, with an escape byte marking that the
        /// next byte is stored with its high bit cleared. At the end byte the whole buffer is
        /// turned into a WECO_Trace, answered, and made into a Job.
        /// </summary>
        void WecoReceiveData(object sender, SerialDataReceivedEventArgs e)
        {
            if (bBusyWithReceive == true) return;
            bBusyWithReceive = true;

            byte[] b = new byte[serialPort.BytesToRead];
            int byteslen = serialPort.BaseStream.Read(b, 0, b.Length);
            if (byteslen < b.Length)
            {
                byte[] temp = new byte[byteslen];
                for (int i = 0; i < byteslen; i++) temp[i] = b[i];
                b = temp;
            }

            //Control Codes
            byte soh = 0x16;
            byte syn = 0x19;
            byte ack = 0x06;
            byte dle = 0x17;

            //Precodes
            byte esc = 0x1b;

            // Parse state lives in fields, so a frame split over several calls is rebuilt. Bytes
            // that arrive before any start byte are gathered from the current position.
            for (int i = 0; i < b.Length; i++)
            {
                // A start byte drops anything half-gathered and cancels a pending escape. The
                // start byte itself is kept as the packet's first byte.
                if (b[i] == soh)
                {
                    wecoescapetrig = false;
                    currentwecopacketpos = 0;
                    currentwecopacket[currentwecopacketpos++] = b[i];
                }
                else if (b[i] == syn) //Close of packet //End Of Message
                {
                    // The end byte is stored too, so the buffer handed to RawDeserialize holds the
                    // whole frame from start to end byte.
                    if (currentwecopacketpos < currentwecopacket.Length)
                    {
                        currentwecopacket[currentwecopacketpos++] = b[i];
                    }

                    // Each finished packet gets a new Job, so a thread started for one packet
                    // never shares its job with the next.
                    Job j = new Job();

                    //Convert bytes to structure
                    WECO_Trace trace = (WECO_Trace)RawDeserialize(currentwecopacket, typeof(WECO_Trace));

                    //Send ack
                    WECO_Response resp = new WECO_Response();
                    // The reply struct carries 0x17 as its response code and 0x19 as its end byte.
                    // It is written right after a single 0x06.
                    resp.rsp = (sbyte)dle; //DLE
                    resp.eom = (sbyte)syn;
                    byte[] respb = RawSerialize(resp);
                    // The 0x06 is sent as a one-character ASCII string before the serialized
                    // reply.
                    serialPort.Write(Encoding.ASCII.GetString(new byte[] { ack }, 0, 1));
                    serialPort.Write(respb, 0, respb.Length);

                    //Convert information to a job
                    j.JobNumber = new string(trace.jobnum).Trim('\0', ' ');
                    // The trace's DBL goes to the right tracer and is copied to the left below,
                    // since one trace serves both sides.
                    j.Right.Tracer.DistanceBetweenLenses = (decimal)trace.dbl;
                    // The start point and the points are in hundredths: 1234 becomes "12.34". The
                    // shape is the start point followed by the first 511 entries of points, one
                    // to a line.
                    double startpoint = (double)trace.startpoint / 100d;
                    string _shape = startpoint.ToString("F2");
                    // Reads points[0] through points[510], so the shape has 512 lines counting the
                    // start point.
                    for (int jj = 0; jj < 511; jj++)
                    {
                        _shape += "\r\n" + ((double)trace.points[jj] / 100d).ToString("F2");
                    }
                    j.Right.Tracer.Shape = _shape;

                    j.Left.Tracer.DistanceBetweenLenses = j.Right.Tracer.DistanceBetweenLenses;
                    // The left shape is made from the right one, not read from the trace.
                    j.Left.Tracer.Shape = ShapeFlipSideLeft(j.Right.Tracer.Shape);

                    //Hand the job over on a new thread
                    ThreadStart ts = delegate () { GotJob(j); };
                    // GotJob runs on its own thread, so this handler returns, clears the busy flag
                    // and can read the next frame while the job is handled.
                    new Thread(ts).Start();

                    // Done after the job is built, so the next frame's bytes go in from the start
                    // of the buffer.
                    currentwecopacketpos = 0;
                }
                else if (wecoescapetrig == true) //removes escape sequence and replaces the correct character
                {
                    // The byte after an escape keeps only its low 7 bits, so 0x9B is stored as
                    // 0x1B. Start and end bytes are tested before this branch, so they are never
                    // masked.
                    if (currentwecopacketpos < currentwecopacket.Length)
                    {
                        currentwecopacket[currentwecopacketpos++] = (byte)(b[i] & 0x7F);
                    }
                    wecoescapetrig = false;
                }
                else if (b[i] == esc)
                {
                    // The escape byte itself is not stored; it only marks the byte after it.
                    wecoescapetrig = true;
                }
                else
                {
                    // Other bytes are stored as they are. Bytes past the buffer's size are
                    // dropped.
                    if (currentwecopacketpos < currentwecopacket.Length)
                    {
                        currentwecopacket[currentwecopacketpos++] = b[i];
                    }
                }
            }

            bBusyWithReceive = false;
        }







        /// <summary>
        /// Clears the shared busy flag and the FTX buffer position, so the next byte starts a new
        /// packet.
        /// </summary>
        private void FTXReset()
        {
            bBusyWithReceive = false;

            currentftxpacketpos = 0;
        }

        /// <summary>
        /// Handles one DataReceived call in FTX mode. Text is gathered into currentftxpacket with
        /// every line break stored as a single LF. At the 0x04 byte the text is split into rows and
        /// read as tagged values plus shape points into a new Job, which is passed to GotJob on a
        /// new thread.
        /// </summary>
        void FTXReceiveData(object sender, SerialDataReceivedEventArgs e)
        {
            if (bBusyWithReceive == true) return;
            bBusyWithReceive = true;

            byte[] b = new byte[serialPort.BytesToRead];
            int byteslen = serialPort.BaseStream.Read(b, 0, b.Length);
            if (byteslen < b.Length)
            {
                byte[] temp = new byte[byteslen];
                for (int i = 0; i < byteslen; i++) temp[i] = b[i];
                b = temp;
            }

            //Control Codes
            byte acksof = 0x06;
            byte eototrs = 0x04;

            // The buffer position lives in a field, so rows split over several calls are joined
            // again.
            for (int i = 0; i < b.Length; i++)
            {
                // The 0x06 byte both starts a frame and acknowledges one. Each 0x06 received is
                // echoed back and starts a new packet; it is not part of the text, where it
                // would stick to the first row ("\x06JOB 123" would give job "\x06123").
                if (b[i] == acksof)
                {
                    //Send ack
                    serialPort.Write(Encoding.ASCII.GetString(new byte[] { acksof }, 0, 1));

                    currentftxpacketpos = 0;
                }
                else if (b[i] == eototrs) //Close of packet //End Of Message
                {
                    // The 0x04 byte is stored, so after decoding it sits at the end of the last
                    // row of text.
                    if (currentftxpacketpos < currentftxpacket.Length)
                    {
                        currentftxpacket[currentftxpacketpos++] = b[i];
                    }

                    Job j = new Job();

                    //Send ack
                    serialPort.Write(Encoding.ASCII.GetString(new byte[] { acksof }, 0, 1));

                    //Decode string
                    StringBuilder sb = new StringBuilder();
                    char[] chars = new char[currentftxpacketpos];
                    for (int byteCount = 0; byteCount < currentftxpacketpos; byteCount++)
                    {
                        chars[byteCount] = (char)currentftxpacket[byteCount];
                    }
                    sb.Append(chars, 0, chars.Length);

                    // The buffer only ever holds LF as a separator, so this split yields one entry
                    // per row.
                    string[] ftxdata = sb.ToString().Replace("\r\n", "\n").Replace("\n\r", "\n").Replace("\r", "\n").Split('\n');

                    // Counts point rows, to cut the first 400 into Shape and send the rest to
                    // ZData.
                    int lensrowcount = 0;
                    for (int sj = 0; sj < ftxdata.Length; sj++)
                    {
                        // Rows shorter than two characters, such as an empty row or one holding
                        // only the 0x04, are skipped.
                        if (ftxdata[sj].Length < 2) continue; //Check to make sure the row has data

                        // Tags are tested in order as substrings anywhere in the row, and the
                        // first match wins. A row holding both "JOB " and "DBL " is read only as
                        // JOB.
                        if (ftxdata[sj].Contains("JOB "))
                        {
                            j.JobNumber = ftxdata[sj].Replace("JOB ", "").Trim();
                        }
                        else if (ftxdata[sj].Contains("ID "))
                        {
                            j.OMA.OMAOperatorID = ftxdata[sj].Replace("ID ", "").Trim();
                        }
                        else if (ftxdata[sj].Contains("CIR3 "))
                        {
                            // Needs exactly two values split by single spaces. "CIR3 100.5 101.2"
                            // sets right 100.5 and left 101.2, while a double space gives three
                            // parts and the row is ignored.
                            string[] cir3arr = ftxdata[sj].Replace("CIR3 ", "").Trim().Split(' ');
                            if (cir3arr.Length == 2)
                            {
                                try
                                {
                                    // If the left value fails to parse, the right one already set
                                    // stays.
                                    j.Right.Tracer.Circumference = decimal.Parse(cir3arr[0].Trim());
                                    j.Left.Tracer.Circumference = decimal.Parse(cir3arr[1].Trim());
                                }
                                catch
                                {
                                }
                            }
                        }
                        else if (ftxdata[sj].Contains("AB "))
                        {
                            // A and B go only to the right tracer and are copied to the left after
                            // every row is read.
                            string[] abarr = ftxdata[sj].Replace("AB ", "").Trim().Split(' ');
                            if (abarr.Length == 2)
                            {
                                try
                                {
                                    j.Right.Tracer.FrameA = decimal.Parse(abarr[0].Trim());
                                    j.Right.Tracer.FrameB = decimal.Parse(abarr[1].Trim());
                                }
                                catch
                                {
                                }
                            }
                        }
                        else if (ftxdata[sj].Contains("DBL "))
                        {
                            try
                            {
                                // An unparsable DBL leaves the earlier value, which for a new Job
                                // is whatever Job starts with.
                                j.Right.Tracer.DistanceBetweenLenses = decimal.Parse(ftxdata[sj].Replace("DBL ", "").Trim());
                            }
                            catch
                            {
                               
                            }
                        }
                        else if (ftxdata[sj].Contains("MBD "))
                        {
                            try
                            {
                                // One MBD serves both sides.
                                j.Right.Prescription.MinimumBlankDiameter = decimal.Parse(ftxdata[sj].Replace("MBD ", "").Trim());
                                j.Left.Prescription.MinimumBlankDiameter = j.Right.Prescription.MinimumBlankDiameter;
                            }
                            catch
                            {
                                //Use what we already got for MBD
                            }
                        }
                        else if (ftxdata[sj].Contains("CIR "))
                        {
                            try
                            {
                                // CIR sets both sides and overwrites CIR3's separate values.
                                // Whichever of CIR3 and CIR comes later in the text wins.
                                j.Right.Tracer.Circumference = decimal.Parse(ftxdata[sj].Replace("CIR ", "").Trim());
                                j.Left.Tracer.Circumference = j.Right.Tracer.Circumference;
                            }
                            catch
                            {
                                //Use what we already got for CIR
                            }
                        }
                        else if (ftxdata[sj].Trim().Length > 0 && Char.IsDigit(ftxdata[sj].Trim()[0])) //Only good character, if its a number
                        {
                            // A row is taken as a point only when its first non-blank character is
                            // a digit, so a row starting with a sign is not taken as a point.
                            if (lensrowcount < 400)
                            {
                                //Give the shape to the right lens
                                lensrowcount++;
                                j.Right.Tracer.Shape += ftxdata[sj].Trim() + "\r\n";
                            }
                            else
                            {
                                // After 400 point rows, every further numeric row goes to ZData.
                                // Unlike Shape, ZData is not trimmed and keeps its final "\r\n".
                                j.Right.Tracer.ZData += ftxdata[sj].Trim() + "\r\n";
                            }
                        }
                    }


                    //Remove extra blank line
                    j.Right.Tracer.Shape = j.Right.Tracer.Shape.Trim();



                    //Copy properties from right to left since the FTX only gives us one side
                    j.Left.Tracer.FrameA = j.Right.Tracer.FrameA;
                    // FTX text carries one side, so A, B and DBL are copied and the left shape and
                    // ZData are made from the right ones.
                    j.Left.Tracer.FrameB = j.Right.Tracer.FrameB;
                    j.Left.Tracer.DistanceBetweenLenses = j.Right.Tracer.DistanceBetweenLenses;
                    // The left side is flipped only after the right shape is trimmed, so both
                    // sides lack a trailing line break.
                    j.Left.Tracer.Shape = ShapeFlipSideLeft(j.Right.Tracer.Shape);
                    j.Left.Tracer.ZData = ShapeFlipSideLeft(j.Right.Tracer.ZData);

                    //Hand the job over on a new thread
                    ThreadStart ts = delegate () { GotJob(j); };
                    // As in Weco mode, the job is handled on its own thread while this handler
                    // returns.
                    new Thread(ts).Start();

                    // The next frame starts at the buffer's start; the echoed 0x06 that begins it
                    // also resets the position.
                    currentftxpacketpos = 0;
                }
                else if (b[i] == 0x0D || b[i] == 0x0A) //Carriage returns
                {
                    //Replace with LinuxNewline
                    if (currentftxpacketpos > 0 && currentftxpacketpos < currentftxpacket.Length && currentftxpacket[currentftxpacketpos - 1] != 0x0A)
                    {
                        // CR, LF and any run of them become one LF. A break at the very start of a
                        // packet is dropped, so "\r\n\r\nJOB 1" is stored as "JOB 1".
                        currentftxpacket[currentftxpacketpos++] = 0x0A;
                    }
                }
                else
                {
                    // Any other byte is stored as it is, and bytes past the buffer's size are
                    // dropped.
                    if (currentftxpacketpos < currentftxpacket.Length)
                    {
                        currentftxpacket[currentftxpacketpos++] = b[i];
                    }
                }
            }

            bBusyWithReceive = false;
        }






        /// <summary>
        /// Only the lensmaker buffer position is reset; the shared busy flag is left as it is.
        /// </summary>
        private void LensmakerReset()
        {
            currentlensmakerpacketpos = 0;
        }


        /// <summary>
        /// Uses the enum's integer value as the pad type.
        /// </summary>
        char[] mypad(string s, MyPadEnum type)
        {
            return mypad(s, (int)type);
        }

        /// <summary>
        /// Types 0–6 parse s as a number and format it to a fixed width, while 10 and 11 treat it
        /// as text. Any other type returns s unchanged, as do 7–9 after parsing.
        /// </summary>
        char[] mypad(string s, int type)
        {
            if (type < 10) //Number
            {
                // If s does not parse, TryParse leaves num at 0, so type 0 gives " 00.00". Parsing
                // and the decimal mark follow the current culture.
                double num = 0;
                double.TryParse(s, out num);

                // PadLeft only adds spaces on the left and never cuts. With type 0, "3.5" gives "
                // 03.50" (6 chars), while "-123.5" gives "-123.50", longer than 6.
                if (type == 0) return num.ToString("00.00").PadLeft(6).ToCharArray();
                else if (type == 1) return num.ToString("00.00").PadLeft(5).ToCharArray();
                else if (type == 2) return num.ToString("000").PadLeft(4).ToCharArray();
                else if (type == 3) return num.ToString("00.0").PadLeft(4).ToCharArray();
                else if (type == 4) return num.ToString("0.000").PadLeft(5).ToCharArray();
                else if (type == 5) return num.ToString("00.0").PadLeft(5).ToCharArray();
                else if (type == 6) return num.ToString("0.000").PadLeft(6).ToCharArray();
            }
            else //String
            {
                // Type 10 right-aligns text in 10 characters, and longer text is kept whole.
                if (type == 10) return s.PadLeft(10, ' ').ToCharArray();
                else if (type == 11) return s.ToCharArray();
            }

            // Reached for types 7–9 and above 11, and returns the text unchanged.
            return s.ToCharArray();
        }

        /// <summary>
        /// Cleans a numeric text to a plain number with no leading zeros. After OnlyNumericVal,
        /// "007.50" becomes "7.50", ".25" or "0.25" becomes "0.25", and "000" or "" becomes "0".
        /// </summary>
        private string FixGeneratorValue(string val)
        {
            val = val.Trim();
            val = OnlyNumericVal(val);
            val = val.TrimStart('0');
            // A value that lost its leading zero before the point gets one back, so ".25" is sent
            // as "0.25".
            if (val.Length > 0 && val[0] == '.') val = "0" + val;
            if (val.Length == 0) val = "0";
            return val;
        }

        /// <summary>
        /// Keeps only characters Char.IsNumber accepts, in order: "J-0123" gives "0123". Input with
        /// none gives "".
        /// </summary>
        private string OnlyNumericJobNum(string jobnum)
        {
            string newjobnum = "";
            for (int i = 0; i < jobnum.Length; i++)
            {
                if (Char.IsNumber(jobnum[i])) newjobnum += jobnum[i];
            }

            return newjobnum; 
        }

        /// <summary>
        /// Gives the digits of a job number with leading zeros removed: " J-00123 " becomes "123".
        /// An all-zero number such as "000" becomes "", unlike FixGeneratorValue, which returns
        /// "0".
        /// </summary>
        private string FixJobNum(string jobnum)
        {
            jobnum = jobnum.Trim();
            jobnum = OnlyNumericJobNum(jobnum);
            jobnum = jobnum.TrimStart('0');
            return jobnum;
        }
    }
}
