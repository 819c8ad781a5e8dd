/*
 * Builds, sends and parses OMA-style packets over the serial port (channel -1) or over the network
 * sockets in HostNetworkSockets (channel 0 and up). Outgoing fields are built by the OMASideString
 * overloads as semicolon-separated right/left values, wrapped by OMAMakePacket, and either sent on
 * a background thread that polls HostGotResponse for the ack (host side) or written and
 * acknowledged synchronously over serial (device side). Incoming data is split by OMAGetLines into
 * labelled OMALine records. OMAGetShape decodes those records from ASCII, binary or binary-delta
 * form into hundredths-scaled points.
 */
using System;
using System.IO.Ports;
using System.Collections;

using System.Text;
using System.Windows.Forms;



using System.Net.Sockets;	//sockets
using System.Threading;
using System.Net.NetworkInformation;



namespace galraVel
{
	public partial class galraVel {

		/// <summary>
		/// Overwrites element 3 of the caller's array in place, so trcfmt must hold at least four
		/// items, and then joins all items with ";". For example {"a","b","c","d"} with side "R"
		/// gives "a;b;c;R". A separator is added only once s is non-empty, so leading empty items
		/// leave no separator behind.
		/// </summary>
		private string RebuildTracerFormat(string[] trcfmt,string side) {
			trcfmt[3]=side;
			string s="";
			for(int i=0;i<trcfmt.Length;i++) {
				if (s.Length>0) {
					s+=";";
				}
				s+=trcfmt[i];
			}
			return s;
		}

		#region "OMA Process Functions"

			/// <summary>
			/// Puts SOH before the payload and RS then GS after it; DeviceGetOMAPacket treats a
			/// buffer holding both SOH and GS as complete.
			/// </summary>
			private string OMAMakePacket(string ins) {
				Char SOH=(Char)28;
				Char RS=(Char)30;
				Char GS=(Char)29;
				return SOH+ins+RS+GS;
			}

			/// <summary>
			/// Doubles and decimals are written with two decimals and ints with none, all through
			/// the five-argument overload without quotes.
			/// </summary>
			private string OMASideString(Job.JobSides side, double rightval, double leftval) {
				return OMASideString(side,rightval,leftval,false,"F2");
			}

			private string OMASideString(Job.JobSides side, decimal rightval, decimal leftval) {
				return OMASideString(side,Convert.ToDouble(rightval),Convert.ToDouble(leftval),false,"F2");
			}

			private string OMASideString(Job.JobSides side, int rightval, int leftval) {
				return OMASideString(side,Convert.ToDouble(rightval),Convert.ToDouble(leftval),false,"F0");
			}

			/// <summary>
			/// The right value always comes first and the left value always carries a leading ";".
			/// Both with 1 and 2 gives "1.00;2.00", while Left alone gives ";2.00", so the left
			/// value stays in the second field.
			/// </summary>
			private string OMASideString(Job.JobSides side, double rightval, double leftval, bool quotes, string Format) {
				string wstr="";
				string wquote="";

				if (quotes) {
					wquote="\"";
				}

				if (side==Job.JobSides.Both || side==Job.JobSides.Right) {
					wstr+=wquote+rightval.ToString(Format)+wquote;
				}

				if (side==Job.JobSides.Both || side==Job.JobSides.Left) {
					wstr+=";"+wquote+leftval.ToString(Format)+wquote;
				}

				return wstr;
			}

			/// <summary>
			/// Strings are quoted; the object casts route them to the four-argument object
			/// overload.
			/// </summary>
			private string OMASideString(Job.JobSides side, string rightval, string leftval) {
				//Allow embedded strings
				return OMASideString(side,(object)rightval,(object)leftval,true);
			}

			private string OMASideString(Job.JobSides side, object rightval, object leftval) {
				//Handle non-strings with no embedded quotes "
				return OMASideString(side,rightval,leftval,false);
			}

			/// <summary>
			/// Each side becomes five comma-joined two-decimal fields: X, Y, Z, TiltMagnitude,
			/// TiltOrientation. A null side is skipped together with its ";", so a null right with
			/// a present left yields a string starting with ";".
			/// </summary>
			private string OMASideString(Job.JobSides side, SurfaceIntersectionData rightval, SurfaceIntersectionData leftval, bool quotes) {
				string wstr="";
				string wquote="";

				if (quotes) {
					wquote="\"";
				}

				if (side==Job.JobSides.Both || side==Job.JobSides.Right) {
					if (rightval!=null) {
						wstr+=wquote+rightval.X.ToString("F2")+","+rightval.Y.ToString("F2")+","+rightval.Z.ToString("F2")+ ","+rightval.TiltMagnitude.ToString("F2")+ ","+rightval.TiltOrientation.ToString("F2")+ wquote;
					}
				}

				if (side==Job.JobSides.Both || side==Job.JobSides.Left) {
					if (leftval!=null) {
						wstr+=";"+wquote+leftval.X.ToString("F2")+","+leftval.Y.ToString("F2")+","+leftval.Z.ToString("F2") + ","+leftval.TiltMagnitude.ToString("F2")+ ","+leftval.TiltOrientation.ToString("F2") + wquote;
					}
				}

				return wstr;
			}

