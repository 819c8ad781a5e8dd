using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace galraVel.Tests {
	/// <summary>
	/// A null-modem pair made by socat: COM&lt;a&gt; and COM&lt;b&gt; in the working folder are
	/// the two ends. Each test takes its own pair of numbers.
	/// </summary>
	sealed class NullModem : IDisposable {
		readonly Process socat;
		readonly string[] links;

		public NullModem(int a, int b) {
			// A link left by an earlier run would point at another test's terminal.
			links = new[] { "COM" + a, "COM" + b };
			foreach (string link in links)
				File.Delete(link);
			socat = Process.Start(new ProcessStartInfo("socat", "pty,raw,echo=0,link=COM" + a + " pty,raw,echo=0,link=COM" + b) { UseShellExecute = false });
			for (int i = 0; i < 100 && !(File.Exists("COM" + a) && File.Exists("COM" + b)); i++)
				Thread.Sleep(50);
		}

		public void Dispose() {
			socat.Kill();
			socat.WaitForExit();
			foreach (string link in links)
				File.Delete(link);
		}
	}
}
