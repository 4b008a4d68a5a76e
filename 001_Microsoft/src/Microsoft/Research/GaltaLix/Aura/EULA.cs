using System;
using System.Windows.Forms;

namespace Microsoft.Research.GaltaLix.Aura
{
  public class EULA : System.Windows.Forms.Form
  {
    private MainMenu mainMenu1;
    private System.Windows.Forms.MenuItem menuAgree;
    private System.Windows.Forms.MenuItem menuDoNotAgree;
    private System.Windows.Forms.TextBox textEULA;

    public EULA()
    {
      InitializeComponent();
      DoSizeControls(false);
    }

    protected override void Dispose(bool disposing)
    {
      base.Dispose (disposing);
    }

    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EULA));
      this.mainMenu1 = new System.Windows.Forms.MainMenu();
      this.menuAgree = new System.Windows.Forms.MenuItem();
      this.menuDoNotAgree = new System.Windows.Forms.MenuItem();
      this.textEULA = new System.Windows.Forms.TextBox();
      // 
      // mainMenu1
      // 
      this.mainMenu1.MenuItems.Add(this.menuAgree);
      this.mainMenu1.MenuItems.Add(this.menuDoNotAgree);
      // 
      // menuAgree
      // 
      this.menuAgree.Text = "I agree";
      this.menuAgree.Click += new System.EventHandler(this.Agree_Click);
      // 
      // menuDoNotAgree
      // 
      this.menuDoNotAgree.Text = "Do not agree";
      this.menuDoNotAgree.Click += new System.EventHandler(this.DoNotAgree_Click);
      // 
      // textEULA
      // 
      this.textEULA.Location = new System.Drawing.Point(1, 2);
      this.textEULA.Multiline = true;
      this.textEULA.ReadOnly = true;
      this.textEULA.Size = new System.Drawing.Size(174, 178);
      this.textEULA.Text = ((string)(resources.GetObject("textEULA.Text")));
      // 
      // EULA
      // 
      this.ClientSize = new System.Drawing.Size(176, 180);
      this.Controls.Add(this.textEULA);
      this.Menu = this.mainMenu1;
      this.Text = "EULA";
      this.Resize += new System.EventHandler(EULA_Resize);
    }

    private void EULA_Resize(object sender, System.EventArgs e)
    {
      if (Global.isPPC)
      {
        DoSizeControls(true);
      }
    }

    private int screenWidthAtLastResize = 0; // Forget about uninitialized warnings. This needs to be initialized to 0.

    private void DoSizeControls(bool fResizing)
    {
      // The constructor passes false, so the layout is always applied once; resize events skip it
      // unless the width check reports a change.
      if (fResizing && !Global.HasScreenSizeChanged(ref screenWidthAtLastResize))
        return; // Our size itself didn't change.
      this.textEULA.Top = this.ClientRectangle.Top;
      this.textEULA.Height = this.ClientRectangle.Height;
      this.textEULA.Left = this.ClientRectangle.Left;
      this.textEULA.Width = this.ClientRectangle.Width;
    }

    private void Agree_Click(object sender, System.EventArgs e)
    {
        this.DialogResult = System.Windows.Forms.DialogResult.OK;
    }

    private void DoNotAgree_Click(object sender, System.EventArgs e)
    {
        this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
    }
  }
}
