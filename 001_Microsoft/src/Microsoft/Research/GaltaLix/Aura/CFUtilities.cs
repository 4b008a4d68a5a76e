using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Reflection;

namespace Microsoft.Research.GaltaLix.Aura
{
	/// <summary>
	/// Subset of win32 API info for process routines
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public sealed class ProcessInfo
	{
		#region Process fields

		// These must be intPtr, not object. IntPtr is a struct type and will be treated
		// as such when marshalled.

		public IntPtr hProcess;
		/// <summary>
		/// Field order must match the native PROCESS_INFORMATION layout of process handle, thread
		/// handle, process id, thread id. As a class, it is marshalled by reference and filled in
		/// by the call.
		/// </summary>
		public IntPtr hThread;
		public int ProcessId;
		public int ThreadId;
		
		#endregion
	}

	/// <summary>
	/// Description of CFUtilities.
	/// </summary>
	public sealed class CFUtilities
	{
		#region Public strings

		/// <summary>
		/// These prefixes get the query or item id appended directly. Text for the Google prefix
		/// should go through GoogleQueryEncode first.
		/// </summary>
		public const string GOOGLE_HEADER = "http://www.google.com/search?hl=en&ie=UTF-8&oe=UTF8&q=";
		public const string AMAZON_HEADER = "http://www.amazon.com/exec/obidos/ASIN/";
		public const string BN_HEADER = "http://shop.barnesandnoble.com/booksearch/isbnInquiry.asp?salesurl=&isbn=";

		#endregion

		#region Private form size metadata

		/// <summary>
		/// Keys are "Form.field" for top-level controls and "Form.parent.field" for nested ones.
		/// Values are the design-time coordinates, captured once per key and kept for the life of
		/// the process.
		/// </summary>
		private static Hashtable m_htControlCoordinates = new Hashtable();	// List of constituent controls for each form we've resized
		/// <summary>
		/// Position and size of a control in the 176x180 design layout.
		/// </summary>
		public class ControlCoordinates
		{
			public int Height = 0;
			public int Width = 0;
			public int Top = 0;
			public int Left = 0;
			public ControlCoordinates(){}

			public ControlCoordinates(int nHeight, int nWidth, int nTop, int nLeft)
			{
				Height = nHeight;
				Width = nWidth;
				Top = nTop;
				Left = nLeft;
			}
		}

		#endregion

		#region Wrapper for the platform invokes
		/// <summary>
		/// Passes a string to the given API; you can use Null if you need to avoid 
		/// passing a string. If the string cannot be found or the sound cannot be played, 
		/// the function returns False, otherwise True.
		/// </summary>
		/// <param name="szSound">Name of the sound to play</param>
		/// <param name="hMod">Module handle, or NULL if not used</param>
		/// <param name="flags">Use the PlaySoundFlags values</param>
		/// <returns>False on fail, true if successful</returns>
		[DllImport("coredll")]
		private static extern bool PlaySound(string szSound, IntPtr hMod, PlaySoundFlags flags);

		/// <summary>
		/// CloseHandle closes an open object handle. Calling CloseHandle on a thread 
		/// handle does not terminate the associated thread or remove the thread object. 
		/// To remove a thread object, close all handles to the thread.
		/// </summary>
		/// <param name="hObject"></param>
		/// <returns></returns>
		[DllImport("coredll.dll")]
		private extern static bool CloseHandle(IntPtr hObject);

