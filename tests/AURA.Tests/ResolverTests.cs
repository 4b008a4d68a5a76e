/*
 * Drives the main form and its resolver dialogs to check how scanned codes are matched to resolver
 * files, looked up, acted on and uploaded. Each test starts from the reset device state with
 * automatic lookup and upload off. Extra resolver files are written by editing the built-in one,
 * and Dispose deletes them. Device.Run runs the form code and is given, in order, an answer for
 * each dialog it raises, either a DialogResult or an action on that dialog. Requests reaching the
 * portal are checked through the shared fixture's WaitFor.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Research.GaltaLix.Aura;
using Xunit;
using static Aura.Tests.Portal;

namespace Aura.Tests
{
	public class ResolverTests : IClassFixture<Portal>, IDisposable
	{
		readonly Portal portal;
		/// <summary>
		/// Opens or creates the app's per-user registry key on every access, so the tests read and
		/// write the same settings the app does.
		/// </summary>
		static Microsoft.Win32.RegistryKey Settings => Microsoft.Win32.Registry.CurrentUser.CreateSubKey(Global.APP_REGISTRY_KEY);

		public ResolverTests(Portal portal)
		{
			this.portal = portal;
			// Automatic lookup and upload are off so a new item is only resolved or sent when a
			// test asks for it; the auto test turns both back on.
			Device.Reset();
			Settings.SetValue("AutoResolveDescription", 0);
			Settings.SetValue("AutoUpload", 0);
		}

		public void Dispose()
		{
			// File.Delete does not throw for a missing file, so a test may leave any of these
			// unwritten.
			foreach (var name in new[] { "Extra", "Bogus", "Programs" }) File.Delete(Resolver(name));
		}

		static string Resolver(string name) => Path.Combine(Device.AppDir, name + ".xml");

		/// <summary>
		/// Writes a resolver file: the built-in one with its text changed.
		/// </summary>
		static void WriteResolver(string name, Func<string, string> change) =>
			File.WriteAllText(Resolver(name), change(File.ReadAllText(Resolver("Microsoft Aura"))));

		static string[] Items(MainForm form) => Device.List(form).Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();

		[Fact]
		public void ResolversDialogAddsMovesRemovesAndSavesOnlyOnDone()
		{
			// Extra differs from the built-in file only in a category name. Bogus is a bare
			// PayloadList, so only Extra is offered, and the combo shows it as ' Extra'.
			WriteResolver("Extra", xml => xml.Replace("Products", "Gadgets"));
			File.WriteAllText(Resolver("Bogus"), "<PayloadList/>");
			string[] offered = null;
			var shown = Device.Run(() =>
			{
				var form = Device.Start();
				Device.Click(form, "menuActionResolverConfiguration");
				// The dialog opens twice. The first is edited and closed with Done; the second
				// removes a file and is cancelled, so the saved list must be the first one's.
				Device.Click(form, "menuActionResolverConfiguration");
				form.Close();
			}, (Action<Form>)(dialog =>
			{
				var files = Device.Get<ListView>(dialog, "listFiles");
				offered = Device.Get<ComboBox>(dialog, "cmbAvailableFiles").Items.Cast<string>().ToArray();
				Device.Click(dialog, "mnuAddFile");
				// With no row selected, Enter is sent through the protected OnKeyPress by
				// reflection.
				Device.Select(files, -1);
				typeof(Control).GetMethod("OnKeyPress", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(files, new object[] { new KeyPressEventArgs('\r') });
				// Row 1 is moved with mnuSelect, Up and mnuSelect, and the saved order
				// 'Extra,Microsoft Aura' shows that Extra ends up first.
				Device.Select(files, 1);
				Device.Click(dialog, "mnuSelect");
				Device.Key(files, Keys.Up);
				Device.Click(dialog, "mnuSelect");
				// Properties shows the selected file's summary, the one text asserted below, and
				// the OK between the two actions answers it.
				Device.Click(dialog, "mnuProperties");
				Device.Click(dialog, "mnuDone");
			}), DialogResult.OK, (Action<Form>)(dialog =>
			{
				Device.Select(Device.Get<ListView>(dialog, "listFiles"), 0);
				Device.Click(dialog, "mnuRemoveFile");
				Device.Click(dialog, "mnuCancel");
			}));
			Assert.Equal(new[] { " Extra" }, offered);
			Assert.Equal("Extra,Microsoft Aura", Settings.GetValue("ActionResolverFileList"));
			Assert.StartsWith("The 'Extra' Resolver file contains 2 resolver(s):\n[Batch Uploader: Yes]\n[Description Resolver: Yes]\n\n1) Books:\n[Action: Web Link]", shown.Single());
		}

		[Fact]
		public void LookupResolvesAllUnresolvedItemsOfTheResolverInOneRequest()
		{
			// The list shows seeded codes newest first. Book and Pen get names, 4006381333932
			// matches a resolver but gets none, and 'hello' matches no resolver.
			Device.Seed("hello", "4006381333932", Pen, Book);
			var shown = Device.Run(() =>
			{
				var form = Device.Start();
				Device.Click(form, "menuLookupItem");
				Assert.Equal(new[] { "The Physics Book", "Stabilo Pen", "<Unknown Item>", "<Scanned Item>" }, Items(form));
				// Row 3 is 'hello'. Looking it up alone shows the no-resolver message and marks it
				// unknown.
				Device.Select(Device.List(form), 3);
				Device.Click(form, "menuLookupItem");
				Assert.Equal("<Unknown Item>", Items(form)[3]);
				form.Close();
			}, DialogResult.OK);
			Assert.Equal(new[] { "There is no Resolver file for this item, so the name cannot be looked up." }, shown);
			// The three matched codes go out in one request in list order, with 'hello' left out,
			// and the found name is written to the history file.
			portal.WaitFor("Barcodes=" + Book + "," + Pen + ",4006381333932&");
			Assert.Contains("The Physics Book", File.ReadAllText(Device.History));
		}

		[Fact]
		public void LookupWithoutTheNetworkShowsTheErrorAndKeepsTheItemUnresolved()
		{
			Device.Seed(Book);
			var proxy = WebRequest.DefaultWebProxy;
			// Nothing answers on loopback port 9, so the lookup fails with ConnectFailure. The
			// proxy is process-wide, so it is restored in finally.
			WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:9");
			try
			{
				var shown = Device.Run(() =>
				{
					var form = Device.Start();
					Device.Click(form, "menuLookupItem");
					Assert.Equal("<Scanned Item>", Items(form)[0]);
					form.Close();
				}, DialogResult.OK);
				Assert.StartsWith("An network error (ConnectFailure) occurred while attempting to lookup the item description.", shown.Single());
			}
			finally { WebRequest.DefaultWebProxy = proxy; }
		}

		[Fact]
		public void NewItemIsLookedUpAndActedOnWhenTheOptionsAreChecked()
		{
			Settings.SetValue("AutoResolveDescription", 1);
			Settings.SetValue("AutoUpload", 1);
			Device.Run(() =>
			{
				var form = Device.Start();
				Device.Type(form, Pen);
				Assert.Equal("Stabilo Pen", Items(form)[0]);
				form.Close();
			});
			portal.WaitFor("ItemDetails_mobile.aspx?src=scanner&Barcode=" + Pen + "&v=2.2.0.0");
		}

		[Fact]
		public void ActionOpensThePayloadOrRunsItsProgramAndOffersTheDefaultWhenNothingMatches()
		{
			var program = Path.Combine(Path.GetTempPath(), "aura-program-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(program);
			// A shell script named record.exe writes its first argument to a .txt file beside
			// itself, which records the code it was run with.
			File.WriteAllText(Path.Combine(program, "record.exe"), "#!/bin/sh\necho \"$1\" > \"$0.txt\"\n");
			System.Diagnostics.Process.Start("chmod", $"+x \"{program}/record.exe\"").WaitForExit();
			// The resolver holds backslash paths, so the folder is written that way, with a
			// trailing separator.
			var devicePath = program.Replace('/', '\\') + @"\";
			// Codes starting PRG now hit the Books payload, which runs record.exe. Codes starting
			// MISSING hit the Products payload, which names a program that does not exist.
			WriteResolver("Programs", xml => xml.Replace("^97[89]\\d{10}$", "^PRG").Replace("^\\d{8}$|^\\d{12,13}$", "^MISSING")
				.Replace("http://portal.example/Aura/Mobile/MobileModules/ItemDetails_mobile.aspx?src=scanner&amp;Barcode={CODE}&amp;v={VER}</AURA:Path>\n    <AURA:Category>Books", devicePath + "record.exe</AURA:Path>\n    <AURA:Category>Books")
				.Replace("http://portal.example/Aura/Mobile/MobileModules/ItemDetails_mobile.aspx?src=scanner&amp;Barcode={CODE}&amp;v={VER}</AURA:Path>\n    <AURA:Category>Products", devicePath + "missing.exe</AURA:Path>\n    <AURA:Category>Products"));
			Settings.SetValue("ActionResolverFileList", "Microsoft Aura,Programs");
			// Rows read Book, hello, PRG42, MISSING1. Book opens the built-in page, hello has no
			// resolver and Yes opens the default page, PRG42 runs record.exe, and MISSING1 reports
			// the missing program.
			Device.Seed("MISSING1", "PRG42", "hello", Book);
			var shown = Device.Run(() =>
			{
				var form = Device.Start();
				for (int i = 0; i < 4; i++)
				{
					Device.Select(Device.List(form), i);
					Device.Click(form, "menuProcessItem");
				}
				form.Close();
			}, DialogResult.Yes, DialogResult.OK);
			portal.WaitFor("ItemDetails_mobile.aspx?src=scanner&Barcode=" + Book + "&v=2.2.0.0");
			portal.WaitFor("ItemDetails_mobile.aspx?src=scanner&Barcode=hello&v=2.2.0.0");
			Assert.StartsWith("There is no Resolver for this item", shown[0]);
			Assert.Equal($"The required payload program for Resolver 'Programs' is not installed. The missing program is: {devicePath}missing.exe.", shown[1]);
			// The program runs apart from the form, so the file is polled for up to 50 × 100 ms =
			// 5 s.
			for (int i = 0; i < 50 && !File.Exists(Path.Combine(program, "record.exe.txt")); i++) System.Threading.Thread.Sleep(100);
			Assert.Equal("PRG42\n", File.ReadAllText(Path.Combine(program, "record.exe.txt")));
			Directory.Delete(program, true);
		}

		[Fact]
		public void UploadAllSendsTheCodesOfItsOneDestination()
		{
			// Both codes belong to one resolver, so they upload with no batch picker and both rows
			// stay.
			Device.Seed("9780000000002", "9780000000019");
			Device.Run(() =>
			{
				var form = Device.Start();
				Device.Click(form, "menuUploadAll");
				Assert.Equal(2, Items(form).Length);
				form.Close();
			});
			var upload = portal.WaitFor("BatchUpload.aspx", "9780000000002");
			Assert.Contains("9780000000019", upload);
		}

		[Fact]
		public void UploadAllToSeveralDestinationsUploadsThePickedBatchAndDeletesIt()
		{
			// 'nothing' matches no resolver and forms the [Unknown] batch beside the built-in
			// resolver's batch, so the picker opens.
			Device.Seed("nothing", "9780000000026");
			string[] batches = null;
			Device.Run(() =>
			{
				var form = Device.Start();
				Device.Click(form, "menuUploadAll");
				Assert.Equal(new[] { "<Scanned Item>" }, Items(form));
				Assert.Equal("nothing", Device.Get<Label>(form, "labelCodeDisplay").Text);
				form.Close();
			}, (Action<Form>)(picker =>
			{
				var list = Device.Get<ListView>(picker, "lstBatches");
				batches = list.Items.Cast<ListViewItem>().Select(i => i.Text).OrderBy(t => t).ToArray();
				Device.Select(list, list.Items.Cast<ListViewItem>().First(i => i.Text.Contains("Microsoft Aura")).Index);
				// Ticking delete removes the uploaded row, leaving only 'nothing', and saves
				// DeleteItemsOnUpload = 1.
				Device.Tap(Device.Get<CheckBox>(picker, "chkDeleteItems"));
				Device.Click(picker, "mnuUpload");
			}));
			Assert.Equal(new[] { "(1) [Unknown]", "(1) Microsoft Aura" }, batches);
			portal.WaitFor("BatchUpload.aspx", "Barcodes=9780000000026&");
			Assert.Equal(1, Settings.GetValue("DeleteItemsOnUpload"));
		}

		[Fact]
		public void HomePageOpensThePortal()
		{
			Device.Run(() => Device.Click(Device.Start(), "menuPortal"));
			portal.WaitFor(r => r.EndsWith("/Aura"));
		}
	}
}
