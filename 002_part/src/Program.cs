/*
 * Installs or removes the AURA app for the current user, driven by command-line switches and
 * message boxes. The installer executable carries a zip archive appended to its end, followed by
 * an 8-byte length; Install extracts that archive into the target folder, writes a stripped copy
 * of the executable there, creates shortcuts and records an uninstall entry under HKCU. Uninstall
 * reads the folder back from that entry, removes the shortcuts and entry, and hands folder
 * deletion to a delayed cmd.exe. Both paths first stop running AURA processes started from the
 * folder. Exit codes are 0 for success, 1 for an error and 2 when the user cancels.
 */
using System.Diagnostics;
using System.IO.Compression;
using System.Runtime.InteropServices;

internal static class Native
{
    /// <summary>
    /// Win32 MessageBox style flags, combined with bitwise OR in the calls below.
    /// </summary>
    public const uint MB_OKCANCEL = 0x00000001, MB_YESNO = 0x00000004, MB_ICONERROR = 0x00000010, MB_ICONQUESTION = 0x00000020, MB_ICONINFORMATION = 0x00000040;
    /// <summary>
    /// Button IDs that MessageBoxW returns for OK and Yes.
    /// </summary>
    public const int IDOK = 1, IDYES = 6;
    [DllImport("user32.dll", CharSet = CharSet.Unicode)] public static extern int MessageBoxW(nint hWnd, string text, string caption, uint type);
}

internal class Program
{
    static int Main(string[] args) => Run(args);

