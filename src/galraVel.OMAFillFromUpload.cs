/*
 * Turns an uploaded list of OMALine records into fields of a Job. OMAFillFromUpload walks the list
 * once with a single index. A TRCFMT, ZFMT, CRIBFMT, STHKFMT or SURFMT header line opens a block:
 * the lines right after it that carry the labels that header accepts are gathered, and the
 * header's semicolon-separated fields decide whether they go to j.Right or j.Left and, for
 * surfaces, set the grid. Lines with any other label go to FillJobFromOMA one at a time. After the
 * loop, for a two-sided job, tracer arrays filled for only one side are filled on the other
 * through ShapeFlipSideLeft.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.IO.Ports;

namespace galraVel
{
    public partial class galraVel
    {
        /// <summary>
        /// j is reassigned from FillJobFromOMA for each plain line, and that final j is what comes
        /// back. Line order matters: a data label such as R means tracer shape, crib data or
        /// surface thickness depending on which header came last, and an R line with no header
        /// before it goes to FillJobFromOMA like any plain line. A later block for the same side
        /// replaces what an earlier one set, except that the angle arrays are replaced only when
        /// the later block has angle lines.
        /// </summary>
        private Job OMAFillFromUpload(Job j, ArrayList omat)
        {
            // i is the one read position in omat: the plain-line branch moves it by one, and a
            // header block with a non-empty data string moves it past the header and past every
            // data line it takes.
            int i = 0;

            OMALine omal;
            string[] ss;
            ArrayList shaper, shapea;
            ArrayList zdata, zdataa;
            ArrayList cdata;
            ArrayList strd, stra, strt;
            ArrayList surz, surdx, surdy, surdxy;

            while (i < omat.Count)
            {
                omal = (OMALine)omat[i];
                if (omal.label == "TRCFMT")
                {
                    if (omal.datastring.Length > 0)
                    {
                        // The format string is stored before the field count is checked, so it is
                        // kept even when the block is later dropped for having fewer than five
                        // fields.
                        j.OMA.OMATracerFormat = omal.datastring;
                        // For example "1;400;E;R;F" gives five fields: ss[1] parses to 400, ss[3]
                        // "R" picks the right side and ss[4] "F" sets the source to Frame; ss[2]
                        // is not read here.
                        ss = omal.datastring.Split(';');
                        // New lists for every header, so a block never picks up lines gathered for
                        // an earlier one.
                        shaper = new ArrayList();
                        shapea = new ArrayList();
                        // Steps past the header so the first pass of the loop below looks at the
                        // first line after it.
                        i++;
                        // The first line with any other label ends the block without being
                        // consumed, because i only moves on a match. The outer loop then reads
                        // that line again, so a following header or plain line is still handled.
                        // A header on the last line has no line after it: omal stays the header,
                        // which no label below matches, and the block ends empty.
                        do
                        {
                            omal = i < omat.Count ? (OMALine)omat[i] : omal;
                            if (omal.label == "R")
                            {
                                // R and A lines may come in any mix; each list keeps the order in
                                // which its lines appeared.
                                shaper.Add(omal);
                                i++;
                            }
                            else if (omal.label == "A")
                            {
                                shapea.Add(omal);
                                i++;
                            }
                        }
                        while (i < omat.Count && (omal.label == "R" || omal.label == "A"));

                        // With fewer than five fields the gathered lines have already been
                        // consumed, so they are dropped and nothing on either side changes.
                        if (ss.Length >= 5)
                        {
                            // ss[3] chooses the side; any value other than R or L drops the block
                            // the same way.
                            if (ss[3] == "R")
                            {
                                // An ss[4] other than F, P or D leaves Source as it was, but the
                                // shape below is still set.
                                switch (ss[4])
                                {
                                    case "F":
                                        j.Right.Tracer.Source = TracerData.Sources.Frame;
                                        break;
                                    case "P":
                                        j.Right.Tracer.Source = TracerData.Sources.Pattern;
                                        break;
                                    case "D":
                                        j.Right.Tracer.Source = TracerData.Sources.Demo;
                                        break;
                                }
                                // Shape is set even when no R lines came, from whatever
                                // OMAGetShape gives for an empty list, while ShapeAngles is only
                                // replaced when A lines came. int.Parse throws on a non-integer
                                // second field, which ends the whole method before the mirroring
                                // at the end.
                                j.Right.Tracer.Shape = OMAGetShape(shaper, ss[0], int.Parse(ss[1]));
                                if (shapea.Count > 0)
                                {
                                    j.Right.Tracer.ShapeAngles = OMAGetShape(shapea, ss[0], int.Parse(ss[1]));
                                }
                            }
                            else if (ss[3] == "L")
                            {
                                switch (ss[4])
                                {
                                    case "F":
                                        j.Left.Tracer.Source = TracerData.Sources.Frame;
                                        break;
                                    case "P":
                                        j.Left.Tracer.Source = TracerData.Sources.Pattern;
                                        break;
                                    case "D":
                                        j.Left.Tracer.Source = TracerData.Sources.Demo;
                                        break;
                                }
                                j.Left.Tracer.Shape = OMAGetShape(shaper, ss[0], int.Parse(ss[1]));
                                if (shapea.Count > 0)
                                {
                                    j.Left.Tracer.ShapeAngles = OMAGetShape(shapea, ss[0], int.Parse(ss[1]));
                                }
                            }
                        }
                    }
                }
                else if (omal.label == "ZFMT")
                {
                    if (omal.datastring.Length > 0)
                    {
                        j.OMA.OMAZDataFormat = omal.datastring;
                        ss = omal.datastring.Split(';');
                        // Z lines go to ZData and ZA lines to ZDataAngles; any other label ends
                        // the block.
                        zdata = new ArrayList();
                        zdataa = new ArrayList();
                        i++;
                        do
                        {
                            omal = i < omat.Count ? (OMALine)omat[i] : omal;
                            if (omal.label == "Z")
                            {
                                zdata.Add(omal);
                                i++;
                            }
                            else if (omal.label == "ZA")
                            {
                                zdataa.Add(omal);
                                i++;
                            }
                        }
                        while (i < omat.Count && (omal.label == "Z" || omal.label == "ZA"));

                        // Same field layout as TRCFMT: ss[0], ss[1] and ss[3] are read, and ss[4]
                        // has to exist for the count check but is not used here.
                        if (ss.Length >= 5)
                        {
                            if (ss[3] == "R")
                            {
                                // ZData is always replaced for the chosen side; ZDataAngles only
                                // when ZA lines came.
                                j.Right.Tracer.ZData = OMAGetShape(zdata, ss[0], int.Parse(ss[1]));
                                if (zdataa.Count > 0)
                                {
                                    j.Right.Tracer.ZDataAngles = OMAGetShape(zdataa, ss[0], int.Parse(ss[1]));
                                }
                            }
                            else if (ss[3] == "L")
                            {
                                j.Left.Tracer.ZData = OMAGetShape(zdata, ss[0], int.Parse(ss[1]));
                                if (zdataa.Count > 0)
                                {
                                    j.Left.Tracer.ZDataAngles = OMAGetShape(zdataa, ss[0], int.Parse(ss[1]));
                                }
                            }
                        }
                    }
                }
                else if (omal.label == "CRIBFMT")
                {
                    if (omal.datastring.Length > 0)
                    {
                        j.OMA.OMACribFormat = omal.datastring;
                        ss = omal.datastring.Split(';');
                        // Only R lines belong to a crib block. With the lines CRIBFMT, R, R, A,
                        // the two R lines fill cdata, the A line ends the block and the outer loop
                        // then sends it to FillJobFromOMA.
                        cdata = new ArrayList();
                        i++;
                        do
                        {
                            omal = i < omat.Count ? (OMALine)omat[i] : omal;
                            if (omal.label == "R")
                            {
                                cdata.Add(omal);
                                i++;
                            }
                        }
                        while (i < omat.Count && (omal.label == "R"));

                        // Five fields are needed even though only ss[0], ss[1] and ss[3] are read.
                        if (ss.Length >= 5)
                        {
                            if (ss[3] == "R")
                            {
                                // CribData is replaced even when cdata is empty.
                                j.Right.Tracer.CribData = OMAGetShape(cdata, ss[0], int.Parse(ss[1]));
                            }
                            else if (ss[3] == "L")
                            {
                                j.Left.Tracer.CribData = OMAGetShape(cdata, ss[0], int.Parse(ss[1]));
                            }
                        }
                    }
                }
                else if (omal.label == "STHKFMT")
                {
                    if (omal.datastring.Length > 0)
                    {
                        j.OMA.OMASupportSurfaceThickFormats = omal.datastring;
                        ss = omal.datastring.Split(';');
                        // Three lists for the R, A and T lines, in any mix, of a thickness block.
                        strd = new ArrayList();
                        stra = new ArrayList();
                        strt = new ArrayList();
                        i++;
                        do
                        {
                            omal = i < omat.Count ? (OMALine)omat[i] : omal;
                            if (omal.label == "R")
                            {
                                strd.Add(omal);
                                i++;
                            }
                            else if (omal.label == "A")
                            {
                                stra.Add(omal);
                                i++;
                            }
                            else if (omal.label == "T")
                            {
                                strt.Add(omal);
                                i++;
                            }
                        }
                        while (i < omat.Count && (omal.label == "R" || omal.label == "A" || omal.label == "T"));
                        if (ss.Length >= 5)
                        {
                            if (ss[3] == "R")
                            {
                                // The R lines fill SurfaceThick and the T lines SurfaceThickness,
                                // as FillOMADownload writes them.
                                j.Right.Tracer.SurfaceThick = OMAGetShape(strd, ss[0], int.Parse(ss[1]));
                                j.Right.Tracer.SurfaceThickness = OMAGetShape(strt, ss[0], int.Parse(ss[1]));
                                // SurfaceThick and SurfaceThickness are replaced even when their
                                // lists are empty; the angles only when A lines came.
                                if (stra.Count > 0)
                                {
                                    j.Right.Tracer.SurfaceThickAngles = OMAGetShape(stra, ss[0], int.Parse(ss[1]));
                                }
                            }
                            else if (ss[3] == "L")
                            {
                                j.Left.Tracer.SurfaceThick = OMAGetShape(strd, ss[0], int.Parse(ss[1]));
                                j.Left.Tracer.SurfaceThickness = OMAGetShape(strt, ss[0], int.Parse(ss[1]));
                                if (stra.Count > 0)
                                {
                                    j.Left.Tracer.SurfaceThickAngles = OMAGetShape(stra, ss[0], int.Parse(ss[1]));
                                }
                            }
                        }
                    }
                }
                else if (omal.label == "SURFMT")
                {
                    if (omal.datastring.Length > 0)
                    {
                        // Unlike the other headers, the SURFMT data string itself is not stored on
                        // j.OMA.
                        ss = omal.datastring.Split(';');
                        surz = new ArrayList();  //height matrix
                        surdx = new ArrayList();  //dz/dx derivatives
                        surdy = new ArrayList();  //dz/dy derivatives
                        surdxy = new ArrayList();  //dz/dxy derivatives

                        i++;
                        // These are separate ifs rather than else-ifs, but after a match omal
                        // keeps its label, so at most one of them matches on each pass.
                        do
                        {
                            omal = i < omat.Count ? (OMALine)omat[i] : omal;
                            if (omal.label == "ZZ")
                            {
                                surz.Add(omal);
                                i++;
                            }
                            if (omal.label == "DZY")
                            {
                                surdy.Add(omal);
                                i++;

                            }
                            if (omal.label == "DZX")
                            {
                                surdx.Add(omal);
                                i++;
                            }
                            if (omal.label == "DZXY")
                            {
                                surdxy.Add(omal);
                                i++;
                            }
                        }
                        while (i < omat.Count && (omal.label == "ZZ" || omal.label == "DZX" || omal.label == "DZY" || omal.label == "DZXY"));

                        // Seven fields are needed: ss[1] side, ss[2] B or F for the surface side,
                        // ss[3] and ss[4] point counts, ss[5] and ss[6] grid widths. For
                        // "X;R;B;3;2;0.5;0.5" the right surface becomes Back with 3 by 2 points
                        // and 0.5 mm spacing.
                        if (ss.Length >= 7)
                        {
                            if (ss[1] == "R")
                            {
                                // Any ss[2] other than B or F leaves SurfaceSide unchanged.
                                if (ss[2] == "B")
                                {
                                    j.Right.Surface.SurfaceSide = SurfaceData.SurfaceSides.Back;
                                }
                                else if (ss[2] == "F")
                                {
                                    j.Right.Surface.SurfaceSide = SurfaceData.SurfaceSides.Front;
                                }

                                j.Right.Surface.HorizontalPoints = int.Parse(ss[3]);
                                j.Right.Surface.VerticalPoints = int.Parse(ss[4]);
                                // decimal.Parse follows the current culture, so the decimal
                                // separator in the upload has to match it; a failed parse throws
                                // and skips everything after it, including the mirroring at the
                                // end.
                                j.Right.Surface.HorizontalGridWidthInMM = decimal.Parse(ss[5]);
                                j.Right.Surface.VerticalGridWidthInMM = decimal.Parse(ss[6]);
                                // The array length is the number of ZZ lines, not a value derived
                                // from HorizontalPoints or VerticalPoints, which are stored as
                                // given.
                                j.Right.Surface.HeightMatrix = new HeightData[surz.Count];
                                for (int n = 0; n < surz.Count; n++)
                                {
                                    j.Right.Surface.HeightMatrix[n] = new HeightData();
                                    if (surz[n] != null)
                                    {
                                        // Each HeightData row takes the whole data string of one
                                        // ZZ line, in upload order.
                                        j.Right.Surface.HeightMatrix[n].Row = ((OMALine)surz[n]).datastring;
                                    }
                                    else
                                    {
                                        j.Right.Surface.HeightMatrix[n].Row = "0";
                                    }
                                }

                                // Each derivative list is passed whole, even when empty.
                                j.Right.Surface.DZX = GetSurfaceData(surdx);
                                j.Right.Surface.DZY = GetSurfaceData(surdy);
                                j.Right.Surface.DZXY = GetSurfaceData(surdxy);
                            }
                            else if (ss[1] == "L")
                            {
                                if (ss[2] == "B")
                                {
                                    j.Left.Surface.SurfaceSide = SurfaceData.SurfaceSides.Back;
                                }
                                else if (ss[2] == "F")
                                {
                                    j.Left.Surface.SurfaceSide = SurfaceData.SurfaceSides.Front;
                                }

                                j.Left.Surface.HorizontalPoints = int.Parse(ss[3]);
                                j.Left.Surface.VerticalPoints = int.Parse(ss[4]);
                                j.Left.Surface.HorizontalGridWidthInMM = decimal.Parse(ss[5]);
                                j.Left.Surface.VerticalGridWidthInMM = decimal.Parse(ss[6]);
                                // Left side mirrors the right-side steps above.
                                j.Left.Surface.HeightMatrix = new HeightData[surz.Count];
                                for (int n = 0; n < surz.Count; n++)
                                {
                                    j.Left.Surface.HeightMatrix[n] = new HeightData();
                                    if (surz[n] != null)
                                    {
                                        j.Left.Surface.HeightMatrix[n].Row = ((OMALine)surz[n]).datastring;
                                    }
                                }

                                j.Left.Surface.DZX = GetSurfaceData(surdx);
                                j.Left.Surface.DZY = GetSurfaceData(surdy);
                                j.Left.Surface.DZXY = GetSurfaceData(surdxy);
                            }
                        }
                    }
                }
                else
                {
                    // Reached by every label that is not one of the five headers, including data
                    // labels such as R or Z that appear without a header before them.
                    j = FillJobFromOMA(j, omal);
                    i++;
                }
            }

            // Mirroring runs only after every line is read, so it sees the final values from all
            // blocks whatever their order. For each array, only one direction of a pair can fire:
            // once the left side is filled from the right, the next check finds the right side
            // non-empty and does nothing. If both sides are empty or both are filled, neither
            // changes.
            if (j.JobSide == Job.JobSides.Both && j.Right.Tracer.Shape.Length > 0 && j.Left.Tracer.Shape.Length == 0)
            {
                j.Left.Tracer.Shape = ShapeFlipSideLeft(j.Right.Tracer.Shape);
            }

            if (j.JobSide == Job.JobSides.Both && j.Left.Tracer.Shape.Length > 0 && j.Right.Tracer.Shape.Length == 0)
            {
                j.Right.Tracer.Shape = ShapeFlipSideLeft(j.Left.Tracer.Shape);
            }

            // The angle arrays are mirrored separately from the shapes, so a side can receive
            // mirrored angles even when its own shape came from the upload.
            if (j.JobSide == Job.JobSides.Both && j.Right.Tracer.ShapeAngles.Length > 0 && j.Left.Tracer.ShapeAngles.Length == 0)
            {
                j.Left.Tracer.ShapeAngles = ShapeFlipSideLeft(j.Right.Tracer.ShapeAngles);
            }

            if (j.JobSide == Job.JobSides.Both && j.Left.Tracer.ShapeAngles.Length > 0 && j.Right.Tracer.ShapeAngles.Length == 0)
            {
                j.Right.Tracer.ShapeAngles = ShapeFlipSideLeft(j.Left.Tracer.ShapeAngles);
            }

            // Z data and its angles follow the same rule; the surface grid, height matrix and
            // derivatives are never mirrored.
            if (j.JobSide == Job.JobSides.Both && j.Right.Tracer.ZData.Length > 0 && j.Left.Tracer.ZData.Length == 0)
            {
                j.Left.Tracer.ZData = ShapeFlipSideLeft(j.Right.Tracer.ZData);
            }

            if (j.JobSide == Job.JobSides.Both && j.Left.Tracer.ZData.Length > 0 && j.Right.Tracer.ZData.Length == 0)
            {
                j.Right.Tracer.ZData = ShapeFlipSideLeft(j.Left.Tracer.ZData);
            }

            if (j.JobSide == Job.JobSides.Both && j.Right.Tracer.ZDataAngles.Length > 0 && j.Left.Tracer.ZDataAngles.Length == 0)
            {
                j.Left.Tracer.ZDataAngles = ShapeFlipSideLeft(j.Right.Tracer.ZDataAngles);
            }

            if (j.JobSide == Job.JobSides.Both && j.Left.Tracer.ZDataAngles.Length > 0 && j.Right.Tracer.ZDataAngles.Length == 0)
            {
                j.Right.Tracer.ZDataAngles = ShapeFlipSideLeft(j.Left.Tracer.ZDataAngles);
            }

            // Crib data is mirrored the same way, through the same ShapeFlipSideLeft call in both
            // directions.
            if (j.JobSide == Job.JobSides.Both && j.Right.Tracer.CribData.Length > 0 && j.Left.Tracer.CribData.Length == 0)
            {
                j.Left.Tracer.CribData = ShapeFlipSideLeft(j.Right.Tracer.CribData);
            }

            if (j.JobSide == Job.JobSides.Both && j.Left.Tracer.CribData.Length > 0 && j.Right.Tracer.CribData.Length == 0)
            {
                j.Right.Tracer.CribData = ShapeFlipSideLeft(j.Left.Tracer.CribData);
            }

            // SurfaceThick, SurfaceThickness and SurfaceThickAngles are each checked on their own,
            // so a side can end with some of them uploaded and others mirrored.
            if (j.JobSide == Job.JobSides.Both && j.Right.Tracer.SurfaceThick.Length > 0 && j.Left.Tracer.SurfaceThick.Length == 0)
            {
                j.Left.Tracer.SurfaceThick = ShapeFlipSideLeft(j.Right.Tracer.SurfaceThick);
            }

            if (j.JobSide == Job.JobSides.Both && j.Left.Tracer.SurfaceThick.Length > 0 && j.Right.Tracer.SurfaceThick.Length == 0)
            {
                j.Right.Tracer.SurfaceThick = ShapeFlipSideLeft(j.Left.Tracer.SurfaceThick);
            }

            if (j.JobSide == Job.JobSides.Both && j.Right.Tracer.SurfaceThickness.Length > 0 && j.Left.Tracer.SurfaceThickness.Length == 0)
            {
                j.Left.Tracer.SurfaceThickness = ShapeFlipSideLeft(j.Right.Tracer.SurfaceThickness);
            }

            if (j.JobSide == Job.JobSides.Both && j.Left.Tracer.SurfaceThickness.Length > 0 && j.Right.Tracer.SurfaceThickness.Length == 0)
            {
                j.Right.Tracer.SurfaceThickness = ShapeFlipSideLeft(j.Left.Tracer.SurfaceThickness);
            }

            if (j.JobSide == Job.JobSides.Both && j.Right.Tracer.SurfaceThickAngles.Length > 0 && j.Left.Tracer.SurfaceThickAngles.Length == 0)
            {
                j.Left.Tracer.SurfaceThickAngles = ShapeFlipSideLeft(j.Right.Tracer.SurfaceThickAngles);
            }

            if (j.JobSide == Job.JobSides.Both && j.Left.Tracer.SurfaceThickAngles.Length > 0 && j.Right.Tracer.SurfaceThickAngles.Length == 0)
            {
                j.Right.Tracer.SurfaceThickAngles = ShapeFlipSideLeft(j.Left.Tracer.SurfaceThickAngles);
            }

            // The same j that FillJobFromOMA last returned, now with all blocks and mirrored
            // arrays applied.
            return j;
        }
    }
}
