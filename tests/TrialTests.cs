/*
 * Creates the object through Trial, typing a code at the first prompt and aborting at the second.
 * The test checks the dialog order (notice, prompt, refusal, same prompt) and that logging works
 * afterwards.
 */
using System.Collections.Generic;
using Xunit;

namespace galraVel.Tests {
	public class TrialTests {
		[Fact]
		public void InvalidCodeIsRefusedThenAbortContinuesUnregistered() {
			var seen = new List<string>();
			int asked = 0;
			galraVel g = Trial.Create(seen, p => {
				if (asked++ > 0)
					return false;
				p.SetResult("bm90IGEgY29kZQ==");
				return true;
			});

			Assert.Equal(4, seen.Count);
			Assert.StartsWith("IMPORTANT NOTICE:", seen[0]);
			Assert.StartsWith("Prompt: Register / Abort", seen[1]);
			Assert.Equal("Invalid reply code!", seen[2]);
			Assert.Equal(seen[1], seen[3]);
			string logged = null;
			g.OnLog += (s, e) => logged = e.LogString;
			g.WriteLog("unregistered");
			Assert.Equal("unregistered", logged);
		}
	}
}
