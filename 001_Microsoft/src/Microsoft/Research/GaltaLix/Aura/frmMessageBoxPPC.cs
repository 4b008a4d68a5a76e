using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace Microsoft.Research.GaltaLix.Aura
{
  // Summary:
  //     Displays a message box that contains a title, a scrollable message and
  //     one or two menu buttons that tell the user what has happened.
  public class frmMessageBoxPPC : System.Windows.Forms.Form
  {
    private System.Windows.Forms.MenuItem menuButton1;
    private System.Windows.Forms.MenuItem menuButton2;
    private System.Windows.Forms.Label lblMessage;
    private System.Windows.Forms.VScrollBar vScrollBar;
    private System.Windows.Forms.MainMenu mainMenu;

    private string m_sMessage = string.Empty;
    private string m_sTitle = string.Empty;
    private int m_nTextRowHeight = 0;
    private bool m_fInLandscapeMode = false;
    System.Windows.Forms.MessageBoxButtons m_mbButtons = 0;
    private int screenWidthAtLastResize = 0;

    //
    // Summary:
    //     Initializes a new instance of the frmMessageBoxPPC class using the specified
    //     title, text, buttons, and background color.
    //
    // Parameters:
    //   sTitle:
    //     The text to display in the title bar of the message box.
    //
    //   sMessage:
    //     The text to display in the message box.
    //
    //   mbButtons:
    //     One of the MessageBoxButtons values OK, OKCancel, YesNo or RetryCancel
    //     that specifies which buttons to display in the message box.
    //
    //   colorBackground:
    //     The background color of the message box.
    //
    // Exceptions:
    //   System.ApplicationException:
    //     The value in mbButtons is not one of the supported values.
    public frmMessageBoxPPC(string sTitle, string sMessage, MessageBoxButtons mbButtons, Color colorBackground)
    {
      InitializeComponent();

      m_sTitle = sTitle;
      m_sMessage = sMessage;
      m_mbButtons = mbButtons;

      // Populate controls...
      this.Text = m_sTitle;
      lblMessage.Text = m_sMessage;

      // Initialize menu buttons...
      switch (m_mbButtons)
      {
        case MessageBoxButtons.OK:
          menuButton1.Text = "OK";
          // With OK only, the second button is removed, so menuButton2_Click needs no OK case.
          mainMenu.MenuItems.Remove(menuButton2);
          break;

        case MessageBoxButtons.OKCancel:
          menuButton1.Text = "OK";
          menuButton2.Text = "Cancel";
          break;
        case MessageBoxButtons.YesNo:
          menuButton1.Text = "Yes";
          menuButton2.Text = "No";
          break;
        case MessageBoxButtons.RetryCancel:
          menuButton1.Text = "Retry";
          menuButton2.Text = "Cancel";
          break;
        default:
          throw new ApplicationException("frmMessageBoxPPC: Unsupported mbButtons value.");
      }

      this.BackColor = colorBackground;

    }

    //
    // Summary:
    //     Clean up any resources being used.
    //
    // Parameters:
    //   disposing:
    //     true if managed resources should be disposed; otherwise, false.
    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.mainMenu = new System.Windows.Forms.MainMenu();
      this.menuButton1 = new System.Windows.Forms.MenuItem();
      this.menuButton2 = new System.Windows.Forms.MenuItem();
      this.lblMessage = new System.Windows.Forms.Label();
      this.vScrollBar = new System.Windows.Forms.VScrollBar();

      // mainMenu
      this.mainMenu.MenuItems.Add(this.menuButton1);
      this.mainMenu.MenuItems.Add(this.menuButton2);

      // menuButton1 
      this.menuButton1.Text = "Button1";
      this.menuButton1.Click += new System.EventHandler(this.menuButton1_Click);

      // menuButton2
      this.menuButton2.Text = "Button2";
      this.menuButton2.Click += new System.EventHandler(this.menuButton2_Click);

      // lblMessage
      this.lblMessage.Font = new System.Drawing.Font("Nina", 10F, System.Drawing.FontStyle.Regular);
      this.lblMessage.Location = new System.Drawing.Point(2, 0);
      this.lblMessage.Size = new System.Drawing.Size(160, 180);
      this.lblMessage.Text = "(Message)";

      // verticalScrollBar
      this.vScrollBar.Location = new System.Drawing.Point(162, 0);
      this.vScrollBar.Size = new System.Drawing.Size(14, 180);
      this.vScrollBar.ValueChanged += new System.EventHandler(this.vScrollBar_ValueChanged);

      // frmMessageBoxPPC
      this.BackColor = System.Drawing.Color.Gainsboro;
      this.ClientSize = new System.Drawing.Size(176, 180);
      this.Controls.Add(this.lblMessage);
      this.Controls.Add(this.vScrollBar);
      this.Menu = this.mainMenu;
      this.Text = "(Title)";
      this.Paint += new System.Windows.Forms.PaintEventHandler(this.frmMessageBoxPPC_Paint);
      this.Resize += new System.EventHandler(this.frmMessageBoxPPC_Resize);
      this.KeyDown += new KeyEventHandler(frmMessageBoxPPC_KeyDown);

    }

    private void frmMessageBoxPPC_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
    {
      // A zero row height means layout is pending. Resize resets it, so the next paint measures
      // again. The work is done here because MeasureString needs the paint Graphics.
      if (m_nTextRowHeight == 0)
      {
        int nNumberOfRows = 0;
        m_nTextRowHeight = e.Graphics.MeasureString("Test", lblMessage.Font).ToSize().Height;

        // Determine message height...
        foreach (string sLine in m_sMessage.Split(new char[] { '\n' }))
        {
          int nTextWidth = e.Graphics.MeasureString(sLine, lblMessage.Font).ToSize().Width;
          // Estimates wrapped rows per line. With a 160-pixel label, a 300-pixel line gives 1 + 0
          // + 1 = 2 rows and a 150-pixel line gives 0 + 1 + 0 = 1. An empty line still counts as
          // one row.
          nNumberOfRows += System.Math.Max(1, (nTextWidth / lblMessage.Width) +
            ((System.Convert.ToDouble(nTextWidth) % lblMessage.Width) > ((0.9) * lblMessage.Width) ? 1 : 0) + // Done to compensate for multi-line messages caused by a single long word
            ((nTextWidth > lblMessage.Width) ? 1 : 0));                     // Done to compensate for multi-line messages caused by a single long word
        }

        // Size main window...
        int nScreenTaskbarHeight = Screen.PrimaryScreen.Bounds.Height - Screen.PrimaryScreen.WorkingArea.Height;
        vScrollBar.Height = Screen.PrimaryScreen.WorkingArea.Height - nScreenTaskbarHeight;
        vScrollBar.Left = Screen.PrimaryScreen.WorkingArea.Width - vScrollBar.Width;
        // One spare row is added below the measured text.
        lblMessage.Height = (nNumberOfRows + 1) * m_nTextRowHeight;

        // Show/hide vertical scrollbar...
        vScrollBar.Minimum = 0;
        // With LargeChange at 1, Value can reach Maximum, so each step scrolls exactly one row.
        vScrollBar.LargeChange = 1;
        // Maximum is the number of hidden rows. For example, a 300-pixel label, a 180-pixel bar
        // and 15-pixel rows give (300 - 180) / 15 = 8.
        vScrollBar.Maximum = System.Math.Max(0, (lblMessage.Height - vScrollBar.Height) / m_nTextRowHeight);
        vScrollBar.Visible = !m_fInLandscapeMode && (vScrollBar.Maximum > 0);
        // In portrait with no overflow, the label takes over the scroll bar's width and fills the
        // full height.
        if ((vScrollBar.Visible == false) && !m_fInLandscapeMode)
        {   // If the scroll bar isn't visible, it's because the text height could fit within the visible area...
          lblMessage.Width = Screen.PrimaryScreen.Bounds.Width - lblMessage.Left;
          lblMessage.Height = vScrollBar.Height;
        }
        lblMessage.Visible = true;  // Show the message control
      }
    }

    #region Event Handlers

    private void menuButton1_Click(object sender, System.EventArgs e)
    {
      switch (m_mbButtons)
      {
        case MessageBoxButtons.OK:
        case MessageBoxButtons.OKCancel:
          this.DialogResult = DialogResult.OK;
          break;
        case MessageBoxButtons.YesNo:
          this.DialogResult = DialogResult.Yes;
          break;
        case MessageBoxButtons.RetryCancel:
          this.DialogResult = DialogResult.Retry;
          break;
      }
      this.Close();
    }

    private void menuButton2_Click(object sender, System.EventArgs e)
    {
      switch (m_mbButtons)
      {
        case MessageBoxButtons.OKCancel:
        case MessageBoxButtons.RetryCancel:
          this.DialogResult = DialogResult.Cancel;
          break;
        case MessageBoxButtons.YesNo:
          this.DialogResult = DialogResult.No;
          break;
      }
      this.Close();
    }

    private void vScrollBar_ValueChanged(object sender, System.EventArgs e)
    {
      // Scrolling moves the label up by whole rows.
      lblMessage.Top = -(m_nTextRowHeight * vScrollBar.Value);
    }

    private void frmMessageBoxPPC_Resize(object sender, System.EventArgs e)
    {
      // This handler receives screenWidthAtLastResize by reference.
      if (Global.HasScreenSizeChanged(ref screenWidthAtLastResize) == false)
        return;

      // Clearing the row height makes the next paint redo the layout.
      m_nTextRowHeight = 0;
      m_fInLandscapeMode = (Screen.PrimaryScreen.Bounds.Width > Screen.PrimaryScreen.Bounds.Height);
      // Both controls stay hidden until the paint has measured again. Paint restores them.
      lblMessage.Visible = vScrollBar.Visible = false;
      // The text starts at its top again, and the scroll bar with it.
      vScrollBar.Value = 0;
      lblMessage.Top = 0;
      if (m_fInLandscapeMode)
        lblMessage.Width = Screen.PrimaryScreen.Bounds.Width - 16;
      else
        lblMessage.Width = Screen.PrimaryScreen.Bounds.Width - vScrollBar.Width - lblMessage.Left - 1;
      // A paint that runs here already measures with the new width.
      Application.DoEvents();   // Prevent flicking...
    }

    private void frmMessageBoxPPC_KeyDown(object sender, KeyEventArgs e)
    {
      // These checks keep Value within Minimum and Maximum. Arrow keys do nothing in landscape,
      // where the scroll bar is never shown.
      if ((e.KeyCode == Keys.Up) && (!m_fInLandscapeMode) && (vScrollBar.Value > 0))
        vScrollBar.Value--;
      if ((e.KeyCode == Keys.Down) && (!m_fInLandscapeMode) && (vScrollBar.Value < vScrollBar.Maximum))
        vScrollBar.Value++;
    }

    #endregion
  }
}
