/*
 * Drives MainForm through Device. Each test runs its steps on a UI thread, with replies queued in
 * the order the dialogs appear, and then checks the list, the labels, the history file and the
 * app's registry values. A restart is simulated by closing the form and calling Device.Start again
 * inside the same run, so saved history and settings are reloaded. History lines take the form
 * code|file time|description, as Device.Seed writes them.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Research.GaltaLix.Aura;
using Xunit;

namespace Aura.Tests
{
	public class MainFormTests
	{
		/// <summary>
		/// Runs before each test: settings cleared, EULA marked agreed, history deleted.
		/// </summary>
		public MainFormTests() => Device.Reset();

		/// <summary>
		/// Gives the list's visible texts, which are descriptions such as "&lt;Scanned Item&gt;",
		/// not codes.
		/// </summary>
		static string[] Items(MainForm form) => Device.List(form).Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();

		/// <summary>
		/// The tests that call this pass no replies, and Device.Run fails on any dialog left
		/// without one.
		/// </summary>
		static void TurnOffAutoLookupAndAction()
		{
			var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(Global.APP_REGISTRY_KEY);
			key.SetValue("AutoResolveDescription", 0);
			key.SetValue("AutoUpload", 0);
		}

		[Fact]
		public void EulaAgreeOpensTheMainWindowOnceAndDoNotAgreeClosesIt()
		{
			Device.Reset(agreed: false);
			// The first Start shows the EULA, which the single reply agrees to; the second Start
			// must open straight to the main window.
			Device.Run(() =>
			{
				var form = Device.Start();
				Assert.False(form.IsDisposed);
				form.Close();
				form = Device.Start();
				Assert.True(form.Visible);
				form.Close();
			}, (Action<Form>)(eula => Device.Click(eula, "menuAgree")));
			Assert.Equal(1, Microsoft.Win32.Registry.CurrentUser.OpenSubKey(Global.APP_REGISTRY_KEY).GetValue("EULA"));

			Device.Reset(agreed: false);
			// Declining must dispose the form once pending events run, and must leave no EULA
			// value.
			Device.Run(() => { var form = Device.Start(); Application.DoEvents(); Assert.True(form.IsDisposed); }, (Action<Form>)(eula => Device.Click(eula, "menuDoNotAgree")));
			Assert.Null(Microsoft.Win32.Registry.CurrentUser.OpenSubKey(Global.APP_REGISTRY_KEY).GetValue("EULA"));
		}

		[Fact]
		public void TypedCodeIsAddedAtTheTopSelectedAndBlankIsIgnored()
		{
			Device.Seed("older");
			var shown = Device.Run(() =>
			{
				var form = Device.Start();
				// The blank entry must add nothing; " typed " is trimmed to "typed" and goes on
				// top of the seeded item.
				Device.Type(form, "  ");
				Device.Type(form, " typed ");
				Assert.Equal(new[] { "<Unknown Item>", "<Scanned Item>" }, Items(form));
				Assert.True(Device.List(form).Items[0].Selected);
				Assert.Equal("typed", Device.Get<Label>(form, "labelCodeDisplay").Text);
				Assert.Equal(DateTime.Now.ToShortDateString(), Device.Get<Label>(form, "labelResolvedDisplay").Text.Split(' ')[0]);
				form.Close();
			}, DialogResult.OK, DialogResult.No);
			Assert.Equal("There is no Resolver file for this item, so the name cannot be looked up.", shown[0]);
			Assert.StartsWith("There is no Resolver for this item in any of the currently selected Resolver files.", shown[1]);
			Assert.Equal(2, shown.Count);
			// The new code is appended as the file's last line, though the list shows it first.
			Assert.StartsWith("typed|", File.ReadAllLines(Device.History).Last());
		}

		[Fact]
		public void RestartLoadsTheHistoryNewestFirst()
		{
			TurnOffAutoLookupAndAction();
			Device.Seed("oldest", "middle");
			Device.Run(() =>
			{
				var form = Device.Start();
				Device.Type(form, "newest");
				form.Close();
				form = Device.Start();
				Assert.Equal(3, Device.List(form).Items.Count);
				Assert.Equal("newest", Device.Get<Label>(form, "labelCodeDisplay").Text);
				// Index 2 is selected before index 0 is cleared, so the label follows the one
				// remaining selection, the oldest code.
				Device.List(form).Items[2].Selected = true;
				Device.List(form).Items[0].Selected = false;
				Assert.Equal("oldest", Device.Get<Label>(form, "labelCodeDisplay").Text);
				form.Close();
			});
		}

		[Fact]
		public void TwoCodesTypedWithinOneSecondBothStayAndReload()
		{
			TurnOffAutoLookupAndAction();
			Device.Run(() =>
			{
				var form = Device.Start();
				while (DateTime.Now.Millisecond > 500) System.Threading.Thread.Sleep(10);
				Device.Type(form, "11111111");
				Device.Type(form, "22222222");
				form.Close();
				form = Device.Start();
				Assert.Equal(new[] { "<Scanned Item>", "<Scanned Item>" }, Items(form));
				form.Close();
			});
			// Both entries stay in the history, in typing order.
			Assert.Equal(new[] { "11111111", "22222222" }, File.ReadAllLines(Device.History).Select(l => l.Split('|')[0]));
		}

		[Fact]
		public void CharacterPressedOnTheListAfterACodeStartsTheNextCode()
		{
			TurnOffAutoLookupAndAction();
			Device.Run(() =>
			{
				var form = Device.Start();
				Device.Type(form, "11111111");
				// The key goes to the list, not the code box; the box must then hold just "2",
				// with the old code's text replaced.
				typeof(Control).GetMethod("OnKeyPress", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Device.List(form), new object[] { new KeyPressEventArgs('2') });
				Application.DoEvents();
				var code = Device.Get<TextBox>(form, "textCode");
				Assert.Equal("2", code.Text);
				Assert.Equal(0, code.SelectionLength);
				form.Close();
			});
		}

		[Fact]
		public void DeleteSelectsTheNeighbourAndDeleteAllAsksFirst()
		{
			// The seed makes the list a, b, c from the top. Deleting b leaves a, c, and index 1
			// (c) becomes selected.
			Device.Seed("c", "b", "a");
			Device.Run(() =>
			{
				var form = Device.Start();
				var list = Device.List(form);
				list.Items[0].Selected = false;
				list.Items[1].Selected = true;
				Device.Click(form, "menuDeleteItem");
				Assert.Equal(2, list.Items.Count);
				Assert.True(list.Items[1].Selected);
				Assert.Equal("c", Device.Get<Label>(form, "labelCodeDisplay").Text);
				// The first Delete All is answered No and keeps both items; the second is answered
				// Yes and clears the list.
				Device.Click(form, "menuDeleteAll");
				Assert.Equal(2, list.Items.Count);
				Device.Click(form, "menuDeleteAll");
				Assert.Equal(0, list.Items.Count);
				form.Close();
			}, DialogResult.No, DialogResult.Yes);
			// Deleting everything leaves the history file empty but still present.
			Assert.Empty(File.ReadAllLines(Device.History));
		}

		[Fact]
		public void OptionsStartOnAndToggleAcrossRestarts()
		{
			string[] options = { "menuAutoResolveDescription", "menuAutoProcess", "menuDeleteFailed" };
			Device.Run(() =>
			{
				var form = Device.Start();
				foreach (var option in options)
				{
					Assert.True(Device.Get<MenuItem>(form, option).Checked);
					Device.Click(form, option);
				}
				form.Close();
				form = Device.Start();
				Assert.All(options, option => Assert.False(Device.Get<MenuItem>(form, option).Checked));
				Device.Click(form, "menuDeleteFailed");
				form.Close();
				// Only menuDeleteFailed was switched back on, and it stays on across another
				// restart.
				Assert.True(Device.Get<MenuItem>(Device.Start(), "menuDeleteFailed").Checked);
			});
		}

		[Fact]
		public void AboutShowsTheVersion()
		{
			string version = null;
			Device.Run(() => Device.Click(Device.Start(), "menuAbout"), (Action<Form>)(about =>
			{
				version = Device.Get<Label>(about, "labelVersion").Text;
				Device.Click(about, "okMenuItem");
			}));
			// The About box shows the four-part assembly version.
			Assert.Equal("2.2.0.0", version);
		}

		[Fact]
		public void ExitSavesTheFolderAndTheCodeText()
		{
			Device.Run(() =>
			{
				var form = Device.Start();
				Device.Get<TextBox>(form, "textCode").Text = "half typed";
				Device.Click(form, "menuExit");
				Assert.True(form.IsDisposed);
				Assert.Equal("half typed", Device.Get<TextBox>(Device.Start(), "textCode").Text);
			});
			// Exit records the app's folder as CurrentFolder in the app's registry key.
			Assert.Equal(Device.AppDir, Microsoft.Win32.Registry.CurrentUser.OpenSubKey(Global.APP_REGISTRY_KEY).GetValue("CurrentFolder"));
		}

		[Fact]
		public void HistoryInTheOldFormatIsDroppedAndMalformedLinesAreSkipped()
		{
			// A file in the old semicolon format is discarded: nothing is loaded and the file is
			// deleted.
			File.WriteAllText(Device.History, "a;b;c\n");
			Device.Run(() => Assert.Equal(0, Device.List(Device.Start()).Items.Count));
			Assert.False(File.Exists(Device.History));

			// Only the line with exactly three fields is kept; "a|b" and "x|1|2|3" are skipped,
			// and semicolons inside a description survive.
			File.WriteAllText(Device.History, "a|b\nkept|" + DateTime.Now.ToFileTime() + "|Pen; blue; fine\nx|1|2|3\n");
			Device.Run(() => Assert.Equal(new[] { "Pen; blue; fine" }, Items(Device.Start())));
		}
	}
}
