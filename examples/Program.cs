using System;
using System.IO;
using System.Xml.Serialization;

namespace galraVel.Example {
	/// <summary>
	/// Uses the library as lab software does:
	///   host &lt;port&gt; &lt;devicetype&gt;          answers a machine on COM&lt;port&gt; (and on TCP 33511 for OMA)
	///   get &lt;port&gt; &lt;devicetype&gt; &lt;jobnumber&gt; fetches a job from a host
	///   send &lt;port&gt; &lt;jobfile.xml&gt;          sends a job to an OMA host
	/// Jobs are kept as &lt;jobnumber&gt;.xml in the working folder.
	/// </summary>
	static class Program {
		static readonly XmlSerializer serializer = new XmlSerializer(typeof(Job));

		static int Main(string[] args) {
			int words = args.Length == 0 ? 0 : args[0] == "get" ? 4 : args[0] == "host" || args[0] == "send" ? 3 : 0;
			if (words == 0 || args.Length != words) {
				Console.WriteLine("usage: host <port> <devicetype> | get <port> <devicetype> <jobnumber> | send <port> <jobfile.xml>");
				return 2;
			}

			galraVel g = new galraVel();
			g.OnLog += (s, e) => Console.WriteLine(e.LogString);

			switch (args[0]) {
				case "host":
					Host(g, args[1], Type(args[2]));
					return 0;
				case "get":
					Job j = new Job { JobNumber = args[3] };
					j.Com.Port = args[1];
					j.Com.DeviceType = Type(args[2]);
					// For OMA this program asks as an edger does.
					j.OMA.OMADeviceType = "EDG";
					j.OMA.OMAFields = "DBL;SPH;CYL;AX";
					j.OMA.OMASupportTracerFormats = "TRCFMT=1;400;E;R;F\r\n";
					return Report(g, j, g.DeviceGet);
				default:
					Job send = Load(args[2]);
					send.Com.Port = args[1];
					return Report(g, send, g.DeviceSend);
			}
		}

		static ComCfg.DeviceTypes Type(string name) {
			return (ComCfg.DeviceTypes)Enum.Parse(typeof(ComCfg.DeviceTypes), name, true);
		}

		static Job Load(string file) {
			using (var r = new StreamReader(file))
				return (Job)serializer.Deserialize(r);
		}

		static void Host(galraVel g, string port, ComCfg.DeviceTypes type) {
			g.OnHostNeedJob += (s, e) => {
				string file = e.JobNumber + ".xml";
				if (!File.Exists(file))
					return new Job { JobNumber = e.JobNumber, JobSuccess = false, JobResponse = "No such job" };
				Job j = Load(file);
				j.JobSuccess = true;
				return j;
			};
			g.OnHostGotJob += (s, e) => {
				using (var w = new StreamWriter(e.j.JobNumber + ".xml"))
					serializer.Serialize(w, e.j);
				Console.WriteLine("Saved " + e.j.JobNumber + ".xml");
			};
			g.HostStart(new ComCfg { Port = port, DeviceType = type });
			if (type == ComCfg.DeviceTypes.OMA)
				g.HostNetworkStart();
			Console.WriteLine("Hosting " + type + " on COM" + port + "; Enter stops.");
			Console.ReadLine();
			g.HostNetworkStop();
			g.HostStop();
		}

		static int Report(galraVel g, Job j, Func<Job, Job> exchange) {
			g.DeviceStart(j);
			try {
				j = exchange(j);
			}
			finally {
				g.DeviceStop();
			}
			Console.WriteLine("JobSuccess: " + j.JobSuccess);
			Console.WriteLine("JobResponse: " + j.JobResponse);
			serializer.Serialize(Console.Out, j);
			Console.WriteLine();
			return j.JobSuccess ? 0 : 1;
		}
	}
}
