/*
 * Keeps a per-machine trial licence for the program and sends jobs to lens-processing devices.
 * GetExpireDate stores the first-run and expiry dates in the current user's registry,
 * TripleDES-encrypted under the Windows ProductId. ExpireCheck reads that expiry date, warns or
 * blocks, and runs a challenge/reply dialog that can rewrite the date or set it to "Never". The
 * file also declares event argument types and delegates, fixed binary layouts for several device
 * protocols, and OMA helper types. DeviceSend performs the OMA INI handshake when no device ID is
 * known and then sends the job, starting INI and the request once more if the device answers with
 * a 5xx STATUS.
 */
#region Namespaces
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.IO;
using System.Collections;
using Microsoft.Win32;
using System.Drawing.Printing;
using System.Security.Cryptography;
using System.Text;
#endregion

namespace galraVel
{
public partial class galraVel
{
		#region Class Fields
        /// <summary>
        /// Static, so one value is shared by every galraVel instance and a change made through one
        /// instance is seen by all of them.
        /// </summary>
        public static double sizeconversion = 100.0;
		public static double radiateoutby=1.0;
		#endregion
		#region Encryption/Registration functions
		/// <summary>
		/// Opens the per-user key writable and creates it if it is absent, so the GetValue and
		/// SetValue calls made through it always get a non-null key.
		/// </summary>
		private Microsoft.Win32.RegistryKey VerifyGroup()
		{
			Microsoft.Win32.RegistryKey retrnKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\ElbeTra Development\\galraVel",true);
			if(retrnKey==null)
				retrnKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\ElbeTra Development\\galraVel");
			return retrnKey;
		}
		/// <summary>
		/// Returns Default when the value is missing; a value that is not a string makes the cast
		/// throw InvalidCastException.
		/// </summary>
		private string LoadRegKey(string KeyName,string Default)
		{
			Microsoft.Win32.RegistryKey group = VerifyGroup();
			string value = (string)group.GetValue(KeyName, Default);
			return value;
		}
		/// <summary>
		/// A string argument is stored as a string value and replaces any earlier value under the
		/// same name.
		/// </summary>
		private void SaveRegKey(string KeyName, string Value)
		{
			Microsoft.Win32.RegistryKey group = VerifyGroup();
			group.SetValue(KeyName, Value);
		}
		