			/// <summary>
			/// Same layout as the numeric overload, but a null value drops its whole field,
			/// including the left side's ";".
			/// </summary>
			private string OMASideString(Job.JobSides side, object rightval, object leftval, bool quotes) {
				string wstr="";
				string wquote="";

				if (quotes) {
					wquote="\"";
				}

				if (side==Job.JobSides.Both || side==Job.JobSides.Right) {
					if (rightval!=null) {
						wstr+=wquote+rightval.ToString()+wquote;
					}
				}

				if (side==Job.JobSides.Both || side==Job.JobSides.Left) {
					if (leftval!=null) {
						wstr+=";"+wquote+leftval.ToString()+wquote;
					}
				}

				return wstr;
			}

			/// <summary>
			/// Two bytes are read through OMA_BinaryInt16 and one byte through OMA_BinaryChar. Any
			/// other length returns "0".
			/// </summary>
			private string BinaryStringToString(byte[] str) {
				int val=0;
				if (str.Length==2) {
					OMA_BinaryInt16 bin16=(OMA_BinaryInt16)RawDeserialize(str,typeof(OMA_BinaryInt16));
					val=bin16.val;
				} else if (str.Length==1) {
					OMA_BinaryChar binchar=(OMA_BinaryChar)RawDeserialize(str,typeof(OMA_BinaryChar));
					val=binchar.val;
				}
				return val.ToString();
			}

			/// <summary>
			/// Flattens the datastring of every line into one semicolon list; lines "1;2" and "3"
			/// give "1;2;3".
			/// </summary>
			private string GetSurfaceData(ArrayList shape) {
				StringBuilder sb=new StringBuilder();
				for (int i=0; i<shape.Count; i++) {
					string[] lineitems=((OMALine)shape[i]).datastring.Split(';');
					for (int j=0; j<lineitems.Length; j++) {
						if (sb.Length>0) {
							sb.Append(";");
						}
						sb.Append(lineitems[j]);
					}
				}
				return sb.ToString();
			}