    static int Run(string[] args)
    {
        // Switches match case-insensitively and may appear in any order.
        var silent = args.Any(a => a.Equals("/S", StringComparison.OrdinalIgnoreCase));
        var uninstall = args.Any(a => a.Equals("/uninstall", StringComparison.OrdinalIgnoreCase));
        var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Programs", "AURA");
        // Only the first /D= switch counts; everything after the three-character prefix is the
        // folder, so /D="C:\Apps\AURA\" becomes C:\Apps\AURA.
        var d = args.FirstOrDefault(a => a.StartsWith("/D=", StringComparison.OrdinalIgnoreCase));
        // The folder is kept as a full path without a trailing separator, as the checks below and
        // the uninstall entry compare and record it.
        if (d != null) dir = Path.TrimEndingDirectorySeparator(Path.GetFullPath(d[3..].Trim('"')));
        var startMenu = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Programs), "AURA.lnk");
        var desktop = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), "AURA.lnk");

        try
        {
            return uninstall ? Uninstall() : Install();
        }
        catch (Exception e)
        {
            // A silent run shows no box, which would wait for a click.
            if (silent) Console.Error.WriteLine("AURA setup failed: " + e.Message);
            else Ask("AURA setup failed:\n\n" + e.Message, Native.MB_ICONERROR);
            return 1;
        }

        int Install()
        {
            // Cancelling, or closing the box, returns 2 before anything is written; a silent run
            // skips the prompt.
            if (!silent && Ask($"Install {"AURA"} {"2.2.0"}?\n\nLocation:\n{dir}", Native.MB_OKCANCEL | Native.MB_ICONQUESTION) != Native.IDOK)
                return 2;

            // A fresh GUID name keeps parallel runs from sharing one temp file.
            var tmp = Path.Combine(Path.GetTempPath(), "aura-payload-" + Guid.NewGuid().ToString("N") + ".zip");
            try
            {
                // ReadWrite sharing lets the running executable open its own image for reading.
                using (var self = new FileStream(Environment.ProcessPath!, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    var lenBytes = new byte[8];
                    self.Seek(-8, SeekOrigin.End);
                    self.ReadExactly(lenBytes);
                    // The trailer is read in the machine's byte order; for a 1000-byte file with a
                    // trailer of 300, the zip spans bytes 692 to 991.
                    var len = BitConverter.ToInt64(lenBytes);
                    // A zero, negative or oversized length means nothing is appended, so the
                    // install stops before the folder is touched.
                    if (len <= 0 || len > self.Length - 8) throw new InvalidOperationException("Installer payload missing.");
                    self.Seek(-8 - len, SeekOrigin.End);
                    using var o = File.Create(tmp);
                    var buf = new byte[1024 * 1024];
                    long rem = len;
                    while (rem > 0)
                    {
                        // Each pass reads at most 1 MiB; a read of zero means the file ended
                        // before len bytes arrived.
                        var r = self.Read(buf, 0, (int)Math.Min(buf.Length, rem));
                        if (r <= 0) throw new EndOfStreamException();
                        o.Write(buf, 0, r);
                        rem -= r;
                    }
                }
                // Only a folder that is empty or holds an earlier install is replaced.
                if (Directory.Exists(dir) && !File.Exists(Path.Combine(dir, "AURA.exe")) && Directory.EnumerateFileSystemEntries(dir).Any())
                    throw new InvalidOperationException("The folder holds other files:\n" + dir);
                // Running copies are stopped before the delete so their files are not held open.
                StopRunning();
                // The whole old folder is removed so files from an earlier version do not linger.
                if (Directory.Exists(dir)) Directory.Delete(dir, true);
                Directory.CreateDirectory(dir);
                using var archive = ZipFile.OpenRead(tmp);
                var destRoot = Path.GetFullPath(dir) + Path.DirectorySeparatorChar;
                foreach (var entry in archive.Entries)
                {
                    var target = Path.GetFullPath(Path.Combine(dir, entry.FullName));
                    // Entries whose resolved path leaves the folder, such as names with "..", are
                    // skipped rather than extracted.
                    if (!target.StartsWith(destRoot, StringComparison.OrdinalIgnoreCase)) continue;
                    // Zip directory entries end in a forward slash and carry no data.
                    if (entry.FullName.EndsWith('/')) Directory.CreateDirectory(target);
                    else
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(target)!);
                        // Parent folders are created first because entries can list a file before
                        // its directory.
                        entry.ExtractToFile(target, true);
                    }
                }
            }
            finally { try { File.Delete(tmp); } catch { } }

            var setupTarget = Path.Combine(dir, "AURA-Setup.exe");
            // The uninstall entry runs this copy, so it must live inside the folder that the install
            // recreates.
            CopyPayload(Environment.ProcessPath!, setupTarget);
            var exe = Path.Combine(dir, "AURA.exe");

            CreateShortcut(startMenu, exe, dir);
            // A silent run always creates the desktop shortcut.
            if (silent || Ask("Create a desktop shortcut?", Native.MB_YESNO | Native.MB_ICONQUESTION) == Native.IDYES)
                CreateShortcut(desktop, exe, dir);

            using (var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\AURA"))
            {
                key.SetValue("DisplayName", "AURA");
                key.SetValue("DisplayVersion", "2.2.0");
                key.SetValue("Publisher", "AURA");
                key.SetValue("DisplayIcon", exe);
                key.SetValue("InstallLocation", dir);
                // The path is quoted so folders with spaces survive the command line.
                key.SetValue("UninstallString", "\"" + setupTarget + "\" /uninstall");
                key.SetValue("NoModify", 1, Microsoft.Win32.RegistryValueKind.DWord);
                key.SetValue("NoRepair", 1, Microsoft.Win32.RegistryValueKind.DWord);
            }

            if (!silent && Ask("AURA was installed.\n\nLaunch it now?", Native.MB_YESNO | Native.MB_ICONINFORMATION) == Native.IDYES)
                Process.Start(new ProcessStartInfo(exe) { UseShellExecute = true, WorkingDirectory = dir });
            return 0;
        }

        // Runs from the AURA-Setup.exe copy inside the install folder, as the uninstall entry
        // points there.
        int Uninstall()
        {
            if (!silent && Ask("Remove AURA from this computer?\n\nYour library and settings are kept.", Native.MB_OKCANCEL | Native.MB_ICONQUESTION) != Native.IDOK)
                return 2;
            var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\AURA");
            // The recorded install location overrides the default or /D= folder, so removal
            // targets where the app actually went.
            if (key?.GetValue("InstallLocation") is string loc && loc.Length > 0) dir = loc;
            StopRunning();
            foreach (var f in new[] { startMenu, desktop }) { try { File.Delete(f); } catch { } }
            // Passing false makes a missing key a no-op rather than an error.
            Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\AURA", false);
            // The ping gives roughly two seconds of delay so this process, which lives inside the
            // folder, can exit before rmdir runs; quotes are stripped so the folder cannot end the
            // quoted argument.
            var cleanup = "/c ping 127.0.0.1 -n 3 >nul & rmdir /s /q \"" + dir.Replace("\"", "") + "\"";
            Process.Start(new ProcessStartInfo("cmd.exe", cleanup) { CreateNoWindow = true, UseShellExecute = false });
            if (!silent) Ask("AURA was removed.", Native.MB_ICONINFORMATION);
            return 0;
        }

        void StopRunning()
        {
            foreach (var p in Process.GetProcessesByName("AURA"))
            {
                try
                {
                    // MainModule throws for processes that cannot be inspected; those are skipped
                    // by the catch.
                    // The trailing separator keeps a sibling such as "AURA2" from matching.
                    if (p.MainModule?.FileName?.StartsWith(dir + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase) == true)
                    {
                        p.Kill();
                        // Waits up to three seconds for each killed process to release its files.
                        p.WaitForExit(3000);
                    }
                }
                catch { }
            }
        }
    }

    /// <summary>
    /// Copies the executable without the appended zip and its 8-byte trailer; with a 1000-byte file
    /// and a length of 300, bytes 0 to 691 are written. When the trailer is not a valid length, the
    /// whole file is copied.
    /// </summary>
    internal static void CopyPayload(string src, string dst)
    {
        using var self = new FileStream(src, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        var lenBytes = new byte[8];
        self.Seek(-8, SeekOrigin.End);
        self.ReadExactly(lenBytes);
        var len = BitConverter.ToInt64(lenBytes);
        long payloadLen = len > 0 && len <= self.Length - 8 ? self.Length - 8 - len : self.Length;
        self.Seek(0, SeekOrigin.Begin);
        using var fs = File.Create(dst);
        var buf = new byte[1024 * 1024];
        while (payloadLen > 0)
        {
            var r = self.Read(buf, 0, (int)Math.Min(buf.Length, payloadLen));
            // A short source ends the copy instead of throwing.
            if (r <= 0) break;
            fs.Write(buf, 0, r);
            payloadLen -= r;
        }
    }

    internal static void CreateShortcut(string lnk, string target, string workDir)
    {
        // Builds a PowerShell command that saves a .lnk through the WScript.Shell COM object,
        // using the target as its icon.
        var ps = $"$s=(New-Object -ComObject WScript.Shell).CreateShortcut('{S(lnk)}');" +
                 $"$s.TargetPath='{S(target)}';$s.WorkingDirectory='{S(workDir)}';$s.IconLocation='{S(target)}';$s.Save()";
        var psi = new ProcessStartInfo("powershell.exe", "-NoProfile -NonInteractive -Command \"" + ps + "\"")
        {
            CreateNoWindow = true,
            UseShellExecute = false,
        };
        // Waits up to 15 seconds for PowerShell to finish.
        Process.Start(psi)?.WaitForExit(15000);
    }

    /// <summary>
    /// Doubles single quotes so a path can sit inside a PowerShell single-quoted string.
    /// </summary>
    internal static string S(string s) => s.Replace("'", "''");

    /// <summary>
    /// A zero owner handle shows an unowned box; the return value is the ID of the pressed button.
    /// </summary>
    internal static int Ask(string text, uint flags) => Native.MessageBoxW(0, text, "AURA Setup", flags);
}
