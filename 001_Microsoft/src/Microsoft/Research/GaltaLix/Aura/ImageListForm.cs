using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.IO;

namespace Microsoft.Research.GaltaLix.Aura
{
	/// <summary>
	/// Form to browse folders and select a barcode image.
	/// </summary>
	public class ImageListForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.MenuItem doneMenuItem;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MainMenu mainMenu;
		private System.Windows.Forms.ListView imageListView;
		private System.Windows.Forms.Label label1;
		private String currentPath;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private String file;
		// The device's separator is a backslash; this machine's may differ.
		private static readonly String separator = System.IO.Path.DirectorySeparatorChar.ToString();

		#region Construtor

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="startPath">Path where the search begins</param>
		public ImageListForm(String startPath)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			//
			// Initialize
			//
			currentPath = startPath;
			// A trailing separator is required, because entries are appended straight onto it and
			// going up searches back from the second-to-last character.
			if(!currentPath.EndsWith(separator))
				currentPath += separator;
			DoSizeControls(false);
			// This first scan can already set DialogResult to OK if a fresh image is found.
			refreshMenuItem_Click(null,null);
		}

		#endregion

		#region Properties

		/// <summary>
		/// Shows the image list dialog
		/// </summary>
		/// <returns><see cref="System.Windows.Forms.DialogResult"/></returns>
		public DialogResult ShowImageListDialog()
		{
			// Skips showing the form when the constructor's scan already picked a new image.
			if(this.DialogResult != DialogResult.OK)
				return this.ShowDialog();

			return this.DialogResult;
		}

		/// <summary>
		/// The path of the file selected
		/// </summary>
		public String File{
			get{ return file;}
		}

		public String Path{
			get{return currentPath;}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		#endregion

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.doneMenuItem = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.imageListView = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.mainMenu = new System.Windows.Forms.MainMenu();
			this.label1 = new System.Windows.Forms.Label();
			// 
			// doneMenuItem
			// 
			this.doneMenuItem.Text = "Select";
			this.doneMenuItem.Click += new System.EventHandler(this.resolveMenuItem_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Text = "Cancel";
			this.menuItem2.Click += new System.EventHandler(this.doneMenuItem_Click);
			// 
			// imageListView
			// 
			this.imageListView.Columns.Add(this.columnHeader1);
			this.imageListView.Font = new System.Drawing.Font("Nina", 9F, System.Drawing.FontStyle.Regular);
			this.imageListView.FullRowSelect = true;
			this.imageListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.imageListView.Location = new System.Drawing.Point(0, 26);
			this.imageListView.Size = new System.Drawing.Size(176, 154);
			this.imageListView.View = System.Windows.Forms.View.Details;
			this.imageListView.ItemActivate += new System.EventHandler(this.resolveMenuItem_Click);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "File/Folder";
			this.columnHeader1.Width = 174;
			// 
			// mainMenu
			// 
			this.mainMenu.MenuItems.Add(this.doneMenuItem);
			this.mainMenu.MenuItems.Add(this.menuItem2);
			// 
			// label1
			// 
			this.label1.BackColor = System.Drawing.Color.Gainsboro;
			this.label1.Font = new System.Drawing.Font("Nina", 8F, System.Drawing.FontStyle.Regular);
			this.label1.ForeColor = System.Drawing.SystemColors.WindowText;
			this.label1.Location = new System.Drawing.Point(0, 0);
			this.label1.Size = new System.Drawing.Size(173, 24);
			this.label1.Text = "Select a barcode image:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// ImageListForm
			// 
			this.BackColor = System.Drawing.Color.Gainsboro;
			this.ClientSize = new System.Drawing.Size(176, 180);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.imageListView);
			this.Menu = this.mainMenu;
			this.Text = "Select Barcode Image";
			this.Resize += new System.EventHandler(this.ImageListForm_Resize);
			this.Load += new System.EventHandler(this.ImageListForm_Load);
		}

		private void ImageListForm_Load(object sender, System.EventArgs e)
		{
            // The single headerless column is widened to the list's full client width.
            this.imageListView.Update();
            this.columnHeader1.Width = this.imageListView.ClientRectangle.Width;
		}

		private void doneMenuItem_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void resolveMenuItem_Click(object sender, System.EventArgs e)
		{
			String previousPath = currentPath;
			try
			{
				if(imageListView.SelectedIndices.Count > 0)
				{
					int selectedIndex = imageListView.SelectedIndices[0];
					string itemText = imageListView.Items[selectedIndex].Text;

					// Going up searches for the separator before the trailing one, so \A\B\
					// becomes \A\.
					if(itemText == @"..\")
					{
						// Go back one level
						int lastIndex = currentPath.LastIndexOf(separator, currentPath.Length -2);
						currentPath = currentPath.Substring(0,lastIndex +1);
						refreshMenuItem_Click(null,null);

					}
					else if(itemText.EndsWith(separator))
					{
						// Its a directory, so traverse one level deeper
						currentPath += itemText;
						refreshMenuItem_Click(null,null);
					}
					else
					{
						// Its a file, so close
						file = currentPath + itemText;
						// Setting DialogResult closes the modal form, and File holds the full
						// path.
						this.DialogResult = System.Windows.Forms.DialogResult.OK;
					}
				}
			}
			catch(Exception exc)
			{
				String message = exc.Message;
				// A folder that cannot be listed is not entered; the list still shows the last one.
				currentPath = previousPath;
			}
		}

		private void refreshMenuItem_Click(object sender, System.EventArgs e)
		{
			// Both lists are read first, so a folder that cannot be listed throws before the label
			// and the list change.
			// Get barcode image(s) in the selected folder
			ArrayList fileInfoCollection = new ArrayList(new DirectoryInfo(currentPath).GetFileSystemInfos("*.jpg"));
			// Get folder(s) in the selected folder path
			ArrayList directoryInfoCollection = new ArrayList(new DirectoryInfo(currentPath).GetDirectories());
			label1.Text = currentPath;
			
			imageListView.BeginUpdate();
			imageListView.Items.Clear();
			// Only below the root: \ has length 1 and \A\ has 3.
			if(currentPath.Length > 2)
				imageListView.Items.Add(new ListViewItem(@"..\"));

            System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;

            // Files are listed before folders, and each group is sorted by name.
            fileInfoCollection.Sort(new SortFileSystemInfoByName());

            String lastModifiedFile = null;
            DateTime lastModifiedDate = DateTime.MinValue;
            
            FileSystemInfo fsi;
			foreach(Object o in fileInfoCollection)
			{
				fsi = (FileSystemInfo)o;
				imageListView.Items.Add(new ListViewItem(fsi.Name));

				// Tracks the newest .jpg; with no files, lastModifiedFile stays null.
				if(lastModifiedDate.CompareTo(fsi.LastWriteTime) < 0)
				{
					lastModifiedFile = fsi.FullName;
					lastModifiedDate = fsi.LastWriteTime;
				}
			}

			directoryInfoCollection.Sort(new SortDirectoryInfoByName());

			foreach(Object o in directoryInfoCollection)
				imageListView.Items.Add(new ListViewItem(((DirectoryInfo)o).Name + separator));

            System.Windows.Forms.Cursor.Current = Cursors.Default;

			// Check if the selected image file is newly in the folder searched
            int lastModifiedInterval = Math.Max(0, (int)DateTime.Now.Subtract(lastModifiedDate).TotalSeconds);
			// Picks a .jpg written 1 to 59 seconds ago, such as one just saved by the camera.
			// Math.Max turns future timestamps into 0, which is not picked.
			if(lastModifiedInterval > 0 && lastModifiedInterval < 60)
			{
				// Return the image selected
				file = lastModifiedFile;
                this.DialogResult = System.Windows.Forms.DialogResult.OK;
                imageListView.EndUpdate();
                return;
			}

            // Otherwise focus an entry, if there is one, and finish the list
			int indexToFocus = label1.Text.Equals(separator)? 0 : ((imageListView.Items.Count > 1)? 1 : 0);
			if(imageListView.Items.Count > 0)
			{
				imageListView.Items[indexToFocus].Focused = true;
				imageListView.Items[indexToFocus].Selected = true;
			}
			imageListView.Focus();
			imageListView.EndUpdate();

			// Refresh the column autosize
			if(this.columnHeader1.Width != this.imageListView.ClientRectangle.Width)
				this.columnHeader1.Width = this.imageListView.ClientRectangle.Width;
		}

        private int screenWidthAtLastResize = 0; // Forget about uninitialized warnings. This needs to be initialized to 0.

        private void ImageListForm_Resize(object sender, EventArgs e)
        {
            if (Global.isPPC)
                DoSizeControls(true);
        }

        private void DoSizeControls(bool fResizing)
        {
            if (fResizing && !Global.HasScreenSizeChanged(ref screenWidthAtLastResize))
                return; // Our size itself didn't change.

            if (CFUtilities.ResizeControls("ImageListForm", this))
            {
                this.columnHeader1.Width = this.imageListView.ClientRectangle.Width; // In case the layout changed.
            }
        }
		#endregion

		#region Class SortFileSystemInfoByName

		/// <summary>
		/// IComparer implementation to sort files info list by name
		/// </summary>
		public class SortFileSystemInfoByName : System.Collections.IComparer
		{
			/// <summary>
			/// Both comparers cast their arguments, so they sort only lists of that type.
			/// </summary>
			int IComparer.Compare( Object fsi1, Object fsi2)
			{
				return (((FileSystemInfo)fsi1).Name).CompareTo(((FileSystemInfo)fsi2).Name);
			}
		}

		#endregion

		#region Class SortDirectoryInfoByName

		/// <summary>
		/// IComparer implementation to sort directories in info by name
		/// </summary>
		public class SortDirectoryInfoByName : System.Collections.IComparer
		{
			int IComparer.Compare( Object di1, Object di2)
			{
				return (((DirectoryInfo)di1).Name).CompareTo(((DirectoryInfo)di2).Name);
			}
		}

		#endregion
	}
}
