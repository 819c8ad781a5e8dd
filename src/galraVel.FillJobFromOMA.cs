/*
 * Copies one labelled record into a Job. A chain of string comparisons on the record's label picks
 * one branch, and that branch writes the record's data text into general, frame or right/left side
 * fields. Most side values come from two GetOMASideData calls on the same text, one with "R" and
 * one with "L". The form with a false third argument yields text, which is used for names and for
 * comma-separated lists. DRILL and DRILLE records append features to each side's drill array, and
 * any label with no branch, except ANS, is appended to ExtraInfo. Several labels write the same
 * field, so the order in which records are passed in decides which value is kept.
 */
using System;
using System.Windows.Forms;

using System.Drawing;
using Microsoft.Win32;

namespace galraVel
{
    public partial class galraVel
    {

        /// <summary>
        /// Applies record o to j and returns j. Labels are compared with ordinal, case-sensitive
        /// equality, so "sph" does not match "SPH" and is stored in ExtraInfo instead. Exactly one
        /// branch of the chain runs for each call. Parse errors throw out of the method. Any field
        /// already assigned in that branch, such as the right side before a left-side parse fails,
        /// stays assigned in j. Apart from the drill and extra-info arrays, no branch reads the
        /// values already in j, so each record simply overwrites its targets.
        /// </summary>
        private Job FillJobFromOMA(Job j, OMALine o)
        {
            // ABBE shows the most common branch shape. The whole data text is handed to
            // GetOMASideData twice, and the result for each side goes into the same property under
            // j.Right and j.Left.
            if (o.label == "ABBE")
            {
                // The two calls parse the same datastring independently. Picking the right-hand or
                // left-hand part of the text is left entirely to GetOMASideData, keyed by the side
                // letter.
                j.Right.Lens.Abbe = GetOMASideData("R",o.datastring);
                j.Left.Lens.Abbe = GetOMASideData("L",o.datastring);
            }
            else if (o.label == "ACCN")
            {
                // For single-value text labels, Trim removes outer whitespace and Replace then
                // removes every double quote anywhere in the text, inner ones included. For
                // example, the text  "ACC 12"  with surrounding spaces becomes ACC 12.
                j.General.AccountNumber = o.datastring.Trim().Replace("\"", "");
            }
            else if (o.label == "ACOAT")
            {
                // Same trimming and quote removal as the account number. The coating text is
                // stored once for the whole job, not per side.
                j.General.AppliedCoating = o.datastring.Trim().Replace("\"", "");
            }
            else if (o.label == "ADD")
            {
                // LDADD writes the same AddPower fields further down. When both labels appear, the
                // record that arrives last decides the stored add power.
                j.Right.Prescription.AddPower = GetOMASideData("R",o.datastring);
                j.Left.Prescription.AddPower = GetOMASideData("L",o.datastring);
            }
            else if (o.label == "ADD2")
            {
                // ADD2 goes to the Lens part of each side, not the Prescription part, even though
                // ADD fills Prescription.AddPower.
                j.Right.Lens.UpperAddPower = GetOMASideData("R", o.datastring);
                j.Left.Lens.UpperAddPower = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "ADJSPH")
            {
                // The ADJ labels fill the Delta fields of each side's Prescription. These are
                // separate from SpherePower and CylinderPower, so neither set overwrites the
                // other.
                j.Right.Prescription.DeltaSpherePower = GetOMASideData("R", o.datastring);
                j.Left.Prescription.DeltaSpherePower = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "ADJCYL")
            {
                j.Right.Prescription.DeltaCylinderPower = GetOMASideData("R", o.datastring);
                j.Left.Prescription.DeltaCylinderPower = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "ADJAX")
            {
                // ADJAX feeds DeltaCylinderAxis. This is kept apart from CylinderAxis, which is
                // written by the AX, GAX and LDAX labels.
                j.Right.Prescription.DeltaCylinderAxis = GetOMASideData("R", o.datastring);
                j.Left.Prescription.DeltaCylinderAxis = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "ADJPRVM")
            {
                // ADJPRVM writes DeltaCylinderPrism and ADJPRVA writes DeltaCylinderPrismAxis,
                // using the property names as they stand in the side data.
                j.Right.Prescription.DeltaCylinderPrism = GetOMASideData("R", o.datastring);
                j.Left.Prescription.DeltaCylinderPrism = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "ADJPRVA")
            {
                j.Right.Prescription.DeltaCylinderPrismAxis = GetOMASideData("R", o.datastring);
                j.Left.Prescription.DeltaCylinderPrismAxis = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "AR")
            {
                // int.Parse runs after the quotes are stripped, so the text "2" in quotes gives 2.
                // Text with a decimal point such as 2.0 throws FormatException. The enum cast does
                // not check the number, so a value with no named member is still stored as that
                // number.
                j.General.ARCoating = (GeneralData.ARCoatings)int.Parse(o.datastring.Trim().Replace("\"", ""));
            }
            else if (o.label == "AVAL")
            {
                // AVAL goes to Generator.AvailBlankThickness for each side, next to the other
                // generator values filled below.
                j.Right.Generator.AvailBlankThickness = GetOMASideData("R", o.datastring);
                j.Left.Generator.AvailBlankThickness = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "AX")
            {
                // AX, GAX and LDAX all write Prescription.CylinderAxis, so with several of them in
                // one job the last record processed wins.
                j.Right.Prescription.CylinderAxis = GetOMASideData("R", o.datastring);
                j.Left.Prescription.CylinderAxis = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "BACK")
            {
                // BACK fills Lens.BlankBack. The front values FRNT and IFRNT go to separate Lens
                // properties, so back and front do not interfere.
                j.Right.Lens.BlankBack = GetOMASideData("R", o.datastring);
                j.Left.Lens.BlankBack = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "BCERIN")
            {
                // BCERIN and BCERUP are the in and up parts of one offset. Each record sets only
                // its own component and leaves the other as it was.
                j.Right.Engraver.BlankCenterToReferencePointIn = GetOMASideData("R", o.datastring);
                j.Left.Engraver.BlankCenterToReferencePointIn = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "BCERUP")
            {
                j.Right.Engraver.BlankCenterToReferencePointUp = GetOMASideData("R", o.datastring);
                j.Left.Engraver.BlankCenterToReferencePointUp = GetOMASideData("L",    o.datastring);
            }
            else if (o.label == "BCOCIN")
            {
                // BCOCIN and BCOCUP go to SurfaceBlocker rather than Engraver, although they
                // follow the same in/up pairing as BCERIN and BCERUP.
                j.Right.SurfaceBlocker.BlankGeoCenterToOpticalCenterIn = GetOMASideData("R", o.datastring);
                j.Left.SurfaceBlocker.BlankGeoCenterToOpticalCenterIn = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "BCOCUP")
            {
                j.Right.SurfaceBlocker.BlankGeoCenterToOpticalCenterUp = GetOMASideData("R", o.datastring);
                j.Left.SurfaceBlocker.BlankGeoCenterToOpticalCenterUp = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "BCSGIN")
            {
                // BCSGIN is stored unchanged as SegInset, while its partner BCSGUP is negated
                // below.
                j.Right.Lens.SegInset = GetOMASideData("R", o.datastring);
                j.Left.Lens.SegInset = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "BCSGUP")
            {
                // The up value is negated so that it reads as a downward distance. For example, a
                // side value of -4 gives SegDown 4, and 2.5 gives SegDown -2.5.
                j.Right.Lens.SegDown = -GetOMASideData("R", o.datastring);
                j.Left.Lens.SegDown = -GetOMASideData("L", o.datastring);
            }
            else if (o.label == "BCTHK")
            {
                // BCTHK and BETHK fill the blank's centre and edge thickness on Lens. They are
                // separate from the generator thickness fields such as CTHICK and GTHK.
                j.Right.Lens.BlankCenterThickness = GetOMASideData("R", o.datastring);
                j.Left.Lens.BlankCenterThickness = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "BETHK")
            {
                j.Right.Lens.BlankEdgeThickness = GetOMASideData("R", o.datastring);
                j.Left.Lens.BlankEdgeThickness = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "BEVC")
            {
                // BEVC, BEVM and BEVP feed the Edger section of each side.
                j.Right.Edger.BevelCurve = GetOMASideData("R", o.datastring);
                j.Left.Edger.BevelCurve = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "BEVM")
            {
                j.Right.Edger.BevelModifier = GetOMASideData("R", o.datastring);
                j.Left.Edger.BevelModifier = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "BEVP")
            {
                // The numeric side value is cast straight to the enum with no range check. A
                // fractional value is truncated toward zero, so 2.9 gives member value 2.
                j.Right.Edger.BevelPosition = (EdgerData.BevelPositions)(GetOMASideData("R", o.datastring));
                j.Left.Edger.BevelPosition = (EdgerData.BevelPositions)(GetOMASideData("L", o.datastring));
            }
            else if (o.label == "BLKB")
            {
                // BLKB fills Generator.BlockBaseCurve. BLKCMP and BLKTYP below describe the same
                // block.
                j.Right.Generator.BlockBaseCurve = GetOMASideData("R", o.datastring);
                j.Left.Generator.BlockBaseCurve = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "BLKCMP")
            {
                j.Right.Generator.BlockThicknessCompensation = GetOMASideData("R", o.datastring);
                j.Left.Generator.BlockThicknessCompensation = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "BLKTYP")
            {
                // The int cast truncates any fraction, so a side value of 3.0 or 3.7 both give
                // block type 3.
                j.Right.Generator.BlockType = (int)(GetOMASideData("R", o.datastring));
                j.Left.Generator.BlockType = (int)(GetOMASideData("L", o.datastring));
            }
            else if (o.label == "BPRVA")
            {
                // BPRVA and BPRVM hold the blank prism angle and amount. CPRVA/CPRVM, GPRVA/GPRVM
                // and RPRVA/RPRVM write different Generator prism properties.
                j.Right.Generator.BlankPrismAngle = GetOMASideData("R", o.datastring);
                j.Left.Generator.BlankPrismAngle = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "BPRVM")
            {
                j.Right.Generator.BlankPrism = GetOMASideData("R", o.datastring);
                j.Left.Generator.BlankPrism = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "BRGSIZ")
            {
                // One bridge value for the frame. decimal.Parse uses the current culture's number
                // format after trimming and removing quotes, and text that does not parse throws
                // FormatException.
                j.Frame.Bridge = decimal.Parse(o.datastring.Trim().Replace("\"", ""));
            }
            else if (o.label == "BSIZ")
            {
                // BSIZ feeds Edger.IncreaseBBy, and CSIZ further down feeds
                // IncreaseCircumferenceBy.
                j.Right.Edger.IncreaseBBy = GetOMASideData("R", o.datastring);
                j.Left.Edger.IncreaseBBy = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "BVD")
            {
                // BVD fills Lens.BackVertexDistance for each side.
                j.Right.Lens.BackVertexDistance = GetOMASideData("R", o.datastring);
                j.Left.Lens.BackVertexDistance = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "CCPOSDRP")
            {
                // Each CCPOS label carries a comma-separated list per side. The false argument
                // asks GetOMASideData for the side's raw text rather than a number, and the text
                // is then split here.
                string[] strDat;

                string strValue = GetOMASideData("R", o.datastring,false).Trim();
                strDat = strValue.Split(',');
                // A side is filled only if its list has at least five parts. A shorter list, such
                // as an empty side, leaves that side's point exactly as it was. Any parts after
                // the fifth are ignored.
                if (strDat.Length > 4)
                {
                    // Parts map in order: X, Y, Z, tilt magnitude, tilt orientation. For example,
                    // 1.5, 2, 0.3, 4, 90 sets X 1.5, Y 2, Z 0.3, TiltMagnitude 4 and
                    // TiltOrientation 90. An empty or non-numeric part throws FormatException.
                    j.Right.Surface.IntersectionDistanceReferencePointBack.X = decimal.Parse(strDat[0].Trim());
                    j.Right.Surface.IntersectionDistanceReferencePointBack.Y = decimal.Parse(strDat[1].Trim());
                    j.Right.Surface.IntersectionDistanceReferencePointBack.Z = decimal.Parse(strDat[2].Trim());
                    j.Right.Surface.IntersectionDistanceReferencePointBack.TiltMagnitude = decimal.Parse(strDat[3].Trim());
                    j.Right.Surface.IntersectionDistanceReferencePointBack.TiltOrientation = decimal.Parse(strDat[4].Trim());
                }
                // The left side is parsed on its own. A right list with fewer than five parts does
                // not stop the left one from being applied.
                strValue = GetOMASideData("L", o.datastring,false).Trim();
                strDat = strValue.Split(',');
                if (strDat.Length > 4)
                {
                    j.Left.Surface.IntersectionDistanceReferencePointBack.X = decimal.Parse(strDat[0].Trim());
                    j.Left.Surface.IntersectionDistanceReferencePointBack.Y = decimal.Parse(strDat[1].Trim());
                    j.Left.Surface.IntersectionDistanceReferencePointBack.Z = decimal.Parse(strDat[2].Trim());
                    j.Left.Surface.IntersectionDistanceReferencePointBack.TiltMagnitude = decimal.Parse(strDat[3].Trim());
                    j.Left.Surface.IntersectionDistanceReferencePointBack.TiltOrientation = decimal.Parse(strDat[4].Trim());
                }
            }
            else if (o.label == "CCPOSNRP")
            {
                // Same five-part layout and same length check as CCPOSDRP. Here the target is each
                // side's IntersectionNearReferencePointBack.
                string[] strDat;

                // Trim is applied to the side text before splitting, and again to each part, so
                // spaces around the commas are accepted.
                string strValue = GetOMASideData("R", o.datastring,false).Trim();
                strDat = strValue.Split(',');
                if (strDat.Length > 4)
                {
                    j.Right.Surface.IntersectionNearReferencePointBack.X = decimal.Parse(strDat[0].Trim());
                    j.Right.Surface.IntersectionNearReferencePointBack.Y = decimal.Parse(strDat[1].Trim());
                    j.Right.Surface.IntersectionNearReferencePointBack.Z = decimal.Parse(strDat[2].Trim());
                    j.Right.Surface.IntersectionNearReferencePointBack.TiltMagnitude = decimal.Parse(strDat[3].Trim());
                    j.Right.Surface.IntersectionNearReferencePointBack.TiltOrientation = decimal.Parse(strDat[4].Trim());
                }
                strValue = GetOMASideData("L", o.datastring, false).Trim();
                strDat = strValue.Split(',');
                if (strDat.Length > 4)
                {
                    j.Left.Surface.IntersectionNearReferencePointBack.X = decimal.Parse(strDat[0].Trim());
                    j.Left.Surface.IntersectionNearReferencePointBack.Y = decimal.Parse(strDat[1].Trim());
                    j.Left.Surface.IntersectionNearReferencePointBack.Z = decimal.Parse(strDat[2].Trim());
                    j.Left.Surface.IntersectionNearReferencePointBack.TiltMagnitude = decimal.Parse(strDat[3].Trim());
                    j.Left.Surface.IntersectionNearReferencePointBack.TiltOrientation = decimal.Parse(strDat[4].Trim());
                }
            }
            else if (o.label == "CCPOSPRP")
            {
                // Third copy of the five-part parse. It fills IntersectionPrismReferencePointBack
                // on each side.
                string[] strDat;

                string strValue = GetOMASideData("R", o.datastring,false).Trim();
                strDat = strValue.Split(',');
                // Checking Length > 4 keeps the index reads from 0 to 4 inside the array.
                if (strDat.Length > 4)
                {
                    j.Right.Surface.IntersectionPrismReferencePointBack.X = decimal.Parse(strDat[0].Trim());
                    j.Right.Surface.IntersectionPrismReferencePointBack.Y = decimal.Parse(strDat[1].Trim());
                    j.Right.Surface.IntersectionPrismReferencePointBack.Z = decimal.Parse(strDat[2].Trim());
                    j.Right.Surface.IntersectionPrismReferencePointBack.TiltMagnitude = decimal.Parse(strDat[3].Trim());
                    j.Right.Surface.IntersectionPrismReferencePointBack.TiltOrientation = decimal.Parse(strDat[4].Trim());
                }
                strValue = GetOMASideData("L", o.datastring, false).Trim();
                strDat = strValue.Split(',');
                if (strDat.Length > 4)
                {
                    j.Left.Surface.IntersectionPrismReferencePointBack.X = decimal.Parse(strDat[0].Trim());
                    j.Left.Surface.IntersectionPrismReferencePointBack.Y = decimal.Parse(strDat[1].Trim());
                    j.Left.Surface.IntersectionPrismReferencePointBack.Z = decimal.Parse(strDat[2].Trim());
                    j.Left.Surface.IntersectionPrismReferencePointBack.TiltMagnitude = decimal.Parse(strDat[3].Trim());
                    j.Left.Surface.IntersectionPrismReferencePointBack.TiltOrientation = decimal.Parse(strDat[4].Trim());
                }
            }
            else if (o.label == "CIRC")
            {
                // CIRC goes to Tracer.Circumference. The Edger CSIZ and MCIRC values are stored
                // separately.
                j.Right.Tracer.Circumference = GetOMASideData("R", o.datastring);
                j.Left.Tracer.Circumference = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "CLAGE")
            {
                // The wearer's age must be a whole number after quotes are stripped. For example,
                // 42 parses, while 42.5 throws FormatException.
                j.General.WearersAge = int.Parse(o.datastring.Trim().Replace("\"", ""));                
            }
            else if (o.label == "CLAMP")
            {
                // Clamp pressure keeps only the integer part of each side's value.
                j.Right.Edger.ClampPressure = (int)GetOMASideData("R", o.datastring);
                j.Left.Edger.ClampPressure = (int)GetOMASideData("L", o.datastring);
            }
            else if (o.label == "CLFRNT")
            {
                // CLFRNT belongs to the Lens section, unlike the other CL labels, which fill
                // job-wide General fields.
                j.Right.Lens.WearersPriorLensFrontCurve = GetOMASideData("R", o.datastring);
                j.Left.Lens.WearersPriorLensFrontCurve = GetOMASideData("L", o.datastring);                
            }
            else if (o.label == "CLIENT")
            {
                // One name for the whole job, with surrounding whitespace and every double quote
                // removed.
                j.General.WearersName = o.datastring.Trim().Replace("\"", "");                
            }
            else if (o.label == "CLHT")
            {
                // The height is parsed as decimal, so fractional values such as 1.82 are kept,
                // unlike the integer age.
                j.General.WearersHeightInMeters =  decimal.Parse(o.datastring.Trim().Replace("\"", ""));                
            }
            else if (o.label == "CLLIFE")
            {
                // CLLIFE and CLLNAM are free text with quotes removed and stored in General.
                j.General.WearersLifeStyleOrHobby = o.datastring.Trim().Replace("\"", "");                
            }
            else if (o.label == "CLLNAM")
            {
                j.General.WearersPriorLensBrandOrType = o.datastring.Trim().Replace("\"", "");
            }
            else if (o.label == "COLR")
            {
                // The false argument keeps the colour as text per side, with no numeric
                // conversion.
                j.Right.Lens.LensColor = GetOMASideData("R", o.datastring,false);
                j.Left.Lens.LensColor = GetOMASideData("L", o.datastring, false);                
            }
            else if (o.label == "CPID")
            {
                // The coating process is an integer code cast to the enum without validation, just
                // like AR.
                j.General.CoatingProcess = (GeneralData.CoatingProcesses)int.Parse(o.datastring.Trim().Replace("\"", ""));                
            }
            else if (o.label == "CPRVA")
            {
                // CPRVA and CPRVM hold the compensated prism angle and amount on the Generator.
                j.Right.Generator.CompensatedPrismAngle = GetOMASideData("R", o.datastring);
                j.Left.Generator.CompensatedPrismAngle = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "CPRVM")
            {
                j.Right.Generator.CompensatedPrism = GetOMASideData("R", o.datastring); 
                j.Left.Generator.CompensatedPrism = GetOMASideData("L", o.datastring); 
            }
            else if (o.label == "CRIB")
            {
                // The chained assignment sets both cribbing diameters of a side from one call.
                // ELLH and FLATB later overwrite only the horizontal one, and FLATA only the
                // vertical one. So CRIB 60 followed by ELLH 65 leaves horizontal 65 and vertical
                // 60, while ELLH 65 followed by CRIB 60 leaves both at 60.
                j.Right.Generator.CribbingDiameterHorizontal = j.Right.Generator.CribbingDiameterVertical = GetOMASideData("R", o.datastring);
                j.Left.Generator.CribbingDiameterHorizontal = j.Left.Generator.CribbingDiameterVertical = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "CSIZ")
            {
                // CSIZ goes to Edger.IncreaseCircumferenceBy.
                j.Right.Edger.IncreaseCircumferenceBy = GetOMASideData("R", o.datastring);
                j.Left.Edger.IncreaseCircumferenceBy = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "CTHICK")
            {
                // CTHICK fills ThicknessActual, while GTHK fills ThicknessCompensated. They are
                // kept as two separate Generator values.
                j.Right.Generator.ThicknessActual = GetOMASideData("R", o.datastring);
                j.Left.Generator.ThicknessActual = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "CYL")
            {
                // CYL and LDCYL both write Prescription.CylinderPower, and the later record wins.
                j.Right.Prescription.CylinderPower = GetOMASideData("R", o.datastring);
                j.Left.Prescription.CylinderPower = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "DO")
            {
                // Only the first character of the raw text is used. Casting a char to the enum
                // gives the character's code, so 'R' becomes 82. Empty data text throws
                // IndexOutOfRangeException, and a leading space or quote is taken as the
                // character.
                j.JobSide = (Job.JobSides)o.datastring[0];
            }
            else if (o.label == "DBL")
            {
                // DBL is read once and copied to both sides without side splitting or quote
                // removal. Leading and trailing whitespace is accepted by decimal.Parse.
                j.Right.Tracer.DistanceBetweenLenses = decimal.Parse(o.datastring);
                j.Left.Tracer.DistanceBetweenLenses = decimal.Parse(o.datastring);                
            }
            else if (o.label == "DIA")
            {
                // Read per side, as FillOMADownload writes it; one value goes to both sides. LSIZ
                // writes the same field, so a later LSIZ line overrides DIA and a later DIA
                // overrides LSIZ.
                j.Right.Lens.BlankDiameter = GetOMASideData("R", o.datastring);
                j.Left.Lens.BlankDiameter = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "DRILL")
            {
                // DRILL data is a semicolon list: side, start X, start Y, diameter, end X, end Y,
                // depth, angle mode, lateral angle, vertical angle. At least ten fields are
                // needed. Fewer fields throw IndexOutOfRangeException once a missing index is
                // read.
                string[] strDat = o.datastring.Split(';');
                // R adds a feature to the right side, L to the left, and B to both. Any other
                // first field adds nothing but still returns j normally.
                if (strDat[0] == "R" || strDat[0] == "B")
                {
                    // The drill array grows by one. Existing entries are copied into a new array
                    // one slot longer, and the new feature goes at index i. A null array counts as
                    // empty, so the first DRILL gives an array of length 1.
                    int i = 0;
                    if (j.Right.Drill != null)
                    {
                        i = j.Right.Drill.Length;
                    }
                    DrillData[] d = new DrillData[i + 1];
                    for (int z = 0; z < i; z++)
                    {
                        d[z] = j.Right.Drill[z];
                    }
                    d[i] = new DrillData();
                    // DRILL does not carry a location or type, so every DRILL feature is set to
                    // CenterFront and HoleOrSlot. DRILLE reads both from its data.
                    d[i].FeatureLocation = DrillData.FeatureLocations.CenterFront;
                    d[i].FeatureType = DrillData.FeatureTypes.HoleOrSlot;
                    d[i].StartX = decimal.Parse(strDat[1]);
                    d[i].StartY = decimal.Parse(strDat[2]);
                    // An empty diameter defaults to 1. The default is written back into strDat, so
                    // with side B the left pass sees "1" and parses the same value.
                    if (strDat[3].Length == 0)
                    {
                        strDat[3] = "1";
                    }
                    d[i].Diameter = decimal.Parse(strDat[3]);
                    // An empty end point defaults to the start point, which makes the feature a
                    // plain hole. For example, B;10;5;;;;2;F;0;0 gives diameter 1, end X 10, end Y
                    // 5, depth 2 and Front angle mode, on both sides.
                    if (strDat[4].Length == 0)
                    {
                        strDat[4] = strDat[1];
                    }
                    d[i].EndX = decimal.Parse(strDat[4]);
                    if (strDat[5].Length == 0)
                    {
                        strDat[5] = strDat[2];
                    }
                    d[i].EndY = decimal.Parse(strDat[5]);
                    // Depth has no default, so an empty depth field throws FormatException.
                    d[i].Depth = decimal.Parse(strDat[6]);
                    // A gives Specific angle mode and B gives Back. Anything else, including an
                    // empty field or F, falls through to Front.
                    if (strDat[7] == "A")
                    {
                        d[i].AngleMode = DrillData.AngleModes.Specific;
                    }
                    else if (strDat[7] == "B")
                    {
                        d[i].AngleMode = DrillData.AngleModes.Back;
                    }
                    else
                    {
                        d[i].AngleMode = DrillData.AngleModes.Front;
                    }
                    d[i].LateralAngle = decimal.Parse(strDat[8]);
                    d[i].VerticalAngle = decimal.Parse(strDat[9]);
                    // j.Right.Drill is replaced only after every field has parsed. A parse failure
                    // above therefore leaves the earlier right array untouched.
                    j.Right.Drill = d;
                }
                // The left pass reuses the same strDat. For side B, any defaults filled in by the
                // right pass are already in place, so both sides get identical features.
                if (strDat[0] == "L" || strDat[0] == "B")
                {
                    int i = 0;
                    if (j.Left.Drill != null)
                    {
                        i = j.Left.Drill.Length;
                    }
                    // Same grow-by-one copy as on the right, applied to j.Left.Drill.
                    DrillData[] d = new DrillData[i + 1];
                    for (int z = 0; z < i; z++)
                    {
                        d[z] = j.Left.Drill[z];
                    }
                    d[i] = new DrillData();
                    d[i].FeatureLocation = DrillData.FeatureLocations.CenterFront;
                    d[i].FeatureType = DrillData.FeatureTypes.HoleOrSlot;
                    d[i].StartX = decimal.Parse(strDat[1]);
                    d[i].StartY = decimal.Parse(strDat[2]);
                    if (strDat[3].Length == 0)
                    {
                        strDat[3] = "1";
                    }
                    d[i].Diameter = decimal.Parse(strDat[3]);
                    if (strDat[4].Length == 0)
                    {
                        strDat[4] = strDat[1];
                    }
                    d[i].EndX = decimal.Parse(strDat[4]);
                    if (strDat[5].Length == 0)
                    {
                        strDat[5] = strDat[2];
                    }
                    d[i].EndY = decimal.Parse(strDat[5]);
                    d[i].Depth = decimal.Parse(strDat[6]);
                    if (strDat[7] == "A")
                    {
                        d[i].AngleMode = DrillData.AngleModes.Specific;
                    }
                    else if (strDat[7] == "B")
                    {
                        d[i].AngleMode = DrillData.AngleModes.Back;
                    }
                    else
                    {
                        d[i].AngleMode = DrillData.AngleModes.Front;
                    }
                    d[i].LateralAngle = decimal.Parse(strDat[8]);
                    d[i].VerticalAngle = decimal.Parse(strDat[9]);
                    // For side B the right array has already been assigned by this point. A left
                    // parse error therefore leaves the right feature added and the left unchanged.
                    j.Left.Drill = d;
                }
            }
            else if (o.label == "DRILLE")
            {
                // DRILLE data is a semicolon list: side, location, start X, start Y, diameter, end
                // X, end Y, depth, type, angle mode, an eleventh field, lateral angle, vertical
                // angle. At least thirteen fields are needed.
                string[] strDat = o.datastring.Split(';');
                if (strDat[0] == "R" || strDat[0] == "B")
                {
                    int i = 0;
                    if (j.Right.Drill != null)
                    {
                        i = j.Right.Drill.Length;
                    }
                    DrillData[] d = new DrillData[i + 1];
                    for (int z = 0; z < i; z++)
                    {
                        d[z] = j.Right.Drill[z];
                    }
                    d[i] = new DrillData();
                    // The location text in field 1 is turned into a FeatureLocations value by
                    // GetFeatureLocation, not fixed as it is in DRILL.
                    d[i].FeatureLocation = GetFeatureLocation(strDat[1]);
                    d[i].StartX = decimal.Parse(strDat[2]);
                    d[i].StartY = decimal.Parse(strDat[3]);
                    // Unlike DRILL, DRILLE has no defaults for empty fields. An empty diameter,
                    // end point or depth throws FormatException.
                    d[i].Diameter = decimal.Parse(strDat[4]);
                    d[i].EndX = decimal.Parse(strDat[5]);
                    d[i].EndY = decimal.Parse(strDat[6]);
                    d[i].Depth = decimal.Parse(strDat[7]);
                    // Type 2 marks a Rectangle. Any other type text, including 1 or an empty
                    // field, gives HoleOrSlot.
                    if (strDat[8] == "2")
                    {
                        d[i].FeatureType = DrillData.FeatureTypes.Rectangle;
                    }
                    else
                    {
                        d[i].FeatureType = DrillData.FeatureTypes.HoleOrSlot;
                    }
                    // The angle mode sits at index 9 here instead of 7. Index 10 is not read, and
                    // the lateral and vertical angles come from indexes 11 and 12.
                    if (strDat[9] == "A")
                    {
                        d[i].AngleMode = DrillData.AngleModes.Specific;
                    }
                    else if (strDat[9] == "B")
                    {
                        d[i].AngleMode = DrillData.AngleModes.Back;
                    }
                    else
                    {
                        d[i].AngleMode = DrillData.AngleModes.Front;
                    }
                    d[i].LateralAngle = decimal.Parse(strDat[11]);
                    d[i].VerticalAngle = decimal.Parse(strDat[12]);
                    // As in DRILL, the right array is replaced only after all parses succeed.
                    j.Right.Drill = d;
                }
                // The left DRILLE pass reads the same fields again and appends to j.Left.Drill, so
                // side B gives matching features on both sides.
                if (strDat[0] == "L" || strDat[0] == "B")
                {
                    int i = 0;
                    if (j.Left.Drill != null)
                    {
                        i = j.Left.Drill.Length;
                    }
                    DrillData[] d = new DrillData[i + 1];
                    for (int z = 0; z < i; z++)
                    {
                        d[z] = j.Left.Drill[z];
                    }
                    d[i] = new DrillData();
                    d[i].FeatureLocation = GetFeatureLocation(strDat[1]);
                    d[i].StartX = decimal.Parse(strDat[2]);
                    d[i].StartY = decimal.Parse(strDat[3]);
                    d[i].Diameter = decimal.Parse(strDat[4]);
                    d[i].EndX = decimal.Parse(strDat[5]);
                    d[i].EndY = decimal.Parse(strDat[6]);
                    d[i].Depth = decimal.Parse(strDat[7]);
                    if (strDat[8] == "2")
                    {
                        d[i].FeatureType = DrillData.FeatureTypes.Rectangle;
                    }
                    else
                    {
                        d[i].FeatureType = DrillData.FeatureTypes.HoleOrSlot;
                    }

                    if (strDat[9] == "A")
                    {
                        d[i].AngleMode = DrillData.AngleModes.Specific;
                    }
                    else if (strDat[9] == "B")
                    {
                        d[i].AngleMode = DrillData.AngleModes.Back;
                    }
                    else
                    {
                        d[i].AngleMode = DrillData.AngleModes.Front;
                    }
                    d[i].LateralAngle = decimal.Parse(strDat[11]);
                    d[i].VerticalAngle = decimal.Parse(strDat[12]);
                    j.Left.Drill = d;
                }
            }
            else if (o.label == "EECMP")
            {
                // EECMP fills Generator.EllipticalErrorCurveCompensation per side.
                j.Right.Generator.EllipticalErrorCurveCompensation = GetOMASideData("R", o.datastring);
                j.Left.Generator.EllipticalErrorCurveCompensation = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "ELLH")
            {
                // ELLH writes only the horizontal cribbing diameter, the same field FLATB writes,
                // and it overrides the horizontal half of any earlier CRIB.
                j.Right.Generator.CribbingDiameterHorizontal = GetOMASideData("R", o.datastring); 
                j.Left.Generator.CribbingDiameterHorizontal = GetOMASideData("L", o.datastring); 
            }
            else if (o.label == "ENGMASK")
            {
                // The mask identifier is kept as side text through the false form.
                j.Right.Engraver.MaskIdentifier = GetOMASideData("R", o.datastring,false);
                j.Left.Engraver.MaskIdentifier = GetOMASideData("L", o.datastring,false);
            }
            else if (o.label == "ENGLOC")
            {
                // The raw data text is compared exactly, without trimming or quote removal, so "
                // B" or a quoted B falls through to None. Any value other than B or F, including
                // empty, gives None.
                if (o.datastring == "B")
                {
                    j.General.EngravingLocation = GeneralData.EngravingLocations.Back;
                }
                else if (o.datastring == "F")
                {
                    j.General.EngravingLocation = GeneralData.EngravingLocations.Front;
                }
                else
                {
                    j.General.EngravingLocation = GeneralData.EngravingLocations.None;
                }
            }
            else if (o.label == "ENLOC")
            {
                // The first character of the trimmed, quote-free text is cast to the enum as its
                // character code. Text that is empty after trimming and quote removal throws
                // IndexOutOfRangeException.
                j.General.EngravingSurface = (GeneralData.EngravingSurfaces)o.datastring.Trim().Replace("\"", "")[0];
            }
            else if (o.label == "EPRESS")
            {
                // The wheel pressure is an integer code cast to the enum without a range check.
                j.General.EdgerWheelPressure = (GeneralData.EdgerWheelPressures)int.Parse(o.datastring.Trim().Replace("\"", ""));
            }
            else if (o.label == "ERDRIN")
            {
                // The ER labels fill six Engraver offsets from the reference point, in in/up pairs
                // for the distance (DR), near (NR) and layout (SG) points. Each label sets one
                // component.
                j.Right.Engraver.ReferencePointToDistanceRepPointIn = GetOMASideData("R", o.datastring);
                j.Left.Engraver.ReferencePointToDistanceRepPointIn = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "ERDRUP")
            {
                j.Right.Engraver.ReferencePointToDistanceRepPointUp = GetOMASideData("R", o.datastring);
                j.Left.Engraver.ReferencePointToDistanceRepPointUp = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "ERNRIN")
            {
                j.Right.Engraver.ReferencePointToNearRepPointIn = GetOMASideData("R", o.datastring);
                j.Left.Engraver.ReferencePointToNearRepPointIn = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "ERNRUP")
            {
                j.Right.Engraver.ReferencePointToNearRepPointUp = GetOMASideData("R", o.datastring);
                j.Left.Engraver.ReferencePointToNearRepPointUp = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "ERSGIN")
            {
                j.Right.Engraver.ReferencePointToLayoutRepPointIn = GetOMASideData("R", o.datastring);
                j.Left.Engraver.ReferencePointToLayoutRepPointIn = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "ERSGUP")
            {
                j.Right.Engraver.ReferencePointToLayoutRepPointUp = GetOMASideData("R", o.datastring);
                j.Left.Engraver.ReferencePointToLayoutRepPointUp = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "ETYP")
            {
                // The edge type is parsed like the other General enum codes: trimmed, quotes
                // removed, integer only.
                j.General.EdgeType = (GeneralData.EdgeTypes)int.Parse(o.datastring.Trim().Replace("\"", ""));                
            }
            else if (o.label == "EYESIZ")
            {
                // The eye size must be an integer, so 52.5 throws FormatException. The bridge
                // size, by contrast, is parsed as decimal.
                j.Frame.EyeSize = int.Parse(o.datastring.Trim().Replace("\"", ""));
            }
            else if (o.label == "FBFCIN")
            {
                // The FB labels fill FinishBlocker offsets from the finish block to the frame
                // centre (FC), the prism reference point (OC) and the layout point (SG), each as
                // in/up pairs.
                j.Right.FinishBlocker.FinishBlockToFrameCenterIn = GetOMASideData("R", o.datastring);
                j.Left.FinishBlocker.FinishBlockToFrameCenterIn = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "FBFCUP")
            {
                j.Right.FinishBlocker.FinishBlockToFrameCenterUp = GetOMASideData("R", o.datastring);
                j.Left.FinishBlocker.FinishBlockToFrameCenterUp = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "FBOCIN")
            {
                j.Right.FinishBlocker.FinishBlockToPrismReferencePointIn = GetOMASideData("R", o.datastring);
                j.Left.FinishBlocker.FinishBlockToPrismReferencePointIn = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "FBOCUP")
            {
                j.Right.FinishBlocker.FinishBlockToPrismReferencePointUp = GetOMASideData("R", o.datastring);
                j.Left.FinishBlocker.FinishBlockToPrismReferencePointUp = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "FBSGIN")
            {
                j.Right.FinishBlocker.FinishBlockToLayoutReferencePointIn = GetOMASideData("R", o.datastring);
                j.Left.FinishBlocker.FinishBlockToLayoutReferencePointIn = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "FBSGUP")
            {
                j.Right.FinishBlocker.FinishBlockToLayoutReferencePointUp = GetOMASideData("R", o.datastring);
                j.Left.FinishBlocker.FinishBlockToLayoutReferencePointUp = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "FCOAT")
            {
                // The factory coating is kept per side as text, unlike ACOAT, which is one
                // quote-stripped value for the job.
                j.Right.Lens.FactoryCoating = GetOMASideData("R", o.datastring,false);
                j.Left.Lens.FactoryCoating = GetOMASideData("L", o.datastring,false);
            }
            else if (o.label == "FCOCIN")
            {
                // FCOC and FCSG fill FinishBlocker offsets measured from the frame centre rather
                // than from the finish block.
                j.Right.FinishBlocker.FrameCenterToPrismReferencePointIn = GetOMASideData("R", o.datastring);
                j.Left.FinishBlocker.FrameCenterToPrismReferencePointIn = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "FCOCUP")
            {
                j.Right.FinishBlocker.FrameCenterToPrismReferencePointUp = GetOMASideData("R", o.datastring);
                j.Left.FinishBlocker.FrameCenterToPrismReferencePointUp = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "FCOL")
            {
                // The frame text fields FCOL, FMAT, FMFR, FRAM and FUPC are each trimmed, stripped
                // of quotes and stored once on j.Frame.
                j.Frame.FrameColor = o.datastring.Trim().Replace("\"", "");
            }
            else if (o.label == "FCRV")
            {
                // FCRV fills Edger.FrameCurve for each side.
                j.Right.Edger.FrameCurve = GetOMASideData("R", o.datastring);
                j.Left.Edger.FrameCurve = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "FCSGIN")
            {
                j.Right.FinishBlocker.FrameCenterToLayoutReferencePointIn = GetOMASideData("R", o.datastring);
                j.Left.FinishBlocker.FrameCenterToLayoutReferencePointIn = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "FCSGUP")
            {
                j.Right.FinishBlocker.FrameCenterToLayoutReferencePointUp = GetOMASideData("R", o.datastring);
                j.Left.FinishBlocker.FrameCenterToLayoutReferencePointUp = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "FED")
            {
                // FED and FEDAX fill the surface blocker's effective diameter and its axis.
                j.Right.SurfaceBlocker.EffectiveDiameter = GetOMASideData("R", o.datastring);
                j.Left.SurfaceBlocker.EffectiveDiameter = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "FEDAX")
            {
                j.Right.SurfaceBlocker.EffectiveDiameterAxis = GetOMASideData("R", o.datastring);
                j.Left.SurfaceBlocker.EffectiveDiameterAxis = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "FINCMP")
            {
                // FINCMP goes to Generator.FineOffAllowance.
                j.Right.Generator.FineOffAllowance = GetOMASideData("R", o.datastring);
                j.Left.Generator.FineOffAllowance = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "FLATA")
            {
                // FLATA sets only the vertical cribbing diameter, so it overrides the vertical
                // half of an earlier CRIB.
                j.Right.Generator.CribbingDiameterVertical = GetOMASideData("R", o.datastring);
                j.Left.Generator.CribbingDiameterVertical = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "FLATB")
            {
                // FLATB shares its target with ELLH. Whichever of the two comes later sets the
                // horizontal cribbing diameter.
                j.Right.Generator.CribbingDiameterHorizontal = GetOMASideData("R", o.datastring);
                j.Left.Generator.CribbingDiameterHorizontal = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "FMAT")
            {
                j.Frame.FrameMaterial = o.datastring.Trim().Replace("\"", "");
            }
            else if (o.label == "FMFR")
            {
                j.Frame.FrameManufacturer = o.datastring.Trim().Replace("\"", "");
            }
            else if (o.label == "FPINB")
            {
                // FPINB fills Edger.FrontPinBevelWidth, which is separate from PINB's
                // PinBevelWidth.
                j.Right.Edger.FrontPinBevelWidth = GetOMASideData("R", o.datastring);
                j.Left.Edger.FrontPinBevelWidth = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "FRAM")
            {
                j.Frame.FrameName = o.datastring.Trim().Replace("\"", "");
            }
            else if (o.label == "FRNT")
            {
                // FRNT fills BlankFrontForPower, and IFRNT fills BlankFrontImplied. Both are Lens
                // properties and do not overwrite each other.
                j.Right.Lens.BlankFrontForPower = GetOMASideData("R", o.datastring);
                j.Left.Lens.BlankFrontForPower = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "FTTHK")
            {
                // FTTHK fills Generator.FinishTouchThickness per side.
                j.Right.Generator.FinishTouchThickness = GetOMASideData("R", o.datastring);
                j.Left.Generator.FinishTouchThickness = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "FTYP")
            {
                // The frame type is an integer code cast to FrameData.FrameTypes without
                // validation.
                j.Frame.FrameType = (FrameData.FrameTypes)int.Parse(o.datastring.Trim().Replace("\"", ""));
            }
            else if (o.label == "FUPC")
            {
                j.Frame.FrameUPC = o.datastring.Trim().Replace("\"", "");
            }
            else if (o.label == "FWD")
            {
                // FWD and NWD fill far and near working distances on each side's Prescription.
                j.Right.Prescription.FarWorkingDistance = GetOMASideData("R", o.datastring);
                j.Left.Prescription.FarWorkingDistance = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "GAX")
            {
                // GAX is the third label feeding Prescription.CylinderAxis, after AX and before
                // LDAX in this chain. The stored value depends on record order, not on chain
                // order.
                j.Right.Prescription.CylinderAxis = GetOMASideData("R", o.datastring);
                j.Left.Prescription.CylinderAxis = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "GBASE")
            {
                // GBASE and GBASEX are stored in two fields, Base and BaseUnRounded, so both
                // values are kept when both arrive.
                j.Right.Generator.Base = GetOMASideData("R", o.datastring);
                j.Left.Generator.Base = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "GBASEX")
            {
                j.Right.Generator.BaseUnRounded = GetOMASideData("R", o.datastring);
                j.Left.Generator.BaseUnRounded = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "GCROS")
            {
                // GCROS and GCROSX follow the same split, into Cross and CrossUnRounded.
                j.Right.Generator.Cross = GetOMASideData("R", o.datastring);
                j.Left.Generator.Cross = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "GCROSX")
            {
                j.Right.Generator.CrossUnRounded = GetOMASideData("R", o.datastring);
                j.Left.Generator.CrossUnRounded = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "GDEPTH")
            {
                // GDEPTH and GWIDTH size the groove on the Edger.
                j.Right.Edger.GrooveDepth = GetOMASideData("R", o.datastring);
                j.Left.Edger.GrooveDepth = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "GPRVA")
            {
                // GPRVA and GPRVM go to Generator.PrismAxis and Generator.Prism, not to the
                // Prescription prism fields.
                j.Right.Generator.PrismAxis = GetOMASideData("R", o.datastring);
                j.Left.Generator.PrismAxis = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "GPRVM")
            {
                j.Right.Generator.Prism = GetOMASideData("R", o.datastring);
                j.Left.Generator.Prism = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "GRADIENT")
            {
                // GRADIENT runs int.Parse on the raw text without removing quotes, so a quoted
                // value throws FormatException. Surrounding whitespace is accepted.
                j.General.GradientType = (GeneralData.GradientTypes)int.Parse(o.datastring);
            }
            else if (o.label == "GTHK")
            {
                // GTHK fills Generator.ThicknessCompensated.
                j.Right.Generator.ThicknessCompensated = GetOMASideData("R", o.datastring);
                j.Left.Generator.ThicknessCompensated = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "GWIDTH")
            {
                j.Right.Edger.GrooveWidth = GetOMASideData("R", o.datastring);
                j.Left.Edger.GrooveWidth = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "HASINK")
            {
                // HASINK is a numeric side value cast to LensData.ReferenceMarkings, truncating
                // any fraction.
                j.Right.Lens.ReferenceMarking = (LensData.ReferenceMarkings)(GetOMASideData("R", o.datastring));
                j.Left.Lens.ReferenceMarking = (LensData.ReferenceMarkings)(GetOMASideData("L", o.datastring));
            }
            else if (o.label == "HBOX")
            {
                // HBOX fills Tracer.FrameA, and VBOX near the end fills Tracer.FrameB.
                j.Right.Tracer.FrameA = GetOMASideData("R", o.datastring);
                j.Left.Tracer.FrameA = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "IFRNT")
            {
                j.Right.Lens.BlankFrontImplied = GetOMASideData("R", o.datastring);
                j.Left.Lens.BlankFrontImplied = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "INKMASK")
            {
                // The marking mask is kept as side text.
                j.Right.Lens.MarkingMask = GetOMASideData("R", o.datastring, false);
                j.Left.Lens.MarkingMask = GetOMASideData("L", o.datastring, false);
            }
            else if (o.label == "INSADD")
            {
                // The INS labels fill measured values on each side's Inspection section. The TOL
                // labels further on fill the matching pass/fail results.
                j.Right.Inspection.MeasuredAddPower = GetOMASideData("R", o.datastring);
                j.Left.Inspection.MeasuredAddPower = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "INSAX")
            {
                j.Right.Inspection.MeasuredCylinderAxis = GetOMASideData("R", o.datastring);
                j.Left.Inspection.MeasuredCylinderAxis = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "INSCTHK")
            {
                j.Right.Inspection.MeasuredCenterThickness = GetOMASideData("R", o.datastring);
                j.Left.Inspection.MeasuredCenterThickness = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "INSCYL")
            {
                j.Right.Inspection.MeasuredCylinderPower = GetOMASideData("R", o.datastring);
                j.Left.Inspection.MeasuredCylinderPower = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "INSDIA")
            {
                j.Right.Inspection.MeasuredLensDiameter = GetOMASideData("R", o.datastring);
                j.Left.Inspection.MeasuredLensDiameter = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "INSDRAX")
            {
                // The INSDR, INSNR and INSPR groups repeat sphere, cylinder, axis, prism and prism
                // axis at the distance, near and prism reference points. They are stored
                // separately from the plain INSSPH, INSCYL and INSAX values.
                j.Right.Inspection.MeasuredCylinderAxisAtDistanceRefPoint = GetOMASideData("R", o.datastring);
                j.Left.Inspection.MeasuredCylinderAxisAtDistanceRefPoint = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "INSDRCYL")
            {
                j.Right.Inspection.MeasuredCylinderPowerAtDistanceRefPoint = GetOMASideData("R", o.datastring);
                j.Left.Inspection.MeasuredCylinderPowerAtDistanceRefPoint = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "INSDRPRVA")
            {
                j.Right.Inspection.MeasuredPrismAxisAtDistanceRefPoint = GetOMASideData("R", o.datastring);
                j.Left.Inspection.MeasuredPrismAxisAtDistanceRefPoint = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "INSDRPRVM")
            {
                j.Right.Inspection.MeasuredPrismAtDistanceRefPoint = GetOMASideData("R", o.datastring);
                j.Left.Inspection.MeasuredPrismAtDistanceRefPoint = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "INSDRSPH")
            {
                j.Right.Inspection.MeasuredSpherePowerAtDistanceRefPoint = GetOMASideData("R", o.datastring);
                j.Left.Inspection.MeasuredSpherePowerAtDistanceRefPoint = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "INSFCSGIN")
            {
                // INSFCSGIN and INSFCSGUP are the measured frame centre to layout offsets, in and
                // up.
                j.Right.Inspection.MeasuredFrameCenterToLayoutRefPointIn = GetOMASideData("R", o.datastring);
                j.Left.Inspection.MeasuredFrameCenterToLayoutRefPointIn = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "INSFCSGUP")
            {
                j.Right.Inspection.MeasuredFrameCenterToLayoutRefPointUp = GetOMASideData("R", o.datastring);
                j.Left.Inspection.MeasuredFrameCenterToLayoutRefPointUp = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "INSNRAX")
            {
                j.Right.Inspection.MeasuredCylinderAxisAtNearRefPoint = GetOMASideData("R", o.datastring);
                j.Left.Inspection.MeasuredCylinderAxisAtNearRefPoint = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "INSNRCYL")
            {
                j.Right.Inspection.MeasuredCylinderPowerAtNearRefPoint = GetOMASideData("R", o.datastring);
                j.Left.Inspection.MeasuredCylinderPowerAtNearRefPoint = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "INSNRPRVA")
            {
                j.Right.Inspection.MeasuredPrismAxisAtNearRefPoint = GetOMASideData("R", o.datastring);
                j.Left.Inspection.MeasuredPrismAxisAtNearRefPoint = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "INSNRPRVM")
            {
                j.Right.Inspection.MeasuredPrismAtNearRefPoint = GetOMASideData("R", o.datastring);
                j.Left.Inspection.MeasuredPrismAtNearRefPoint = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "INSNRSPH")
            {
                j.Right.Inspection.MeasuredSpherePowerAtNearRefPoint = GetOMASideData("R", o.datastring);
                j.Left.Inspection.MeasuredSpherePowerAtNearRefPoint = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "INSPRAX")
            {
                j.Right.Inspection.MeasuredCylinderAxisAtPrismRefPoint = GetOMASideData("R", o.datastring);
                j.Left.Inspection.MeasuredCylinderAxisAtPrismRefPoint = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "INSPRCYL")
            {
                j.Right.Inspection.MeasuredCylinderPowerAtPrismRefPoint = GetOMASideData("R", o.datastring);
                j.Left.Inspection.MeasuredCylinderPowerAtPrismRefPoint = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "INSPRPRVA")
            {
                j.Right.Inspection.MeasuredPrismAxisAtPrismRefPoint = GetOMASideData("R", o.datastring);
                j.Left.Inspection.MeasuredPrismAxisAtPrismRefPoint = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "INSPRPRVM")
            {
                j.Right.Inspection.MeasuredPrismAtPrismRefPoint = GetOMASideData("R", o.datastring);
                j.Left.Inspection.MeasuredPrismAtPrismRefPoint = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "INSPRSPH")
            {
                j.Right.Inspection.MeasuredSpherePowerAtPrismRefPoint = GetOMASideData("R", o.datastring);
                j.Left.Inspection.MeasuredSpherePowerAtPrismRefPoint = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "INSPRVA")
            {
                j.Right.Inspection.MeasuredPrismAxis = GetOMASideData("R", o.datastring);
                j.Left.Inspection.MeasuredPrismAxis = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "INSPRVM")
            {
                j.Right.Inspection.MeasuredPrism = GetOMASideData("R", o.datastring);
                j.Left.Inspection.MeasuredPrism = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "INSSGIN")
            {
                // INSSGIN and INSSGUP are measured layout to prism offsets. The prescribed values
                // come from LDBCSGIN and LDBCSGUP.
                j.Right.Inspection.MeasuredFromLayoutToPrismIn = GetOMASideData("R", o.datastring);
                j.Left.Inspection.MeasuredFromLayoutToPrismIn = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "INSSGUP")
            {
                j.Right.Inspection.MeasuredFromLayoutToPrismUp = GetOMASideData("R", o.datastring);
                j.Left.Inspection.MeasuredFromLayoutToPrismUp = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "INSSPH")
            {
                j.Right.Inspection.MeasuredSpherePower = GetOMASideData("R", o.datastring);
                j.Left.Inspection.MeasuredSpherePower = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "INSTYPE")
            {
                // INSTYPE parses the raw text without quote removal, just like GRADIENT, and casts
                // the integer to the enum unchecked.
                j.General.InsepectionType = (GeneralData.InsepectionTypes)int.Parse(o.datastring);
            }            
            else if (o.label == "IPD")
            {
                // IPD and LDIPD both fill FarInterpupillaryDistance. Each side gets its own value
                // from the side split.
                j.Right.Prescription.FarInterpupillaryDistance = GetOMASideData("R",o.datastring);
                j.Left.Prescription.FarInterpupillaryDistance = GetOMASideData("L", o.datastring);                
            }
            else if (o.label == "JOB")
            {
                // The job number is stored exactly as received, with no trimming or quote removal.
                j.JobNumber =  o.datastring;                
            }
            else if (o.label == "KPRVA")
            {
                // KPRVA and KPRVM fill the blocked prism axis and amount on the SurfaceBlocker.
                j.Right.SurfaceBlocker.BlockedPrismAxis = GetOMASideData("R", o.datastring);                
                j.Left.SurfaceBlocker.BlockedPrismAxis = GetOMASideData("L", o.datastring);                
            }
            else if (o.label == "KPRVM")
            {
                j.Right.SurfaceBlocker.BlockedPrism = GetOMASideData("R", o.datastring);
                j.Left.SurfaceBlocker.BlockedPrism = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "LAB")
            {
                // The lab identifier is trimmed and stripped of quotes.
                j.General.LabIdentifier = o.datastring.Trim().Replace("\"", "");
            }
            else if (o.label == "LAPAX")
            {
                // The LAP labels configure the lap on each side's Generator. The rounded and
                // unrounded base and cross values are stored in separate fields, like
                // GBASE/GBASEX.
                j.Right.Generator.LapBestFitToricAxisForDirectSurface = GetOMASideData("R", o.datastring);
                j.Left.Generator.LapBestFitToricAxisForDirectSurface = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "LAPBAS")
            {
                j.Right.Generator.LapBase = GetOMASideData("R", o.datastring);
                j.Left.Generator.LapBase = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "LAPBASX")
            {
                j.Right.Generator.LapBaseUnRounded = GetOMASideData("R", o.datastring);
                j.Left.Generator.LapBaseUnRounded = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "LAPBIN")
            {
                // LAPBIN is kept as side text instead of a number.
                j.Right.Generator.LapLocation = GetOMASideData("R", o.datastring,false);
                j.Left.Generator.LapLocation = GetOMASideData("L", o.datastring,false);
            }
            else if (o.label == "LAPCRS")
            {
                j.Right.Generator.LapCross = GetOMASideData("R", o.datastring);
                j.Left.Generator.LapCross = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "LAPCRSX")
            {
                j.Right.Generator.LapCrossUnRounded = GetOMASideData("R", o.datastring);
                j.Left.Generator.LapCrossUnRounded = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "LAPM")
            {
                // LAPM and LAPPRB cast numeric side values to Generator enums without checking
                // them.
                j.Right.Generator.LapMaterial = (GeneratorData.LapMaterials)GetOMASideData("R", o.datastring);
                j.Left.Generator.LapMaterial = (GeneratorData.LapMaterials)GetOMASideData("L", o.datastring);
            }
            else if (o.label == "LAPPRB")
            {
                j.Right.Generator.LapProbeMethod = (GeneratorData.LapProbeMethods)GetOMASideData("R", o.datastring);
                j.Left.Generator.LapProbeMethod = (GeneratorData.LapProbeMethods)GetOMASideData("L", o.datastring);
            }
            else if (o.label == "LDADD")
            {
                // LDADD is the second writer of Prescription.AddPower, alongside ADD.
                j.Right.Prescription.AddPower = GetOMASideData("R", o.datastring);
                j.Left.Prescription.AddPower = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "LDAX")
            {
                j.Right.Prescription.CylinderAxis = GetOMASideData("R", o.datastring);
                j.Left.Prescription.CylinderAxis = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "LDCTHK")
            {
                // LDCTHK fills Prescription.CenterThickness, which is separate from the Generator
                // and Inspection thickness fields.
                j.Right.Prescription.CenterThickness = GetOMASideData("R", o.datastring);
                j.Left.Prescription.CenterThickness = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "LDCYL")
            {
                j.Right.Prescription.CylinderPower = GetOMASideData("R", o.datastring);
                j.Left.Prescription.CylinderPower = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "LDDRSPH")
            {
                // The LDDR, LDNR and LDSG labels fill sphere, cylinder and axis at the distance,
                // near and layout reference points. They do not touch the plain SpherePower,
                // CylinderPower or CylinderAxis.
                j.Right.Prescription.SpherePowerAtDistanceReferencePoint  = GetOMASideData("R", o.datastring);
                j.Left.Prescription.SpherePowerAtDistanceReferencePoint  = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "LDDRCYL")
            {
                j.Right.Prescription.CylinderPowerAtDistanceReferencePoint  = GetOMASideData("R", o.datastring);
                j.Left.Prescription.CylinderPowerAtDistanceReferencePoint  = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "LDDRAX")
            {
                j.Right.Prescription.CylinderAxisAtDistanceReferencePoint  = GetOMASideData("R", o.datastring);
                j.Left.Prescription.CylinderAxisAtDistanceReferencePoint  = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "LDIPD")
            {
                j.Right.Prescription.FarInterpupillaryDistance = GetOMASideData("R", o.datastring);
                j.Left.Prescription.FarInterpupillaryDistance = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "LDNAM")
            {
                // The lens design name is kept per side as text. LNAM further on fills the
                // separate LensStyleName.
                j.Right.Lens.LensName = GetOMASideData("R", o.datastring, false);
                j.Left.Lens.LensName = GetOMASideData("L", o.datastring, false);
            }
            else if (o.label == "LDNPD")
            {
                // LDNPD and NPD both feed NearInterpupillaryDistance, so the later record wins.
                j.Right.Prescription.NearInterpupillaryDistance = GetOMASideData("R", o.datastring);
                j.Left.Prescription.NearInterpupillaryDistance = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "LDNRSPH")
            {
                j.Right.Prescription.SpherePowerAtNearReferencePoint   = GetOMASideData("R", o.datastring);
                j.Left.Prescription.SpherePowerAtNearReferencePoint   = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "LDNRCYL")
            {
                j.Right.Prescription.CylinderPowerAtNearReferencePoint = GetOMASideData("R", o.datastring);
                j.Left.Prescription.CylinderPowerAtNearReferencePoint = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "LDNRAX")
            {
                j.Right.Prescription.CylinderAxisAtNearReferencePoint   = GetOMASideData("R", o.datastring);
                j.Left.Prescription.CylinderAxisAtNearReferencePoint  = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "LDPRVA")
            {
                // LDPRVA and LDPRVM share Prescription.PrismAxis and Prescription.Prism with PRVA
                // and PRVM.
                j.Right.Prescription.PrismAxis = GetOMASideData("R", o.datastring);
                j.Left.Prescription.PrismAxis = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "LDPRVM")
            {
                j.Right.Prescription.Prism = GetOMASideData("R", o.datastring);
                j.Left.Prescription.Prism = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "LDPTPRVA")
            {
                // The LDPT labels fill PrismThinningAxis and PrismThinningAmount. PTPRVA and
                // PTPRVM fill the separate Additional fields.
                j.Right.Prescription.PrismThinningAxis = GetOMASideData("R", o.datastring);
                j.Left.Prescription.PrismThinningAxis = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "LDPTPRVM")
            {
                j.Right.Prescription.PrismThinningAmount = GetOMASideData("R", o.datastring);
                j.Left.Prescription.PrismThinningAmount = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "LDSEGHT")
            {
                // LDSEGHT and SEGHT both write Prescription.SegHeight.
                j.Right.Prescription.SegHeight = GetOMASideData("R", o.datastring);
                j.Left.Prescription.SegHeight = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "LDBCSGIN")
            {
                // LDBCSGIN and LDBCSGUP fill the prescribed layout to prism offsets on the
                // Prescription.
                j.Right.Prescription.FromLayoutToPrismIn = GetOMASideData("R", o.datastring);
                j.Left.Prescription.FromLayoutToPrismIn = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "LDBCSGUP")
            {
                j.Right.Prescription.FromLayoutToPrismUp = GetOMASideData("R", o.datastring);
                j.Left.Prescription.FromLayoutToPrismUp = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "LDSGSPH")
            {
                j.Right.Prescription.SpherePowerAtLayoutReferencePoint  = GetOMASideData("R", o.datastring);
                j.Left.Prescription.SpherePowerAtLayoutReferencePoint  = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "LDSGCYL")
            {
                j.Right.Prescription.CylinderPowerAtLayoutReferencePoint  = GetOMASideData("R", o.datastring);
                j.Left.Prescription.CylinderPowerAtLayoutReferencePoint  = GetOMASideData("L",o. datastring);
            }
            else if (o.label == "LDSGAX")
            {
                j.Right.Prescription.CylinderAxisAtLayoutReferencePoint   = GetOMASideData("R", o.datastring);
                j.Left.Prescription.CylinderAxisAtLayoutReferencePoint   = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "LDSPH")
            {
                // LDSPH and SPH both write Prescription.SpherePower.
                j.Right.Prescription.SpherePower = GetOMASideData("R", o.datastring);
                j.Left.Prescription.SpherePower = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "LENPRB")
            {
                // The lens probe method is a numeric side value cast to the enum.
                j.Right.Generator.LensProbeMethod = (GeneratorData.LensProbeMethods)(GetOMASideData("R", o.datastring));
                j.Left.Generator.LensProbeMethod = (GeneratorData.LensProbeMethods)(GetOMASideData("L", o.datastring));
            }
            else if (o.label == "LHO")
            {
                // LHO fills Edger.LeastHangover.
                j.Right.Edger.LeastHangover = GetOMASideData("R", o.datastring);
                j.Left.Edger.LeastHangover = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "LIB")
            {
                // The tracer library name is side text.
                j.Right.Tracer.LibraryName = GetOMASideData("R", o.datastring,false);
                j.Left.Tracer.LibraryName = GetOMASideData("L", o.datastring,false);
            }
            else if (o.label == "LIND")
            {
                // The material index is numeric, while LMATID and LMATTYPE below are cast to enums
                // and LMATNAME stays as text.
                j.Right.Lens.MaterialIndex = GetOMASideData("R", o.datastring);
                j.Left.Lens.MaterialIndex = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "LMATID")
            {
                j.Right.Lens.LensMaterialID = (LensData.LensMaterialIDs)(GetOMASideData("R", o.datastring));
                j.Left.Lens.LensMaterialID = (LensData.LensMaterialIDs)(GetOMASideData("L", o.datastring));
            }
            else if (o.label == "LMATNAME")
            {
                j.Right.Lens.LensMaterialName = GetOMASideData("R", o.datastring,false);
                j.Left.Lens.LensMaterialName = GetOMASideData("L", o.datastring,false);
            }
            else if (o.label == "LMATTYPE")
            {
                j.Right.Lens.LensMaterialType = (LensData.LensMaterialTypes)(GetOMASideData("R", o.datastring));
                j.Left.Lens.LensMaterialType = (LensData.LensMaterialTypes)(GetOMASideData("L", o.datastring));                
            }
            else if (o.label == "LMFR")
            {
                // LMFR and LNAM are side text, stored as the lens manufacturer and style name.
                j.Right.Lens.LensManufacturer = GetOMASideData("R", o.datastring,false);
                j.Left.Lens.LensManufacturer = GetOMASideData("L", o.datastring,false);                
            }
            else if (o.label == "LNAM")
            {
                j.Right.Lens.LensStyleName = GetOMASideData("R", o.datastring,false);
                j.Left.Lens.LensStyleName = GetOMASideData("L", o.datastring,false);
            }
            else if (o.label == "LSIZ")
            {
                j.Right.Lens.BlankDiameter  = GetOMASideData("R", o.datastring);
                j.Left.Lens.BlankDiameter  = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "LTYP")
            {
                // LTYP and LTYPE fill two different text fields, LensTypeString and
                // LensTypeStringLong.
                j.Right.Lens.LensTypeString = GetOMASideData("R", o.datastring,false);
                j.Left.Lens.LensTypeString = GetOMASideData("L", o.datastring,false);
            }
            else if (o.label == "LTYPE")
            {
                j.Right.Lens.LensTypeStringLong = GetOMASideData("R", o.datastring,false);
                j.Left.Lens.LensTypeStringLong = GetOMASideData("L", o.datastring,false);
            }
            else if (o.label == "MAXBACK")
            {
                // MAXBACK and MINBACK set the back curve limits. The front limits are each
                // reachable through three label spellings.
                j.Right.Tracer.MaximumLensCurveBack = GetOMASideData("R", o.datastring);
                j.Left.Tracer.MaximumLensCurveBack = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "MAXFNT")
            {
                // MAXFNT, MAXFRT and MAXFRNT all write Tracer.MaximumLensCurveFront, so any of the
                // three spellings gives the same result.
                j.Right.Tracer.MaximumLensCurveFront = GetOMASideData("R", o.datastring);
                j.Left.Tracer.MaximumLensCurveFront = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "MAXFRT")
            {
                j.Right.Tracer.MaximumLensCurveFront = GetOMASideData("R", o.datastring);
                j.Left.Tracer.MaximumLensCurveFront = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "MAXFRNT")
            {
                j.Right.Tracer.MaximumLensCurveFront = GetOMASideData("R", o.datastring);
                j.Left.Tracer.MaximumLensCurveFront = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "MESG")
            {
                // The message text is stored raw as the job response, quotes and whitespace
                // included.
                j.JobResponse = o.datastring;
            }
            else if (o.label == "MBASE")
            {
                // MBASE keeps the base curve name as side text.
                j.Right.Lens.BaseCurveName = GetOMASideData("R", o.datastring,false);
                j.Left.Lens.BaseCurveName = GetOMASideData("L", o.datastring,false);
            }
            else if (o.label == "MBD")
            {
                // MBD fills Prescription.MinimumBlankDiameter.
                j.Right.Prescription.MinimumBlankDiameter = GetOMASideData("R", o.datastring);
                j.Left.Prescription.MinimumBlankDiameter = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "MCIRC")
            {
                // MCIRC fills Edger.MeasureAndCutToCircumference.
                j.Right.Edger.MeasureAndCutToCircumference = GetOMASideData("R", o.datastring);
                j.Left.Edger.MeasureAndCutToCircumference = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "MINBACK")
            {
                j.Right.Tracer.MinimumLensCurveBack = GetOMASideData("R", o.datastring);
                j.Left.Tracer.MinimumLensCurveBack = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "MINCTR")
            {
                // MINCTR and MINEDG set the minimum centre and edge thickness on the Prescription.
                j.Right.Prescription.MinimumCenterThickness = GetOMASideData("R", o.datastring);
                j.Left.Prescription.MinimumCenterThickness = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "MINEDG")
            {
                j.Right.Prescription.MinimumEdgeThickness  = GetOMASideData("R", o.datastring);
                j.Left.Prescription.MinimumEdgeThickness  = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "MINFNT")
            {
                // MINFNT, MINFRNT and MINFRT all write Tracer.MinimumLensCurveFront.
                j.Right.Tracer.MinimumLensCurveFront = GetOMASideData("R", o.datastring);
                j.Left.Tracer.MinimumLensCurveFront = GetOMASideData("L", o.datastring);                
            }
            else if (o.label == "MINFRNT")
            {
                j.Right.Tracer.MinimumLensCurveFront = GetOMASideData("R", o.datastring);
                j.Left.Tracer.MinimumLensCurveFront = GetOMASideData("L", o.datastring);                
            }
            else if (o.label == "MINFRT")
            {
                j.Right.Tracer.MinimumLensCurveFront = GetOMASideData("R", o.datastring);
                j.Left.Tracer.MinimumLensCurveFront = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "MINTHKCD")
            {
                // MINTHKCD fills Prescription.MinimumEdgeAtCrib.
                j.Right.Prescription.MinimumEdgeAtCrib   = GetOMASideData("R", o.datastring);
                j.Left.Prescription.MinimumEdgeAtCrib  = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "NOD")
            {
                // NOD fills Prescription.NearObjectDistance.
                j.Right.Prescription.NearObjectDistance = GetOMASideData("R", o.datastring);
                j.Left.Prescription.NearObjectDistance = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "NPD")
            {
                j.Right.Prescription.NearInterpupillaryDistance = GetOMASideData("R", o.datastring);
                j.Left.Prescription.NearInterpupillaryDistance = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "NWD")
            {
                j.Right.Prescription.NearWorkingDistance = GetOMASideData("R", o.datastring);
                j.Left.Prescription.NearWorkingDistance = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "OCHT")
            {
                // OCHT fills FinishBlocker.OCHeightFromFrameBottom.
                j.Right.FinishBlocker.OCHeightFromFrameBottom = GetOMASideData("R", o.datastring);
                j.Left.FinishBlocker.OCHeightFromFrameBottom = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "OPC")
            {
                // OPC, OPCF and OPCB are three side text fields for the lens and its front and
                // back wafers.
                j.Right.Lens.OPC = GetOMASideData("R", o.datastring,false);
                j.Left.Lens.OPC = GetOMASideData("L", o.datastring,false);
            }
            else if (o.label == "OPCF")
            {
                j.Right.Lens.FrontWaferOPC = GetOMASideData("R", o.datastring,false);
                j.Left.Lens.FrontWaferOPC = GetOMASideData("L", o.datastring,false);
            }
            else if (o.label == "OPCB")
            {
                j.Right.Lens.BackWaferOPC = GetOMASideData("R", o.datastring,false);
                j.Left.Lens.BackWaferOPC = GetOMASideData("L", o.datastring,false);
            }
            else if (o.label == "OPERID")
            {
                // The operator ID goes into the job's OMA section, not General, after trimming and
                // quote removal.
                j.OMA.OMAOperatorID = o.datastring.Trim().Replace("\"","");
            }                    
            else if (o.label == "OTHK")
            {
                // OTHK fills Generator.ThicknessAtPrismReferencePoint.
                j.Right.Generator.ThicknessAtPrismReferencePoint = GetOMASideData("R", o.datastring);                
                j.Left.Generator.ThicknessAtPrismReferencePoint = GetOMASideData("L", o.datastring);          
            }
            else if (o.label == "PADTHK")
            {
                // PADTHK fills Generator.PadThickness.
                j.Right.Generator.PadThickness = GetOMASideData("R", o.datastring);
                j.Left.Generator.PadThickness = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "PANTO")
            {
                // PANTO fills Prescription.PantoscopicAngle per side.
                j.Right.Prescription.PantoscopicAngle = GetOMASideData("R", o.datastring);
                j.Left.Prescription.PantoscopicAngle = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "PBOK")
            {
                // PBOK casts the side value to SurfaceBlockerData.PrismBlocks without a range
                // check.
                j.Right.SurfaceBlocker.PrismBlock = (SurfaceBlockerData.PrismBlocks)(GetOMASideData("R", o.datastring));
                j.Left.SurfaceBlocker.PrismBlock = (SurfaceBlockerData.PrismBlocks)(GetOMASideData("L", o.datastring));
            }
            else if (o.label == "PINB")
            {
                // PINB fills Edger.PinBevelWidth, and PINBS below casts to the PinBevelSpecials
                // enum.
                j.Right.Edger.PinBevelWidth = GetOMASideData("R", o.datastring);
                j.Left.Edger.PinBevelWidth = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "PINBS")
            {
                j.Right.Edger.PinBevelSpecial = (EdgerData.PinBevelSpecials)(GetOMASideData("R", o.datastring));
                j.Left.Edger.PinBevelSpecial = (EdgerData.PinBevelSpecials)(GetOMASideData("L", o.datastring));
            }
            else if (o.label == "PIND")
            {
                // PIND fills Prescription.PrismIndex.
                j.Right.Prescription.PrismIndex = GetOMASideData("R", o.datastring);
                j.Left.Prescription.PrismIndex = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "POLAR")
            {
                // POLAR, POLISH and PREEDGE each cast a numeric side value to their own enum,
                // truncating fractions.
                j.Right.Lens.LensPolar = (LensData.LensPolars)(GetOMASideData("R", o.datastring));
                j.Left.Lens.LensPolar = (LensData.LensPolars)(GetOMASideData("L", o.datastring));
            }
            else if (o.label == "POLISH")
            {
                j.Right.Edger.Polish = (EdgerData.Polishs)(GetOMASideData("R", o.datastring));
                j.Left.Edger.Polish = (EdgerData.Polishs)(GetOMASideData("L", o.datastring));
            }
            else if (o.label == "PREEDGE")
            {
                j.Right.Generator.PreEdge = (GeneratorData.PreEdges)(GetOMASideData("R", o.datastring));
                j.Left.Generator.PreEdge = (GeneratorData.PreEdges)(GetOMASideData("L", o.datastring));
            }
            else if (o.label == "PRVA")
            {
                // PRVA and PRVM share their targets with LDPRVA and LDPRVM.
                j.Right.Prescription.PrismAxis = GetOMASideData("R", o.datastring);
                j.Left.Prescription.PrismAxis = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "PRVM")
            {
                j.Right.Prescription.Prism = GetOMASideData("R", o.datastring);
                j.Left.Prescription.Prism = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "PTOK")
            {
                // PTOK casts to PrescriptionData.PrismThinnings.
                j.Right.Prescription.PrismThinning = (PrescriptionData.PrismThinnings)(GetOMASideData("R", o.datastring));
                j.Left.Prescription.PrismThinning = (PrescriptionData.PrismThinnings)(GetOMASideData("L", o.datastring));
            }
            else if (o.label == "PTPRVM")
            {
                // PTPRVM and PTPRVA fill the Additional prism thinning fields, which are separate
                // from the LDPT ones.
                j.Right.Prescription.PrismThinningAmountAdditional = GetOMASideData("R", o.datastring);
                j.Left.Prescription.PrismThinningAmountAdditional = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "PTPRVA")
            {
                j.Right.Prescription.PrismThinningAxisAdditional = GetOMASideData("R", o.datastring);
                j.Left.Prescription.PrismThinningAxisAdditional = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "RNGCMP")
            {
                // RNGCMP goes to the Generator, while RNGD and RNGH describe the ring on the
                // SurfaceBlocker.
                j.Right.Generator.PrismRingThicknessCompensation = GetOMASideData("R", o.datastring);
                j.Left.Generator.PrismRingThicknessCompensation = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "RNGD")
            {
                j.Right.SurfaceBlocker.PrismRingDiameter = GetOMASideData("R", o.datastring);
                j.Left.SurfaceBlocker.PrismRingDiameter = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "RNGH")
            {
                j.Right.SurfaceBlocker.PrismRingHeight = GetOMASideData("R", o.datastring);
                j.Left.SurfaceBlocker.PrismRingHeight = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "RPRVA")
            {
                // RPRVA and RPRVM hold the prism after decentration on the Generator.
                j.Right.Generator.PrismAxisAfterDecentration = GetOMASideData("R", o.datastring);
                j.Left.Generator.PrismAxisAfterDecentration = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "RPRVM")
            {
                j.Right.Generator.PrismAfterDecentration = GetOMASideData("R", o.datastring);
                j.Left.Generator.PrismAfterDecentration = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "RXNM")
            {
                // The RX number is trimmed and stripped of quotes.
                j.General.RXNumber = o.datastring.Trim().Replace("\"", "");
            }
            else if (o.label == "SAGBD")
            {
                // The three SAG labels fill sag at the blank, crib and ring diameters on Lens.
                j.Right.Lens.SagAtBlankDiameter = GetOMASideData("R", o.datastring);
                j.Left.Lens.SagAtBlankDiameter = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "SAGCD")
            {
                j.Right.Lens.SagAtCribDiameter = GetOMASideData("R", o.datastring);
                j.Left.Lens.SagAtCribDiameter = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "SAGRD")
            {
                j.Right.Lens.SagAtRingDiameter = GetOMASideData("R", o.datastring);
                j.Left.Lens.SagAtRingDiameter = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "SBBCIN")
            {
                // The SB labels fill SurfaceBlocker offsets from the surface block to the blank
                // centre, frame centre, prism reference and layout reference, as in/up pairs.
                j.Right.SurfaceBlocker.SurfaceBlockToBlankCenterIn = GetOMASideData("R", o.datastring);
                j.Left.SurfaceBlocker.SurfaceBlockToBlankCenterIn = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "SBBCUP")
            {
                j.Right.SurfaceBlocker.SurfaceBlockToBlankCenterUp = GetOMASideData("R", o.datastring);
                j.Left.SurfaceBlocker.SurfaceBlockToBlankCenterUp = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "SBEV")
            {
                // SBEV fills Edger.SafetyBevelDepth.
                j.Right.Edger.SafetyBevelDepth = GetOMASideData("R", o.datastring);
                j.Left.Edger.SafetyBevelDepth = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "SBFCIN")
            {
                j.Right.SurfaceBlocker.SurfaceBlockToFrameCenterIn = GetOMASideData("R", o.datastring);
                j.Left.SurfaceBlocker.SurfaceBlockToFrameCenterIn = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "SBFCUP")
            {
                j.Right.SurfaceBlocker.SurfaceBlockToFrameCenterUp = GetOMASideData("R", o.datastring);
                j.Left.SurfaceBlocker.SurfaceBlockToFrameCenterUp = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "SBOCIN")
            {
                j.Right.SurfaceBlocker.SurfaceBlockToPrismReferenceIn = GetOMASideData("R", o.datastring);
                j.Left.SurfaceBlocker.SurfaceBlockToPrismReferenceIn = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "SBOCUP")
            {
                j.Right.SurfaceBlocker.SurfaceBlockToPrismReferenceUp = GetOMASideData("R", o.datastring);
                j.Left.SurfaceBlocker.SurfaceBlockToPrismReferenceUp = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "SBSGIN")
            {
                j.Right.SurfaceBlocker.SurfaceBlockToLayoutReferenceIn = GetOMASideData("R", o.datastring);
                j.Left.SurfaceBlocker.SurfaceBlockToLayoutReferenceIn = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "SBSGUP")
            {
                j.Right.SurfaceBlocker.SurfaceBlockToLayoutReferenceUp = GetOMASideData("R", o.datastring);
                j.Left.SurfaceBlocker.SurfaceBlockToLayoutReferenceUp = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "SDEPTH")
            {
                // SDEPTH and SWIDTH fill the segment size on Lens. SEGHT fills the Prescription
                // seg height.
                j.Right.Lens.SegDepth = GetOMASideData("R", o.datastring);
                j.Left.Lens.SegDepth = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "SEGHT")
            {
                j.Right.Prescription.SegHeight = GetOMASideData("R", o.datastring);
                j.Left.Prescription.SegHeight = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "SGERIN")
            {
                // SGERIN and SGERUP fill Engraver offsets from the layout reference to the
                // engraving reference point.
                j.Right.Engraver.LayoutReferenceToEngravingReferencePointIn = GetOMASideData("R", o.datastring);
                j.Left.Engraver.LayoutReferenceToEngravingReferencePointIn = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "SGERUP")
            {
                j.Right.Engraver.LayoutReferenceToEngravingReferencePointUp = GetOMASideData("R", o.datastring);
                j.Left.Engraver.LayoutReferenceToEngravingReferencePointUp = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "SGOCIN")
            {
                // SGOCIN and SGOCUP fill SurfaceBlocker layout to prism offsets.
                j.Right.SurfaceBlocker.LayoutReferenceToPrismReferenceIn = GetOMASideData("R", o.datastring);
                j.Left.SurfaceBlocker.LayoutReferenceToPrismReferenceIn = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "SGOCUP")
            {
                j.Right.SurfaceBlocker.LayoutReferenceToPrismReferenceUp = GetOMASideData("R", o.datastring);
                j.Left.SurfaceBlocker.LayoutReferenceToPrismReferenceUp = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "SLBP")
            {
                // SLBP, SLHT and SLDRP fill the slab-off prism, line height and drop on the
                // Prescription.
                j.Right.Prescription.SlabOffPrism = GetOMASideData("R", o.datastring);
                j.Left.Prescription.SlabOffPrism = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "SLHT")
            {
                j.Right.Prescription.SlabOffLineHeight = GetOMASideData("R", o.datastring);
                j.Left.Prescription.SlabOffLineHeight = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "SLDRP")
            {
                j.Right.Prescription.SlabOffDrop  = GetOMASideData("R", o.datastring);
                j.Left.Prescription.SlabOffDrop = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "SMOCIN")
            {
                // SMOCIN and SMOCUP fill SurfaceBlocker offsets from the surface matrix to the
                // prism reference.
                j.Right.SurfaceBlocker.SurfaceMatrixToPrismReferenceIn = GetOMASideData("R", o.datastring);
                j.Left.SurfaceBlocker.SurfaceMatrixToPrismReferenceIn = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "SMOCUP")
            {
                j.Right.SurfaceBlocker.SurfaceMatrixToPrismReferenceUp = GetOMASideData("R", o.datastring);
                j.Left.SurfaceBlocker.SurfaceMatrixToPrismReferenceUp = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "SPEED")
            {
                // The speed is stored directly on each side object, not in a sub-section, and
                // keeps only its integer part.
                j.Right.Speed = (int)(GetOMASideData("R", o.datastring));
                j.Left.Speed = (int)(GetOMASideData("L", o.datastring));
            }
            else if (o.label == "SPH")
            {
                j.Right.Prescription.SpherePower = GetOMASideData("R", o.datastring);
                j.Left.Prescription.SpherePower = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "SVAL")
            {
                // SVAL fills Generator.FinalThicknessFromChuck.
                j.Right.Generator.FinalThicknessFromChuck = GetOMASideData("R", o.datastring);
                j.Left.Generator.FinalThicknessFromChuck = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "SWIDTH")
            {
                j.Right.Lens.SegWidth = GetOMASideData("R", o.datastring);
                j.Left.Lens.SegWidth = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "THKA")
            {
                // The THK and THN labels describe the thickest and thinnest edge points: angle,
                // thickness and distance from the frame centre.
                j.Right.Prescription.ThickestEdgeAngle = GetOMASideData("R", o.datastring);
                j.Left.Prescription.ThickestEdgeAngle = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "THKCMP")
            {
                j.Right.Generator.ThicknessCompensation = GetOMASideData("R", o.datastring);
                j.Left.Generator.ThicknessCompensation = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "THKP")
            {
                j.Right.Prescription.ThickestEdgeThickness = GetOMASideData("R", o.datastring);
                j.Left.Prescription.ThickestEdgeThickness = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "THKR")
            {
                j.Right.Prescription.ThickestEdgeDistanceFromFrameCenter = GetOMASideData("R", o.datastring);
                j.Left.Prescription.ThickestEdgeDistanceFromFrameCenter = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "THNA")
            {
                j.Right.Prescription.ThinnestEdgeAngle = GetOMASideData("R", o.datastring);
                j.Left.Prescription.ThinnestEdgeAngle = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "THNP")
            {
                j.Right.Prescription.ThinnestEdgeThickness = GetOMASideData("R", o.datastring);
                j.Left.Prescription.ThinnestEdgeThickness = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "THNR")
            {
                j.Right.Prescription.ThinnestEdgeDistanceFromFrameCenter = GetOMASideData("R", o.datastring);
                j.Left.Prescription.ThinnestEdgeDistanceFromFrameCenter = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "TIND")
            {
                // TIND fills Generator.ToolIndex.
                j.Right.Generator.ToolIndex = GetOMASideData("R", o.datastring);
                j.Left.Generator.ToolIndex = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "TIME")
            {
                // TIME is stored raw, without parsing or trimming.
                j.General.Time = o.datastring;
            }
            else if (o.label == "TINT")
            {
                // The tint is kept as side text.
                j.Right.Lens.LensTint = GetOMASideData("R", o.datastring,false);
                j.Left.Lens.LensTint = GetOMASideData("L", o.datastring,false);
            }
            else if (o.label == "TNORM")
            {
                // The tracing normal is an integer code, trimmed and stripped of quotes, then cast
                // unchecked.
                j.General.TracingNormal = (GeneralData.TracingNormals)int.Parse(o.datastring.Trim().Replace("\"", ""));                
            }
            else if (o.label == "TOKEN")
            {
                // The token text is stored in General after trimming and quote removal.
                j.General.AuthenticationToken = o.datastring.Trim().Replace("\"", "");                
            }
            else if (o.label == "TOLADD")
            {
                // Each TOL label casts a per-side numeric result to InspectionData.TestResults,
                // truncating any fraction and not checking the range.
                j.Right.Inspection.ResultsAddPower = (InspectionData.TestResults)(GetOMASideData("R", o.datastring));                
                j.Left.Inspection.ResultsAddPower = (InspectionData.TestResults)(GetOMASideData("L", o.datastring));
            }
            else if (o.label == "TOLASPEC")
            {
                j.Right.Inspection.ResultsCosmeticsAppearance = (InspectionData.TestResults)(GetOMASideData("R", o.datastring));                
                j.Left.Inspection.ResultsCosmeticsAppearance = (InspectionData.TestResults)(GetOMASideData("L", o.datastring));
            }
            else if (o.label == "TOLAX")
            {
                j.Right.Inspection.ResultsCylinderAxis = (InspectionData.TestResults)(GetOMASideData("R", o.datastring));
                j.Left.Inspection.ResultsCylinderAxis = (InspectionData.TestResults)(GetOMASideData("L", o.datastring));
            }
            else if (o.label == "TOLCTHK")
            {
                j.Right.Inspection.ResultsCenterThickness = (InspectionData.TestResults)(GetOMASideData("R", o.datastring));
                j.Left.Inspection.ResultsCenterThickness = (InspectionData.TestResults)(GetOMASideData("L", o.datastring));
            }
            else if (o.label == "TOLCYL")
            {
                j.Right.Inspection.ResultsCylinderPower = (InspectionData.TestResults)(GetOMASideData("R", o.datastring));
                j.Left.Inspection.ResultsCylinderPower = (InspectionData.TestResults)(GetOMASideData("L", o.datastring));
            }
            else if (o.label == "TOLDIA")
            {
                j.Right.Inspection.ResultsLensDiameter = (InspectionData.TestResults)(GetOMASideData("R", o.datastring));
                j.Left.Inspection.ResultsLensDiameter = (InspectionData.TestResults)(GetOMASideData("L", o.datastring));
            }
            else if (o.label == "TOLIPD")
            {
                j.Right.Inspection.ResultsDistancePD = (InspectionData.TestResults)(GetOMASideData("R", o.datastring));
                j.Left.Inspection.ResultsDistancePD = (InspectionData.TestResults)(GetOMASideData("L",o.datastring));
            }
            else if (o.label == "TOLNPD")
            {
                j.Right.Inspection.ResultsNearPD = (InspectionData.TestResults)(GetOMASideData("R", o.datastring));
                j.Left.Inspection.ResultsNearPD = (InspectionData.TestResults)(GetOMASideData("L", o.datastring));
            }
            else if (o.label == "TOLOCHT")
            {
                j.Right.Inspection.ResultsPrismReferencePointHeight = (InspectionData.TestResults)(GetOMASideData("R", o.datastring));
                j.Left.Inspection.ResultsPrismReferencePointHeight = (InspectionData.TestResults)(GetOMASideData("L", o.datastring));
            }
            else if (o.label == "TOLPRVA")
            {
                j.Right.Inspection.ResultsPrismAxis = (InspectionData.TestResults)(GetOMASideData("R", o.datastring));
                j.Left.Inspection.ResultsPrismAxis = (InspectionData.TestResults)(GetOMASideData("L", o.datastring));
            }
            else if (o.label == "TOLPRVHI")
            {
                // TOLPRVHI and TOLPRVVI fill the horizontal and vertical prism imbalance results.
                j.Right.Inspection.ResultsPrismHorizImbalance = (InspectionData.TestResults)(GetOMASideData("R", o.datastring));
                j.Left.Inspection.ResultsPrismHorizImbalance = (InspectionData.TestResults)(GetOMASideData("L", o.datastring));
            }
            else if (o.label == "TOLPRVM")
            {
                j.Right.Inspection.ResultsPrism = (InspectionData.TestResults)(GetOMASideData("R", o.datastring));
                j.Left.Inspection.ResultsPrism = (InspectionData.TestResults)(GetOMASideData("L", o.datastring));
            }
            else if (o.label == "TOLPRVVI")
            {
                j.Right.Inspection.ResultsPrismVertImbalance = (InspectionData.TestResults)(GetOMASideData("R", o.datastring));
                j.Left.Inspection.ResultsPrismVertImbalance = (InspectionData.TestResults)(GetOMASideData("L", o.datastring));
            }
            else if (o.label == "TOLREFL")
            {
                j.Right.Inspection.ResultsReflectivity = (InspectionData.TestResults)(GetOMASideData("R", o.datastring));
                j.Left.Inspection.ResultsReflectivity = (InspectionData.TestResults)(GetOMASideData("L", o.datastring));
            }
            else if (o.label == "TOLSET")
            {
                // TOLSET parses the raw text as an integer table number. Whitespace is accepted,
                // but quotes or decimals throw FormatException.
                j.General.ToleranceTable = int.Parse(o.datastring);                
            }
            else if (o.label == "TOLSGIN")
            {
                j.Right.Inspection.ResultsFromLayoutToPrismIn = (InspectionData.TestResults)(GetOMASideData("R", o.datastring));                
                j.Left.Inspection.ResultsFromLayoutToPrismIn = (InspectionData.TestResults)(GetOMASideData("L", o.datastring));
            }
            else if (o.label == "TOLSGUP")
            {
                j.Right.Inspection.ResultsFromLayoutToPrismUp = (InspectionData.TestResults)(GetOMASideData("R", o.datastring));
                j.Left.Inspection.ResultsFromLayoutToPrismUp = (InspectionData.TestResults)(GetOMASideData("L", o.datastring));
            }
            else if (o.label == "TOLSHAPE")
            {
                j.Right.Inspection.ResultsShape = (InspectionData.TestResults)(GetOMASideData("R", o.datastring));                
                j.Left.Inspection.ResultsShape = (InspectionData.TestResults)(GetOMASideData("L", o.datastring));
            }
            else if (o.label == "TOLSPH")
            {
                j.Right.Inspection.ResultsSpherePower = (InspectionData.TestResults)(GetOMASideData("R", o.datastring));
                j.Left.Inspection.ResultsSpherePower = (InspectionData.TestResults)(GetOMASideData("L", o.datastring));
            }
            else if (o.label == "TOLSTD")
            {
                // TOLSTD is stored as raw text.
                j.General.ToleranceProceedure = o.datastring;
            }
            else if (o.label == "TOLXMIT")
            {
                // TOLXMIT and TOLXMITB fill the transmission and transmission balance results.
                j.Right.Inspection.ResultsTransmission = (InspectionData.TestResults)(GetOMASideData("R", o.datastring));                
                j.Left.Inspection.ResultsTransmission = (InspectionData.TestResults)(GetOMASideData("L", o.datastring));
            }
            else if (o.label == "TOLXMITB")
            {
                j.Right.Inspection.ResultsTransmissionBalance = (InspectionData.TestResults)(GetOMASideData("R", o.datastring));
                j.Left.Inspection.ResultsTransmissionBalance = (InspectionData.TestResults)(GetOMASideData("L", o.datastring));
            }
            else if (o.label == "TPERR")
            {
                // TPERR carries a comma list per side: horizontal deviation, vertical deviation
                // and rotational shift. A side with fewer than three parts is left unchanged, and
                // extra parts are ignored.
                string[] strDat;
                string strValue = GetOMASideData("R", o.datastring,false).Trim();
                strDat = strValue.Split(',');
                if (strDat.Length > 2)
                {
                    // For example, 0.2, -0.1, 1.5 sets horizontal 0.2, vertical -0.1 and rotation
                    // 1.5. A part that does not parse throws FormatException.
                    j.Right.Inspection.ResultsThroughPowerErrorHorizontalDeviation = decimal.Parse(strDat[0].Trim());
                    j.Right.Inspection.ResultsThroughPowerErrorVerticalDeviation = decimal.Parse(strDat[1].Trim());
                    j.Right.Inspection.ResultsThroughPowerErrorRotationalShift = decimal.Parse(strDat[2].Trim());
                }
                // The left list is checked and parsed on its own, just as in the CCPOS branches.
                strValue = GetOMASideData("L", o.datastring,false).Trim();
                strDat = strValue.Split(',');
                if (strDat.Length > 2)
                {
                    j.Left.Inspection.ResultsThroughPowerErrorHorizontalDeviation = decimal.Parse(strDat[0].Trim());
                    j.Left.Inspection.ResultsThroughPowerErrorVerticalDeviation = decimal.Parse(strDat[1].Trim());
                    j.Left.Inspection.ResultsThroughPowerErrorRotationalShift = decimal.Parse(strDat[2].Trim());
                }
            }
            else if (o.label == "TPSIZ")
            {
                // The temple length must be an integer after quote removal.
                j.Frame.TempleLength = int.Parse(o.datastring.Trim().Replace("\"", ""));
            }
            else if (o.label == "TPTYP")
            {
                // The temple type is free text for the frame.
                j.Frame.TempleType = o.datastring.Trim().Replace("\"", "");                
            }
            else if (o.label == "UNI")
            {
                // UNI is an integer code for PatientVision, cast without validation.
                j.General.PatientVision = (GeneralData.PatientVisions)int.Parse(o.datastring.Trim().Replace("\"", ""));                
            }
            else if (o.label == "VBOX")
            {
                // VBOX fills Tracer.FrameB, the partner of HBOX's FrameA.
                j.Right.Tracer.FrameB = GetOMASideData("R", o.datastring);
                j.Left.Tracer.FrameB = GetOMASideData("L", o.datastring);                
            }                            
            else if (o.label == "VMAP")
            {
                // The fitting instrument map is stored as quote-free text.
                j.General.FittingInstrumentMap = o.datastring.Trim().Replace("\"", "");                
            }
            else if (o.label == "WEIGHT")
            {
                // WEIGHT fills Lens.Weight per side.
                j.Right.Lens.Weight = GetOMASideData("R", o.datastring);
                j.Left.Lens.Weight = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "XMIN")
            {
                // XMIN and XMAX fill the gradient transmission limits on the Prescription.
                j.Right.Prescription.GradientTransmissionMinimum = GetOMASideData("R", o.datastring);
                j.Left.Prescription.GradientTransmissionMinimum = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "XMAX")
            {
                j.Right.Prescription.GradientTransmissionMaximum = GetOMASideData("R", o.datastring);
                j.Left.Prescription.GradientTransmissionMaximum = GetOMASideData("L", o.datastring);
            }
            else if (o.label == "ZTILT")
            {
                // ZTILT fills Tracer.SideToSideZTilt per side.
                j.Right.Tracer.SideToSideZTilt = GetOMASideData("R", o.datastring);
                j.Left.Tracer.SideToSideZTilt = GetOMASideData("L", o.datastring);
            }
            else if (o.label != "JOB" && o.label!="ANS")
            {
                // Any label without its own branch, except ANS, is kept as a name and raw data
                // pair. The array grows by copying into one a slot longer. With two entries
                // already present, an unknown label gives a three-entry array, with the new pair
                // last. Repeated unknown labels each add their own entry, in arrival order.
                int i = 0;
                if (j.ExtraInfo != null)
                {
                    i = j.ExtraInfo.Length;
                }
                ExtraData[] e = new ExtraData[i + 1];
                for (int z = 0; z < i; z++)
                {
                    e[z] = j.ExtraInfo[z];
                }
                e[i] = new ExtraData();
                e[i].ExtraInfoName = o.label;
                e[i].ExtraInfoData = o.datastring;
                j.ExtraInfo = e;
            }
            // The same j passed in is returned after this record's changes. A caller can fold a
            // sequence of records through repeated calls, and later records override earlier ones
            // wherever labels share a target.
            return j;
        }

      
    }
}
