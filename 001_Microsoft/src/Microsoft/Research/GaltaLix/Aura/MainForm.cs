using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Zalderix.Imaging;
using OpenNETCF.Win32;

namespace Microsoft.Research.GaltaLix.Aura
{
	/// <summary>
	/// The main form of the A.U.R.A. program.
	/// </summary>
	public class MainForm : Form 
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public MainForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			//
			// Load config settings
			//
			this.historyFileName = Path.Combine(Global.currentPath,"history.txt");
			if(Global.appRegistryKey != null)
			{
				// Falls back to the program folder when the saved folder no longer exists.
				this.lastPath = Global.appRegistryKey.GetValue("CurrentFolder",Global.currentPath).ToString();
				if(!Directory.Exists(this.lastPath))
					this.lastPath = Global.currentPath;
				this.textCode.Text = Global.appRegistryKey.GetValue("Code","").ToString();
				this.textCode.SelectionStart = this.textCode.Text.Length;
				// A missing value defaults to 1, so these three options start on.
				this.menuAutoProcess.Checked = ((int)Global.appRegistryKey.GetValue("AutoUpload", 1)==0)?false:true;
				this.menuAutoResolveDescription.Checked = ((int)Global.appRegistryKey.GetValue("AutoResolveDescription", 1)==0)?false:true;
				this.menuDeleteFailed.Checked = ((int)Global.appRegistryKey.GetValue("DeleteFailed", 1)==0)?false:true;
			}

			//
			// Hookup the HTC camera object
			//
			if(null != camera)
				camera.CaptureCompleted += new CameraEventHandler(CaptureCompleted);

			// Fills the list view and the parallel key list from the history file; it must run
			// before any item is added.
			LoadHistory();			