			/// <summary>
			/// Fills an array of exactly points values, each divided by 100, and hands it to
			/// ShapeFromDouble. An unrecognised packtype leaves every value at 0.
			/// </summary>
			private string OMAGetShape(ArrayList shape, string packtype, int points) {
				Char ESC=(Char)27;

				double[] shapepoints= new double[points];
				int index=0;

				switch (packtype) {
					case "1":
						// ASCII form: an item that fails to parse counts as 0, and items beyond
						// points are ignored.
						for (int i=0; i<shape.Count; i++) {
							string[] lineitems=((OMALine)shape[i]).datastring.Split(';');
							for (int j=0; j<lineitems.Length; j++) {
								double val=0;
								double.TryParse(lineitems[j], out val);
								if (index<shapepoints.Length) {
									shapepoints[index++]=val/100;
								}
							}
						}
						break;
					
					// Binary form: every two bytes, after escape handling, make one 16-bit value.
					// The byte counter restarts on each line, so a value never spans two lines and
					// an odd trailing byte is dropped.
					case "2":
						try {
							int bindex=0;
							for (int i=0; i<shape.Count; i++) {
								int bindexlocal=0;
								byte[] subbytes=new byte[2];
								for (int j=0; j<((OMALine)shape[i]).databytes.Length; j++) {
									byte b=((OMALine)shape[i]).databytes[j];
									// An ESC byte is dropped and the byte after it is shifted down
									// by 128.
									if (b==ESC) {
										j++;
										if (j<((OMALine)shape[i]).databytes.Length) {
											b=(Byte)(((OMALine)shape[i]).databytes[j]-128);
										}
									}
									subbytes[bindexlocal]=b;
									bindexlocal++;
									if (bindexlocal==2) {
										double val=0;
										double.TryParse(BinaryStringToString(subbytes), out val);
										shapepoints[bindex]=val/100; //int numbers, so convert to mm
										bindex++;
										bindexlocal=0;
									}
								}
							}
						} catch {}
						break;

					// Delta form: all lines are joined into one byte stream first, because values
					// may cross line boundaries.
					case "3":
						int fulllen=0;
						for (int i=0; i<shape.Count; i++) {
							fulllen+=((OMALine)shape[i]).databytes.Length;
						}
						byte[] bytes=new byte[fulllen];
						fulllen=0;
						for (int i=0; i<shape.Count; i++) {
							for (int j=0; j<((OMALine)shape[i]).databytes.Length; j++) {
								bytes[fulllen+j]=((OMALine)shape[i]).databytes[j];
							}
							fulllen+=((OMALine)shape[i]).databytes.Length;
						}

						try {
							int i=0;
							int j=0;
							while (i<bytes.Length) {
								// The first point, and any point that follows a 128 marker byte,
								// is an absolute two-byte value. Every other point is a one-byte
								// delta.
								if (j==0 || bytes[i]==128) {
									// Skips the marker byte itself; the first point has none.
									if (j>0) {
										i++;
									}
									byte[] subbytes=new byte[2];

                                    //escape UFLAG
                                    if (bytes[i] == ESC)
                                    {
                                        i++;
                                        subbytes[0] = (Byte)(bytes[i] - 128);
                                        i++;
                                    }
                                    else
                                    {
                                        subbytes[0] = bytes[i];
                                        i++;
                                    }
                                    //escape XFLAG
                                    if (bytes[i] == ESC)
                                    {
                                        i++;
                                        subbytes[1] = (Byte)(bytes[i] - 128);
                                        i++;
                                    }
                                    else
                                    {
                                        subbytes[1] = bytes[i];
                                        i++;
                                    }
                            
									double val=0;
									double.TryParse(BinaryStringToString(subbytes), out val);
									shapepoints[j]=val/100; //int numbers, so convert to mm
									j++;
								} else {
									byte[] subbytes=new byte[1];

                                    //escape YFLAG
                                    if (bytes[i] == ESC)
                                    {
                                        i++;
                                        subbytes[0] = (Byte)(bytes[i] - 128);
                                        i++;
                                    }
                                    else
                                    {
                                        subbytes[0] = (Byte)bytes[i];
                                        i++;
                                    }

									double val=0;
									double.TryParse(BinaryStringToString(subbytes), out val);
									// Adds the delta to the previous point; a previous 12.00 and a
									// delta decoding to 5 gives 12.05.
									shapepoints[j]=shapepoints[j-1]+(val/100);
									j++;
								}
							}
						} catch {}
						break;
				}

				return ShapeFromDouble(shapepoints);
			}

			private omapacketgotresponses HostOMAWaitForAck(int Channel, int milliseconds) {
				// Slot Channel+1 maps the serial channel -1 to index 0. SendPacketThread resets
				// it before the packet goes out.
				omapacketgotresponses resp=omapacketgotresponses.TimeOut;

				// Busy-polls while pumping UI messages. Any value other than TimeOut ends the
				// wait, so a Nak returns at once; an unchanged slot returns TimeOut after the
				// deadline.
				DateTime exit=DateTime.Now.AddMilliseconds(milliseconds);
				while (DateTime.Now<exit && resp==omapacketgotresponses.TimeOut) {
					Application.DoEvents();
					resp=(omapacketgotresponses)HostGotResponse[Channel+1];
				}
				return resp;
			}

			/// <summary>
			/// The byte is turned into a one-character ASCII string. ASCII decoding replaces values
			/// above 127 with '?', so only 0–127 are sent unchanged.
			/// </summary>
			private void PortWrite(int Channel, byte b) {
				WriteDebugOutput(b);
				string wstr = System.Text.Encoding.ASCII.GetString(new Byte[]{b}, 0, 1);
				if (Channel==-1) {
					serialPort.Write(wstr);
				} else {
					Socket NetSocket=((Socket)(HostNetworkSockets[Channel]));
					byte[] msgBytes=System.Text.Encoding.ASCII.GetBytes(wstr);
					NetSocket.Send(msgBytes);
				}
			}

			/// <summary>
			/// Channel -1 writes to the serial port; any other channel indexes HostNetworkSockets
			/// and sends the ASCII bytes of s.
			/// </summary>
			private void PortWrite(int Channel, String s) {
				WriteDebugOutput(s);
				if (Channel==-1) {
					serialPort.Write(s);
				} else {
					Socket NetSocket=((Socket)(HostNetworkSockets[Channel]));
					byte[] msgBytes=System.Text.Encoding.ASCII.GetBytes(s);
					NetSocket.Send(msgBytes);
				}
			}