		/// <summary>
		/// The CreateProcess function creates a new process and its primary thread. The new process runs in 
		/// the security context of the calling process.
		/// 
		/// If the function succeeds, the return value is nonzero. If the function fails, the return value is 0.
		/// GetLastError returns extended error information. Note that the process is created even if subsequent steps fail.
		/// </summary>
		/// <param name="imageName">String pointer to name of the module to be execute. The string can specify the 
		/// full path and file name of the module to execute or it can specify a partial name. In the case of a partial name, 
		/// the function uses the current drive and current directory to complete the specification</param>
		/// <param name="cmdLine">String pointer to command line passed to the new process.The new process can get a pointer 
		/// to the entire command line by calling the GetCommandLine function</param>
		/// <param name="lpProcessAttributes"> (OPTIONAL) Specifies a SECURITY_ATTRIBUTES structure that determines whether the returned handle to the 
		/// new process object can be inherited by a child process. If lpProcessAttributes is NULL, the handle cannot be inherited.
		/// </param>
		/// <param name="lpThreadAttributes">(OPTIONAL)  Specifies a SECURITY_ATTRIBUTES structure that determines whether the returned handle 
		/// to the new thread object can be inherited by a child process. If lpThreadAttributes is NULL, the handle cannot be inherited.
		/// </param>
		/// <param name="boolInheritHandles">(OPTIONAL) By filling this parameter with NULL, it tells the calling process that it doesn't 
		/// wish to inherit any handles that exist in the current process so far.
		/// </param>
		/// <param name="dwCreationFlags">Flags that control the priority class and the creation of the process.</param>
		/// <param name="lpEnvironment">(OPTIONAL) A pointer to the environment block for the new process. If this parameter is NULL, the new process 
		/// uses the environment of the parent process.
		/// May not contain variables that refer to other variables
		/// </param>
		/// <param name="lpszCurrentDir">(OPTIONAL) The full path to the current directory for the process. If lpCurrentDirectory is NULL, 
		/// the root of the current drive is used.</param>
		/// <param name="si">Pointer of type STARTUPINFO, which is an unfortunately long structure that holds information for the
		/// window we're creating</param>
		/// <param name="pi">Pointer that is filled with information pertaining to the process we've just created</param>
		/// <returns>nonzero for success, 0 for failure</returns>
		[DllImport("coredll.DLL", SetLastError=true)]
		private extern static int CreateProcess(string imageName,string cmdLine,IntPtr lpProcessAttributes,
			IntPtr lpThreadAttributes,int boolInheritHandles,int dwCreationFlags,
			IntPtr lpEnvironment,IntPtr lpszCurrentDir,IntPtr si,ProcessInfo pi);

		/// <summary>
		/// The GetLastError function returns the calling thread's last-error code value. Functions
		/// set this value by calling the SetLastError function
		/// 
		/// Be sure to call GetLastError before calling SetLastError
		/// </summary>
		/// <returns></returns>
		[DllImport("coredll.dll")]
		private static extern int GetLastError();

		/// <summary>
		/// The SHGetAppKeyAssoc function retrieves the hardware key associated
		/// with a specified application on the Microsoft® Windows CE device
		/// or Windows Mobile powered device.
		/// </summary>
		/// <param name="ptszApp">file name to query key association for</param>
		/// <returns>virtual key code</returns>
		[DllImport("aygshell.DLL", EntryPoint="SHGetAppKeyAssoc") ]
		public static extern Byte GetAppKeyAssoc(String ptszApp);
		/// <summary>
		/// The SHSetAppKeyWndAssoc function sets the hardware key associated with a particular window.
		/// The given key is mapped to an application window until the window is destroyed. On Windows CE
		/// devices, hardware keys are also known as application launch keys. 
		/// </summary>
		/// <param name="bVk">Virtual key code to be associated with the window</param>
		/// <param name="hwnd">Handle of the window</param>
		/// <returns>Nonzero if successful; 0 otherwise</returns>
		[DllImport("aygshell.DLL", EntryPoint="SHSetAppKeyWndAssoc") ]
		public extern static bool SetAppKeyWndAssoc(Byte bVk, IntPtr hwnd);

		#endregion

		#region API Constants

		/// <summary>
		/// Flags for PlaySound API
		/// </summary>
		[Flags] public enum PlaySoundFlags
		{
			SND_SYNC=0x0000,			// play synchronously (default)
			SND_ASYNC=0x0001,			// play asynchronously 
			SND_NODEFAULT=0x0002,		// silence (!default) if sound not found
			SND_MEMORY=0x0004,			// pszSound points to a memory file
			SND_LOOP=0x0008,			// loop the sound until next sndPlaySound 
			SND_NOSTOP=0x0010,			// don't stop any currently playing sound 
			SND_NOWAIT=0x00002000,		// don't wait if the driver is busy 
			SND_ALIAS=0x00010000,		// name is a registry alias 
			/// <summary>
			/// SND_ALIAS_ID includes the SND_ALIAS bit, and SND_RESOURCE includes the SND_MEMORY
			/// bit. All values must equal the native constants.
			/// </summary>
			SND_ALIAS_ID=0x00110000,	// alias is a predefined ID
			SND_FILENAME=0x00020000,	// name is file name 
			SND_RESOURCE=0x00040004		// name is resource name or atom 
		}

		#endregion

		#region Common tools		
		
