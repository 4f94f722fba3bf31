/*
 * Static wrappers over MessageBox.Show that fix the caption, buttons and icon for each kind of
 * message. The two-button question variants turn the dialog result into a bool, while the
 * three-button one returns it unchanged.
 */
using System;
using System.Windows.Forms;

namespace Cobweb.CommonUtility.UI
{
    public class WinMessageBox
    {
        public static string MessageBoxTitle = "Information";

        public static void ShowActionMessageBox(string strMessage)
        {
            MessageBox.Show(strMessage, "Information", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        public static void ShowWarningMessageBox(string strMessage)
        {
            MessageBox.Show(strMessage, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }

        public static void ShowErrorMessageBox(string strMessage)
        {
            MessageBox.Show(strMessage, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }

        public static Boolean ShowQuestionMessageBox_OKCancel(string strMessage)
        {
            // True only for OK; pressing Cancel or closing the box gives false.
            return MessageBox.Show(strMessage, "Confirm", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk) == DialogResult.OK;
        }

        public static Boolean ShowQuestionMessageBox_YesNo(string strMessage)
        {
            return MessageBox.Show(strMessage, "Confirm", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) == DialogResult.Yes;
        }

        public static DialogResult ShowQuestionMessageBox_YesNoCancel(string strMessage)
        {
            // Returned unchanged so that callers can tell Cancel apart from No.
            return MessageBox.Show(strMessage, "Confirm", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Asterisk);
        }

        public static Boolean ShowDeleteMessageBox()
        {
            return ShowQuestionMessageBox_OKCancel("您确定要删除吗？");
        }

        public static void ShowExceptionMessageBox(Exception ex)
        {
            // Only the exception's Message is shown; the stack trace and any inner exceptions are
            // not.
            ShowErrorMessageBox(ex.Message);
        }

    }
}
