using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Research.GaltaLix.Aura;

namespace Aura.Tests
{
	/// <summary>
	/// Runs the app's forms in this process as the program does: on a UI thread, from the state
	/// that agreeing to the EULA leaves, answering the dialogs that open in turn.
	/// </summary>
	static class Device
	{
		public static string AppDir => Global.currentPath;
		public static string History => Path.Combine(AppDir, "history.txt");

		/// <summary>
		/// Clears the app's settings and history; agreed says whether the EULA was accepted.
		/// </summary>
		public static void Reset(bool agreed = true)
		{
			var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(Global.APP_REGISTRY_KEY);
			foreach (var name in key.GetValueNames()) key.DeleteValue(name);
			if (agreed) key.SetValue("EULA", 1);
			File.Delete(History);
			Global.showFailedScanHelp = true;
		}

		/// <summary>
		/// Writes a history of unresolved items, oldest first, one minute apart.
		/// </summary>
		public static void Seed(params string[] codes)
		{
			var time = DateTime.Now.AddHours(-1);
			File.WriteAllLines(History, codes.Select((c, i) => c + "|" + time.AddMinutes(i).ToFileTime() + "|<Scanned Item>"));
		}

		/// <summary>
		/// Runs action on a UI thread. Each dialog that opens meanwhile takes the next reply: a
		/// DialogResult closes a message box with it, an Action&lt;Form&gt; works the form. Returns
		/// the texts of the message boxes shown; fails on a dialog without a reply, or a reply
		/// without a dialog.
		/// </summary>
		public static List<string> Run(Action action, params object[] replies)
		{
			var shown = new List<string>();
			var queue = new Queue<object>(replies);
			Exception error = null;
			string unexpected = null;
			var thread = new Thread(() =>
			{
				var handled = new HashSet<Form>();
				// Mono does not tick a timer again while its tick runs, so a dialog worked by a
				// reply gets a timer of its own for the dialogs it opens.
				System.Windows.Forms.Timer Watch()
				{
					var timer = new System.Windows.Forms.Timer { Interval = 100 };
					timer.Tick += (s, e) =>
					{
						foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
						{
							if (!form.Modal || !Shown(form) || handled.Contains(form)) continue;
							handled.Add(form);
							var text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(form) as string;
							if (text != null) shown.Add(text);
							var reply = queue.Count > 0 ? queue.Dequeue() : null;
							if (reply is Action<Form> work) using (Watch()) work(form);
							else if (reply is DialogResult result) form.DialogResult = result;
							else { unexpected = text ?? form.Text; form.DialogResult = DialogResult.Cancel; }
							return;
						}
					};
					timer.Start();
					return timer;
				}
				var watch = Watch();
				try { action(); }
				catch (Exception e) { error = e; }
				watch.Dispose();
			});
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			if (!thread.Join(40000)) throw new TimeoutException("the UI did not finish");
			if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
			if (unexpected != null) throw new InvalidOperationException("unexpected dialog: " + unexpected);
			if (queue.Count > 0) throw new InvalidOperationException(queue.Count + " replies unused");
			return shown;
		}

		static bool Shown(Form form) => (bool)typeof(Form).GetField("shown_raised", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);

		public static T Get<T>(object owner, string field) =>
			(T)owner.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);

		/// <summary>
		/// Chooses the menu item held in the form's field, as the user does.
		/// </summary>
		public static void Click(Form form, string menuItem)
		{
			var item = Get<MenuItem>(form, menuItem);
			if (!item.Enabled) throw new InvalidOperationException(menuItem + " is disabled");
			item.PerformClick();
			Application.DoEvents();
		}

		/// <summary>
		/// Types text into the Code field and presses Enter.
		/// </summary>
		public static void Type(MainForm form, string text)
		{
			var code = Get<TextBox>(form, "textCode");
			code.Text = text;
			typeof(Control).GetMethod("OnKeyPress", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(code, new object[] { new KeyPressEventArgs('\r') });
			Application.DoEvents();
		}

		/// <summary>
		/// Presses and releases a key on the control.
		/// </summary>
		public static void Key(Control control, Keys key)
		{
			foreach (var handler in new[] { "OnKeyDown", "OnKeyUp" })
				typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { new KeyEventArgs(key) });
			Application.DoEvents();
		}

		/// <summary>
		/// Clicks the control, as the user does.
		/// </summary>
		public static void Tap(Control control)
		{
			typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
			Application.DoEvents();
		}

		public static void Select(ListView list, int index)
		{
			foreach (ListViewItem item in list.Items) item.Selected = item.Index == index;
			Application.DoEvents();
		}

		public static ListView List(MainForm form) => Get<ListView>(form, "lvScannedItems");

		public static MainForm Start()
		{
			var form = new MainForm();
			form.Show();
			Application.DoEvents();
			return form;
		}
	}
}