			/// <summary>
			/// Returns at once; the ack result is only logged on the worker thread, and the caller
			/// gets no outcome.
			/// </summary>
			private void OMASendPacket(int Channel, string ins) {
				ThreadStart start=delegate() {
					SendPacketThread(Channel,ins);
				};
				new Thread(start).Start();
			}

			private void SendPacketThread(int Channel, string ins) {
				// Reset before the write, so a reply left from an earlier packet is not read as
				// this one's ack, and an ack that comes back at once is kept.
				HostGotResponse[Channel+1]=omapacketgotresponses.TimeOut;
				PortWrite(Channel,OMAMakePacket(ins));

				//Wait for an ACK
				if (HostOMAWaitForAck(Channel, OMAWaitForAckTimeout)!=omapacketgotresponses.Ack) {
					// A Nak and a timeout are logged the same way.
					WriteLog("Remote didn't ack packet");
				}
			}

			/// <summary>
			/// Writes one raw byte to the serial port; DeviceGetOMAPacket uses it to ack a complete
			/// packet.
			/// </summary>
			private void DeviceSendOMAPacket(byte b) {
				byte[] outb=new byte[1];
				outb[0]=b;
				serialPort.Write(outb,0,1);
			}

			/// <summary>
			/// Reads serial bytes one at a time until it sees ACK or NAK. Any other byte read while
			/// waiting is consumed and discarded.
			/// </summary>
			private omapacketgotresponses DeviceOMAWaitForAck(int milliseconds) {
				byte ACK=6;
				byte NAK=21;
				omapacketgotresponses resp=omapacketgotresponses.TimeOut;

				DateTime exit=DateTime.Now.AddMilliseconds(milliseconds);
				while (DateTime.Now<exit && resp==omapacketgotresponses.TimeOut) {
					if (serialPort.BytesToRead>0) {
						byte b=((byte)serialPort.ReadByte());
						if (b==ACK) {
							resp=omapacketgotresponses.Ack;
						} else if (b==NAK) {
							resp=omapacketgotresponses.Nak;
						}
					}

					System.Threading.Thread.SpinWait(100);
					Application.DoEvents();
				}
				return resp;
			}

			/// <summary>
			/// Returns false on a Nak or a timeout, and true only on an ACK.
			/// </summary>
			private bool DeviceSendOMAPacket(string ins) {
				serialPort.Write(OMAMakePacket(ins));
				//Wait for an ACK
				if (DeviceOMAWaitForAck(OMAWaitForAckTimeout)!=omapacketgotresponses.Ack) {
					WriteLog("Remote didn't ack packet");
					return false;
				}
				return true;
			}

			/// <summary>
			/// Collects serial text until it holds both SOH and GS, or until 15 seconds pass
			/// without new data. Each read restarts the 15 seconds, and on a timeout the partial
			/// text is still cleaned and returned.
			/// </summary>
			private string  DeviceGetOMAPacket() {
				string ret="";
				DateTime TimeSinceRead=DateTime.Now.AddSeconds(15);

				Char SOH=(Char)28;
				Char GS=(Char)29;
				Byte ACK=6;
				Byte NAK=21;
				Byte RS=30;

				string SOH_ = System.Text.Encoding.ASCII.GetString(new Byte[]{((Byte)SOH)}, 0, 1);
				string GS_ = System.Text.Encoding.ASCII.GetString(new Byte[]{((Byte)GS)}, 0, 1);

				bool Done=false;
				do {
					if (serialPort.BytesToRead>0) {
						ret+=serialPort.ReadExisting();
						TimeSinceRead=DateTime.Now.AddSeconds(15);
					} else {
						System.Threading.Thread.SpinWait(1000);
					}
					//Check for a complete packet
					if (ret.Contains(SOH_) && ret.Contains(GS_)) {
						//send ack
						DeviceSendOMAPacket(ACK);
						Done=true;
					}

					if (DateTime.Now>TimeSinceRead) {
						Done=true;
					}
				} while (!Done);
				
				//strip any part of the packet before the start of the packet
				if (ret.Contains(SOH_)) {
					ret=ret.Substring(ret.IndexOf(SOH_));
				}

				//remove chars that are not valid
				byte b;
				// Framing and filler characters are removed wherever they appear, not only at the
				// ends.
				b=126; ret=ret.Replace(System.Text.Encoding.ASCII.GetString(new Byte[]{b}, 0, 1),"");
				b=127; ret=ret.Replace(System.Text.Encoding.ASCII.GetString(new Byte[]{b}, 0, 1),"");
				b=RS; ret=ret.Replace(System.Text.Encoding.ASCII.GetString(new Byte[]{b}, 0, 1),"");

				b=(Byte)GS; ret=ret.Replace(System.Text.Encoding.ASCII.GetString(new Byte[]{b}, 0, 1),"");
				b=(Byte)SOH; ret=ret.Replace(System.Text.Encoding.ASCII.GetString(new Byte[]{b}, 0, 1),"");
				// ACK and NAK are stripped only from longer text, so a reply that is just an ACK
				// or a NAK survives as itself.
				if (ret.Length>2) {
					//strip the incoming Ack &  NAK
					b=ACK; ret=ret.Replace(System.Text.Encoding.ASCII.GetString(new Byte[]{b}, 0, 1),"");
					b=NAK; ret=ret.Replace(System.Text.Encoding.ASCII.GetString(new Byte[]{b}, 0, 1),"");
				}
				return ret;
			}

