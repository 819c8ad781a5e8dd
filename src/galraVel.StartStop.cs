/*
 * Serves as the host end of an OMA-style link, over TCP or a serial port, and opens a plain serial
 * port for a device job. HostNetworkStart listens on TCP port 33511. Each accepted client gets a
 * slot at the same index in HostNetworkSockets and HostNetworkBuffers, and received bytes go to
 * HostProcessOMABuffer under that index. HostStart instead opens the serial port with one
 * protocol's receive handler, after resetting every protocol's state. HostAutoInit answers an init
 * request: it picks one data format per kind, stores the client's details under currentid and
 * replies with the chosen formats. HostStart, HostStop, DeviceStart and DeviceStop all share the
 * one serialPort field.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Net;
using System.Net.Sockets;
using System.Collections;
using System.Runtime.CompilerServices;

namespace galraVel
{
    public partial class galraVel
    {
        /// <summary>
        /// Reads the labelled lines of one init request, then stores its values in the per-client
        /// tables under currentid as a string. It replies with the assigned id and the chosen
        /// formats, then advances currentid so that the next init gets a new key.
        /// </summary>
        private void HostAutoInit(int Channel, ArrayList omat)
        {
            WriteLog("OMA init packet");
            string def = "";
            string dev = "";
            string version = "";
            string vendor = "";
            string model = "";
            string modelname = "";
            string serialnumber = "";
            string machineid = "";
            string d = "";
            string sthkfmts = "";
            string trcfmts = "";
            string zfmts = "";
            string cribfmts = "";
            string drlfmts = "";
            ArrayList sthkfmt_list = new ArrayList();
            ArrayList trcfmt_list = new ArrayList();
            ArrayList zfmt_list = new ArrayList();
            ArrayList cribfmt_list = new ArrayList();
            ArrayList drlfmt_list = new ArrayList();
            // Labels not listed are ignored. A repeated scalar label keeps only its last value.
            for (int ia = 0; ia < omat.Count; ia++)
            {
                OMALine line = (OMALine)omat[ia];
                //parse request format fields
                if (line.label == "DEF") def = line.datastring; //name of host app
                else if (line.label == "DEV") dev = line.datastring; //name of instument
                else if (line.label == "OMAV") version = line.datastring; //OMA version
                else if (line.label == "VEN") vendor = line.datastring; //device vendor
                else if (line.label == "MODEL") model = line.datastring; //device model
                else if (line.label == "MNAME") modelname = line.datastring; //device model name
                else if (line.label == "SN") serialnumber = line.datastring; //device serial number
                else if (line.label == "MID") machineid = line.datastring;//machine id
                else if (line.label == "IP") { }//connect to IP
                else if (line.label == "PORT") { }//on port
                else if (line.label == "D")
                {
                    // Each D value is appended with a ';' separator, so D lines "A" then "B" give
                    // "A;B".
                    if (d.Length > 0) d += ";";
                    d += line.datastring;//serial data requested
                }
                else if (line.label == "STHKFMT")//request surface thickness reading
                {
                    WriteLog("Supports surface thickness format: " + line.datastring);
                    // A format is a candidate only if it is non-empty and OMASupportMode accepts
                    // its first character. Drill formats below skip this check.
                    if ((line.datastring.Length >0)&&(OMASupportMode(line.datastring[0])))
                    {
                        sthkfmt_list.Add(line.datastring);
                    }
                }
                else if (line.label == "TRCFMT")//request tracing
                {
                    WriteLog("Supports tracing format: " + line.datastring);
                    if ((line.datastring.Length > 0) && (OMASupportMode(line.datastring[0])))
                    {
                        trcfmt_list.Add(line.datastring);
                    }
                }
                else if (line.label == "ZFMT")//request z
                {
                    WriteLog("Supports z format: " + line.datastring);
                    if ((line.datastring.Length > 0) && (OMASupportMode(line.datastring[0])))
                    {
                        zfmt_list.Add(line.datastring);
                    }
                }
                else if (line.label == "CRIBFMT")//request crib
                {
                    WriteLog("Supports crib format: " + line.datastring);
                    if ((line.datastring.Length > 0) && (OMASupportMode(line.datastring[0])))
                    {
                        cribfmt_list.Add(line.datastring);
                    }
                }
                else if (line.label == "DRLFMT")//request drill
                {
                    WriteLog("Supports drill format: " + line.datastring);
                    if ((line.datastring.Length > 0))
                    {
                        drlfmt_list.Add(line.datastring);
                    }
                }
            }
            // Keeps one format: the first candidate, replaced only by a later one whose numeric
            // field 3 is strictly greater. Ties keep the earlier one.
            for (int i = 0; i < sthkfmt_list.Count; i++)
            {
                if (sthkfmt_list[i] != null)
                {
                    string t = sthkfmt_list[i].ToString();
                    if (sthkfmts.Length == 0)
                    {
                        sthkfmts = "STHKFMT=" + t + "\r\n";
                    }
                    else
                    {
                        // The kept value still carries its "STHKFMT=" prefix and CRLF suffix. The
                        // prefix only touches field 0, and TryParse accepts the trailing CRLF as
                        // whitespace, so field 3 still parses.
                        if (ParseFormatField(t, 3) > ParseFormatField(sthkfmts, 3))
                        {
                            sthkfmts = "STHKFMT=" + t + "\r\n";
                        }
                    }
                }
            }
            if (sthkfmts.Length > 0)
            {
                WriteLog("Using " + sthkfmts);
                // The table receives the bare format, with the prefix and CRLF stripped back off.
                SurfaceThicknessFormats.Add(currentid.ToString(), sthkfmts.Replace("STHKFMT=", "").Replace("\r\n", ""));
            }
            // Tracing, z and crib use the same pick as surface thickness, but compare field 1.
            // Example: candidates "A;10" then "A;20" give "TRCFMT=A;10\r\n" at first, and 20 > 10
            // replaces it with "TRCFMT=A;20\r\n".
            for (int i = 0; i < trcfmt_list.Count; i++)
            {
                if (trcfmt_list[i] != null)
                {
                    string t = trcfmt_list[i].ToString();
                    if (trcfmts.Length == 0)
                    {
                        trcfmts = "TRCFMT=" + t + "\r\n";
                    }
                    else
                    {
                        if (ParseFormatField(t, 1) > ParseFormatField(trcfmts, 1))
                        {
                            trcfmts = "TRCFMT=" + t + "\r\n";
                        }
                    }
                }
            }
            if (trcfmts.Length > 0)
            {
                WriteLog("Using " + trcfmts);
                OMATRCFMT.Add(currentid.ToString(), trcfmts.Replace("TRCFMT=", "").Replace("\r\n", ""));
            }
            for (int i = 0; i < zfmt_list.Count; i++)
            {
                if (zfmt_list[i] != null)
                {
                    string t = zfmt_list[i].ToString();
                    if (zfmts.Length == 0)
                    {
                        zfmts = "ZFMT=" + t + "\r\n";
                    }
                    else
                    {
                        if (ParseFormatField(t, 1) > ParseFormatField(zfmts, 1))
                        {
                            zfmts = "ZFMT=" + t + "\r\n";
                        }
                    }
                }
            }
            if (zfmts.Length > 0)
            {
                WriteLog("Using " + zfmts);
                ZDataFormats.Add(currentid.ToString(), zfmts.Replace("ZFMT=", "").Replace("\r\n", ""));
            }
            for (int i = 0; i < cribfmt_list.Count; i++)
            {
                if (cribfmt_list[i] != null)
                {
                    string t = cribfmt_list[i].ToString();
                    if (cribfmts.Length == 0)
                    {
                        cribfmts = "CRIBFMT=" + t + "\r\n";
                    }
                    else
                    {
                        if (ParseFormatField(t, 1) > ParseFormatField(cribfmts, 1))
                        {
                            cribfmts = "CRIBFMT=" + t + "\r\n";
                        }
                    }
                }
            }
            if (cribfmts.Length > 0)
            {
                WriteLog("Using " + cribfmts);
                OMACRIBFMT.Add(currentid.ToString(), cribfmts.Replace("CRIBFMT=", "").Replace("\r\n", ""));
            }
            // Drill formats are not compared numerically. The first is kept unless a later
            // candidate is exactly "E", which then wins.
            for (int i = 0; i < drlfmt_list.Count; i++)
            {
                if (drlfmt_list[i] != null)
                {
                    string t = drlfmt_list[i].ToString();
                    if (drlfmts.Length == 0)
                    {
                        drlfmts = "DRLFMT=" + t + "\r\n";
                    }
                    else
                    {
                        if (t == "E")
                        {
                            drlfmts = "DRLFMT=" + t + "\r\n";
                        }
                    }
                }
            }
            if (drlfmts.Length > 0)
            {
                WriteLog("Using " + drlfmts);
                DrillFormats.Add(currentid.ToString(), drlfmts.Replace("DRLFMT=", "").Replace("\r\n", ""));
            }
            // These tables are filled even when a value is empty, so every init leaves an entry
            // under its id.
            OMADEF.Add(currentid.ToString(), def);
            OMADEV.Add(currentid.ToString(), dev);
            OMAD.Add(currentid.ToString(), d);
            OMAVER.Add(currentid.ToString(), version);
            OMAVENDOR.Add(currentid.ToString(), vendor);
            OMAMODEL.Add(currentid.ToString(), model);
            OMAMODELNAME.Add(currentid.ToString(), modelname);
            OMASERIALNUMBER.Add(currentid.ToString(), serialnumber);
            OMAMACHINEID.Add(currentid.ToString(), machineid);
            if (version.Length > 0) WriteLog("OMA Version: " + version);
            if (vendor.Length > 0) WriteLog("Device Vendor: " + vendor);
            if (model.Length > 0)
            {
                if (modelname.Length > 0) WriteLog("Device Model: " + model + " " + modelname);
                else WriteLog("Device Model: " + model);
            }
            if (serialnumber.Length > 0) WriteLog("Device S/N: " + serialnumber);
            if (machineid.Length > 0) WriteLog("Machine ID: " + machineid);
            WriteLog("Requests fields: " + d);
            WriteLog("Inited " + def + " to " + currentid);
            // The reply is ANS=INI, STATUS=0 "OK" and DEF with the quoted host name and the new
            // id, followed by the chosen format lines. A kind with no candidate adds nothing,
            // since its string is still empty.
            OMASendPacket(Channel, "ANS=INI\r\nSTATUS=0;\"OK\"\r\nDEF=\"" + def + "\";"+currentid + "\r\n" + trcfmts + zfmts + cribfmts + sthkfmts+drlfmts);
            currentid++;
        }

        /// <summary>
        /// Splits a format on ';' and parses the field at index. A missing or non-numeric field
        /// yields Int32.MinValue, so it never beats a numeric one, and any numeric candidate later
        /// replaces it. Example: "X;7;B" with index 1 gives 7, and with index 3 gives
        /// Int32.MinValue.
        /// </summary>
        private static int ParseFormatField(string fmt, int index)
        {
            string[] parts = fmt.Split(';');
            int value;
            if (parts.Length > index && Int32.TryParse(parts[index], out value)) return value;
            return Int32.MinValue;
        }

        private void GotJob(Job j)
        {
            // With no subscribers, no event args are built and the job is dropped. The handler is
            // read once, as another thread may remove the last one meanwhile.
            OnHostEventGotHandler handler = gotJobHandler;
            if (handler != null)
            {
                OnHostEventArgs e = new OnHostEventArgs(j.JobNumber);
                e.j = j;
                handler(this, e);
            }  
        }

        public event OnHostEventGotHandler OnHostGotJob
        {
            // Synchronized locks the instance, so concurrent add and remove calls cannot lose one
            // another's delegates during the read-combine-write.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                gotJobHandler = (OnHostEventGotHandler)
                  System.Delegate.Combine(gotJobHandler, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                gotJobHandler = (OnHostEventGotHandler)
                  System.Delegate.Remove(gotJobHandler, value);
            }
        }

        /// <summary>
        /// Same pattern as OnHostGotJob, over needJobHandler.
        /// </summary>
        public event OnHostEventNeedHandler OnHostNeedJob
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                needJobHandler = (OnHostEventNeedHandler)
                  System.Delegate.Combine(needJobHandler, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                needJobHandler = (OnHostEventNeedHandler)
                  System.Delegate.Remove(needJobHandler, value);
            }
        }

        /// <summary>
        /// Closes every client socket, which completes their pending receives. It then swaps in
        /// new, empty lists, so those callbacks find no index and stop.
        /// </summary>
        public void HostNetworkStop()
        {
            if (HostNetworkSockets.Count > 0)
            {
                for (int i = 0; i < HostNetworkSockets.Count; i++)
                {
                    System.Net.Sockets.Socket tcpClient = (System.Net.Sockets.Socket)HostNetworkSockets[i];
                    tcpClient.Close();
                }
                HostNetworkSockets = new ArrayList();
                HostNetworkBuffers = new ArrayList();
            }
            // Closing the listener ends the accept loop, as described in
            // OnHostNetworkClientConnect.
            if (HostNetworkListener != null)
            {
                HostNetworkListener.Close();
                HostNetworkListener = null;
            }
        }

        /// <summary>
        /// Stops any previous listener and clients before binding again, so the port is not already
        /// held by this instance. OMAReset then clears the OMA state.
        /// </summary>
        public void HostNetworkStart()
        {
            HostNetworkStop();
            OMAReset();

            HostNetworkListener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            // Binds every local IPv4 address on port 33511, with a backlog of 10 pending
            // connections.
            IPEndPoint destinationEp = new IPEndPoint(IPAddress.Any, 33511);
            HostNetworkListener.Bind(destinationEp);
            HostNetworkListener.Listen(10);

            //Start to accept the Clients and buffer the data recevied 
            HostNetworkListener.BeginAccept(new AsyncCallback(OnHostNetworkClientConnect), HostNetworkListener);
        }

        private void OnHostNetworkClientConnect(IAsyncResult asyn)
        {
            // Each accept carries its own listener. HostNetworkStop closes it, which completes the
            // pending accept, and the accept loop ends there.
            Socket listener = (Socket)asyn.AsyncState;
            Socket tcpClient;
            try
            {
                tcpClient = listener.EndAccept(asyn);
            }
            catch (ObjectDisposedException)
            {
                return;
            }
            // Each client gets its own 1024-byte buffer, so one read returns at most 1024 bytes.
            byte[] dat = new byte[1024];

            // ArrayList.Add returns the new index. The socket and its buffer are added in the same
            // order, so that one index addresses both lists.
            int id = HostNetworkSockets.Add(tcpClient);
            HostNetworkBuffers.Add(dat);
            // The packet slot comes first, as data may arrive as soon as the receive is armed.
            OMAAddBuffers();
            HostNetworkWaitForData(id);
            // Accepting again lets further clients connect.
            listener.BeginAccept(new AsyncCallback(OnHostNetworkClientConnect), listener);
        }

        /// <summary>
        /// Arms one receive into the client's own buffer. Passing the socket as the state, not the
        /// index, lets the callback find its index again after the lists change.
        /// </summary>
        private void HostNetworkWaitForData(int SocketID)
        {
            Socket tcpClient = (System.Net.Sockets.Socket)HostNetworkSockets[SocketID];
            byte[] dat = (byte[])HostNetworkBuffers[SocketID];
            tcpClient.BeginReceive(dat, 0, dat.Length, SocketFlags.None, new AsyncCallback(OnHostNetworkDataReceived), tcpClient);
        }

        private void OnHostNetworkDataReceived(IAsyncResult asyn)
        {
            // Each receive carries its own socket. HostNetworkStop closes it, which completes the
            // pending receive, and replaces the lists, so its index is looked up afresh.
            Socket tcpClient = (Socket)asyn.AsyncState;
            int rec;
            try
            {
                rec = tcpClient.EndReceive(asyn);
            }
            catch (SocketException)
            {
                rec = 0;
            }
            catch (ObjectDisposedException)
            {
                rec = 0;
            }
            int id = HostNetworkSockets.IndexOf(tcpClient);
            // A connection the client closed reads 0 bytes at once, every time, one it reset
            // throws, and one HostNetworkStop closed is disposed and no longer listed: none is
            // armed again.
            if (rec == 0 || id < 0)
                return;
            // The buffer is reused by the next receive, so the first rec bytes are copied into an
            // array of exactly that length. Example: 37 bytes received yield a 37-byte array.
            byte[] recd0 = (byte[])HostNetworkBuffers[id];
            byte[] recd = new byte[rec];
            for (int i = 0; i < recd.Length; i++)
            {
                recd[i] = recd0[i];
            }
            // The data is processed before the next receive is armed, so one client's reads are
            // handled one at a time and in order.
            HostProcessOMABuffer(id, recd);
            HostNetworkWaitForData(id);
        }

        /// <summary>
        /// Opens the serial port as the host end. Every protocol's state is reset, since the
        /// DeviceType chosen below may differ from the last run.
        /// </summary>
        public void HostStart(ComCfg j)
        {
            HostStop();
            StepOneReset();
            WecoReset();
            FTXReset();
            LensmakerReset();
            OMAReset();
            serialPort = new SerialPort();
            serialPort.PortName = "COM" + j.Port;
            serialPort.BaudRate = j.Baud;
            serialPort.DataBits = j.DataBits;
            // A Parity value not matched here leaves the SerialPort default.
            if (j.Parity == ComCfg.Parities.None)
            {
                serialPort.Parity = Parity.None;
            }
            else if (j.Parity == ComCfg.Parities.Even)
            {
                serialPort.Parity = Parity.Even;
            }
            else if (j.Parity == ComCfg.Parities.Mark)
            {
                serialPort.Parity = Parity.Mark;
            }
            else if (j.Parity == ComCfg.Parities.Odd)
            {
                serialPort.Parity = Parity.Odd;
            }
            else if (j.Parity == ComCfg.Parities.Space)
            {
                serialPort.Parity = Parity.Space;
            }
            if (j.StopBit == ComCfg.StopBits.Zero)
            {
                serialPort.StopBits = StopBits.None;
            }
            else if (j.StopBit == ComCfg.StopBits.One)
            {
                serialPort.StopBits = StopBits.One;
            }
            else if (j.StopBit == ComCfg.StopBits.OneAndAHalf)
            {
                serialPort.StopBits = StopBits.OnePointFive;
            }
            else if (j.StopBit == ComCfg.StopBits.Two)
            {
                serialPort.StopBits = StopBits.Two;
            }
            // Only the first two handshake tests form an else-if chain. The later tests are
            // separate ifs, but the values are distinct, so at most one assignment runs. An
            // unmatched value leaves the default.
            if (j.HandShake == ComCfg.HandShakes.None)
            {
                serialPort.Handshake = Handshake.None;
            }
            else if (j.HandShake == ComCfg.HandShakes.RequestToSend)
            {
                serialPort.Handshake = Handshake.RequestToSend;
            }
            if (j.HandShake == ComCfg.HandShakes.RequestToSendXOnXOff)
            {
                serialPort.Handshake = Handshake.RequestToSendXOnXOff;
            }
            if (j.HandShake == ComCfg.HandShakes.XOnXOff)
            {
                serialPort.Handshake = Handshake.XOnXOff;
            }
            serialPort.DtrEnable = j.DtrEnable;
            serialPort.RtsEnable = j.RtsEnable;
            serialPort.ReadTimeout = j.ReadTimeout;
            serialPort.WriteTimeout = j.WriteTimeout;
            
            // A threshold of 1 raises DataReceived as soon as a single byte is waiting, so the
            // handlers see data in small pieces.
            serialPort.ReceivedBytesThreshold = 1;
            serialPort.Open();
            // Clears bytes queued before this session, so that they are not parsed as part of the
            // new one.
            serialPort.DiscardInBuffer();
            serialPort.DiscardOutBuffer();
            // The handler is attached only after the port is open and cleared. A DeviceType not
            // listed here attaches none, and the port stays open with nothing reading it.
            if (j.DeviceType == ComCfg.DeviceTypes.OMA)
            {
                serialPort.DataReceived += new SerialDataReceivedEventHandler(OMAReceiveData);
            }
            else if (j.DeviceType == ComCfg.DeviceTypes.WecoTraceIorII)
            {
                serialPort.DataReceived += new SerialDataReceivedEventHandler(WecoReceiveData);
            }
            else if (j.DeviceType == ComCfg.DeviceTypes.StepOne)
            {
                // The StepOne and StepTwo device types share one handler, and bIsStepTwo is set
                // before attaching it, so its first call already sees the right variant. The
                // LensMaker flag isVersion170 follows the same pattern.
                bIsStepTwo = false;
                serialPort.DataReceived += new SerialDataReceivedEventHandler(StepOneTwoReceiveData);
            }
            else if (j.DeviceType == ComCfg.DeviceTypes.StepTwo)
            {
                bIsStepTwo = true;
                serialPort.DataReceived += new SerialDataReceivedEventHandler(StepOneTwoReceiveData);
            }
            else if (j.DeviceType == ComCfg.DeviceTypes.FTX)
            {
                serialPort.DataReceived += new SerialDataReceivedEventHandler(FTXReceiveData);
            }
            else if (j.DeviceType == ComCfg.DeviceTypes.LensMaker150)
            {
                isVersion170 = false;
                serialPort.DataReceived += new SerialDataReceivedEventHandler(LensMakerReceiveData);
            }
            else if (j.DeviceType == ComCfg.DeviceTypes.LensMaker170)
            {
                isVersion170 = true;
                serialPort.DataReceived += new SerialDataReceivedEventHandler(LensMakerReceiveData);
            }
        }

        /// <summary>
        /// Closes and releases whichever port serialPort holds, whether HostStart or DeviceStart
        /// opened it, and nulls the field so that the next start builds a new port.
        /// </summary>
        public void HostStop()
        {
            if (serialPort != null)
            {
                if (serialPort.IsOpen) serialPort.Close();
                serialPort.Dispose();
                serialPort = null;
            }
        }

        /// <summary>
        /// Opens the port with the job's ComCfg, using the same mapping as HostStart but without
        /// protocol resets or a DataReceived handler.
        /// </summary>
        public void DeviceStart(Job j)
        {
            DeviceStop();
            serialPort = new SerialPort();
            serialPort.PortName = "COM"+j.Com.Port;
            serialPort.BaudRate = j.Com.Baud;
            serialPort.DataBits = j.Com.DataBits;
            if (j.Com.Parity == ComCfg.Parities.None)
            {
                serialPort.Parity = Parity.None;
            }
            else if (j.Com.Parity == ComCfg.Parities.Even)
            {
                serialPort.Parity = Parity.Even;
            }
            else if (j.Com.Parity == ComCfg.Parities.Mark)
            {
                serialPort.Parity = Parity.Mark;
            }
            else if (j.Com.Parity == ComCfg.Parities.Odd)
            {
                serialPort.Parity = Parity.Odd;
            }
            else if (j.Com.Parity == ComCfg.Parities.Space)
            {
                serialPort.Parity = Parity.Space;
            }
            if (j.Com.StopBit == ComCfg.StopBits.Zero)
            {
                serialPort.StopBits = StopBits.None;
            }
            else if (j.Com.StopBit == ComCfg.StopBits.One)
            {
                serialPort.StopBits = StopBits.One;
            }
            else if (j.Com.StopBit == ComCfg.StopBits.OneAndAHalf)
            {
                serialPort.StopBits = StopBits.OnePointFive;
            }
            else if (j.Com.StopBit == ComCfg.StopBits.Two)
            {
                serialPort.StopBits = StopBits.Two;
            }
            if (j.Com.HandShake == ComCfg.HandShakes.None)
            {
                serialPort.Handshake = Handshake.None;
            }else if (j.Com.HandShake == ComCfg.HandShakes.RequestToSend)
            {
                serialPort.Handshake = Handshake.RequestToSend;
            }
            if (j.Com.HandShake == ComCfg.HandShakes.RequestToSendXOnXOff)
            {
                serialPort.Handshake = Handshake.RequestToSendXOnXOff;
            }
            if (j.Com.HandShake == ComCfg.HandShakes.XOnXOff)
            {
                serialPort.Handshake = Handshake.XOnXOff;
            }
            serialPort.DtrEnable = j.Com.DtrEnable;
            serialPort.RtsEnable = j.Com.RtsEnable;
            serialPort.ReadTimeout = j.Com.ReadTimeout;
            serialPort.WriteTimeout = j.Com.WriteTimeout;
            // A CRLF NewLine makes SerialPort's ReadLine and WriteLine split and end lines on
            // "\r\n".
            serialPort.NewLine = "\r\n";
           
            serialPort.Open();
            serialPort.DiscardInBuffer();
            serialPort.DiscardOutBuffer();
        }

        /// <summary>
        /// Same as HostStop. Either one releases the shared serialPort.
        /// </summary>
        public void DeviceStop()
        {
            if (serialPort != null)
            {
                if (serialPort.IsOpen) serialPort.Close();
                serialPort.Dispose();
                serialPort = null;
            }
        }

    }
}
