/*
 * Shows an About dialog with the running assembly's version, an image and credit labels, and
 * closes it from the OK menu item. The constructor rescales the controls through
 * CFUtilities.ResizeControls. On a Resize event, and only when Global.isPPC is set, they are
 * rescaled again, unless Global.HasScreenSizeChanged reports no change.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;

using System.Resources;

namespace Microsoft.Research.GaltaLix.Aura
{
	/// <summary>
    /// This module provides the About screen.
    /// </summary>
    public class AboutForm : System.Windows.Forms.Form
	{
        private Label labelVersion;
        private MainMenu mainMenu1;
        private MenuItem okMenuItem;
        private Label labelCredits1;
        private Label labelCredits2;
        private PictureBox pictureBox1;
        /// <summary>
        /// Passed by ref to Global.HasScreenSizeChanged, which may update it. It starts at 0.
        /// </summary>
        private int screenWidthAtLastResize = 0;

		public AboutForm()
		{
			InitializeComponent();
			// Replaces the designer's "Version" placeholder with the executing assembly's version
			// string.
			labelVersion.Text = Assembly.GetExecutingAssembly().GetName().Version.ToString();

			// Autoresize controls		
			DoSizeControls(false);
		}

		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AboutForm));
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.labelVersion = new System.Windows.Forms.Label();
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.okMenuItem = new System.Windows.Forms.MenuItem();
            this.labelCredits1 = new System.Windows.Forms.Label();
            this.labelCredits2 = new System.Windows.Forms.Label();
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(8, 0);
            this.pictureBox1.Size = new System.Drawing.Size(160, 80);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            // 
            // labelVersion
            // 
            this.labelVersion.ForeColor = System.Drawing.SystemColors.WindowText;
            this.labelVersion.Location = new System.Drawing.Point(8, 83);
            this.labelVersion.Size = new System.Drawing.Size(160, 22);
            this.labelVersion.Text = "Version";
            this.labelVersion.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.okMenuItem);
            // 
            // okMenuItem
            // 
            this.okMenuItem.Text = "OK";
            this.okMenuItem.Click += new System.EventHandler(this.okMenuItem_Click);
            // 
            // labelCredits1
            // 
            this.labelCredits1.Font = new System.Drawing.Font("Nina", 8F, System.Drawing.FontStyle.Regular);
            this.labelCredits1.ForeColor = System.Drawing.SystemColors.WindowText;
            this.labelCredits1.Location = new System.Drawing.Point(7, 105);
            this.labelCredits1.Size = new System.Drawing.Size(160, 32);
            this.labelCredits1.Text = "Development: Alex Doe, Sam Roe, Kim Poe";
            // 
            // labelCredits2
            // 
            this.labelCredits2.Font = new System.Drawing.Font("Nina", 8F, System.Drawing.FontStyle.Regular);
            this.labelCredits2.ForeColor = System.Drawing.SystemColors.WindowText;
            this.labelCredits2.Location = new System.Drawing.Point(7, 137);
            this.labelCredits2.Size = new System.Drawing.Size(160, 43);
            this.labelCredits2.Text = "Research: Lee Moe, Pat Loe, Chris Hoe, Jordan Vale";

            // 
            // AboutForm
            // 
            this.ClientSize = new System.Drawing.Size(176, 180);
            this.Controls.Add(this.labelVersion);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.labelCredits1);
            this.Controls.Add(this.labelCredits2);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Menu = this.mainMenu1;
            this.Text = "About A.U.R.A.";
            this.Resize += new System.EventHandler(this.AboutForm_Resize);
            this.Load += new System.EventHandler(this.AboutForm_Load);

        }
		#endregion

		private void okMenuItem_Click(object sender, EventArgs e)
		{
			this.Close();
		}

        private void AboutForm_Load(object sender, EventArgs e)
        {
            if (Global.isPPC)
            {
                labelVersion.Font = new Font("Nina", 10F, FontStyle.Bold);
            }
        }

        private void AboutForm_Resize(object sender, EventArgs e)
        {
            if (Global.isPPC)
                DoSizeControls(true);
        }

        /// <summary>
        /// The constructor passes false, so scaling always runs once. Resize passes true, so an
        /// unchanged screen width skips the work.
        /// </summary>
        private void DoSizeControls(bool fResizing)
        {
            // Optimization: If screen size hasn't changed, don't resize.
            if (fResizing && !Global.HasScreenSizeChanged(ref this.screenWidthAtLastResize))
                return;

            CFUtilities.ResizeControls(GetType().Name, this);
        }
    }
}