		/// <summary>
		/// Get a valid string -- if the input is null, substitute an empty string
		/// </summary>
		/// <param name="str">input string</param>
		public static string NonNull(string str) 
		{ 
			return (str == null ? String.Empty : str);
		}
	
		/// <summary>
		/// Determine if string is something we can actually display to a
		/// user
		/// </summary>
		/// <param name="str">input string</param>
		/// <returns>true if string can be displayable, false otherwise</returns>
		public static bool ValidDisplayString(string str)
		{
			// Whitespace-only text counts as not displayable.
			return (str != null) && (str.Trim().Length > 0); 
		}

		/// <summary>
		/// Encode a string for a Google query by replacing spaces with plus signs.
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		public static string GoogleQueryEncode(string str)
		{
			// Google considers a space to be simply a '+'
			str = str.Replace(" ", "+");
	
			// Only spaces are changed, so characters such as & or # pass through unchanged.
			return str;
		}

		#endregion

		#region Platform Invoke calls, .NET wrappers, and association code

		/// <summary>
		/// This code blocks while the sound is playing
		/// </summary>
		/// <param name="wavFileName"></param>
		/// <returns></returns>
		public static bool SyncPlaySound(string wavFileName)
		{
			// SND_SYNC is 0, so leaving out SND_ASYNC makes this call block until playback ends.
			return PlaySound(wavFileName, IntPtr.Zero, PlaySoundFlags.SND_FILENAME) ;
		}

		/// <summary>
		/// This code runs asynchronously
		/// </summary>
		/// <param name="wavFileName"></param>
		/// <returns></returns>
		public static bool AsyncPlaySound(string wavFileName)
		{
			return PlaySound(wavFileName, IntPtr.Zero, PlaySoundFlags.SND_ASYNC | PlaySoundFlags.SND_FILENAME) ;
		}

		/// <summary>
		/// Create and start a process using passed in module string and cmd string. Close the created process
		/// and thread handle references if the process was created.
		/// </summary>
		/// <param name="ExeName"></param>
		/// <param name="CmdLine"></param>
		/// <returns></returns>
		public static bool CreateProcess(string ExeName, string CmdLine)
		{
			ProcessInfo pi = new ProcessInfo();
			// All optional pointers are null, so no security attributes, startup info or explicit
			// directory are passed.
			int success = CreateProcess(ExeName, CmdLine,
				IntPtr.Zero, IntPtr.Zero,
				0, 					// don't inherit any handles
				0,					// nothing special
				IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, // use mine, not parents
				pi);

			// If create succeeds, clean-up handles
			if (success != 0)
			{
				// Closing the handles does not end the new process. They are closed because
				// nothing here uses them.
				CFUtilities.CloseHandle(pi.hProcess);
				CFUtilities.CloseHandle(pi.hThread);
			}
			return (0 != success);
		}
		#endregion

		#region Other CE-specific features (we're not quite running on CE, but close enough)

		/// <summary>
		/// The first call for a form records its design layout. Every later call scales from that
		/// record, not from the current sizes, so rounding never builds up across resizes. The form
		/// needs at least one control, because the check reads Controls[0].
		/// </summary>
		public static bool ResizeControls(string sFormName, Form frmTarget)
		{
			// Snapshot only if we haven't seen this form/control-set before
			if ( m_htControlCoordinates.ContainsKey(sFormName+"."+CFUtilities.GetControlName(frmTarget.Controls[0])) == false )
			{
				SnapshotControls(sFormName, frmTarget);
			}

			return ResizeAllControls(sFormName, frmTarget);
		}

		public static string GetControlName(Control cntrl)
		{
			// Only fields declared on the parent's own type are searched. A control not held in
			// such a field is named by its place among its siblings, so each keeps a key of its own.
			FieldInfo [] fiChildren = cntrl.Parent.GetType().GetFields(BindingFlags.Public|BindingFlags.NonPublic|BindingFlags.Instance|BindingFlags.DeclaredOnly);
			foreach ( FieldInfo fiChild in fiChildren )
			{
				// Matches fields whose direct base type lives in System.Windows.Forms. For
				// example, a ListView field matches because its base is Control. An interface,
				// such as an IContainer field, has no base type.
				if ( fiChild.FieldType.BaseType != null && fiChild.FieldType.BaseType.FullName.StartsWith("System.Windows.Forms.") )
				{
					// Child is a control, see if it's the instance we're processing. Type comparisons don't seem
					// to work here, but an Equals comparison works OK

					if ( (fiChild.GetValue(cntrl.Parent) != null) && (fiChild.GetValue(cntrl.Parent).Equals(cntrl)) )
					{
						return fiChild.Name;
					}
				}
			}
			return "#" + cntrl.Parent.Controls.IndexOf(cntrl);
		}

