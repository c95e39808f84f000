/*
 * Drives GOInputBoxUtil.InputBox with a WinForms timer whose Tick runs on the test thread while
 * the dialog's message loop is pumping. Each tick records the form's title, control texts and
 * location, then types new text and clicks the chosen button.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GOSyncUtils;
using Xunit;

namespace GOSyncUtils.Tests
{
    public class GOInputBoxUtilTests
    {
        [Theory]
        [InlineData("&OK", DialogResult.OK)]
        [InlineData("&Cancel", DialogResult.Cancel)]
        public void ShowsPromptAndReturnsTypedText(string button, DialogResult expected)
        {
            string shown = null;
            Point location = Point.Empty;
            var timer = new Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                Form form = Application.OpenForms.Cast<Form>().FirstOrDefault();
                // The timer can tick before the dialog is open; returning leaves it running so the
                // next tick tries again.
                if (form == null)
                {
                    return;
                }
                timer.Stop();
                location = form.Location;
                shown = form.Text + "|" + string.Join("|", form.Controls.Cast<Control>().Select(c => c.Text));
                form.Controls.OfType<TextBox>().Single().Text = "typed words";
                form.Controls.OfType<Button>().Single(b => b.Text == button).PerformClick();
            };
            timer.Start();

            string value = "start";
            DialogResult result = GOInputBoxUtil.InputBox("Title", "Prompt:", ref value, 120, 90);
            timer.Dispose();

            // The expected texts run in Controls order: title, label, the text box seeded from the
            // ref value, then both buttons.
            Assert.Equal("Title|Prompt:|start|&OK|&Cancel", shown);
            Assert.Equal(new Point(120, 90), location);
            Assert.Equal(expected, result);
            // Both rows expect the typed text back, so Cancel is not expected to restore "start".
            Assert.Equal("typed words", value);
        }
    }
}