		/// <summary>
		/// Same open-or-create pattern as VerifyGroup, but under LocalMachine with a
		/// caller-supplied path; the key is opened writable even when the caller only reads from
		/// it.
		/// </summary>
		private Microsoft.Win32.RegistryKey VerifyGroup_LocalMachine(string group)
		{
			Microsoft.Win32.RegistryKey retrnKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(group,true);
			if(retrnKey==null)
				retrnKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(group);
			return retrnKey;
		}
		/// <summary>
		/// Used only to fetch the Windows ProductId, with a fixed fallback string that becomes the
		/// encryption password when the value is absent.
		/// </summary>
		private string LoadRegKey_LocalMachine(string GroupName,string KeyName,string Default)
		{
			Microsoft.Win32.RegistryKey group = VerifyGroup_LocalMachine(GroupName);
			string value = (string)group.GetValue(KeyName,Default);
			return value;
		}
		private void SaveRegKey_LocalMachine(string GroupName,string KeyName,string Value)
		{
			Microsoft.Win32.RegistryKey group = VerifyGroup_LocalMachine(GroupName);
			group.SetValue(KeyName,Value);
		}
		/// <summary>
		/// This overload shows a message box when decryption fails.
		/// </summary>
		private string DecryptString(string password, string encryptedString)
		{
			return DecryptString(password,encryptedString,true);
		}
		/// <summary>
		/// Base64-decodes the input, decrypts it with TripleDES using a key and IV taken from the
		/// password, and decodes the bytes with Encoding.Default; it returns null on any failure.
		/// </summary>
		private string DecryptString(string password, string encryptedString, bool showerror)
		{
			string plaintextout=null;
			try
			{
				Encoding ascii = Encoding.ASCII;
				// The key is the password cut or right-padded with '0' to KeyLength characters;
				// with a KeyLength of 8, "abc" would become "abc00000".
				string document = password;
				if(password.Length>KeyLength)
					document=password.Substring(0,KeyLength);
				else if(password.Length<KeyLength)
				{
					for(int i=KeyLength-document.Length,ii=0;ii<i;ii++)
						document=document.Insert(document.Length,"0");
				}
				// The IV comes from the same password, sized to ivLength instead, so both values
				// share their leading characters.
				string element = password;
				if(password.Length>ivLength)
					element=password.Substring(0,ivLength);
				else if(password.Length<ivLength)
				{
					for(int i=ivLength-element.Length,ii=0;ii<i;ii++)
						element=element.Insert(element.Length,"0");
				}
				// Malformed Base64 throws FormatException here, which the catch below turns into a
				// null result.
				byte[] cipherText = Convert.FromBase64String(encryptedString);
				System.IO.MemoryStream cipherStream = new System.IO.MemoryStream();
				System.Security.Cryptography.TripleDESCryptoServiceProvider tripleDESCryptoServiceProvider = new System.Security.Cryptography.TripleDESCryptoServiceProvider();
				ICryptoTransform transform = tripleDESCryptoServiceProvider.CreateDecryptor(ascii.GetBytes(document),ascii.GetBytes(element));
				// In Write mode the decrypted bytes collect in cipherStream; FlushFinalBlock
				// processes the last block and strips the padding, and without it the tail of the
				// text would be lost.
				System.Security.Cryptography.CryptoStream cryptStream = new System.Security.Cryptography.CryptoStream(cipherStream, transform, System.Security.Cryptography.CryptoStreamMode.Write);
				cryptStream.Write(cipherText, 0, cipherText.Length);
				cryptStream.FlushFinalBlock();
				cryptStream.Close();
				cipherStream.Flush();
				// Encoding.Default must match the encoding EncryptString used, or the round trip
				// changes non-ASCII text.
				plaintextout = System.Text.Encoding.Default.GetString(cipherStream.ToArray());
				cipherStream.Close();
			}
			catch(System.Exception ex)
			{
				if(showerror)
					MessageBox.Show(ex.Message.ToString(),"Error Decrypting",MessageBoxButtons.OK,MessageBoxIcon.Error);
				// Callers test for null; showerror false lets ExpireCheck show its own message
				// instead of this one.
				plaintextout=null;
			}
			return plaintextout;
		}
		private string EncryptString(string password, string unEncrytedString)
		{
			return EncryptString(password, unEncrytedString, true);
		}
		/// <summary>
		/// Mirrors DecryptString: it derives the same key and IV, encrypts the Encoding.Default
		/// bytes and returns Base64 so the result can be stored as a registry string. It returns
		/// null on failure.
		/// </summary>
		private string EncryptString(string password, string unEncrytedString, bool showerror)
		{
			string encryptedText = null;
			try
			{
				Encoding ascii = Encoding.ASCII;
				string document = password;
				if(password.Length>KeyLength)
					document=password.Substring(0,KeyLength);
				else if(password.Length<KeyLength)
				{
					for(int i=KeyLength-document.Length,ii=0;ii<i;ii++)
						document=document.Insert(document.Length,"0");
				}
				string element = password;
				if(password.Length>ivLength)
					element=password.Substring(0,ivLength);
				else if(password.Length<ivLength)
				{
					for(int i=ivLength-element.Length,ii=0;ii<i;ii++)
						element=element.Insert(element.Length,"0");
				}
				System.IO.MemoryStream cipherStream = new System.IO.MemoryStream();
				System.Security.Cryptography.TripleDESCryptoServiceProvider tripleDESCryptoServiceProvider = new System.Security.Cryptography.TripleDESCryptoServiceProvider();
				ICryptoTransform transform = tripleDESCryptoServiceProvider.CreateEncryptor(ascii.GetBytes(document), ascii.GetBytes(element));
				System.Security.Cryptography.CryptoStream cryptStream = new System.Security.Cryptography.CryptoStream(cipherStream,transform,System.Security.Cryptography.CryptoStreamMode.Write);
				cryptStream.Write(System.Text.Encoding.Default.GetBytes(unEncrytedString), 0, System.Text.Encoding.Default.GetBytes(unEncrytedString).Length);
				// Writes the final padded block; ToArray below would otherwise miss it.
				cryptStream.FlushFinalBlock();
				cryptStream.Close();
				cipherStream.Flush();
				encryptedText = Convert.ToBase64String(cipherStream.ToArray());
				cipherStream.Close();
			}
			catch(System.Exception ex)
			{
				if(showerror)
					MessageBox.Show(ex.Message.ToString(),"Error Encrypting",MessageBoxButtons.OK,MessageBoxIcon.Error);
				encryptedText=null;
			}
			return encryptedText;
		}
		/// <summary>
		/// Returns the plain expiry date text, or "Never". On the first run it also records an
		/// encrypted first-run date and sets expiry six days later.
		/// </summary>
		private string GetExpireDate()
		{
			// OMAFirstPos holds the encrypted first-run date; an empty result means this user has
			// never run the check.
			string str = LoadRegKey("OMAFirstPos","");
			if(str.Length==0)
			{
				str = DateTime.Now.ToShortDateString();
				// Encrypting under the ProductId ties the stored values to this machine's
				// ProductId.
				string defaultProductId = LoadRegKey_LocalMachine(@"SOFTWARE\Microsoft\Windows\CurrentVersion","ProductId","2NX2001");
				string encstr = EncryptString(defaultProductId,str);
				SaveRegKey("OMAFirstPos",encstr);
			}
			else
			{
				string txt2 = LoadRegKey_LocalMachine(@"SOFTWARE\Microsoft\Windows\CurrentVersion","ProductId","2NX2001");
				str=DecryptString(txt2,str);
				// A first-run date later than now means the clock was moved back; returning
				// yesterday makes ExpireCheck treat the licence as expired.
				if(DateTime.Parse(str)>DateTime.Now)
				{
					MessageBox.Show("Error with system clock!","Registration Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
					return DateTime.Now.AddDays(-1.0).ToShortDateString();
				}
			}
			// OMALastPos holds the encrypted expiry date, or the encrypted "Never" that
			// ExpireCheck writes after a 'Z' reply.
			str = LoadRegKey("OMALastPos","");
			if(str.Length==0)
			{
				// First run: expiry is six days out, saved encrypted and returned in plain text.
				str=DateTime.Now.AddDays(6).ToShortDateString();
				string defaultProductId = LoadRegKey_LocalMachine(@"SOFTWARE\Microsoft\Windows\CurrentVersion","ProductId","2NX2001");
				string encstr = EncryptString(defaultProductId,str);
				SaveRegKey("OMALastPos",encstr);
				return str;
			}
			else
			{
				string defaultProductId = LoadRegKey_LocalMachine(@"SOFTWARE\Microsoft\Windows\CurrentVersion","ProductId","2NX2001");
				// This overload shows its own error box if decryption fails and then yields null.
				str=DecryptString(defaultProductId,str);
			}
			return str;
		}
		/// <summary>
		/// Returns true when the program may go on and false when the licence has expired and the
		/// user leaves the dialog without registering.
		/// </summary>
		private bool ExpireCheck()
		{
			string expiredate=GetExpireDate();
			if(expiredate!="Never")
			{
				bool ShowFrm=false;
				bool IsTemp=false;
				// Starts at yesterday so that a date string that cannot be parsed counts as
				// expired.
				DateTime expDt = DateTime.Now.AddDays(-1.0);
				try
				{
					expDt=DateTime.Parse(expiredate);
				}
				catch
				{
				}
				// For example, an expiry three days ahead skips this branch and takes the next
				// one, which sets IsTemp so the user may still go on unregistered.
				if(expDt<DateTime.Now)
				{
					//expired
					ShowFrm=true;
					MessageBox.Show("IMPORTANT NOTICE:  You temporary software license expired "+expiredate+".  Please call 800-555-0199 for re-activation instructions.  Click \"OK\" to proceed to the re-activation screen.");
				}
				else if(expDt<DateTime.Now.AddDays(7))
				{
					//about to expire
					ShowFrm=true;
					IsTemp=true;
					// Days is truncated, so 2.9 days left is shown as 2.
					MessageBox.Show("IMPORTANT NOTICE:  You temporary software license is set to expire in "+expDt.Subtract(DateTime.Now).Days+" days, ("+expiredate+").  Please call 800-555-0199 for re-activation instructions.  Click \"OK\" to proceed to the re-activation screen.");
				}
				if(ShowFrm)
				{
					// The ASCII challenge built below is encrypted under this password to produce
					// code#1.
					string password = "PLACEHOLDER_CHALLENGE_KEY";
					DateTime now = DateTime.Now;
					// ToString("X10") always gives at least ten hex digits, so the last four are
					// always kept; "001A2B3C4D" gives "3C4D".
					string txt = now.GetHashCode().ToString("X10");
					if(txt.Length>4)
						txt=txt.Substring(txt.Length-4,4);
					byte[] asciiBytes = Encoding.ASCII.GetBytes(txt);
					// The first of the four characters is forced to 'H', so "3C4D" becomes "HC4D".
					asciiBytes[0]=(byte)'H';
					txt=Encoding.ASCII.GetString(asciiBytes);

					// Code#1 is EncryptString's output passed through B64Handler.EncodeString; the
					// user types code#2 into this prompt.
					Prompt promptFrm = new Prompt("Register Software","Please give sales the code#1 of "+B64Handler.EncodeString(EncryptString(password,txt))+"\r\nEnter the code#2 they provide below.\r\nPlease note the codes are CaSe SeNsItIve(0 is Zero, O is letter):","Registration Code", "", false, new System.Drawing.Font("Courier New", 10));
					promptFrm.SetContinueText("Register");
					// The abort option is relabelled only when the licence has not yet expired.
					if(IsTemp)
						promptFrm.SetAbortText("Abort, continue unregistered");
					// The dialog is shown again after each invalid reply and the loop ends only on
					// a valid reply or when the dialog returns something other than OK.
					while(promptFrm.ShowDialog()==DialogResult.OK)
					{
						try
						{
							string pw = "PLACEHOLDER_REPLY_KEY";
							// showerror is false, so a bad code produces only the single "Invalid
							// reply code!" box below.
							string plainText=DecryptString(pw,B64Handler.DecodeString(promptFrm.GetResult()),false);
							if(plainText!=null)
							{
								// The first character picks the outcome: 'Z' makes the licence
								// permanent; 'J' carries a new expiry date, and every 'J' in the
								// text is removed, not just the first.
								if(plainText[0]=='Z')
									expiredate="Never";
								else if(plainText[0]=='J')
									expiredate=plainText.Replace("J","");
								else
								{
									promptFrm.SetResult("");
									MessageBox.Show("Invalid reply code!","",MessageBoxButtons.OK,MessageBoxIcon.Error);
									continue;
								}
								// The new value is encrypted under the ProductId in the same form
								// GetExpireDate reads back from OMALastPos.
								string defaultProductId = LoadRegKey_LocalMachine(@"SOFTWARE\Microsoft\Windows\CurrentVersion","ProductId","2NX2001");
								expiredate=EncryptString(defaultProductId,expiredate);
								SaveRegKey("OMALastPos",expiredate);
							}
							else
							{
								promptFrm.SetResult("");
								MessageBox.Show("Invalid reply code!","",MessageBoxButtons.OK,MessageBoxIcon.Error);
								continue;
							}
						}
						catch
						{
							// Also reached when B64Handler or the indexing above throws, for
							// example plainText[0] on an empty string, so every bad input leads to
							// the same message.
							promptFrm.SetResult("");
							MessageBox.Show("Invalid reply code!","",MessageBoxButtons.OK,MessageBoxIcon.Error);
							continue;
						}
						// A valid reply has been stored, so the program may go on.
						return true;
					}
					// The dialog was dismissed: a licence that is about to expire returns true, an
					// expired one returns false.
					return IsTemp;
				}
			}
			// Reached for "Never" or when more than seven days remain.
			return true;
		}
		#endregion
		#region Events
		/// <summary>
		/// Carries one log line to OnLogEventHandler subscribers.
		/// </summary>
		public class OnLogEventArgs : EventArgs
        {
            public string LogString = "";

            public OnLogEventArgs(string LogString)
            {
                this.LogString = LogString;
            }
        }
        public delegate void OnLogEventHandler(object sender, OnLogEventArgs e);

        /// <summary>
        /// Carries a job number and, when the second constructor is used, the Job itself.
        /// </summary>
        public class OnHostEventArgs : EventArgs
        {
            public string JobNumber = "";
            public Job j;

            public OnHostEventArgs(string JobNumber)
            {
                this.JobNumber = JobNumber;
            }
            public OnHostEventArgs(string JobNumber, Job j)
            {
                this.JobNumber = JobNumber;
                this.j = j;
            }
        }
        public delegate void OnHostEventGotHandler(object sender, OnHostEventArgs e);
        /// <summary>
        /// Returns a Job, so a subscriber can supply the job data for the given number.
        /// </summary>
        public delegate Job OnHostEventNeedHandler(object sender, OnHostEventArgs e);
		#endregion
		#region Structures
		/// <summary>
		/// Field order is stx, header, two eyes, etx; the header and each eye are fixed-size blocks
		/// of ASCII fields.
		/// </summary>
		[StructLayout (LayoutKind.Sequential, Size=500)]
		private struct Lensmaker_Response
		{
			public byte stx;
			public Lensmaker_Header header;
			public Lensmaker_Eye eye1;
			public Lensmaker_Eye eye2;
			public byte etx;
		}

		/// <summary>
		/// With Pack=1 the fields sum to exactly 100 bytes: 10 + 1 + 5 + 84.
		/// </summary>
		[StructLayout (LayoutKind.Sequential, Pack=1, Size=100)]
		private struct Lensmaker_Header
		{
			[MarshalAs (UnmanagedType.ByValArray, SizeConst=10)]
			public char[] job;
			public byte eyeflag;
			[MarshalAs (UnmanagedType.ByValArray, SizeConst=5)]
			public char[] version;
			[MarshalAs (UnmanagedType.ByValArray, SizeConst=84)]
			public char[] reserv;
		}

		/// <summary>
		/// The fields sum to exactly 200 bytes: 128 bytes of data fields plus 72 reserved; all
		/// members are one byte wide, so no padding is added.
		/// </summary>
		[StructLayout (LayoutKind.Sequential, Size=200)]
		private struct Lensmaker_Eye
		{
			[MarshalAs (UnmanagedType.ByValArray, SizeConst=6)]
			public char[] lens_base;
			[MarshalAs (UnmanagedType.ByValArray, SizeConst=6)]
			public char[] lens_cross;
			[MarshalAs (UnmanagedType.ByValArray, SizeConst=6)]
			public char[] gt_actual;
			[MarshalAs (UnmanagedType.ByValArray, SizeConst=6)]
			public char[] gt_compen;
			[MarshalAs (UnmanagedType.ByValArray, SizeConst=6)]
			public char[] prism;
			[MarshalAs (UnmanagedType.ByValArray, SizeConst=4)]
			public char[] prism_axis;
			[MarshalAs (UnmanagedType.ByValArray, SizeConst=4)]
			public char[] cylinder_axis;
			[MarshalAs (UnmanagedType.ByValArray, SizeConst=4)]
			public char[] cribbing_diam;
			[MarshalAs (UnmanagedType.ByValArray, SizeConst=5)]
			public char[] horiz_decentration;
			[MarshalAs (UnmanagedType.ByValArray, SizeConst=5)]
			public char[] vert_decentration;
			[MarshalAs (UnmanagedType.ByValArray, SizeConst=6)]
			public char[] blank_front;
			[MarshalAs (UnmanagedType.ByValArray, SizeConst=6)]
			public char[] blank_back;
			[MarshalAs (UnmanagedType.ByValArray, SizeConst=4)]
			public char[] blank_diam;
			[MarshalAs (UnmanagedType.ByValArray, SizeConst=5)]
			public char[] blank_edge_thickness;
			[MarshalAs (UnmanagedType.ByValArray, SizeConst=6)]
			public char[] material_index;
			[MarshalAs (UnmanagedType.ByValArray, SizeConst=6)]
			public char[] tool_index;
			[MarshalAs (UnmanagedType.ByValArray, SizeConst=6)]
			public char[] prism_index;
			[MarshalAs (UnmanagedType.ByValArray, SizeConst=6)]
			public char[] block_base_curve;
			[MarshalAs (UnmanagedType.ByValArray, SizeConst=4)]
			public char[] block_diam;
			public byte lens_probe_method;
			[MarshalAs (UnmanagedType.ByValArray, SizeConst=6)]
			public char[] lap_base;
			[MarshalAs (UnmanagedType.ByValArray, SizeConst=6)]
			public char[] lap_cross;
			[MarshalAs (UnmanagedType.ByValArray, SizeConst=5)]
			public char[] pad_thickness;
			public byte lap_probe_method;
			[MarshalAs (UnmanagedType.ByValArray, SizeConst=4)]
			public char[] crib_hor;
			[MarshalAs (UnmanagedType.ByValArray, SizeConst=4)]
			public char[] crib_ver;
			[MarshalAs (UnmanagedType.ByValArray, SizeConst=72)]
			public char[] reserv;
    	}
		/// <summary>
		/// Packed to 24 bytes: stx 1, id 4, ver 5, command 3, job 10, etx 1.
		/// </summary>
		[StructLayout (LayoutKind.Sequential, Pack=1)]
		private struct Lensmaker_JobPacket
		{
			public byte stx;
			[MarshalAs (UnmanagedType.ByValArray, SizeConst=4)]
			public char[] id;
			[MarshalAs (UnmanagedType.ByValArray, SizeConst=5)]
			public char[] ver;
			[MarshalAs (UnmanagedType.ByValArray, SizeConst=3)]
			public char[] command;
			[MarshalAs (UnmanagedType.ByValArray, SizeConst=10)]
			public char[] job;		   
			public byte etx;	
		}

		/// <summary>
		/// Packed to 48 bytes per eye: 2 + 4 + 2 + 12 + 2 + 2 + 1 + 23.
		/// </summary>
		[StructLayout (LayoutKind.Sequential, Pack=1)]
		public struct WECO_TraceEye
		{
			public ushort eye;
			[MarshalAs (UnmanagedType.ByValArray, SizeConst=4)]
			public char[] reserved;
			public ushort sizing;
			[MarshalAs (UnmanagedType.ByValArray, SizeConst=12)]
			public char[] reserved2;
			public ushort framecurve;
			public ushort reserved3;
			public byte frameangle;
			[MarshalAs (UnmanagedType.ByValArray, SizeConst=23)]
			public char[] reserved4;
		}
		/// <summary>
		/// Packed to 1186 bytes. The points array is always 512 ushorts (1024 bytes) whatever
		/// numpoints says, and it is followed by crc and eom.
		/// </summary>
		[StructLayout (LayoutKind.Sequential, Pack=1)]
		public struct WECO_Trace
		{
			public byte som;
			public ushort id;
			public ushort mt;
			public ushort len;
			[MarshalAs (UnmanagedType.ByValArray, SizeConst=6)]
			public char[] jobnum;
			[MarshalAs (UnmanagedType.ByValArray, SizeConst=6)]
			public char[] reserved;
			public ushort packettype;
			public ushort packetflag;
			public ushort dbl;
			public ushort circ;
			[MarshalAs (UnmanagedType.ByValArray, SizeConst=28)]
			public char[] reserved2;
			public WECO_TraceEye right;
			public WECO_TraceEye left;
			public ushort numpoints;
			public ushort numbytes;
			public ushort pointformat;
			public ushort startpoint;
			[MarshalAs(UnmanagedType.ByValArray,SizeConst=512)]
			public ushort[] points;
			public ushort crc;
			public byte eom;
		}
		
		/// <summary>
		/// A single ushort wrapped in a struct so it can be marshalled as a 2-byte unit.
		/// </summary>
		[StructLayout (LayoutKind.Sequential, Pack=1)]
		public struct Optronics_Word
		{
			public ushort Value;
		}

		/// <summary>
		/// Packed to 10 bytes, with signed one-byte rsp and eom around four ushorts.
		/// </summary>
		[StructLayout (LayoutKind.Sequential, Pack=1)]
		public struct WECO_Response
		{
			public sbyte rsp;
			public ushort id;
			public ushort mt;
			public ushort len;
			public ushort crc;
			public sbyte eom;
		}
		/// <summary>
		/// One parsed OMA line; DeviceSend reads label and datastring from the lines OMAGetLines
		/// returns.
		/// </summary>
		private class OMALine
		{
			public string label;
			public byte[] databytes;
			public string datastring;
		}
		/// <summary>
		/// Implicit numbering gives PXX_XX=0 through PX_XXX=6; XXXXXXXXXX and VER are set to 10 and
		/// 11, so 7 to 9 have no name.
		/// </summary>
		private enum MyPadEnum
		{
			PXX_XX, 
			XX_XX,
			PXXX, //=2
			XX_X, //=3
			X_XXX, //=4
			PXX_X, //=5
			PX_XXX, //=6
			XXXXXXXXXX=10,
			VER=11
		}

		/// <summary>
		/// One signed byte laid out for marshalling.
		/// </summary>
		[StructLayout (LayoutKind.Sequential, Pack=1)]
		private struct OMA_BinaryChar
		{
			public sbyte val;
		}

		/// <summary>
		/// One signed 16-bit value laid out for marshalling.
		/// </summary>
		[StructLayout (LayoutKind.Sequential, Pack=1)]
		private struct OMA_BinaryInt16
		{
			public short val;
		}
		/// <summary>
		/// Implicit values Ack=0, Nak=1, TimeOut=2.
		/// </summary>
		private enum omapacketgotresponses{Ack,Nak,TimeOut};
		#endregion
		#region Methods

		#region Public methods
        /// <summary>
        /// Sends j to its configured device, records the outcome in JobSuccess and JobResponse, and
        /// returns the same Job instance.
        /// </summary>
        public Job DeviceSend(Job j)
        {
            // Cleared first so that every path which does not reach the success line reports
            // failure.
            j.JobSuccess = false;
            try
            {
               switch(j.Com.DeviceType)
                {
                    // These four device types are refused with a message and no I/O.
                    case ComCfg.DeviceTypes.StepOne:
                    case ComCfg.DeviceTypes.StepTwo:
                    case ComCfg.DeviceTypes.LensMaker150:
                    case ComCfg.DeviceTypes.LensMaker170:
                        j.JobSuccess = false;
                        j.JobResponse = "Please switch to server mode for this device.";
                        break;
                    case ComCfg.DeviceTypes.OMA://OMA
						
						bool doinit;
                        // An empty device ID means no INI handshake has been completed for this
                        // job's settings; once the ID is set, later sends skip straight to the job
                        // request.
                        if (j.OMA.OMADeviceID.Length == 0)
                        {
                            // Start by getting device
                            doinit = true;
                        }
                        else
							doinit = false;

						// A STATUS starting with 5 runs INI and the request once more; a second
						// one stands as the answer.
						bool reinited = false;
						while (true)
						{
							string itxt;
							byte[] ibuf;
							ArrayList ipackets;
							// Reset on each pass; only a first 5xx STATUS sets it, and that causes
							// one more pass.
							bool resend = false;
                            if (doinit)
                            {
                                // request init
                                if (DeviceSendOMAPacket("REQ=INI\r\n"))
                                {
                                    itxt = DeviceGetOMAPacket();
                                    ibuf = Encoding.ASCII.GetBytes(itxt);
                                    ipackets = OMAGetLines(ibuf, ibuf.Length);
                                    // A plain substring test on the whole reply, so a reply counts
                                    // as success if any part of it contains STATUS=0 or INFO=0.
                                    if (itxt.IndexOf("STATUS=0") != -1 || itxt.IndexOf("INFO=0") != -1)
                                    {
                                        // Answers the device's INI request with this side's
                                        // identity, D records and supported formats, closed by
                                        // ENDDEF.
                                        if (DeviceSendOMAPacket("ANS=INI\r\n" +
                                                "DEV=" + j.OMA.OMADeviceType + "\r\n" +
                                                "OMAV=" + j.OMA.OMAVersion + "\r\n" +
                                                "VEND=" + j.OMA.OMAVendor + "\r\n" +
                                                "MODEL=" + j.OMA.OMAModel + "\r\n" +
                                                "MODELNAME=\"" + j.OMA.OMAModelName + "\"\r\n" +
                                                "SN=" + j.OMA.OMASerialNumber + "\r\n" +
                                                "OPERID=" + j.OMA.OMAOperatorID + "\r\n" +
                                                "MACHINEID=" + j.OMA.OMAMachineID +
                                                CreateDRecords(j.OMA.OMAFields) +
                                                j.OMA.OMASupportTracerFormats +
                                                j.OMA.OMASupportZDataFormats +
                                                j.OMA.OMASupportCribFormats +
                                                j.OMA.OMASupportSurfaceThickFormats +
                                                j.OMA.OMASupportDrlFormats +
                                                "ENDDEF=GALRAVEL\r\n"))
                                        {
                                            itxt = DeviceGetOMAPacket();
                                            ibuf = Encoding.ASCII.GetBytes(itxt);
                                            ipackets = OMAGetLines(ibuf, ibuf.Length);
                                            if (itxt.IndexOf("STATUS=0") != -1 || itxt.IndexOf("INFO=0") != -1)
                                            {
                                                // The reply lists the device's DEF and its supported
                                                // formats, which are stored on j.OMA for later
                                                // downloads.
                                                for (int q = 0; q < ipackets.Count; q++)//Get supported OMA formats
                                                {
                                                    OMALine l = (OMALine)ipackets[q];
                                                    if (l.label == "DEF")
                                                    {
                                                        // Takes the text after the first ';' when there is
                                                        // one; a datastring of "TYPE;7" gives the device ID
                                                        // "7".
                                                        if (l.datastring.IndexOf(";") != -1)//Device=oma_device_type;oma_device_id
                                                            j.OMA.OMADeviceID = l.datastring.Substring(l.datastring.IndexOf(";") + 1);
                                                        else//Device=oma_device_type
                                                            j.OMA.OMADeviceID = l.datastring;
                                                        // Only a DEF line clears doinit, and doinit gates
                                                        // the job phase below.
                                                        doinit = false;
                                                    }
                                                    else if (l.label == "STHKFMT")
                                                    {
                                                        j.OMA.OMASupportSurfaceThickFormats = l.datastring;
                                                    }
                                                    else if (l.label == "TRCFMT")
                                                    {
                                                        j.OMA.OMATracerFormat = l.datastring;
                                                    }
                                                    else if (l.label == "ZFMT")
                                                    {
                                                        j.OMA.OMAZDataFormat = l.datastring;
                                                    }
                                                    else if (l.label == "CRIBFMT")
                                                    {
                                                        j.OMA.OMACribFormat = l.datastring;
                                                    }
                                                    else if (l.label == "DRLFMT")
                                                    {
                                                        j.OMA.OMADrlFormat = l.datastring;
                                                    }
                                                }
                                                // Without a DEF the job phase is skipped and the
                                                // loop ends, because resend is still false.
                                                if (doinit)
                                                    WriteLog(j.JobResponse="No DEF received");
                                            }
                                            else
                                                WriteLog(j.JobResponse="No response for ANS=INI");
                                        }
                                        else
                                            WriteLog(j.JobResponse="No ack for ANS=INI");
                                        
                                    }
                                    else
                                        WriteLog(j.JobResponse="No STATUS=0 for auto-init");

                                }
                                else
                                    WriteLog(j.JobResponse="No ack for REQ=INI");
                            }
							// Job phase: request the job, then answer with its download data.
							if (!doinit)
							{
								if (DeviceSendOMAPacket("REQ=" +
									j.OMA.OMADeviceID + "\r\n" +
									"JOB=" + j.JobNumber + "\r\n"))
								{
									itxt = DeviceGetOMAPacket();
									ibuf = Encoding.ASCII.GetBytes(itxt);
									ipackets = OMAGetLines(ibuf, ibuf.Length);
									if (itxt.IndexOf("STATUS=0") != -1 || itxt.IndexOf("INFO=0") != -1)
									{
										// FillOMADownload supplies the record text that follows
										// the JOB line.
										if (DeviceSendOMAPacket("ANS=" + j.OMA.OMADeviceID + "\r\n" +
                                                "JOB=" + j.JobNumber + "\r\n" + FillOMADownload(j)))
										{
											itxt = DeviceGetOMAPacket();
											ibuf = Encoding.ASCII.GetBytes(itxt);
											ipackets = OMAGetLines(ibuf, ibuf.Length);
											if(itxt.IndexOf("STATUS=0")!=-1 || itxt.IndexOf("INFO=0")!=-1)
											{
                                                // The only place JobSuccess becomes true.
                                                j.JobSuccess = true;
											}
											else
											{
                                                // Looks for a STATUS line; break leaves only this
                                                // for loop, and the while loop repeats when resend
                                                // is set.
                                                for (int q = 0; q < ipackets.Count; q++)
                                                {
                                                    OMALine l = (OMALine)ipackets[q];
                                                    if (l.label == "STATUS")
                                                    {
                                                        if (l.datastring.Length > 0 && (l.datastring[0] == '5') && !reinited)
                                                        {
                                                            // reinited allows at most one re-init per call, so a
                                                            // second 5xx STATUS is logged as the failure.
                                                            reinited = true;
                                                            doinit = true;
                                                            resend = true;
                                                            break;
                                                        }
                                                        else
                                                            WriteLog(j.JobResponse = "Unable to send job STATUS=" + l.datastring);
                                                    }
                                                }
											}
										}
										else
                                            WriteLog(j.JobResponse = "No response to sent job");
									}
									else
									{
										//Look for a status 500 reflecting error in def
										for (int q = 0; q < ipackets.Count; q++)
										{
											// Same 5xx handling as above, applied when the job
											// request itself is refused.
											OMALine l = (OMALine)ipackets[q];
											if (l.label == "STATUS")
											{
												if (l.datastring.Length > 0 && (l.datastring[0] == '5') && !reinited)
												{
													reinited = true;
													doinit = true;
													resend = true;
													break;
												}
												else
                                                    WriteLog(j.JobResponse = "Unable to send job STATUS=" + l.datastring);
											}
										}
									}
								}
								else
									WriteLog(j.JobResponse="No response for job REQ");

							}
							// Repeats with doinit true; the ID already stored in OMADeviceID is
							// replaced when the new DEF arrives.
							if (resend)
								continue;
							break;
						}
                        // Device types not listed in the switch leave JobSuccess false and
                        // JobResponse unchanged.
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any exception becomes a failed job whose response holds the message and, when
                // available, the stack trace.
                j.JobSuccess = false;
                j.JobResponse = ex.Message;
                if (ex.StackTrace != null)
                    j.JobResponse += "\r\n" + ex.StackTrace;
            }
            return j;
        }
		#endregion

		#endregion
	}
}