			DoSizeControls(false);
		}

		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		private void MainForm_Load(object sender, System.EventArgs e)
		{
			//
			// The license agreement has to be accepted once before the program can be used
			//
			if(Global.appRegistryKey.GetValue("EULA") == null)
			{
				EULA eula = new EULA();
				if(DialogResult.OK != eula.ShowDialog())
				{
					// Form setup stops here and does not go on to the header width fix.
					// The close waits until the form is shown: Mono fails on a close while showing.
					this.BeginInvoke(new MethodInvoker(this.Close));
					return;
				}
				Global.appRegistryKey.SetValue("EULA", 1);
			}

			//
			// HACK: on some platforms the column header is not set to the right width until it resizes
			//
			this.lvScannedItems.Update();
			this.columnHeader1.Width = this.lvScannedItems.ClientRectangle.Width;
			SetFocus();
		}

		private void MainForm_Resize(object sender, System.EventArgs e)
		{
			if(Global.isPPC)
				DoSizeControls(true);
		}

		//Workaround for the PPC platform APIHelp behavior of sometimes putting the process on top of any running apps
		private void MainForm_Activated(object sender, System.EventArgs e)
		{
			active = true;
		}

		private void MainForm_Closed(object sender, System.EventArgs e)
		{	
			//
			// write out current folder path (so it remains persistent the next time we scan)
			//
			RegistryKey settings = Registry.CurrentUser.CreateSubKey(Global.APP_REGISTRY_KEY);
			if(settings == null) return;
			settings.SetValue("CurrentFolder", this.lastPath);
			settings.SetValue("Code", this.textCode.Text);
		}

		/// <summary>
		/// On OS major version above 4, the built-in capture dialog is used. Otherwise the HTC
		/// camera is tried, then the Camera shortcut, and in the end the photo picker.
		/// </summary>
		private void scanMenuItem_Click(object sender, System.EventArgs e)
		{
			//
			// HTC HD2 and other Magnetos
			//
			if(System.Environment.OSVersion.Version.Major>4)
			{
				MagnetoCameraAPI();
				return;
			}

			//
			// Call Camera API if HTC camera found
			//
			try
			{
				if(null != this.camera)
				{
					if(!Directory.Exists(this.lastPath))
						this.lastPath = Global.currentPath;
					this.camera.Capture(this.lastPath);
					return;
				}
			}
			catch(Exception )
			{
				// camera not available
			}

			//
			// Sheesh, call the start button on anything that's not HTC (for now, at least, because this technique does not currently work with hardware keys
			//   other than the camera button)

			//Status stuff only exists for regular camera functionality
			string cameraEXE = "\\Storage\\windows\\Start Menu\\Camera.lnk";
			if(File.Exists(cameraEXE))
			{
				// Cleared before launching, so the loop below waits until MainForm_Activated sets
				// it again when the form comes back.
				this.active = false;
				CFUtilities.CreateProcess(null, cameraEXE);

				//Wait until AppSwitchHelp signals us in MainForm_Activated
				while(!this.active)
					Application.DoEvents();
			}

			// Passing a null sender makes ScanPhoto_Click ask NewBarcode to delete the chosen
			// photo after processing.
			ScanPhoto_Click(null,null);
		}
		
		private void MagnetoCameraAPI()
		{
			Microsoft.WindowsMobile.Forms.CameraCaptureDialog dlg = new Microsoft.WindowsMobile.Forms.CameraCaptureDialog();
			dlg.Owner = this;
			dlg.Title = "Barcode";
			// 640x480 keeps the image within the size limit that NewBarcode checks.
			dlg.Resolution = new Size(640,480);
			DialogResult res = dlg.ShowDialog();
			Application.DoEvents();
			
			if(res == DialogResult.OK)
			{
				this.NewBarcode(dlg.FileName, true);
			}
		}

		/// <summary>
		/// Event handler triggered when a new photograph has been captured by the HTC camera.
		/// </summary>
		/// <param name="sender">Object that is sending the event.</param>
		/// <param name="e">Event arguments.</param>
		private void CaptureCompleted(object sender, CameraEventArgs e)
		{
			if(e.Path != String.Empty)				
                this.NewBarcode(e.Path,true);
		}

		/// <summary>
		/// Event handler that is triggered when the user selects a menu item.
		/// </summary>
		/// <param name="sender">Object that is sending the event.</param>
		/// <param name="e">Event arguments.</param>
		private void menuLookupItem_Click(object sender, System.EventArgs e)
		{
			ScannedItem item = GetCurrentlySelectedItem();
			if(null != item)
			{
				if(item.Description == ScannedItem.NO_DESCRIPTION || item.Description == ScannedItem.UNKNOWN_DESCRIPTION )
				{
					ResolveBarcodeToDescription(item.Code, true);

					// in case description is resolved
					this.SaveHistory();
				}
			}				
		}

		/// <summary>
		/// Event handler that is triggered when the user selects a menu item.
		/// </summary>
		/// <param name="sender">Object that is sending the event.</param>
		/// <param name="e">Event arguments.</param>
		private void menuProcessItem_Click(object sender, System.EventArgs e)
		{
			// Runs the first payload that matches in the selected resolver files, in list order,
			// then stops. When no file matches, the user is offered the default portal action.
			ScannedItem item = GetCurrentlySelectedItem();
			if(null != item)
			{
				//
				// Get caption of menu [cheating - link forms/menus not properly linked]
				//
				string menuCaption = menuProcessItem.Text;

				//
				// Get list of selected actions resolver from global configuration, assemble file names
				//
				string sActionResolverList = String.Empty;
				string sActionResolverFullPath = String.Empty;
				string sPayload = String.Empty;
				bool fMatchingPayloadForProcessItem = false;
				Cursor.Current = Cursors.WaitCursor;

				//Now with validation in case they've since deleted a file out from under us!
				sActionResolverList = Global.ValidateActionResolverFileList(menuCaption,new Global.delegateSetFocus(this.SetFocus),false);

				string[] sActionResolverFileNames = sActionResolverList.Split(new char[] { ',' });
				foreach(string sActionResolver in sActionResolverFileNames)
				{
					//
					// Ignore if NULL name, parse next one
					//
					if(sActionResolver.Trim().Length == 0) continue;

					//
					// Compute full path and see if 
					//
					sActionResolverFullPath = String.Format("{0}\\{1}.xml", Global.currentPath, sActionResolver);
					sPayload = String.Empty;
					XmlDocument xmlDoc = new XmlDocument();
					try
					{
						xmlDoc.Load(sActionResolverFullPath);
						//
						// Find matching payload tuple for this bar code
						//
						sPayload = this.FindMatchingPayload(xmlDoc, item.Code);
					}
					catch(Exception ex)
					{
						//
						// Must be before any message box is shown so the global cursor is set back to normal arrow
						//
						Cursor.Current = Cursors.Default;
						// A broken resolver file is reported and skipped, and the next file is
						// still tried.
						MessageBox.Show(String.Format("Error processing file '{0}.xml': {1}", sActionResolver, ex.ToString()), menuCaption, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
						Cursor.Current = Cursors.WaitCursor;
						this.SetFocus();
						continue;
					}
					//
					// On successful find Match, use payload to find program to run, then invoke it as a process
					//
					if(sPayload != String.Empty)
					{
						//
						// Means we found at least one specific Resolver to process this item, and
						// therefore we will not    f o r c e    the default Resolver to try and process this item
						//
						fMatchingPayloadForProcessItem = true;

						// A payload that is an absolute path ending in .exe runs as a program with
						// the code as its argument. Any other payload is treated as a URL
						// template.
						if( sPayload.StartsWith("\\") && sPayload.ToLower().EndsWith(".exe") )
						{
							// path to program
							if(!File.Exists(sPayload))
							{
								//
								// Must be before any message box is shown so the global cursor is set back to normal arrow
								//
								Cursor.Current = Cursors.Default;
								MessageBox.Show(String.Format("The required payload program for Resolver '{0}' is not installed. The missing program is: {1}.", sActionResolver, sPayload), menuCaption, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
								this.SetFocus();
								// A missing program stops the search, and the default action is
								// not offered because a match was already recorded.
								break;
							}
							CFUtilities.CreateProcess(sPayload,item.Code);
						}
						else
						{
							//
							// Replace version string
							//
							sPayload = sPayload.Replace("{VER}", Assembly.GetExecutingAssembly().GetName().Version.ToString());

							//
							// uri, replace code keyword and invoke browser
							//
							CFUtilities.CreateProcess("iexplore.exe", sPayload.Replace("{CODE}", item.Code));
						}
						break;
					}

				}
				//
				// Must be before any message box is shown so the global cursor is set back to normal arrow
				//
				Cursor.Current = Cursors.Default;

				//
				// If we found no matching payload, then present dialog asking if we want to try the default Action. 
				//
				if(!fMatchingPayloadForProcessItem)
				{
					if(MessageBox.Show("There is no Resolver for this item in any of the currently selected Resolver files.\n\nDo you want to try the default Action?", menuCaption, 
						MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
					{
						CFUtilities.CreateProcess("iexplore.exe", DEFAULT_PAYLOAD.Replace("{CODE}", item.Code));
					}
					else this.SetFocus();
				}
			}
		}

		/// <summary>
		/// Event handler that is triggered when the user selects a menu item.
		/// </summary>
		/// <param name="sender">Object that is sending the event.</param>
		/// <param name="e">Event arguments.</param>
		private void menuUploadAll_Click(object sender, System.EventArgs e)
		{
			//
			// Nothing to do if there are no items to upload
			//
			if(this.lvScannedItems.Items.Count == 0) return;

			//
			// Enable the wait cursor and flash up any queued dialogs
			//
			Application.DoEvents();
			Cursor.Current = Cursors.WaitCursor;

			//
			// Build a list of upload batch URLs
			//
			Hashtable htCodeMap = new Hashtable();
			Hashtable htUploadURLMap = new Hashtable();
			Hashtable htXmlDocFileMap = new Hashtable();
			ArrayList arXmlDocs = new ArrayList();
			String sActionResolverList = String.Empty;
			int nValidActionResolvers = 0;
			
			//Now with validation in case they've since deleted a file out from under us!
			sActionResolverList = Global.ValidateActionResolverFileList(menuUploadAll.Text,new Global.delegateSetFocus(this.SetFocus),false);

			//
			// If they've unselected all Resolver files, there is nothing we can do...
			//
			if(sActionResolverList.Trim().Length == 0)
			{
				Cursor.Current = Cursors.Default;
				MessageBox.Show("This function depends on one or more Resolver files being selected, and currently you have none selected.\nYou can change your Resolver file selection from the \"Options\" menu.",
					menuUploadAll.Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
				this.SetFocus();
				return;
			}

			string[] aActionResolverList = sActionResolverList.Split(new char[] { ',' });
			foreach(string sActionResolver in aActionResolverList)
			{
				if(sActionResolver.Trim().Length == 0) continue;

				//
				// Load Action Resolver and see if it has an upload destination attribute
				//
				try
				{
					//
					// Load the file and see if there is a payload with a URL destination.
					//
					XmlDocument xmlActionResolverDoc = new XmlDocument();
					XmlNode xmlNodeRoot = null;
					string sUploadURL = String.Empty;
					xmlActionResolverDoc.Load(String.Format("{0}\\{1}.xml", Global.currentPath, sActionResolver) );

					// GetElementsByTagName never returns null; an empty result gives a null [0],
					// which is checked next.
					if(xmlActionResolverDoc.GetElementsByTagName(Global.XML_NODE_ROOT) != null)
					{
						xmlNodeRoot = xmlActionResolverDoc.GetElementsByTagName(Global.XML_NODE_ROOT)[0];
						if(xmlNodeRoot != null && xmlNodeRoot.Attributes[Global.XML_ATTR_BATCH_UPLOAD_URL] != null)
						{
							sUploadURL = xmlNodeRoot.Attributes[Global.XML_ATTR_BATCH_UPLOAD_URL].Value.Trim();
					
							arXmlDocs.Add(xmlActionResolverDoc);
							htUploadURLMap.Add(sActionResolver, sUploadURL);
							htXmlDocFileMap.Add(xmlActionResolverDoc, sActionResolver);

							//
							// Keep track so we can make sure we'll have something to upload; it must be a valid http
							//
							if(sUploadURL.StartsWith("http")) nValidActionResolvers++;
						}
					}
				}
				catch( Exception ex )
				{
					// An unreadable resolver file is skipped without notice.
					ex.ToString();
				}
			}

			//
			// Escape if we found nothing to upload to
			//
			if(nValidActionResolvers == 0)
			{
				Cursor.Current = Cursors.Default;
				MessageBox.Show("None of the selected Resolver files specify an upload destination, and this prevents uploading.", menuUploadAll.Text,
					MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
				this.SetFocus();
				return;
			}

			// Builds htCodeMap from code to the name of the first selected resolver that matches
			// it and has an http upload URL, or Global.NO_RESOLVER_FILE. Duplicate codes are
			// mapped only once.
			foreach(DictionaryEntry entry in this.htScannedItems)
			{
				bool fPayloadFound = false;
				string sMatchingPayload = string.Empty;

				ScannedItem scannedItem = entry.Value as ScannedItem;
				if(null != scannedItem)
				{
					//Skip items we've already processed
					if(htCodeMap.Contains(scannedItem.Code)) continue;

					//For Each Action Resolver, check code for a match
					foreach(XmlDocument xmlActionResolverDoc in arXmlDocs)
					{
						try
						{
							if(this.FindMatchingPayload(xmlActionResolverDoc,scannedItem.Code) != string.Empty)
							{
								sMatchingPayload = (string)htXmlDocFileMap[xmlActionResolverDoc];
								string sValue = htUploadURLMap[sMatchingPayload].ToString();
								// A matching resolver with an empty upload URL stops the search
								// for this code, so later resolvers are not tried and the code
								// becomes NO_RESOLVER_FILE.
								if(sValue == string.Empty) break;
								if(sValue.StartsWith("http"))
								{
									htCodeMap.Add(scannedItem.Code, sMatchingPayload);
									fPayloadFound = true;
									break; //Doesn't matter which matching XmlDoc we find to get this item's payload, only that we find one
								}
							}
						}
						catch(Exception ex)
						{
							ex.ToString();
							continue;
						}
					}
					//If we didn't find anything, mention it to the user.
					if(!fPayloadFound)
						htCodeMap.Add(scannedItem.Code, Global.NO_RESOLVER_FILE);
				}
			}
																	
			//
			// Now, build a list of URLs (for possibly more than one Action Resolvers), and see if it's a successful lookup
			//
			Hashtable htURLMap = new Hashtable(); //Will hash unique values from htCodeMap
			foreach(DictionaryEntry entry in htCodeMap)
			{
				//
				// Translate this ActionResolver into its base URL and enter it into our list of URLS into which we can upload results (could be more than one, whoops!)
				//
				String sValue = (String)entry.Value;
				
				// htURLMap counts codes per resolver name. For example, A→r1, B→r1, C→none gives
				// {r1:2, none:1}.
				if(htURLMap[sValue] == null) htURLMap.Add(sValue,1);
				else htURLMap[sValue] = (int)htURLMap[sValue]+1;
			}
				
			//
			// if we found only one, dispense with all the above and generate a single URL to pass to Explorer
			//
			if(htURLMap.Count == 1)
			{
				IEnumerator ienum = htURLMap.Keys.GetEnumerator();
				ienum.MoveNext();
				string sBestURL = (string)ienum.Current;
				StringBuilder sbActionResolverCodes = new StringBuilder();
				if(sBestURL == Global.NO_RESOLVER_FILE)
				{
					Cursor.Current = Cursors.Default;
					MessageBox.Show("There is no known upload destination for any of the scanned items.", 
						menuUploadAll.Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
					this.SetFocus();
					return;
				}

				foreach(DictionaryEntry entry in htCodeMap)
				{					
					if((string)entry.Value == sBestURL)	
						sbActionResolverCodes.Append((sbActionResolverCodes.Length==0?string.Empty:",")+(string)entry.Key);
				}

				//
				// Generate single URL for all scanned codes
				//
				string sAggregateURL = (string)htUploadURLMap[sBestURL];
				sAggregateURL = sAggregateURL.Replace("{VER}", Assembly.GetExecutingAssembly().GetName().Version.ToString());
				// Codes are joined with commas, for example {CODES} with A and B becomes "A,B".
				sAggregateURL = sAggregateURL.Replace("{CODES}", sbActionResolverCodes.ToString());
				CFUtilities.CreateProcess("iexplore.exe",sAggregateURL );
			}
				//
				// if we found more than one, display dialog box allowing user to pick one from which to segregate and upload item codes
				//
			else if(htURLMap.Count > 1)
			{
				Cursor.Current = Cursors.Default;
				frmUploadBatchPicker oPicker = new frmUploadBatchPicker(htURLMap, htUploadURLMap, htCodeMap);

				DialogResult eDialogResult = oPicker.ShowDialog();
				// The picker answers OK when the uploaded items are to be deleted.
				if(eDialogResult == DialogResult.OK)
				{
					//Now, this is a bit tricky.  They may have picked a URL, such that some of the items we uploaded did not
					//match.  So, take a look at what was returned and delete everything that doesn't match...


					//First, have the dialog report to us everything that was successfully uploaded to the codeurl you picked, if any
					//Note: m_sUploadedCodes returns ALL codes in List.  The ones uploaded successfully (i.e. whose http status was OK) have their first character in UPPERCASE.
					//Ones which had upload failures (possibly because the backend is down??) will have their first character in lower case.
					if(oPicker.m_sUploadedCodes != String.Empty)
					{
						String[] arSucceededCodes = oPicker.m_sUploadedCodes.Split(new char[] { ',' });
						foreach(string sCode in arSucceededCodes)
						{		
							//code will have first letter in UPPERCASE if it matched this URL pattern and it uploaded ok

							Hashtable htScannedItemsCopy = new Hashtable(this.htScannedItems);
							foreach(DictionaryEntry entry in htScannedItemsCopy)
							{
								ScannedItem scannedItem = entry.Value as ScannedItem;
								if(scannedItem.Code == sCode)
								{
									//
									// if codeurl pattern (1st letter uppercase) matched this uploaded code, remove from listview, scannedlist & hashtable
									// 
									int nPos = this.scannedItemsKeys.IndexOf(entry.Key);
									if( nPos >= 0)
									{
										this.lvScannedItems.Items.RemoveAt(nPos);
									}
									this.htScannedItems.Remove(entry.Key);
									this.scannedItemsKeys.Remove(entry.Key);
								}
							}
						}
						// Selects the newest remaining row so the single-selection menus stay
						// usable.
						if(this.lvScannedItems.Items.Count > 0)
							this.lvScannedItems.Items[0].Selected = this.lvScannedItems.Items[0].Focused = true;
						this.SaveHistory();
					}
				}
				//
				// Cleanup the dialog
				//
				oPicker.Dispose();
				this.SetFocus();
			}
			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// Event handler that is triggered when the user selects a menu item.
		/// </summary>
		/// <param name="sender">Object that is sending the event.</param>
		/// <param name="e">Event arguments.</param>
		private void menuDeleteItem_Click(object sender, System.EventArgs e)
		{
			if(this.lvScannedItems.SelectedIndices.Count < 1) return;

			int foc = this.lvScannedItems.SelectedIndices[0];

			if(foc > -1)
			{
				// The key list index equals the list view index, so the key of the removed row is
				// read before either is changed.
				string key = (string)this.scannedItemsKeys[this.lvScannedItems.SelectedIndices[0]];
				this.htScannedItems.Remove(key);
				this.lvScannedItems.Items.RemoveAt(foc);
				this.scannedItemsKeys.RemoveAt(foc);
				
				//
				// If possible try to replace the deleted item
				//
				if(foc < this.lvScannedItems.Items.Count)
				{
					this.lvScannedItems.Items[foc].Selected = true;
					this.lvScannedItems.Items[foc].Focused = true;
				}
				else if(foc > 0)
				{
					this.lvScannedItems.Items[foc-1].Selected = true;
					this.lvScannedItems.Items[foc-1].Focused = true;
				}
				else
				{
					this.textCode.Focus();
					//
					// List needs to be empty here
					//
					this.labelCodeDisplay.Text="";
					this.labelResolvedDisplay.Text="";
				}
			}
			//
			// Save the history
			//
			this.SaveHistory();
		}

		private void menuDeleteAll_Click(object sender, System.EventArgs e)
		{
			if(this.lvScannedItems.Items.Count > 0)
			{
				if(MessageBox.Show("Are you sure you want to remove all entries from your Scanned Items list?", "Delete All",
					MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
				{
					this.htScannedItems.Clear();
					this.lvScannedItems.Items.Clear();
					this.scannedItemsKeys.Clear();
					this.textCode.Focus();
					//
					// List needs to be empty here
					//
					this.labelCodeDisplay.Text="";
					this.labelResolvedDisplay.Text="";

					this.SaveHistory();
				}
			}
		}

		private void ScanPhoto_Click(object sender, System.EventArgs e)
		{
			if(!Directory.Exists(this.lastPath))
				this.lastPath = Global.currentPath;

			Control ctlCurrent = CFUtilities.GetControlWithFocus(this);
			ImageListForm form = new ImageListForm(this.lastPath);
			DialogResult dlgResult = form.ShowImageListDialog();
			Application.DoEvents();
			this.lastPath = form.Path;
			if(DialogResult.OK == dlgResult && null != form.File)
				this.NewBarcode(form.File,(null==sender));
			if(null != ctlCurrent) ctlCurrent.Focus();
		}

		private void exitMenuItem_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void menuAutoResolveDescription_Click(object sender, System.EventArgs e)
		{
			this.menuAutoResolveDescription.Checked = !this.menuAutoResolveDescription.Checked;
			Global.appRegistryKey.SetValue("AutoResolveDescription", (this.menuAutoResolveDescription.Checked?1:0));
		}

		private void menuAutoProcess_Click(object sender, System.EventArgs e)
		{
			this.menuAutoProcess.Checked = !this.menuAutoProcess.Checked;
			Global.appRegistryKey.SetValue("AutoUpload", (this.menuAutoProcess.Checked?1:0));
		}

		private void menuDeleteFailed_Click(object sender, System.EventArgs e)
		{
			this.menuDeleteFailed.Checked = !this.menuDeleteFailed.Checked;
			Global.appRegistryKey.SetValue("DeleteFailed", (this.menuDeleteFailed.Checked?1:0));
		}

		private void menuActionResolverConfiguration_Click(object sender, System.EventArgs e)
		{
			Control ctlCurrent = CFUtilities.GetControlWithFocus(this);
			this.textCode.Enabled = false;
			frmActionResolverConfig frmConfig = new frmActionResolverConfig();
			frmConfig.ShowDialog();
			Application.DoEvents();
			frmConfig.Dispose();
			this.textCode.Enabled = true;
			//Back to input box
			if(null != ctlCurrent) ctlCurrent.Focus();
		}

		private void aboutMenuItem_Click(object sender, System.EventArgs e)
		{
			Control ctlCurrent = CFUtilities.GetControlWithFocus(this);
			Application.DoEvents();
			AboutForm oAboutBox = new AboutForm();
			oAboutBox.ShowDialog();

			//Back to input box
			if(null != ctlCurrent) ctlCurrent.Focus();
		}

		private void portalMenuItem_Click(object sender, System.EventArgs e)
		{
			CFUtilities.CreateProcess("iexplore.exe", "http://portal.example/Aura"); 
		}

		/// <summary>
		/// Event handler that is triggered when the code field gets the focus.
		/// </summary>
		/// <param name="sender">Object that is sending the event.</param>
		/// <param name="e">Event arguments.</param>
		private void Code_GotFocus(object sender, System.EventArgs e)
		{
			//
			// Call the API to set the numbers only mode
			//
			SendMessage(GetFocus(), EM_SETINPUTMODE, EIM_SPELL, EIM_NUMBERS);
			this.textCode.BackColor = Color.White;
		}

		private void Code_LostFocus(object sender, System.EventArgs e)
		{
			this.textCode.BackColor = Color.Gainsboro;
		}

		private void Code_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// Enter adds the typed code, except for the placeholder text left after a failed scan.
			if(e.KeyChar == '\r' && this.textCode.Text != MainForm.NO_BARCODE_TEXT)
			{
				this.AddToHistory(this.textCode.Text);
				e.Handled = true;
			}
		}

		private void Code_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if(Global.isPPC) // here for nothing good on the SP platform at this point
			{
					if(e.KeyCode == Keys.Down)
					{
						this.lvScannedItems.Focus();
					}
			}
		}

		private void History_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			ListViewItem focused = this.lvScannedItems.FocusedItem;
			// Up on the first row or Down on the last row moves focus back to the code field.
			if((e.KeyCode == Keys.Up && (focused == null || focused.Index == 0)) ||
				(e.KeyCode == Keys.Down && (focused == null || focused.Index == this.lvScannedItems.Items.Count-1)))
			{
				this.textCode.Focus();
				e.Handled = true;
			}			
		}

		private void History_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// Characters above 0x1A, which excludes control codes such as Enter, are typed into
			// the code field, so the user can start typing from the list.
			this.textCode.Focus();
			if(e.KeyChar > 0x1A)
			{
				this.textCode.SelectedText = e.KeyChar.ToString();
			}
			e.Handled = true;
		}

		/// <summary>
		/// Returns the path of the first payload node in the resolver's root whose regex matches
		/// the barcode, or an empty string when none matches. The node needs both a regex child and
		/// a path child with text, or it is ignored.
		/// </summary>
		private string FindMatchingPayload(XmlDocument xmlDoc, string sBarcode)
		{
			string sPayload = string.Empty;
			XmlNode xmlRoot = null;
			if(xmlDoc.GetElementsByTagName(Global.XML_NODE_ROOT) != null)
			{
				xmlRoot = (XmlNode)xmlDoc.GetElementsByTagName(Global.XML_NODE_ROOT)[0];
			}
			if(xmlRoot != null)
			{
				bool fDone = false;
				foreach(XmlNode node in xmlRoot)
				{
					fDone = false;
					if(node != null && node.Name == Global.XML_NODE_PAYLOAD)
					{
						string sRegularExpression = string.Empty;
						string sPath = string.Empty;

						// found an item tuple, go through all attributes
						foreach(XmlNode child in node)
						{
							if(child.Name == Global.XML_NODE_CODE_REGEX)
							{
								sRegularExpression = child.InnerText;
							}
							if(child.Name == Global.XML_NODE_PATH)
							{
								sPath = child.InnerText;
							}
							// Becomes true only after both the regex and the path have been seen,
							// in either order.
							fDone = (sRegularExpression != string.Empty && sPath != string.Empty);
							if(fDone)
								break;
						}

						if(fDone)
						{
							// from this regex
							Regex oRegEx = new Regex(sRegularExpression);

							// check for a match on the barcode
							if(oRegEx.IsMatch(sBarcode))
							{
								sPayload = sPath;
								break;
							}
						}
					}
				}
			}
			return sPayload;
		}

		/// <summary>
		/// Returns an empty string when no selected resolver file has a payload matching the code.
		/// Returns "INVALID_OR_MISSING" when the matching file's description URL does not start
		/// with "http". Otherwise it returns that URL.
		/// </summary>
		private string FindMatchingDescriptionResolverURL(string sBarcode)
		{
			string sBestURL = string.Empty;
			string sActionResolverList =  string.Empty;
			bool fUrlFileFound = false;

			//Now with validation in case they've since deleted a file out from under us!
			sActionResolverList = Global.ValidateActionResolverFileList(this.menuLookupItem.Text,new Global.delegateSetFocus(this.SetFocus),false);

			string[] sActionResolverFileNames = sActionResolverList.Split(new char[] { ',' });
			foreach(string sActionResolver in sActionResolverFileNames)
			{
				//
				// Ignore if NULL name, parse next one
				//
				if(sActionResolver.Trim().Length == 0) continue;

				string sFullPath = String.Format("{0}\\{1}.xml", Global.currentPath, sActionResolver);
				XmlDocument xmlDoc = new XmlDocument();
				try
				{
					xmlDoc.Load(sFullPath);
					if(FindMatchingPayload(xmlDoc,sBarcode) != string.Empty)
					{
						fUrlFileFound = true;
						// Assumes the matching file has the description URL attribute. If it is
						// missing, the exception is caught below and the search goes on with the
						// next file.
						sBestURL = ((XmlNode)xmlDoc.GetElementsByTagName(Global.XML_NODE_ROOT)[0]).Attributes[Global.XML_ATTR_DESCRIPTION_RESOLVER_URL].Value.Trim();
						if(!sBestURL.StartsWith("http") || sBestURL.Length == 0)
							sBestURL = "INVALID_OR_MISSING";
						break; //once found, we're done...
					}
				}
				catch
				{
					// fUrlFileFound is set only right before the lines that can throw, so this
					// break applies to a failure while reading the attribute of a file that
					// matched.
					if(fUrlFileFound) break; //once found, we're done...
					continue;
				}
			}
			return sBestURL;
		}

		/// <summary>
		/// Decodes the image file and adds the code to history, or shows the failure help. When
		/// deleteFile is set, the file is removed after a match, or after a failure if "Delete
		/// Failed Scan" is checked.
		/// </summary>
		private void NewBarcode(string path,bool deleteFile)
		{
			try
			{
				string barcode;

				bool match = false;
				string text = string.Empty;

				//Check the file resolution, make sure it's not too damn big
				Bitmap bmp = new Bitmap(path);
				Size imageSize = bmp.Size;
				bmp.Dispose();
				bmp = null;

				// Either side above 640 is rejected. 640x480 and 480x640 pass, but 800x600 does
				// not. The file is not deleted in that case.
				if(imageSize.Height>640 || imageSize.Width>640)
				{
					MessageBox.Show("Please use a picture with 640 x 480 resolution.", "AURA");
					return;
				}

				if(this.BarcodeToString(path, out barcode))
				{
                    match = true;
                    CFUtilities.AsyncPlaySound(Path.Combine(Global.currentPath, "chime.wav"));
                    this.AddToHistory(barcode);
				}
				else
				{
                    CFUtilities.AsyncPlaySound(Path.Combine(Global.currentPath, "chord.wav"));
					if(Global.showFailedScanHelp)
					{
						DialogResult result = 0;
						// text is empty only when nothing was decoded. An error string is shown in
						// the dialog but never put into the code field.
						text = (barcode != NO_BARCODE_TEXT ? string.Format("[{0}]\n\n", barcode) : string.Empty);
						string caption = "Scan Failed";
						string reason = "1) You may not have a macro zoom lens or the lens may not be properly placed in front of the camera lens. Attach or properly position the lens and try again.\n\n2) Use 640 x 480 resolution, or smaller.\n\n3) There may not be sufficient light to recognize the barcode.  Move to a better illuminated location and try again.\n\n4) The barcode may be printed on reflective surfaces or be wrinkled such that it is not recognizable. You may not be able to successfully scan these items.  Try key punching the barcode identifier into the \"Code\" field.";
						string message = String.Format("{0}Possible causes are:\n\n{1}\n\nDo you want to see this message again on future scan failures?", text, reason);

						if(Global.isPPC)
						{
							frmMessageBoxPPC form = new frmMessageBoxPPC(caption,message,MessageBoxButtons.YesNo,Color.White);
							result = form.ShowDialog();
						}
						else
						{
							result = MessageBox.Show(message, caption, MessageBoxButtons.YesNo,	MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
						}
						// Answering No turns the help off for the rest of this session.
						Global.showFailedScanHelp = (result == DialogResult.Yes); 
					}
					// Both branches put NO_BARCODE_TEXT in the field, so Enter on it is ignored by
					// Code_KeyPress.
					this.textCode.Text = (text == string.Empty ? barcode : MainForm.NO_BARCODE_TEXT); //don't show binary data
					this.textCode.SelectAll();
					this.textCode.Focus();
				}
				
				// remove picture file
				if(deleteFile)
				{
					if(match || this.menuDeleteFailed.Checked)
					{
						File.Delete(path);
					}
				}
			}
			catch(Exception ex)
			{
				// Any failure, including an unreadable image, is shown and the file is kept.
				MessageBox.Show(String.Format("The picture '{0}' could not be scanned: {1}", path, ex.Message), "AURA");
			}
		}

		/// <summary>
		/// Looks up the description of sBarcode, together with every other unresolved item whose
		/// resolver gives the same URL, in a single request. It returns the description of sBarcode
		/// and also updates every matching row.
		/// </summary>
		private String ResolveBarcodeToDescription(String sBarcode, bool fShowErrors)
		{
			string sMenuCaption = this.menuLookupItem.Text;
			StringBuilder sbBarcodes = new StringBuilder(256);
			string sBarcodeText = ScannedItem.UNKNOWN_DESCRIPTION;
			string sParseError = string.Empty;
			HttpWebRequest oWebReqeust = null;
			HttpWebResponse oHttpResponse = null;
			string sSaveWindowText = this.Text;
			Cursor saveCursor = Cursor.Current;
			bool hasMultipleItems = false;

			//Be careful using try here...since we use return inside!
			try
			{
				string sBestURL = String.Empty;
				//
				// Get current bar code; first obtain list of other unresolved bar codes
				// that will be queried to the web server.
				//
				sbBarcodes.Append(sBarcode);
				// Collects other items to batch only when a usable URL exists. Only items still
				// showing NO_DESCRIPTION or UNKNOWN_DESCRIPTION are sent again.
				if ((sBestURL = FindMatchingDescriptionResolverURL(sBarcode)) != String.Empty && sBestURL != "INVALID_OR_MISSING")
				{
					for(int nPosition = 0; nPosition < this.lvScannedItems.Items.Count; nPosition++)
					{
						string key = (string)this.scannedItemsKeys[nPosition];
						ScannedItem code = this.htScannedItems[key] as ScannedItem;
						if(code != null)
						{
							//Optimize by checking to see if Unknown Item or No Item, hence already resolved once
							if(code.Description == ScannedItem.NO_DESCRIPTION || code.Description == ScannedItem.UNKNOWN_DESCRIPTION)
							{
								// This calls FindMatchingDescriptionResolverURL once for each
								// unresolved item, which reloads every resolver file each time.
								if((code.Code != sBarcode) && (FindMatchingDescriptionResolverURL(code.Code) == sBestURL))
									sbBarcodes.Append("," + code.Code);
							}
						}
					}
				}

				// ask server to look up all these item descriptions in scanned order
				string[] codes = sbBarcodes.ToString().Split(new char[] { ',' });
				int numFound = 0;
				// Codes that some row already resolves locally are blanked out of the request. For
				// example, with codes A,B,C where B already has a name, only "A,C" is sent.
				for(int numUploadedCodes = 0; numUploadedCodes < codes.Length; numUploadedCodes++)
				{
					for(int nPosition = 0; nPosition < this.lvScannedItems.Items.Count; nPosition++)
					{
						string key = (string)this.scannedItemsKeys[nPosition];
						ScannedItem code = this.htScannedItems[key] as ScannedItem;
						if(code != null && code.Code == codes[numUploadedCodes] && 
							code.Description != ScannedItem.NO_DESCRIPTION &&	code.Description != ScannedItem.UNKNOWN_DESCRIPTION &&
							code.Description != ScannedItem.UNOBTAINABLE_DESCRIPTION)
						{	
							if(codes[numUploadedCodes] == sBarcode)
								sBarcodeText = code.Description;
							
							UpdateItemDescription(codes[numUploadedCodes], code.Description);
							codes[numUploadedCodes] = string.Empty;
							numFound++;
							break;							
						}
					}
				}

				// Every code is already known, so no network request is made.
				if(numFound == codes.Length) return sBarcodeText;

				sbBarcodes.Length = 0;
				//Time to resolve descriptions of REAL items! :-)
				for(int numUploadedCodes = 0; numUploadedCodes < codes.Length; numUploadedCodes++)
				{
					if(codes[numUploadedCodes] != string.Empty)
					{
						// Becomes true once a second code is appended. It only picks "Item" or
						// "Items" for the window title.
						hasMultipleItems = (sbBarcodes.Length > 0);
						sbBarcodes.Append((sbBarcodes.Length > 0 ? "," : string.Empty) + codes[numUploadedCodes]);
					}
				}

				// This is checked only after the local pass, so a code that already has a
				// description is returned even without a resolver.
				if(sBestURL == string.Empty || sBestURL == "INVALID_OR_MISSING")
				{
					string text = (sBestURL == string.Empty ? "There is no Resolver file for this item, so the name cannot be looked up." : 
						"The Resolver file for this item does not specify a way to lookup item names.");
					MessageBox.Show(text, this.menuLookupItem.Text, 
						MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
					this.SetFocus();
					UpdateItemDescription(sBarcode, ScannedItem.UNKNOWN_DESCRIPTION);
					return ScannedItem.UNKNOWN_DESCRIPTION;
				}
				
				//
				// Lookup Web Service 
				// - do a HTTP GET operation with the codes as parameter and 
				//   expect an XML string back
				//
				this.Text = String.Format("Looking Up Item{0}...", (hasMultipleItems ? "s" : String.Empty));
				Cursor.Current = Cursors.WaitCursor;
				Application.DoEvents();

				//
				// URI fixup
				//
				sBestURL = sBestURL.Replace("{VER}", Assembly.GetExecutingAssembly().GetName().Version.ToString());

				oWebReqeust = (HttpWebRequest)WebRequest.Create(sBestURL.Replace("{CODES}", sbBarcodes.ToString()));

				//Let the server know not to send basic or proxy auth errors
				oWebReqeust.UserAgent = "Windows CE";
				oHttpResponse = (HttpWebResponse)oWebReqeust.GetResponse();
			}
			catch(Exception exception)
			{
				if(oWebReqeust != null)
					oWebReqeust.Abort();
				string sParseExceptionMessage = exception.ToString();
				if((exception) is WebException)
				{
					if(((WebException)exception).Status == WebExceptionStatus.ProtocolError)
					{
						// extract error returned, if possible
						HttpWebResponse oHttpWebResponse = (HttpWebResponse)((WebException)exception).Response;
						// Only reads the error body; the text is not used.
						if(oHttpWebResponse != null)
						{
							GetHttpResponseText(oHttpWebResponse);
							oHttpWebResponse.Close();
						}
					}

					//
					// Extract user friendly network errors...
					//
					string sError = string.Empty;
					switch(((WebException)exception).Status)
					{
						case WebExceptionStatus.ConnectFailure: sError = "ConnectFailure"; break;
						case WebExceptionStatus.NameResolutionFailure: sError = "NameResolutionFailure"; break;
						case WebExceptionStatus.ProxyNameResolutionFailure : sError = "ProxyNameResolutionFailure"; break;
						case WebExceptionStatus.ProtocolError : sError = "ProtocolError"; break;
						case WebExceptionStatus.Timeout : sError = "Timeout"; break;
						default: sError = "code " + System.Convert.ToInt32(((WebException)exception).Status).ToString(); break;
					}
					sParseExceptionMessage	= String.Format("An network error ({0}) occurred while attempting to lookup the item description.\nCheck that you have data network connectivity.",sError);
				}
				if(fShowErrors)
				{
					Cursor.Current = saveCursor;
					MessageBox.Show(sParseExceptionMessage, sMenuCaption, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
					this.SetFocus();
				}
				// On any failure before a response arrives, the item is marked NO_DESCRIPTION so a
				// later lookup will try it again.
				UpdateItemDescription(sBarcode, ScannedItem.NO_DESCRIPTION);
				return ScannedItem.NO_DESCRIPTION;
			}
			finally
			{
				// Runs on every exit from the request block, including the early returns, so the
				// window title and cursor always come back.
				this.Text = sSaveWindowText;
				Cursor.Current = saveCursor;
			}
			//
			// Parse expected XML response, Schema is as follows:
			// <ItemDescriptions>
			// <ItemDescription BarCode="CODE1_HERE" Description="BARCODE DESCRIPTION GOES HERE1"/>
			// <ItemDescription BarCode="CODE2_HERE" Description="BARCODE DESCRIPTION GOES HERE2"/>
			// <ItemDescription BarCode="CODE3_HERE" Description="BARCODE DESCRIPTION GOES HERE3"/>
			// </ItemDescriptions>
			//
			try
			{
				XmlDocument xmlDoc = new XmlDocument();
				string sResponseXmlText = this.GetHttpResponseText(oHttpResponse);
				oHttpResponse.Close();
				xmlDoc.LoadXml(sResponseXmlText);
				//
				// Check document/scheme validity: for each item found, check
				// that it is still in the scanned item list, and if so, update descriptions
				//
				XmlNode rootNode = xmlDoc.FirstChild;
				if(rootNode != null && rootNode.Name == "AURA:ItemDescriptions")
				{
					// An Exception attribute on the root sends control to the catch below, which
					// shows its message when errors are shown and returns the current description.
					if(rootNode.Attributes["Exception"] != null)
					{
						throw new ApplicationException("[WebService] " + rootNode.Attributes["Exception"].Value);
					}

					// process children
					foreach(XmlNode node in rootNode.ChildNodes)
					{
						if(node != null && node.Name == "AURA:ItemDescription")
						{
							//
							// Attribute must exist and must match scanned item
							//
							if(node.Attributes["BarCode"] != null)
							{
								if(node.Attributes["Description"] != null)
								{
									//
									// Record description on page, if we have it, we'll use it.
									//
									string sDescription = ScannedItem.UNKNOWN_DESCRIPTION;
									// The literal description "Unknown" is stored as
									// UNKNOWN_DESCRIPTION, so the item is still counted as
									// unresolved.
									if(node.Attributes["Description"].Value != "Unknown")
										sDescription = node.Attributes["Description"].Value;

									//
									// Check for web service exceptions
									//
									if(node.Attributes["Exception"] != null)
									{
										if(fShowErrors)
										{
											string sErrorMessageText = String.Format("The lookup of code {0} reported an error:\n{1}",
												node.Attributes["BarCode"].Value, node.Attributes["Exception"].Value);
											MessageBox.Show(sErrorMessageText, sMenuCaption,
												MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
											this.SetFocus();
											// UNOBTAINABLE_DESCRIPTION is set only when errors are
											// shown. Otherwise the item keeps the description text
											// that came with the exception.
											sDescription = ScannedItem.UNOBTAINABLE_DESCRIPTION;
										}
									}
									//
									// Ok, so we're actually only interested in the return barcode value we're currently processing.
									// All other scanned item values should already be resolved
									//
									if(node.Attributes["BarCode"].Value == sBarcode)
									{
										sBarcodeText = sDescription;
									}
									//
									// For any of our scanned code entries that have this returned barcode, update the description
									//
									UpdateItemDescription(node.Attributes["BarCode"].Value, sDescription);
								}
								else
								{
									sParseError = "ItemDescription node Missing 'Description' attribute.";
								}
							}
							else
							{
								sParseError = "ItemDescription node is missing 'BarCode' attribute.";
							}
						}
						else
						{
							// Any child that is not an item node, whitespace included, records
							// this parse error, and the remaining children are still processed.
							sParseError = "Missing 'ItemDescription' node.";
						}
					}
				}
				else
				{
					sParseError = "Missing 'ItemDescriptions' node.";
				}
			}
			catch(Exception exception)
			{
				if(fShowErrors)
				{
					// A missing resource assembly gives no readable exception text on this
					// platform, so a generic message is shown instead.
					string text = (exception.Message.IndexOf("Could not find resource assembly") < 0 ? exception.Message : "Error processing description resolver response.");
					MessageBox.Show(text, sMenuCaption, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
					this.SetFocus();
				}
				return sBarcodeText;
			}
			if(sParseError != string.Empty)
			{
				if(fShowErrors)
				{
					MessageBox.Show("Invalid description resolver XML: " + sParseError, sMenuCaption, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
					this.SetFocus();
				}
			}
			return sBarcodeText;
		}

		private void UpdateItemDescription(String sBarcode, String sDescription)
		{
			//
			// For any of our scanned code entries that have this returned barcode, update the description
			//
			for(int nPosition = 0; nPosition < this.lvScannedItems.Items.Count; nPosition++)
			{
				string key = (string)this.scannedItemsKeys[nPosition];
				ScannedItem scannedItem = this.htScannedItems[key] as ScannedItem;
				if(scannedItem != null)
				{
					if(scannedItem.Code == sBarcode)
					{
						// Rewrites every row that holds this code, because the same code can be
						// scanned more than once.
						if(scannedItem.Description == ScannedItem.NO_DESCRIPTION ||
							scannedItem.Description != sDescription)
						{
							scannedItem.Description = sDescription;
							this.lvScannedItems.Items[nPosition].Text = sDescription;
						}
					}
				}
			}
		}

		private void AddToHistory(string code)
		{
			// Blank input is ignored, and the code is trimmed before it is stored.
			if(code == null || code.Trim().Length == 0) return;
			code = code.Trim();

			// Copies the indices first because clearing Selected changes the SelectedIndices
			// collection.
			int[] selected = new int[this.lvScannedItems.SelectedIndices.Count];
			this.lvScannedItems.SelectedIndices.CopyTo(selected,0);
			foreach(int i in selected)
			{
				this.lvScannedItems.Items[i].Selected = false;
				this.lvScannedItems.Items[i].Focused = false;
			}
			ScannedItem item = new ScannedItem(code);
			
			if( this.menuAutoResolveDescription.Checked )
			{
				// The lookup runs before the item is added to the list, so its own row is not yet
				// there to update, and the returned text becomes its description.
				item.Description = this.ResolveBarcodeToDescription(item.Code,true);
			}
			
			// Three structures stay in step: htScannedItems maps Key to item, scannedItemsKeys
			// holds the keys in list view order, and list view index 0 is the newest item. Every
			// insert and remove must touch all three at the same index.
			while(this.htScannedItems.ContainsKey(item.Key))
				item.Scanned = item.Scanned.AddSeconds(1);
			this.htScannedItems.Add(item.Key, item);
			// The list view shows only the description; the code and scan time are looked up
			// through the key at the same index.
			ListViewItem lvItem = new ListViewItem(item.Description);
			// New items go to index 0 in both the key list and the list view, so the two indexes
			// keep matching.
			this.scannedItemsKeys.Insert(0, item.Key);
			this.lvScannedItems.Items.Insert(0, lvItem);

			this.textCode.Text = string.Empty;

			if(this.lvScannedItems.Items.Count > 0)
			{
				this.lvScannedItems.Items[0].Selected = true;
				this.lvScannedItems.Items[0].Focused = true;
			}
			this.lvScannedItems.Focus();
			if(this.menuAutoProcess.Checked)
			{
				// The auto action relies on the new item being the single selected row.
				this.menuProcessItem_Click(null,null);
			}
			this.SaveHistory();
		}

		private void SaveHistory()
		{
			// The file is deleted and then reopened with AppendText, so each save rewrites the
			// whole list and never adds to old contents.
			if(File.Exists(this.historyFileName))
				File.Delete(this.historyFileName);

			using(StreamWriter sw = File.AppendText(this.historyFileName))
			{
				// Writes from the last index down to 0, so the file holds the oldest item first.
				// LoadHistory inserts each line at index 0, which gives back the same newest-first
				// order.
				for(int i = this.lvScannedItems.Items.Count-1; i >= 0 ; i--)
				{
					string key = (string)this.scannedItemsKeys[i];
					ScannedItem code = this.htScannedItems[key] as ScannedItem;
					if(code != null)
					{
						// The line format is code|filetime|description, for example
						// "0123|129112345678901234|<Scanned Item>". A code or description that
						// contains '|' gives more than three parts, and LoadHistory then skips
						// that line.
						string line = string.Format("{0}|{1}|{2}", code.Code, code.Scanned.ToFileTime().ToString(), code.Description);
						sw.WriteLine(line);
					}
				}
				sw.Close();
			}
			this.columnHeader1.Width = this.lvScannedItems.ClientRectangle.Width;
			this.SetMenuState();
		}

		private void LoadHistory()
		{
			try
			{
				this.htScannedItems.Clear();
				this.scannedItemsKeys.Clear();
				this.lvScannedItems.Items.Clear();
				using(StreamReader sr = new StreamReader(this.historyFileName))
				{
					this.lvScannedItems.BeginUpdate();
					string line;
					while((line = sr.ReadLine()) != null)
					{
						// A line without '|' that splits into exactly three parts on ';' is taken as
						// the older format, and the whole file is deleted instead of loaded.
						string [] parts = line.Split(new char[] { ';' });
						if(parts != null && parts.Length == 3 && line.IndexOf('|') < 0)
						{
							//
							// Old history file, we'll ditch it...
							//
							sr.Close();
							File.Delete(this.historyFileName);
							this.lvScannedItems.EndUpdate();
							return;
						}
						parts = line.Split(new char[] { '|' });
						// Lines without exactly three '|' parts are skipped without notice.
						if(parts != null && parts.Length == 3)
						{
							ScannedItem code = new ScannedItem(parts[0]);
							code.Scanned = DateTime.FromFileTime(long.Parse(parts[1]));
							code.Description = parts[2];
							while(this.htScannedItems.ContainsKey(code.Key))
								code.Scanned = code.Scanned.AddSeconds(1);
							this.htScannedItems.Add(code.Key,code);
							ListViewItem lvItem = new ListViewItem(code.Description);
							this.scannedItemsKeys.Insert(0, code.Key);
							this.lvScannedItems.Items.Insert(0, lvItem);
						}
					}

					if(this.lvScannedItems.Items.Count > 0)
					{
						this.lvScannedItems.Items[0].Selected = true;
						this.lvScannedItems.Items[0].Focused = true;
					}
					this.lvScannedItems.EndUpdate();
					sr.Close();
				}
			}
			catch(Exception ex)
			{
				// A missing or unreadable history file leaves an empty list; the menu state is
				// still refreshed after this.
				ex.ToString();
			}
			this.SetMenuState();
		}

		/// <summary>
		/// Returns the item that the user currently has selected.
		/// </summary>
		/// <returns>Currently selected scanned item.</returns>
		private ScannedItem GetCurrentlySelectedItem()
		{
			if(this.lvScannedItems.SelectedIndices.Count == 1)
			{
				string key = (string)this.scannedItemsKeys[this.lvScannedItems.SelectedIndices[0]];
				ScannedItem item = this.htScannedItems[key] as ScannedItem;
				return item;
			}
			return null;
		}

		/// <summary>
		/// Event handle that is triggered when the user selects a new item.
		/// </summary>
		/// <param name="sender">Object that is sending the event.</param>
		/// <param name="e">Event arguments.</param>
		private void History_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(this.lvScannedItems.SelectedIndices.Count > 0)
			{
				string key = (string)this.scannedItemsKeys[this.lvScannedItems.SelectedIndices[0]];
				ScannedItem item = this.htScannedItems[key] as ScannedItem;
				if(item == null)
					return;
				this.labelCodeDisplay.Text = item.Code;
				// The "Scanned" label shows the Key, which is the scan date and time.
				this.labelResolvedDisplay.Text = item.Key;	
			}			
			this.SetMenuState();
		}

		/// <summary>
		/// Extract text response from HTTP request.
		/// </summary>
		/// <param name="response">Response object returned by the GetResponse() function of the HttpWebRequest/Response object.</param>
		/// <returns>Text contents of the WebResponse object.</returns>
		private string GetHttpResponseText(HttpWebResponse response)
		{
			Stream stream = response.GetResponseStream();

			Encoding encoding = Encoding.GetEncoding("utf-8");
			StreamReader reader = new StreamReader(stream, encoding);
			string sResponseString = string.Empty;

			// Reads UTF-8 in 256-character chunks until the stream ends; an empty body gives an
			// empty string.
			char [] buffer = new char [256];
			int count = reader.Read(buffer, 0, 256);
			while(count > 0)
			{
				//Create a temporary string => replaced by a partial buffer char to string conversion
				String sWorkString = new String(buffer, 0, count);

				//Append to the string data already extracted
				sResponseString += sWorkString;				

				//Keep on reading
				count = reader.Read(buffer, 0, 256);
			}
			
			return sResponseString;
		}

		/// <summary>
		/// Convert a barcode to a string
		/// </summary>
		/// <param name="filename">Image file.</param>
		/// <returns>Barcode.</returns>
		private bool BarcodeToString(string filename, out string barcode)
		{
			Cursor saveCursor = Cursor.Current;
			Cursor.Current = Cursors.WaitCursor;
			bool result = false;
			try
			{
				MSRA.XICode reader = new MSRA.XICode();
				reader.SetCodeType(MSRA.Barcode.CodeType.Any);
				int errorCode = reader.ReadFromFile(filename, out barcode);
				// -3 is the reader's out-of-memory result.
				if(errorCode == -3)
				{
					barcode = "Error: Out of memory.";
				}
				else
				{
					if(barcode == null || barcode.Length == 0)
						barcode = NO_BARCODE_TEXT;
					else
					{
						result = true;
					}
				}
			}
			catch(Exception exception)
			{
				barcode = "Error: " + exception.Message;
			}
			Cursor.Current = saveCursor;
			return result;
		}

		private void menuMenuItem_Popup(object sender, System.EventArgs e)
		{
			if(CFUtilities.GetControlWithFocus(this) == null)
			{
				SetFocus();
			}
		}

		private void SetFocus()
		{
			// Focus is moved only on Pocket PC.
			if(!Global.isPPC) return;

			this.Focus();
			if(this.lvScannedItems.Items.Count > 0)
			{
				this.lvScannedItems.Focus();
			}
			else
			{
				this.textCode.Focus();
			}
		}

		private void SetMenuState()
		{
			// Every item menu, Upload All and Delete All included, is enabled only when exactly
			// one row is selected.
			bool enable = (this.lvScannedItems.SelectedIndices.Count == 1);
			this.menuLookupItem.Enabled = this.menuProcessItem.Enabled = this.menuDeleteItem.Enabled = this.menuDeleteAll.Enabled = this.menuUploadAll.Enabled = enable;
		}

		private void DoSizeControls(bool fResizing)
		{
			//
			// Only do this when called from the Resize handler, ignore when called by the Ctr
			//
			if(fResizing)
			{
				// During Resize, the layout is redone only when the screen width differs from the
				// last layout.
				if(!Global.HasScreenSizeChanged(ref this.screenWidthAtLastResize)) return;
			}
			//
			// Auto resize controls
			//
			if(CFUtilities.ResizeControls("MainForm", this))
			{
				this.columnHeader1.Width = this.lvScannedItems.ClientRectangle.Width;
				if(Global.isPPC)
				{
					//320x240
					if(Screen.PrimaryScreen.Bounds.Height == 320)
					{
						labelCode.Top += 3;
						labelCodeDisplay.Top += 3;
					}
				}
			}
		}
		
		/// <summary>
		/// Wrapper class around each barcode item to keep track of when it was scanned.
		/// </summary>
		private class ScannedItem
		{
			public static readonly string NO_DESCRIPTION = "<Scanned Item>";
			//Has been globally unresolved by ALL resolver files, no point resolving again and over the web
			public static readonly string UNKNOWN_DESCRIPTION = "<Unknown Item>";
			//Has been resolved against some resolver files, but might be interested in further resolving against others...
			public static readonly string UNOBTAINABLE_DESCRIPTION = "<Failed Item>";

			public string Code;
			public DateTime Scanned = DateTime.Now;
			public string Description = NO_DESCRIPTION;
			
			/// <summary>
			/// Class constructor
			/// </summary>
			/// <param name="code">Barcode.</param>
			public ScannedItem(string code)
			{
				// Cuts the code at its first NUL character. A NUL at position 0 is not cut,
				// because the check is "> 0".
				if(code.IndexOf("\0") > 0)
					code = code.Substring(0,code.IndexOf("\0"));
				this.Code = code;
			}

			/// <summary>
			/// Return a key for this item, which is based on the date the item was scanned.
			/// </summary>
			/// <returns>Key.</returns>
			public string Key
			{
				get 
				{
					// The key is the scan time to the second, such as "3/4/2010 10:15:07 AM"; the
					// hashtable needs unique keys, so AddToHistory and LoadHistory move an item whose key
					// is taken on to the next free second.
					return this.Scanned.ToShortDateString()+" "+this.Scanned.ToLongTimeString();
				}
			}
		}

		/// <summary>
		/// The main program.
		/// </summary>	
		static void Main() 
		{
			Application.Run(new MainForm());
		}

		private const string NO_BARCODE_TEXT = "No barcode";
		private readonly string DEFAULT_PAYLOAD = "http://portal.example/Aura/Mobile/MobileModules/ItemDetails_mobile.aspx?src=scanner&Barcode={CODE}&v=" +Assembly.GetExecutingAssembly().GetName().Version.ToString();

		private string historyFileName;
		private string lastPath = string.Empty;
		private bool active = false;
		private System.Windows.Forms.MainMenu mainMenu;
		private System.Windows.Forms.MenuItem menuScan;
		private System.Windows.Forms.Label labelCodeMain;
		private Hashtable htScannedItems = new Hashtable();
		private ArrayList scannedItemsKeys = new ArrayList();
		private int screenWidthAtLastResize = 0;

		public const uint EM_SETINPUTMODE=222;
		public const uint EIM_SPELL= 0;
		public const uint EIM_AMBIG= 1;
		public const uint EIM_NUMBERS= 2;

		//
		// HTC camera object
		HtcCamera camera = new HtcCamera();

		[DllImport("coredll.dll")]
		public static extern IntPtr GetFocus();

		[DllImport("coredll.dll")]
		public static extern int SendMessage(
			IntPtr hWnd,
			uint Message,
			uint wParam,
			uint lParam);
		private System.Windows.Forms.MenuItem menuAbout;
		private System.Windows.Forms.MenuItem menuExit;
		private System.Windows.Forms.MenuItem menuMenuItem;
		private System.Windows.Forms.TextBox textCode;
		private System.Windows.Forms.MenuItem menuProcessItem;
		private System.Windows.Forms.MenuItem menuLookupItem;
		private System.Windows.Forms.MenuItem menuPortal;
		private System.Windows.Forms.MenuItem menuActionResolverConfiguration;
		private System.Windows.Forms.MenuItem menuScanPhoto;
		private System.Windows.Forms.ListView lvScannedItems;
		private System.Windows.Forms.Label labelHistory;
		private System.Windows.Forms.Label labelCode;
		private System.Windows.Forms.Label labelResolved;
		private System.Windows.Forms.MenuItem menuDeleteItem;
		private System.Windows.Forms.MenuItem menuDeleteAll;
		private System.Windows.Forms.MenuItem menuUploadAll;
		private System.Windows.Forms.Label labelResolvedDisplay;
		private System.Windows.Forms.Label labelCodeDisplay;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.MenuItem menuOptions;
		private System.Windows.Forms.MenuItem menuAutoProcess;
		private System.Windows.Forms.MenuItem menuAutoResolveDescription;
		private System.Windows.Forms.MenuItem menuDeleteFailed;
		private System.Windows.Forms.MenuItem menuSeperator1;
		private System.Windows.Forms.MenuItem menuSeperator2;
		private System.Windows.Forms.MenuItem menuSeperator3;
		private System.Windows.Forms.MenuItem menuSeperator4;

		/// <summary>
		/// Required designer method, do not modify.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(MainForm));
			this.mainMenu = new System.Windows.Forms.MainMenu();
			this.menuScan = new System.Windows.Forms.MenuItem();
			this.menuMenuItem = new System.Windows.Forms.MenuItem();
			this.menuLookupItem = new System.Windows.Forms.MenuItem();
			this.menuProcessItem = new System.Windows.Forms.MenuItem();
			this.menuUploadAll = new System.Windows.Forms.MenuItem();
			this.menuDeleteItem = new System.Windows.Forms.MenuItem();
			this.menuDeleteAll = new System.Windows.Forms.MenuItem();
			this.menuSeperator1 = new System.Windows.Forms.MenuItem();
			this.menuScanPhoto = new System.Windows.Forms.MenuItem();
			this.menuSeperator2 = new System.Windows.Forms.MenuItem();
			this.menuOptions = new System.Windows.Forms.MenuItem();
			this.menuAutoResolveDescription = new System.Windows.Forms.MenuItem();
			this.menuAutoProcess = new System.Windows.Forms.MenuItem();
			this.menuDeleteFailed = new System.Windows.Forms.MenuItem();
			this.menuSeperator3 = new System.Windows.Forms.MenuItem();
			this.menuActionResolverConfiguration = new System.Windows.Forms.MenuItem();
			this.menuSeperator4 = new System.Windows.Forms.MenuItem();
			this.menuAbout = new System.Windows.Forms.MenuItem();
			this.menuPortal = new System.Windows.Forms.MenuItem();
			this.menuExit = new System.Windows.Forms.MenuItem();
			this.labelCodeMain = new System.Windows.Forms.Label();
			this.textCode = new System.Windows.Forms.TextBox();
			this.lvScannedItems = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.labelHistory = new System.Windows.Forms.Label();
			this.labelCode = new System.Windows.Forms.Label();
			this.labelResolved = new System.Windows.Forms.Label();
			this.labelResolvedDisplay = new System.Windows.Forms.Label();
			this.labelCodeDisplay = new System.Windows.Forms.Label();
			this.mainMenu.MenuItems.Add(this.menuScan);
			this.mainMenu.MenuItems.Add(this.menuMenuItem);
			// 
			// menuScan
			// 
			this.menuScan.Text = "Scan";
			this.menuScan.Click += new System.EventHandler(this.scanMenuItem_Click);
			// 
			// menuMenuItem
			// 
			this.menuMenuItem.MenuItems.Add(this.menuLookupItem);
			this.menuMenuItem.MenuItems.Add(this.menuProcessItem);
			this.menuMenuItem.MenuItems.Add(this.menuUploadAll);
			this.menuMenuItem.MenuItems.Add(this.menuDeleteItem);
			this.menuMenuItem.MenuItems.Add(this.menuDeleteAll);
			this.menuMenuItem.MenuItems.Add(this.menuSeperator1);
			this.menuMenuItem.MenuItems.Add(this.menuScanPhoto);
			this.menuMenuItem.MenuItems.Add(this.menuSeperator2);
			this.menuMenuItem.MenuItems.Add(this.menuOptions);
			this.menuMenuItem.MenuItems.Add(this.menuExit);
			this.menuMenuItem.Text = "Menu";
			this.menuMenuItem.Popup += new System.EventHandler(this.menuMenuItem_Popup);
			// 
			// menuLookupItem
			// 
			this.menuLookupItem.Text = "Lookup";
			this.menuLookupItem.Click += new System.EventHandler(this.menuLookupItem_Click);
			// 
			// menuProcessItem
			// 
			this.menuProcessItem.Text = "Action";
			this.menuProcessItem.Click += new System.EventHandler(this.menuProcessItem_Click);
			// 
			// menuUploadAll
			// 
			this.menuUploadAll.Text = "Upload All";
			this.menuUploadAll.Click += new System.EventHandler(this.menuUploadAll_Click);
			// 
			// menuDeleteItem
			// 
			this.menuDeleteItem.Text = "Delete";
			this.menuDeleteItem.Click += new System.EventHandler(this.menuDeleteItem_Click);
			// 
			// menuDeleteAll
			// 
			this.menuDeleteAll.Text = "Delete All";
			this.menuDeleteAll.Click += new System.EventHandler(this.menuDeleteAll_Click);
			// 
			// menuSeperator1
			// 
			this.menuSeperator1.Text = "-";
			// 
			// menuScanPhoto
			// 
			this.menuScanPhoto.Text = "Scan from Photo";
			this.menuScanPhoto.Click += new System.EventHandler(this.ScanPhoto_Click);
			// 
			// menuSeperator2
			// 
			this.menuSeperator2.Text = "-";
			// 
			// menuOptions
			// 
			this.menuOptions.MenuItems.Add(this.menuAutoResolveDescription);
			this.menuOptions.MenuItems.Add(this.menuAutoProcess);
			this.menuOptions.MenuItems.Add(this.menuDeleteFailed);
			this.menuOptions.MenuItems.Add(this.menuSeperator3);
			this.menuOptions.MenuItems.Add(this.menuActionResolverConfiguration);
			this.menuOptions.MenuItems.Add(this.menuSeperator4);
			this.menuOptions.MenuItems.Add(this.menuAbout);
			this.menuOptions.MenuItems.Add(this.menuPortal);
			this.menuOptions.Text = "Options";
			// 
			// menuAutoResolveDescription
			// 
			this.menuAutoResolveDescription.Text = "Auto-Lookup Item";
			this.menuAutoResolveDescription.Click += new System.EventHandler(this.menuAutoResolveDescription_Click);
			// 
			// menuAutoProcess
			// 
			this.menuAutoProcess.Text = "Auto-Action Item";
			this.menuAutoProcess.Click += new System.EventHandler(this.menuAutoProcess_Click);
			// 
			// menuDeleteFailed
			// 
			this.menuDeleteFailed.Text = "Delete Failed Scan";
			this.menuDeleteFailed.Click += new System.EventHandler(this.menuDeleteFailed_Click);
			// 
			// menuSeperator3
			// 
			this.menuSeperator3.Text = "-";
			// 
			// menuActionResolverConfiguration
			// 
			this.menuActionResolverConfiguration.Text = "Resolvers";
			this.menuActionResolverConfiguration.Click += new System.EventHandler(this.menuActionResolverConfiguration_Click);
			// 
			// menuSeperator4
			// 
			this.menuSeperator4.Text = "-";
			// 
			// menuAbout
			// 
			this.menuAbout.Text = "About";
			this.menuAbout.Click += new System.EventHandler(this.aboutMenuItem_Click);
			// 
			// menuPortal
			// 
			this.menuPortal.Text = "A.U.R.A. Home Page";
			this.menuPortal.Click += new System.EventHandler(this.portalMenuItem_Click);
			// 
			// menuExit
			// 
			this.menuExit.Text = "Exit";
			this.menuExit.Click += new System.EventHandler(this.exitMenuItem_Click);
			// 
			// labelCodeMain
			// 
			this.labelCodeMain.Font = new System.Drawing.Font("Nina", 9F, System.Drawing.FontStyle.Regular);
			this.labelCodeMain.ForeColor = System.Drawing.SystemColors.WindowText;
			this.labelCodeMain.Location = new System.Drawing.Point(3, 9);
			this.labelCodeMain.Size = new System.Drawing.Size(41, 18);
			this.labelCodeMain.Text = "Code:";
			// 
			// textCode
			// 
			this.textCode.Location = new System.Drawing.Point(50, 6);
			this.textCode.Size = new System.Drawing.Size(123, 24);
			this.textCode.WordWrap = false;
			this.textCode.LostFocus += new System.EventHandler(this.Code_LostFocus);
			this.textCode.GotFocus += new System.EventHandler(this.Code_GotFocus);
			this.textCode.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Code_KeyPress);
			this.textCode.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Code_KeyDown);
			// 
			// lvScannedItems
			// 
			this.lvScannedItems.Columns.Add(this.columnHeader1);
			this.lvScannedItems.Font = new System.Drawing.Font("Nina", 9F, System.Drawing.FontStyle.Regular);
			this.lvScannedItems.FullRowSelect = true;
			this.lvScannedItems.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.lvScannedItems.Location = new System.Drawing.Point(3, 50);
			this.lvScannedItems.Size = new System.Drawing.Size(170, 96);
			this.lvScannedItems.View = System.Windows.Forms.View.Details;
			this.lvScannedItems.SelectedIndexChanged += new System.EventHandler(this.History_SelectedIndexChanged);
			this.lvScannedItems.KeyDown += new System.Windows.Forms.KeyEventHandler(this.History_KeyDown);
			this.lvScannedItems.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.History_KeyPress);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Scanned Date";
			this.columnHeader1.Width = 168;
			// 
			// labelHistory
			// 
			this.labelHistory.Font = new System.Drawing.Font("Nina", 8F, System.Drawing.FontStyle.Regular);
			this.labelHistory.ForeColor = System.Drawing.SystemColors.WindowText;
			this.labelHistory.Location = new System.Drawing.Point(3, 34);
			this.labelHistory.Size = new System.Drawing.Size(169, 14);
			this.labelHistory.Text = "Scanned Items:";
			// 
			// labelCode
			// 
			this.labelCode.Font = new System.Drawing.Font("Nina", 8F, System.Drawing.FontStyle.Regular);
			this.labelCode.ForeColor = System.Drawing.SystemColors.WindowText;
			this.labelCode.Location = new System.Drawing.Point(3, 150);
			this.labelCode.Size = new System.Drawing.Size(47, 14);
			this.labelCode.Text = "Code:";
			// 
			// labelResolved
			// 
			this.labelResolved.Font = new System.Drawing.Font("Nina", 8F, System.Drawing.FontStyle.Regular);
			this.labelResolved.ForeColor = System.Drawing.SystemColors.WindowText;
			this.labelResolved.Location = new System.Drawing.Point(3, 164);
			this.labelResolved.Size = new System.Drawing.Size(47, 14);
			this.labelResolved.Text = "Scanned:";
			// 
			// labelResolvedDisplay
			// 
			this.labelResolvedDisplay.Font = new System.Drawing.Font("Nina", 8F, System.Drawing.FontStyle.Regular);
			this.labelResolvedDisplay.ForeColor = System.Drawing.SystemColors.WindowText;
			this.labelResolvedDisplay.Location = new System.Drawing.Point(50, 164);
			this.labelResolvedDisplay.Size = new System.Drawing.Size(122, 14);
			// 
			// labelCodeDisplay
			// 
			this.labelCodeDisplay.Font = new System.Drawing.Font("Nina", 8F, System.Drawing.FontStyle.Regular);
			this.labelCodeDisplay.ForeColor = System.Drawing.SystemColors.WindowText;
			this.labelCodeDisplay.Location = new System.Drawing.Point(50, 150);
			this.labelCodeDisplay.Size = new System.Drawing.Size(122, 14);
			// 
			// MainForm
			// 
			this.BackColor = System.Drawing.Color.Gainsboro;
			this.ClientSize = new System.Drawing.Size(176, 180);
			this.Controls.Add(this.labelCodeMain);
			this.Controls.Add(this.textCode);
			this.Controls.Add(this.lvScannedItems);
			this.Controls.Add(this.labelHistory);
			this.Controls.Add(this.labelCode);
			this.Controls.Add(this.labelResolved);
			this.Controls.Add(this.labelCodeDisplay);
			this.Controls.Add(this.labelResolvedDisplay);
			this.ForeColor = System.Drawing.SystemColors.WindowText;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.mainMenu;
			this.Text = "A.U.R.A.";
			this.Closed += new System.EventHandler(this.MainForm_Closed);
			this.Resize += new System.EventHandler(this.MainForm_Resize);
			this.Activated += new System.EventHandler(this.MainForm_Activated);
			this.Load += new System.EventHandler(this.MainForm_Load);

		}
	}
}
