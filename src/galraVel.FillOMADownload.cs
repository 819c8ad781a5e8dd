/*
 * Builds the text of an OMA download for one Job as CRLF-terminated LABEL=value records and
 * returns it as one string. It writes DO first. It then walks the semicolon-separated label list
 * in j.OMA.OMAFields, taking each value from a matching ExtraInfo entry if there is one, or else
 * from a fixed chain that maps the label to a job property, usually rendered per side by
 * OMASideString. After the labels come the optional blocks in a fixed order: tracer shape
 * (TRCFMT), Z data (ZFMT), crib data (CRIBFMT), surface thickness (STHKFMT) and the surface height
 * matrix (SURFMT). The first four blocks are driven by format strings stored on j.OMA, which this
 * method normalises in place, and their values go through ShapeToDouble and ShapeConvert before
 * being scaled by 100. Instance flags bOMAAllowDrill, bOMAAllowDrillE,
 * bOMADrillSendUnknownsRatherThanEmpties and bOMAFrameLensCurve_Mod switch parts of the output on
 * or change them.
 */
namespace galraVel
{
    public partial class galraVel
    {
        /// <summary>
        /// Returns the full download text for job j. Most per-side labels read both j.Right and
        /// j.Left properties before OMASideString ever sees JobSide, so both side objects and the
        /// sub-objects a label touches must be non-null even for a one-sided job. j.OMA.OMAFields
        /// and the four format strings on j.OMA must be non-null, because .Length and Split are
        /// called on them. The method has a side effect: it rewrites OMATracerFormat,
        /// OMAZDataFormat, OMACribFormat and OMASupportSurfaceThickFormats on j.OMA when their
        /// field count needs adjusting, so the caller's job object changes.
        /// </summary>
        private string FillOMADownload(Job j)
        {
            // Every record is appended to this one builder in output order, and nothing is written
            // anywhere else until the final ToString, so an exception part way through leaves no
            // partial output.
            System.Text.StringBuilder SB = new System.Text.StringBuilder();
            // A fixed carriage-return plus line-feed pair is used rather than Environment.NewLine,
            // so the record separators are the same bytes on every platform the code runs on.
            string CRLF = "\r\n";

            // DO is always the first record and does not depend on OMAFields. The JobSide enum
            // value is cast straight to char, so the enum's numeric value is taken as a character
            // code: a member with value 66 would be written as "DO=B". Changing the enum's numbers
            // changes this output.
            SB.Append("DO=" + ((char)j.JobSide).ToString() + CRLF);
            // Split keeps empty entries and trims nothing. "SPH;;AX" gives an empty label that
            // matches no branch and writes nothing, " AX" with a leading space also matches
            // nothing, and a label listed twice produces two lines. Labels are emitted in list
            // order.
            string[] omaFields = j.OMA.OMAFields.Split(';');
            foreach (string omaField in omaFields)
            {
                // Set when an ExtraInfo entry supplies the value for this label, which then blocks
                // the built-in mapping below.
                bool bFieldHandled = false;
                // A null ExtraInfo array means no overrides, and every label falls through to the
                // built-in chain.
                if (j.ExtraInfo != null)
                {
                    // The loop condition checks the flag first, so the search stops at the first
                    // matching entry. If two entries share a name, only the earlier one is used.
                    for (int i = 0; (bFieldHandled == false && i < j.ExtraInfo.Length); i++)
                    {
                        // An exact, case-sensitive string comparison: an entry named "lab" does
                        // not override the label "LAB".
                        if (j.ExtraInfo[i].ExtraInfoName == omaField)
                        {
                            // Override values are written exactly as stored, with no quotes and no
                            // side handling. An entry named LAB with data X gives "LAB=X", while
                            // the built-in LAB branch would write it quoted. An override also
                            // replaces multi-line outputs such as DRILL with this one line.
                            SB.Append(omaField + "=" + j.ExtraInfo[i].ExtraInfoData + CRLF);
                            bFieldHandled = true;
                        }
                    }
                }
                // Only labels without an override reach this chain. A label that matches none of
                // the branches falls off the end and produces no line at all, so a misspelt label
                // in OMAFields fails silently.
                if (bFieldHandled == false)
                {
                    // Each branch compares the whole label. A typical branch passes JobSide plus
                    // the right and left values of one property to OMASideString and writes its
                    // result after "LABEL=". The chain is tested top to bottom, so a label near
                    // the end is compared against every earlier one first.
                    if (omaField == "ABBE")
                    {
                        // Abbe value comes from each side's Lens object.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Lens.Abbe, j.Left.Lens.Abbe) + CRLF);
                    }
                    else if (omaField == "ACCN")
                    {
                        // General values have no side and bypass OMASideString. The text is
                        // wrapped in double quotes and inserted without escaping. A null
                        // AccountNumber concatenates as an empty string, giving ACCN="".
                        SB.Append(omaField + "=\"" + j.General.AccountNumber + "\"" + CRLF);
                    }
                    else if (omaField == "ACOAT")
                    {
                        // Quoted like ACCN; taken from the job-wide General data rather than from
                        // either side.
                        SB.Append(omaField + "=\"" + j.General.AppliedCoating + "\"" + CRLF);
                    }
                    else if (omaField == "ADD")
                    {
                        // ADD and LDADD both read Prescription.AddPower, so the two labels always
                        // carry the same value.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Prescription.AddPower, j.Left.Prescription.AddPower) + CRLF);
                    }
                    else if (omaField == "ADD2")
                    {
                        // ADD2 reads Lens.UpperAddPower, not the Prescription data used by ADD.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Lens.UpperAddPower, j.Left.Lens.UpperAddPower) + CRLF);
                    }
                    else if (omaField == "ADJSPH")
                    {
                        // The ADJ labels read the Prescription Delta* properties, the adjustment
                        // values, as opposed to the base SPH/CYL/AX values.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Prescription.DeltaSpherePower, j.Left.Prescription.DeltaSpherePower) + CRLF);
                    }
                    else if (omaField == "ADJCYL")
                    {
                        // Cylinder power adjustment, from Prescription.DeltaCylinderPower on each
                        // side.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Prescription.DeltaCylinderPower, j.Left.Prescription.DeltaCylinderPower) + CRLF);
                    }
                    else if (omaField == "ADJAX")
                    {
                        // Axis adjustment, from Prescription.DeltaCylinderAxis.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Prescription.DeltaCylinderAxis, j.Left.Prescription.DeltaCylinderAxis) + CRLF);
                    }
                    else if (omaField == "ADJPRVM")
                    {
                        // ADJPRVM reads DeltaCylinderPrism; ADJPRVA below reads
                        // DeltaCylinderPrismAxis, its paired angle.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Prescription.DeltaCylinderPrism, j.Left.Prescription.DeltaCylinderPrism) + CRLF);
                    }
                    else if (omaField == "ADJPRVA")
                    {
                        // Prism axis adjustment, paired with ADJPRVM above.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Prescription.DeltaCylinderPrismAxis, j.Left.Prescription.DeltaCylinderPrismAxis) + CRLF);
                    }
                    else if (omaField == "AR")
                    {
                        // Enum written as its integer value, one job-wide number with no side
                        // split. Renumbering the ARCoating enum changes the output.
                        SB.Append(omaField + "=" + ((int)j.General.ARCoating).ToString() + CRLF);
                    }
                    else if (omaField == "AVAL")
                    {
                        // From the Generator data of each side, as are most of the
                        // generator-related labels that follow.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Generator.AvailBlankThickness, j.Left.Generator.AvailBlankThickness) + CRLF);
                    }
                    else if (omaField == "AX")
                    {
                        // AX, GAX and LDAX all read Prescription.CylinderAxis, so they always
                        // agree.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Prescription.CylinderAxis, j.Left.Prescription.CylinderAxis) + CRLF);
                    }
                    else if (omaField == "BACK")
                    {
                        // Blank back value from each side's Lens object.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Lens.BlankBack, j.Left.Lens.BlankBack) + CRLF);
                    }
                    else if (omaField == "BCERIN")
                    {
                        // Engraver offsets come in In/Up pairs; BCERIN and BCERUP read the two
                        // components of the same offset.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Engraver.BlankCenterToReferencePointIn, j.Left.Engraver.BlankCenterToReferencePointIn) + CRLF);
                    }
                    else if (omaField == "BCERUP")
                    {
                        // Vertical partner of BCERIN.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Engraver.BlankCenterToReferencePointUp, j.Left.Engraver.BlankCenterToReferencePointUp) + CRLF);
                    }
                    else if (omaField == "BCOCIN")
                    {
                        // The BCOC pair comes from SurfaceBlocker, not Engraver or Lens.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.SurfaceBlocker.BlankGeoCenterToOpticalCenterIn, j.Left.SurfaceBlocker.BlankGeoCenterToOpticalCenterIn) + CRLF);
                    }
                    else if (omaField == "BCOCUP")
                    {
                        // Vertical partner of BCOCIN.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.SurfaceBlocker.BlankGeoCenterToOpticalCenterUp, j.Left.SurfaceBlocker.BlankGeoCenterToOpticalCenterUp) + CRLF);
                    }
                    else if (omaField == "BCSGIN")
                    {
                        // Horizontal component, Lens.SegInset, used as is; compare BCSGUP below,
                        // which is negated.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Lens.SegInset, j.Left.Lens.SegInset) + CRLF);
                    }
                    else if (omaField == "BCSGUP")
                    {
                        // The vertical component is the negated Lens.SegDown: a SegDown of 4 on
                        // both sides is passed as -4. If the property is floating point, writing 0
                        // - x instead of -x turns a zero SegDown into positive zero rather than
                        // negative zero, so its text never gets a minus sign.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, 0 - j.Right.Lens.SegDown, 0 - j.Left.Lens.SegDown) + CRLF);
                    }
                    else if (omaField == "BCTHK")
                    {
                        // Blank centre thickness from each side's Lens.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Lens.BlankCenterThickness, j.Left.Lens.BlankCenterThickness) + CRLF);
                    }
                    else if (omaField == "BETHK")
                    {
                        // Blank edge thickness from each side's Lens.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Lens.BlankEdgeThickness, j.Left.Lens.BlankEdgeThickness) + CRLF);
                    }
                    else if (omaField == "BEVC")
                    {
                        // Bevel curve from Edger. The shape block also uses this value as the
                        // fallback when Edger.FrameCurve is zero.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Edger.BevelCurve, j.Left.Edger.BevelCurve) + CRLF);
                    }
                    else if (omaField == "BEVM")
                    {
                        // Bevel modifier from each side's Edger.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Edger.BevelModifier, j.Left.Edger.BevelModifier) + CRLF);
                    }
                    else if (omaField == "BEVP")
                    {
                        // BevelPosition is cast to int, so OMASideString gets the enum's numeric
                        // value and the int overload is chosen.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, (int)j.Right.Edger.BevelPosition, (int)j.Left.Edger.BevelPosition) + CRLF);
                    }
                    else if (omaField == "BLKB")
                    {
                        // Block base curve from each side's Generator.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Generator.BlockBaseCurve, j.Left.Generator.BlockBaseCurve) + CRLF);
                    }
                    else if (omaField == "BLKCMP")
                    {
                        // Block thickness compensation from Generator.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Generator.BlockThicknessCompensation, j.Left.Generator.BlockThicknessCompensation) + CRLF);
                    }
                    else if (omaField == "BLKTYP")
                    {
                        // BlockType passed without a cast, so whichever OMASideString overload
                        // matches its declared type is used.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Generator.BlockType, j.Left.Generator.BlockType) + CRLF);
                    }
                    else if (omaField == "BPRVA")
                    {
                        // BPRVA/BPRVM are the blank prism angle and amount pair from Generator.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Generator.BlankPrismAngle, j.Left.Generator.BlankPrismAngle) + CRLF);
                    }
                    else if (omaField == "BPRVM")
                    {
                        // Amount partner of BPRVA.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Generator.BlankPrism, j.Left.Generator.BlankPrism) + CRLF);
                    }
                    else if (omaField == "BRGSIZ")
                    {
                        // Frame.Bridge is one frame-wide value, written with "F0" so it is rounded
                        // to a whole number: 17.6 becomes "18".
                        SB.Append(omaField + "=" + j.Frame.Bridge.ToString("F0") + CRLF);
                    }
                    else if (omaField == "BSIZ")
                    {
                        // Edger.IncreaseBBy per side; CSIZ below is the circumference counterpart.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Edger.IncreaseBBy, j.Left.Edger.IncreaseBBy) + CRLF);
                    }
                    else if (omaField == "BVD")
                    {
                        // BackVertexDistance is cast to int before OMASideString. If the property
                        // is floating point this truncates toward zero, so 12.9 is sent as 12.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, (int)j.Right.Lens.BackVertexDistance, (int)j.Left.Lens.BackVertexDistance) + CRLF);
                    }
                    else if (omaField == "CCPOSDRP")
                    {
                        // The (object) casts make the call use the object overload of
                        // OMASideString instead of a typed one, so these surface intersection
                        // values are rendered by that overload's rules.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, (object)j.Right.Surface.IntersectionDistanceReferencePointBack, (object)j.Left.Surface.IntersectionDistanceReferencePointBack) + CRLF);
                    }
                    else if (omaField == "CCPOSNRP")
                    {
                        // Same object-overload call as CCPOSDRP, for the near reference point.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, (object)j.Right.Surface.IntersectionNearReferencePointBack, (object)j.Left.Surface.IntersectionNearReferencePointBack) + CRLF);
                    }
                    else if (omaField == "CCPOSPRP")
                    {
                        // Same object-overload call, for the prism reference point.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, (object)j.Right.Surface.IntersectionPrismReferencePointBack, (object)j.Left.Surface.IntersectionPrismReferencePointBack) + CRLF);
                    }
                    else if (omaField == "CIRC")
                    {
                        // Circumference from each side's Tracer. Unlike DBL, no null check is made
                        // on Tracer here.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Tracer.Circumference, j.Left.Tracer.Circumference) + CRLF);
                    }
                    else if (omaField == "CLAGE")
                    {
                        // Age is job-wide and rounded to a whole number by "F0": 41.5 would not be
                        // written with its decimal part.
                        SB.Append(omaField + "=" + j.General.WearersAge.ToString("F0") + CRLF);
                    }
                    else if (omaField == "CLAMP")
                    {
                        // Clamp pressure from each side's Edger.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Edger.ClampPressure, j.Left.Edger.ClampPressure) + CRLF);
                    }
                    else if (omaField == "CLFRNT")
                    {
                        // Prior lens front curve from each side's Lens.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Lens.WearersPriorLensFrontCurve, j.Left.Lens.WearersPriorLensFrontCurve) + CRLF);
                    }
                    else if (omaField == "CLIENT")
                    {
                        // Wearer's name is quoted and inserted as is; a null name gives CLIENT="".
                        SB.Append(omaField + "=\"" + j.General.WearersName + "\"" + CRLF);
                    }
                    else if (omaField == "CLHT")
                    {
                        // Height is written with exactly two decimals: 1.8 becomes "1.80".
                        SB.Append(omaField + "=" + j.General.WearersHeightInMeters.ToString("F2") + CRLF);
                    }
                    else if (omaField == "CLLIFE")
                    {
                        // Quoted free text from General.
                        SB.Append(omaField + "=\"" + j.General.WearersLifeStyleOrHobby + "\"" + CRLF);
                    }
                    else if (omaField == "CLLNAM")
                    {
                        // Quoted free text from General.
                        SB.Append(omaField + "=\"" + j.General.WearersPriorLensBrandOrType + "\"" + CRLF);
                    }
                    else if (omaField == "COLR")
                    {
                        // Lens colour per side, passed in its declared type.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Lens.LensColor, j.Left.Lens.LensColor) + CRLF);
                    }
                    else if (omaField == "CPID")
                    {
                        // CoatingProcess enum written as its integer value, job-wide.
                        SB.Append(omaField + "=" + ((int)j.General.CoatingProcess).ToString() + CRLF);
                    }
                    else if (omaField == "CPRVA")
                    {
                        // CPRVA/CPRVM form the compensated prism angle and amount pair from
                        // Generator.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Generator.CompensatedPrismAngle, j.Left.Generator.CompensatedPrismAngle) + CRLF);
                    }
                    else if (omaField == "CPRVM")
                    {
                        // Amount partner of CPRVA.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Generator.CompensatedPrism, j.Left.Generator.CompensatedPrism) + CRLF);
                    }
                    else if (omaField == "CRIB")
                    {
                        // Horizontal cribbing diameters are used if either side has a non-zero
                        // one; otherwise both vertical values are sent. With right horizontal 0
                        // and left horizontal 65, the horizontal pair (0, 65) is sent, not a mix
                        // of horizontal and vertical.
                        if (j.Right.Generator.CribbingDiameterHorizontal != 0 || j.Left.Generator.CribbingDiameterHorizontal != 0)
                        {
                            SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Generator.CribbingDiameterHorizontal, j.Left.Generator.CribbingDiameterHorizontal) + CRLF);
                        }
                        else
                        {
                            // Reached only when both horizontal diameters are exactly zero.
                            SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Generator.CribbingDiameterVertical, j.Left.Generator.CribbingDiameterVertical) + CRLF);
                        }
                    }
                    else if (omaField == "CSIZ")
                    {
                        // Edger.IncreaseCircumferenceBy per side.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Edger.IncreaseCircumferenceBy, j.Left.Edger.IncreaseCircumferenceBy) + CRLF);
                    }
                    else if (omaField == "CTHICK")
                    {
                        // CTHICK reads ThicknessActual; GTHK below reads ThicknessCompensated, a
                        // different Generator property.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Generator.ThicknessActual, j.Left.Generator.ThicknessActual) + CRLF);
                    }
                    else if (omaField == "CYL")
                    {
                        // CYL and LDCYL both read Prescription.CylinderPower.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Prescription.CylinderPower, j.Left.Prescription.CylinderPower) + CRLF);
                    }
                    else if (omaField == "DBL")
                    {
                        // DBL is one value, not per side: the right tracer's distance is used when
                        // that tracer exists and the value is positive, otherwise the left one
                        // under the same test. If neither passes, no DBL line is written at all,
                        // rather than a zero.
                        if (j.Right.Tracer != null && j.Right.Tracer.DistanceBetweenLenses > 0)
                        {
                            // Two decimals, written directly without OMASideString.
                            SB.Append(omaField + "=" + j.Right.Tracer.DistanceBetweenLenses.ToString("F2") + CRLF);
                        }
                        else if (j.Left.Tracer != null && j.Left.Tracer.DistanceBetweenLenses > 0)
                        {
                            // Reached only when the right tracer is null or its distance is zero
                            // or negative.
                            SB.Append(omaField + "=" + j.Left.Tracer.DistanceBetweenLenses.ToString("F2") + CRLF);
                        }
                    }
                    else if (omaField == "DIA")
                    {
                        // DIA and LSIZ both read Lens.BlankDiameter.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Lens.BlankDiameter, j.Left.Lens.BlankDiameter) + CRLF);
                    }
                    else if (omaField == "DRILL" && bOMAAllowDrill)
                    {
                        // DRILL is handled only while bOMAAllowDrill is true; with the flag false
                        // the label matches no later branch and nothing is written. Drill records
                        // do not consult JobSide: every non-null entry of each side's Drill array
                        // becomes one line, right side first, then left.
                        if (j.Right.Drill != null)
                        {
                            // Entries are written in array order; null slots are skipped, so the
                            // written records have no gaps.
                            for (int i = 0; (i < j.Right.Drill.Length); i++)
                            {
                                if (j.Right.Drill[i] != null)
                                {
                                    // Each record is DRILL=R;startX;startY;diameter; then end
                                    // point, depth, angle mode, lateral angle and vertical angle,
                                    // all separated by semicolons. Numbers use two decimals, so a
                                    // start of (10, 5) with diameter 2 begins
                                    // "DRILL=R;10.00;5.00;2.00;".
                                    SB.Append(omaField + "=R;" + j.Right.Drill[i].StartX.ToString("F2") + ";" + j.Right.Drill[i].StartY.ToString("F2") + ";" + j.Right.Drill[i].Diameter.ToString("F2") + ";");
                                    // Start and end are compared as two-decimal text, not as
                                    // numbers. A start of 1.001 and an end of 1.004 both format as
                                    // "1.00", so the hole counts as a point with no end
                                    // coordinates.
                                    if (j.Right.Drill[i].StartX.ToString("F2") != j.Right.Drill[i].EndX.ToString("F2") || j.Right.Drill[i].StartY.ToString("F2") != j.Right.Drill[i].EndY.ToString("F2"))
                                    {
                                        // End coordinates are written only when the formatted end
                                        // differs from the formatted start in X or Y.
                                        SB.Append(j.Right.Drill[i].EndX.ToString("F2") + ";" + j.Right.Drill[i].EndY.ToString("F2"));
                                    }
                                    else if (bOMADrillSendUnknownsRatherThanEmpties)
                                    {
                                        // With bOMADrillSendUnknownsRatherThanEmpties set, a point
                                        // hole gets "?;?" in the end-X and end-Y fields.
                                        SB.Append("?;?");
                                    }
                                    else
                                    {
                                        // Without unknowns, this lone semicolon plus the separator
                                        // appended next leaves both end fields empty. The field
                                        // count therefore matches the case with an end point:
                                        // "…;2.00;;;" then the depth.
                                        SB.Append(";");
                                    }
                                    // Closes the end-Y field in all three cases.
                                    SB.Append(";");
                                    // Depth counts as absent when its two-decimal text is "0.00",
                                    // so a depth such as 0.003 is treated the same as none.
                                    if (j.Right.Drill[i].Depth.ToString("F2") != "0.00")
                                    {
                                        SB.Append(j.Right.Drill[i].Depth.ToString("F2"));
                                    }
                                    else if (bOMADrillSendUnknownsRatherThanEmpties)
                                    {
                                        // An absent depth becomes "?" only when unknowns are
                                        // requested; otherwise the depth field stays empty.
                                        SB.Append("?");
                                    }
                                    // Separator before the angle mode letter.
                                    SB.Append(";");
                                    // Specific gives A and Back gives B. Any other AngleMode
                                    // value, including ones added to the enum later, falls through
                                    // to F.
                                    if (j.Right.Drill[i].AngleMode == DrillData.AngleModes.Specific)
                                    {
                                        SB.Append("A");
                                    }
                                    else if (j.Right.Drill[i].AngleMode == DrillData.AngleModes.Back)
                                    {
                                        SB.Append("B");
                                    }
                                    else
                                    {
                                        SB.Append("F");
                                    }
                                    // Separator before the lateral angle.
                                    SB.Append(";");
                                    // The same "0.00" text test as depth: a zero lateral angle
                                    // becomes "?" or an empty field.
                                    if (j.Right.Drill[i].LateralAngle.ToString("F2") != "0.00")
                                    {
                                        SB.Append(j.Right.Drill[i].LateralAngle.ToString("F2"));
                                    }
                                    else if (bOMADrillSendUnknownsRatherThanEmpties)
                                    {
                                        SB.Append("?");
                                    }
                                    // Separator before the vertical angle, the last field of the
                                    // record.
                                    SB.Append(";");
                                    // Zero vertical angle handled like depth. Example with
                                    // unknowns off, a point hole, zero depth and zero angles and
                                    // mode F: "DRILL=R;10.00;5.00;2.00;;;;F;;". With unknowns on:
                                    // "DRILL=R;10.00;5.00;2.00;?;?;?;F;?;?".
                                    if (j.Right.Drill[i].VerticalAngle.ToString("F2") != "0.00")
                                    {
                                        SB.Append(j.Right.Drill[i].VerticalAngle.ToString("F2"));
                                    }
                                    else if (bOMADrillSendUnknownsRatherThanEmpties)
                                    {
                                        SB.Append("?");
                                    }
                                    // Each drill entry ends its own line.
                                    SB.Append(CRLF);
                                }
                            }
                        }
                        // Left-side drills follow all right-side ones and use the same field
                        // layout, with L in place of R.
                        if (j.Left.Drill != null)
                        {
                            for (int i = 0; (i < j.Left.Drill.Length); i++)
                            {
                                if (j.Left.Drill[i] != null)
                                {
                                    // Same layout as the right-side record, with side letter L.
                                    SB.Append(omaField + "=L;" + j.Left.Drill[i].StartX.ToString("F2") + ";" + j.Left.Drill[i].StartY.ToString("F2") + ";" + j.Left.Drill[i].Diameter.ToString("F2") + ";");
                                    // Same two-decimal text comparison as on the right: an end
                                    // within rounding of the start is treated as no end point.
                                    if (j.Left.Drill[i].StartX.ToString("F2") != j.Left.Drill[i].EndX.ToString("F2") || j.Left.Drill[i].StartY.ToString("F2") != j.Left.Drill[i].EndY.ToString("F2"))
                                    {
                                        SB.Append(j.Left.Drill[i].EndX.ToString("F2") + ";" + j.Left.Drill[i].EndY.ToString("F2"));
                                    }
                                    else if (bOMADrillSendUnknownsRatherThanEmpties)
                                    {
                                        // Unknown markers for the end point, only when the flag is
                                        // set.
                                        SB.Append("?;?");
                                    }
                                    else
                                    {
                                        // Keeps the end-X and end-Y fields empty but present.
                                        SB.Append(";");
                                    }
                                    SB.Append(";");
                                    // Zero-depth test on formatted text, as for the right side.
                                    if (j.Left.Drill[i].Depth.ToString("F2") != "0.00")
                                    {
                                        SB.Append(j.Left.Drill[i].Depth.ToString("F2"));
                                    }
                                    else if (bOMADrillSendUnknownsRatherThanEmpties)
                                    {
                                        SB.Append("?");
                                    }
                                    SB.Append(";");
                                    // Same A/B/F mapping as for the right side, with F as the
                                    // default.
                                    if (j.Left.Drill[i].AngleMode == DrillData.AngleModes.Specific)
                                    {
                                        SB.Append("A");
                                    }
                                    else if (j.Left.Drill[i].AngleMode == DrillData.AngleModes.Back)
                                    {
                                        SB.Append("B");
                                    }
                                    else
                                    {
                                        SB.Append("F");
                                    }
                                    SB.Append(";");
                                    // Lateral angle, "?" or empty when it formats as zero.
                                    if (j.Left.Drill[i].LateralAngle.ToString("F2") != "0.00")
                                    {
                                        SB.Append(j.Left.Drill[i].LateralAngle.ToString("F2"));
                                    }
                                    else if (bOMADrillSendUnknownsRatherThanEmpties)
                                    {
                                        SB.Append("?");
                                    }
                                    SB.Append(";");
                                    // Vertical angle, "?" or empty when it formats as zero.
                                    if (j.Left.Drill[i].VerticalAngle.ToString("F2") != "0.00")
                                    {
                                        SB.Append(j.Left.Drill[i].VerticalAngle.ToString("F2"));
                                    }
                                    else if (bOMADrillSendUnknownsRatherThanEmpties)
                                    {
                                        SB.Append("?");
                                    }
                                    // One line per left drill entry.
                                    SB.Append(CRLF);
                                }
                            }
                        }
                    }
                    else if (omaField == "DRILLE" && bOMAAllowDrillE)
                    {
                        // DRILLE has its own flag, bOMAAllowDrillE, independent of bOMAAllowDrill,
                        // so either format, both or neither can be produced from the same Drill
                        // arrays. Like DRILL, it ignores JobSide and writes the right side before
                        // the left.
                        if (j.Right.Drill != null)
                        {
                            // Array order is kept; null entries are skipped.
                            for (int i = 0; (i < j.Right.Drill.Length); i++)
                            {
                                if (j.Right.Drill[i] != null)
                                {
                                    // DRILLE adds a feature location from GetFeatureLocation as
                                    // the second field, so the layout is
                                    // side;location;startX;startY;diameter;endX;endY;depth;featureType;mode;lateral;vertical.
                                    SB.Append(omaField + "=R;" + GetFeatureLocation(j.Right.Drill[i].FeatureLocation) + ";" + j.Right.Drill[i].StartX.ToString("F2") + ";" + j.Right.Drill[i].StartY.ToString("F2") + ";" + j.Right.Drill[i].Diameter.ToString("F2") + ";");
                                    // End point test on two-decimal text, as in DRILL.
                                    if (j.Right.Drill[i].StartX.ToString("F2") != j.Right.Drill[i].EndX.ToString("F2") || j.Right.Drill[i].StartY.ToString("F2") != j.Right.Drill[i].EndY.ToString("F2"))
                                    {
                                        SB.Append(j.Right.Drill[i].EndX.ToString("F2") + ";" + j.Right.Drill[i].EndY.ToString("F2"));
                                    }
                                    else if (bOMADrillSendUnknownsRatherThanEmpties)
                                    {
                                        // "?;?" for a point hole when unknowns are requested.
                                        SB.Append("?;?");
                                    }
                                    else
                                    {
                                        // Leaves both end fields empty but keeps the field count.
                                        SB.Append(";");
                                    }
                                    SB.Append(";");
                                    // Depth test on two-decimal text, as in DRILL.
                                    if (j.Right.Drill[i].Depth.ToString("F2") != "0.00")
                                    {
                                        SB.Append(j.Right.Drill[i].Depth.ToString("F2"));
                                    }
                                    else if (bOMADrillSendUnknownsRatherThanEmpties)
                                    {
                                        SB.Append("?");
                                    }
                                    // The FeatureType enum's integer value sits between depth and
                                    // angle mode. This is the other extra field DRILLE has over
                                    // DRILL, and its leading semicolon also closes the depth
                                    // field.
                                    SB.Append(";" + ((int)j.Right.Drill[i].FeatureType).ToString() + ";");
                                    // A/B/F angle mode mapping, with F as the default.
                                    if (j.Right.Drill[i].AngleMode == DrillData.AngleModes.Specific)
                                    {
                                        SB.Append("A");
                                    }
                                    else if (j.Right.Drill[i].AngleMode == DrillData.AngleModes.Back)
                                    {
                                        SB.Append("B");
                                    }
                                    else
                                    {
                                        SB.Append("F");
                                    }
                                    SB.Append(";");
                                    // Lateral angle, with the same zero handling as depth.
                                    if (j.Right.Drill[i].LateralAngle.ToString("F2") != "0.00")
                                    {
                                        SB.Append(j.Right.Drill[i].LateralAngle.ToString("F2"));
                                    }
                                    else if (bOMADrillSendUnknownsRatherThanEmpties)
                                    {
                                        SB.Append("?");
                                    }
                                    SB.Append(";");
                                    // Vertical angle, with the same zero handling.
                                    if (j.Right.Drill[i].VerticalAngle.ToString("F2") != "0.00")
                                    {
                                        SB.Append(j.Right.Drill[i].VerticalAngle.ToString("F2"));
                                    }
                                    else if (bOMADrillSendUnknownsRatherThanEmpties)
                                    {
                                        SB.Append("?");
                                    }
                                    // One line per right entry.
                                    SB.Append(CRLF);
                                }
                            }
                        }
                        // Left entries follow all right entries.
                        if (j.Left.Drill != null)
                        {
                            for (int i = 0; (i < j.Left.Drill.Length); i++)
                            {
                                if (j.Left.Drill[i] != null)
                                {
                                    // Same DRILLE layout with L, including the feature location
                                    // from GetFeatureLocation.
                                    SB.Append(omaField + "=L;" + GetFeatureLocation(j.Left.Drill[i].FeatureLocation) + ";" + j.Left.Drill[i].StartX.ToString("F2") + ";" + j.Left.Drill[i].StartY.ToString("F2") + ";" + j.Left.Drill[i].Diameter.ToString("F2") + ";");
                                    // End point comparison on formatted text.
                                    if (j.Left.Drill[i].StartX.ToString("F2") != j.Left.Drill[i].EndX.ToString("F2") || j.Left.Drill[i].StartY.ToString("F2") != j.Left.Drill[i].EndY.ToString("F2"))
                                    {
                                        SB.Append(j.Left.Drill[i].EndX.ToString("F2") + ";" + j.Left.Drill[i].EndY.ToString("F2"));
                                    }
                                    else if (bOMADrillSendUnknownsRatherThanEmpties)
                                    {
                                        SB.Append("?;?");
                                    }
                                    else
                                    {
                                        SB.Append(";");
                                    }
                                    SB.Append(";");
                                    // Depth omitted or "?" when it formats as zero.
                                    if (j.Left.Drill[i].Depth.ToString("F2") != "0.00")
                                    {
                                        SB.Append(j.Left.Drill[i].Depth.ToString("F2"));
                                    }
                                    else if (bOMADrillSendUnknownsRatherThanEmpties)
                                    {
                                        SB.Append("?");
                                    }
                                    // Left FeatureType as an integer, between depth and mode.
                                    SB.Append(";" + ((int)j.Left.Drill[i].FeatureType).ToString() + ";");
                                    // Mode letter mapping identical to the right side.
                                    if (j.Left.Drill[i].AngleMode == DrillData.AngleModes.Specific)
                                    {
                                        SB.Append("A");
                                    }
                                    else if (j.Left.Drill[i].AngleMode == DrillData.AngleModes.Back)
                                    {
                                        SB.Append("B");
                                    }
                                    else
                                    {
                                        SB.Append("F");
                                    }
                                    SB.Append(";");
                                    // Lateral angle with zero handling.
                                    if (j.Left.Drill[i].LateralAngle.ToString("F2") != "0.00")
                                    {
                                        SB.Append(j.Left.Drill[i].LateralAngle.ToString("F2"));
                                    }
                                    else if (bOMADrillSendUnknownsRatherThanEmpties)
                                    {
                                        SB.Append("?");
                                    }
                                    SB.Append(";");
                                    // Vertical angle with zero handling.
                                    if (j.Left.Drill[i].VerticalAngle.ToString("F2") != "0.00")
                                    {
                                        SB.Append(j.Left.Drill[i].VerticalAngle.ToString("F2"));
                                    }
                                    else if (bOMADrillSendUnknownsRatherThanEmpties)
                                    {
                                        SB.Append("?");
                                    }
                                    // Ends the left entry's line.
                                    SB.Append(CRLF);
                                }
                            }
                        }
                    }
                    else if (omaField == "EECMP")
                    {
                        // Elliptical error curve compensation from Generator.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Generator.EllipticalErrorCurveCompensation, j.Left.Generator.EllipticalErrorCurveCompensation) + CRLF);
                    }
                    else if (omaField == "ELLH")
                    {
                        // ELLH and FLATA both read Generator.CribbingDiameterVertical, the same
                        // value CRIB falls back to.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Generator.CribbingDiameterVertical, j.Left.Generator.CribbingDiameterVertical) + CRLF);
                    }
                    else if (omaField == "ENGMASK")
                    {
                        // Engraver mask identifier per side, in its declared type.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Engraver.MaskIdentifier, j.Left.Engraver.MaskIdentifier) + CRLF);
                    }
                    else if (omaField == "ENGLOC")
                    {
                        // ENGLOC writes one letter: Back gives B, Front gives F, and the enum
                        // value 0 gives N. Any other EngravingLocation value matches none of the
                        // tests and the label produces no line.
                        if (j.General.EngravingLocation == GeneralData.EngravingLocations.Back)
                        {
                            SB.Append(omaField + "=B" + CRLF);
                        }
                        else if (j.General.EngravingLocation == GeneralData.EngravingLocations.Front)
                        {
                            SB.Append(omaField + "=F" + CRLF);
                        }
                        else if (j.General.EngravingLocation == 0)
                        {
                            // Compared with the literal 0 rather than a named member, so it
                            // matches whichever member, if any, has the value zero.
                            SB.Append(omaField + "=N" + CRLF);
                        }
                    }
                    else if (omaField == "ENLOC")
                    {
                        // EngravingSurface is cast to char, so its numeric value is written as a
                        // character code, unquoted and with no side handling.
                        SB.Append(omaField + "=" + (char)j.General.EngravingSurface + CRLF);
                    }
                    else if (omaField == "EPRESS")
                    {
                        // Edger wheel pressure enum, written as its integer value.
                        SB.Append(omaField + "=" + ((int)j.General.EdgerWheelPressure).ToString() + CRLF);
                    }
                    else if (omaField == "ERDRIN")
                    {
                        // Engraver reference-point-to-distance offsets, in In/Up pairs.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Engraver.ReferencePointToDistanceRepPointIn, j.Left.Engraver.ReferencePointToDistanceRepPointIn) + CRLF);
                    }
                    else if (omaField == "ERDRUP")
                    {
                        // Vertical partner of ERDRIN.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Engraver.ReferencePointToDistanceRepPointUp, j.Left.Engraver.ReferencePointToDistanceRepPointUp) + CRLF);
                    }
                    else if (omaField == "ERNRIN")
                    {
                        // Near reference point offset pair from Engraver.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Engraver.ReferencePointToNearRepPointIn, j.Left.Engraver.ReferencePointToNearRepPointIn) + CRLF);
                    }
                    else if (omaField == "ERNRUP")
                    {
                        // Vertical partner of ERNRIN.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Engraver.ReferencePointToNearRepPointUp, j.Left.Engraver.ReferencePointToNearRepPointUp) + CRLF);
                    }
                    else if (omaField == "ERSGIN")
                    {
                        // Layout reference point offset pair from Engraver.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Engraver.ReferencePointToLayoutRepPointIn, j.Left.Engraver.ReferencePointToLayoutRepPointIn) + CRLF);
                    }
                    else if (omaField == "ERSGUP")
                    {
                        // Vertical partner of ERSGIN.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Engraver.ReferencePointToLayoutRepPointUp, j.Left.Engraver.ReferencePointToLayoutRepPointUp) + CRLF);
                    }
                    else if (omaField == "ETYP")
                    {
                        // EdgeType enum written as its integer value.
                        SB.Append(omaField + "=" + ((int)j.General.EdgeType).ToString() + CRLF);
                    }
                    else if (omaField == "EYESIZ")
                    {
                        // EyeSize uses its type's default ToString with no format string, so the
                        // current culture decides the decimal separator if it has a fraction.
                        SB.Append(omaField + "=" + j.Frame.EyeSize.ToString() + CRLF);
                    }
                    else if (omaField == "FBFCIN")
                    {
                        // FinishBlocker offsets, each an In/Up pair from the finish block to a
                        // reference point.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.FinishBlocker.FinishBlockToFrameCenterIn, j.Left.FinishBlocker.FinishBlockToFrameCenterIn) + CRLF);
                    }
                    else if (omaField == "FBFCUP")
                    {
                        // Vertical partner of FBFCIN.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.FinishBlocker.FinishBlockToFrameCenterUp, j.Left.FinishBlocker.FinishBlockToFrameCenterUp) + CRLF);
                    }
                    else if (omaField == "FBOCIN")
                    {
                        // Finish block to prism reference point, horizontal.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.FinishBlocker.FinishBlockToPrismReferencePointIn, j.Left.FinishBlocker.FinishBlockToPrismReferencePointIn) + CRLF);
                    }
                    else if (omaField == "FBOCUP")
                    {
                        // Vertical partner of FBOCIN.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.FinishBlocker.FinishBlockToPrismReferencePointUp, j.Left.FinishBlocker.FinishBlockToPrismReferencePointUp) + CRLF);
                    }
                    else if (omaField == "FBSGIN")
                    {
                        // Finish block to layout reference point, horizontal.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.FinishBlocker.FinishBlockToLayoutReferencePointIn, j.Left.FinishBlocker.FinishBlockToLayoutReferencePointIn) + CRLF);
                    }
                    else if (omaField == "FBSGUP")
                    {
                        // Vertical partner of FBSGIN.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.FinishBlocker.FinishBlockToLayoutReferencePointUp, j.Left.FinishBlocker.FinishBlockToLayoutReferencePointUp) + CRLF);
                    }
                    else if (omaField == "FCOAT")
                    {
                        // Factory coating from each side's Lens.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Lens.FactoryCoating, j.Left.Lens.FactoryCoating) + CRLF);
                    }
                    else if (omaField == "FCOCIN")
                    {
                        // FinishBlocker frame-centre-to-prism-reference pair.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.FinishBlocker.FrameCenterToPrismReferencePointIn, j.Left.FinishBlocker.FrameCenterToPrismReferencePointIn) + CRLF);
                    }
                    else if (omaField == "FCOCUP")
                    {
                        // Vertical partner of FCOCIN.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.FinishBlocker.FrameCenterToPrismReferencePointUp, j.Left.FinishBlocker.FrameCenterToPrismReferencePointUp) + CRLF);
                    }
                    else if (omaField == "FCOL")
                    {
                        // Frame colour, job-wide and quoted.
                        SB.Append(omaField + "=\"" + j.Frame.FrameColor + "\"" + CRLF);
                    }
                    else if (omaField == "FCRV")
                    {
                        // Edger.FrameCurve per side. When bOMAFrameLensCurve_Mod is set, this
                        // value also feeds the shape modification below unless it is zero.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Edger.FrameCurve, j.Left.Edger.FrameCurve) + CRLF);
                    }
                    else if (omaField == "FCSGIN")
                    {
                        // FinishBlocker frame-centre-to-layout-reference pair.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.FinishBlocker.FrameCenterToLayoutReferencePointIn, j.Left.FinishBlocker.FrameCenterToLayoutReferencePointIn) + CRLF);
                    }
                    else if (omaField == "FCSGUP")
                    {
                        // Vertical partner of FCSGIN.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.FinishBlocker.FrameCenterToLayoutReferencePointUp, j.Left.FinishBlocker.FrameCenterToLayoutReferencePointUp) + CRLF);
                    }
                    else if (omaField == "FED")
                    {
                        // FED and FEDAX are the effective diameter and its axis from
                        // SurfaceBlocker.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.SurfaceBlocker.EffectiveDiameter, j.Left.SurfaceBlocker.EffectiveDiameter) + CRLF);
                    }
                    else if (omaField == "FEDAX")
                    {
                        // Axis partner of FED.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.SurfaceBlocker.EffectiveDiameterAxis, j.Left.SurfaceBlocker.EffectiveDiameterAxis) + CRLF);
                    }
                    else if (omaField == "FINCMP")
                    {
                        // Fine-off allowance from Generator.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Generator.FineOffAllowance, j.Left.Generator.FineOffAllowance) + CRLF);
                    }
                    else if (omaField == "FLATA")
                    {
                        // FLATA takes the vertical cribbing diameter and FLATB the horizontal one,
                        // the same two values CRIB chooses between.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Generator.CribbingDiameterVertical, j.Left.Generator.CribbingDiameterVertical) + CRLF);
                    }
                    else if (omaField == "FLATB")
                    {
                        // Horizontal partner of FLATA.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Generator.CribbingDiameterHorizontal, j.Left.Generator.CribbingDiameterHorizontal) + CRLF);
                    }
                    else if (omaField == "FMAT")
                    {
                        // Quoted frame material text.
                        SB.Append(omaField + "=\"" + j.Frame.FrameMaterial + "\"" + CRLF);
                    }
                    else if (omaField == "FMFR")
                    {
                        // Quoted frame manufacturer text.
                        SB.Append(omaField + "=\"" + j.Frame.FrameManufacturer + "\"" + CRLF);
                    }
                    else if (omaField == "FPINB")
                    {
                        // Front pin bevel width from Edger.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Edger.FrontPinBevelWidth, j.Left.Edger.FrontPinBevelWidth) + CRLF);
                    }
                    else if (omaField == "FRAM")
                    {
                        // Quoted frame name.
                        SB.Append(omaField + "=\"" + j.Frame.FrameName + "\"" + CRLF);
                    }
                    else if (omaField == "FRNT")
                    {
                        // FRNT reads Lens.BlankFrontForPower. IFRNT reads BlankFrontImplied, and
                        // the shape curve modification uses yet another property, Lens.BlankFront.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Lens.BlankFrontForPower, j.Left.Lens.BlankFrontForPower) + CRLF);
                    }
                    else if (omaField == "FTTHK")
                    {
                        // Finish touch thickness from Generator.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Generator.FinishTouchThickness, j.Left.Generator.FinishTouchThickness) + CRLF);
                    }
                    else if (omaField == "FTYP")
                    {
                        // FrameType enum written as its integer value.
                        SB.Append(omaField + "=" + ((int)j.Frame.FrameType).ToString() + CRLF);
                    }
                    else if (omaField == "FUPC")
                    {
                        // Quoted, so leading zeros in the frame UPC text are kept as typed.
                        SB.Append(omaField + "=\"" + j.Frame.FrameUPC + "\"" + CRLF);
                    }
                    else if (omaField == "FWD")
                    {
                        // Far working distance from Prescription.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Prescription.FarWorkingDistance, j.Left.Prescription.FarWorkingDistance) + CRLF);
                    }
                    else if (omaField == "GAX")
                    {
                        // Same source as AX and LDAX.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Prescription.CylinderAxis, j.Left.Prescription.CylinderAxis) + CRLF);
                    }
                    else if (omaField == "GBASE")
                    {
                        // GBASE reads Generator.Base; GBASEX reads BaseUnRounded. The X variants
                        // of GBASE, GCROS, LAPBAS and LAPCRS all read the UnRounded counterpart of
                        // the same property.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Generator.Base, j.Left.Generator.Base) + CRLF);
                    }
                    else if (omaField == "GBASEX")
                    {
                        // Unrounded partner of GBASE.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Generator.BaseUnRounded, j.Left.Generator.BaseUnRounded) + CRLF);
                    }
                    else if (omaField == "GCROS")
                    {
                        // Cross curve from Generator, paired with GCROSX.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Generator.Cross, j.Left.Generator.Cross) + CRLF);
                    }
                    else if (omaField == "GCROSX")
                    {
                        // Unrounded partner of GCROS.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Generator.CrossUnRounded, j.Left.Generator.CrossUnRounded) + CRLF);
                    }
                    else if (omaField == "GDEPTH")
                    {
                        // Groove depth from Edger, paired with GWIDTH.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Edger.GrooveDepth, j.Left.Edger.GrooveDepth) + CRLF);
                    }
                    else if (omaField == "GPRVA")
                    {
                        // GPRVA/GPRVM are the generator prism axis and amount.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Generator.PrismAxis, j.Left.Generator.PrismAxis) + CRLF);
                    }
                    else if (omaField == "GPRVM")
                    {
                        // Amount partner of GPRVA.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Generator.Prism, j.Left.Generator.Prism) + CRLF);
                    }
                    else if (omaField == "GRADIENT")
                    {
                        // GradientType enum written as its integer value, job-wide.
                        SB.Append(omaField + "=" + ((int)j.General.GradientType).ToString() + CRLF);
                    }
                    else if (omaField == "GTHK")
                    {
                        // Compensated thickness, unlike CTHICK, which reads ThicknessActual.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Generator.ThicknessCompensated, j.Left.Generator.ThicknessCompensated) + CRLF);
                    }
                    else if (omaField == "GWIDTH")
                    {
                        // Groove width from Edger.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Edger.GrooveWidth, j.Left.Edger.GrooveWidth) + CRLF);
                    }
                    else if (omaField == "HASINK")
                    {
                        // ReferenceMarking is cast to int, so its enum number is passed.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, (int)j.Right.Lens.ReferenceMarking, (int)j.Left.Lens.ReferenceMarking) + CRLF);
                    }
                    else if (omaField == "HBOX")
                    {
                        // HBOX reads Tracer.FrameA and VBOX reads Tracer.FrameB.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Tracer.FrameA, j.Left.Tracer.FrameA) + CRLF);
                    }
                    else if (omaField == "IFRNT")
                    {
                        // Implied blank front, a different Lens property from FRNT.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Lens.BlankFrontImplied, j.Left.Lens.BlankFrontImplied) + CRLF);
                    }
                    else if (omaField == "INKMASK")
                    {
                        // Marking mask per side from Lens.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Lens.MarkingMask, j.Left.Lens.MarkingMask) + CRLF);
                    }
                    else if (omaField == "INSADD")
                    {
                        // The INS labels all come from each side's Inspection data, using the
                        // Measured* properties. The TOL labels further down read the Results*
                        // properties of the same object instead.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Inspection.MeasuredAddPower, j.Left.Inspection.MeasuredAddPower) + CRLF);
                    }
                    else if (omaField == "INSAX")
                    {
                        // Measured cylinder axis.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Inspection.MeasuredCylinderAxis, j.Left.Inspection.MeasuredCylinderAxis) + CRLF);
                    }
                    else if (omaField == "INSCTHK")
                    {
                        // Measured centre thickness.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Inspection.MeasuredCenterThickness, j.Left.Inspection.MeasuredCenterThickness) + CRLF);
                    }
                    else if (omaField == "INSCYL")
                    {
                        // Measured cylinder power.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Inspection.MeasuredCylinderPower, j.Left.Inspection.MeasuredCylinderPower) + CRLF);
                    }
                    else if (omaField == "INSDIA")
                    {
                        // Measured lens diameter.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Inspection.MeasuredLensDiameter, j.Left.Inspection.MeasuredLensDiameter) + CRLF);
                    }
                    else if (omaField == "INSDRAX")
                    {
                        // The INSDR labels are the measurements at the distance reference point.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Inspection.MeasuredCylinderAxisAtDistanceRefPoint, j.Left.Inspection.MeasuredCylinderAxisAtDistanceRefPoint) + CRLF);
                    }
                    else if (omaField == "INSDRCYL")
                    {
                        // Cylinder power at the distance reference point.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Inspection.MeasuredCylinderPowerAtDistanceRefPoint, j.Left.Inspection.MeasuredCylinderPowerAtDistanceRefPoint) + CRLF);
                    }
                    else if (omaField == "INSDRPRVA")
                    {
                        // Prism axis at the distance reference point.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Inspection.MeasuredPrismAxisAtDistanceRefPoint, j.Left.Inspection.MeasuredPrismAxisAtDistanceRefPoint) + CRLF);
                    }
                    else if (omaField == "INSDRPRVM")
                    {
                        // Prism amount at the distance reference point.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Inspection.MeasuredPrismAtDistanceRefPoint, j.Left.Inspection.MeasuredPrismAtDistanceRefPoint) + CRLF);
                    }
                    else if (omaField == "INSDRSPH")
                    {
                        // Sphere power at the distance reference point.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Inspection.MeasuredSpherePowerAtDistanceRefPoint, j.Left.Inspection.MeasuredSpherePowerAtDistanceRefPoint) + CRLF);
                    }
                    else if (omaField == "INSFCSGIN")
                    {
                        // Measured frame-centre-to-layout offset, In/Up pair.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Inspection.MeasuredFrameCenterToLayoutRefPointIn, j.Left.Inspection.MeasuredFrameCenterToLayoutRefPointIn) + CRLF);
                    }
                    else if (omaField == "INSFCSGUP")
                    {
                        // Vertical partner of INSFCSGIN.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Inspection.MeasuredFrameCenterToLayoutRefPointUp, j.Left.Inspection.MeasuredFrameCenterToLayoutRefPointUp) + CRLF);
                    }
                    else if (omaField == "INSNRAX")
                    {
                        // The INSNR labels mirror INSDR for the near reference point.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Inspection.MeasuredCylinderAxisAtNearRefPoint, j.Left.Inspection.MeasuredCylinderAxisAtNearRefPoint) + CRLF);
                    }
                    else if (omaField == "INSNRCYL")
                    {
                        // Cylinder power at the near reference point.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Inspection.MeasuredCylinderPowerAtNearRefPoint, j.Left.Inspection.MeasuredCylinderPowerAtNearRefPoint) + CRLF);
                    }
                    else if (omaField == "INSNRPRVA")
                    {
                        // Prism axis at the near reference point.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Inspection.MeasuredPrismAxisAtNearRefPoint, j.Left.Inspection.MeasuredPrismAxisAtNearRefPoint) + CRLF);
                    }
                    else if (omaField == "INSNRPRVM")
                    {
                        // Prism amount at the near reference point.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Inspection.MeasuredPrismAtNearRefPoint, j.Left.Inspection.MeasuredPrismAtNearRefPoint) + CRLF);
                    }
                    else if (omaField == "INSNRSPH")
                    {
                        // Sphere power at the near reference point.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Inspection.MeasuredSpherePowerAtNearRefPoint, j.Left.Inspection.MeasuredSpherePowerAtNearRefPoint) + CRLF);
                    }
                    else if (omaField == "INSPRAX")
                    {
                        // The INSPR labels mirror INSDR for the prism reference point.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Inspection.MeasuredCylinderAxisAtPrismRefPoint, j.Left.Inspection.MeasuredCylinderAxisAtPrismRefPoint) + CRLF);
                    }
                    else if (omaField == "INSPRCYL")
                    {
                        // Cylinder power at the prism reference point.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Inspection.MeasuredCylinderPowerAtPrismRefPoint, j.Left.Inspection.MeasuredCylinderPowerAtPrismRefPoint) + CRLF);
                    }
                    else if (omaField == "INSPRPRVA")
                    {
                        // Prism axis at the prism reference point.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Inspection.MeasuredPrismAxisAtPrismRefPoint, j.Left.Inspection.MeasuredPrismAxisAtPrismRefPoint) + CRLF);
                    }
                    else if (omaField == "INSPRPRVM")
                    {
                        // Prism amount at the prism reference point.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Inspection.MeasuredPrismAtPrismRefPoint, j.Left.Inspection.MeasuredPrismAtPrismRefPoint) + CRLF);
                    }
                    else if (omaField == "INSPRSPH")
                    {
                        // Sphere power at the prism reference point.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Inspection.MeasuredSpherePowerAtPrismRefPoint, j.Left.Inspection.MeasuredSpherePowerAtPrismRefPoint) + CRLF);
                    }
                    else if (omaField == "INSPRVA")
                    {
                        // Measured prism axis without a reference-point qualifier.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Inspection.MeasuredPrismAxis, j.Left.Inspection.MeasuredPrismAxis) + CRLF);
                    }
                    else if (omaField == "INSPRVM")
                    {
                        // Measured prism amount without a reference-point qualifier.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Inspection.MeasuredPrism, j.Left.Inspection.MeasuredPrism) + CRLF);
                    }
                    else if (omaField == "INSSGIN")
                    {
                        // Measured layout-to-prism offset, In/Up pair.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Inspection.MeasuredFromLayoutToPrismIn, j.Left.Inspection.MeasuredFromLayoutToPrismIn) + CRLF);
                    }
                    else if (omaField == "INSSGUP")
                    {
                        // Vertical partner of INSSGIN.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Inspection.MeasuredFromLayoutToPrismUp, j.Left.Inspection.MeasuredFromLayoutToPrismUp) + CRLF);
                    }
                    else if (omaField == "INSSPH")
                    {
                        // Measured sphere power.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Inspection.MeasuredSpherePower, j.Left.Inspection.MeasuredSpherePower) + CRLF);
                    }
                    else if (omaField == "IPD")
                    {
                        // IPD and LDIPD both read Prescription.FarInterpupillaryDistance.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Prescription.FarInterpupillaryDistance, j.Left.Prescription.FarInterpupillaryDistance) + CRLF);
                    }
                    else if (omaField == "KPRVA")
                    {
                        // KPRVA/KPRVM are the blocked prism axis and amount from SurfaceBlocker.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.SurfaceBlocker.BlockedPrismAxis, j.Left.SurfaceBlocker.BlockedPrismAxis) + CRLF);
                    }
                    else if (omaField == "KPRVM")
                    {
                        // Amount partner of KPRVA.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.SurfaceBlocker.BlockedPrism, j.Left.SurfaceBlocker.BlockedPrism) + CRLF);
                    }
                    else if (omaField == "LAB")
                    {
                        // Quoted lab identifier.
                        SB.Append(omaField + "=\"" + j.General.LabIdentifier + "\"" + CRLF);
                    }
                    else if (omaField == "LAPAX")
                    {
                        // The LAP labels read the Lap* properties of each side's Generator.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Generator.LapBestFitToricAxisForDirectSurface, j.Left.Generator.LapBestFitToricAxisForDirectSurface) + CRLF);
                    }
                    else if (omaField == "LAPBAS")
                    {
                        // Lap base, with LAPBASX as its unrounded partner.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Generator.LapBase, j.Left.Generator.LapBase) + CRLF);
                    }
                    else if (omaField == "LAPBASX")
                    {
                        // Unrounded partner of LAPBAS.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Generator.LapBaseUnRounded, j.Left.Generator.LapBaseUnRounded) + CRLF);
                    }
                    else if (omaField == "LAPBIN")
                    {
                        // Lap location from Generator.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Generator.LapLocation, j.Left.Generator.LapLocation) + CRLF);
                    }
                    else if (omaField == "LAPCRS")
                    {
                        // Lap cross, with LAPCRSX as its unrounded partner.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Generator.LapCross, j.Left.Generator.LapCross) + CRLF);
                    }
                    else if (omaField == "LAPCRSX")
                    {
                        // Unrounded partner of LAPCRS.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Generator.LapCrossUnRounded, j.Left.Generator.LapCrossUnRounded) + CRLF);
                    }
                    else if (omaField == "LAPM")
                    {
                        // LapMaterial is cast to int, so the enum number is written.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, (int)j.Right.Generator.LapMaterial, (int)j.Left.Generator.LapMaterial) + CRLF);
                    }
                    else if (omaField == "LAPPRB")
                    {
                        // LapProbeMethod is cast to int; LENPRB below does the same for
                        // LensProbeMethod.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, (int)j.Right.Generator.LapProbeMethod, (int)j.Left.Generator.LapProbeMethod) + CRLF);
                    }
                    else if (omaField == "LDADD")
                    {
                        // The LD labels read Prescription data. Several of them duplicate other
                        // labels: LDADD equals ADD, LDAX equals AX, LDCYL equals CYL, LDSPH equals
                        // SPH, LDPRVA/LDPRVM equal PRVA/PRVM, LDIPD equals IPD, LDNPD equals NPD
                        // and LDSEGHT equals SEGHT.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Prescription.AddPower, j.Left.Prescription.AddPower) + CRLF);
                    }
                    else if (omaField == "LDAX")
                    {
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Prescription.CylinderAxis, j.Left.Prescription.CylinderAxis) + CRLF);
                    }
                    else if (omaField == "LDCTHK")
                    {
                        // Prescription centre thickness, unlike CTHICK and GTHK, which read
                        // Generator values.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Prescription.CenterThickness, j.Left.Prescription.CenterThickness) + CRLF);
                    }
                    else if (omaField == "LDCYL")
                    {
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Prescription.CylinderPower, j.Left.Prescription.CylinderPower) + CRLF);
                    }
                    else if (omaField == "LDDRSPH")
                    {
                        // The LDDR labels are the prescription values at the distance reference
                        // point.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Prescription.SpherePowerAtDistanceReferencePoint, j.Left.Prescription.SpherePowerAtDistanceReferencePoint) + CRLF);
                    }
                    else if (omaField == "LDDRCYL")
                    {
                        // Cylinder at the distance reference point.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Prescription.CylinderPowerAtDistanceReferencePoint, j.Left.Prescription.CylinderPowerAtDistanceReferencePoint) + CRLF);
                    }
                    else if (omaField == "LDDRAX")
                    {
                        // Axis at the distance reference point.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Prescription.CylinderAxisAtDistanceReferencePoint, j.Left.Prescription.CylinderAxisAtDistanceReferencePoint) + CRLF);
                    }
                    else if (omaField == "LDIPD")
                    {
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Prescription.FarInterpupillaryDistance, j.Left.Prescription.FarInterpupillaryDistance) + CRLF);
                    }
                    else if (omaField == "LDNAM")
                    {
                        // Lens name per side from Lens.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Lens.LensName, j.Left.Lens.LensName) + CRLF);
                    }
                    else if (omaField == "LDNPD")
                    {
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Prescription.NearInterpupillaryDistance, j.Left.Prescription.NearInterpupillaryDistance) + CRLF);
                    }
                    else if (omaField == "LDNRSPH")
                    {
                        // The LDNR labels are the prescription values at the near reference point.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Prescription.SpherePowerAtNearReferencePoint, j.Left.Prescription.SpherePowerAtNearReferencePoint) + CRLF);
                    }
                    else if (omaField == "LDNRCYL")
                    {
                        // Cylinder at the near reference point.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Prescription.CylinderPowerAtNearReferencePoint, j.Left.Prescription.CylinderPowerAtNearReferencePoint) + CRLF);
                    }
                    else if (omaField == "LDNRAX")
                    {
                        // Axis at the near reference point.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Prescription.CylinderAxisAtNearReferencePoint, j.Left.Prescription.CylinderAxisAtNearReferencePoint) + CRLF);
                    }
                    else if (omaField == "LDPRVA")
                    {
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Prescription.PrismAxis, j.Left.Prescription.PrismAxis) + CRLF);
                    }
                    else if (omaField == "LDPRVM")
                    {
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Prescription.Prism, j.Left.Prescription.Prism) + CRLF);
                    }
                    else if (omaField == "LDPTPRVA")
                    {
                        // Prism thinning axis and amount. PTPRVA/PTPRVM below read the Additional
                        // variants instead.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Prescription.PrismThinningAxis, j.Left.Prescription.PrismThinningAxis) + CRLF);
                    }
                    else if (omaField == "LDPTPRVM")
                    {
                        // Amount partner of LDPTPRVA.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Prescription.PrismThinningAmount, j.Left.Prescription.PrismThinningAmount) + CRLF);
                    }
                    else if (omaField == "LDSEGHT")
                    {
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Prescription.SegHeight, j.Left.Prescription.SegHeight) + CRLF);
                    }
                    else if (omaField == "LDBCSGIN")
                    {
                        // Prescription layout-to-prism offset, In/Up pair, compared with
                        // INSSGIN/INSSGUP from Inspection.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Prescription.FromLayoutToPrismIn, j.Left.Prescription.FromLayoutToPrismIn) + CRLF);
                    }
                    else if (omaField == "LDBCSGUP")
                    {
                        // Vertical partner of LDBCSGIN.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Prescription.FromLayoutToPrismUp, j.Left.Prescription.FromLayoutToPrismUp) + CRLF);
                    }
                    else if (omaField == "LDSGSPH")
                    {
                        // The LDSG labels are the prescription values at the layout reference
                        // point.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Prescription.SpherePowerAtLayoutReferencePoint, j.Left.Prescription.SpherePowerAtLayoutReferencePoint) + CRLF);
                    }
                    else if (omaField == "LDSGCYL")
                    {
                        // Cylinder at the layout reference point.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Prescription.CylinderPowerAtLayoutReferencePoint, j.Left.Prescription.CylinderPowerAtLayoutReferencePoint) + CRLF);
                    }
                    else if (omaField == "LDSGAX")
                    {
                        // Axis at the layout reference point.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Prescription.CylinderAxisAtLayoutReferencePoint, j.Left.Prescription.CylinderAxisAtLayoutReferencePoint) + CRLF);
                    }
                    else if (omaField == "LDSPH")
                    {
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Prescription.SpherePower, j.Left.Prescription.SpherePower) + CRLF);
                    }
                    else if (omaField == "LENPRB")
                    {
                        // LensProbeMethod cast to int.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, (int)j.Right.Generator.LensProbeMethod, (int)j.Left.Generator.LensProbeMethod) + CRLF);
                    }
                    else if (omaField == "LHO")
                    {
                        // Least hangover from Edger.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Edger.LeastHangover, j.Left.Edger.LeastHangover) + CRLF);
                    }
                    else if (omaField == "LIB")
                    {
                        // Tracer library name per side. No null check is made on Tracer here.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Tracer.LibraryName, j.Left.Tracer.LibraryName) + CRLF);
                    }
                    else if (omaField == "LIND")
                    {
                        // MaterialIndex is cast to double and passed with false and the format
                        // string "F3", selecting the OMASideString overload that takes those extra
                        // arguments. TIND uses the same call.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, (double)j.Right.Lens.MaterialIndex, (double)j.Left.Lens.MaterialIndex, false, "F3") + CRLF);
                    }
                    else if (omaField == "LMATID")
                    {
                        // LensMaterialID cast to int.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, (int)j.Right.Lens.LensMaterialID, (int)j.Left.Lens.LensMaterialID) + CRLF);
                    }
                    else if (omaField == "LMATNAME")
                    {
                        // Material name passed per side in its declared type.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Lens.LensMaterialName, j.Left.Lens.LensMaterialName) + CRLF);
                    }
                    else if (omaField == "LMATTYPE")
                    {
                        // LensMaterialType cast to int.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, (int)j.Right.Lens.LensMaterialType, (int)j.Left.Lens.LensMaterialType) + CRLF);
                    }
                    else if (omaField == "LMFR")
                    {
                        // Lens manufacturer per side.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Lens.LensManufacturer, j.Left.Lens.LensManufacturer) + CRLF);
                    }
                    else if (omaField == "LNAM")
                    {
                        // Lens style name per side.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Lens.LensStyleName, j.Left.Lens.LensStyleName) + CRLF);
                    }
                    else if (omaField == "LSIZ")
                    {
                        // Same source as DIA.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Lens.BlankDiameter, j.Left.Lens.BlankDiameter) + CRLF);
                    }
                    else if (omaField == "LTYP")
                    {
                        // LTYP reads LensTypeString and LTYPE reads LensTypeStringLong.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Lens.LensTypeString, j.Left.Lens.LensTypeString) + CRLF);
                    }
                    else if (omaField == "LTYPE")
                    {
                        // Long form partner of LTYP.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Lens.LensTypeStringLong, j.Left.Lens.LensTypeStringLong) + CRLF);
                    }
                    else if (omaField == "MAXBACK")
                    {
                        // Maximum back curve from Tracer.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Tracer.MaximumLensCurveBack, j.Left.Tracer.MaximumLensCurveBack) + CRLF);
                    }
                    else if (omaField == "MAXFRNT")
                    {
                        // MAXFRNT, MAXFNT and MAXFRT all read Tracer.MaximumLensCurveFront, so any
                        // of the three spellings in OMAFields gives the same value under its own
                        // label.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Tracer.MaximumLensCurveFront, j.Left.Tracer.MaximumLensCurveFront) + CRLF);
                    }
                    else if (omaField == "MAXFNT")
                    {
                        // Alternative spelling, same source as MAXFRNT.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Tracer.MaximumLensCurveFront, j.Left.Tracer.MaximumLensCurveFront) + CRLF);
                    }
                    else if (omaField == "MAXFRT")
                    {
                        // Alternative spelling, same source as MAXFRNT.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Tracer.MaximumLensCurveFront, j.Left.Tracer.MaximumLensCurveFront) + CRLF);
                    }
                    else if (omaField == "MBASE")
                    {
                        // BaseCurveName is cast to object and passed with false, selecting the
                        // object overload with the extra flag.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, (object)j.Right.Lens.BaseCurveName, (object)j.Left.Lens.BaseCurveName, false) + CRLF);
                    }
                    else if (omaField == "MBD")
                    {
                        // Minimum blank diameter from Prescription.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Prescription.MinimumBlankDiameter, j.Left.Prescription.MinimumBlankDiameter) + CRLF);
                    }
                    else if (omaField == "MCIRC")
                    {
                        // Edger.MeasureAndCutToCircumference per side.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Edger.MeasureAndCutToCircumference, j.Left.Edger.MeasureAndCutToCircumference) + CRLF);
                    }
                    else if (omaField == "MINBACK")
                    {
                        // Minimum back curve from Tracer.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Tracer.MinimumLensCurveBack, j.Left.Tracer.MinimumLensCurveBack) + CRLF);
                    }
                    else if (omaField == "MINCTR")
                    {
                        // Minimum centre thickness from Prescription.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Prescription.MinimumCenterThickness, j.Left.Prescription.MinimumCenterThickness) + CRLF);
                    }
                    else if (omaField == "MINEDG")
                    {
                        // Minimum edge thickness from Prescription.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Prescription.MinimumEdgeThickness, j.Left.Prescription.MinimumEdgeThickness) + CRLF);
                    }
                    else if (omaField == "MINFRNT")
                    {
                        // MINFRNT, MINFNT and MINFRT all read Tracer.MinimumLensCurveFront, like
                        // the MAX aliases.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Tracer.MinimumLensCurveFront, j.Left.Tracer.MinimumLensCurveFront) + CRLF);
                    }
                    else if (omaField == "MINFNT")
                    {
                        // Alternative spelling, same source as MINFRNT.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Tracer.MinimumLensCurveFront, j.Left.Tracer.MinimumLensCurveFront) + CRLF);
                    }
                    else if (omaField == "MINFRT")
                    {
                        // Alternative spelling, same source as MINFRNT.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Tracer.MinimumLensCurveFront, j.Left.Tracer.MinimumLensCurveFront) + CRLF);
                    }
                    else if (omaField == "MINTHKCD")
                    {
                        // Minimum edge at the crib, from Prescription.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Prescription.MinimumEdgeAtCrib, j.Left.Prescription.MinimumEdgeAtCrib) + CRLF);
                    }
                    else if (omaField == "NOD")
                    {
                        // Near object distance from Prescription.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Prescription.NearObjectDistance, j.Left.Prescription.NearObjectDistance) + CRLF);
                    }
                    else if (omaField == "NPD")
                    {
                        // NPD and LDNPD both read Prescription.NearInterpupillaryDistance.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Prescription.NearInterpupillaryDistance, j.Left.Prescription.NearInterpupillaryDistance) + CRLF);
                    }
                    else if (omaField == "NWD")
                    {
                        // Near working distance, the counterpart of FWD.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Prescription.NearWorkingDistance, j.Left.Prescription.NearWorkingDistance) + CRLF);
                    }
                    else if (omaField == "OCHT")
                    {
                        // Optical centre height from FinishBlocker.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.FinishBlocker.OCHeightFromFrameBottom, j.Left.FinishBlocker.OCHeightFromFrameBottom) + CRLF);
                    }
                    else if (omaField == "OPC")
                    {
                        // OPC, OPCF and OPCB read the Lens OPC, FrontWaferOPC and BackWaferOPC
                        // properties respectively.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Lens.OPC, j.Left.Lens.OPC) + CRLF);
                    }
                    else if (omaField == "OPCF")
                    {
                        // Front wafer value, partner of OPC.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Lens.FrontWaferOPC, j.Left.Lens.FrontWaferOPC) + CRLF);
                    }
                    else if (omaField == "OPCB")
                    {
                        // Back wafer value, partner of OPC.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Lens.BackWaferOPC, j.Left.Lens.BackWaferOPC) + CRLF);
                    }
                    else if (omaField == "OTHK")
                    {
                        // Thickness at the prism reference point, from Generator.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Generator.ThicknessAtPrismReferencePoint, j.Left.Generator.ThicknessAtPrismReferencePoint) + CRLF);
                    }
                    else if (omaField == "PADTHK")
                    {
                        // Pad thickness from Generator.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Generator.PadThickness, j.Left.Generator.PadThickness) + CRLF);
                    }
                    else if (omaField == "PANTO")
                    {
                        // PantoscopicAngle cast to int; if the property is floating point, the
                        // fraction is dropped toward zero before OMASideString sees it.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, (int)j.Right.Prescription.PantoscopicAngle, (int)j.Left.Prescription.PantoscopicAngle) + CRLF);
                    }
                    else if (omaField == "PBOK")
                    {
                        // PrismBlock cast to int.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, (int)j.Right.SurfaceBlocker.PrismBlock, (int)j.Left.SurfaceBlocker.PrismBlock) + CRLF);
                    }
                    else if (omaField == "PINB")
                    {
                        // Pin bevel width; PINBS below is the separate PinBevelSpecial value cast
                        // to int.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Edger.PinBevelWidth, j.Left.Edger.PinBevelWidth) + CRLF);
                    }
                    else if (omaField == "PINBS")
                    {
                        // PinBevelSpecial cast to int.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, (int)j.Right.Edger.PinBevelSpecial, (int)j.Left.Edger.PinBevelSpecial) + CRLF);
                    }
                    else if (omaField == "PIND")
                    {
                        // Prism index from Prescription, passed without the "F3" format that LIND
                        // and TIND use.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Prescription.PrismIndex, j.Left.Prescription.PrismIndex) + CRLF);
                    }
                    else if (omaField == "POLAR")
                    {
                        // LensPolar cast to int.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, (int)j.Right.Lens.LensPolar, (int)j.Left.Lens.LensPolar) + CRLF);
                    }
                    else if (omaField == "POLISH")
                    {
                        // Edger Polish cast to int.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, (int)j.Right.Edger.Polish, (int)j.Left.Edger.Polish) + CRLF);
                    }
                    else if (omaField == "PREEDGE")
                    {
                        // Generator PreEdge cast to int.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, (int)j.Right.Generator.PreEdge, (int)j.Left.Generator.PreEdge) + CRLF);
                    }
                    else if (omaField == "PRVA")
                    {
                        // PRVA and LDPRVA share Prescription.PrismAxis.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Prescription.PrismAxis, j.Left.Prescription.PrismAxis) + CRLF);
                    }
                    else if (omaField == "PRVM")
                    {
                        // PRVM and LDPRVM share Prescription.Prism.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Prescription.Prism, j.Left.Prescription.Prism) + CRLF);
                    }
                    else if (omaField == "PTOK")
                    {
                        // PrismThinning cast to int; the thinning amounts are sent by the LDPT and
                        // PT labels.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, (int)j.Right.Prescription.PrismThinning, (int)j.Left.Prescription.PrismThinning) + CRLF);
                    }
                    else if (omaField == "PTPRVM")
                    {
                        // The PT labels read the Additional thinning values, not the ones used by
                        // LDPTPRVM/LDPTPRVA.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Prescription.PrismThinningAmountAdditional, j.Left.Prescription.PrismThinningAmountAdditional) + CRLF);
                    }
                    else if (omaField == "PTPRVA")
                    {
                        // Axis partner of PTPRVM.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Prescription.PrismThinningAxisAdditional, j.Left.Prescription.PrismThinningAxisAdditional) + CRLF);
                    }
                    else if (omaField == "RNGCMP")
                    {
                        // Prism ring thickness compensation from Generator.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Generator.PrismRingThicknessCompensation, j.Left.Generator.PrismRingThicknessCompensation) + CRLF);
                    }
                    else if (omaField == "RNGD")
                    {
                        // Prism ring diameter from SurfaceBlocker.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.SurfaceBlocker.PrismRingDiameter, j.Left.SurfaceBlocker.PrismRingDiameter) + CRLF);
                    }
                    else if (omaField == "RNGH")
                    {
                        // Prism ring height from SurfaceBlocker.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.SurfaceBlocker.PrismRingHeight, j.Left.SurfaceBlocker.PrismRingHeight) + CRLF);
                    }
                    else if (omaField == "RPRVA")
                    {
                        // RPRVA/RPRVM are the prism axis and amount after decentration, from
                        // Generator.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Generator.PrismAxisAfterDecentration, j.Left.Generator.PrismAxisAfterDecentration) + CRLF);
                    }
                    else if (omaField == "RPRVM")
                    {
                        // Amount partner of RPRVA.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Generator.PrismAfterDecentration, j.Left.Generator.PrismAfterDecentration) + CRLF);
                    }
                    else if (omaField == "RXNM")
                    {
                        // Quoted RX number, job-wide.
                        SB.Append(omaField + "=\"" + j.General.RXNumber + "\"" + CRLF);
                    }
                    else if (omaField == "SAGBD")
                    {
                        // Sag at blank diameter from Lens.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Lens.SagAtBlankDiameter, j.Left.Lens.SagAtBlankDiameter) + CRLF);
                    }
                    else if (omaField == "SBBCIN")
                    {
                        // The SB labels are SurfaceBlocker offsets from the surface block, each an
                        // In/Up pair.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.SurfaceBlocker.SurfaceBlockToBlankCenterIn, j.Left.SurfaceBlocker.SurfaceBlockToBlankCenterIn) + CRLF);
                    }
                    else if (omaField == "SBBCUP")
                    {
                        // Vertical partner of SBBCIN.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.SurfaceBlocker.SurfaceBlockToBlankCenterUp, j.Left.SurfaceBlocker.SurfaceBlockToBlankCenterUp) + CRLF);
                    }
                    else if (omaField == "SBEV")
                    {
                        // Safety bevel depth from Edger.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Edger.SafetyBevelDepth, j.Left.Edger.SafetyBevelDepth) + CRLF);
                    }
                    else if (omaField == "SBFCIN")
                    {
                        // Surface block to frame centre, horizontal.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.SurfaceBlocker.SurfaceBlockToFrameCenterIn, j.Left.SurfaceBlocker.SurfaceBlockToFrameCenterIn) + CRLF);
                    }
                    else if (omaField == "SBFCUP")
                    {
                        // Vertical partner of SBFCIN.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.SurfaceBlocker.SurfaceBlockToFrameCenterUp, j.Left.SurfaceBlocker.SurfaceBlockToFrameCenterUp) + CRLF);
                    }
                    else if (omaField == "SBOCIN")
                    {
                        // Surface block to prism reference point, horizontal.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.SurfaceBlocker.SurfaceBlockToPrismReferenceIn, j.Left.SurfaceBlocker.SurfaceBlockToPrismReferenceIn) + CRLF);
                    }
                    else if (omaField == "SBOCUP")
                    {
                        // Vertical partner of SBOCIN.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.SurfaceBlocker.SurfaceBlockToPrismReferenceUp, j.Left.SurfaceBlocker.SurfaceBlockToPrismReferenceUp) + CRLF);
                    }
                    else if (omaField == "SBSGIN")
                    {
                        // Surface block to layout reference point, horizontal.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.SurfaceBlocker.SurfaceBlockToLayoutReferenceIn, j.Left.SurfaceBlocker.SurfaceBlockToLayoutReferenceIn) + CRLF);
                    }
                    else if (omaField == "SBSGUP")
                    {
                        // Vertical partner of SBSGIN.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.SurfaceBlocker.SurfaceBlockToLayoutReferenceUp, j.Left.SurfaceBlocker.SurfaceBlockToLayoutReferenceUp) + CRLF);
                    }
                    else if (omaField == "SDEPTH")
                    {
                        // Seg depth from Lens.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Lens.SegDepth, j.Left.Lens.SegDepth) + CRLF);
                    }
                    else if (omaField == "SEGHT")
                    {
                        // Same source as LDSEGHT.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Prescription.SegHeight, j.Left.Prescription.SegHeight) + CRLF);
                    }
                    else if (omaField == "SGERIN")
                    {
                        // Engraver layout-to-engraving reference offset pair.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Engraver.LayoutReferenceToEngravingReferencePointIn, j.Left.Engraver.LayoutReferenceToEngravingReferencePointIn) + CRLF);
                    }
                    else if (omaField == "SGERUP")
                    {
                        // Vertical partner of SGERIN.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Engraver.LayoutReferenceToEngravingReferencePointUp, j.Left.Engraver.LayoutReferenceToEngravingReferencePointUp) + CRLF);
                    }
                    else if (omaField == "SGOCIN")
                    {
                        // SurfaceBlocker layout-to-prism reference offset pair.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.SurfaceBlocker.LayoutReferenceToPrismReferenceIn, j.Left.SurfaceBlocker.LayoutReferenceToPrismReferenceIn) + CRLF);
                    }
                    else if (omaField == "SGOCUP")
                    {
                        // Vertical partner of SGOCIN.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.SurfaceBlocker.LayoutReferenceToPrismReferenceUp, j.Left.SurfaceBlocker.LayoutReferenceToPrismReferenceUp) + CRLF);
                    }
                    else if (omaField == "SLBP")
                    {
                        // The SL labels read the slab-off prism, line height and drop from
                        // Prescription.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Prescription.SlabOffPrism, j.Left.Prescription.SlabOffPrism) + CRLF);
                    }
                    else if (omaField == "SLHT")
                    {
                        // Slab-off line height.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Prescription.SlabOffLineHeight, j.Left.Prescription.SlabOffLineHeight) + CRLF);
                    }
                    else if (omaField == "SLDRP")
                    {
                        // Slab-off drop.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Prescription.SlabOffDrop, j.Left.Prescription.SlabOffDrop) + CRLF);
                    }
                    else if (omaField == "SMOCIN")
                    {
                        // Surface matrix to prism reference offset pair from SurfaceBlocker.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.SurfaceBlocker.SurfaceMatrixToPrismReferenceIn, j.Left.SurfaceBlocker.SurfaceMatrixToPrismReferenceIn) + CRLF);
                    }
                    else if (omaField == "SMOCUP")
                    {
                        // Vertical partner of SMOCIN.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.SurfaceBlocker.SurfaceMatrixToPrismReferenceUp, j.Left.SurfaceBlocker.SurfaceMatrixToPrismReferenceUp) + CRLF);
                    }
                    else if (omaField == "SPEED")
                    {
                        // Speed is read directly from each side object, not from one of its
                        // sub-objects.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Speed, j.Left.Speed) + CRLF);
                    }
                    else if (omaField == "SPH")
                    {
                        // Same source as LDSPH.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Prescription.SpherePower, j.Left.Prescription.SpherePower) + CRLF);
                    }
                    else if (omaField == "SVAL")
                    {
                        // Final thickness from chuck, from Generator.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Generator.FinalThicknessFromChuck, j.Left.Generator.FinalThicknessFromChuck) + CRLF);
                    }
                    else if (omaField == "SWIDTH")
                    {
                        // Seg width from Lens.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Lens.SegWidth, j.Left.Lens.SegWidth) + CRLF);
                    }
                    else if (omaField == "THKA")
                    {
                        // The THK labels describe the thickest edge (angle, thickness, distance)
                        // from Prescription; THN below does the same for the thinnest edge.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Prescription.ThickestEdgeAngle, j.Left.Prescription.ThickestEdgeAngle) + CRLF);
                    }
                    else if (omaField == "THKCMP")
                    {
                        // Generator thickness compensation, distinct from BLKCMP and RNGCMP.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Generator.ThicknessCompensation, j.Left.Generator.ThicknessCompensation) + CRLF);
                    }
                    else if (omaField == "THKP")
                    {
                        // Thickest edge thickness.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Prescription.ThickestEdgeThickness, j.Left.Prescription.ThickestEdgeThickness) + CRLF);
                    }
                    else if (omaField == "THKR")
                    {
                        // Thickest edge distance from frame centre.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Prescription.ThickestEdgeDistanceFromFrameCenter, j.Left.Prescription.ThickestEdgeDistanceFromFrameCenter) + CRLF);
                    }
                    else if (omaField == "THNA")
                    {
                        // Thinnest edge angle.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Prescription.ThinnestEdgeAngle, j.Left.Prescription.ThinnestEdgeAngle) + CRLF);
                    }
                    else if (omaField == "THNP")
                    {
                        // Thinnest edge thickness.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Prescription.ThinnestEdgeThickness, j.Left.Prescription.ThinnestEdgeThickness) + CRLF);
                    }
                    else if (omaField == "THNR")
                    {
                        // Thinnest edge distance from frame centre.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Prescription.ThinnestEdgeDistanceFromFrameCenter, j.Left.Prescription.ThinnestEdgeDistanceFromFrameCenter) + CRLF);
                    }
                    else if (omaField == "TIND")
                    {
                        // Tool index, cast to double and sent through the same "F3" overload as
                        // LIND.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, (double)j.Right.Generator.ToolIndex, (double)j.Left.Generator.ToolIndex, false, "F3") + CRLF);
                    }
                    else if (omaField == "TIME")
                    {
                        // Local clock time as 14 digits, quoted. Two calls on the same job
                        // therefore give different text, so generated downloads cannot be compared
                        // byte for byte.
                        SB.Append(omaField + "=\"" + System.DateTime.Now.ToString("yyyyMMddHHmmss") + "\"" + CRLF);
                    }
                    else if (omaField == "TINT")
                    {
                        // Lens tint per side.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Lens.LensTint, j.Left.Lens.LensTint) + CRLF);
                    }
                    else if (omaField == "TNORM")
                    {
                        // TracingNormal enum written as its integer value.
                        SB.Append(omaField + "=" + ((int)j.General.TracingNormal).ToString() + CRLF);
                    }
                    else if (omaField == "TOKEN")
                    {
                        // The authentication token is copied into the output text in quotes, so
                        // anything that logs or stores this string also holds the token.
                        SB.Append(omaField + "=\"" + j.General.AuthenticationToken + "\"" + CRLF);
                    }
                    else if (omaField == "TOLADD")
                    {
                        // The TOL labels read the Inspection Results* values cast to int, so each
                        // side's result is sent as its enum number.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, (int)j.Right.Inspection.ResultsAddPower, (int)j.Left.Inspection.ResultsAddPower) + CRLF);
                    }
                    else if (omaField == "TOLASPEC")
                    {
                        // Cosmetics appearance result as an integer.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, (int)j.Right.Inspection.ResultsCosmeticsAppearance, (int)j.Left.Inspection.ResultsCosmeticsAppearance) + CRLF);
                    }
                    else if (omaField == "TOLAX")
                    {
                        // Cylinder axis result as an integer.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, (int)j.Right.Inspection.ResultsCylinderAxis, (int)j.Left.Inspection.ResultsCylinderAxis) + CRLF);
                    }
                    else if (omaField == "TOLCTHK")
                    {
                        // Centre thickness result as an integer.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, (int)j.Right.Inspection.ResultsCenterThickness, (int)j.Left.Inspection.ResultsCenterThickness) + CRLF);
                    }
                    else if (omaField == "TOLCYL")
                    {
                        // Cylinder power result as an integer.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, (int)j.Right.Inspection.ResultsCylinderPower, (int)j.Left.Inspection.ResultsCylinderPower) + CRLF);
                    }
                    else if (omaField == "TOLDIA")
                    {
                        // Lens diameter result as an integer.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, (int)j.Right.Inspection.ResultsLensDiameter, (int)j.Left.Inspection.ResultsLensDiameter) + CRLF);
                    }
                    else if (omaField == "TOLIPD")
                    {
                        // Distance PD result as an integer.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, (int)j.Right.Inspection.ResultsDistancePD, (int)j.Left.Inspection.ResultsDistancePD) + CRLF);
                    }
                    else if (omaField == "TOLNPD")
                    {
                        // Near PD result as an integer.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, (int)j.Right.Inspection.ResultsNearPD, (int)j.Left.Inspection.ResultsNearPD) + CRLF);
                    }
                    else if (omaField == "TOLOCHT")
                    {
                        // Prism reference point height result as an integer.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, (int)j.Right.Inspection.ResultsPrismReferencePointHeight, (int)j.Left.Inspection.ResultsPrismReferencePointHeight) + CRLF);
                    }
                    else if (omaField == "TOLPRVA")
                    {
                        // Prism axis result as an integer.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, (int)j.Right.Inspection.ResultsPrismAxis, (int)j.Left.Inspection.ResultsPrismAxis) + CRLF);
                    }
                    else if (omaField == "TOLPRVHI")
                    {
                        // Horizontal prism imbalance result as an integer.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, (int)j.Right.Inspection.ResultsPrismHorizImbalance, (int)j.Left.Inspection.ResultsPrismHorizImbalance) + CRLF);
                    }
                    else if (omaField == "TOLPRVM")
                    {
                        // Prism result as an integer.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, (int)j.Right.Inspection.ResultsPrism, (int)j.Left.Inspection.ResultsPrism) + CRLF);
                    }
                    else if (omaField == "TOLPRVVI")
                    {
                        // Vertical prism imbalance result as an integer.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, (int)j.Right.Inspection.ResultsPrismVertImbalance, (int)j.Left.Inspection.ResultsPrismVertImbalance) + CRLF);
                    }
                    else if (omaField == "TOLREFL")
                    {
                        // Reflectivity result as an integer.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, (int)j.Right.Inspection.ResultsReflectivity, (int)j.Left.Inspection.ResultsReflectivity) + CRLF);
                    }
                    else if (omaField == "TOLSET")
                    {
                        // ToleranceTable uses its default ToString, job-wide and unquoted.
                        SB.Append(omaField + "=" + j.General.ToleranceTable.ToString() + CRLF);
                    }
                    else if (omaField == "TOLSGIN")
                    {
                        // Layout-to-prism result, horizontal, as an integer.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, (int)j.Right.Inspection.ResultsFromLayoutToPrismIn, (int)j.Left.Inspection.ResultsFromLayoutToPrismIn) + CRLF);
                    }
                    else if (omaField == "TOLSGUP")
                    {
                        // Layout-to-prism result, vertical, as an integer.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, (int)j.Right.Inspection.ResultsFromLayoutToPrismUp, (int)j.Left.Inspection.ResultsFromLayoutToPrismUp) + CRLF);
                    }
                    else if (omaField == "TOLSHAPE")
                    {
                        // Shape result as an integer.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, (int)j.Right.Inspection.ResultsShape, (int)j.Left.Inspection.ResultsShape) + CRLF);
                    }
                    else if (omaField == "TOLSPH")
                    {
                        // Sphere power result as an integer.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, (int)j.Right.Inspection.ResultsSpherePower, (int)j.Left.Inspection.ResultsSpherePower) + CRLF);
                    }
                    else if (omaField == "TOLSTD")
                    {
                        // Quoted tolerance procedure text from General.
                        SB.Append(omaField + "=\"" + j.General.ToleranceProceedure + "\"" + CRLF);
                    }
                    else if (omaField == "TOLXMIT")
                    {
                        // Transmission result as an integer.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, (int)j.Right.Inspection.ResultsTransmission, (int)j.Left.Inspection.ResultsTransmission) + CRLF);
                    }
                    else if (omaField == "TOLXMITB")
                    {
                        // Transmission balance result as an integer.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, (int)j.Right.Inspection.ResultsTransmissionBalance, (int)j.Left.Inspection.ResultsTransmissionBalance) + CRLF);
                    }
                    else if (omaField == "TPERR")
                    {
                        // TPERR builds its value by hand instead of through OMASideString: each
                        // side is a comma-separated triple of horizontal deviation, vertical
                        // deviation and rotational shift, each with two decimals.
                        SB.Append(omaField + "=");
                        // The right triple is written for Both and Right jobs and comes first.
                        if (j.JobSide == Job.JobSides.Both || j.JobSide == Job.JobSides.Right)
                        {
                            SB.Append(j.Right.Inspection.ResultsThroughPowerErrorHorizontalDeviation.ToString("F2") + "," + j.Right.Inspection.ResultsThroughPowerErrorVerticalDeviation.ToString("F2") + "," + j.Right.Inspection.ResultsThroughPowerErrorRotationalShift.ToString("F2"));
                        }
                        // The left triple always carries a leading semicolon. A Both job gives
                        // "TPERR=0.10,-0.05,1.00;0.00,0.20,-0.50" and a left-only job gives
                        // "TPERR=;0.00,0.20,-0.50". A JobSide other than Both, Right or Left
                        // leaves "TPERR=" empty.
                        if (j.JobSide == Job.JobSides.Both || j.JobSide == Job.JobSides.Left)
                        {
                            SB.Append(";" + j.Left.Inspection.ResultsThroughPowerErrorHorizontalDeviation.ToString("F2") + "," + j.Left.Inspection.ResultsThroughPowerErrorVerticalDeviation.ToString("F2") + "," + j.Left.Inspection.ResultsThroughPowerErrorRotationalShift.ToString("F2"));
                        }
                        // The line is ended here once, after whichever triples were written.
                        SB.Append(CRLF);
                    }
                    else if (omaField == "TPSIZ")
                    {
                        // Temple length with default formatting, job-wide.
                        SB.Append(omaField + "=" + j.Frame.TempleLength.ToString() + CRLF);
                    }
                    else if (omaField == "TPTYP")
                    {
                        // Quoted temple type.
                        SB.Append(omaField + "=\"" + j.Frame.TempleType + "\"" + CRLF);
                    }
                    else if (omaField == "UNI")
                    {
                        // PatientVision enum written as its integer value.
                        SB.Append(omaField + "=" + ((int)j.General.PatientVision).ToString() + CRLF);
                    }
                    else if (omaField == "VBOX")
                    {
                        // Vertical box from Tracer.FrameB, paired with HBOX.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Tracer.FrameB, j.Left.Tracer.FrameB) + CRLF);
                    }
                    else if (omaField == "VMAP")
                    {
                        // Quoted fitting instrument map text.
                        SB.Append(omaField + "=\"" + j.General.FittingInstrumentMap + "\"" + CRLF);
                    }
                    else if (omaField == "XMIN")
                    {
                        // XMIN/XMAX are the gradient transmission minimum and maximum from
                        // Prescription.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Prescription.GradientTransmissionMinimum, j.Left.Prescription.GradientTransmissionMinimum) + CRLF);
                    }
                    else if (omaField == "XMAX")
                    {
                        // Maximum partner of XMIN.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Prescription.GradientTransmissionMaximum, j.Left.Prescription.GradientTransmissionMaximum) + CRLF);
                    }
                    else if (omaField == "ZTILT")
                    {
                        // Side-to-side Z tilt from Tracer; this is the last branch, so any label
                        // not matched by now is dropped.
                        SB.Append(omaField + "=" + OMASideString(j.JobSide, j.Right.Tracer.SideToSideZTilt, j.Left.Tracer.SideToSideZTilt) + CRLF);
                    }
                }
            }

            // The shape block runs after every label, whatever the position of shape-related
            // labels in OMAFields. An empty OMATracerFormat skips it entirely. Field 3 of the
            // format selects the layout: B writes each side that has a shape, R writes a single R
            // record and L a single L record, using the other side flipped when needed. Any other
            // field 3 value writes nothing.
            if (j.OMA.OMATracerFormat.Length > 0)
            {
                // Split keeps the fields in order; at least four fields are needed, because index
                // 3 is read below.
                string[] tracerFormat = j.OMA.OMATracerFormat.Split(';');
                // A four-field format gets ";F" appended so that index 4 exists for the source
                // letter. The result is stored back on j.OMA, so a second call on the same job
                // finds five fields and does not append again. For example "x;400;y;B" becomes
                // "x;400;y;B;F".
                if (tracerFormat.Length == 4)
                {
                    j.OMA.OMATracerFormat += ";F";
                    // Re-split so that tracerFormat has the fifth element before index 4 is
                    // assigned.
                    tracerFormat = j.OMA.OMATracerFormat.Split(';');
                }
                // Field 1 of the format is parsed as an integer with the current culture and used
                // as the point count for ShapeConvert on both sides, for radii and angles alike. A
                // non-integer value throws FormatException and ends the whole download.
                int pointCount = int.Parse(tracerFormat[1]);
                // Both-sides layout: the right and left records are independent, and either one is
                // skipped when its side is excluded by JobSide or its Shape is empty.
                if (tracerFormat[3] == "B")
                {
                    // "!= Left" admits Right, Both and any other JobSide value. An empty Shape
                    // array skips the right record, including its angles.
                    if (j.JobSide != Job.JobSides.Left && j.Right.Tracer.Shape.Length > 0)
                    {
                        // The fifth field is overwritten with the source letter for this side:
                        // Demo gives D, Pattern gives P, any other source gives F. The same array
                        // is reused for the left record, which sets its own letter before
                        // rebuilding.
                        if (j.Right.Tracer.Source == TracerData.Sources.Demo)
                        {
                            tracerFormat[4] = "D";
                        }
                        else if (j.Right.Tracer.Source == TracerData.Sources.Pattern)
                        {
                            tracerFormat[4] = "P";
                        }
                        else
                        {
                            tracerFormat[4] = "F";
                        }
                        // RebuildTracerFormat receives the modified fields plus the side letter R.
                        // The header line is written before any values, so a failure in the
                        // conversions below still leaves the header already in the buffer.
                        SB.Append("TRCFMT=" + RebuildTracerFormat(tracerFormat, "R") + CRLF);
                        // Radii from Tracer.Shape are converted to doubles before any modification
                        // or resampling.
                        double[] InDoubles = ShapeToDouble(j.Right.Tracer.Shape);
                        // The curve modification runs only when bOMAFrameLensCurve_Mod is set. It
                        // takes this side's curve and Lens.BlankFront, and is applied to radii
                        // only, never to the angle list below.
                        if (bOMAFrameLensCurve_Mod)
                        {
                            // A zero FrameCurve means none is set for the frame, so BevelCurve is
                            // used in its place.
                            if (j.Right.Edger.FrameCurve == 0)
                            {
                                InDoubles = Shape_FrameLensCurve_Mod(InDoubles, j.Right.Edger.BevelCurve, j.Right.Lens.BlankFront);
                            }
                            else
                            {
                                InDoubles = Shape_FrameLensCurve_Mod(InDoubles, j.Right.Edger.FrameCurve, j.Right.Lens.BlankFront);
                            }
                        }
                        // The curve change runs on the values before ShapeConvert, so it sees them
                        // before they are resampled to pointCount points.
                        InDoubles = ShapeConvert(InDoubles, pointCount);
                        // Values are written ten per line. If ShapeConvert returns 400 values,
                        // there are 40 R= lines: indices 0 to 9 on the first, 390 to 399 on the
                        // last.
                        for (int i = 0; (i < InDoubles.Length); i++)
                        {
                            // Scaled by 100 and rounded to whole numbers by "F0", so 25.34 is
                            // written as 2534. Rounding rather than truncating means a product
                            // such as 2533.9999 from floating-point error still prints 2534.
                            double Temp = InDoubles[i] * 100;
                            // Every tenth value opens a new line with the R= label. The newline is
                            // written before the label, so the previous line is closed without a
                            // trailing separator.
                            if (i % 10 == 0)
                            {
                                SB.Append(CRLF + "R=" + Temp.ToString("F0"));
                            }
                            else
                            {
                                SB.Append(";" + Temp.ToString("F0"));
                            }
                        }
                        // Closes the last line of radii.
                        SB.Append(CRLF);
                        // Angles are optional. When ShapeAngles is empty, only radii are sent for
                        // this side.
                        if (j.Right.Tracer.ShapeAngles.Length > 0)
                        {
                            // Angles take the same ShapeToDouble and ShapeConvert path as the
                            // radii but skip the curve modification, so a modified radius list is
                            // paired with unmodified angles.
                            InDoubles = ShapeToDouble(j.Right.Tracer.ShapeAngles);
                            InDoubles = ShapeConvert(InDoubles, pointCount);
                            for (int i = 0; (i < InDoubles.Length); i++)
                            {
                                double Temp = InDoubles[i] * 100;
                                if (i % 10 == 0)
                                {
                                    // Angle lines use the A= label and the same ten-per-line
                                    // grouping and ×100 scaling as the radii.
                                    SB.Append(CRLF + "A=" + Temp.ToString("F0"));
                                }
                                else
                                {
                                    SB.Append(";" + Temp.ToString("F0"));
                                }
                            }
                            SB.Append(CRLF);
                        }
                    }
                    // The left record is independent of the right one. For a Both job with two
                    // shapes, the output is a right TRCFMT block followed by a left TRCFMT block.
                    if (j.JobSide != Job.JobSides.Right && j.Left.Tracer.Shape.Length > 0)
                    {
                        // The source letter is recomputed from the left tracer, overwriting
                        // whatever the right side set.
                        if (j.Left.Tracer.Source == TracerData.Sources.Demo)
                        {
                            tracerFormat[4] = "D";
                        }
                        else if (j.Left.Tracer.Source == TracerData.Sources.Pattern)
                        {
                            tracerFormat[4] = "P";
                        }
                        else
                        {
                            tracerFormat[4] = "F";
                        }
                        // Same fields, rebuilt with side letter L.
                        SB.Append("TRCFMT=" + RebuildTracerFormat(tracerFormat, "L") + CRLF);
                        // Left radii, taken as stored without flipping in this layout.
                        double[] InDoubles = ShapeToDouble(j.Left.Tracer.Shape);
                        // The curve modification uses the left side's own FrameCurve, BevelCurve
                        // and BlankFront.
                        if (bOMAFrameLensCurve_Mod)
                        {
                            if (j.Left.Edger.FrameCurve == 0)
                            {
                                InDoubles = Shape_FrameLensCurve_Mod(InDoubles, j.Left.Edger.BevelCurve, j.Left.Lens.BlankFront);
                            }
                            else
                            {
                                InDoubles = Shape_FrameLensCurve_Mod(InDoubles, j.Left.Edger.FrameCurve, j.Left.Lens.BlankFront);
                            }
                        }
                        // Resampled to the same pointCount as the right side, since both come from
                        // the one format string.
                        InDoubles = ShapeConvert(InDoubles, pointCount);
                        for (int i = 0; (i < InDoubles.Length); i++)
                        {
                            double Temp = InDoubles[i] * 100;
                            if (i % 10 == 0)
                            {
                                SB.Append(CRLF + "R=" + Temp.ToString("F0"));
                            }
                            else
                            {
                                SB.Append(";" + Temp.ToString("F0"));
                            }
                        }
                        SB.Append(CRLF);
                        // Left angles are optional, as on the right.
                        if (j.Left.Tracer.ShapeAngles.Length > 0)
                        {
                            InDoubles = ShapeToDouble(j.Left.Tracer.ShapeAngles);
                            InDoubles = ShapeConvert(InDoubles, pointCount);
                            for (int i = 0; (i < InDoubles.Length); i++)
                            {
                                double Temp = InDoubles[i] * 100;
                                if (i % 10 == 0)
                                {
                                    SB.Append(CRLF + "A=" + Temp.ToString("F0"));
                                }
                                else
                                {
                                    SB.Append(";" + Temp.ToString("F0"));
                                }
                            }
                            SB.Append(CRLF);
                        }
                    }
                }
                else if (tracerFormat[3] == "R")
                {
                    // Right-only layout: the right shape is used if the job allows it and it
                    // exists. Only when that fails is the left shape tried, so at most one TRCFMT
                    // record is written.
                    if (j.JobSide != Job.JobSides.Left && j.Right.Tracer.Shape.Length > 0)
                    {
                        // Source letter from the right tracer.
                        if (j.Right.Tracer.Source == TracerData.Sources.Demo)
                        {
                            tracerFormat[4] = "D";
                        }
                        else if (j.Right.Tracer.Source == TracerData.Sources.Pattern)
                        {
                            tracerFormat[4] = "P";
                        }
                        else
                        {
                            tracerFormat[4] = "F";
                        }
                        // Header labelled R.
                        SB.Append("TRCFMT=" + RebuildTracerFormat(tracerFormat, "R") + CRLF);
                        // Right radii used as stored.
                        double[] InDoubles = ShapeToDouble(j.Right.Tracer.Shape);
                        // Curve modification for the right side, with the same
                        // FrameCurve-or-BevelCurve rule.
                        if (bOMAFrameLensCurve_Mod)
                        {
                            if (j.Right.Edger.FrameCurve == 0)
                            {
                                InDoubles = Shape_FrameLensCurve_Mod(InDoubles, j.Right.Edger.BevelCurve, j.Right.Lens.BlankFront);
                            }
                            else
                            {
                                InDoubles = Shape_FrameLensCurve_Mod(InDoubles, j.Right.Edger.FrameCurve, j.Right.Lens.BlankFront);
                            }
                        }
                        // Resampled with pointCount.
                        InDoubles = ShapeConvert(InDoubles, pointCount);
                        for (int i = 0; (i < InDoubles.Length); i++)
                        {
                            double Temp = InDoubles[i] * 100;
                            if (i % 10 == 0)
                            {
                                SB.Append(CRLF + "R=" + Temp.ToString("F0"));
                            }
                            else
                            {
                                SB.Append(";" + Temp.ToString("F0"));
                            }
                        }
                        SB.Append(CRLF);
                        // Optional right angles, not curve-modified.
                        if (j.Right.Tracer.ShapeAngles.Length > 0)
                        {
                            InDoubles = ShapeToDouble(j.Right.Tracer.ShapeAngles);
                            InDoubles = ShapeConvert(InDoubles, pointCount);
                            for (int i = 0; (i < InDoubles.Length); i++)
                            {
                                double Temp = InDoubles[i] * 100;
                                if (i % 10 == 0)
                                {
                                    SB.Append(CRLF + "A=" + Temp.ToString("F0"));
                                }
                                else
                                {
                                    SB.Append(";" + Temp.ToString("F0"));
                                }
                            }
                            SB.Append(CRLF);
                        }
                    }
                    else if (j.JobSide != Job.JobSides.Right && j.Left.Tracer.Shape.Length > 0)
                    {
                        // Fallback when the right side is excluded or has no shape: the left shape
                        // is sent instead. Its source letter still comes from the left tracer.
                        if (j.Left.Tracer.Source == TracerData.Sources.Demo)
                        {
                            tracerFormat[4] = "D";
                        }
                        else if (j.Left.Tracer.Source == TracerData.Sources.Pattern)
                        {
                            tracerFormat[4] = "P";
                        }
                        else
                        {
                            tracerFormat[4] = "F";
                        }
                        // The header still says R even though the data comes from the left side,
                        // because this layout always produces a right record.
                        SB.Append("TRCFMT=" + RebuildTracerFormat(tracerFormat, "R") + CRLF);
                        // The left shape goes through ShapeFlipSideLeft before conversion, so the
                        // record carries the flipped left outline under the R label.
                        double[] InDoubles = ShapeToDouble(ShapeFlipSideLeft(j.Left.Tracer.Shape));
                        // The curve modification uses the left side's Edger and Lens values,
                        // because the shape came from the left.
                        if (bOMAFrameLensCurve_Mod)
                        {
                            if (j.Left.Edger.FrameCurve == 0)
                            {
                                InDoubles = Shape_FrameLensCurve_Mod(InDoubles, j.Left.Edger.BevelCurve, j.Left.Lens.BlankFront);
                            }
                            else
                            {
                                InDoubles = Shape_FrameLensCurve_Mod(InDoubles, j.Left.Edger.FrameCurve, j.Left.Lens.BlankFront);
                            }
                        }
                        // The flipped left values are resampled with the same pointCount.
                        InDoubles = ShapeConvert(InDoubles, pointCount);
                        for (int i = 0; (i < InDoubles.Length); i++)
                        {
                            double Temp = InDoubles[i] * 100;
                            if (i % 10 == 0)
                            {
                                SB.Append(CRLF + "R=" + Temp.ToString("F0"));
                            }
                            else
                            {
                                SB.Append(";" + Temp.ToString("F0"));
                            }
                        }
                        SB.Append(CRLF);
                        if (j.Left.Tracer.ShapeAngles.Length > 0)
                        {
                            // Left angles are flipped the same way as the radii before resampling,
                            // so radii and angles stay consistent with each other.
                            InDoubles = ShapeToDouble(ShapeFlipSideLeft(j.Left.Tracer.ShapeAngles));
                            InDoubles = ShapeConvert(InDoubles, pointCount);
                            for (int i = 0; (i < InDoubles.Length); i++)
                            {
                                double Temp = InDoubles[i] * 100;
                                if (i % 10 == 0)
                                {
                                    SB.Append(CRLF + "A=" + Temp.ToString("F0"));
                                }
                                else
                                {
                                    SB.Append(";" + Temp.ToString("F0"));
                                }
                            }
                            SB.Append(CRLF);
                        }
                    }
                }
                else if (tracerFormat[3] == "L")
                {
                    // Left-only layout, the mirror of the R branch: the left shape is preferred,
                    // and the right shape is flipped in only as a fallback.
                    if (j.JobSide != Job.JobSides.Right && j.Left.Tracer.Shape.Length > 0)
                    {
                        // Source letter from the left tracer.
                        if (j.Left.Tracer.Source == TracerData.Sources.Demo)
                        {
                            tracerFormat[4] = "D";
                        }
                        else if (j.Left.Tracer.Source == TracerData.Sources.Pattern)
                        {
                            tracerFormat[4] = "P";
                        }
                        else
                        {
                            tracerFormat[4] = "F";
                        }
                        // Header labelled L.
                        SB.Append("TRCFMT=" + RebuildTracerFormat(tracerFormat, "L") + CRLF);
                        // Left radii used as stored.
                        double[] InDoubles = ShapeToDouble(j.Left.Tracer.Shape);
                        // Curve modification with the left side's values.
                        if (bOMAFrameLensCurve_Mod)
                        {
                            if (j.Left.Edger.FrameCurve == 0)
                            {
                                InDoubles = Shape_FrameLensCurve_Mod(InDoubles, j.Left.Edger.BevelCurve, j.Left.Lens.BlankFront);
                            }
                            else
                            {
                                InDoubles = Shape_FrameLensCurve_Mod(InDoubles, j.Left.Edger.FrameCurve, j.Left.Lens.BlankFront);
                            }
                        }
                        // Resampled with pointCount.
                        InDoubles = ShapeConvert(InDoubles, pointCount);
                        for (int i = 0; (i < InDoubles.Length); i++)
                        {
                            double Temp = InDoubles[i] * 100;
                            if (i % 10 == 0)
                            {
                                SB.Append(CRLF + "R=" + Temp.ToString("F0"));
                            }
                            else
                            {
                                SB.Append(";" + Temp.ToString("F0"));
                            }
                        }
                        SB.Append(CRLF);
                        // Optional left angles.
                        if (j.Left.Tracer.ShapeAngles.Length > 0)
                        {
                            InDoubles = ShapeToDouble(j.Left.Tracer.ShapeAngles);
                            InDoubles = ShapeConvert(InDoubles, pointCount);
                            for (int i = 0; (i < InDoubles.Length); i++)
                            {
                                double Temp = InDoubles[i] * 100;
                                if (i % 10 == 0)
                                {
                                    SB.Append(CRLF + "A=" + Temp.ToString("F0"));
                                }
                                else
                                {
                                    SB.Append(";" + Temp.ToString("F0"));
                                }
                            }
                            SB.Append(CRLF);
                        }
                    }
                    else if (j.JobSide != Job.JobSides.Left && j.Right.Tracer.Shape.Length > 0)
                    {
                        // Fallback: the right shape is used when the job excludes the left side or
                        // the left shape is empty.
                        if (j.Right.Tracer.Source == TracerData.Sources.Demo)
                        {
                            tracerFormat[4] = "D";
                        }
                        else if (j.Right.Tracer.Source == TracerData.Sources.Pattern)
                        {
                            tracerFormat[4] = "P";
                        }
                        else
                        {
                            tracerFormat[4] = "F";
                        }
                        // The header says L although the data is the right side's.
                        SB.Append("TRCFMT=" + RebuildTracerFormat(tracerFormat, "L") + CRLF);
                        // The right shape is passed through ShapeFlipSideLeft so it can be sent
                        // under the L label.
                        double[] InDoubles = ShapeToDouble(ShapeFlipSideLeft(j.Right.Tracer.Shape));
                        // Curve values come from the right side, which supplied the shape.
                        if (bOMAFrameLensCurve_Mod)
                        {
                            if (j.Right.Edger.FrameCurve == 0)
                            {
                                InDoubles = Shape_FrameLensCurve_Mod(InDoubles, j.Right.Edger.BevelCurve, j.Right.Lens.BlankFront);
                            }
                            else
                            {
                                InDoubles = Shape_FrameLensCurve_Mod(InDoubles, j.Right.Edger.FrameCurve, j.Right.Lens.BlankFront);
                            }
                        }
                        // Resampled with pointCount.
                        InDoubles = ShapeConvert(InDoubles, pointCount);
                        for (int i = 0; (i < InDoubles.Length); i++)
                        {
                            double Temp = InDoubles[i] * 100;
                            if (i % 10 == 0)
                            {
                                SB.Append(CRLF + "R=" + Temp.ToString("F0"));
                            }
                            else
                            {
                                SB.Append(";" + Temp.ToString("F0"));
                            }
                        }
                        SB.Append(CRLF);
                        if (j.Right.Tracer.ShapeAngles.Length > 0)
                        {
                            // Right angles are flipped the same way as their radii.
                            InDoubles = ShapeToDouble(ShapeFlipSideLeft(j.Right.Tracer.ShapeAngles));
                            InDoubles = ShapeConvert(InDoubles, pointCount);
                            for (int i = 0; (i < InDoubles.Length); i++)
                            {
                                double Temp = InDoubles[i] * 100;
                                if (i % 10 == 0)
                                {
                                    SB.Append(CRLF + "A=" + Temp.ToString("F0"));
                                }
                                else
                                {
                                    SB.Append(";" + Temp.ToString("F0"));
                                }
                            }
                            SB.Append(CRLF);
                        }
                    }
                }
            }
            // Z data follows the same B/R/L rules as the tracer shape, with its own format string
            // and its own point count. No curve modification is applied, and the labels are ZFMT,
            // Z= and ZA=.
            if (j.OMA.OMAZDataFormat.Length > 0)
            {
                string[] zdataFormat = j.OMA.OMAZDataFormat.Split(';');
                // Four fields are padded with ";F" and stored back on j.OMA, exactly as for the
                // tracer format.
                if (zdataFormat.Length == 4)
                {
                    j.OMA.OMAZDataFormat += ";F";
                    zdataFormat = j.OMA.OMAZDataFormat.Split(';');
                }
                // The point count comes from the Z format's own second field, so Z data can be
                // resampled to a different count than the shape. It is parsed the same way as the
                // tracer count.
                int pointCount = int.Parse(zdataFormat[1]);
                // Both-sides layout: an independent record for each side that is allowed and has
                // ZData.
                if (zdataFormat[3] == "B")
                {
                    // Skipped when the job is left-only or the right ZData is empty.
                    if (j.JobSide != Job.JobSides.Left && j.Right.Tracer.ZData.Length > 0)
                    {
                        // Source letter from the right tracer, exactly as in the shape block.
                        if (j.Right.Tracer.Source == TracerData.Sources.Demo)
                        {
                            zdataFormat[4] = "D";
                        }
                        else if (j.Right.Tracer.Source == TracerData.Sources.Pattern)
                        {
                            zdataFormat[4] = "P";
                        }
                        else
                        {
                            zdataFormat[4] = "F";
                        }
                        // Z header for the right side.
                        SB.Append("ZFMT=" + RebuildTracerFormat(zdataFormat, "R") + CRLF);
                        // Z values go straight to resampling; there is no bOMAFrameLensCurve_Mod
                        // step for Z data.
                        double[] InDoubles = ShapeToDouble(j.Right.Tracer.ZData);
                        InDoubles = ShapeConvert(InDoubles, pointCount);
                        for (int i = 0; (i < InDoubles.Length); i++)
                        {
                            // Z values get the same ×100 scaling and whole-number rounding as
                            // radii: 1.25 is written as 125.
                            double Temp = InDoubles[i] * 100;
                            if (i % 10 == 0)
                            {
                                // Z= opens each group of ten values.
                                SB.Append(CRLF + "Z=" + Temp.ToString("F0"));
                            }
                            else
                            {
                                SB.Append(";" + Temp.ToString("F0"));
                            }
                        }
                        SB.Append(CRLF);
                        // Z angles are optional and are written with the ZA= label.
                        if (j.Right.Tracer.ZDataAngles.Length > 0)
                        {
                            InDoubles = ShapeToDouble(j.Right.Tracer.ZDataAngles);
                            InDoubles = ShapeConvert(InDoubles, pointCount);
                            for (int i = 0; (i < InDoubles.Length); i++)
                            {
                                double Temp = InDoubles[i] * 100;
                                if (i % 10 == 0)
                                {
                                    SB.Append(CRLF + "ZA=" + Temp.ToString("F0"));
                                }
                                else
                                {
                                    SB.Append(";" + Temp.ToString("F0"));
                                }
                            }
                            SB.Append(CRLF);
                        }
                    }
                    // The left record is independent of the right one.
                    if (j.JobSide != Job.JobSides.Right && j.Left.Tracer.ZData.Length > 0)
                    {
                        if (j.Left.Tracer.Source == TracerData.Sources.Demo)
                        {
                            zdataFormat[4] = "D";
                        }
                        else if (j.Left.Tracer.Source == TracerData.Sources.Pattern)
                        {
                            zdataFormat[4] = "P";
                        }
                        else
                        {
                            zdataFormat[4] = "F";
                        }
                        // Z header for the left side.
                        SB.Append("ZFMT=" + RebuildTracerFormat(zdataFormat, "L") + CRLF);
                        double[] InDoubles = ShapeToDouble(j.Left.Tracer.ZData);
                        InDoubles = ShapeConvert(InDoubles, pointCount);
                        for (int i = 0; (i < InDoubles.Length); i++)
                        {
                            double Temp = InDoubles[i] * 100;
                            if (i % 10 == 0)
                            {
                                SB.Append(CRLF + "Z=" + Temp.ToString("F0"));
                            }
                            else
                            {
                                SB.Append(";" + Temp.ToString("F0"));
                            }
                        }
                        SB.Append(CRLF);
                        if (j.Left.Tracer.ZDataAngles.Length > 0)
                        {
                            InDoubles = ShapeToDouble(j.Left.Tracer.ZDataAngles);
                            InDoubles = ShapeConvert(InDoubles, pointCount);
                            for (int i = 0; (i < InDoubles.Length); i++)
                            {
                                double Temp = InDoubles[i] * 100;
                                if (i % 10 == 0)
                                {
                                    SB.Append(CRLF + "ZA=" + Temp.ToString("F0"));
                                }
                                else
                                {
                                    SB.Append(";" + Temp.ToString("F0"));
                                }
                            }
                            SB.Append(CRLF);
                        }
                    }
                }
                else if (zdataFormat[3] == "R")
                {
                    // Right-only layout: the right ZData is preferred.
                    if (j.JobSide != Job.JobSides.Left && j.Right.Tracer.ZData.Length > 0)
                    {
                        if (j.Right.Tracer.Source == TracerData.Sources.Demo)
                        {
                            zdataFormat[4] = "D";
                        }
                        else if (j.Right.Tracer.Source == TracerData.Sources.Pattern)
                        {
                            zdataFormat[4] = "P";
                        }
                        else
                        {
                            zdataFormat[4] = "F";
                        }
                        // Right header.
                        SB.Append("ZFMT=" + RebuildTracerFormat(zdataFormat, "R") + CRLF);
                        double[] InDoubles = ShapeToDouble(j.Right.Tracer.ZData);
                        InDoubles = ShapeConvert(InDoubles, pointCount);
                        for (int i = 0; (i < InDoubles.Length); i++)
                        {
                            double Temp = InDoubles[i] * 100;
                            if (i % 10 == 0)
                            {
                                SB.Append(CRLF + "Z=" + Temp.ToString("F0"));
                            }
                            else
                            {
                                SB.Append(";" + Temp.ToString("F0"));
                            }
                        }
                        SB.Append(CRLF);
                        if (j.Right.Tracer.ZDataAngles.Length > 0)
                        {
                            InDoubles = ShapeToDouble(j.Right.Tracer.ZDataAngles);
                            InDoubles = ShapeConvert(InDoubles, pointCount);
                            for (int i = 0; (i < InDoubles.Length); i++)
                            {
                                double Temp = InDoubles[i] * 100;
                                if (i % 10 == 0)
                                {
                                    SB.Append(CRLF + "ZA=" + Temp.ToString("F0"));
                                }
                                else
                                {
                                    SB.Append(";" + Temp.ToString("F0"));
                                }
                            }
                            SB.Append(CRLF);
                        }
                    }
                    else if (j.JobSide != Job.JobSides.Right && j.Left.Tracer.ZData.Length > 0)
                    {
                        // Fallback to the left ZData when the right cannot be used.
                        if (j.Left.Tracer.Source == TracerData.Sources.Demo)
                        {
                            zdataFormat[4] = "D";
                        }
                        else if (j.Left.Tracer.Source == TracerData.Sources.Pattern)
                        {
                            zdataFormat[4] = "P";
                        }
                        else
                        {
                            zdataFormat[4] = "F";
                        }
                        // Labelled R although the data is from the left side.
                        SB.Append("ZFMT=" + RebuildTracerFormat(zdataFormat, "R") + CRLF);
                        // The left Z values are flipped before resampling so they can be sent
                        // under R.
                        double[] InDoubles = ShapeToDouble(ShapeFlipSideLeft(j.Left.Tracer.ZData));
                        InDoubles = ShapeConvert(InDoubles, pointCount);
                        for (int i = 0; (i < InDoubles.Length); i++)
                        {
                            double Temp = InDoubles[i] * 100;
                            if (i % 10 == 0)
                            {
                                SB.Append(CRLF + "Z=" + Temp.ToString("F0"));
                            }
                            else
                            {
                                SB.Append(";" + Temp.ToString("F0"));
                            }
                        }
                        SB.Append(CRLF);
                        if (j.Left.Tracer.ZDataAngles.Length > 0)
                        {
                            // Left Z angles are flipped in step with the Z values.
                            InDoubles = ShapeToDouble(ShapeFlipSideLeft(j.Left.Tracer.ZDataAngles));
                            InDoubles = ShapeConvert(InDoubles, pointCount);
                            for (int i = 0; (i < InDoubles.Length); i++)
                            {
                                double Temp = InDoubles[i] * 100;
                                if (i % 10 == 0)
                                {
                                    SB.Append(CRLF + "ZA=" + Temp.ToString("F0"));
                                }
                                else
                                {
                                    SB.Append(";" + Temp.ToString("F0"));
                                }
                            }
                            SB.Append(CRLF);
                        }
                    }
                }
                else if (zdataFormat[3] == "L")
                {
                    // Left-only layout: the left ZData is preferred.
                    if (j.JobSide != Job.JobSides.Right && j.Left.Tracer.ZData.Length > 0)
                    {
                        if (j.Left.Tracer.Source == TracerData.Sources.Demo)
                        {
                            zdataFormat[4] = "D";
                        }
                        else if (j.Left.Tracer.Source == TracerData.Sources.Pattern)
                        {
                            zdataFormat[4] = "P";
                        }
                        else
                        {
                            zdataFormat[4] = "F";
                        }
                        // Left header.
                        SB.Append("ZFMT=" + RebuildTracerFormat(zdataFormat, "L") + CRLF);
                        double[] InDoubles = ShapeToDouble(j.Left.Tracer.ZData);
                        InDoubles = ShapeConvert(InDoubles, pointCount);
                        for (int i = 0; (i < InDoubles.Length); i++)
                        {
                            double Temp = InDoubles[i] * 100;
                            if (i % 10 == 0)
                            {
                                SB.Append(CRLF + "Z=" + Temp.ToString("F0"));
                            }
                            else
                            {
                                SB.Append(";" + Temp.ToString("F0"));
                            }
                        }
                        SB.Append(CRLF);
                        if (j.Left.Tracer.ZDataAngles.Length > 0)
                        {
                            InDoubles = ShapeToDouble(j.Left.Tracer.ZDataAngles);
                            InDoubles = ShapeConvert(InDoubles, pointCount);
                            for (int i = 0; (i < InDoubles.Length); i++)
                            {
                                double Temp = InDoubles[i] * 100;
                                if (i % 10 == 0)
                                {
                                    SB.Append(CRLF + "ZA=" + Temp.ToString("F0"));
                                }
                                else
                                {
                                    SB.Append(";" + Temp.ToString("F0"));
                                }
                            }
                            SB.Append(CRLF);
                        }
                    }
                    else if (j.JobSide != Job.JobSides.Left && j.Right.Tracer.ZData.Length > 0)
                    {
                        // Fallback to the right ZData.
                        if (j.Right.Tracer.Source == TracerData.Sources.Demo)
                        {
                            zdataFormat[4] = "D";
                        }
                        else if (j.Right.Tracer.Source == TracerData.Sources.Pattern)
                        {
                            zdataFormat[4] = "P";
                        }
                        else
                        {
                            zdataFormat[4] = "F";
                        }
                        // Labelled L although the data is from the right side.
                        SB.Append("ZFMT=" + RebuildTracerFormat(zdataFormat, "L") + CRLF);
                        // The right Z values are flipped so they can be sent under L.
                        double[] InDoubles = ShapeToDouble(ShapeFlipSideLeft(j.Right.Tracer.ZData));
                        InDoubles = ShapeConvert(InDoubles, pointCount);
                        for (int i = 0; (i < InDoubles.Length); i++)
                        {
                            double Temp = InDoubles[i] * 100;
                            if (i % 10 == 0)
                            {
                                SB.Append(CRLF + "Z=" + Temp.ToString("F0"));
                            }
                            else
                            {
                                SB.Append(";" + Temp.ToString("F0"));
                            }
                        }
                        SB.Append(CRLF);
                        if (j.Right.Tracer.ZDataAngles.Length > 0)
                        {
                            // The right Z angles are flipped to match.
                            InDoubles = ShapeToDouble(ShapeFlipSideLeft(j.Right.Tracer.ZDataAngles));
                            InDoubles = ShapeConvert(InDoubles, pointCount);
                            for (int i = 0; (i < InDoubles.Length); i++)
                            {
                                double Temp = InDoubles[i] * 100;
                                if (i % 10 == 0)
                                {
                                    SB.Append(CRLF + "ZA=" + Temp.ToString("F0"));
                                }
                                else
                                {
                                    SB.Append(";" + Temp.ToString("F0"));
                                }
                            }
                            SB.Append(CRLF);
                        }
                    }
                }
            }
            // Crib data uses a four-field format with no source letter. Its values are written
            // under the R= label with no angle list.
            if (j.OMA.OMACribFormat.Length > 0)
            {
                string[] cribFormat = j.OMA.OMACribFormat.Split(';');
                // A five-field crib format is cut back to four by removing everything from the
                // last semicolon on, and the result is stored on j.OMA. "x;200;y;B;z" becomes
                // "x;200;y;B". A second call sees four fields and leaves it alone.
                if (cribFormat.Length == 5)
                {
                    // Only the last field is removed; formats with six or more fields are left
                    // untouched.
                    j.OMA.OMACribFormat = j.OMA.OMACribFormat.Remove(j.OMA.OMACribFormat.LastIndexOf(';'));
                    cribFormat = j.OMA.OMACribFormat.Split(';');
                }
                // The crib format's own second field, independent of the tracer and Z counts.
                int pointCount = int.Parse(cribFormat[1]);
                // Crib also uses the B/R/L selector in field 3, with the same
                // both/prefer-right/prefer-left rules.
                if (cribFormat[3] == "B")
                {
                    // There is no source-letter assignment here, so index 4 is never written and
                    // the trimmed four-field array is enough.
                    if (j.JobSide != Job.JobSides.Left && j.Right.Tracer.CribData.Length > 0)
                    {
                        // Crib header for the right side, built from the four fields.
                        SB.Append("CRIBFMT=" + RebuildTracerFormat(cribFormat, "R") + CRLF);
                        // Crib values are resampled to pointCount like the shape, without curve
                        // modification.
                        double[] InDoubles = ShapeToDouble(j.Right.Tracer.CribData);
                        InDoubles = ShapeConvert(InDoubles, pointCount);
                        for (int i = 0; (i < InDoubles.Length); i++)
                        {
                            // Crib values are scaled by 100 and rounded to whole numbers.
                            double Temp = InDoubles[i] * 100;
                            if (i % 10 == 0)
                            {
                                // Crib values reuse the R= label, the same label the shape radii
                                // use.
                                SB.Append(CRLF + "R=" + Temp.ToString("F0"));
                            }
                            else
                            {
                                SB.Append(";" + Temp.ToString("F0"));
                            }
                        }
                        SB.Append(CRLF);
                    }
                    // The left crib record is independent of the right one.
                    if (j.JobSide != Job.JobSides.Right && j.Left.Tracer.CribData.Length > 0)
                    {
                        // Crib header for the left side.
                        SB.Append("CRIBFMT=" + RebuildTracerFormat(cribFormat, "L") + CRLF);
                        double[] InDoubles = ShapeToDouble(j.Left.Tracer.CribData);
                        InDoubles = ShapeConvert(InDoubles, pointCount);
                        for (int i = 0; (i < InDoubles.Length); i++)
                        {
                            double Temp = InDoubles[i] * 100;
                            if (i % 10 == 0)
                            {
                                SB.Append(CRLF + "R=" + Temp.ToString("F0"));
                            }
                            else
                            {
                                SB.Append(";" + Temp.ToString("F0"));
                            }
                        }
                        SB.Append(CRLF);
                    }
                }
                else if (cribFormat[3] == "R")
                {
                    // Right-only layout for crib data, with the right side preferred.
                    if (j.JobSide != Job.JobSides.Left && j.Right.Tracer.CribData.Length > 0)
                    {
                        // Right header for the right data.
                        SB.Append("CRIBFMT=" + RebuildTracerFormat(cribFormat, "R") + CRLF);
                        double[] InDoubles = ShapeToDouble(j.Right.Tracer.CribData);
                        InDoubles = ShapeConvert(InDoubles, pointCount);
                        for (int i = 0; (i < InDoubles.Length); i++)
                        {
                            double Temp = InDoubles[i] * 100;
                            if (i % 10 == 0)
                            {
                                SB.Append(CRLF + "R=" + Temp.ToString("F0"));
                            }
                            else
                            {
                                SB.Append(";" + Temp.ToString("F0"));
                            }
                        }
                        SB.Append(CRLF);
                    }
                    else if (j.JobSide != Job.JobSides.Right && j.Left.Tracer.CribData.Length > 0)
                    {
                        // Fallback to the left crib data, still labelled R.
                        SB.Append("CRIBFMT=" + RebuildTracerFormat(cribFormat, "R") + CRLF);
                        // The left crib data is flipped before being sent under R.
                        double[] InDoubles = ShapeToDouble(ShapeFlipSideLeft(j.Left.Tracer.CribData));
                        InDoubles = ShapeConvert(InDoubles, pointCount);
                        for (int i = 0; (i < InDoubles.Length); i++)
                        {
                            double Temp = InDoubles[i] * 100;
                            if (i % 10 == 0)
                            {
                                SB.Append(CRLF + "R=" + Temp.ToString("F0"));
                            }
                            else
                            {
                                SB.Append(";" + Temp.ToString("F0"));
                            }
                        }
                        SB.Append(CRLF);
                    }
                }
                else if (cribFormat[3] == "L")
                {
                    // Left-only layout for crib data, with the left side preferred.
                    if (j.JobSide != Job.JobSides.Right && j.Left.Tracer.CribData.Length > 0)
                    {
                        // Left header for the left data.
                        SB.Append("CRIBFMT=" + RebuildTracerFormat(cribFormat, "L") + CRLF);
                        double[] InDoubles = ShapeToDouble(j.Left.Tracer.CribData);
                        InDoubles = ShapeConvert(InDoubles, pointCount);
                        for (int i = 0; (i < InDoubles.Length); i++)
                        {
                            double Temp = InDoubles[i] * 100;
                            if (i % 10 == 0)
                            {
                                SB.Append(CRLF + "R=" + Temp.ToString("F0"));
                            }
                            else
                            {
                                SB.Append(";" + Temp.ToString("F0"));
                            }
                        }
                        SB.Append(CRLF);
                    }
                    else if (j.JobSide != Job.JobSides.Left && j.Right.Tracer.CribData.Length > 0)
                    {
                        // Fallback to the right crib data, labelled L.
                        SB.Append("CRIBFMT=" + RebuildTracerFormat(cribFormat, "L") + CRLF);
                        // The right crib data is flipped before being sent under L.
                        double[] InDoubles = ShapeToDouble(ShapeFlipSideLeft(j.Right.Tracer.CribData));
                        InDoubles = ShapeConvert(InDoubles, pointCount);
                        for (int i = 0; (i < InDoubles.Length); i++)
                        {
                            double Temp = InDoubles[i] * 100;
                            if (i % 10 == 0)
                            {
                                SB.Append(CRLF + "R=" + Temp.ToString("F0"));
                            }
                            else
                            {
                                SB.Append(";" + Temp.ToString("F0"));
                            }
                        }
                        SB.Append(CRLF);
                    }
                }
            }
            // Surface thickness has no B/R/L selector: each side gets a record when it is allowed
            // by JobSide and its SurfaceThick is non-empty. Field 3 is never read.
            if (j.OMA.OMASupportSurfaceThickFormats.Length > 0)
            {
                string[] thicknessFormat = j.OMA.OMASupportSurfaceThickFormats.Split(';');
                // Five fields are trimmed to four and stored back on j.OMA, the same normalisation
                // as the crib format.
                if (thicknessFormat.Length == 5)
                {
                    j.OMA.OMASupportSurfaceThickFormats = j.OMA.OMASupportSurfaceThickFormats.Remove(j.OMA.OMASupportSurfaceThickFormats.LastIndexOf(';'));
                    thicknessFormat = j.OMA.OMASupportSurfaceThickFormats.Split(';');
                }
                // Second field of the thickness format, used for all three lists of each side.
                int pointCount = int.Parse(thicknessFormat[1]);
                // The right record needs a non-empty SurfaceThick; SurfaceThickness on its own
                // does not produce one.
                if (j.JobSide != Job.JobSides.Left && j.Right.Tracer.SurfaceThick.Length > 0)
                {
                    // Thickness header for the right side.
                    SB.Append("STHKFMT=" + RebuildTracerFormat(thicknessFormat, "R") + CRLF);
                    // SurfaceThick supplies the R= values of the record.
                    double[] InDoubles = ShapeToDouble(j.Right.Tracer.SurfaceThick);
                    InDoubles = ShapeConvert(InDoubles, pointCount);
                    for (int i = 0; (i < InDoubles.Length); i++)
                    {
                        double Temp = InDoubles[i] * 100;
                        if (i % 10 == 0)
                        {
                            // R= lines, ten values each, scaled by 100.
                            SB.Append(CRLF + "R=" + Temp.ToString("F0"));
                        }
                        else
                        {
                            SB.Append(";" + Temp.ToString("F0"));
                        }
                    }
                    SB.Append(CRLF);
                    // Angles are optional and are written between the R= and T= groups.
                    if (j.Right.Tracer.SurfaceThickAngles.Length > 0)
                    {
                        // Angles are resampled through ShapeConvert to the same pointCount as the
                        // radii, then multiplied by 100.
                        InDoubles = ShapeToDouble(j.Right.Tracer.SurfaceThickAngles);
                        InDoubles = ShapeConvert(InDoubles, pointCount);
                        for (int i = 0; (i < InDoubles.Length); i++)
                        {
                            double Temp = InDoubles[i] * 100;
                            if (i % 10 == 0)
                            {
                                SB.Append(CRLF + "A=" + Temp.ToString("F0"));
                            }
                            else
                            {
                                SB.Append(";" + Temp.ToString("F0"));
                            }
                        }
                        SB.Append(CRLF);
                    }
                    // T= values come from SurfaceThickness, a separate array from SurfaceThick.
                    // They are written whenever the record exists, with no length check of their
                    // own.
                    InDoubles = ShapeToDouble(j.Right.Tracer.SurfaceThickness);
                    InDoubles = ShapeConvert(InDoubles, pointCount);
                    for (int i = 0; (i < InDoubles.Length); i++)
                    {
                        // Same ×100 scaling and rounding as the other lists: 2.5 becomes 250.
                        double Temp = InDoubles[i] * 100;
                        if (i % 10 == 0)
                        {
                            // T= opens each group of ten thickness values.
                            SB.Append(CRLF + "T=" + Temp.ToString("F0"));
                        }
                        else
                        {
                            SB.Append(";" + Temp.ToString("F0"));
                        }
                    }
                    SB.Append(CRLF);
                }
                // The left record is independent of the right one, with the same three-part
                // structure.
                if (j.JobSide != Job.JobSides.Right && j.Left.Tracer.SurfaceThick.Length > 0)
                {
                    // Thickness header for the left side.
                    SB.Append("STHKFMT=" + RebuildTracerFormat(thicknessFormat, "L") + CRLF);
                    // SurfaceThick supplies the left R= values.
                    double[] InDoubles = ShapeToDouble(j.Left.Tracer.SurfaceThick);
                    InDoubles = ShapeConvert(InDoubles, pointCount);
                    for (int i = 0; (i < InDoubles.Length); i++)
                    {
                        double Temp = InDoubles[i] * 100;
                        if (i % 10 == 0)
                        {
                            SB.Append(CRLF + "R=" + Temp.ToString("F0"));
                        }
                        else
                        {
                            SB.Append(";" + Temp.ToString("F0"));
                        }
                    }
                    SB.Append(CRLF);
                    // Optional left angles.
                    if (j.Left.Tracer.SurfaceThickAngles.Length > 0)
                    {
                        InDoubles = ShapeToDouble(j.Left.Tracer.SurfaceThickAngles);
                        InDoubles = ShapeConvert(InDoubles, pointCount);
                        for (int i = 0; (i < InDoubles.Length); i++)
                        {
                            double Temp = InDoubles[i] * 100;
                            if (i % 10 == 0)
                            {
                                SB.Append(CRLF + "A=" + Temp.ToString("F0"));
                            }
                            else
                            {
                                SB.Append(";" + Temp.ToString("F0"));
                            }
                        }
                        SB.Append(CRLF);
                    }
                    // Left T= values, written whenever the left record exists.
                    InDoubles = ShapeToDouble(j.Left.Tracer.SurfaceThickness);
                    InDoubles = ShapeConvert(InDoubles, pointCount);
                    for (int i = 0; (i < InDoubles.Length); i++)
                    {
                        double Temp = InDoubles[i] * 100;
                        if (i % 10 == 0)
                        {
                            SB.Append(CRLF + "T=" + Temp.ToString("F0"));
                        }
                        else
                        {
                            SB.Append(";" + Temp.ToString("F0"));
                        }
                    }
                    SB.Append(CRLF);
                }
            }
            // The height-matrix block runs if either side has a non-null, non-empty HeightMatrix;
            // each side is then rechecked below together with JobSide. No format string is
            // involved, and values are not resampled.
            if (j.Right.Surface.HeightMatrix != null && j.Right.Surface.HeightMatrix.Length > 0 || j.Left.Surface.HeightMatrix != null && j.Left.Surface.HeightMatrix.Length > 0)
            {
                // The right matrix is written for any job that is not left-only.
                if (j.JobSide != Job.JobSides.Left && j.Right.Surface.HeightMatrix != null && j.Right.Surface.HeightMatrix.Length > 0)
                {
                    // The header starts with the side letter R.
                    SB.Append("SURFMT=R;");
                    // B when the surface side is Back; any other SurfaceSide value is written as
                    // F.
                    if (j.Right.Surface.SurfaceSide == SurfaceData.SurfaceSides.Back)
                    {
                        SB.Append("B;");
                    }
                    else
                    {
                        SB.Append("F;");
                    }
                    // Grid counts use default ToString and grid widths use two decimals, for
                    // example "R;B;51;51;1.00;1.00".
                    SB.Append(j.Right.Surface.HorizontalPoints.ToString() + ";" + j.Right.Surface.VerticalPoints.ToString() + ";" + j.Right.Surface.HorizontalGridWidthInMM.ToString("F2") + ";" + j.Right.Surface.VerticalGridWidthInMM.ToString("F2"));
                    // The final flag is 1 only when both DZX and DZY are non-empty; DZXY does not
                    // affect it. A header with flag 0 can still be followed by DZX, DZY or DZXY
                    // lines if only some of those arrays are filled.
                    if (j.Right.Surface.DZX.Length > 0 && j.Right.Surface.DZY.Length > 0)
                    {
                        SB.Append(";1");
                    }
                    else
                    {
                        SB.Append(";0");
                    }
                    // Ends the header before the matrix rows.
                    SB.Append(CRLF);
                    // One ZZ= line per HeightMatrix entry, in array order.
                    for (int i = 0; (i < j.Right.Surface.HeightMatrix.Length); i++)
                    {
                        // The Row text of each entry is copied unchanged; no scaling or
                        // reformatting is applied.
                        SB.Append("ZZ=" + j.Right.Surface.HeightMatrix[i].Row + CRLF);
                    }
                    // The derivative lists are written only when their arrays are non-empty.
                    if (j.Right.Surface.DZX.Length > 0)
                    {
                        double[] InDoubles = ShapeToDouble(j.Right.Surface.DZX);
                        for (int i = 0; (i < InDoubles.Length); i++)
                        {
                            // Derivatives are not scaled and not resampled; each value is written
                            // with five decimals, so 0.0001234 becomes "0.00012".
                            double Temp = InDoubles[i];
                            // Five values per line, not ten: a 20-value DZX array gives four DZX=
                            // lines.
                            if (i % 5 == 0)
                            {
                                SB.Append(CRLF + "DZX=" + Temp.ToString("F5"));
                            }
                            else
                            {
                                SB.Append(";" + Temp.ToString("F5"));
                            }
                        }
                        SB.Append(CRLF);
                    }
                    // DZY uses the same five-per-line, five-decimal layout.
                    if (j.Right.Surface.DZY.Length > 0)
                    {
                        double[] InDoubles = ShapeToDouble(j.Right.Surface.DZY);
                        for (int i = 0; (i < InDoubles.Length); i++)
                        {
                            double Temp = InDoubles[i];
                            if (i % 5 == 0)
                            {
                                SB.Append(CRLF + "DZY=" + Temp.ToString("F5"));
                            }
                            else
                            {
                                SB.Append(";" + Temp.ToString("F5"));
                            }
                        }
                        SB.Append(CRLF);
                    }
                    // DZXY is written whenever it has values, independently of the flag in the
                    // header.
                    if (j.Right.Surface.DZXY.Length > 0)
                    {
                        double[] InDoubles = ShapeToDouble(j.Right.Surface.DZXY);
                        for (int i = 0; (i < InDoubles.Length); i++)
                        {
                            double Temp = InDoubles[i];
                            if (i % 5 == 0)
                            {
                                SB.Append(CRLF + "DZXY=" + Temp.ToString("F5"));
                            }
                            else
                            {
                                SB.Append(";" + Temp.ToString("F5"));
                            }
                        }
                        SB.Append(CRLF);
                    }
                }
                // The left matrix is written for any job that is not right-only, after the right
                // one.
                if (j.JobSide != Job.JobSides.Right && j.Left.Surface.HeightMatrix != null && j.Left.Surface.HeightMatrix.Length > 0)
                {
                    // Header with side letter L.
                    SB.Append("SURFMT=L;");
                    // Same surface-side rule: Back gives B, anything else gives F.
                    if (j.Left.Surface.SurfaceSide == SurfaceData.SurfaceSides.Back)
                    {
                        SB.Append("B;");
                    }
                    else
                    {
                        SB.Append("F;");
                    }
                    // Left grid counts and widths, formatted like the right side.
                    SB.Append(j.Left.Surface.HorizontalPoints.ToString() + ";" + j.Left.Surface.VerticalPoints.ToString() + ";" + j.Left.Surface.HorizontalGridWidthInMM.ToString("F2") + ";" + j.Left.Surface.VerticalGridWidthInMM.ToString("F2"));
                    // Flag 1 only when both left DZX and DZY have values.
                    if (j.Left.Surface.DZX.Length > 0 && j.Left.Surface.DZY.Length > 0)
                    {
                        SB.Append(";1");
                    }
                    else
                    {
                        SB.Append(";0");
                    }
                    SB.Append(CRLF);
                    // One ZZ= line per left matrix entry.
                    for (int i = 0; (i < j.Left.Surface.HeightMatrix.Length); i++)
                    {
                        SB.Append("ZZ=" + j.Left.Surface.HeightMatrix[i].Row + CRLF);
                    }
                    // Left DZX, five decimals, five values per line.
                    if (j.Left.Surface.DZX.Length > 0)
                    {
                        double[] InDoubles = ShapeToDouble(j.Left.Surface.DZX);
                        for (int i = 0; (i < InDoubles.Length); i++)
                        {
                            double Temp = InDoubles[i];
                            if (i % 5 == 0)
                            {
                                SB.Append(CRLF + "DZX=" + Temp.ToString("F5"));
                            }
                            else
                            {
                                SB.Append(";" + Temp.ToString("F5"));
                            }
                        }
                        SB.Append(CRLF);
                    }
                    // Left DZY, same layout.
                    if (j.Left.Surface.DZY.Length > 0)
                    {
                        double[] InDoubles = ShapeToDouble(j.Left.Surface.DZY);
                        for (int i = 0; (i < InDoubles.Length); i++)
                        {
                            double Temp = InDoubles[i];
                            if (i % 5 == 0)
                            {
                                SB.Append(CRLF + "DZY=" + Temp.ToString("F5"));
                            }
                            else
                            {
                                SB.Append(";" + Temp.ToString("F5"));
                            }
                        }
                        SB.Append(CRLF);
                    }
                    // Left DZXY, written whenever it has values.
                    if (j.Left.Surface.DZXY.Length > 0)
                    {
                        double[] InDoubles = ShapeToDouble(j.Left.Surface.DZXY);
                        for (int i = 0; (i < InDoubles.Length); i++)
                        {
                            double Temp = InDoubles[i];
                            if (i % 5 == 0)
                            {
                                SB.Append(CRLF + "DZXY=" + Temp.ToString("F5"));
                            }
                            else
                            {
                                SB.Append(";" + Temp.ToString("F5"));
                            }
                        }
                        SB.Append(CRLF);
                    }
                }
            }
            // Returns every record in the order built: DO, the labels from OMAFields, then the
            // shape, Z, crib, thickness and surface blocks. Each line ends in CRLF.
            return SB.ToString();
        }
    }
}
