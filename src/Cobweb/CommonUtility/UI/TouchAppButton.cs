/*
 * A picture box that acts as a touch button. It switches to DownState on mouse down and back to
 * NormalState on mouse up. Each Click is raised as an OnButtonClicked event that passes the button
 * itself.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
namespace Cobweb.CommonUtility.UI
{
    //
    //触屏按钮
    //
    public class TouchAppButton : PictureBox
    {
        public Image NormalState { get; set; }
        public Image DownState { get; set; }
        public event DelButtonClicked OnButtonClicked;


        public TouchAppButton()
            : base()
        {
            this.MouseDown += new MouseEventHandler(AppButton_MouseDown);
            this.MouseUp += new MouseEventHandler(AppButton_MouseUp);
            this.Click += new EventHandler(AppButton_Click);
        }


        void AppButton_MouseUp(object sender, MouseEventArgs e)
        {
            // A null image leaves the current picture unchanged, so either state may be left
            // unset.
            if (NormalState != null) Image = NormalState;
        }

        void AppButton_MouseDown(object sender, MouseEventArgs e)
        {
            if (DownState != null) Image = DownState;
        }

        void AppButton_Click(object sender, EventArgs e)
        {
            if (OnButtonClicked != null)
            {
                OnButtonClicked(this);
            }
        }

       
        private void InitializeComponent()
        {
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            this.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
        }

    }
}
