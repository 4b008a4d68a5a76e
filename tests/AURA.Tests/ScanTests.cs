/*
 * Feeds barcode pictures to the main form's scan commands and checks the decoded code, the folder
 * browser and what becomes of the photo file. Each test writes JPEGs into its own temp folder,
 * points the saved CurrentFolder there and deletes the folder in Dispose. Camera answers a file
 * dialog with a picture path. Photos lists the IMG_* files in the temp folder, so a test can tell
 * whether a scan left its photo behind.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Research.GaltaLix.Aura;
using Xunit;
using ZXing;

namespace Aura.Tests
{
	public class ScanTests : IDisposable
	{
		const string Book = "9780306406157", Link = "http://portal.example/Aura";
		readonly string pictures = Path.Combine(Path.GetTempPath(), "aura-pictures-" + Guid.NewGuid().ToString("N"));

		public ScanTests()
		{
			Device.Reset();
			var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(Global.APP_REGISTRY_KEY);
			key.SetValue("AutoResolveDescription", 0);
			key.SetValue("AutoUpload", 0);
			key.SetValue("CurrentFolder", pictures);
			Directory.CreateDirectory(Path.Combine(pictures, "sub"));
		}

		public void Dispose() => Directory.Delete(pictures, true);

		/// <summary>
		/// Writes a picture (a barcode, or blank without a format), two hours old unless fresh.
		/// </summary>
		string Picture(string name, BarcodeFormat? format = null, string text = null, int width = 400, bool fresh = false)
		{
			var file = Path.Combine(pictures, name);
			// Without a format the picture is a blank bitmap of the same width, used as a picture
			// with no barcode.
			var writer = new BarcodeWriter { Format = format ?? BarcodeFormat.EAN_13, Options = { Width = width, Height = 300, Margin = 10 } };
			using (var bitmap = format == null ? new Bitmap(width, 300) : writer.Write(text))
				bitmap.Save(file, ImageFormat.Jpeg);
			// A fresh picture is 5 s old, inside the last minute, so it is taken without the
			// browser. The default of two hours keeps a picture out of that window.
			File.SetLastWriteTime(file, fresh ? DateTime.Now.AddSeconds(-5) : DateTime.Now.AddHours(-2));
			return file;
		}

		static string[] Photos() => Directory.GetFiles(Path.GetTempPath(), "IMG_*");

		/// <summary>
		/// Points the camera at the picture: its file name in the dialog, then Open.
		/// </summary>
		static Action<Form> Camera(string file) => dialog =>
		{
			var controls = All(dialog);
			// The file-name box is the editable combo of exact type ComboBox, so derived types and
			// drop-down lists are skipped.
			controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown && c.GetType() == typeof(ComboBox)).Text = file;
			controls.OfType<Button>().First(b => b.Text == "Open").PerformClick();
		};

		static Control[] All(Control parent) => parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c))).ToArray();

		/// <summary>
		/// Null when the list is empty, otherwise the text of the code label.
		/// </summary>
		static string TopCode(MainForm form) => Device.List(form).Items.Count == 0 ? null : Device.Get<Label>(form, "labelCodeDisplay").Text;

		static string[] Entries(Form browser) => Device.Get<ListView>(browser, "imageListView").Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();

		static void Choose(Form browser, string entry)
		{
			var list = Device.Get<ListView>(browser, "imageListView");
			// Only the named entry is left selected before Done.
			foreach (ListViewItem item in list.Items) item.Selected = item.Text == entry;
			Device.Click(browser, "doneMenuItem");
		}

		[Fact]
		public void ScanDecodesTheCameraPictureAndDeletesThePhoto()
		{
			var book = Picture("book.jpg", BarcodeFormat.EAN_13, Book);
			var before = Photos();
			Device.Run(() =>
			{
				var form = Device.Start();
				// The first scan is cancelled and adds nothing. The second decodes the book
				// picture.
				Device.Click(form, "menuScan");
				Assert.Null(TopCode(form));
				Device.Click(form, "menuScan");
				Assert.Equal(Book, TopCode(form));
				form.Close();
			}, DialogResult.Cancel, Camera(book));
			// No IMG_ file is left behind, so the scan deleted its photo, and the source picture
			// stays.
			Assert.Equal(before, Photos());
			Assert.True(File.Exists(book));
		}

		[Fact]
		public void ScanFromPhotoBrowsesFoldersAndDecodesTheChosenPicture()
		{
			// Both pictures are two hours old, so the browser opens instead of taking one at once.
			Picture("a.jpg");
			var qr = Path.Combine("sub", "qr.jpg");
			Picture(qr, BarcodeFormat.QR_CODE, Link);
			var gone = Directory.CreateDirectory(Path.Combine(pictures, "gone"));
			string[] top = null, sub = null, afterGone = null;
			Device.Run(() =>
			{
				var form = Device.Start();
				Device.Click(form, "menuScanPhoto");
				Assert.Null(TopCode(form));
				Device.Click(form, "menuScanPhoto");
				Assert.Equal(Link, TopCode(form));
				form.Close();
			}, (Action<Form>)(browser => Device.Click(browser, "menuItem2")), (Action<Form>)(browser =>
			{
				top = Entries(browser);
				// gone is deleted while it is listed, and choosing it leaves the listing
				// unchanged.
				gone.Delete();
				Choose(browser, "gone" + Path.DirectorySeparatorChar);
				afterGone = Entries(browser);
				Choose(browser, "sub" + Path.DirectorySeparatorChar);
				sub = Entries(browser);
				// Going up and back into sub checks that ..\ returns to the parent before qr.jpg
				// is chosen.
				Choose(browser, @"..\");
				Choose(browser, "sub" + Path.DirectorySeparatorChar);
				Choose(browser, "qr.jpg");
			}));
			Assert.Equal(new[] { @"..\", "a.jpg", "gone" + Path.DirectorySeparatorChar, "sub" + Path.DirectorySeparatorChar }, top);
			Assert.Equal(top, afterGone);
			Assert.Equal(new[] { @"..\", "qr.jpg" }, sub);
			Assert.True(File.Exists(Path.Combine(pictures, qr)));
			// The last folder browsed is saved as CurrentFolder with a trailing separator.
			Assert.Equal(Path.Combine(pictures, "sub") + Path.DirectorySeparatorChar, Microsoft.Win32.Registry.CurrentUser.OpenSubKey(Global.APP_REGISTRY_KEY).GetValue("CurrentFolder"));
		}

		[Fact]
		public void APictureWrittenInTheLastMinuteIsPickedAtOnce()
		{
			Picture("old.jpg", BarcodeFormat.QR_CODE, "old");
			Picture("new.jpg", BarcodeFormat.QR_CODE, "new", fresh: true);
			Device.Run(() =>
			{
				var form = Device.Start();
				Device.Click(form, "menuScanPhoto");
				Assert.Equal("new", TopCode(form));
				form.Close();
			});
		}

		[Fact]
		public void APictureOverSixHundredFortyPixelsIsRefusedAndKept()
		{
			// At 800 pixels wide the picture is over the 640 limit, so it is refused and its photo
			// stays for the test to delete.
			var big = Picture("big.jpg", BarcodeFormat.EAN_13, Book, width: 800);
			var before = Photos();
			var shown = Device.Run(() =>
			{
				var form = Device.Start();
				Device.Click(form, "menuScan");
				Assert.Null(TopCode(form));
				form.Close();
			}, Camera(big), DialogResult.OK);
			Assert.Equal(new[] { "Please use a picture with 640 x 480 resolution." }, shown);
			var kept = Photos().Except(before).Single();
			File.Delete(kept);
		}

		[Fact]
		public void AFailedScanShowsHelpUntilNoAndDeletesThePhotoOnlyWhenChecked()
		{
			var blank = Picture("blank.jpg");
			var before = Photos();
			var shown = Device.Run(() =>
			{
				var form = Device.Start();
				Device.Click(form, "menuScan");
				Assert.Equal("No barcode", Device.Get<TextBox>(form, "textCode").Text);
				Assert.Equal(before, Photos());
				Device.Click(form, "menuDeleteFailed");
				Device.Click(form, "menuScan");
				Assert.False(Global.showFailedScanHelp);
				Device.Click(form, "menuScan");
				Assert.Null(TopCode(form));
				form.Close();
			}, Camera(blank), DialogResult.Yes, Camera(blank), DialogResult.No, Camera(blank));
			Assert.Equal(2, shown.Count);
			Assert.All(shown, text => Assert.StartsWith("Possible causes are:", text));
			var kept = Photos().Except(before).ToArray();
			Assert.Equal(2, kept.Length);
			foreach (var photo in kept) File.Delete(photo);
		}
	}
}
