// Stand-in for System.IO.Ports.SerialPort, compiled into the library only where the build is not
// on Windows. Mono's SerialPort cannot carry the library's jobs: its ReceivedBytesThreshold setter
// throws, it never raises DataReceived, and it cannot open a pseudo-terminal. This one opens the
// port name as a file path, e.g. COM3 in the working folder, one end of a socat null-modem pair:
//   socat pty,raw,echo=0,link=COM3 pty,raw,echo=0,link=COM4
// A reader thread queues what arrives and raises DataReceived. The line settings are kept but
// have no effect on a pty. Parity, StopBits, Handshake and SerialDataReceivedEventHandler are
// System.dll's own.
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace System.IO.Ports {
	public class SerialPort : IDisposable {
		public string PortName = "COM1";
		public int BaudRate = 9600;
		public int DataBits = 8;
		public Parity Parity = Parity.None;
		public StopBits StopBits = StopBits.One;
		public Handshake Handshake = Handshake.None;
		public bool DtrEnable;
		public bool RtsEnable;
		public int ReadTimeout = -1;
		public int WriteTimeout = -1;
		public int ReceivedBytesThreshold = 1;
		public string NewLine = "\n";

		/// <summary>
		/// The event argument is always null: System.dll gives no way to make one, and no handler
		/// reads it.
		/// </summary>
		public event SerialDataReceivedEventHandler DataReceived;

		private FileStream input;
		private FileStream output;
		private readonly List<byte> received = new List<byte>();
		private volatile bool open;
		private Thread reader;
		private Thread raiser;
		private readonly AutoResetEvent arrived = new AutoResetEvent(false);

		public SerialPort() {
			BaseStream = new PortStream(this);
		}

		public Stream BaseStream { get; private set; }

		public bool IsOpen {
			get { return open; }
		}

		public int BytesToRead {
			get { lock (received) return received.Count; }
		}

		public void Open() {
			if (open)
				throw new InvalidOperationException("The port is already open.");
			input = new FileStream(PortName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1);
			output = new FileStream(PortName, FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1);
			open = true;
			reader = new Thread(ReadLoop) { IsBackground = true, Name = PortName + " reader" };
			raiser = new Thread(RaiseLoop) { IsBackground = true, Name = PortName + " events" };
			reader.Start();
			raiser.Start();
		}

		public void Close() {
			if (!open)
				return;
			open = false;
			arrived.Set();
			reader.Join();
			if (Thread.CurrentThread != raiser)
				raiser.Join();
			input.Close();
			output.Close();
		}

		public void Dispose() {
			Close();
		}

		public void DiscardInBuffer() {
			lock (received) received.Clear();
		}

		public void DiscardOutBuffer() {
		}

		public void Write(string text) {
			byte[] b = Encoding.ASCII.GetBytes(text);
			Write(b, 0, b.Length);
		}

		public void WriteLine(string text) {
			Write(text + NewLine);
		}

		public void Write(byte[] buffer, int offset, int count) {
			if (!open)
				throw new InvalidOperationException("The port is closed.");
			output.Write(buffer, offset, count);
			output.Flush();
		}

		public int ReadByte() {
			byte[] b = new byte[1];
			Take(b, 0, 1);
			return b[0];
		}

		public int ReadChar() {
			return Encoding.ASCII.GetChars(new byte[] { (byte)ReadByte() })[0];
		}

		public string ReadExisting() {
			byte[] b;
			lock (received) {
				b = received.ToArray();
				received.Clear();
			}
			return Encoding.ASCII.GetString(b);
		}

		/// <summary>
		/// Waits up to ReadTimeout for the first byte, then takes what is there, up to count.
		/// </summary>
		private int Take(byte[] buffer, int offset, int count) {
			if (count == 0)
				return 0;
			DateTime until = ReadTimeout < 0 ? DateTime.MaxValue : DateTime.Now.AddMilliseconds(ReadTimeout);
			lock (received) {
				while (received.Count == 0) {
					if (!open)
						throw new InvalidOperationException("The port is closed.");
					TimeSpan left = until - DateTime.Now;
					if (left <= TimeSpan.Zero)
						throw new TimeoutException("The operation has timed out.");
					Monitor.Wait(received, left < TimeSpan.FromMilliseconds(100) ? left : TimeSpan.FromMilliseconds(100));
				}
				int n = Math.Min(count, received.Count);
				received.CopyTo(0, buffer, offset, n);
				received.RemoveRange(0, n);
				return n;
			}
		}

		[StructLayout(LayoutKind.Sequential)]
		private struct PollFd {
			public int fd;
			public short events;
			public short revents;
		}

		[DllImport("libc", SetLastError = true)]
		private static extern int poll([In, Out] PollFd[] fds, uint nfds, int timeout);

		/// <summary>
		/// Waits for input with poll, so that a closed port stops the loop and no read is left
		/// blocked on the file to take bytes meant for the next opener.
		/// </summary>
		private void ReadLoop() {
			PollFd[] fds = { new PollFd { fd = (int)input.SafeFileHandle.DangerousGetHandle(), events = 1 } };
			byte[] b = new byte[4096];
			while (open) {
				if (poll(fds, 1, 50) <= 0 || (fds[0].revents & 1) == 0) {
					if (fds[0].revents != 0)
						Thread.Sleep(50);
					continue;
				}
				int n = input.Read(b, 0, b.Length);
				if (n <= 0)
					continue;
				lock (received) {
					for (int i = 0; i < n; i++)
						received.Add(b[i]);
					Monitor.PulseAll(received);
				}
				arrived.Set();
			}
		}

		/// <summary>
		/// Raises DataReceived while bytes wait and a handler takes some; a handler that leaves
		/// them waits for the next arrival.
		/// </summary>
		private void RaiseLoop() {
			while (open) {
				arrived.WaitOne(100);
				int waiting = BytesToRead;
				while (open && waiting > 0 && waiting >= ReceivedBytesThreshold && DataReceived != null) {
					DataReceived(this, null);
					int left = BytesToRead;
					if (left >= waiting)
						break;
					waiting = left;
				}
			}
		}

		private class PortStream : Stream {
			private readonly SerialPort port;

			public PortStream(SerialPort port) {
				this.port = port;
			}

			public override int Read(byte[] buffer, int offset, int count) {
				return port.Take(buffer, offset, count);
			}

			public override void Write(byte[] buffer, int offset, int count) {
				port.Write(buffer, offset, count);
			}

			public override bool CanRead { get { return true; } }
			public override bool CanSeek { get { return false; } }
			public override bool CanWrite { get { return true; } }
			public override long Length { get { throw new NotSupportedException(); } }
			public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
			public override void Flush() { }
			public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
			public override void SetLength(long value) { throw new NotSupportedException(); }
		}
	}
}
