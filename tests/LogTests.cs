/*
 * Checks that WriteLog raises OnLog for every message but writes the file only once
 * DebugLogFileName is set: "first" is logged before the name is given, so the file holds one line
 * ending " : second".
 */
using System.IO;
using Xunit;

namespace galraVel.Tests {
	public class LogTests {
		[Fact]
		public void WriteLogRaisesOnLogAndAppendsToTheLogFile() {
			galraVel g = Trial.Create();
			string file = Path.GetFullPath("log-test.txt");
			File.Delete(file);
			var got = new System.Collections.Generic.List<string>();
			g.OnLog += (s, e) => got.Add(e.LogString);
			g.WriteLog("first");
			g.DebugLogFileName = file;
			g.WriteLog("second");

			Assert.Equal(new[] { "first", "second" }, got);
			string[] lines = File.ReadAllLines(file);
			Assert.Single(lines);
			Assert.EndsWith(" : second", lines[0]);
		}
	}
}
