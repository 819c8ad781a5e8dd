using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace galraVel.Tests {
	/// <summary>
	/// OMA over TCP: the host listens on port 33511; the tests connect on 127.0.0.1 only.
	/// </summary>
	public class OmaNetworkTests {
		const string Ini = "ANS=INI\r\nDEF=SHOP\r\nDEV=TRC\r\nD=DBL\r\nTRCFMT=1;4;E;R;F\r\n";

		static PortEnd Connect(out TcpClient client) {
			client = new TcpClient();
			client.Connect(IPAddress.Loopback, 33511);
			return new PortEnd(client.GetStream(), client.GetStream());
		}

		/// <summary>
		/// Runs init, a tracer request and an upload on one connection and returns the id the
		/// host gave.
		/// </summary>
		static string Trace(PortEnd tracer, string job) {
			Assert.Contains("STATUS=0", OmaSerialTests.Ask(tracer, "REQ=INI\r\n"));
			string answer = OmaSerialTests.Ask(tracer, Ini);
			string id = answer.Substring(answer.IndexOf("\";") + 2, 1);
			Assert.Contains("JOB=" + job + "\r\nSTATUS=0", OmaSerialTests.Ask(tracer, "REQ=" + id + "\r\nJOB=" + job + "\r\n"));
			Assert.Contains("STATUS=0", OmaSerialTests.Ask(tracer, "ANS=" + id + "\r\nJOB=" + job + "\r\nDBL=17\r\nTRCFMT=1;4;E;R;F\r\nR=2500;2510;2520;2530\r\n"));
			return id;
		}

		[Fact]
		public void TwoClientsEachRunTheirOwnExchange() {
			var got = new BlockingCollection<Job>();
			galraVel host = Trial.Create();
			host.OnHostGotJob += (s, e) => got.Add(e.j);
			host.HostNetworkStart();
			TcpClient a = null, b = null;
			try {
				using (PortEnd first = Connect(out a))
				using (PortEnd second = Connect(out b)) {
					Assert.Contains("STATUS=0", OmaSerialTests.Ask(first, "REQ=INI\r\n"));
					Assert.Equal("1", Trace(second, "41"));
					// A tracer request takes an id of its own too.
					Assert.Equal("3", Trace(first, "42"));
					Assert.Equal("41", TraceTests.Next(got).JobNumber);
					Assert.Equal("42", TraceTests.Next(got).JobNumber);
				}

				// Clients that hang up leave the host idle; reading their closed sockets again and
				// again kept a core busy.
				a.Close();
				b.Close();
				GC.Collect();
				GC.WaitForPendingFinalizers();
				TimeSpan cpu = Process.GetCurrentProcess().TotalProcessorTime;
				Thread.Sleep(2000);
				cpu = Process.GetCurrentProcess().TotalProcessorTime - cpu;
				Assert.True(cpu < TimeSpan.FromMilliseconds(1000), cpu.TotalMilliseconds + " ms of CPU in 2 s");

				// A client that goes away with data unread resets its connection; the next client is
				// still answered.
				using (PortEnd reset = Connect(out a)) {
					OmaSerialTests.Ask(reset, "REQ=INI\r\n");
					a.LingerState = new LingerOption(true, 0);
					a.Close();
				}
				using (PortEnd next = Connect(out b))
					Assert.Contains("STATUS=0", OmaSerialTests.Ask(next, "REQ=INI\r\n"));
			}
			finally {
				a.Close();
				b.Close();
				host.HostNetworkStop();
			}

			// Stopped, the port is free again and the tables start anew, also when a machine is
			// still connected as the host starts again.
			host.HostNetworkStart();
			try {
				using (PortEnd staying = Connect(out b)) {
					Assert.Contains("STATUS=0", OmaSerialTests.Ask(staying, "REQ=INI\r\n"));
					host.HostNetworkStart();
					using (PortEnd again = Connect(out a))
						Assert.Equal("1", Trace(again, "43"));
				}
				Assert.Equal("43", TraceTests.Next(got).JobNumber);
			}
			finally {
				a.Close();
				b.Close();
				host.HostNetworkStop();
			}
		}

		[Fact]
		public void ConnectionRequestMakesTheHostCallBack() {
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			string port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
			string con = "REQ=CON\r\nDEV=TRC\r\nIP=127.0.0.1\r\nPORT=" + port + "\r\n";
			galraVel host = Trial.Create();
			var got = new BlockingCollection<Job>();
			host.OnHostGotJob += (s, e) => got.Add(e.j);
			TcpClient a = null;
			try {
				using (new NullModem(25, 26)) {
					host.HostStart(new ComCfg { DeviceType = ComCfg.DeviceTypes.OMA, Port = "25" });
					using (var serial = new PortEnd(26)) {
						serial.Write(System.Text.Encoding.ASCII.GetBytes("\u001c" + con + "\u001e\u001d"));
						Assert.Equal("\u0006", serial.Next("\u0006"));
						Thread.Sleep(500);
						Assert.False(listener.Pending());
					}
					host.HostStop();
				}

				host.HostNetworkStart();
				using (PortEnd caller = Connect(out a)) {
					caller.Write(System.Text.Encoding.ASCII.GetBytes("\u001c" + con + "\u001e\u001d"));
					Assert.Equal("\u0006", caller.Next("\u0006"));
					Assert.True(listener.Server.Poll(5000000, SelectMode.SelectRead), "the host did not call back");
					using (TcpClient back = listener.AcceptTcpClient())
					using (var called = new PortEnd(back.GetStream(), back.GetStream()))
						Trace(called, "44");
					Assert.Equal("44", TraceTests.Next(got).JobNumber);
				}
			}
			finally {
				if (a != null)
					a.Close();
				listener.Stop();
				host.HostNetworkStop();
			}
		}
	}
}
