using System;
using System.Collections;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;
using System.Xml;
using System.IO;
using System.Threading;
using System.Resources;

namespace Microsoft.Research.GaltaLix.Aura
{
	public class frmActionResolverConfig : System.Windows.Forms.Form
	{
		private System.Windows.Forms.MenuItem mnuDone;
		private System.Windows.Forms.MenuItem mnuMenu;
		private System.Windows.Forms.MenuItem mnuSelect;
		private System.Windows.Forms.MenuItem mnuSeparator1;
		private System.Windows.Forms.MenuItem mnuAddFile;
		private System.Windows.Forms.MenuItem mnuRemoveFile;
		private System.Windows.Forms.MenuItem mnuSeparator2;
		private System.Windows.Forms.MenuItem mnuProperties;
		private System.Windows.Forms.MenuItem mnuSeparator3;
		private System.Windows.Forms.MenuItem mnuCancel;
		private System.Windows.Forms.ListView listFiles;
		private System.Windows.Forms.Label lblCurrentResolvers;
		private System.Windows.Forms.ColumnHeader colFileName;
		private Label lblAvailableResolvers;
		private ComboBox cmbAvailableFiles;
		private MainMenu mnuMain;
        private int m_nSelectedIndex = -1;
        private bool m_fFlash = true;
        private int screenWidthAtLastResize = 0;

