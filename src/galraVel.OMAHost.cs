/*
 * Rebuilds the bytes that arrive on a channel into framed packets and answers each packet.
 * Per-channel state sits at index Channel + 1 of HostPacket, HostPacketPos and HostGotResponse, so
 * one packet can span several calls. Lone ACK or NAK bytes record the peer's reply to an earlier
 * send. Bytes between the start and end markers are gathered with line ends folded and quotes
 * dropped. At the end marker, OMAGetLines splits the packet. A request is answered through
 * OMASendPacket, with job data from the needJobHandler callback. An answer carrying a job is
 * filled into a Job and handed to GotJob on its own thread.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Microsoft.Win32.SafeHandles;

namespace galraVel
{
    public partial class galraVel
    {
        /// <summary>
        /// Reads buffer one byte at a time and returns nothing; every effect goes through the
        /// shared per-channel slots, PortWrite, OMASendPacket and WriteLog. Channel is offset by
        /// one for indexing, so Channel -1 uses slot 0. The caller's buffer may be changed, because
        /// a lone '\n' is rewritten to '\r' in place.
        /// </summary>
        private void HostProcessOMABuffer(int Channel, byte[] buffer)
        {
            // These bytes frame the stream: 28 opens a packet, 29 closes it, 6 and 21 are the
            // peer's positive and negative replies, and 30 is the separator that the tail scan
            // below looks for.
            byte OMA_MESSAGE = 28;
            byte OMA_HOST_END = 29;
            byte OMA_ACK = 6;
            byte OMA_NAK = 21;
            byte OMA_RS = 30;
            int ipos;
            byte[] tbuffer;
            // Each byte is classified on its own, so one buffer can hold the tail of one packet, a
            // whole packet and the start of the next. Whatever is still unfinished stays in
            // HostPacket for the next call.
            for (int i = 0; i < buffer.Length; i++)
            {
                // An ACK or NAK byte counts as a reply wherever it appears, and it also resets the
                // gathered length to zero, so a 6 or 21 byte inside packet data restarts
                // gathering.
                if (buffer[i] == OMA_ACK)
                {
                    HostGotResponse[Channel + 1] = omapacketgotresponses.Ack;
                    HostPacketPos[Channel + 1] = 0;
                }
                else if (buffer[i] == OMA_NAK)
                {
                    HostGotResponse[Channel + 1] = omapacketgotresponses.Nak;
                    HostPacketPos[Channel + 1] = 0;
                }
                else if (buffer[i] == OMA_MESSAGE)
                {
                    // A start byte begins a fresh packet by resetting only the position; the
                    // per-channel array is reused, and bytes left from an unfinished packet are
                    // overwritten.
                    HostPacketPos[Channel + 1] = 0;
                }
                else if (buffer[i] == OMA_HOST_END)
                {
                    // ipos is the number of bytes stored for this packet; the tail scan below may
                    // shrink it before the packet is parsed.
                    ipos = (int)HostPacketPos[Channel + 1];
                    tbuffer = (byte[])HostPacket[Channel + 1];
                    // Only the second half of the stored bytes is scanned, starting at ipos / 2,
                    // so an RS in the first half never ends the packet. A match sets ipos to the
                    // RS index minus one, which also shortens the loop. Example: with 20 bytes
                    // stored, an RS at 17 and 'C' at 18, ipos becomes 16. Bytes 16 and up are then
                    // left out, and the loop stops because 18 is past 16.
                    if (tbuffer.Length > 3)
                        for (int i1 = (ipos / 2); i1 < ipos; i1++)
                        {
                            // The closing GS is not stored, so a RS in the last stored byte ends the packet too.
                            if (tbuffer[i1] == OMA_RS)
                                if (i1 + 1 == ipos || tbuffer[i1 + 1] == 'C' || tbuffer[i1 + 1] == OMA_HOST_END || tbuffer[i1 + 1] == 13)
                                    ipos = i1 - 1;
                        }

                    // A packet of four bytes or fewer after trimming is ignored: it gets no ACK
                    // and no answer, and the position is still reset below.
                    if (ipos > 4)
                    {
                        #region OMA request incomming

                        // OMAGetLines reads only the first ipos bytes. The first line's label and
                        // datastring decide everything that follows, so a packet whose first line
                        // is neither REQ nor ANS is dropped without any reply.
                        ArrayList lines = OMAGetLines(tbuffer, ipos);
                        // A REQ packet is acknowledged before it is handled, so the ACK goes out
                        // even when the request is then refused or gets no answer.
                        if (lines.Count > 0 && ((OMALine)lines[0]).label == "REQ")
                        {
                            PortWrite(Channel, OMA_ACK); // Acknowledge receipt of packet.
                            switch (((OMALine)lines[0]).datastring)
                            {
                                // An INI request gets a fixed OK answer that carries no device
                                // details.
                                case "INI":
                                    WriteLog("Request for OMA init packet");
                                    OMASendPacket(Channel, "ANS=INI\r\nSTATUS=0;\"OK\"\r\n");
                                    break;
                                // A CON request names an IP and PORT for this host to connect to
                                // over TCP.
                                case "CON":
                                    #region OMA3 Con Req

                                    // Slot 0 (Channel -1) never opens a connection; the ACK has
                                    // already gone out and no answer packet follows.
                                    if (Channel == -1)
                                        break;
                                    // IP and PORT lines may appear anywhere in the packet, and a
                                    // later line with the same label overrides an earlier one. The
                                    // connection is opened only when both values are non-empty.
                                    string sport = "";
                                    string sip = "";
                                    for (int i1 = 0; i1 < lines.Count; i1++)
                                    {
                                        OMALine ol = (OMALine)lines[i1];
                                        if (ol.label == "IP")
                                            sip = ol.datastring;
                                        else if (ol.label == "PORT")
                                            sport = ol.datastring;
                                    }
                                    if (sip.Length > 0 && sport.Length > 0)
                                    {
                                        byte[] sbuffer = new byte[1024];
                                        // The new socket and its 1024-byte buffer are added to
                                        // HostNetworkSockets and HostNetworkBuffers one after the
                                        // other. The int returned by the socket list's Add is what
                                        // HostNetworkWaitForData receives.
                                        Socket mysocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                                        int isocket = HostNetworkSockets.Add(mysocket);
                                        HostNetworkBuffers.Add(sbuffer);
                                        // IPAddress.Parse and Convert.ToInt32 throw on text that
                                        // is not an address or a number, and Connect blocks until
                                        // it succeeds or throws. A bad IP or PORT value therefore
                                        // raises an exception out of this method.
                                        IPEndPoint endpoint = new IPEndPoint(System.Net.IPAddress.Parse(sip), Convert.ToInt32(sport));
                                        mysocket.Connect(endpoint);
                                        // OMAAddBuffers runs only after the connect has returned,
                                        // and before the wait for data begins.
                                        OMAAddBuffers();
                                        HostNetworkWaitForData(isocket);
                                    }

                                    #endregion
                                    break;

                                default:
                                    #region OMA Data request, ensure device is initialized

                                    // Any other request word is taken as a device id. It must
                                    // already be in OMADEF, and the device type stored in OMADEV
                                    // picks the kind of request.
                                    string dev = ((OMALine)lines[0]).datastring;
                                    if (OMADEF.ContainsKey(dev))
                                    {
                                        // If OMADEV holds null for the device, or its type matches
                                        // none of the cases, the device gets nothing beyond the
                                        // ACK.
                                        if (OMADEV[dev] != null)
                                        {
                                            switch (OMADEV[dev].ToString())
                                            {
                                                // INS, UPL and TRC devices share one path: the
                                                // device offers its formats, and the host chooses
                                                // one of each kind.
                                                case "INS":
                                                case "UPL":
                                                case "TRC":
                                                    #region Tracer or Inspector upload

                                                    // Upload request: the host picks one format of each
                                                    // kind from the device's offers, stores the picks
                                                    // and echoes them in its answer.
                                                    String djobid = "", dsthkfmt = "", dtrcfmt = "", dzfmt = "", dcribfmt = "", cdrlfmt="";
                                                    ArrayList isthkfmt = new ArrayList();
                                                    ArrayList itrcfmt = new ArrayList();
                                                    ArrayList izfmt = new ArrayList();
                                                    ArrayList icribfmt = new ArrayList();
                                                    ArrayList drlfmt_available = new ArrayList();
                                                    // Format lines may repeat. Every STHKFMT, TRCFMT,
                                                    // ZFMT or CRIBFMT value whose first character
                                                    // OMASupportMode accepts is kept as a candidate,
                                                    // while a DRLFMT value only needs to be non-empty.
                                                    for (int i1 = 0; i1 < lines.Count; i1++)
                                                    {
                                                        OMALine ol = (OMALine)lines[i1];
                                                        if (ol.label == "JOB")
                                                            djobid = ol.datastring;
                                                        else if (ol.label == "STHKFMT")
                                                        {
                                                            // The length check comes first, so an empty value is
                                                            // skipped before its first character is read.
                                                            if (ol.datastring.Length > 0 && OMASupportMode(ol.datastring[0])) isthkfmt.Add(ol.datastring);
                                                        }
                                                        else if (ol.label == "TRCFMT")
                                                        {
                                                            if (ol.datastring.Length > 0 && OMASupportMode(ol.datastring[0])) itrcfmt.Add(ol.datastring);
                                                        }
                                                        else if (ol.label == "ZFMT")
                                                        {
                                                            if (ol.datastring.Length > 0 && OMASupportMode(ol.datastring[0])) izfmt.Add(ol.datastring);
                                                        }
                                                        else if (ol.label == "CRIBFMT")
                                                        {
                                                            if (ol.datastring.Length > 0 && OMASupportMode(ol.datastring[0])) icribfmt.Add(ol.datastring);
                                                        }
                                                        else if (ol.label == "DRLFMT" && ol.datastring.Length > 0) drlfmt_available.Add(ol.datastring);
                                                    }
                                                    // Picks the STHKFMT candidate with the largest
                                                    // number in field 3 of its ';'-separated text, and a
                                                    // tie keeps the earlier one. Example: candidates
                                                    // with 2 and then 5 in field 3 leave the second. The
                                                    // first candidate is taken without parsing. A later
                                                    // one with fewer than four fields, or a non-numeric
                                                    // field 3, makes the index or int.Parse throw.
                                                    for (int i1 = 0; i1 < isthkfmt.Count; i1++)
                                                    {
                                                        if (isthkfmt[i1] != null)
                                                        {
                                                            string n = isthkfmt[i1].ToString();
                                                            if (dsthkfmt.Length == 0) dsthkfmt = "STHKFMT=" + n + "\r\n";
                                                            else
                                                            {
                                                                // The kept value still has its "STHKFMT=" prefix and
                                                                // trailing "\r\n". The prefix only affects field 0,
                                                                // and int.Parse allows the trailing white space when
                                                                // field 3 is the last field, so both sides compare
                                                                // the same field.
                                                                string[] curr = dsthkfmt.Split(';');
                                                                string[] loop = n.Split(';');

                                                                if (int.Parse(loop[3]) > int.Parse(curr[3])) dsthkfmt = "STHKFMT=" + n + "\r\n";
                                                            }

                                                        }
                                                    }
                                                    // The choice is stored under the current upload id,
                                                    // not the device id, with its label and line end
                                                    // stripped.
                                                    if (dsthkfmt.Length > 0)
                                                    {
                                                        WriteLog("Using " + dsthkfmt);
                                                        SurfaceThicknessFormats.Add(currentid.ToString(), dsthkfmt.Replace("STHKFMT=", "").Replace("\r\n", ""));
                                                    }
                                                    // TRCFMT uses the same choice on field 1 instead:
                                                    // candidates with 3 and then 7 in field 1 leave the
                                                    // one with 7, and a tie keeps the first.
                                                    for (int i1 = 0; i1 < itrcfmt.Count; i1++)
                                                    {
                                                        if (itrcfmt[i1] != null)
                                                        {
                                                            string n = itrcfmt[i1].ToString();
                                                            if (dtrcfmt.Length == 0) dtrcfmt = "TRCFMT=" + n + "\r\n";
                                                            else
                                                            {
                                                                string[] curr = dtrcfmt.Split(';');
                                                                string[] loop = n.Split(';');

                                                                if (int.Parse(loop[1]) > int.Parse(curr[1])) dtrcfmt = "TRCFMT=" + n + "\r\n";
                                                            }

                                                        }
                                                    }
                                                    if (dtrcfmt.Length > 0)
                                                    {
                                                        WriteLog("Using " + dtrcfmt);
                                                        OMATRCFMT.Add(currentid.ToString(), dtrcfmt.Replace("TRCFMT=", "").Replace("\r\n", ""));
                                                    }
                                                    // ZFMT is chosen like TRCFMT, by the largest field
                                                    // 1, and the result is stored bare under the upload
                                                    // id.
                                                    for (int i1 = 0; i1 < izfmt.Count; i1++)
                                                    {
                                                        if (izfmt[i1] != null)
                                                        {
                                                            string n = izfmt[i1].ToString();
                                                            if (dzfmt.Length == 0) dzfmt = "ZFMT=" + n + "\r\n";
                                                            else
                                                            {
                                                                string[] curr = dzfmt.Split(';');
                                                                string[] loop = n.Split(';');

                                                                if (int.Parse(loop[1]) > int.Parse(curr[1])) dzfmt = "ZFMT=" + n + "\r\n";
                                                            }

                                                        }
                                                    }
                                                    if (dzfmt.Length > 0)
                                                    {
                                                        WriteLog("Using " + dzfmt);
                                                        ZDataFormats.Add(currentid.ToString(), dzfmt.Replace("ZFMT=", "").Replace("\r\n", ""));
                                                    }
                                                    // CRIBFMT is also chosen by the largest field 1,
                                                    // with the earlier candidate kept on a tie.
                                                    for (int i1 = 0; i1 < icribfmt.Count; i1++)
                                                    {
                                                        if (icribfmt[i1] != null)
                                                        {
                                                            string n = icribfmt[i1].ToString();
                                                            if (dcribfmt.Length == 0) dcribfmt = "CRIBFMT=" + n + "\r\n";
                                                            else
                                                            {
                                                                string[] curr = dcribfmt.Split(';');
                                                                string[] loop = n.Split(';');

                                                                if (int.Parse(loop[1]) > int.Parse(curr[1])) dcribfmt = "CRIBFMT=" + n + "\r\n";
                                                            }

                                                        }
                                                    }
                                                    if (dcribfmt.Length > 0)
                                                    {
                                                        WriteLog("Using " + dcribfmt);
                                                        OMACRIBFMT.Add(currentid.ToString(), dcribfmt.Replace("CRIBFMT=", "").Replace("\r\n", ""));
                                                    }
                                                    // The first non-empty drill candidate is used unless
                                                    // some candidate is exactly "E", which then wins
                                                    // wherever it appears. Example: "A", "E", "B" gives
                                                    // "E", while "A", "B" gives "A".
                                                    for (int i1 = 0; i1 < drlfmt_available.Count; i1++)
                                                    {
                                                        if (drlfmt_available[i1] != null)
                                                        {
                                                            string n = drlfmt_available[i1].ToString();
                                                            if (cdrlfmt.Length == 0) cdrlfmt = "DRLFMT=" + n + "\r\n";
                                                            else if (n == "E") cdrlfmt = "DRLFMT=" + n + "\r\n";
                                                        }

                                                    }
                                                    if (cdrlfmt.Length > 0)
                                                    {
                                                        WriteLog("Using " + cdrlfmt);
                                                        DrillFormats.Add(currentid.ToString(), cdrlfmt.Replace("DRLFMT=", "").Replace("\r\n", ""));
                                                    }
                                                    WriteLog("Request to upload job " + djobid);
                                                    // The answer adds the chosen lines in the order
                                                    // TRCFMT, ZFMT, CRIBFMT, STHKFMT, DRLFMT. A kind
                                                    // with no usable candidate adds no line, and the JOB
                                                    // line is sent even when it is empty.
                                                    OMASendPacket(Channel, "ANS=" + dev + "\r\nJOB="+djobid+"\r\nSTATUS=0;\"OK\"\r\n" + dtrcfmt + dzfmt + dcribfmt + dsthkfmt + cdrlfmt);

                                                    // currentid moves on after every upload answer, so
                                                    // each upload's picks go under a new key in the
                                                    // format tables.
                                                    currentid++;
                                                    #endregion
                                                    break;
                                                // Job request: formats are chosen by the same rules
                                                // as for an upload, but these picks are not stored.
                                                // They fill the job only where nothing is stored for
                                                // the device.
                                                case "PTG":
                                                case "EDG":
                                                case "FBK":
                                                case "SBK":
                                                case "GEN":
                                                case "AGN":
                                                case "COA":
                                                case "FSG":
                                                case "LMD":
                                                case "DNL":
                                                    #region Standard job request

                                                    String fjobid = "", fsthkfmt = "", ftrcfmt="", fzfmt="", fcribfmt = "", fdrlfmt = "";
                                                    ArrayList fisthkfmt = new ArrayList();
                                                    ArrayList fitrcfmt = new ArrayList();
                                                    ArrayList fizfmt = new ArrayList();
                                                    ArrayList ficribfmt = new ArrayList();
                                                    ArrayList fidrlfmt = new ArrayList();
                                                    for (int i1 = 0; i1 < lines.Count; i1++)
                                                    {
                                                        OMALine ol = (OMALine)lines[i1];
                                                        if (ol.label == "JOB")
                                                            fjobid = ol.datastring;
                                                        else if (ol.label == "STHKFMT")
                                                        {
                                                            if (ol.datastring.Length > 0 && OMASupportMode(ol.datastring[0])) fisthkfmt.Add(ol.datastring);
                                                        }
                                                        else if (ol.label == "TRCFMT")
                                                        {
                                                            if (ol.datastring.Length > 0 && OMASupportMode(ol.datastring[0])) fitrcfmt.Add(ol.datastring);
                                                        }
                                                        else if (ol.label == "ZFMT")
                                                        {
                                                            if (ol.datastring.Length > 0 && OMASupportMode(ol.datastring[0])) fizfmt.Add(ol.datastring);
                                                        }
                                                        else if (ol.label == "CRIBFMT")
                                                        {
                                                            if (ol.datastring.Length > 0 && OMASupportMode(ol.datastring[0])) ficribfmt.Add(ol.datastring);
                                                        }
                                                        else if (ol.label == "DRLFMT" && ol.datastring.Length > 0) fidrlfmt.Add(ol.datastring);
                                                    }
                                                    // Same selection as for uploads: largest field 3 for
                                                    // STHKFMT, largest field 1 for TRCFMT, ZFMT and
                                                    // CRIBFMT, and "E" preferred for DRLFMT.
                                                    for (int i1 = 0; i1 < fisthkfmt.Count; i1++)
                                                    {
                                                        if (fisthkfmt[i1] != null)
                                                        {
                                                            string n = fisthkfmt[i1].ToString();
                                                            if (fsthkfmt.Length == 0) fsthkfmt = "STHKFMT=" + n + "\r\n";
                                                            else
                                                            {
                                                                string[] curr = fsthkfmt.Split(';');
                                                                string[] loop = n.Split(';');
                                                                if (int.Parse(loop[3]) > int.Parse(curr[3])) fsthkfmt = "STHKFMT=" + n + "\r\n";
                                                            }
                                                        }
                                                    }
                                                    for (int i1 = 0; i1 < fitrcfmt.Count; i1++)
                                                    {
                                                        if (fitrcfmt[i1] != null)
                                                        {
                                                            string n = fitrcfmt[i1].ToString();
                                                            if (ftrcfmt.Length == 0) ftrcfmt = "TRCFMT=" + n + "\r\n";
                                                            else
                                                            {
                                                                string[] curr = ftrcfmt.Split(';');
                                                                string[] loop = n.Split(';');
                                                                if (int.Parse(loop[1]) > int.Parse(curr[1])) ftrcfmt = "TRCFMT=" + n + "\r\n";
                                                            }
                                                        }
                                                    }
                                                    for (int i1 = 0; i1 < fizfmt.Count; i1++)
                                                    {
                                                        if (fizfmt[i1] != null)
                                                        {
                                                            string n = fizfmt[i1].ToString();
                                                            if (fzfmt.Length == 0) fzfmt = "ZFMT=" + n + "\r\n";
                                                            else
                                                            {
                                                                string[] curr = fzfmt.Split(';');
                                                                string[] loop = n.Split(';');
                                                                if (int.Parse(loop[1]) > int.Parse(curr[1])) fzfmt = "ZFMT=" + n + "\r\n";
                                                            }
                                                        }
                                                    }
                                                    for (int i1 = 0; i1 < ficribfmt.Count; i1++)
                                                    {
                                                        if (ficribfmt[i1] != null)
                                                        {
                                                            string n = ficribfmt[i1].ToString();
                                                            if (fcribfmt.Length == 0) fcribfmt = "CRIBFMT=" + n + "\r\n";
                                                            else
                                                            {
                                                                string[] curr = fcribfmt.Split(';');
                                                                string[] loop = n.Split(';');
                                                                if (int.Parse(loop[1]) > int.Parse(curr[1])) fcribfmt = "CRIBFMT=" + n + "\r\n";
                                                            }
                                                        }
                                                    }
                                                    for (int i1 = 0; i1 < fidrlfmt.Count; i1++)
                                                    {
                                                        if (fidrlfmt[i1] != null)
                                                        {
                                                            string n = fidrlfmt[i1].ToString();
                                                            if (fdrlfmt.Length == 0) fdrlfmt = "DRLFMT=" + n + "\r\n";
                                                            else if (n == "E") fdrlfmt = "DRLFMT=" + n + "\r\n";
                                                        }
                                                    }
                                                    // A request with an empty or missing JOB line gets
                                                    // status 6. If there is a job id but no handler is
                                                    // registered, the device gets only the ACK.
                                                    if (fjobid.Length > 0)
                                                    {
                                                        WriteLog("Requesting job " + fjobid);
                                                        // Read once, as another thread may remove the last handler.
                                                        OnHostEventNeedHandler handler = needJobHandler;
                                                        if (handler != null)
                                                        {
                                                            // The job handed to the handler carries the job
                                                            // number and what is known of the device, including
                                                            // the formats it supports.
                                                            Job j = new Job();
                                                            j.JobNumber = fjobid;
                                                            j.OMA.OMADeviceID = dev;
                                                            j.OMA.OMAHostID = "galraVel";
                                                            // Each device detail is copied only when its table
                                                            // holds a non-null entry for dev; otherwise the Job
                                                            // keeps the value it was created with.
                                                            if (OMAD.ContainsKey(dev) && OMAD[dev] != null)
                                                                j.OMA.OMAFields = OMAD[dev].ToString();
                                                            if (OMADEV.ContainsKey(dev) && OMADEV[dev] != null)
                                                                j.OMA.OMADeviceType = OMADEV[dev].ToString();
                                                            if (OMAVER.ContainsKey(dev) && OMAVER[dev] != null)
                                                                j.OMA.OMAVersion = OMAVER[dev].ToString();
                                                            if (OMAVENDOR.ContainsKey(dev) && OMAVENDOR[dev] != null)
                                                                j.OMA.OMAVendor = OMAVENDOR[dev].ToString();
                                                            if (OMAMODEL.ContainsKey(dev) && OMAMODEL[dev] != null)
                                                                j.OMA.OMAModel = OMAMODEL[dev].ToString();
                                                            if (OMAMODELNAME.ContainsKey(dev) && OMAMODELNAME[dev] != null)
                                                                j.OMA.OMAModelName = OMAMODELNAME[dev].ToString();
                                                            if (OMASERIALNUMBER.ContainsKey(dev) && OMASERIALNUMBER[dev] != null)
                                                                j.OMA.OMASerialNumber = OMASERIALNUMBER[dev].ToString();
                                                            if (OMAMACHINEID.ContainsKey(dev) && OMAMACHINEID[dev] != null)
                                                                j.OMA.OMAMachineID = OMAMACHINEID[dev].ToString();
                                                            // Each format field prefers a value stored in its
                                                            // table under dev. It falls back to the line chosen
                                                            // in this request, which still carries its label and
                                                            // "\r\n", such as "TRCFMT=...\r\n", while stored
                                                            // values are bare.
                                                            if (SurfaceThicknessFormats.ContainsKey(dev) && SurfaceThicknessFormats[dev] != null)
                                                                j.OMA.OMASupportSurfaceThickFormats = SurfaceThicknessFormats[dev].ToString();
                                                            else
                                                                j.OMA.OMASupportSurfaceThickFormats = fsthkfmt;
                                                            if (OMATRCFMT.ContainsKey(dev) && OMATRCFMT[dev] != null)
                                                                j.OMA.OMATracerFormat = OMATRCFMT[dev].ToString();
                                                            else
                                                                j.OMA.OMATracerFormat = ftrcfmt;
                                                            if (ZDataFormats.ContainsKey(dev) && ZDataFormats[dev] != null)
                                                                j.OMA.OMAZDataFormat = ZDataFormats[dev].ToString();
                                                            else
                                                                j.OMA.OMAZDataFormat = fzfmt;
                                                            if (OMACRIBFMT.ContainsKey(dev) && OMACRIBFMT[dev] != null)
                                                                j.OMA.OMACribFormat = OMACRIBFMT[dev].ToString();
                                                            else
                                                                j.OMA.OMACribFormat = fcribfmt;
                                                            if (DrillFormats.ContainsKey(dev) && DrillFormats[dev] != null)
                                                                j.OMA.OMADrlFormat = DrillFormats[dev].ToString();
                                                            else
                                                                j.OMA.OMADrlFormat = fdrlfmt;
                                                            // The handler returns the Job to answer with, and
                                                            // everything below reads that returned object rather
                                                            // than the one built above.
                                                            j = handler(this, new OnHostEventArgs(fjobid, j));
                                                            // DO names the side to send: "L" or "R" for a
                                                            // one-sided job, and "B" for anything else.
                                                            string sides = "B";
                                                            if (j.JobSide == Job.JobSides.Left)
                                                                sides = "L";
                                                            else if (j.JobSide == Job.JobSides.Right)
                                                                sides = "R";
                                                            // On failure the device gets status 1 with
                                                            // JobResponse as the message text. The tracer
                                                            // strings are passed through CleanShapeString first
                                                            // but are not part of this answer.
                                                            if (!j.JobSuccess)
                                                            {
                                                                j.Right.Tracer.Shape = CleanShapeString(j.Right.Tracer.Shape);
                                                                j.Right.Tracer.ZData = CleanShapeString(j.Right.Tracer.ZData);
                                                                j.Right.Tracer.ZDataAngles = CleanShapeString(j.Right.Tracer.ZDataAngles);
                                                                j.Right.Tracer.ShapeAngles = CleanShapeString(j.Right.Tracer.ShapeAngles);
                                                                j.Left.Tracer.Shape = CleanShapeString(j.Left.Tracer.Shape);
                                                                j.Left.Tracer.ZData = CleanShapeString(j.Left.Tracer.ZData);
                                                                j.Left.Tracer.ZDataAngles = CleanShapeString(j.Left.Tracer.ZDataAngles);
                                                                j.Left.Tracer.ShapeAngles = CleanShapeString(j.Left.Tracer.ShapeAngles);
                                                                OMASendPacket(Channel, "ANS=" + dev + "\r\nJOB=" + fjobid + "\r\nSTATUS=1;\"" + j.JobResponse + "\"\r\n");
                                                            }
                                                            else
                                                            {
                                                                // On success, the request's job number, host id and
                                                                // device details are written again onto the returned
                                                                // Job. This way FillOMADownload sees the request's
                                                                // values, whatever object the handler returned.
                                                                j.JobNumber = fjobid;
                                                                j.OMA.OMADeviceID = dev;
                                                                j.OMA.OMAHostID = "galraVel";
                                                                if (OMAD.ContainsKey(dev) && OMAD[dev] != null)
                                                                    j.OMA.OMAFields = OMAD[dev].ToString();
                                                                if (OMADEV.ContainsKey(dev) && OMADEV[dev] != null)
                                                                    j.OMA.OMADeviceType = OMADEV[dev].ToString();
                                                                if (OMAVER.ContainsKey(dev) && OMAVER[dev] != null)
                                                                    j.OMA.OMAVersion = OMAVER[dev].ToString();
                                                                if (OMAVENDOR.ContainsKey(dev) && OMAVENDOR[dev] != null)
                                                                    j.OMA.OMAVendor = OMAVENDOR[dev].ToString();
                                                                if (OMAMODEL.ContainsKey(dev) && OMAMODEL[dev] != null)
                                                                    j.OMA.OMAModel = OMAMODEL[dev].ToString();
                                                                if (OMAMODELNAME.ContainsKey(dev) && OMAMODELNAME[dev] != null)
                                                                    j.OMA.OMAModelName = OMAMODELNAME[dev].ToString();
                                                                if (OMASERIALNUMBER.ContainsKey(dev) && OMASERIALNUMBER[dev] != null)
                                                                    j.OMA.OMASerialNumber = OMASERIALNUMBER[dev].ToString();
                                                                if (OMAMACHINEID.ContainsKey(dev) && OMAMACHINEID[dev] != null)
                                                                    j.OMA.OMAMachineID = OMAMACHINEID[dev].ToString();
                                                                if (SurfaceThicknessFormats.ContainsKey(dev) && SurfaceThicknessFormats[dev] != null)
                                                                    j.OMA.OMASupportSurfaceThickFormats = SurfaceThicknessFormats[dev].ToString();
                                                                else
                                                                    j.OMA.OMASupportSurfaceThickFormats = fsthkfmt;
                                                                if (OMATRCFMT.ContainsKey(dev) && OMATRCFMT[dev] != null)
                                                                    j.OMA.OMATracerFormat = OMATRCFMT[dev].ToString();
                                                                else
                                                                    j.OMA.OMATracerFormat = ftrcfmt;
                                                                if (ZDataFormats.ContainsKey(dev) && ZDataFormats[dev] != null)
                                                                    j.OMA.OMAZDataFormat = ZDataFormats[dev].ToString();
                                                                else
                                                                    j.OMA.OMAZDataFormat = fzfmt;
                                                                if (OMACRIBFMT.ContainsKey(dev) && OMACRIBFMT[dev] != null)
                                                                    j.OMA.OMACribFormat = OMACRIBFMT[dev].ToString();
                                                                else
                                                                    j.OMA.OMACribFormat = fcribfmt;
                                                                if (DrillFormats.ContainsKey(dev) && DrillFormats[dev] != null)
                                                                    j.OMA.OMADrlFormat = DrillFormats[dev].ToString();
                                                                else
                                                                    j.OMA.OMADrlFormat = fdrlfmt;
                                                                // The success answer is the status header, then the
                                                                // DO side line, then the text that FillOMADownload
                                                                // builds from the job.
                                                                OMASendPacket(Channel, "ANS=" + dev + "\r\nJOB=" + fjobid + "\r\nSTATUS=0;\"OK\"\r\nDO=" + sides + "\r\n" + FillOMADownload(j));
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // The answer still carries the empty JOB line next
                                                        // to status 6.
                                                        WriteLog("No job id");
                                                        OMASendPacket(Channel, "ANS=" + dev + "\r\nJOB=" + fjobid + "\r\nSTATUS=6;\"Invalid Job ID\"\r\n");
                                                    }
                                                    #endregion
                                                    break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // A device id not in OMADEF gets status 5, and the packet
                                        // text up to ipos is logged as ASCII.
                                        WriteLog("Don't understand, need init: " + System.Text.Encoding.ASCII.GetString(tbuffer, 0, ipos));
                                        OMASendPacket(Channel, "ANS=" + dev + "\r\nSTATUS=5;\"Need initialization\"\r\n");
                                    }

                                    #endregion
                                    break;

                            }
                        }
                        else if (lines.Count > 0 && ((OMALine)lines[0]).label == "ANS")
                        {
                            #region OMA answer received
                            // ANS packet: it is acknowledged first. An INI answer then goes to
                            // HostAutoInit with all the parsed lines, while any other device id
                            // must already be known in OMADEF.
                            PortWrite(Channel, OMA_ACK); // Acknowledge receipt of packet.
                            String dev = ((OMALine)lines[0]).datastring;
                            switch (dev)
                            {
                                case "INI":
                                    HostAutoInit(Channel, lines);
                                    break;
                                default:
                                    if (OMADEF.ContainsKey(dev))
                                    {
                                        // OMAFillFromUpload builds the job from the parsed lines,
                                        // and the device details below are added on top of what it
                                        // set.
                                        Job j = new Job();
                                        j = OMAFillFromUpload(j, lines);
                                        // The stored original text is the gathered bytes up to
                                        // ipos, so it is already tail-trimmed, has no quotes and
                                        // has its line ends folded to '\r'.
                                        j.OMA.OMAOriginalData = System.Text.Encoding.ASCII.GetString(tbuffer, 0, ipos);
                                        j.OMA.OMADeviceID = dev;
                                        if (OMAD.ContainsKey(dev) && OMAD[dev] != null)
                                            j.OMA.OMAFields = OMAD[dev].ToString();
                                        if (OMADEV.ContainsKey(dev) && OMADEV[dev] != null)
                                            j.OMA.OMADeviceType = OMADEV[dev].ToString();
                                        if (OMAVER.ContainsKey(dev) && OMAVER[dev] != null)
                                            j.OMA.OMAVersion = OMAVER[dev].ToString();
                                        if (OMAVENDOR.ContainsKey(dev) && OMAVENDOR[dev] != null)
                                            j.OMA.OMAVendor = OMAVENDOR[dev].ToString();
                                        if (OMAMODEL.ContainsKey(dev) && OMAMODEL[dev] != null)
                                            j.OMA.OMAModel = OMAMODEL[dev].ToString();
                                        if (OMAMODELNAME.ContainsKey(dev) && OMAMODELNAME[dev] != null)
                                            j.OMA.OMAModelName = OMAMODELNAME[dev].ToString();
                                        if (OMASERIALNUMBER.ContainsKey(dev) && OMASERIALNUMBER[dev] != null)
                                            j.OMA.OMASerialNumber = OMASERIALNUMBER[dev].ToString();
                                        if (OMAMACHINEID.ContainsKey(dev) && OMAMACHINEID[dev] != null)
                                            j.OMA.OMAMachineID = OMAMACHINEID[dev].ToString();
                                        // JobSuccess is set true for every upload that reaches
                                        // this point, whatever its lines held.
                                        j.JobSuccess = true;
                                        WriteLog("Got job " + j.JobNumber);
                                        // GotJob runs on a new thread, so the OK answer goes out
                                        // without waiting for it. Here j is only read after the
                                        // thread starts, for its JobNumber.
                                        ThreadStart threadDelegate = new ThreadStart(delegate { GotJob(j); });
                                        new Thread(threadDelegate).Start();

                                        // The OK answer echoes the job number that
                                        // OMAFillFromUpload set.
                                        OMASendPacket(Channel, "ANS=" + dev + "\r\nJOB=" + j.JobNumber + "\r\nSTATUS=0;\"OK\"\r\n");
                                    }
                                    else
                                    {
                                        // Gets the same status 5 reply as a request from an
                                        // unknown device.
                                        WriteLog("Don't understand, need init: " + System.Text.Encoding.ASCII.GetString(tbuffer, 0, ipos));
                                        OMASendPacket(Channel, "ANS=" + dev + "\r\nSTATUS=5;\"Need initialization\"\r\n");
                                    }
                                    break;
                            }
                            #endregion
                        }
                        #endregion
                    }
                    // The position resets after every end marker, whether the packet was handled,
                    // too short or dropped, so the next packet starts at byte 0.
                    ipos = 0;
                    HostPacketPos[Channel+1]=ipos;
                }
                else
                {
                    // Any other byte belongs to the packet body and is stored at the slot's
                    // current position.
                    ipos = (int)HostPacketPos[Channel + 1];
                    tbuffer = (byte[])HostPacket[Channel + 1];
                    // A '\n' right after a stored '\r' is dropped, so "\r\n" is kept as a single
                    // '\r'. The check needs at least two stored bytes: with only a '\r' stored, a
                    // following '\n' is kept as a second '\r'.
                    if (buffer[i] == '\n' && ipos > 1 && tbuffer[ipos - 1] == '\r')
                    { }
                    else
                    {
                        // A lone '\n' is stored as '\r' and double quotes are never stored, so
                        // lines reach OMAGetLines ending in '\r' and without quotes. Bytes past
                        // the end of the HostPacket array are dropped, and the packet keeps only
                        // what fits.
                        if (buffer[i] == '\n') { buffer[i] = (byte)'\r'; if (ipos < tbuffer.Length) tbuffer[ipos++] = buffer[i]; }
                        else if (buffer[i] != '"' && ipos < tbuffer.Length) tbuffer[ipos++] = buffer[i];
                    }
                    // The same array that was read above is written back, together with the new
                    // position.
                    HostPacket[Channel + 1] = tbuffer;
                    HostPacketPos[Channel + 1] = ipos;
                }
            }
        }
    }
}
