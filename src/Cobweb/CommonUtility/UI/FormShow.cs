/*
 * Helpers for hosting forms. One embeds a form without a border inside a panel. Two others climb
 * the ParentForm chain to the outermost form and reach its members by name through reflection:
 * they call a ShowForm method or set a SetRecordCount property.
 */
namespace Cobweb.CommonUtility.UI
{
    public class FormShow
    {
        //在Pane层中打开一个窗体-自动独占
        public static void ShowFormInPanel(System.Windows.Forms.Form frm, System.Windows.Forms.Panel pan)
        {
            // Removing whatever the panel already holds leaves the new form as its only control.
            pan.Controls.Clear();
            frm.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            // A form has to stop being top-level before a control can become its parent; setting
            // Parent while it is still top-level throws.
            frm.TopLevel = false;
            frm.Parent = pan;
            frm.Dock = System.Windows.Forms.DockStyle.Fill;
            frm.Left = (pan.Width - frm.Width) / 2;
            frm.Top = (pan.Height - frm.Height) / 2;
            frm.Show();
        }

        //通过MDI Parent打开子窗体
        public static void ShowFormByMdiParent(System.Windows.Forms.Form CurrentForm, System.Windows.Forms.Form ShowForm)
        {
            System.Windows.Forms.Form objMdiParent = CurrentForm;
            // Climbs until a form has no ParentForm, so a form nested several levels deep still
            // reaches the outermost one.
            while (true)
            {
                if (objMdiParent.ParentForm == null)
                    break;
                objMdiParent = objMdiParent.ParentForm;
            }
            // Late-bound call with the arguments (form, empty string, true). If the top form has
            // no public ShowForm method that accepts them, InvokeMember throws a
            // MissingMethodException.
            objMdiParent.GetType().InvokeMember("ShowForm", System.Reflection.BindingFlags.InvokeMethod, null, objMdiParent, new object[] { ShowForm, "", true });
        }

        public static void SetParentFormStatusRecordCount(System.Windows.Forms.Form CurrentForm, string RecordCount)
        {
            System.Windows.Forms.Form objMdiParent = CurrentForm;
            while (true)
            {
                if (objMdiParent.ParentForm == null)
                    break;
                objMdiParent = objMdiParent.ParentForm;
            }
            // When the top form has no such property, the count is dropped without any error.
            if (objMdiParent.GetType().GetProperty("SetRecordCount") != null)
            {
                objMdiParent.GetType().InvokeMember("SetRecordCount", System.Reflection.BindingFlags.SetProperty, null, objMdiParent, new object[] { RecordCount });
            }
        }
    }
}
