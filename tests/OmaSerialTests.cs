/*
 * Tests the OMA protocol over socat null-modem pairs. One test runs a device against a library
 * host: it gets jobs, recovers from an unknown id and uploads. Another plays a host by hand that
 * answers every job request with STATUS=5, and counts the device's inits. The last plays a tracer
 * by hand against a library host and checks the init answers, the format choice and the parsed
 * upload. Ask frames a packet, reads the answer and acks it; the network tests reuse it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using Xunit;

namespace galraVel.Tests {
	public class OmaSerialTests {
		/// <summary>
		/// Builds the device side of an exchange: requested fields go in OMAFields, and one TRCFMT
		/// line is given as the supported tracer format. The port is the COM number as text.
		/// </summary>
		internal static Job OmaJob(string number, string deviceType, string fields, int port) {
			var j = new Job { JobNumber = number };
			j.Com.DeviceType = ComCfg.DeviceTypes.OMA;
			j.Com.Port = port.ToString();
			j.OMA.OMADeviceType = deviceType;
			j.OMA.OMAFields = fields;
			j.OMA.OMASupportTracerFormats = "TRCFMT=1;400;E;R;F\r\n";
			return j;
		}

		[Fact]
		public void OmaDeviceGetsAndSendsJobsThroughTheHost() {
			var asked = new List<string>();
			using (new NullModem(21, 22)) {
				var passed = new List<Job>();
				// passed is read at 816 for the device type and id behind each job request the
				// host took.
				galraVel host = StepOneTwoTests.Host(ComCfg.DeviceTypes.OMA, 21, asked, passed);
				var got = new BlockingCollection<Job>();
				host.OnHostGotJob += (s, e) => got.Add(e.j);
				galraVel device = Trial.Create();
				// Each field is read back under the label it is written with.
				Job j = OmaJob("101", "EDG", "DBL;SPH;DIA;FTYP;THKP;THNP;NOD;LDSGSPH;TOLXMIT", 22);
				device.DeviceStart(j);
				try {
					// The host gives out id 1 on this first exchange, and the device keeps it in
					// OMADeviceID together with the tracer format the host chose.
					j = device.DeviceGet(j);
					Assert.True(j.JobSuccess, j.JobResponse);
					Assert.Equal("1", j.OMA.OMADeviceID);
					Assert.Equal("1;400;E;R;F", j.OMA.OMATracerFormat);
					Assert.Contains("STATUS=0;\"OK\"\r\nDO=B\r\nDO=B\r\nDBL=18.00\r\nSPH=-1.50;-1.50\r\nDIA=70.00;70.00\r\n", j.OMA.OMAOriginalData);
					Assert.Equal(Job.JobSides.Both, j.JobSide);
					Assert.Equal(18M, j.Left.Tracer.DistanceBetweenLenses);
					Assert.Equal(-1.5M, j.Left.Prescription.SpherePower);
					Assert.Equal(70M, j.Left.Lens.BlankDiameter);
					Assert.Equal(FrameData.FrameTypes.Metal, j.Frame.FrameType);
					Assert.Equal(5.5M, j.Left.Prescription.ThickestEdgeThickness);
					Assert.Equal(2.25M, j.Left.Prescription.ThinnestEdgeThickness);
					Assert.Equal(400M, j.Left.Prescription.NearObjectDistance);
					Assert.Equal(-1.75M, j.Left.Prescription.SpherePowerAtLayoutReferencePoint);
					Assert.Equal(InspectionData.TestResults.Passed, j.Left.Inspection.ResultsTransmission);
					double[] shape = galraVel.ShapeToDouble(j.Right.Tracer.Shape);
					Assert.Equal(400, shape.Length);
					// The first shape value is checked to one decimal place.
					Assert.Equal(20.0, shape[0], 1);
					Assert.Equal(galraVel.ShapeFlipSideLeft(j.Right.Tracer.Shape), j.Left.Tracer.Shape);

					j.JobNumber = "102";
					// j still carries id 1 from the last answer, so passed shows EDG:1 for this
					// request too.
					j = device.DeviceGet(j);
					Assert.True(j.JobSuccess, j.JobResponse);
					Assert.Contains("DO=R\r\nDO=R\r\n", j.OMA.OMAOriginalData);
					Assert.Equal(Job.JobSides.Right, j.JobSide);

					j.JobNumber = "999";
					j = device.DeviceGet(j);
					Assert.False(j.JobSuccess);
					// A refused job comes back with JobSuccess false and the host's STATUS line in
					// JobResponse.
					Assert.Equal("Unable to get job STATUS=1;No such job", j.JobResponse);

					// An id the host never gave out is answered STATUS=5, and the device inits again.
					j.JobNumber = "101";
					// The host never gave out 77, so it answers STATUS=5. The device inits, gets
					// id 2 and asks for 101 again; asked lists 101 once for this round, so the
					// refused request never reached the job table.
					j.OMA.OMADeviceID = "77";
					j = device.DeviceGet(j);
					Assert.True(j.JobSuccess, j.JobResponse);
					Assert.Equal("2", j.OMA.OMADeviceID);
					Assert.Equal(new[] { "101", "102", "999", "101" }, asked);
					Assert.Equal(new[] { "EDG:1", "EDG:1", "EDG:1", "EDG:2" }, passed.Select(p => p.OMA.OMADeviceType + ":" + p.OMA.OMADeviceID));

					// Stored job 101 is sent under a new number with a TRC OMA block and j's Com,
					// so it goes out on the open port; got receives it from OnHostGotJob.
					Job up = StepOneTwoTests.Jobs()["101"];
					up.JobNumber = "555";
					up.Com = j.Com;
					up.OMA = OmaJob("", "TRC", "DBL;SPH", 22).OMA;
					up = device.DeviceSend(up);
					Assert.True(up.JobSuccess, up.JobResponse);
					Job h = TraceTests.Next(got);
					Assert.Equal("555", h.JobNumber);
					Assert.Equal("TRC", h.OMA.OMADeviceType);
					Assert.Equal(-1.5M, h.Left.Prescription.SpherePower);
					Assert.Equal(galraVel.ShapeToDouble(up.Right.Tracer.Shape), galraVel.ShapeToDouble(h.Right.Tracer.Shape));

					Job right = StepOneTwoTests.Jobs()["102"];
					right.JobNumber = "556";
					right.Com = j.Com;
					right.OMA = up.OMA;
					right = device.DeviceSend(right);
					Assert.True(right.JobSuccess, right.JobResponse);
					h = TraceTests.Next(got);
					Assert.Equal(Job.JobSides.Right, h.JobSide);
					// The right-only upload reaches the host with an empty left shape.
					Assert.Equal("", h.Left.Tracer.Shape);
				}
				finally {
					device.DeviceStop();
					host.HostStop();
				}
			}
		}

		[Fact]
		public void OmaDeviceInitsOnceMoreWhenTheHostAsksForIt() {
			using (new NullModem(27, 28)) {
				galraVel device = Trial.Create();
				Job j = OmaJob("101", "EDG", "DBL", 27);
				device.DeviceStart(j);
				// This PortEnd on COM28 plays the host by hand.
				using (var host = new PortEnd(28)) {
					// A host that answers every job request STATUS=5, however often the device inits.
					int inits = 0;
					new Thread(() => {
						try {
							// Next throws once the device has stopped asking, which ends the loop.
							while (true) {
								string p = host.Next("\u001d");
								string ans = "ANS=1\r\nSTATUS=5;\"Need initialization\"\r\n";
								// REQ=INI gets STATUS=0 and is counted, the ANS=INI that follows
								// gets DEF with id 1, and every other packet gets STATUS=5.
								if (p.Contains("REQ=INI")) {
									inits++;
									ans = "ANS=INI\r\nSTATUS=0\r\n";
								}
								else if (p.Contains("ANS=INI"))
									ans = "ANS=INI\r\nSTATUS=0\r\nDEF=EDG;1\r\n";
								// Each answer starts with ACK 0x06 for the device's packet, then
								// the frame FS … RS GS.
								host.Write(System.Text.Encoding.ASCII.GetBytes("\u0006\u001c" + ans + "\u001e\u001d"));
							}
						}
						catch (Exception) {
						}
					}) { IsBackground = true }.Start();
					try {
						foreach (Func<Job, Job> exchange in new Func<Job, Job>[] { device.DeviceGet, device.DeviceSend }) {
							// The id is cleared so that each exchange starts from an init.
							j.OMA.OMADeviceID = "";
							Job answer = null;
							// Runs on its own thread so that Join(60000) fails the test, instead
							// of hanging it, if the device never stops asking.
							var t = new Thread(() => answer = exchange(j)) { IsBackground = true };
							t.Start();
							Assert.True(t.Join(60000), "still asking");
							Assert.False(answer.JobSuccess);
							Assert.Contains("STATUS=5", answer.JobResponse);
						}
						// Two inits for each of the two exchanges: one at the start and one more
						// after STATUS=5, after which the exchange returns the refusal.
						Assert.Equal(4, inits);
					}
					finally {
						device.DeviceStop();
					}
				}
			}
		}

		/// <summary>
		/// Sends one packet as a device does, framed 0x1C ... 0x1E 0x1D, and returns the host's
		/// acknowledgement and answer, acknowledging the answer in turn.
		/// </summary>
		internal static string Ask(PortEnd port, string packet) {
			port.Write(System.Text.Encoding.ASCII.GetBytes("\u001c" + packet + "\u001e\u001d"));
			// Next reads up to the GS, so the text returned starts with the host's ACK ahead of
			// the framed answer, as the string at 916 shows.
			string answer = port.Next("\u001d");
			port.Write(new byte[] { 0x06 });
			return answer;
		}

		[Fact]
		public void OmaHostInitsDevicesAndTakesUploads() {
			var got = new BlockingCollection<Job>();
			using (new NullModem(23, 24)) {
				galraVel host = Trial.Create();
				host.OnHostGotJob += (s, e) => got.Add(e.j);
				// A line has one ack slot: an answer whose ack comes in with the next packet waits
				// out this timeout, busy, and a short one keeps that from running on past the test.
				host.OMAWaitForAckTimeout = 500;
				// The library host listens on COM23; the tracer end is COM24.
				host.HostStart(new ComCfg { DeviceType = ComCfg.DeviceTypes.OMA, Port = "23" });
				try {
					using (var tracer = new PortEnd(24)) {
						Assert.Equal("\u0006\u001cANS=INI\r\nSTATUS=0;\"OK\"\r\n\u001e\u001d", Ask(tracer, "REQ=INI\r\n"));

						string ini = "ANS=INI\r\nDEF=SHOP\r\nDEV=TRC\r\nVEN=ACME\r\nD=DBL;SPH\r\n" +
							"TRCFMT=1;400;E;R;F\r\nTRCFMT=3;1000;E;R;F\r\nTRCFMT=2;800;E;R;F\r\nZFMT=1;400;E;R;F\r\nZFMT=1;800;E;R;F\r\n" +
							"CRIBFMT=1;100;E;R;F\r\nSTHKFMT=1;400;E;2;R\r\nSTHKFMT=1;400;E;5;R\r\nDRLFMT=A\r\nDRLFMT=E\r\nDRLFMT=B\r\n";
						// From several formats offered per kind, the answer names one each:
						// TRCFMT=3;1000 of three, ZFMT with 800 of two, STHKFMT with 5 of two,
						// DRLFMT=E of A, E, B. DEF gets id 1.
						Assert.Equal("\u0006\u001cANS=INI\r\nSTATUS=0;\"OK\"\r\nDEF=\"SHOP\";1\r\nTRCFMT=3;1000;E;R;F\r\nZFMT=1;800;E;R;F\r\n" +
							"CRIBFMT=1;100;E;R;F\r\nSTHKFMT=1;400;E;5;R\r\nDRLFMT=E\r\n\u001e\u001d", Ask(tracer, ini));
						// With this flag set, the same init gets TRCFMT=1;400 and the next id, 2.
						host.bRestrictMaxTraceModeToAscii = true;
						Assert.Contains("DEF=\"SHOP\";2\r\nTRCFMT=1;400;E;R;F\r\nZFMT", Ask(tracer, ini));

						// Id 9 was never given out, so the request is answered with STATUS=5.
						Assert.Contains("ANS=9\r\nSTATUS=5;\"Need initialization\"", Ask(tracer, "REQ=9\r\nJOB=300\r\n"));
						// Of the two formats offered, the host picks TRCFMT=1;400, the one the
						// flag at 923 allows.
						Assert.Contains("ANS=2\r\nJOB=300\r\nSTATUS=0;\"OK\"\r\nTRCFMT=1;400;E;R;F\r\n\u001e",
							Ask(tracer, "REQ=2\r\nJOB=300\r\nTRCFMT=3;1000;E;R;F\r\nTRCFMT=1;400;E;R;F\r\n"));

						// The R values 2500…2530 read back as 25.0…25.3, each ZZ line becomes one
						// HeightMatrix row, and the B in SURFMT gives the Back surface side.
						string upload = "ANS=2\r\nJOB=300\r\nDO=B\r\nDBL=17.50\r\nTRCFMT=1;4;E;R;F\r\nR=2500;2510\r\nR=2520;2530\r\n" +
							"SURFMT=1;R;B;2;2;0.5;0.5\r\nZZ=1.1;1.2\r\nZZ=1.3;1.4\r\n";
						Assert.Contains("ANS=2\r\nJOB=300\r\nSTATUS=0", Ask(tracer, upload));
						Job j = TraceTests.Next(got);
						Assert.Equal("300", j.JobNumber);
						Assert.Equal("TRC", j.OMA.OMADeviceType);
						Assert.Equal("ACME", j.OMA.OMAVendor);
						Assert.Equal(17.5M, j.Left.Tracer.DistanceBetweenLenses);
						Assert.Equal(new[] { 25.0, 25.1, 25.2, 25.3 }, galraVel.ShapeToDouble(j.Right.Tracer.Shape));
						Assert.Equal(galraVel.ShapeFlipSideLeft(j.Right.Tracer.Shape), j.Left.Tracer.Shape);
						Assert.Equal(new[] { "1.1;1.2", "1.3;1.4" }, j.Right.Surface.HeightMatrix.Select(h => h.Row));
						Assert.Equal(SurfaceData.SurfaceSides.Back, j.Right.Surface.SurfaceSide);

						// The job goes through XmlSerializer and back; the packet text ends before the RS.
						Job back = (Job)new XmlSerializer(typeof(Job)).Deserialize(new StringReader(JobXmlTests.Xml(j)));
						Assert.EndsWith("ZZ=1.3;1.4", back.OMA.OMAOriginalData);

						// T lines are the thickness; a header may be an upload's last line.
						foreach (string last in new[] { "TRCFMT", "ZFMT", "CRIBFMT", "STHKFMT", "SURFMT" }) {
							// For each kind of header in last place, T=50;60 becomes a
							// SurfaceThickness of 0.5 and 0.6, and the trailing header with
							// nothing after it still lets the upload through.
							Assert.Contains("STATUS=0", Ask(tracer, "ANS=2\r\nJOB=301\r\nSTHKFMT=1;2;E;R;F\r\nR=100;110\r\nT=50;60\r\n" + last + "=1;4;E;L;F\r\n"));
							Assert.Equal(new[] { 0.5, 0.6 }, galraVel.ShapeToDouble(TraceTests.Next(got).Right.Tracer.SurfaceThickness));
						}
					}
				}
				finally {
					// Stopping in finally frees COM23 even after a failed assert.
					host.HostStop();
				}
			}
		}
	}
}
