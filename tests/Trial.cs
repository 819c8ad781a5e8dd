using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

// Mono's WinForms is not safe to use from two threads at once: the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace galraVel.Tests {
	/// <summary>
	/// Creates the library object as a user does who reads the trial notice and picks
	/// "Abort, continue unregistered": a timer on the test's thread answers each dialog as it opens.
	/// The prompt is one form shown again after a refused code, so a form counts as new each time
	/// it comes back into view. answer may type a code into the prompt and return true to press
	/// the continue button.
	/// </summary>
	static class Trial {
		public static galraVel Create(List<string> seen = null, Func<Prompt, bool> answer = null) {
			var handled = new List<Form>();
			var timer = new Timer { Interval = 50 };
			timer.Tick += (s, e) => {
				var open = new List<Form>();
				foreach (Form f in Application.OpenForms)
					if (f.Visible)
						open.Add(f);
				handled.RemoveAll(f => !open.Contains(f));
				foreach (Form f in open) {
					if (handled.Contains(f))
						continue;
					handled.Add(f);
					Prompt p = f as Prompt;
					if (p == null) {
						if (seen != null)
							seen.Add(MessageText(f));
						f.Close();
						continue;
					}
					Button abort = (Button)p.CancelButton, go = (Button)p.AcceptButton;
					if (seen != null)
						seen.Add("Prompt: " + go.Text + " / " + abort.Text);
					(answer != null && answer(p) ? go : abort).PerformClick();
				}
			};
			timer.Start();
			try {
				return new galraVel();
			}
			finally {
				timer.Stop();
				timer.Dispose();
			}
		}

		/// <summary>
		/// Mono's message box keeps its text in a private field rather than in a control.
		/// </summary>
		static string MessageText(Form f) {
			var field = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
			return field != null ? (string)field.GetValue(f) : f.Text;
		}
	}
}
