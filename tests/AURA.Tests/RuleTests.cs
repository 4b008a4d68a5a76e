/*
 * Checks the rules the resolver features rest on: which resolver files are valid, how the saved
 * list of selected files is cleaned, which payload a code matches, and how errors in lookup
 * answers are reported. Broken inputs are made by editing the built-in resolver text, which is
 * read once into BuiltIn. They are written beside it as Extra or Faulty, and Dispose deletes both.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Research.GaltaLix.Aura;
using Xunit;

namespace Aura.Tests
{
	/// <summary>
	/// The rules that the resolver jobs rest on.
	/// </summary>
	public class RuleTests : IDisposable
	{
		static readonly string BuiltIn = File.ReadAllText(Path.Combine(Device.AppDir, "Microsoft Aura.xml"));
		static Microsoft.Win32.RegistryKey Settings => Microsoft.Win32.Registry.CurrentUser.CreateSubKey(Global.APP_REGISTRY_KEY);

		public RuleTests() => Device.Reset();

		public void Dispose()
		{
			foreach (var name in new[] { "Extra", "Faulty" }) File.Delete(Resolver(name));
		}

		static string Resolver(string name) => Path.Combine(Device.AppDir, name + ".xml");

		/// <summary>
		/// Writes the text as Extra.xml, replacing any earlier one, and returns the app's validity
		/// check for it.
		/// </summary>
		static bool Valid(string xml)
		{
			File.WriteAllText(Resolver("Extra"), xml);
			return Global.IsValidActionResolverFile(Resolver("Extra"));
		}

		[Fact]
		public void AResolverFileNeedsBothUrlsAndPayloadsOfFiveKnownChildren()
		{
			Assert.True(Global.IsValidActionResolverFile(Resolver("Microsoft Aura")));
			// Each case breaks one thing the built-in file has: the upload URL, the resolver URL,
			// a Category removed or renamed, or the namespace. The last case has both URLs but no
			// payloads.
			Assert.False(Valid(BuiltIn.Replace("AURA:BatchUploadURL=", "AURA:Upload=")));
			Assert.False(Valid(BuiltIn.Replace("AURA:DescriptionResolverURL=", "AURA:Resolver=")));
			Assert.False(Valid(BuiltIn.Replace("<AURA:Category>Books</AURA:Category>", "")));
			Assert.False(Valid(BuiltIn.Replace("<AURA:Category>Books</AURA:Category>", "<AURA:Kind>Books</AURA:Kind>")));
			Assert.False(Valid(BuiltIn.Replace(" xmlns:AURA=\"http://portal.example/Aura/PayloadList\"", "")));
			Assert.False(Valid("<AURA:PayloadList xmlns:AURA=\"urn:a\" AURA:BatchUploadURL=\"\" AURA:DescriptionResolverURL=\"\"/>"));
		}

		[Fact]
		public void TheSelectedListDropsAndReportsMissingOrInvalidFiles()
		{
			// On the reset settings the built-in file alone is returned.
			Assert.Equal("Microsoft Aura", Global.ValidateActionResolverFileList("t", null, true));
			File.WriteAllText(Resolver("Extra"), "<PayloadList/>");
			// Gone has no file and the empty entry is dropped without being listed. Extra exists
			// but is not a valid resolver.
			Settings.SetValue("ActionResolverFileList", "Gone,,Microsoft Aura,Extra");
			int focused = 0;
			string kept = null, verified = null;
			var shown = Device.Run(() =>
			{
				// Without verifying, only missing files are dropped and Extra is kept. With
				// verifying, Extra is dropped too. Each drop shows one message and calls the focus
				// callback once, giving 2, and the saved list is the last result.
				kept = Global.ValidateActionResolverFileList("t", () => focused++, false);
				verified = Global.ValidateActionResolverFileList("t", () => focused++, true);
			}, DialogResult.OK, DialogResult.OK);
			Assert.Equal("Microsoft Aura,Extra", kept);
			Assert.Equal("Microsoft Aura", verified);
			Assert.Equal("Microsoft Aura", Settings.GetValue("ActionResolverFileList"));
			Assert.EndsWith("no longer exist:\n\nGone.xml\n", shown[0]);
			Assert.EndsWith("no longer exist or have an invalid format:\n\nExtra.xml\n", shown[1]);
			Assert.Equal(2, focused);
		}

		[Fact]
		public void TheFirstPayloadWithARegexAndAPathThatMatchesWins()
		{
			var xml = new XmlDocument();
			// Products' regex becomes any digits and its path 'second'. So 9780306406157 matches
			// Books and Products, and Books comes first and wins. 123 matches only Products, and
			// abc matches nothing and gives an empty string.
			xml.LoadXml(BuiltIn.Replace("^\\d{8}$|^\\d{12,13}$", "^\\d+$").Replace("<AURA:Path>http://portal.example/Aura/Mobile/MobileModules/ItemDetails_mobile.aspx?src=scanner&amp;Barcode={CODE}&amp;v={VER}</AURA:Path>\n    <AURA:Category>Products", "<AURA:Path>second</AURA:Path>\n    <AURA:Category>Products"));
			// FindMatchingPayload is private, so it is invoked by reflection on a new form.
			string Find(string code) => (string)typeof(MainForm).GetMethod("FindMatchingPayload", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new MainForm(), new object[] { xml, code });
			string match = null, other = null, none = null;
			Device.Run(() => { match = Find("9780306406157"); other = Find("123"); none = Find("abc"); });
			Assert.StartsWith("http://portal.example/Aura/Mobile/MobileModules/ItemDetails_mobile.aspx", match);
			Assert.Equal("second", other);
			Assert.Equal(string.Empty, none);
		}

		[Fact]
		public void LookupReportsTheErrorsOfItsResponse()
		{
			var listener = new HttpListener();
			// A listener on a port from 20000 to 29999 answers each request with the next queued
			// body, and its background thread ends once the queue is empty.
			var port = new Random().Next(20000, 30000);
			listener.Prefixes.Add($"http://127.0.0.1:{port}/");
			listener.Start();
			var answers = new Queue<string>(new[]
			{
				"<AURA:ItemDescriptions xmlns:AURA=\"urn:a\" Exception=\"boom\"/>",
				"<AURA:ItemDescriptions xmlns:AURA=\"urn:a\"><AURA:ItemDescription BarCode=\"12345678\" Description=\"x\" Exception=\"no stock\"/></AURA:ItemDescriptions>",
				"<AURA:ItemDescriptions xmlns:AURA=\"urn:a\"><AURA:ItemDescription BarCode=\"87654321\"/></AURA:ItemDescriptions>",
			});
			new Thread(() =>
			{
				while (answers.Count > 0)
				{
					var context = listener.GetContext();
					var body = Encoding.UTF8.GetBytes(answers.Dequeue());
					context.Response.OutputStream.Write(body, 0, body.Length);
					context.Response.Close();
				}
			}) { IsBackground = true }.Start();
			// Only the description URL points at the listener, and the proxy is cleared so
			// requests go straight to loopback.
			File.WriteAllText(Resolver("Faulty"), BuiltIn.Replace("http://portal.example/Aura/Mobile/ItemDescriptions.aspx?", $"http://127.0.0.1:{port}/?"));
			Settings.SetValue("ActionResolverFileList", "Faulty");
			Settings.SetValue("AutoResolveDescription", 0);
			Device.Seed("1234567890123", "12345678", "87654321");
			var proxy = WebRequest.DefaultWebProxy;
			WebRequest.DefaultWebProxy = null;
			string[] items = null;
			try
			{
				var shown = Device.Run(() =>
				{
					var form = Device.Start();
					// Rows run newest first, so i = 2, 1, 0 looks up 1234567890123, 12345678 and
					// 87654321. These meet the answers in order: a root Exception, an item
					// Exception that marks the row failed, and an item without a Description.
					for (int i = 2; i >= 0; i--)
					{
						Device.Select(Device.List(form), i);
						Device.Click(form, "menuLookupItem");
					}
					items = Device.List(form).Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
					form.Close();
				}, DialogResult.OK, DialogResult.OK, DialogResult.OK);
				Assert.Equal(new[] { "[WebService] boom", "The lookup of code 12345678 reported an error:\nno stock", "Invalid description resolver XML: ItemDescription node Missing 'Description' attribute." }, shown);
				Assert.Equal(new[] { "<Scanned Item>", "<Failed Item>", "<Scanned Item>" }, items);
			}
			finally
			{
				WebRequest.DefaultWebProxy = proxy;
				listener.Close();
			}
		}
	}
}
