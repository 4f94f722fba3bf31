/*
 * Tests the WinForms helpers. FormShow is checked for placing a form in a panel and for reaching
 * the outermost form to call its ShowForm and SetRecordCount members. TouchAppButton is checked
 * for its image swap and click event. WinMessageBox is checked by letting a timer find the open
 * message box, read its text and click a named button.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Cobweb.CommonUtility.UI;
using Xunit;

namespace Cobweb.CommonUtility.Tests
{
    public class UiTests
    {
        /// <summary>
        /// An outer form as the library's callers write it: ShowForm and SetRecordCount.
        /// </summary>
        public class MainForm : Form
        {
            /// <summary>
            /// Each field records the last value passed in, so the test can see that FormShow
            /// reached this form.
            /// </summary>
            public Form ShownForm;
            public string RecordCount;

            public void ShowForm(Form form, string title, bool single)
            {
                // Title and single are ignored; only the form handed over is kept.
                ShownForm = form;
            }

            public string SetRecordCount
            {
                get { return RecordCount; }
                set { RecordCount = value; }
            }
        }

        /// <summary>
        /// Exposes the protected mouse and click handlers, so a press can be simulated without real
        /// input.
        /// </summary>
        public class PressableButton : TouchAppButton
        {
            public void Press()
            {
                OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            }

            public void Release()
            {
                OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
                // Click follows MouseUp as it would for a real click, which is what raises
                // OnButtonClicked.
                OnClick(EventArgs.Empty);
            }
        }

        [Fact]
        public void FormShowEmbedsFormsAndReachesTheOutermostForm()
        {
            using (MainForm main = new MainForm())
            using (Panel panel = new Panel())
            using (Form child = new Form())
            using (Form other = new Form())
            {
                main.Controls.Add(panel);
                // The label placed first lets the test check that ShowFormInPanel leaves the child
                // as the panel's only control.
                panel.Controls.Add(new Label());
                FormShow.ShowFormInPanel(child, panel);
                Assert.Same(child, panel.Controls.Cast<Control>().Single());
                Assert.Equal(DockStyle.Fill, child.Dock);

                FormShow.ShowFormByMdiParent(child, other);
                // The child sits in a panel inside main, so the call has to walk up to the
                // outermost form, main, and pass it the other form.
                Assert.Same(other, main.ShownForm);
                FormShow.SetParentFormStatusRecordCount(child, "12");
                Assert.Equal("12", main.RecordCount);
                // An outermost form without SetRecordCount is left alone.
                FormShow.SetParentFormStatusRecordCount(other, "3");
            }
        }

        [Fact]
        public void TouchAppButtonSwapsImagesAndRaisesClicks()
        {
            using (PressableButton button = new PressableButton { NormalState = new Bitmap(2, 2), DownState = new Bitmap(2, 2) })
            {
                TouchAppButton clicked = null;
                button.OnButtonClicked += btn => clicked = btn;
                button.Press();
                Assert.Same(button.DownState, button.Image);
                button.Release();
                Assert.Same(button.NormalState, button.Image);
                Assert.Same(button, clicked);
            }
        }

        /// <summary>
        /// Clicks the button of the message box that show opens, and returns show's result and the
        /// box's text.
        /// </summary>
        static T Answer<T>(string button, Func<T> show, out string text)
        {
            string shownText = null;
            // A Windows Forms timer ticks on the UI thread. show() blocks in the message box's
            // modal loop, which keeps pumping messages, so the tick can act on the open box.
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                // Finds the box by its type name. Until the box opens, the tick just returns and
                // tries again 100 ms later.
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(form => form.GetType().Name == "MessageBoxForm");
                if (box == null) return;
                // Stopping first makes sure the button is clicked only once.
                timer.Stop();
                shownText = (string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box);
                // Removes the "&" mnemonic marker, so "OK" matches a button labelled "&OK".
                box.Controls.OfType<Button>().Single(b => b.Text.Replace("&", "") == button).PerformClick();
            };
            timer.Start();
            T result = show();
            timer.Dispose();
            text = shownText;
            return result;
        }

        [Fact]
        public void WinMessageBoxReturnsTheClickedAnswer()
        {
            string text;
            Assert.True(Answer("OK", () => WinMessageBox.ShowQuestionMessageBox_OKCancel("go?"), out text));
            Assert.False(Answer("Cancel", () => WinMessageBox.ShowDeleteMessageBox(), out text));
            Assert.Equal("您确定要删除吗？", text);
            Assert.True(Answer("Yes", () => WinMessageBox.ShowQuestionMessageBox_YesNo("go?"), out text));
            Assert.False(Answer("No", () => WinMessageBox.ShowQuestionMessageBox_YesNo("go?"), out text));
            Assert.Equal(DialogResult.Cancel, Answer("Cancel", () => WinMessageBox.ShowQuestionMessageBox_YesNoCancel("go?"), out text));

            // Wraps the void call in a Func<int> so Answer can click its OK button and capture the
            // text.
            Answer("OK", () => { WinMessageBox.ShowExceptionMessageBox(new InvalidOperationException("line stopped")); return 0; }, out text);
            Assert.Equal("line stopped", text);
        }
    }
}