        public frmActionResolverConfig()
		{
            InitializeComponent();
            MyInitializeComponent();
			
			// Autoresize controls		
			DoSizeControls(false);
        }

		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Windows Form Designer generated code
		/// </summary>
		private void InitializeComponent()
		{
            this.mnuMain = new System.Windows.Forms.MainMenu();
            this.mnuDone = new System.Windows.Forms.MenuItem();
            this.mnuMenu = new System.Windows.Forms.MenuItem();
            this.mnuSelect = new System.Windows.Forms.MenuItem();
            this.mnuSeparator1 = new System.Windows.Forms.MenuItem();
            this.mnuAddFile = new System.Windows.Forms.MenuItem();
            this.mnuRemoveFile = new System.Windows.Forms.MenuItem();
            this.mnuSeparator3 = new System.Windows.Forms.MenuItem();
            this.mnuCancel = new System.Windows.Forms.MenuItem();
            this.listFiles = new System.Windows.Forms.ListView();
            this.colFileName = new System.Windows.Forms.ColumnHeader();
            this.lblCurrentResolvers = new System.Windows.Forms.Label();
            this.lblAvailableResolvers = new System.Windows.Forms.Label();
            this.cmbAvailableFiles = new System.Windows.Forms.ComboBox();
            this.mnuProperties = new System.Windows.Forms.MenuItem();
            this.mnuSeparator2 = new System.Windows.Forms.MenuItem();
            // 
            // mnuMain
            // 
            this.mnuMain.MenuItems.Add(this.mnuDone);
            this.mnuMain.MenuItems.Add(this.mnuMenu);
            // 
            // mnuDone
            // 
            this.mnuDone.Text = "Done";
            this.mnuDone.Click += new System.EventHandler(this.mnuDone_Click);
            // 
            // mnuMenu
            // 
            this.mnuMenu.MenuItems.Add(this.mnuSelect);
            this.mnuMenu.MenuItems.Add(this.mnuSeparator1);
            this.mnuMenu.MenuItems.Add(this.mnuAddFile);
            this.mnuMenu.MenuItems.Add(this.mnuRemoveFile);
            this.mnuMenu.MenuItems.Add(this.mnuSeparator2);
            this.mnuMenu.MenuItems.Add(this.mnuProperties);
            this.mnuMenu.MenuItems.Add(this.mnuSeparator3);
            this.mnuMenu.MenuItems.Add(this.mnuCancel);
            this.mnuMenu.Text = "Menu";
            this.mnuMenu.Popup += new System.EventHandler(this.mnuMenu_Popup);
            // 
            // mnuSelect
            // 
            this.mnuSelect.Text = "Start Move";
            this.mnuSelect.Click += new System.EventHandler(this.mnuSelect_Click);
            // 
            // mnuSeparator1
            // 
            this.mnuSeparator1.Text = "-";
            // 
            // mnuAddFile
            // 
            this.mnuAddFile.Text = "Add";
            this.mnuAddFile.Click += new System.EventHandler(this.mnuAddFile_Click);
            // 
            // mnuRemoveFile
            // 
            this.mnuRemoveFile.Text = "Remove";
            this.mnuRemoveFile.Click += new System.EventHandler(this.mnuRemoveFile_Click);
            // 
            // mnuSeparator3
            // 
            this.mnuSeparator3.Text = "-";
            // 
            // mnuCancel
            // 
            this.mnuCancel.Text = "Cancel";
            this.mnuCancel.Click += new System.EventHandler(this.mnuCancel_Click);
            // 
            // listFiles
            // 
            this.listFiles.Columns.Add(this.colFileName);
            this.listFiles.Font = new System.Drawing.Font("Nina", 9F, System.Drawing.FontStyle.Regular);
            this.listFiles.FullRowSelect = true;
            this.listFiles.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.listFiles.MultiSelect = false;
            this.listFiles.Location = new System.Drawing.Point(9, 21);
            this.listFiles.Size = new System.Drawing.Size(157, 105);
            this.listFiles.View = System.Windows.Forms.View.Details;
            this.listFiles.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listFiles_KeyDown);
            this.listFiles.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.listFiles_KeyPress);
            this.listFiles.KeyUp += new System.Windows.Forms.KeyEventHandler(this.listFiles_KeyUp);
            this.listFiles.SelectedIndexChanged += new System.EventHandler(this.listFiles_SelectedIndexChanged);
            // 
            // colFileName
            // 
            this.colFileName.Text = "File Name";
            this.colFileName.Width = 155;
            // 
            // lblCurrentResolvers
            // 
            this.lblCurrentResolvers.Font = new System.Drawing.Font("Nina", 10F, System.Drawing.FontStyle.Regular);
            this.lblCurrentResolvers.Location = new System.Drawing.Point(9, 4);
            this.lblCurrentResolvers.Size = new System.Drawing.Size(153, 16);
            this.lblCurrentResolvers.Text = "Selected Resolvers:";
            // 
            // lblAvailableResolvers
            // 
            this.lblAvailableResolvers.Font = new System.Drawing.Font("Nina", 10F, System.Drawing.FontStyle.Regular);
            this.lblAvailableResolvers.Location = new System.Drawing.Point(9, 132);
            this.lblAvailableResolvers.Size = new System.Drawing.Size(153, 16);
            this.lblAvailableResolvers.Text = "Available Resolvers:";
            // 
            // cmbAvailableFiles
            // 
            this.cmbAvailableFiles.Font = new System.Drawing.Font("Nina", 9F, System.Drawing.FontStyle.Regular);
            this.cmbAvailableFiles.Location = new System.Drawing.Point(9, 150);
            this.cmbAvailableFiles.Size = new System.Drawing.Size(157, 21);
            this.cmbAvailableFiles.KeyDown += new System.Windows.Forms.KeyEventHandler(this.cmbAvailableFiles_KeyDown);
            // 
            // mnuProperties
            // 
            this.mnuProperties.Text = "Properties";
            this.mnuProperties.Click += new System.EventHandler(this.mnuProperties_Click);
            // 
            // mnuSeparator2
            // 
            this.mnuSeparator2.Text = "-";
            // 
            // frmActionResolverConfig
            // 
            this.BackColor = System.Drawing.Color.Gainsboro;
            this.ClientSize = new System.Drawing.Size(176, 180);
            this.Controls.Add(this.lblCurrentResolvers);
            this.Controls.Add(this.listFiles);
            this.Controls.Add(this.lblAvailableResolvers);
            this.Controls.Add(this.cmbAvailableFiles);
            this.Text = "Resolvers";
            this.Load += new System.EventHandler(this.frmActionResolverConfig_Load);
            this.Resize += new System.EventHandler(this.frmActionResolverConfig_Resize);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.frmActionResolverConfig_Closing);
        }
		#endregion

        private void MyInitializeComponent()
        {
            // Because of a bug in CF 1.0 on some platforms (see KB870146
            // "Unhandled exception when you deploy a .NET Compact Framework
            // application to a Pocket PC") we sometimes see an exception
            // setting the main menu during InitializeComponent. However, if
            // we just repeat the formerly failed code again, it works. The
            // workaround is to retry once if we see that we got exactly the
            // exception in question.
            bool fRetryOnce = true;
            while (true)
            {
                try
                {
                    // 
                    // Me
                    // 
                    this.Menu = this.mnuMain;
                }
                catch (Exception ex)
                {
                    // Match specific error message to make sure it's the one we expect.
                    if (ex.Message == "Exception" && ex.InnerException == null && fRetryOnce)
                    {
                        Thread.Sleep(250);
                        fRetryOnce = false;
                        continue;
                    }
                }

                break;
            }
        }

        /// <summary>
        /// Sets up controls once our Window is created.
        /// </summary>
        private void frmActionResolverConfig_Load(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            Application.DoEvents();

            // Delete the legacy Resolver file cache if present.
            string strResolverFilePath = string.Format("{0}\\Microsoft_ActionResolver.xml", Global.currentPath);
            if (File.Exists(strResolverFilePath))
                File.Delete(strResolverFilePath);

            PopulateFileLists();
            Cursor.Current = Cursors.Default;

            SetFocus();
		}

        private void PopulateFileLists()
        {
            string sCurrentFiles = string.Empty;
			sCurrentFiles = Global.ValidateActionResolverFileList(this.Text, new Global.delegateSetFocus(this.SetFocus), true);

            listFiles.Items.Clear();
            foreach (string sValue in sCurrentFiles.Split(','))
            {
                if (sValue.Trim().Length == 0)
                    continue;

                ListViewItem item = new ListViewItem(sValue);
                listFiles.Items.Add(item);
            }

            if (listFiles.Items.Count > 0)
            {
                listFiles.Items[0].Selected = listFiles.Items[0].Focused = true;
                listFiles.Focus();
            }

            {
                // exclude already added files
                ArrayList oAvailableFiles = new ArrayList();

                {
                    string[] asFiles = Directory.GetFiles(Global.currentPath, "*.xml");
                    if (asFiles.Length > 0)
                        foreach (string sFile in asFiles)
                            oAvailableFiles.Add(Path.GetFileNameWithoutExtension(sFile));
                    oAvailableFiles.Sort();

                    // Re-initialize
                    cmbAvailableFiles.Items.Clear();

                    // Fill drop down list
                    foreach (string sAvailableFile in oAvailableFiles)
                    {
                        bool fAlreadySelected = false;
                        for (int i = 0; i < listFiles.Items.Count; i++)
                        {
                            if (listFiles.Items[i].Text == sAvailableFile)
                            {
                                fAlreadySelected = true;
                                break;
                            }
                        }

                        if (fAlreadySelected)
                            continue;

                        // Only add xml files that have the appropriate schema.
                        String sFile = string.Format("{0}\\{1}.xml", Global.currentPath, sAvailableFile);
                        if (Global.IsValidActionResolverFile(sFile))
                            cmbAvailableFiles.Items.Add(' ' + sAvailableFile);
                    }
                    if (cmbAvailableFiles.Items.Count > 0)
                        cmbAvailableFiles.SelectedIndex = 0;

                    SetMenuState();
                }
            }

        }

		private void listFiles_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (e.KeyChar == 0xD)
			{
				// Enter starts a move only on a selected row, and ends one at any time.
				if (listFiles.Items.Count > 1 && (m_nSelectedIndex != -1 || listFiles.SelectedIndices.Count > 0))
					DoSelect();
			}
		}

		private void cmbAvailableFiles_KeyDown(object sender, KeyEventArgs e)
		{
			int sel = cmbAvailableFiles.SelectedIndex;
			if (sel >= 0 && listFiles.Items.Count > 0)
			{
				if ((e.KeyCode == Keys.Up && sel <= 0) 
					|| (e.KeyCode == Keys.Down && sel == cmbAvailableFiles.Items.Count - 1))
						listFiles.Focus();
			}
		}

		private void listFiles_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Up && m_nSelectedIndex > 0)
			{
				ListViewItem item = listFiles.Items[m_nSelectedIndex];
				listFiles.BeginUpdate();
				if (m_nSelectedIndex == 1)
					item.Selected = item.Focused = false;
				listFiles.Items.RemoveAt(m_nSelectedIndex); 
				listFiles.Items.Insert(--m_nSelectedIndex, item);
				listFiles.EndUpdate();
				e.Handled = true;
			}
			else if (e.KeyCode == Keys.Down && m_nSelectedIndex != -1 && m_nSelectedIndex < listFiles.Items.Count - 1)
			{
				ListViewItem item = listFiles.Items[m_nSelectedIndex];
				listFiles.BeginUpdate();
				listFiles.Items.RemoveAt(m_nSelectedIndex); 
				listFiles.Items.Insert(++m_nSelectedIndex, item);
				listFiles.EndUpdate();
				e.Handled = true;
			}

			int sel = listFiles.SelectedIndices.Count > 0 ? listFiles.SelectedIndices[0] : -1;
			if (m_nSelectedIndex == -1 && ((e.KeyCode == Keys.Up && sel <= 0) 
				|| (e.KeyCode == Keys.Down && sel == listFiles.Items.Count - 1)))
					cmbAvailableFiles.Focus();
		}

		private void listFiles_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			SetMenuState();
		}

		private void listFiles_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
            if (m_nSelectedIndex != -1)
				listFiles.Items[m_nSelectedIndex].Selected = listFiles.Items[m_nSelectedIndex].Focused = true;
		}
		
		private void mnuSelect_Click(object sender, System.EventArgs e)
		{
			DoSelect();
		}

		private void mnuAddFile_Click(object sender, System.EventArgs e)
		{
			int sel = cmbAvailableFiles.SelectedIndex;
			if (sel >= 0)
			{
				ListViewItem item = new ListViewItem(cmbAvailableFiles.Items[sel].ToString().Trim());
				
                // Remove it from the combo - will be added when selection changes
                cmbAvailableFiles.Items.RemoveAt(sel);
				listFiles.Items.Add(item);
				listFiles.Items[listFiles.Items.Count - 1].Selected = listFiles.Items[listFiles.Items.Count - 1].Focused = true;
				listFiles.Focus();
				
                if (cmbAvailableFiles.Items.Count > 0)
					cmbAvailableFiles.SelectedIndex = Math.Min(cmbAvailableFiles.Items.Count - 1, sel);
            }
            SetMenuState();
        }

        private void mnuRemoveFile_Click(object sender, System.EventArgs e)
		{
			if (listFiles.SelectedIndices.Count > 0)
			{
				int sel = listFiles.SelectedIndices[0];

				string sItemText = ' ' + listFiles.Items[sel].Text;
                
                bool fInserted = false;
                for (int i = 0; i < cmbAvailableFiles.Items.Count; i++)
				{
					if (((string) cmbAvailableFiles.Items[i]).CompareTo(sItemText) > 0)
					{
						cmbAvailableFiles.Items.Insert(i, sItemText);
						cmbAvailableFiles.SelectedIndex = i;
                        fInserted = true;
						break;
					}
				}

                if (!fInserted)
                {
                    cmbAvailableFiles.Items.Add(sItemText);
                    cmbAvailableFiles.SelectedIndex = cmbAvailableFiles.Items.Count - 1;
                }

                listFiles.Items.RemoveAt(sel);				
				if (sel < listFiles.Items.Count)
					listFiles.Items[sel].Selected = listFiles.Items[sel].Focused = true;
				else if (listFiles.Items.Count > 0)
					listFiles.Items[sel - 1].Selected = listFiles.Items[sel - 1].Focused = true;
				else
					cmbAvailableFiles.Focus();
			}
            SetMenuState();
        }

        private void mnuProperties_Click(object sender, System.EventArgs e)
        {
            if (listFiles.SelectedIndices.Count == 0)
                return;

            Application.DoEvents();
            StringBuilder sbInfo = new StringBuilder(1024);

            int nResolvers = 1;
            
            string sFilename = listFiles.Items[listFiles.SelectedIndices[0]].Text;
            string sFile = string.Format("{0}\\{1}.xml", Global.currentPath, sFilename);

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            try
            {
                xmlDoc.Load(sFile);
                XmlNodeList xmlNodeList = xmlDoc.GetElementsByTagName(Global.XML_NODE_PAYLOAD);
                
                sbInfo.Append(string.Format("The '{0}' Resolver file contains {1} resolver(s):\n", sFilename, xmlNodeList.Count));

                string sBatchUploadURL = xmlDoc.GetElementsByTagName(Global.XML_NODE_ROOT)[0].Attributes[Global.XML_ATTR_BATCH_UPLOAD_URL].Value.Trim();
                bool fBatchUpload = sBatchUploadURL.StartsWith("http");
                
                string sDescriptionResolverURL = xmlDoc.GetElementsByTagName(Global.XML_NODE_ROOT)[0].Attributes[Global.XML_ATTR_DESCRIPTION_RESOLVER_URL].Value.Trim();
                bool fDescriptionResolver = sDescriptionResolverURL.StartsWith("http");

                sbInfo.Append(string.Format("[Batch Uploader: {0}]\n", fBatchUpload ? "Yes" : "No"));
                sbInfo.Append(string.Format("[Description Resolver: {0}]\n\n", fDescriptionResolver ? "Yes" : "No"));

                foreach (XmlNode xnSection in xmlNodeList)
                {
                    string sName = string.Empty;
                    string sDescription = string.Empty;
                    string sAction = string.Empty;

                    foreach (XmlNode xnSectionNode in xnSection.ChildNodes)
                    {
                        string sTrimmedInnerText = xnSectionNode.InnerText.Trim();

                        if (xnSectionNode.Name == Global.XML_NODE_NAME)
                            sName = sTrimmedInnerText;
                        if (xnSectionNode.Name == Global.XML_NODE_DESCRIPTION)
                            sDescription = sTrimmedInnerText;
                        if (xnSectionNode.Name == Global.XML_NODE_PATH)
                        {
							sAction = "Unknown";
							if (sTrimmedInnerText.ToLower().StartsWith("http"))
								sAction = "Web Link";
							if (sTrimmedInnerText.ToLower().EndsWith("exe"))
								sAction = "Program"; 
                        }

                        if (sName != string.Empty && sDescription != string.Empty && sAction != string.Empty)
                        {
                            if (!sDescription.EndsWith("."))
                                sDescription += ".";
                            
							sbInfo.Append(string.Format("{0}) {1}:\n[Action: {2}]\n{3}{4}",
                                nResolvers, sName, sAction, sDescription, nResolvers != xmlNodeList.Count ? "\n\n" : string.Empty));
                            
                            nResolvers++;
                            break;
                        }
                    }
                    
                }

				if (Global.isPPC)
				{
					frmMessageBoxPPC info = new frmMessageBoxPPC("Resolver Properties", sbInfo.ToString(), MessageBoxButtons.OK, Color.Gainsboro);
					info.ShowDialog();
					info.Dispose();
				}
				else
				{
					MessageBox.Show(sbInfo.ToString(), "Resolver Properties", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
				}
                SetFocus();
			}

            catch (Exception ex)
            {
                MessageBox.Show(string.Format("Error examining file '{0}.xml': {1}.", sFilename, ex.Message), "Properties Error", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                SetFocus();
            }
        }
        
 		private void mnuCancel_Click(object sender, System.EventArgs e)
		{
            DialogResult = DialogResult.Cancel;
            this.Close();
		}
		
		private void mnuDone_Click(object sender, System.EventArgs e)
		{
			if (Global.appRegistryKey != null)
			{
				string sNewValue = string.Empty;
				// Trimmed, because a move that the close box ends still pads the moved name.
				for (int i = 0; i < listFiles.Items.Count; i++)
					sNewValue += (sNewValue != string.Empty ? "," : string.Empty) + listFiles.Items[i].Text.Trim();
				Global.appRegistryKey.SetValue("ActionResolverFileList", sNewValue);
			}
            
            DialogResult = DialogResult.OK;
			this.Close();
		}

		private void frmActionResolverConfig_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
            // Closing via the close box should be handled as if the user pressed
            // done. Otherwise the user is unable to bring the app up again from
            // the system tray.
            if (Global.isPPC && DialogResult == DialogResult.None)
                mnuDone_Click(null, null);
		}

		private void mnuMenu_Popup(object sender, System.EventArgs e)
		{
			// recover focus if needed
			if (CFUtilities.GetControlWithFocus(this) == null)
				SetFocus();
		}

		private void SetMenuState()
		{
			bool fTransient = m_nSelectedIndex == -1;
			mnuAddFile.Enabled = fTransient && cmbAvailableFiles.SelectedIndex >= 0;
			lblAvailableResolvers.Enabled = cmbAvailableFiles.Enabled = cmbAvailableFiles.Items.Count > 0;
			mnuRemoveFile.Enabled = mnuProperties.Enabled = fTransient && listFiles.SelectedIndices.Count == 1;
			lblCurrentResolvers.Enabled = listFiles.Enabled = listFiles.Items.Count > 0;
			mnuSelect.Enabled = listFiles.SelectedIndices.Count == 1 && listFiles.Items.Count > 1;
			mnuDone.Enabled = fTransient;

			if (!cmbAvailableFiles.Enabled)
				listFiles.Focus();
			if (!listFiles.Enabled)
				cmbAvailableFiles.Focus();
		}
		
		private void DoSelect()
		{
			if (m_nSelectedIndex == -1)
			{
				// Start selection
				m_nSelectedIndex = listFiles.SelectedIndices[0];
				listFiles.Items[m_nSelectedIndex].Text = "   " + listFiles.Items[m_nSelectedIndex].Text;
				mnuSelect.Text = "End Move";

				if (m_fFlash)
				{
					for (int flash = 1; flash <= 6; flash++)
					{
						lblCurrentResolvers.Text = flash % 2 == 0 ? "Use pad to move up/down..." : string.Empty;
						Application.DoEvents();
						Thread.Sleep(flash % 2 == 0 ? 50 : 100);
					}
					m_fFlash = false;
				}
				else
					lblCurrentResolvers.Text = "Use pad to move up/down...";
			}
			else
			{
				listFiles.Items[m_nSelectedIndex].Text = listFiles.Items[m_nSelectedIndex].Text.Substring("   ".Length, listFiles.Items[m_nSelectedIndex].Text.Length - "   ".Length);
				m_nSelectedIndex = -1;
				mnuSelect.Text = "Start Move";
				lblCurrentResolvers.Text = "Current Resolvers:";
			}
			SetMenuState();
		}

        private void frmActionResolverConfig_Resize(object sender, System.EventArgs e)
        {
            if (Global.isPPC)
                DoSizeControls(true);
        }

        private void DoSizeControls(bool fResizing)
        {
            // Optimization: If screen size hasn't changed, don't resize.
            if (fResizing && !Global.HasScreenSizeChanged(ref this.screenWidthAtLastResize))
                return;
			
			if (CFUtilities.ResizeControls(GetType().Name, this))
			{
				// Now adjust the column width of the list in the main window
				colFileName.Width = listFiles.Width - 2;

				// Adjust the label separately; we need it to be a bit lower to make room
				// for the 'Use pad...' text.
				if (Global.isPPC)
					lblAvailableResolvers.Top += 2;
			}
		}

        /// <summary>
        /// This odd little end game is played because the .NET CF will sometimes
        /// shuffle the focus behind our back. In particular, when the context
        /// menu pops up, the CF automatically shifts focus to the top control.
        /// When the context menu closes, the control doesn't go back, and so our
        /// D-Pad isn't useful unless someone clicks back in the control.
        /// </summary>
		private void SetFocus()
		{
            // For now, just do this on PPC.
            if (!Global.isPPC)
                return;
            
            this.Focus();
            if (listFiles.Items.Count > 0)
				listFiles.Focus();
			else if (cmbAvailableFiles.Items.Count > 0)
				cmbAvailableFiles.Focus();
		}
	}
}
