/*
 * Keeps the registry's list of action resolver XML files in step with the files beside the
 * executing assembly. ValidateActionResolverFileList seeds that registry value when it is absent,
 * checks each listed name on disk and, if asked, through IsValidActionResolverFile, warns about
 * failures, then stores only the survivors. The validator accepts a file only when its single root
 * carries both URL attributes and every child is a five-element payload. The registry key and the
 * path are static fields set when the class initializes.
 */
using System;
using System.Reflection;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using OpenNETCF.Win32;


namespace Microsoft.Research.GaltaLix.Aura
{
	public partial class Global
	{
        public delegate void delegateSetFocus();

        public static readonly string APP_REGISTRY_KEY = @"Software\Microsoft Research\AURA";
        /// <summary>
        /// Opens or creates the key under HKEY_CURRENT_USER during static initialization;
        /// ValidateActionResolverFileList checks it for null before use.
        /// </summary>
        public static RegistryKey appRegistryKey = Registry.CurrentUser.CreateSubKey(APP_REGISTRY_KEY); // opens registry "folder"
        public static bool isPPC = PlatformDetector.GetPlatform() == Platform.PocketPC;

        public static string currentPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        public static bool showFailedScanHelp = true;

        public static readonly string NO_RESOLVER_FILE = "[Unknown]";
        public static readonly string XML_ATTR_BATCH_UPLOAD_URL = "AURA:BatchUploadURL";
        public static readonly string XML_ATTR_DESCRIPTION_RESOLVER_URL = "AURA:DescriptionResolverURL";
        public static readonly string XML_NODE_ROOT = "AURA:PayloadList";
        public static readonly string XML_NODE_PAYLOAD = "AURA:Payload";
        public static readonly string XML_NODE_NAME = "AURA:Name";
        public static readonly string XML_NODE_PATH = "AURA:Path";
        public static readonly string XML_NODE_CODE_REGEX = "AURA:PatternRegex";
        public static readonly string XML_NODE_DESCRIPTION = "AURA:Description";
        public static readonly string XML_NODE_CATEGORY = "AURA:Category";

        public static string ValidateActionResolverFileList(string sErrorTitle, delegateSetFocus SetFocus, bool fVerifyFormat)
        {
            string sFileList = "Microsoft Aura";
            string sSavedFileList = string.Empty;
            string sVerifiedFileList = string.Empty;
            string sBadFiles = string.Empty;
            string sSystemFileList = string.Empty;
            Cursor sysCursor = Cursor.Current;

            // Keeps only system list entries whose XML file exists; with the single entry here,
            // the result is either that name or empty.
            foreach (string f in sFileList.Split(',')) { if (File.Exists(currentPath + @"\" + f + ".xml")) { sSystemFileList += (sSystemFileList != string.Empty ? "," : string.Empty) + f; } }
            sFileList = sSystemFileList;

            if (appRegistryKey != null)
            {
                // Seeds the registry with the installed list whenever no value exists yet.
                if (appRegistryKey.GetValue("ActionResolverFileList") == null) { appRegistryKey.SetValue("ActionResolverFileList", sFileList); }
                sSavedFileList = ((string)appRegistryKey.GetValue("ActionResolverFileList")).Trim();
            }

            foreach (string f in sSavedFileList.Split(','))
            {
                // Skips blank entries, which an empty saved list produces because splitting an
                // empty string yields one empty element.
                if (f.Trim().Length == 0 || f == string.Empty) { continue; }
                string sFullFileName = currentPath + @"\" + f + ".xml";
                if (File.Exists(sFullFileName))
                {
                    // Example: saved list A,B where A.xml exists and validates and B.xml is
                    // missing gives verified list A and a warning naming B.xml.
                    if (!fVerifyFormat || (fVerifyFormat && IsValidActionResolverFile(currentPath + @"\" + f + ".xml")))
                    {
                        // if the user doesn't want to verify file contents, we assume the file is good
                        // otherwise, verify the XML format of the file to be sure we can use it
                        sVerifiedFileList += (sVerifiedFileList != string.Empty ? "," : string.Empty) + f;
                        continue;
                    }
                }

                // The header sentence is added only before the first bad name; each bad file then
                // adds its own line.
                sBadFiles += (sBadFiles == string.Empty
                    ? "These previously selected Resolver file(s) [in " + currentPath + @"] no longer exist" + (fVerifyFormat ? " or have an invalid format" : string.Empty) + ":\n\n"
                    : string.Empty) + f + ".xml\n";
            }

            if (sBadFiles != string.Empty)
            {
                // Shows the default cursor during the modal box, restores the prior one, then
                // returns focus and processes pending messages.
                Cursor.Current = Cursors.Default;
                MessageBox.Show(sBadFiles, sErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                Cursor.Current = sysCursor;
                SetFocus();
                Application.DoEvents();
            }

            // remove the missing resolver files from our system
            // save our new list in the registry
            if (appRegistryKey != null && sVerifiedFileList != sSavedFileList)
            {
                appRegistryKey.SetValue("ActionResolverFileList", sVerifiedFileList);
                sSavedFileList = sVerifiedFileList;
            }

            // With no registry key the saved list stays empty and an empty string is returned.
            return sSavedFileList;
        }

        public static bool IsValidActionResolverFile(string sFullFileName)
        {
            bool fVerified = false;
            bool fValidPayloadNode = false;
            XmlDocument theXmlDoc = new XmlDocument();
            // A null resolver stops Load from fetching external DTDs or entities referenced by the
            // file.
            theXmlDoc.XmlResolver = null;

            try
            {
                theXmlDoc.Load(sFullFileName);

                // there should be only one root element
                if (theXmlDoc.GetElementsByTagName(XML_NODE_ROOT).Count == 1)
                {
                    XmlNode rootNode = theXmlDoc.GetElementsByTagName(XML_NODE_ROOT)[0];

                    if (rootNode.Attributes[XML_ATTR_BATCH_UPLOAD_URL] == null) { return false; }
                    if (rootNode.Attributes[XML_ATTR_DESCRIPTION_RESOLVER_URL] == null) { return false; }

                    // Any child that is not a payload element, including a comment node, leaves
                    // the flag false and ends the loop, failing the file.
                    foreach (XmlNode n in rootNode)
                    {
                        fValidPayloadNode = false;
                        if (n.Name == XML_NODE_PAYLOAD)
                        {
                            // each payload node should have 5 child nodes
                            if (!(fValidPayloadNode = (n.ChildNodes.Count == 5))) { break; }  // only interested in the first false

                            foreach (XmlNode pn in n)
                            {
                                fValidPayloadNode = pn.Name == XML_NODE_NAME ||
                                    pn.Name == XML_NODE_DESCRIPTION || pn.Name == XML_NODE_CODE_REGEX ||
                                    pn.Name == XML_NODE_PATH || pn.Name == XML_NODE_CATEGORY;
                                if (!fValidPayloadNode) { break; }  // only interested in the first false
                            }
                        }
                        if (!fValidPayloadNode) { break; }  // only interested in the first false
                    }

                    // A root with no children never sets the flag, so at least one payload is
                    // needed for success.
                    fVerified = fValidPayloadNode;
                }
            }
            catch { fVerified = false; }

            return fVerified;
        }
    }
}
