/*
 * Tests that a rich text box with click filtering on drops left button-down messages but still
 * takes focus, and switches its cursor between No and Default. xUnit builds a new instance per
 * test, so each test gets a freshly shown form, disposed afterward.
 */
using System;
using System.Windows.Forms;
using Xunit;

namespace IBM.Profiler.Visualizer.Tests
{
    public class SveRichTextBoxTests : IDisposable
    {
        /// <summary>
        /// Exposes protected WndProc and mouse enter/leave handlers so tests can drive them
        /// directly.
        /// </summary>
        private sealed class TestBox : SveRichTextBox
        {
            public void Send(int msg)
            {
                Message m = Message.Create(Handle, msg, IntPtr.Zero, IntPtr.Zero);
                WndProc(ref m);
            }

            public void RaiseMouseEnter() { OnMouseEnter(EventArgs.Empty); }

            public void RaiseMouseLeave() { OnMouseLeave(EventArgs.Empty); }
        }

        private const int WM_LBUTTONDOWN = 0x0201;
        private const int WM_LBUTTONUP = 0x0202;

        private readonly Form form = new Form();
        private readonly TestBox box = new TestBox();
        private readonly Button other = new Button { Top = 100 };

        public SveRichTextBoxTests()
        {
            form.Controls.Add(box);
            form.Controls.Add(other);
            // Showing the form creates the window handles that Handle and focus changes need.
            form.Show();
        }

        public void Dispose()
        {
            form.Dispose();
        }

        [Fact]
        public void ButtonDownIsDroppedWhileFilteringAndTheBoxStillTakesFocus()
        {
            int mouseDowns = 0;
            box.MouseDown += (s, e) => mouseDowns++;

            box.Send(WM_LBUTTONDOWN);
            Assert.Equal(1, mouseDowns);

            box.FilterMouseClickMessages = true;
            // Moving focus away first lets the Focused check show the filtered click took it back.
            other.Focus();
            box.Send(WM_LBUTTONDOWN);
            Assert.Equal(1, mouseDowns);
            Assert.True(box.Focused);
        }

        [Fact]
        public void CursorIsNoWhileFilteringOverTheBoxAndDefaultAfterLeaving()
        {
            box.FilterMouseClickMessages = true;

            box.RaiseMouseEnter();
            Assert.Equal(Cursors.No, box.Cursor);
            box.RaiseMouseLeave();
            Assert.Equal(Cursors.Default, box.Cursor);
            // Button-up arrives with no new enter, yet the cursor returns to No.
            box.Send(WM_LBUTTONUP);
            Assert.Equal(Cursors.No, box.Cursor);
        }
    }
}