		private static void SnapshotControls(string sParent, Control cntrlTarget)
		{
			// The form itself adds nothing to the prefix. Nested containers add their field name.
			string sCurrParent = sParent+(cntrlTarget is Form ? string.Empty : "."+GetControlName(cntrlTarget));

			foreach ( Control cntrlMe in cntrlTarget.Controls )
			{
				string sCurrName = String.Format("{0}.{1}", sCurrParent, GetControlName(cntrlMe));
				// The first coordinates recorded for a key are kept, and later ones are ignored.
				if ( m_htControlCoordinates[sCurrName] == null )
				{
					ControlCoordinates cc = new ControlCoordinates(cntrlMe.Height,cntrlMe.Width,cntrlMe.Top,cntrlMe.Left);
					m_htControlCoordinates.Add(sCurrName,cc);
				}

				if ( cntrlMe.Controls.Count > 0 )
				{
					SnapshotControls(sCurrParent, cntrlMe);
				}
			}
		}

		private static bool ResizeAllControls(string sParent, Control cntrlTarget)
		{
			string sCurrParent = sParent+(cntrlTarget is Form ? string.Empty :  "."+GetControlName(cntrlTarget));
			bool	changedSize = false;
			bool	isPPC = PlatformDetector.GetPlatform() == Platform.PocketPC;
			bool	isWP = PlatformDetector.GetPlatform() == Platform.Smartphone;

			// if the screen is already at the design width, skip all resizing operations
			if ( Screen.PrimaryScreen.WorkingArea.Width == 176 )
			{
				return false;
			}

			// we're not in the original design resolution
			changedSize = true;

			int	smOffsetY = Screen.PrimaryScreen.WorkingArea.Y;

			double	fMultWidthRatio = (Screen.PrimaryScreen.WorkingArea.Width) / 176.0;
			// For example, with a working area 240 wide, the width ratio is 240/176 = 1.364, so
			// Left 8 becomes 11 and Width 160 becomes 218. On Pocket PC, the working area's Y
			// offset is subtracted from the height before dividing by 180.
			double	fMultHeightRatio = ((Screen.PrimaryScreen.WorkingArea.Height) - (isPPC ? smOffsetY : 0))/ 180.0;

			foreach ( Control cntrlMe in cntrlTarget.Controls )
			{
				// Get location, set, get size, set

				string	sCurrName = String.Format("{0}.{1}", sCurrParent,CFUtilities.GetControlName(cntrlMe));
				// A control added after the form's first ResizeControls call has no entry, and it
				// keeps its place and size.
				CFUtilities.ControlCoordinates ccCurrent = (CFUtilities.ControlCoordinates)m_htControlCoordinates[sCurrName];
				if ( ccCurrent == null ) continue;

				cntrlMe.Left = (int)Math.Round( ccCurrent.Left * fMultWidthRatio, 0);
				cntrlMe.Top = (int)Math.Round(ccCurrent.Top * fMultHeightRatio, 0);
				cntrlMe.Width = (int)Math.Round(ccCurrent.Width * fMultWidthRatio, 0);

				// Resize height on the Smartphone; on Pocket PC, textboxes and cbos keep their height
				if ( ( isWP ) || ( isPPC && !( cntrlMe is TextBox ) && !( cntrlMe is ComboBox )))
				{
					cntrlMe.Height = (int)Math.Round(ccCurrent.Height * fMultHeightRatio, 0);
				}

				if ( cntrlMe.Controls.Count > 0 )
				{
					// The nested result is not used. Only the top-level call reports whether sizes
					// changed.
					ResizeAllControls(sCurrParent, cntrlMe);
				}
			}
			return changedSize;
		}

		/// <summary>
		/// Return the control object which has the focus on the passed-in form. Null if there's no control
		/// with the focus
		/// </summary>
		public static Control GetControlWithFocus(Form frm)
		{
			// Only direct children are checked, so focus inside a nested container gives null.
			foreach ( Control cntrl in frm.Controls )
			{
				if ( cntrl.Focused )
				{
					return cntrl;
				}
			}
			return null;
		}

		#endregion
	}// end of class
}
