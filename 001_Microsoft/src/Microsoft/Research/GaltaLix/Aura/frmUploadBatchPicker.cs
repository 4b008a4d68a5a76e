using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Microsoft.Research.GaltaLix.Aura
{
	/// <summary>
	/// Lists each destination batch with its item count and launches that destination's address in
	/// the browser. The caller reads DialogResult: OK means the items should also be deleted, Yes
	/// means upload only.
	/// </summary>
	public class frmUploadBatchPicker:Form
	{
		private MenuItem mnuUpload;
		private MenuItem mnuCancel;
		private ListView lstBatches;
		private Label lblCaption;
		private ColumnHeader columnHeader1;
		private CheckBox chkDeleteItems;
		private MainMenu mainMenu;
		private Hashtable	m_htFileUsageCount = null;
		private Hashtable	m_htFileToURL = null;
		private Hashtable m_htCodeToFile = null;
		/// <summary>
		/// Screen width at the last resize, passed by ref to Global.HasScreenSizeChanged. Starts at
		/// 0.
		/// </summary>
		private int screenWidthAtLastResize = 0;
		/// <summary>
		/// Comma-separated codes of the uploaded batch. Filled only when the delete box is checked
		/// at upload time, and stays empty otherwise.
		/// </summary>
		public string m_sUploadedCodes = string.Empty;

		public frmUploadBatchPicker(
			Hashtable htFileUsageCount, 
			Hashtable htFileToURL, 
			Hashtable htCodeToFile)
		{
			InitializeComponent();
			m_htFileUsageCount = htFileUsageCount;
			m_htFileToURL = htFileToURL;
			m_htCodeToFile = htCodeToFile;
			DoSizeControls(false);									// Size controls to platform
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
      this.mainMenu = new System.Windows.Forms.MainMenu();
      this.mnuUpload = new System.Windows.Forms.MenuItem();
      this.mnuCancel = new System.Windows.Forms.MenuItem();
      this.lstBatches = new System.Windows.Forms.ListView();
      this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
      this.lblCaption = new System.Windows.Forms.Label();
      this.chkDeleteItems = new System.Windows.Forms.CheckBox();
      this.mainMenu.MenuItems.Add(this.mnuUpload);
      this.mainMenu.MenuItems.Add(this.mnuCancel);
      this.mnuUpload.Text = "Upload";
      this.mnuUpload.Click += new System.EventHandler(this.mnuUpload_Click);
      this.mnuCancel.Text = "Cancel";
      this.mnuCancel.Click += new System.EventHandler(this.mnuCancel_Click);
      this.lstBatches.Columns.Add(this.columnHeader1);
      this.lstBatches.Font = new System.Drawing.Font("Nina", 9F, System.Drawing.FontStyle.Regular);
      this.lstBatches.FullRowSelect = true;
      this.lstBatches.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
      this.lstBatches.Location = new System.Drawing.Point(8, 28);
      this.lstBatches.Size = new System.Drawing.Size(160, 122);
      this.lstBatches.View = System.Windows.Forms.View.Details;
      this.lstBatches.SelectedIndexChanged += new System.EventHandler(this.lstBatches_SelectedIndexChanged);
      this.lstBatches.KeyDown += new System.Windows.Forms.KeyEventHandler(lstBatches_KeyDown);
			// 
      // columnHeader1
			// 
      this.columnHeader1.Text = "(# Items) Destination";
      this.columnHeader1.Width = 158;
			// 
      // lblCaption
			// 
      this.lblCaption.Font = new System.Drawing.Font("Nina", 9F, System.Drawing.FontStyle.Regular);
      this.lblCaption.Location = new System.Drawing.Point(8, 7);
      this.lblCaption.Size = new System.Drawing.Size(160, 18);
      this.lblCaption.Text = "Select item batch to upload:";
			// 
			// chkDeleteItems
			// 
      this.chkDeleteItems.Font = new System.Drawing.Font("Nina", 9F, System.Drawing.FontStyle.Regular);
      this.chkDeleteItems.Location = new System.Drawing.Point(8, 154);
      this.chkDeleteItems.Size = new System.Drawing.Size(160, 22);
      this.chkDeleteItems.Text = "Delete items in batch";
      this.chkDeleteItems.CheckStateChanged += new System.EventHandler(this.chkDeleteItems_CheckStateChanged);
			// 
			// frmUploadBatchPicker
			// 
			this.BackColor = System.Drawing.Color.Gainsboro;
			this.ClientSize = new System.Drawing.Size(176, 180);
			this.Controls.Add(this.lstBatches);
			this.Controls.Add(this.lblCaption);
			this.Controls.Add(this.chkDeleteItems);
			this.Menu = this.mainMenu;
      this.Text = "Select Item Batch";
			this.Resize += new System.EventHandler(frmUploadBatchPicker_Resize);
			this.Load += new System.EventHandler(this.frmUploadBatchPicker_Load);
        

		}
		#endregion

		private void frmUploadBatchPicker_Resize(object sender, EventArgs e)
		{
			if ( Global.isPPC )
			{
				DoSizeControls(true);									// Size controls to platform
			}
		}

		private void frmUploadBatchPicker_Load(object sender, System.EventArgs e)
		{
			Application.DoEvents();
			// Hashtable order is not fixed, so the entries are copied out and sorted by count,
			// largest first. For example, counts 3, 7 and 1 list as 7, 3, 1.
			ArrayList sorted_htFileUsageCount = new ArrayList(m_htFileUsageCount);
			sorted_htFileUsageCount.Sort(new SortDictionaryEntryByIntValueDescending());
			foreach (DictionaryEntry de in sorted_htFileUsageCount)
			{
				// The "(count) name" text is parsed back in mnuUpload_Click. Changing this format
				// breaks the batch lookup.
				lstBatches.Items.Add(new ListViewItem(string.Format("({0}) {1}", de.Value, de.Key)));
			}

			if ( lstBatches.Items.Count > 0 )
			{
				// Preselects the largest batch so the user can upload without moving the
				// selection.
				lstBatches.Items[0].Selected = lstBatches.Items[0].Focused = true;
			}

			lstBatches.Focus();

			if ( Global.appRegistryKey != null )
			{
				// The stored value is 1 or 0, written by chkDeleteItems_CheckStateChanged, and the
				// cast expects an int. Setting Checked here fires that handler, which writes the
				// same value back.
				chkDeleteItems.Checked = ((int)Global.appRegistryKey.GetValue("DeleteItemsOnUpload",0) == 1);
			}
		}

		private void lstBatches_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Upload is allowed only for a single selected row whose text does not contain
			// Global.NO_RESOLVER_FILE.
			bool selectedItemIsReal = (lstBatches.SelectedIndices.Count == 1) &&
				(lstBatches.Items[lstBatches.SelectedIndices[0]].Text.IndexOf(Global.NO_RESOLVER_FILE) < 0);

			mnuUpload.Enabled = selectedItemIsReal;
		}

		private void lstBatches_KeyDown(object sender, KeyEventArgs e)
		{
			ListViewItem item = lstBatches.FocusedItem;

			// Up on the first row, or Down on the last row, moves focus to the checkbox. Handled
			// is set so the list view does not also act on the key.
			if ( ( ( e.KeyCode == Keys.Up ) && ( ( item == null ) || ( item.Index == 0 ) ) ) ||
				( ( e.KeyCode == Keys.Down ) && ( ( item == null ) || ( item.Index == lstBatches.Items.Count - 1 ) ) ) )
			{
        // ::WORKAROUND::
        // WM5 Listview controls don't seem to release focus when there are not items selected
        // This workaround will move the focus out of the listview if WM5, and a dummy control if CE (ie the checkbox).
        this.chkDeleteItems.Focus();
				e.Handled = true;
			}
		}
		private void mnuUpload_Click(object sender, EventArgs e)
		{
			if ( lstBatches.SelectedIndices.Count == 1 )
			{
				// Takes the text after the first ") ". For example, "(12) Books" has ") " at index
				// 3, so the name starts at index 5 and is "Books".
				string sBatchDetails = lstBatches.Items[lstBatches.SelectedIndices[0]].Text,
					sBatchName = sBatchDetails.Substring(sBatchDetails.IndexOf(") ")+2,sBatchDetails.Length - (sBatchDetails.IndexOf(") ")+2));
				string sBatchPostURL = (string)m_htFileToURL[sBatchName];
				System.Text.StringBuilder sb = new System.Text.StringBuilder();

				foreach (DictionaryEntry de in m_htCodeToFile)
				{
					// If this item is in the selected batch, tack the code onto our comma-separated list of codes. We'll
					// send that out as a parameter on the command-line URL.
					if ( (string)de.Value == sBatchName )
					{
						// Separators go only between codes, so codes A and B give "A,B" with no
						// leading comma. The order follows Hashtable enumeration.
						sb.Append((sb.Length == 0 ? string.Empty : ",") + (string)de.Key);
					}
				}

				// {VER} becomes the running assembly's version and {CODES} becomes the list,
				// inserted as they are.
				sBatchPostURL = sBatchPostURL.Replace("{VER}",System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString());
				sBatchPostURL = sBatchPostURL.Replace("{CODES}",sb.ToString());
				// Starts the browser and returns without waiting for it.
				CFUtilities.CreateProcess("iexplore.exe",sBatchPostURL);

				// We don't actually delete the items from the DB here, since the code in the main form
				// is what interacts with the DB. For now, this seemed the least messy way of doing business.
				// Housecleaning is done by the calling form.
				if ( chkDeleteItems.Checked )
				{
					m_sUploadedCodes = sb.ToString();
				}
			}
			// Deletion itself is left to the caller, which uses m_sUploadedCodes when the result
			// is OK.
			DialogResult = chkDeleteItems.Checked ? DialogResult.OK : DialogResult.Yes;
			Close();
		}

		private void mnuCancel_Click(object sender, EventArgs e)
		{
			Close();
		}

		public class SortDictionaryEntryByIntValueDescending : IComparer 
		{
			int IComparer.Compare (object entry1, object entry2) 
			{
				//	Reverse sorting by the integer value
				int int1 = Convert.ToInt32(((DictionaryEntry)entry1).Value);
				int int2 = Convert.ToInt32(((DictionaryEntry)entry2).Value);

				return int2.CompareTo(int1);
			}
		}

		/// <summary>
		/// size the controls on the form to fill all the space
		/// </summary>
		private void DoSizeControls(bool fResizing)
		{
			// Do the size determination math only if we're doing
			// a start-up size or if we're resizing AND screen
			// width has changed. If resizing does not change the width
			// we don't need to do anything.

			if ( fResizing && (! Global.HasScreenSizeChanged(ref screenWidthAtLastResize)) )
			{
				return;
			}
    
			// Automatically size the controls
			if ( CFUtilities.ResizeControls("frmUploadBatchPicker", this) )
			{
				// Runs only when ResizeControls changed sizes, meaning the screen width is not
				// 176. The 2 pixels keep the column inside the list's border.
				columnHeader1.Width = lstBatches.Width - 2;		// Magic number to account for borders on control
			}
		}

		private void chkDeleteItems_CheckStateChanged(object sender, EventArgs e)
		{
			if ( Global.appRegistryKey != null )
			{
				Global.appRegistryKey.SetValue("DeleteItemsOnUpload",(chkDeleteItems.Checked ? 1 : 0));
			}
		}
	}
}
