using System;
using System.Drawing;
using System.Windows.Forms;

namespace galraVel {
	/// <summary>
	/// Asks for one line of text under a message. The continue button closes it with OK, the
	/// abort button or closing the window with Cancel.
	/// </summary>
	public class Prompt : Form {
		private Label messageLabel = new Label();
		private Label fieldLabel = new Label();
		private TextBox resultBox = new TextBox();
		private Button continueButton = new Button();
		private Button abortButton = new Button();

		public Prompt(string title, string message, string field, string defaultValue, bool password, Font messageFont) {
			Text = title;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterScreen;
			MaximizeBox = false;
			MinimizeBox = false;
			AutoSize = true;
			AutoSizeMode = AutoSizeMode.GrowAndShrink;

			messageLabel.Text = message;
			messageLabel.Font = messageFont;
			messageLabel.AutoSize = true;
			messageLabel.MaximumSize = new Size(600, 0);
			messageLabel.Location = new Point(12, 12);
			Controls.Add(messageLabel);

			int y = 24 + messageLabel.PreferredSize.Height;
			fieldLabel.Text = field;
			fieldLabel.AutoSize = true;
			fieldLabel.Location = new Point(12, y + 3);
			Controls.Add(fieldLabel);

			resultBox.Text = defaultValue;
			resultBox.UseSystemPasswordChar = password;
			resultBox.Location = new Point(24 + fieldLabel.PreferredWidth, y);
			resultBox.Width = 300;
			Controls.Add(resultBox);

			y += resultBox.Height + 12;
			SetText(continueButton, "Continue");
			continueButton.DialogResult = DialogResult.OK;
			continueButton.Location = new Point(12, y);
			Controls.Add(continueButton);

			SetText(abortButton, "Abort");
			abortButton.DialogResult = DialogResult.Cancel;
			abortButton.Location = new Point(200, y);
			Controls.Add(abortButton);

			AcceptButton = continueButton;
			CancelButton = abortButton;
		}

		/// <summary>
		/// The prompt is shown again after a refused code, so the last answer is cleared first.
		/// </summary>
		public new DialogResult ShowDialog() {
			DialogResult = DialogResult.None;
			return base.ShowDialog();
		}

		public void SetContinueText(string text) {
			SetText(continueButton, text);
		}

		public void SetAbortText(string text) {
			SetText(abortButton, text);
		}

		/// <summary>
		/// The button is sized to its text here: Mono does not resize a button whose text changes.
		/// </summary>
		private static void SetText(Button button, string text) {
			button.Text = text;
			button.Width = TextRenderer.MeasureText(text, button.Font).Width + 24;
		}

		public string GetResult() {
			return resultBox.Text;
		}

		public void SetResult(string text) {
			resultBox.Text = text;
		}
	}
}
