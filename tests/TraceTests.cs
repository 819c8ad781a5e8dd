/*
 * Starts a host galraVel on one end of a NullModem pair and plays the tracer on the other end
 * through PortEnd, writing either a binary WECO frame or FTX text. OnHostGotJob pushes each parsed
 * job into a BlockingCollection, and the test thread takes it from there and checks the job's
 * fields and the acknowledgement bytes the tracer received.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Xunit;

namespace galraVel.Tests {
	/// <summary>
	/// Tracers that upload a trace to the host: the test writes what the tracer sends.
	/// </summary>
	public class TraceTests {
		/// <summary>
		/// The handler runs off the test thread; the BlockingCollection carries the job across.
		/// </summary>
		static galraVel Host(ComCfg.DeviceTypes type, int port, BlockingCollection<Job> got) {
			galraVel host = Trial.Create();
			host.OnHostGotJob += (s, e) => got.Add(e.j);
			host.HostStart(new ComCfg { DeviceType = type, Port = port.ToString() });
			return host;
		}

		internal static Job Next(BlockingCollection<Job> got) {
			Job j;
			// Waits 5000 ms and fails with a message instead of hanging.
			Assert.True(got.TryTake(out j, 5000), "no job reached OnHostGotJob");
			return j;
		}

		/// <summary>
		/// A WECO frame: the marshalled trace between 0x16 and 0x19, each data byte that equals a
		/// framing byte or ESC sent as ESC and the byte with its high bit set.
		/// </summary>
		static byte[] WecoFrame(galraVel.WECO_Trace trace) {
			// The struct is copied through an unmanaged buffer so the bytes follow its marshalled
			// layout; the buffer is freed once copied.
			int size = Marshal.SizeOf(typeof(galraVel.WECO_Trace));
			IntPtr p = Marshal.AllocHGlobal(size);
			Marshal.StructureToPtr(trace, p, false);
			byte[] raw = new byte[size];
			Marshal.Copy(p, raw, 0, size);
			Marshal.FreeHGlobal(p);

			// The first and last raw bytes are som and eom, so they are replaced by literal
			// framing bytes and only the inner bytes are escaped. For example, dbl's 0x19 goes out
			// as 0x1B 0x99.
			var frame = new List<byte> { 0x16 };
			for (int i = 1; i < raw.Length - 1; i++) {
				if (raw[i] == 0x16 || raw[i] == 0x19 || raw[i] == 0x1b)
					frame.AddRange(new byte[] { 0x1b, (byte)(raw[i] | 0x80) });
				else
					frame.Add(raw[i]);
			}
			frame.Add(0x19);
			return frame.ToArray();
		}

		[Fact]
		public void WecoTraceIsAcknowledgedAndHandedOn() {
			var got = new BlockingCollection<Job>();
			using (new NullModem(17, 18)) {
				galraVel host = Host(ComCfg.DeviceTypes.WecoTraceIorII, 17, got);
				try {
					using (var tracer = new PortEnd(18)) {
						// dbl 0x19 is 25, which comes back as a DBL of 25 on both sides and also
						// forces an escape in the frame. The reserved arrays are sized to their
						// marshalled lengths.
						var trace = new galraVel.WECO_Trace {
							som = 0x16, eom = 0x19, jobnum = "123456".ToCharArray(), dbl = 0x19,
							reserved = new char[6], reserved2 = new char[28],
							right = new galraVel.WECO_TraceEye { reserved = new char[4], reserved2 = new char[12], reserved4 = new char[23] },
							left = new galraVel.WECO_TraceEye { reserved = new char[4], reserved2 = new char[12], reserved4 = new char[23] },
							startpoint = 2500, points = new ushort[512]
						};
						// The first 128 points rise by one unit each from 2500, and the rest stay
						// at 2500.
						for (int i = 0; i < 511; i++)
							trace.points[i] = (ushort)(2500 + (i < 128 ? i : 0));
						tracer.Write(WecoFrame(trace));

						Job j = Next(got);
						// A WECO frame is acknowledged with a single ACK.
						Assert.Equal("\x06", tracer.Next("\x06"));
						Assert.Equal("123456", j.JobNumber);
						Assert.Equal(25M, j.Right.Tracer.DistanceBetweenLenses);
						Assert.Equal(25M, j.Left.Tracer.DistanceBetweenLenses);
						double[] right = galraVel.ShapeToDouble(j.Right.Tracer.Shape);
						Assert.Equal(512, right.Length);
						Assert.Equal(25.0, right[0]);
						Assert.Equal(25.5, right[51]);
						Assert.Equal(26.27, right[128]);
						// The left shape is the right one mirrored by ShapeFlipSideLeft.
						Assert.Equal(galraVel.ShapeFlipSideLeft(right), galraVel.ShapeToDouble(j.Left.Tracer.Shape));
					}
				}
				finally {
					host.HostStop();
				}
			}
		}

		[Fact]
		public void FtxTraceIsAcknowledgedAndHandedOn() {
			var got = new BlockingCollection<Job>();
			using (new NullModem(19, 20)) {
				galraVel host = Host(ComCfg.DeviceTypes.FTX, 19, got);
				try {
					using (var tracer = new PortEnd(20)) {
						double[] shape = galraVel.GetSquare(400, 20);
						string rows = galraVel.ShapeFromDouble(shape) + "\r\n";
						// The message opens with ACK, then header lines (CIR3 carries the right
						// and then the left circumference), the radius rows, and EOT to end it.
						tracer.Write(Encoding.ASCII.GetBytes("\x06JOB 777\r\nID OP1\r\nCIR3 152.40 151.80\r\nAB 50.00 40.00\r\nDBL 18.00\r\nMBD 65\r\n" + rows + "\x04"));
						Job j = Next(got);
						// The host answers with two ACKs.
						Assert.Equal("\x06\x06", tracer.Next("\x06") + tracer.Next("\x06"));
						Assert.Equal("777", j.JobNumber);
						Assert.Equal("OP1", j.OMA.OMAOperatorID);
						Assert.Equal(152.40M, j.Right.Tracer.Circumference);
						Assert.Equal(151.80M, j.Left.Tracer.Circumference);
						Assert.Equal(40.00M, j.Left.Tracer.FrameB);
						Assert.Equal(18.00M, j.Left.Tracer.DistanceBetweenLenses);
						Assert.Equal(65M, j.Left.Prescription.MinimumBlankDiameter);
						// Compared after a round trip through text, since the rows carry only two
						// decimals.
						Assert.Equal(galraVel.ShapeToDouble(galraVel.ShapeFromDouble(shape)), galraVel.ShapeToDouble(j.Right.Tracer.Shape));
						Assert.Equal(galraVel.ShapeFlipSideLeft(j.Right.Tracer.Shape), j.Left.Tracer.Shape);

						// Here a blank line precedes the header and a single CIR value sets the
						// left circumference.
						tracer.Write(Encoding.ASCII.GetBytes("\x06\r\nJOB 778\r\nCIR 150.00\r\n" + rows + "\x04"));
						j = Next(got);
						Assert.Equal("778", j.JobNumber);
						Assert.Equal(150.00M, j.Left.Tracer.Circumference);
					}
				}
				finally {
					host.HostStop();
				}
			}
		}
	}
}
