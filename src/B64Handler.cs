using System;
using System.Text;

namespace galraVel {
	/// <summary>
	/// Wraps the registration codes in Base64 and back, so they can be read out and typed in.
	/// </summary>
	public class B64Handler {
		public static string EncodeString(string s) {
			return Convert.ToBase64String(Encoding.ASCII.GetBytes(s));
		}

		/// <summary>
		/// Text that is not Base64 throws FormatException.
		/// </summary>
		public static string DecodeString(string s) {
			return Encoding.ASCII.GetString(Convert.FromBase64String(s));
		}
	}
}
