/*
 * Fetches one job's data from a machine over this.serialPort and copies it into the Job passed in,
 * choosing the exchange by j.Com.DeviceType. StepOne and StepTwo use a short text handshake and
 * then read key=value style text. LensMaker150 and LensMaker170 exchange one fixed-layout binary
 * packet each way. OMA sends text packets and may first run an INI exchange to learn a device ID.
 * Every branch reports its outcome through JobSuccess and JobResponse on the same Job. One catch
 * around the whole switch turns any exception into a failed result, so callers get a Job back
 * rather than an exception.
 */
using System;
using System.Collections;
using System.IO.Ports;
using System.Text;

namespace galraVel
{
   public partial class galraVel
   {
      /// <summary>
      /// Expects j.Com.DeviceType and j.JobNumber to be set, plus the j.OMA settings for OMA
      /// devices. It fills fields on j and returns j; for OMA it returns the Job that
      /// OMAFillFromUpload hands back. Callers should read JobSuccess and JobResponse to learn what
      /// happened, not check for exceptions.
      /// </summary>
      public Job DeviceGet(Job j)
      {
         // Starting from false means any path that never reaches an explicit success reports
         // failure. A device type not handled by the switch does no I/O and returns with
         // JobSuccess false and JobResponse left as the caller set it.
         j.JobSuccess = false;

         try
         {
            // Each case is a separate block, so constants and locals such as c, s and endTime can
            // be declared again in each case without clashing.
            switch (j.Com.DeviceType)
            {
               // StepOne sends BL1, needs ACK in reply, then sends the job number, needs ACK again
               // (NAK means not found) and collects text until EOT or DC2 arrives or 10 seconds
               // pass.
               case ComCfg.DeviceTypes.StepOne:
               {
                  // These are the ASCII control codes the StepOne and StepTwo exchanges use as
                  // replies and terminators. The StepTwo block declares the same set again because
                  // each case has its own scope.
                  const char EOT = (char) 4;
                  const char DC2 = (char) 18;
                  const char ACK = (char) 6;
                  const char NAK = (char) 21;
                  const char TAB = (char) 9;

                  // WriteLine appends the port's NewLine string after "BL1". The single ReadChar
                  // that follows expects the one-character reply to come before any other data.
                  this.serialPort.WriteLine("BL1");

                  // ReadChar blocks until one character arrives or the port's ReadTimeout runs
                  // out. A TimeoutException goes to the catch at the bottom, so JobResponse then
                  // holds the exception text, not the "did not respond to init" message.
                  char c = (char) this.serialPort.ReadChar();

                  if(c == ACK)
                  {
                     // The job number is sent only after the first ACK. The reply to it has three
                     // outcomes: ACK goes on to read the data, NAK gives "Job not found.", and any
                     // other character gives "Unknown character".
                     this.serialPort.WriteLine(j.JobNumber);
                     c = (char) this.serialPort.ReadChar();

                     if(c == ACK)
                     {
                        // The 10-second deadline uses wall-clock time. The loop keeps appending
                        // whatever ReadExisting returns and stops as soon as EOT or DC2 appears
                        // anywhere in s. Bytes that arrived in the same read after the terminator
                        // stay in s and go through the cleanup below.
                        DateTime endTime = DateTime.Now.AddSeconds(10);
                        string s = "" ;
                        while(s.IndexOf(EOT) == -1 && s.IndexOf(DC2) == -1 && DateTime.Now < endTime)
                        {
                           s = s + this.serialPort.ReadExisting();
                        }

                        // The loop can end either by finding a terminator or by passing the
                        // deadline. Testing for the terminators again tells the two apart, so text
                        // that came without EOT or DC2 is treated as a timeout even if it holds
                        // data.
                        if(s.IndexOf(EOT) == -1 && s.IndexOf(DC2) == -1)
                        {
                           j.JobSuccess = false;
                           j.JobResponse = "Timeout waiting on job information from machinery interface.";
                        }
                        else
                        {
                           // Tabs become spaces. ACK, NAK, EOT, DC2 and every carriage return are
                           // removed, the result is trimmed, and it is wrapped in newlines. For
                           // example "JOB=42\r\nOPC=7\x04" becomes "\nJOB=42\nOPC=7\n", so every
                           // line, the first and last included, sits between two newlines.
                           s = "\n" + s.Replace(TAB,' ').Replace(ACK,'\r').Replace(NAK,'\r').Replace(EOT,'\r').Replace(DC2,'\r').Replace("\r","").Trim() + "\n";

                           // get shared job information
                           j.JobNumber  =  this.GetStepOneData(s,"JOB",j.JobNumber);

                           // get Right lens information
                           j.Right.Lens.OPC             =  this.GetStepOneData_Right(s,"OPC","");
                           // Each numeric value is passed straight to decimal.Parse, which uses
                           // the current culture's number format. Text that does not parse throws
                           // FormatException and lands in the catch. Fields assigned before the
                           // failing key keep their new values, and the fields after it keep their
                           // old ones.
                           j.Right.Lens.BlankDiameter   =  decimal.Parse(this.GetStepOneData_Right(s,"DIAM","0.00"));

                           // The double cast drops the fractional part toward zero. "92.8" becomes
                           // 92 and "-0.5" becomes 0. A value outside the int range throws
                           // OverflowException, which the catch reports.
                           j.Right.Prescription.CylinderAxis            =  (decimal) (int) decimal.Parse(this.GetStepOneData_Right(s,"AXIS","0"));
                           j.Right.Lens.SegInset                        =  decimal.Parse(this.GetStepOneData_Right(s,"SEGIN","0.00"));
                           j.Right.Lens.SegDown                         =  decimal.Parse(this.GetStepOneData_Right(s,"SEGDN","0.00"));
                           j.Right.Lens.BlankFront                      =  decimal.Parse(this.GetStepOneData_Right(s,"FRNT","0.00"));
                           j.Right.SurfaceBlocker.PrismAngle            =  decimal.Parse(this.GetStepOneData_Right(s,"ANGL","0.00"));
                           j.Right.SurfaceBlocker.SurfaceBlockToBlankCenterIn  =  decimal.Parse(this.GetStepOneData_Right(s,"BLKIN","0.00"));
                           // BLKDN is stored with its sign flipped. "1.50" becomes -1.50 in
                           // SurfaceBlockToBlankCenterUp, and "-2.00" becomes 2.00.
                           j.Right.SurfaceBlocker.SurfaceBlockToBlankCenterUp  =  decimal.Parse(this.GetStepOneData_Right(s,"BLKDN","0.00")) * -1;
                           // Only the strings "1" to "6" are mapped. Any other TYPE text matches
                           // no case, so LensType keeps whatever value the Job already held.
                           switch(this.GetStepOneData_Right(s,"TYPE","1"))
                           {
                              case "1":
                                 j.Right.Lens.LensType = LensData.LensTypes.SingleVision;
                                 break;
                              case "2":
                                 j.Right.Lens.LensType = LensData.LensTypes.Progressive;
                                 break;
                              case "3":
                                 j.Right.Lens.LensType = LensData.LensTypes.FlatTop;
                                 break;
                              case "4":
                                 j.Right.Lens.LensType = LensData.LensTypes.RoundSeg;
                                 break;
                              case "5":
                                 j.Right.Lens.LensType = LensData.LensTypes.Executive;
                                 break;
                              case "6":
                                 j.Right.Lens.LensType = LensData.LensTypes.Special;
                                 break;
                           }

                           j.Right.Lens.SegWidth        =  decimal.Parse(this.GetStepOneData_Right(s,"SEGW","0.00"));

                           // EXEC and PAL both write AddPower, and they are read in that order, so
                           // PAL wins when both are present. EXEC "1.25" with PAL "2.00" gives
                           // 2.00. With neither present, AddPower is not touched.
                           string ADD = this.GetStepOneData_Right(s,"EXEC","");
                           if(ADD.Length > 0)
                           {
                              j.Right.Prescription.AddPower = decimal.Parse(ADD);
                           }

                           ADD = this.GetStepOneData_Right(s,"PAL","");
                           if(ADD.Length > 0)
                           {
                              j.Right.Prescription.AddPower = decimal.Parse(ADD);
                           }

                           // use Spec field if it was provided
                           string spec = this.GetStepOneData_Right(s,"SPEC","");
                           // An empty SPEC leaves LenticularDiameter as it was. Non-empty text
                           // that is not a number throws in decimal.Parse.
                           if(spec.Length > 0)
                           {
                              j.Right.SurfaceBlocker.LenticularDiameter = decimal.Parse(spec);
                           }


                           j.Right.Lens.LensName      =  this.GetStepOneData_Right(s,"NAME","");
                           // These three edging values go into SurfaceBlocker for StepOne. The
                           // StepTwo case fills FinishBlocker fields instead.
                           j.Right.SurfaceBlocker.EdgingDecentrationA = decimal.Parse(this.GetStepOneData_Right(s,"EDA","0.00"));
                           j.Right.SurfaceBlocker.EdgingDecentrationB = decimal.Parse(this.GetStepOneData_Right(s,"EDB","0.00"));
                           j.Right.SurfaceBlocker.EffectiveDiameter   = decimal.Parse(this.GetStepOneData_Right(s,"ED","0.00"));

                           // get Left lens info
                           j.Left.Lens.OPC              =  this.GetStepOneData_Left(s,"OPC","");
                           // The left block repeats the right block key for key, through
                           // GetStepOneData_Left. Keeping the two blocks in the same order keeps
                           // the parse, and the point where a bad value stops it, the same for
                           // both eyes.
                           j.Left.Lens.BlankDiameter    =  decimal.Parse(this.GetStepOneData_Left(s,"DIAM","0.00"));

                           j.Left.Prescription.CylinderAxis             =  (decimal) (int) decimal.Parse(this.GetStepOneData_Left(s,"AXIS","0"));
                           j.Left.Lens.SegInset                         =  decimal.Parse(this.GetStepOneData_Left(s,"SEGIN","0.00"));
                           j.Left.Lens.SegDown                          =  decimal.Parse(this.GetStepOneData_Left(s,"SEGDN","0.00"));
                           j.Left.Lens.BlankFront                       =  decimal.Parse(this.GetStepOneData_Left(s,"FRNT","0.00"));
                           j.Left.SurfaceBlocker.PrismAngle             =  decimal.Parse(this.GetStepOneData_Left(s,"ANGL","0.00"));
                           j.Left.SurfaceBlocker.SurfaceBlockToBlankCenterIn   =  decimal.Parse(this.GetStepOneData_Left(s,"BLKIN","0.00"));
                           j.Left.SurfaceBlocker.SurfaceBlockToBlankCenterUp   =  decimal.Parse(this.GetStepOneData_Left(s,"BLKDN","0.00")) * -1;
                           switch(this.GetStepOneData_Left(s,"TYPE","1"))
                           {
                              case "1":
                                 j.Left.Lens.LensType = LensData.LensTypes.SingleVision;
                                 break;
                              case "2":
                                 j.Left.Lens.LensType = LensData.LensTypes.Progressive;
                                 break;
                              case "3":
                                 j.Left.Lens.LensType = LensData.LensTypes.FlatTop;
                                 break;
                              case "4":
                                 j.Left.Lens.LensType = LensData.LensTypes.RoundSeg;
                                 break;
                              case "5":
                                 j.Left.Lens.LensType = LensData.LensTypes.Executive;
                                 break;
                              case "6":
                                 j.Left.Lens.LensType = LensData.LensTypes.Special;
                                 break;
                           }

                           j.Left.Lens.SegWidth         =  decimal.Parse(this.GetStepOneData_Left(s,"SEGW","0.00"));

                           ADD = this.GetStepOneData_Left(s,"EXEC","");
                           if(ADD.Length > 0)
                           {
                              j.Left.Prescription.AddPower = decimal.Parse(ADD);
                           }

                           ADD = this.GetStepOneData_Left(s,"PAL","");
                           if(ADD.Length > 0)
                           {
                              j.Left.Prescription.AddPower = decimal.Parse(ADD);
                           }

                           // use Spec field if it was provided
                           spec = this.GetStepOneData_Left(s,"SPEC","");
                           if(spec.Length > 0)
                           {
                              j.Left.SurfaceBlocker.LenticularDiameter = decimal.Parse(spec);
                           }

                           j.Left.Lens.LensName       =  this.GetStepOneData_Left(s,"NAME","");
                           j.Left.SurfaceBlocker.EdgingDecentrationA = decimal.Parse(this.GetStepOneData_Left(s,"EDA","0.00"));
                           j.Left.SurfaceBlocker.EdgingDecentrationB = decimal.Parse(this.GetStepOneData_Left(s,"EDB","0.00"));
                           j.Left.SurfaceBlocker.EffectiveDiameter   = decimal.Parse(this.GetStepOneData_Left(s,"ED","0.00"));

                           // which lenses should we run
                           if(j.Right.Lens.BlankDiameter > 0 && j.Left.Lens.BlankDiameter > 0)
                           {
                              // The side is chosen by which blank diameters are above zero. For
                              // example, right 70.00 and left 0.00 gives Right, and only the right
                              // shape is read. If neither is above zero, JobSide and both
                              // Tracer.Shape values stay unchanged, and the job is still marked
                              // received below.
                              j.JobSide = Job.JobSides.Both;
                              // The chained assignment calls GetStepOneData_Shape once and stores
                              // that single returned value in both eyes' Tracer.Shape.
                              j.Right.Tracer.Shape  =  j.Left.Tracer.Shape  =  this.GetStepOneData_Shape(s);
                           }
                           else if(j.Right.Lens.BlankDiameter > 0)
                           {
                              // only the right lens needs to be ran
                              j.JobSide = Job.JobSides.Right;
                              j.Right.Tracer.Shape  =  this.GetStepOneData_Shape(s);
                           }
                           else if(j.Left.Lens.BlankDiameter > 0)
                           {
                              // only the left lens needs to be ran
                              j.JobSide = Job.JobSides.Left;
                              j.Left.Tracer.Shape   =  this.GetStepOneData_Shape(s);
                           }

                           // Success is set only after every parse above has finished. An
                           // exception anywhere earlier skips this line, and the catch sets the
                           // failure response.
                           j.JobSuccess  =  true;
                           j.JobResponse =  "Received job";
                        }
                     }
                     else if(c == NAK)
                     {
                        // NAK here answers the job number, not the BL1 init, so it means the
                        // device rejected this particular job.
                        j.JobSuccess = false;
                        j.JobResponse = "Job not found.";
                     }
                     else
                     {
                        j.JobSuccess = false;
                        // The reply character is appended as it is, so a control character shows
                        // up raw in JobResponse.
                        j.JobResponse = "Unknown character " + c;
                     }
                  }
                  else
                  {
                     j.JobSuccess = false;
                     // Any first reply other than ACK ends the exchange before the job number is
                     // sent.
                     j.JobResponse = "Machinery interface did not respond to init.";
                  }
                  break;
               }
               // StepTwo uses the same BL-command, ACK, job-number and terminator exchange as
               // StepOne, with "BL2" as the command. It reads finishing and prescription fields
               // into FinishBlocker, Prescription and Tracer, and some keys differ, such as SEG
               // here in place of SEGW.
               case ComCfg.DeviceTypes.StepTwo:
               {
                  const char EOT = (char) 4;
                  const char DC2 = (char) 18;
                  const char ACK = (char) 6;
                  const char NAK = (char) 21;
                  const char TAB = (char) 9;

                  this.serialPort.WriteLine("BL2");

                  char c = (char) this.serialPort.ReadChar();

                  if(c == ACK)
                  {
                     this.serialPort.WriteLine(j.JobNumber);
                     c = (char) this.serialPort.ReadChar();

                     if(c == ACK)
                     {
                        DateTime endTime = DateTime.Now.AddSeconds(10);
                        string s = "\n" ;
                        while(s.IndexOf(EOT) == -1 && s.IndexOf(DC2) == -1 && DateTime.Now < endTime)
                        {
                           s = s + this.serialPort.ReadExisting();
                        }

                        if(s.IndexOf(EOT) == -1 && s.IndexOf(DC2) == -1)
                        {
                           j.JobSuccess = false;
                           j.JobResponse = "Timeout waiting on job information from machinery interface.";
                        }
                        else
                        {
                           // This applies the same cleanup as in StepOne. Control codes and
                           // carriage returns are dropped, tabs become spaces, and the text is
                           // wrapped in one newline at each end.
                           s = "\n" + s.Replace(TAB,' ').Replace(ACK,'\r').Replace(NAK,'\r').Replace(EOT,'\r').Replace(DC2,'\r').Replace("\r","").Trim() + "\n";

                           // get shared job information
                           j.JobNumber = this.GetStepOneData(s,"JOB",j.JobNumber);

                           // get Right lens information
                           j.Right.Lens.OPC = this.GetStepOneData_Right(s,"OPC","");

                           switch(this.GetStepOneData_Right(s,"TYPE","1"))
                           {
                              case "1":
                                 j.Right.Lens.LensType = LensData.LensTypes.SingleVision;
                                 break;
                              case "2":
                                 j.Right.Lens.LensType = LensData.LensTypes.Progressive;
                                 break;
                              case "3":
                                 j.Right.Lens.LensType = LensData.LensTypes.FlatTop;
                                 break;
                              case "4":
                                 j.Right.Lens.LensType = LensData.LensTypes.RoundSeg;
                                 break;
                              case "5":
                                 j.Right.Lens.LensType = LensData.LensTypes.Executive;
                                 break;
                              case "6":
                                 j.Right.Lens.LensType = LensData.LensTypes.Special;
                                 break;
                           }

                           // StepTwo reads the segment width from the key SEG, while StepOne reads
                           // it from SEGW.
                           j.Right.Lens.SegWidth = decimal.Parse(this.GetStepOneData_Right(s,"SEG","0.00"));

                           string ADD = this.GetStepOneData_Right(s,"EXEC","");
                           if(ADD.Length > 0)
                           {
                              j.Right.Prescription.AddPower = decimal.Parse(ADD);
                           }

                           ADD = this.GetStepOneData_Right(s,"PAL","");
                           if(ADD.Length > 0)
                           {
                              j.Right.Prescription.AddPower = decimal.Parse(ADD);
                           }

                           // use Spec field if it was provided
                           string spec = this.GetStepOneData_Right(s,"SPEC","");
                           if(spec.Length > 0)
                           {
                              // In this case the SPEC value goes to
                              // FinishBlocker.LenticularDiameter, not to SurfaceBlocker as in
                              // StepOne, and it is still only set when non-empty.
                              j.Right.FinishBlocker.LenticularDiameter = decimal.Parse(spec);
                           }

                           j.Right.Lens.LensName                        =  this.GetStepOneData_Right(s,"NAME","");
                           // A result of zero, whether the key was missing or sent as "0.00",
                           // falls back to FINST. FSEGIN "0.00" with FINST "2.5" gives 2.5. FSEGIN
                           // "-1.0" is kept and FINST is not read.
                           j.Right.FinishBlocker.SegInsetFromBlockCenter =  decimal.Parse(this.GetStepOneData_Right(s,"FSEGIN","0.00"));
                           if(j.Right.FinishBlocker.SegInsetFromBlockCenter == 0)
                           {
                              j.Right.FinishBlocker.SegInsetFromBlockCenter =  decimal.Parse(this.GetStepOneData_Right(s,"FINST","0.00"));
                           }

                           // This uses the same zero-means-fallback rule. FDROP is read only when
                           // FSEGDN came back as zero.
                           j.Right.FinishBlocker.SegDownFromBlockCenter =  decimal.Parse(this.GetStepOneData_Right(s,"FSEGDN","0.00"));
                           if(j.Right.FinishBlocker.SegDownFromBlockCenter == 0)
                           {
                              j.Right.FinishBlocker.SegDownFromBlockCenter =  decimal.Parse(this.GetStepOneData_Right(s,"FDROP","0.00"));
                           }

                           // Here the cylinder axis comes from FCYL rather than AXIS, and it is
                           // truncated to a whole number the same way as in StepOne.
                           j.Right.Prescription.CylinderAxis            =  (decimal) (int) decimal.Parse(this.GetStepOneData_Right(s,"FCYL","0"));
                           j.Right.FinishBlocker.OCInFromBlockCenter    =  decimal.Parse(this.GetStepOneData_Right(s,"OCIN","0.00"));

                           // OCDROP is read only when OCDN parses to zero. Any non-zero OCDN,
                           // negative values included, is kept as it is.
                           j.Right.FinishBlocker.OCDownFromBlockCenter =  decimal.Parse(this.GetStepOneData_Right(s,"OCDN","0.00"));
                           if(j.Right.FinishBlocker.OCDownFromBlockCenter == 0)
                           {
                              j.Right.FinishBlocker.OCDownFromBlockCenter =  decimal.Parse(this.GetStepOneData_Right(s,"OCDROP","0.00"));
                           }

                           j.Right.FinishBlocker.OCDownAlt_BelowOpticalCenter         =  decimal.Parse(this.GetStepOneData_Right(s,"BOC","0.00"));
                           j.Right.Prescription.FarInterpupillaryDistance  =  decimal.Parse(this.GetStepOneData_Right(s,"PD","0.00"));
                           j.Right.Prescription.NearInterpupillaryDistance =  decimal.Parse(this.GetStepOneData_Right(s,"NPD","0.00"));
                           // The frame dimensions use the one-letter keys A and B, next to the
                           // longer keys such as PDA, PDB and ATOL.
                           j.Right.Tracer.FrameA = decimal.Parse(this.GetStepOneData_Right(s,"A","0.00"));
                           j.Right.Tracer.FrameB = decimal.Parse(this.GetStepOneData_Right(s,"B","0.00"));
                           j.Right.Tracer.DistanceBetweenLenses         =  decimal.Parse(this.GetStepOneData_Right(s,"DBL","0.00"));
                           j.Right.Prescription.SegHeight               =  decimal.Parse(this.GetStepOneData_Right(s,"SEGH","0.00"));
                           j.Right.FinishBlocker.SegDownFromFrameCenter =  decimal.Parse(this.GetStepOneData_Right(s,"SEGD","0.00"));
                           j.Right.FinishBlocker.OCHeightFromFrameCenter =  decimal.Parse(this.GetStepOneData_Right(s,"OCH","0.00"));
                           j.Right.FinishBlocker.OCDownFromFrameCenter =  decimal.Parse(this.GetStepOneData_Right(s,"OCD","0.00"));
                           j.Right.FinishBlocker.PatternDecentrationA  =  decimal.Parse(this.GetStepOneData_Right(s,"PDA","0.00"));
                           j.Right.FinishBlocker.PatternDecentrationB  =  decimal.Parse(this.GetStepOneData_Right(s,"PDB","0.00"));
                           j.Right.Lens.BlankFront                      =  decimal.Parse(this.GetStepOneData_Right(s,"FRNT","0.00"));
                           // These keys fill the sphere and cylinder powers that the StepOne case
                           // never sets.
                           j.Right.Prescription.SpherePower             =  decimal.Parse(this.GetStepOneData_Right(s,"SPHP","0.00"));
                           j.Right.Prescription.CylinderPower           =  decimal.Parse(this.GetStepOneData_Right(s,"CYLP","0.00"));
                           j.Right.Prescription.CylinderAxis            =  (decimal) (int) decimal.Parse(this.GetStepOneData_Right(s,"FCYL","0"));
                           // The A and B tolerances are the last right-eye fields read. A parse
                           // failure before them leaves them unchanged.
                           j.Right.FinishBlocker.DimensionToleranceA    =  decimal.Parse(this.GetStepOneData_Right(s,"ATOL","0.00"));
                           j.Right.FinishBlocker.DimensionToleranceB    =  decimal.Parse(this.GetStepOneData_Right(s,"BTOL","0.00"));

                           // get Left lens info
                           j.Left.Lens.OPC = this.GetStepOneData_Left(s,"OPC","");

                           // This uses the same "1" to "6" mapping as the right eye. Any other
                           // text leaves the left LensType unchanged.
                           switch(this.GetStepOneData_Left(s,"TYPE","1"))
                           {
                              case "1":
                                 j.Left.Lens.LensType = LensData.LensTypes.SingleVision;
                                 break;
                              case "2":
                                 j.Left.Lens.LensType = LensData.LensTypes.Progressive;
                                 break;
                              case "3":
                                 j.Left.Lens.LensType = LensData.LensTypes.FlatTop;
                                 break;
                              case "4":
                                 j.Left.Lens.LensType = LensData.LensTypes.RoundSeg;
                                 break;
                              case "5":
                                 j.Left.Lens.LensType = LensData.LensTypes.Executive;
                                 break;
                              case "6":
                                 j.Left.Lens.LensType = LensData.LensTypes.Special;
                                 break;
                           }

                           // The left segment width also comes from SEG, matching the right eye in
                           // this case.
                           j.Left.Lens.SegWidth = decimal.Parse(this.GetStepOneData_Left(s,"SEG","0.00"));

                           ADD = this.GetStepOneData_Left(s,"EXEC","");
                           if(ADD.Length > 0)
                           {
                              j.Left.Prescription.AddPower = decimal.Parse(ADD);
                           }

                           ADD = this.GetStepOneData_Left(s,"PAL","");
                           if(ADD.Length > 0)
                           {
                              j.Left.Prescription.AddPower = decimal.Parse(ADD);
                           }

                           // use Spec field if it was provided
                           spec = this.GetStepOneData_Left(s,"SPEC","");
                           if(spec.Length > 0)
                           {
                              j.Left.FinishBlocker.LenticularDiameter = decimal.Parse(spec);
                           }

                           j.Left.Lens.LensName                         =  this.GetStepOneData_Left(s,"NAME","");
                           // The left eye uses the same zero-triggered fallbacks, FSEGIN to FINST
                           // and FSEGDN to FDROP, in the same order as the right.
                           j.Left.FinishBlocker.SegInsetFromBlockCenter =  decimal.Parse(this.GetStepOneData_Left(s,"FSEGIN","0.00"));
                           if(j.Left.FinishBlocker.SegInsetFromBlockCenter == 0)
                           {
                              j.Left.FinishBlocker.SegInsetFromBlockCenter =  decimal.Parse(this.GetStepOneData_Left(s,"FINST","0.00"));
                           }

                           j.Left.FinishBlocker.SegDownFromBlockCenter =  decimal.Parse(this.GetStepOneData_Left(s,"FSEGDN","0.00"));
                           if(j.Left.FinishBlocker.SegDownFromBlockCenter == 0)
                           {
                              j.Left.FinishBlocker.SegDownFromBlockCenter =  decimal.Parse(this.GetStepOneData_Left(s,"FDROP","0.00"));
                           }

                           j.Left.Prescription.CylinderAxis             =  (decimal) (int) decimal.Parse(this.GetStepOneData_Left(s,"FCYL","0"));
                           j.Left.FinishBlocker.OCInFromBlockCenter     =  decimal.Parse(this.GetStepOneData_Left(s,"OCIN","0.00"));

                           j.Left.FinishBlocker.OCDownFromBlockCenter =  decimal.Parse(this.GetStepOneData_Left(s,"OCDN","0.00"));
                           if(j.Left.FinishBlocker.OCDownFromBlockCenter == 0)
                           {
                              j.Left.FinishBlocker.OCDownFromBlockCenter =  decimal.Parse(this.GetStepOneData_Left(s,"OCDROP","0.00"));
                           }

                           j.Left.FinishBlocker.OCDownAlt_BelowOpticalCenter          =  decimal.Parse(this.GetStepOneData_Left(s,"BOC","0.00"));
                           j.Left.Prescription.FarInterpupillaryDistance  =  decimal.Parse(this.GetStepOneData_Left(s,"PD","0.00"));
                           j.Left.Prescription.NearInterpupillaryDistance =  decimal.Parse(this.GetStepOneData_Left(s,"NPD","0.00"));
                           j.Left.Tracer.FrameA                         =  decimal.Parse(this.GetStepOneData_Left(s,"A","0.00"));
                           j.Left.Tracer.FrameB                         =  decimal.Parse(this.GetStepOneData_Left(s,"B","0.00"));
                           j.Left.Tracer.DistanceBetweenLenses          =  decimal.Parse(this.GetStepOneData_Left(s,"DBL","0.00"));
                           j.Left.Prescription.SegHeight                =  decimal.Parse(this.GetStepOneData_Left(s,"SEGH","0.00"));
                           j.Left.FinishBlocker.SegDownFromFrameCenter  =  decimal.Parse(this.GetStepOneData_Left(s,"SEGD","0.00"));
                           j.Left.FinishBlocker.OCHeightFromFrameCenter =  decimal.Parse(this.GetStepOneData_Left(s,"OCH","0.00"));
                           j.Left.FinishBlocker.OCDownFromFrameCenter   =  decimal.Parse(this.GetStepOneData_Left(s,"OCD","0.00"));
                           j.Left.FinishBlocker.PatternDecentrationA    =  decimal.Parse(this.GetStepOneData_Left(s,"PDA","0.00"));
                           j.Left.FinishBlocker.PatternDecentrationB    =  decimal.Parse(this.GetStepOneData_Left(s,"PDB","0.00"));
                           j.Left.Lens.BlankFront                       =  decimal.Parse(this.GetStepOneData_Left(s,"FRNT","0.00"));
                           j.Left.Prescription.SpherePower              =  decimal.Parse(this.GetStepOneData_Left(s,"SPHP","0.00"));
                           j.Left.Prescription.CylinderPower            =  decimal.Parse(this.GetStepOneData_Left(s,"CYLP","0.00"));
                           j.Left.Prescription.CylinderAxis             =  (decimal) (int) decimal.Parse(this.GetStepOneData_Left(s,"FCYL","0"));
                           j.Left.FinishBlocker.DimensionToleranceA     =  decimal.Parse(this.GetStepOneData_Left(s,"ATOL","0.00"));
                           j.Left.FinishBlocker.DimensionToleranceB     =  decimal.Parse(this.GetStepOneData_Left(s,"BTOL","0.00"));

                           // which lenses should we run
                           if(j.Right.Lens.LensName.Length > 0 && j.Left.Lens.LensName.Length > 0)
                           {
                              // StepTwo chooses the side by non-empty lens names rather than blank
                              // diameters. A NAME on both eyes gives Both. If neither eye has a
                              // NAME, JobSide and the shapes stay unchanged, and JobSuccess is
                              // still set true below.
                              j.JobSide = Job.JobSides.Both;
                              j.Right.Tracer.Shape = j.Left.Tracer.Shape = this.GetStepOneData_Shape(s);
                           }
                           else if(j.Right.Lens.LensName.Length > 0)
                           {
                              // only the right lens needs to be ran
                              j.JobSide = Job.JobSides.Right;
                              j.Right.Tracer.Shape = this.GetStepOneData_Shape(s);
                           }
                           else if(j.Left.Lens.LensName.Length > 0)
                           {
                              // only the left lens needs to be ran
                              j.JobSide = Job.JobSides.Left;
                              j.Left.Tracer.Shape = this.GetStepOneData_Shape(s);
                           }

                           // Reaching this line means every StepTwo field parsed without throwing.
                           j.JobSuccess   =  true;
                           j.JobResponse  =  "Received job";
                        }
                     }
                     else if(c == NAK)
                     {
                        j.JobSuccess = false;
                        j.JobResponse = "Job not found.";
                     }
                     else
                     {
                        j.JobSuccess = false;
                        j.JobResponse = "Unknown character " + c;
                     }
                  }
                  else
                  {
                     j.JobSuccess = false;
                     j.JobResponse = "Machinery interface did not respond to init.";
                  }
                  break;
               }
               // Both LensMaker types share this block. They differ only in the version text sent
               // and in how the cribbing value is read from the reply.
               case ComCfg.DeviceTypes.LensMaker150:
               case ComCfg.DeviceTypes.LensMaker170:
               {
                  // LMSTX and LMETX frame each packet. voidChar is the filler byte written into
                  // every unused byte of the request.
                  byte LMSTX = 2;
                  byte LMETX = 3;
                  byte voidChar = 22;

                  // The buffer is exactly the unmanaged size of Lensmaker_JobPacket. Every byte is
                  // filled with voidChar so that any field not set below goes out as that filler.
                  byte[] buff = new byte[System.Runtime.InteropServices.Marshal.SizeOf(typeof(Lensmaker_JobPacket))];
                  for(int i = 0; i < buff.Length; i++)
                  {
                     buff[i] = voidChar;
                  }

                  // The filled buffer is turned back into a struct, which gives a packet whose
                  // fields all start as filler. The lines that follow then overwrite only the
                  // fields the request needs.
                  Lensmaker_JobPacket jobPacket = (Lensmaker_JobPacket) RawDeserialize(buff,typeof(Lensmaker_JobPacket));
                  jobPacket.stx = LMSTX;
                  jobPacket.id = new char[]{'I', 'Q', 'S', '1'};

                  // The case labels let only the two LensMaker types into this block, so exactly
                  // one of these version strings is set: "01.50" for the 150 and "01.70" for the
                  // 170.
                  if(j.Com.DeviceType == ComCfg.DeviceTypes.LensMaker150)
                  {
                     jobPacket.ver = new char[]{'0', '1', '.', '5', '0'};
                  }
                  else if(j.Com.DeviceType == ComCfg.DeviceTypes.LensMaker170)
                  {
                     jobPacket.ver = new char[]{'0', '1', '.', '7', '0'};
                  }

                  jobPacket.command = new char[]{'0', '0', '0'};
                  // The job number goes through mypad with MyPadEnum.XXXXXXXXXX before it is
                  // stored in the fixed job field.
                  jobPacket.job = mypad(j.JobNumber, MyPadEnum.XXXXXXXXXX);
                  jobPacket.etx = LMETX;

                  // Write packet to port
                  byte[] buffer_write = this.RawSerialize(jobPacket);
                  // Write(byte[], ...) sends the serialized bytes exactly as they are, with no
                  // NewLine appended, unlike the WriteLine calls in the text protocols.
                  this.serialPort.Write(buffer_write, 0, buffer_write.Length);

                  // Read packet from port
                  byte[] buffer_read = new byte[2048];

                  // init values
                  int numRead = -1;
                  // The deadline is checked only between ReadChar calls. A ReadChar that blocks
                  // can go past the 10 seconds until the port's ReadTimeout, if one is set,
                  // throws.
                  DateTime endTime = DateTime.Now.AddSeconds(10);
                  // ReadChar returns an int, and the byte cast keeps its low eight bits. The first
                  // byte is read before the loop so the ETX test has a value on the first pass.
                  byte tmpBuffer_read = (byte) this.serialPort.ReadChar();
                  while(tmpBuffer_read != LMETX && DateTime.Now < endTime)
                  {
                     // numRead stays -1 until an STX is seen, so bytes before the first STX are
                     // thrown away. A later STX resets numRead to 0 and restarts the frame. With
                     // "x STX a STX b c ETX", only "STX b c" is kept.
                     if(tmpBuffer_read == LMSTX)
                     {
                        numRead = 0;
                     }

                     if(numRead != -1)
                     {
                        // The STX byte itself is stored at index 0, so the frame in buffer_read
                        // always starts with STX.
                        buffer_read[numRead] = tmpBuffer_read;
                        numRead = numRead + 1;
                     }

                     //read next
                     tmpBuffer_read = (byte) this.serialPort.ReadChar();
                  }


                  // Append last Char read to buffer if it is the ETX that ends a frame
                  if(tmpBuffer_read == LMETX && numRead != -1)
                  {
                     // The ETX is stored at index numRead, but numRead is not increased. For "STX
                     // a b ETX", numRead is 3 and the ETX sits at buffer_read[3].
                     buffer_read[numRead] = tmpBuffer_read;

                     // Deserialize response from job packet
                     Lensmaker_Response jobInfo = new Lensmaker_Response();

                     if(numRead >= 1)
                     {
                        // The response struct is read from buffer_read starting at its STX byte.
                        // Any bytes after the ETX are still zero, because a new byte array starts
                        // out all zero.
                        jobInfo = (Lensmaker_Response) RawDeserialize(buffer_read,typeof(Lensmaker_Response));

                        // The value 63 is the only eyeflag treated as "not found". Any other value
                        // gives "Got job". Lens fields are filled only for 82, 66 and 76, so other
                        // flags return success with no lens data copied.
                        if(jobInfo.header.eyeflag == 63)
                        {
                           j.JobSuccess = false;
                           j.JobResponse = "Job not found.";
                        }
                        else
                        {
                           // Success is set before the fields are parsed. If a later decimal.Parse
                           // throws, the catch sets JobSuccess back to false, but the fields
                           // already copied stay on the Job.
                           j.JobSuccess = true;
                           j.JobResponse = "Got job";

                           // get the eye1 information for the right lens
                           if (jobInfo.header.eyeflag == 82 /*R*/ || jobInfo.header.eyeflag == 66 /*B*/)
                           {
                              // Set Generator Cribbing
                              if (j.Com.DeviceType == ComCfg.DeviceTypes.LensMaker170)
                              {
                                 // On the 170, cribbing_diam doubles as a mode code, matched at
                                 // two decimals, so "1.0" and "1.00" alike: "0.00" is uncut,
                                 // "1.00" is disabled, "2.00" is oval with crib_hor and crib_ver
                                 // as the two diameters, and any other value is the diameter of a
                                 // circular crib. For example, 58.00 gives a circle of 58.00 on
                                 // both axes.
                                 switch (decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye1.cribbing_diam))).ToString("F2"))
                                 {
                                    case "0.00":
                                       j.Right.Generator.CribbingDiameterHorizontal = 0;
                                       j.Right.Generator.CribbingDiameterVertical = 0;
                                       j.Right.Generator.CribbingType = GeneratorData.CribbingTypes.Uncut;
                                       break;
                                    case "1.00":
                                       j.Right.Generator.CribbingDiameterHorizontal = 0;
                                       j.Right.Generator.CribbingDiameterVertical = 0;
                                       j.Right.Generator.CribbingType = GeneratorData.CribbingTypes.Disabled;
                                       break;
                                    case "2.00":
                                       j.Right.Generator.CribbingDiameterHorizontal = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye1.crib_hor)));
                                       j.Right.Generator.CribbingDiameterVertical = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye1.crib_ver)));
                                       j.Right.Generator.CribbingType = GeneratorData.CribbingTypes.Oval;
                                       break;
                                    default:
                                       // In the default case the value is parsed again and used
                                       // for both axes. A cribbing_diam of 62.5 gives 62.5
                                       // horizontal and 62.5 vertical.
                                       j.Right.Generator.CribbingDiameterHorizontal = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye1.cribbing_diam)));
                                       j.Right.Generator.CribbingDiameterVertical = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye1.cribbing_diam)));
                                       j.Right.Generator.CribbingType = GeneratorData.CribbingTypes.Circular;
                                       break;

                                 }
                              }
                              else
                              {
                                 // original is always a circular cribbing
                                 j.Right.Generator.CribbingDiameterHorizontal = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye1.cribbing_diam)));
                                 j.Right.Generator.CribbingDiameterVertical = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye1.cribbing_diam)));
                                 j.Right.Generator.CribbingType = GeneratorData.CribbingTypes.Circular;
                              }
                                 
                              // Each char-array field is turned into a string, passed through
                              // FixGeneratorValue, and then parsed. The first field that does not
                              // parse stops the rest of this eye and the whole branch.
                              j.Right.Generator.Base                    = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye1.lens_base)));
                              j.Right.Generator.Cross                   = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye1.lens_cross)));
                              j.Right.Generator.ThicknessActual         = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye1.gt_actual)));
                              j.Right.Generator.ThicknessCompensated    = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye1.gt_compen)));
                              j.Right.Generator.Prism                   = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye1.prism)));
                              j.Right.Generator.PrismAxis               = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye1.prism_axis)));
                              // Unlike the StepOne and StepTwo cases, the cylinder axis is stored
                              // here without truncation, so a fractional axis such as 45.5 is
                              // kept.
                              j.Right.Prescription.CylinderAxis         = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye1.cylinder_axis)));
                              j.Right.Generator.HorizontalDecentration  = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye1.horiz_decentration)));
                              j.Right.Generator.VerticalDecentration    = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye1.vert_decentration)));
                              j.Right.Lens.BlankFront                   = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye1.blank_front)));
                              j.Right.Lens.BlankBack                    = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye1.blank_back)));
                              j.Right.Lens.BlankDiameter                = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye1.blank_diam)));
                              j.Right.Lens.BlankEdgeThickness           = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye1.blank_edge_thickness)));
                              j.Right.Lens.MaterialIndex                = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye1.material_index)));
                              j.Right.Generator.ToolIndex               = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye1.tool_index)));
                              j.Right.Generator.PrismIndex              = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye1.prism_index)));
                              j.Right.Generator.BlockBaseCurve          = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye1.block_base_curve)));
                              j.Right.Generator.BlockDiameter           = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye1.block_diam)));

                              // Only the characters '0' to '4' are mapped. Any other character
                              // leaves LensProbeMethod at its previous value.
                              if (jobInfo.eye1.lens_probe_method == '0')
                              {
                                 j.Right.Generator.LensProbeMethod = GeneratorData.LensProbeMethods.Default;
                              }
                              else if (jobInfo.eye1.lens_probe_method == '1')
                              {
                                 j.Right.Generator.LensProbeMethod = GeneratorData.LensProbeMethods.TurnOff;
                              }
                              else if (jobInfo.eye1.lens_probe_method == '2')
                              {
                                 j.Right.Generator.LensProbeMethod = GeneratorData.LensProbeMethods.OffCenter;
                              }
                              else if (jobInfo.eye1.lens_probe_method == '3')
                              {
                                 j.Right.Generator.LensProbeMethod = GeneratorData.LensProbeMethods.OnCenter;
                              }
                              else if (jobInfo.eye1.lens_probe_method == '4')
                              {
                                 j.Right.Generator.LensProbeMethod = GeneratorData.LensProbeMethods.PreCut;
                              }

                              j.Right.Generator.LapBase              = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye1.lap_base)));
                              j.Right.Generator.LapCross             = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye1.lap_cross)));
                              j.Right.Generator.PadThickness         = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye1.pad_thickness)));

                              // Lap probe methods cover only '0' to '3'. Any other character
                              // leaves LapProbeMethod unchanged.
                              if (jobInfo.eye1.lap_probe_method == '0')
                              {
                                 j.Right.Generator.LapProbeMethod = GeneratorData.LapProbeMethods.Default;
                              }
                              else if (jobInfo.eye1.lap_probe_method == '1')
                              {
                                 j.Right.Generator.LapProbeMethod = GeneratorData.LapProbeMethods.Normal;
                              }
                              else if (jobInfo.eye1.lap_probe_method == '2')
                              {
                                 j.Right.Generator.LapProbeMethod = GeneratorData.LapProbeMethods.ReTrue;
                              }
                              else if (jobInfo.eye1.lap_probe_method == '3')
                              {
                                 j.Right.Generator.LapProbeMethod = GeneratorData.LapProbeMethods.Off;
                              }
                           }
                           // Get the eye2 information for the left lens
                           if (jobInfo.header.eyeflag == 66 /*B*/)
                           {
                              // Set Generator Cribbing
                              if (j.Com.DeviceType == ComCfg.DeviceTypes.LensMaker170)
                              {
                                 // eye2 is read only when eyeflag is 66 (B), and it always goes to
                                 // the left lens. With 82 (R) the left side is not touched.
                                 switch (decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye2.cribbing_diam))).ToString("F2"))
                                 {
                                    case "0.00":
                                       j.Left.Generator.CribbingDiameterHorizontal = 0;
                                       j.Left.Generator.CribbingDiameterVertical = 0;
                                       j.Left.Generator.CribbingType = GeneratorData.CribbingTypes.Uncut;
                                       break;
                                    case "1.00":
                                       j.Left.Generator.CribbingDiameterHorizontal = 0;
                                       j.Left.Generator.CribbingDiameterVertical = 0;
                                       j.Left.Generator.CribbingType = GeneratorData.CribbingTypes.Disabled;
                                       break;
                                    case "2.00":
                                       j.Left.Generator.CribbingDiameterHorizontal = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye2.crib_hor)));
                                       j.Left.Generator.CribbingDiameterVertical = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye2.crib_ver)));
                                       j.Left.Generator.CribbingType = GeneratorData.CribbingTypes.Oval;
                                       break;
                                    default:
                                       j.Left.Generator.CribbingDiameterHorizontal = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye2.cribbing_diam)));
                                       j.Left.Generator.CribbingDiameterVertical = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye2.cribbing_diam)));
                                       j.Left.Generator.CribbingType = GeneratorData.CribbingTypes.Circular;
                                       break;

                                 }
                              }
                              else
                              {
                                 // original is always a circular cribbing
                                 j.Left.Generator.CribbingDiameterHorizontal = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye2.cribbing_diam)));
                                 j.Left.Generator.CribbingDiameterVertical = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye2.cribbing_diam)));
                                 j.Left.Generator.CribbingType = GeneratorData.CribbingTypes.Circular;
                              }

                              j.Left.Generator.Base                    = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye2.lens_base)));
                              j.Left.Generator.Cross                   = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye2.lens_cross)));
                              j.Left.Generator.ThicknessActual         = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye2.gt_actual)));
                              j.Left.Generator.ThicknessCompensated    = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye2.gt_compen)));
                              j.Left.Generator.Prism                   = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye2.prism)));
                              j.Left.Generator.PrismAxis               = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye2.prism_axis)));
                              j.Left.Prescription.CylinderAxis         = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye2.cylinder_axis)));
                              j.Left.Generator.HorizontalDecentration  = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye2.horiz_decentration)));
                              j.Left.Generator.VerticalDecentration    = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye2.vert_decentration)));
                              j.Left.Lens.BlankFront                   = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye2.blank_front)));
                              j.Left.Lens.BlankBack                    = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye2.blank_back)));
                              j.Left.Lens.BlankDiameter                = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye2.blank_diam)));
                              j.Left.Lens.BlankEdgeThickness           = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye2.blank_edge_thickness)));
                              j.Left.Lens.MaterialIndex                = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye2.material_index)));
                              j.Left.Generator.ToolIndex               = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye2.tool_index)));
                              j.Left.Generator.PrismIndex              = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye2.prism_index)));
                              j.Left.Generator.BlockBaseCurve          = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye2.block_base_curve)));
                              j.Left.Generator.BlockDiameter           = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye2.block_diam)));

                              if (jobInfo.eye2.lens_probe_method == '0')
                              {
                                 j.Left.Generator.LensProbeMethod = GeneratorData.LensProbeMethods.Default;
                              }
                              else if (jobInfo.eye2.lens_probe_method == '1')
                              {
                                 j.Left.Generator.LensProbeMethod = GeneratorData.LensProbeMethods.TurnOff;
                              }
                              else if (jobInfo.eye2.lens_probe_method == '2')
                              {
                                 j.Left.Generator.LensProbeMethod = GeneratorData.LensProbeMethods.OffCenter;
                              }
                              else if (jobInfo.eye2.lens_probe_method == '3')
                              {
                                 j.Left.Generator.LensProbeMethod = GeneratorData.LensProbeMethods.OnCenter;
                              }
                              else if (jobInfo.eye2.lens_probe_method == '4')
                              {
                                 j.Left.Generator.LensProbeMethod = GeneratorData.LensProbeMethods.PreCut;
                              }

                              j.Left.Generator.LapBase               = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye2.lap_base)));
                              j.Left.Generator.LapCross              = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye2.lap_cross)));
                              j.Left.Generator.PadThickness          = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye2.pad_thickness)));

                              if (jobInfo.eye2.lap_probe_method == '0')
                              {
                                 j.Left.Generator.LapProbeMethod = GeneratorData.LapProbeMethods.Default;
                              }
                              else if (jobInfo.eye2.lap_probe_method == '1')
                              {
                                 j.Left.Generator.LapProbeMethod = GeneratorData.LapProbeMethods.Normal;
                              }
                              else if (jobInfo.eye2.lap_probe_method == '2')
                              {
                                 j.Left.Generator.LapProbeMethod = GeneratorData.LapProbeMethods.ReTrue;
                              }
                              else if (jobInfo.eye2.lap_probe_method == '3')
                              {
                                 j.Left.Generator.LapProbeMethod = GeneratorData.LapProbeMethods.Off;
                              }
                           }
                           // Get the eye1 information for the left lens
                           if (jobInfo.header.eyeflag == 76 /*L*/)
                           {
                              // Set Generator Cribbing
                              if (j.Com.DeviceType == ComCfg.DeviceTypes.LensMaker170)
                              {
                                 // A left-only job (76) carries its data in eye1, so this block
                                 // copies eye1 into Left. The copy mirrors the right-eye handling
                                 // of eye1.
                                 switch (decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye1.cribbing_diam))).ToString("F2"))
                                 {
                                    case "0.00":
                                       j.Left.Generator.CribbingDiameterHorizontal = 0;
                                       j.Left.Generator.CribbingDiameterVertical = 0;
                                       j.Left.Generator.CribbingType = GeneratorData.CribbingTypes.Uncut;
                                       break;
                                    case "1.00":
                                       j.Left.Generator.CribbingDiameterHorizontal = 0;
                                       j.Left.Generator.CribbingDiameterVertical = 0;
                                       j.Left.Generator.CribbingType = GeneratorData.CribbingTypes.Disabled;
                                       break;
                                    case "2.00":
                                       // The oval case also reads crib_hor and crib_ver from eye1
                                       // here, because eye1 holds the left lens for this flag.
                                       j.Left.Generator.CribbingDiameterHorizontal = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye1.crib_hor)));
                                       j.Left.Generator.CribbingDiameterVertical = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye1.crib_ver)));
                                       j.Left.Generator.CribbingType = GeneratorData.CribbingTypes.Oval;
                                       break;
                                    default:
                                       j.Left.Generator.CribbingDiameterHorizontal = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye1.cribbing_diam)));
                                       j.Left.Generator.CribbingDiameterVertical = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye1.cribbing_diam)));
                                       j.Left.Generator.CribbingType = GeneratorData.CribbingTypes.Circular;
                                       break;

                                 }
                              }
                              else
                              {
                                 // original is always a circular cribbing
                                 j.Left.Generator.CribbingDiameterHorizontal = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye1.cribbing_diam)));
                                 j.Left.Generator.CribbingDiameterVertical = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye1.cribbing_diam)));
                                 j.Left.Generator.CribbingType = GeneratorData.CribbingTypes.Circular;
                              }

                              j.Left.Generator.Base                    = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye1.lens_base)));
                              j.Left.Generator.Cross                   = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye1.lens_cross)));
                              j.Left.Generator.ThicknessActual         = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye1.gt_actual)));
                              j.Left.Generator.ThicknessCompensated    = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye1.gt_compen)));
                              j.Left.Generator.Prism                   = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye1.prism)));
                              j.Left.Generator.PrismAxis               = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye1.prism_axis)));
                              j.Left.Prescription.CylinderAxis         = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye1.cylinder_axis)));
                              j.Left.Generator.HorizontalDecentration  = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye1.horiz_decentration)));
                              j.Left.Generator.VerticalDecentration    = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye1.vert_decentration)));
                              j.Left.Lens.BlankFront                   = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye1.blank_front)));
                              j.Left.Lens.BlankBack                    = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye1.blank_back)));
                              j.Left.Lens.BlankDiameter                = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye1.blank_diam)));
                              j.Left.Lens.BlankEdgeThickness           = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye1.blank_edge_thickness)));
                              j.Left.Lens.MaterialIndex                = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye1.material_index)));
                              j.Left.Generator.ToolIndex               = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye1.tool_index)));
                              j.Left.Generator.PrismIndex              = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye1.prism_index)));
                              j.Left.Generator.BlockBaseCurve          = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye1.block_base_curve)));
                              j.Left.Generator.BlockDiameter           = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye1.block_diam)));

                              if (jobInfo.eye1.lens_probe_method == '0')
                              {
                                 j.Left.Generator.LensProbeMethod = GeneratorData.LensProbeMethods.Default;
                              }
                              else if (jobInfo.eye1.lens_probe_method == '1')
                              {
                                 j.Left.Generator.LensProbeMethod = GeneratorData.LensProbeMethods.TurnOff;
                              }
                              else if (jobInfo.eye1.lens_probe_method == '2')
                              {
                                 j.Left.Generator.LensProbeMethod = GeneratorData.LensProbeMethods.OffCenter;
                              }
                              else if (jobInfo.eye1.lens_probe_method == '3')
                              {
                                 j.Left.Generator.LensProbeMethod = GeneratorData.LensProbeMethods.OnCenter;
                              }
                              else if (jobInfo.eye1.lens_probe_method == '4')
                              {
                                 j.Left.Generator.LensProbeMethod = GeneratorData.LensProbeMethods.PreCut;
                              }

                              j.Left.Generator.LapBase               = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye1.lap_base)));
                              j.Left.Generator.LapCross              = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye1.lap_cross)));
                              j.Left.Generator.PadThickness          = decimal.Parse(this.FixGeneratorValue(new string(jobInfo.eye1.pad_thickness)));

                              if (jobInfo.eye1.lap_probe_method == '0')
                              {
                                 j.Left.Generator.LapProbeMethod = GeneratorData.LapProbeMethods.Default;
                              }
                              else if (jobInfo.eye1.lap_probe_method == '1')
                              {
                                 j.Left.Generator.LapProbeMethod = GeneratorData.LapProbeMethods.Normal;
                              }
                              else if (jobInfo.eye1.lap_probe_method == '2')
                              {
                                 j.Left.Generator.LapProbeMethod = GeneratorData.LapProbeMethods.ReTrue;
                              }
                              else if (jobInfo.eye1.lap_probe_method == '3')
                              {
                                 j.Left.Generator.LapProbeMethod = GeneratorData.LapProbeMethods.Off;
                              }
                           }
                           
                        }
                     }
                     else
                     {
                        j.JobSuccess = false;
                        j.JobResponse = "Unknown response packet size of " + numRead + ".";
                     }
                  }
                  else
                  {
                     // This message covers both an ETX that arrived before any STX and a deadline
                     // that passed without an ETX. In both cases no response struct is read.
                     j.JobSuccess = false;
                     j.JobResponse = "No response for job request";
                  }

                  break;
               }
               case ComCfg.DeviceTypes.OMA:
               {
                  // When a device ID is already known, the INI exchange is skipped on the first
                  // pass and the job request is sent straight away.
                  bool noDeviceID = (j.OMA.OMADeviceID.Length == 0);

                  bool retry = false;
                  // A second pass happens only after the job request answers with a STATUS
                  // starting with 5, and only once. That pass runs INI again, and if INI fails,
                  // noDeviceID stays true, no request is sent, and the loop ends.
                  bool reinited = false;
                  do
                  {
                     // retry is cleared at the start of every pass, so the loop repeats only when
                     // the STATUS-5 branch below sets it again.
                     retry = false;

                     // pelveDor generator does support auto-init to get DeviceID
                     if(noDeviceID)
                     {
                        // DeviceSendOMAPacket reports through its bool whether the send succeeded.
                        // A false result logs "No ack for REQ=INI" and leaves noDeviceID true, so
                        // the job request below is skipped.
                        if(this.DeviceSendOMAPacket("REQ=INI\r\n"))
                        {
                           string s = this.DeviceGetOMAPacket();

                           byte[] buffer = System.Text.Encoding.ASCII.GetBytes(s);
                           ArrayList lines = this.OMAGetLines(buffer,buffer.Length);

                           // The check looks for the text anywhere in the packet, so "STATUS=0"
                           // also matches a status such as "STATUS=01". INFO=0 is accepted as an
                           // alternative to STATUS=0.
                           if(s.IndexOf("STATUS=0") != -1 || s.IndexOf("INFO=0") != -1)
                           {
                              // No CRLF is added after MACHINEID or between the appended support
                              // strings. Line breaks there come only from what CreateDRecords and
                              // those strings contain, and ENDDEF=GALRAVEL closes the packet.
                              if(this.DeviceSendOMAPacket("ANS=INI\r\nDEV=" + j.OMA.OMADeviceType + "\r\nOMAV=" + j.OMA.OMAVersion + "\r\nVEND=" + j.OMA.OMAVendor+ "\r\nMODEL=" + j.OMA.OMAModel + "\r\nMODELNAME=\"" + j.OMA.OMAModelName + "\"\r\nSN=" + j.OMA.OMASerialNumber + "\r\nOPERID=" + j.OMA.OMAOperatorID + "\r\nMACHINEID=" + j.OMA.OMAMachineID + this.CreateDRecords(j.OMA.OMAFields) + j.OMA.OMASupportTracerFormats + j.OMA.OMASupportZDataFormats + j.OMA.OMASupportCribFormats + j.OMA.OMASupportSurfaceThickFormats + j.OMA.OMASupportDrlFormats + "ENDDEF=GALRAVEL\r\n"))
                              {
                                 s = this.DeviceGetOMAPacket();

                                 buffer = System.Text.Encoding.ASCII.GetBytes(s);
                                 lines = this.OMAGetLines(buffer,buffer.Length);

                                 if(s.IndexOf("STATUS=0") != -1 || s.IndexOf("INFO=0") != -1)
                                 {
                                    // Every line of the ANS=INI reply is checked. A later line
                                    // with the same label overwrites an earlier one, so with two
                                    // DEF lines the device ID comes from the last.
                                    for(int i = 0; i < lines.Count; i++)
                                    {
                                       OMALine line = (OMALine) lines[i];
                                       if(line.label.Equals("DEF"))
                                       {
                                          if(line.datastring.IndexOf(";") != -1)
                                          {
                                             // Only the text after the first semicolon is kept. A
                                             // datastring of "ABC;XY9" gives the device ID "XY9",
                                             // while "ABC;X;Y" gives "X;Y".
                                             j.OMA.OMADeviceID = line.datastring.Substring(line.datastring.IndexOf(";") + 1);
                                          }
                                          else
                                          {
                                             j.OMA.OMADeviceID = line.datastring;
                                          }

                                          noDeviceID = false;
                                       }
                                       else if(line.label.Equals("STHKFMT"))
                                       {
                                          // STHKFMT is written into OMASupportSurfaceThickFormats,
                                          // the same field that is appended to ANS=INI. A second
                                          // INI pass therefore sends the value received here.
                                          j.OMA.OMASupportSurfaceThickFormats = line.datastring;
                                       }
                                       else if(line.label.Equals("TRCFMT"))
                                       {
                                          j.OMA.OMATracerFormat = line.datastring;
                                       }
                                       else if(line.label.Equals("ZFMT"))
                                       {
                                          j.OMA.OMAZDataFormat = line.datastring;
                                       }
                                       else if(line.label.Equals("CRIBFMT"))
                                       {
                                          j.OMA.OMACribFormat = line.datastring;
                                       }
                                       else if(line.label.Equals("DRLFMT"))
                                       {
                                          j.OMA.OMADrlFormat = line.datastring;
                                       }
                                    }

                                    // did we get the DEF message to get the DEVID
                                    if(noDeviceID)
                                    {
                                       // Without a DEF line, noDeviceID stays true. The job
                                       // request is then skipped, retry is false, and the loop
                                       // ends with this message in JobResponse.
                                       this.WriteLog(j.JobResponse = "No DEF received");
                                    }
                                 }
                                 else
                                 {
                                    this.WriteLog(j.JobResponse = "No response for ANS=INI");
                                 }
                              }
                              else
                              {
                                 this.WriteLog(j.JobResponse = "No ack for ANS=INI");
                              }
                           }
                           else
                           {
                              this.WriteLog(j.JobResponse = "No STATUS=0 for auto-init");
                           }
                        }
                        else
                        {
                           this.WriteLog(j.JobResponse = "No ack for REQ=INI");
                        }
                     }

                     // The request is sent when the ID was known on entry or was just set from a
                     // DEF line on this pass.
                     if(noDeviceID == false)
                     {
                        // For device ID "XY9" and job "12345", the packet sent is
                        // "REQ=XY9\r\nJOB=12345\r\n".
                        if(this.DeviceSendOMAPacket("REQ=" + j.OMA.OMADeviceID + "\r\n" + "JOB=" + j.JobNumber + "\r\n"))
                        {
                           string s = this.DeviceGetOMAPacket();

                           byte[] buffer = System.Text.Encoding.ASCII.GetBytes(s);
                           ArrayList lines = this.OMAGetLines(buffer,buffer.Length);

                           if(s.IndexOf("STATUS=0") != -1 || s.IndexOf("INFO=0") != -1)
                           {
                              j.JobSuccess = true;
                              // OMAFillFromUpload gets the parsed lines and its returned Job
                              // replaces j. Everything after this line works with that returned
                              // object.
                              j = this.OMAFillFromUpload(j,lines);
                              // The buffer was built with Encoding.ASCII, which turns any
                              // non-ASCII character into '?'. The stored text is that ASCII form
                              // of the packet, not the exact string received.
                              j.OMA.OMAOriginalData = System.Text.Encoding.ASCII.GetString(buffer);

                              this.WriteLog("Got job " + j.JobNumber);

                              // GotJob runs on a new thread that captures the variable j.
                              // DeviceGet does not wait for that thread and returns j right away,
                              // so GotJob and the caller can be working with the job at the same
                              // time.
                              System.Threading.ThreadStart thread = new System.Threading.ThreadStart(delegate() { this.GotJob(j); });
                              new System.Threading.Thread(thread).Start();
                           }
                           else
                           {
                              // check for new device ID required
                              for(int i = 0; i < lines.Count; i++)
                              {
                                 // The scan does not stop at a non-5 STATUS line. With several
                                 // STATUS lines, the last one that is not a first-time 5 sets
                                 // JobResponse.
                                 OMALine line = (OMALine) lines[i];
                                 if(line.label.Equals("STATUS"))
                                 {
                                    // A STATUS whose first character is 5 means a new device ID is
                                    // needed, so the ID is cleared and the whole INI-then-request
                                    // sequence runs again, once. Any other STATUS, or a second 5,
                                    // is logged and JobSuccess stays false.
                                    if(line.datastring.Length > 0 && line.datastring[0] == '5' && !reinited)
                                    {
                                       // break leaves only this for loop. The do-while condition
                                       // then sees retry set to true and starts another pass with
                                       // INI.
                                       reinited = true;
                                       noDeviceID = true;
                                       retry = true;
                                       break;
                                    }
                                    else
                                    {
                                       // some other error
                                       this.WriteLog(j.JobResponse = "Unable to get job STATUS=" + line.datastring);
                                    }
                                 }
                              }
                           }
                        }
                        else
                        {
                           // A failed send of the job request ends the loop, because retry is
                           // still false from the start of the pass.
                           this.WriteLog(j.JobResponse = "No response for job REQ");
                        }
                     }
                  }
                  while(retry == true);

                  break;
               }
            }
         }
         catch(Exception e)
         {
            // Parse failures, serial timeouts and any other exception all end up here. JobResponse
            // gets the exception message, followed by CRLF and the stack trace when there is one.
            j.JobSuccess = false;
            j.JobResponse = e.Message;

            if(e.StackTrace != null)
            {
               j.JobResponse = j.JobResponse + "\r\n" + e.StackTrace;
            }
         }

         // j comes back in whatever state it reached. After an exception, fields assigned before
         // the throw keep their new values, so JobSuccess is the only reliable sign that the data
         // is complete.
         return j;
      }
   }
}
