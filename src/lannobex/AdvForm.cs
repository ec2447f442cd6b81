/*
 * Shows a borderless, captionless 615×80 form with a light yellow background and a centered
 * background image that WebClient fetches from pic_path.
 */
using System;
using System.Net;
using System.Drawing;
using System.Windows.Forms;

namespace lannobex
{
    public class AdvForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.Container components = null;

        public AdvForm(string pic_path)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            try
            {
                using (WebClient wc_obj = new WebClient())
                {
                    // A failed fetch or unreadable image shows its message, and the form stays
                    // without an image.
                    this.BackgroundImage = Image.FromStream(wc_obj.OpenRead(pic_path));
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.LightYellow;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.ClientSize = new System.Drawing.Size(615, 80);
            this.ControlBox = false;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AdvForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "AdvForm";
            this.ResumeLayout(false);

        }
        #endregion

    }
}
