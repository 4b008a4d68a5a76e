using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace Aura.Tests
{
	/// <summary>
	/// The portal stand-in on the port that the app's proxy names, with a catalog of two items;
	/// it tells each request it gets.
	/// </summary>
	public sealed class Portal : IDisposable
	{
		public const string Book = "9780306406157", Pen = "4006381333931";
		readonly Process process;
		readonly List<string> requests = new List<string>();

		public Portal()
		{
			var root = Path.GetFullPath(Path.Combine(Device.AppDir, "..", "..", "..", "..", ".."));
			var catalog = Path.GetTempFileName();
			File.WriteAllLines(catalog, new[] { Book + ",The Physics Book", Pen + ",Stabilo Pen" });
			var port = new Uri(Environment.GetEnvironmentVariable("http_proxy")).Port;
			process = Process.Start(new ProcessStartInfo("mono", $"\"{root}/out/stubs/portal.exe\" {port} \"{catalog}\"") { UseShellExecute = false, RedirectStandardOutput = true });
			process.OutputDataReceived += (s, e) => { lock (requests) if (e.Data != null) requests.Add(e.Data); };
			process.BeginOutputReadLine();
			WaitFor("listening");
		}

		/// <summary>
		/// The first request line holding all the parts, waiting up to 15 seconds for it.
		/// </summary>
		public string WaitFor(params string[] parts) => WaitFor(r => parts.All(r.Contains));

		public string WaitFor(Func<string, bool> match)
		{
			for (int i = 0; i < 150; i++, Thread.Sleep(100))
				lock (requests)
				{
					var line = requests.FirstOrDefault(match);
					if (line != null) return line;
				}
			throw new TimeoutException("the portal got no such request");
		}

		public void Dispose() => process.Kill();
	}
}