			/// <summary>
			/// Scans b up to and including index len, which is why linedata has len+1 slots.
			/// </summary>
			private ArrayList OMAGetLines(Byte[] b, int len) {
				Byte SOH=28;

				//Got some data, find the lines
				ArrayList ret=new ArrayList();
				Byte[] linedata=new Byte[len+1];
				int ldLen=0;
				string label="";
				bool labelset=false;
				for (int i = 0; i < b.Length && i<=len; i++) {
					// A carriage return ends a line. The line is kept only if it had an "=" and at
					// least one data byte.
					if (b[i]==13) {
						//End of line, if we've got characters in this line and a valid label, process it
						if (ldLen>0) {
							if (labelset) {
								Byte[] linedata2=new Byte[ldLen];
								for (int j=0; j<ldLen;j++) {
									linedata2[j]=linedata[j];
								}
								OMALine ol=new OMALine();
								ol.label=label;
								ol.databytes=linedata2;
								ol.datastring=System.Text.Encoding.ASCII.GetString(linedata2).Replace("\"","");
								ret.Add(ol);
							}
						}
						ldLen=0;
						labelset=false;
					} else if (labelset==false && b[i]==61) {
						//It's an equals, so save its label
						label=System.Text.Encoding.ASCII.GetString(linedata,0,ldLen).Replace(" ","").Trim(new Char[]{(char)SOH});
						labelset=true;
						ldLen=0;
					} else {
						//add it to linedata
						if (b[i]!=10) {
							linedata[ldLen++]=b[i];
						}
					}
				}
				// A last line with no closing carriage return is still kept.
				if (labelset && ldLen>0) {
					Byte[] linedata2=new Byte[ldLen];
					for (int j=0; j<ldLen;j++) {
						linedata2[j]=linedata[j];
					}
					OMALine ol=new OMALine();
					ol.label=label;
					ol.databytes=linedata2;
					// datastring has quotes removed, but databytes keeps them, since the binary
					// decoders read databytes.
					ol.datastring=System.Text.Encoding.ASCII.GetString(linedata2).Replace("\"","");
					ret.Add(ol);
				}

				return ret;
			}

			/// <summary>
			/// Mode '1' is always supported and '3' only when bRestrictMaxTraceModeToAscii is
			/// false. '2' is never reported, although OMAGetShape can decode it.
			/// </summary>
			private bool OMASupportMode(char mode) {
				if (bRestrictMaxTraceModeToAscii) {
					if (mode=='1') {
						return true;
					}
				} else if (mode=='1' || mode=='3') {
					return true;
				}
				return false;
			}

			private void OMAReceiveData(object sender, SerialDataReceivedEventArgs e) {
				// While a buffer is being processed, a new event returns without reading, so its
				// bytes stay in the port's buffer.
				if (bBusyWithReceive) {
					return;
				}
				
				//Possible risky part here!! Doesn't processing on multiple threads which it seems to cause
				bBusyWithReceive=true;

				// Reads as many bytes as were reported waiting, and shrinks the buffer if fewer
				// arrive.
				Byte[] buff=new Byte[serialPort.BytesToRead];
				int numRead=serialPort.BaseStream.Read(buff,0,buff.Length);
				if (numRead < buff.Length) {
					try {
						Byte[] buff2=new Byte[numRead];
						for (int i=0; i<numRead; i++) {
							buff2[i]=buff[i];
						}
						buff=buff2;
					} catch {}
				}

				WriteDebugInput(buff);
				// Channel -1 tells the shared processor that the data came from the serial port.
				HostProcessOMABuffer(-1,buff);

				bBusyWithReceive=false;
			}


		#endregion

	}

}
