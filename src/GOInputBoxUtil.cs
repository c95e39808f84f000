/*
 * Shows a borderless modal prompt at a caller-chosen screen position, with a label, a text box
 * pre-filled from value, and OK and Cancel buttons. The text box content is copied back into value
 * after the dialog closes. The dialog result is returned, and every control is disposed before
 * returning.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GOSyncUtils
{
	public class GOInputBoxUtil
    {
		/// <summary>
		/// Displays an Input Box.
		/// </summary>
		/// <param name="title">The input box title.</param>
		/// <param name="promptText">Text to show.</param>
		/// <param name="value">Value to show.</param>
		/// <param name="xpos">xposition of form.</param>
		/// <param name="ypos">yposition of form.</param>
		/// <returns></returns>
		public static DialogResult InputBox (string title, string promptText,
			ref string value, int xpos, int ypos)
		{
			Form form = new Form();
			Label label = new Label();
			TextBox textBox = new TextBox();
			Button buttonOk = new Button();
			Button buttonCancel = new Button();
			try
			{
				form.FormBorderStyle = FormBorderStyle.None;
				form.Text = title;
				label.Text = promptText;
				textBox.Text = value;

				label.Location = new Point(8, 8);
				label.Size = new Size(230, 15);
				label.TabIndex = 1;
				textBox.Location = new Point(8, 24);
				textBox.Size = new Size(232, 20);
				textBox.TabIndex = 2;
				buttonOk.Location = new Point(176, 48);
				buttonOk.Size = new Size(64, 24);
				buttonOk.Text = "&OK";
				// Setting DialogResult on a button makes a click close the modal form with that
				// result, so no click handlers are needed.
				buttonOk.DialogResult = DialogResult.OK;
				buttonOk.TabIndex = 3;
				buttonCancel.Location = new Point(104, 48);
				buttonCancel.Size = new Size(64, 24);
				buttonCancel.Text = "&Cancel";
				buttonCancel.DialogResult = DialogResult.Cancel;
				buttonCancel.TabIndex = 4;

				form.Location = new Point(xpos, ypos);
				form.Controls.AddRange(new Control[] {label,  textBox,  buttonOk,  buttonCancel});
				form.ClientSize = new Size(248, 80);
				// Enter triggers OK and Escape triggers Cancel.
				form.AcceptButton = buttonOk;
				form.CancelButton = buttonCancel;
				// Without Manual, the form would ignore the Location set above and use the default
				// start position.
				form.StartPosition = FormStartPosition.Manual;

				form.MinimizeBox = false;
				form.MaximizeBox = false;

				DialogResult dialogResult = form.ShowDialog();
				// The value is overwritten on Cancel too, so callers must check the returned
				// result before trusting it.
				value = textBox.Text;
				return dialogResult;
			}
			finally
			{
                // This runs even if ShowDialog throws, so the controls never outlive the call.
                buttonOk.Dispose();
                buttonCancel.Dispose();
                textBox.Dispose();
                label.Dispose();
                form.Dispose();
			}
		}
    }
}
