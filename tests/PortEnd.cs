using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using Xunit;

namespace galraVel.Tests {
	/// <summary>
	/// The machine's end of a line to the host, a NullModem pair or a socket, for a test that
	/// plays the machine: it writes raw bytes and collects what the host answers.
	/// </summary>
	sealed class PortEnd : IDisposable {
		readonly List<byte> got = new List<byte>();
		int taken;

		readonly Stream output;

		/// <summary>
		/// One end of a NullModem pair.
		/// </summary>
		public PortEnd(int port)
			: this(new FileStream("COM" + port, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1),
				new FileStream("COM" + port, FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1)) {
		}

		public PortEnd(Stream input, Stream output) {
			this.output = output;
			new Thread(() => {
				byte[] b = new byte[4096];
				try {
					for (int n; (n = input.Read(b, 0, b.Length)) > 0; )
						lock (got) {
							for (int i = 0; i < n; i++)
								got.Add(b[i]);
							Monitor.PulseAll(got);
						}
				}
				catch (IOException) {
				}
				catch (ObjectDisposedException) {
				}
			}) { IsBackground = true }.Start();
		}

		public void Write(byte[] b) {
			output.Write(b, 0, b.Length);
			output.Flush();
		}

		/// <summary>
		/// Waits up to five seconds for the text end and returns what came before it and the end
		/// itself; later calls go on from there. Bytes are read as Latin-1, one char each.
		/// </summary>
		public string Next(string end) {
			lock (got) {
				DateTime until = DateTime.Now.AddSeconds(5);
				int at;
				while ((at = Text().IndexOf(end, taken, StringComparison.Ordinal)) < 0 && DateTime.Now < until)
					Monitor.Wait(got, 100);
				Assert.True(at >= 0, "no " + end + " in " + Text().Substring(taken));
				string s = Text().Substring(taken, at + end.Length - taken);
				taken = at + end.Length;
				return s;
			}
		}

		string Text() {
			return Encoding.GetEncoding(28591).GetString(got.ToArray());
		}

		public void Dispose() {
			output.Close();
		}
	}
}
