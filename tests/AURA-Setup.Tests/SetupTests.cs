using System.Diagnostics;
using System.IO.Compression;

namespace AuraSetup.Tests;

/// <summary>
/// Runs the built AURA-Setup.exe as the user does (stubs/run), on a home of its own, answering
/// its questions on standard input.
/// </summary>
public sealed class SetupTests : IDisposable
{
    /// <summary>
    /// Climbs five levels from the test's output directory to the folder that holds out and stubs.
    /// </summary>
    static readonly string Root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", ".."));
    /// <summary>
    /// The packaged installer. out/setup/AURA-Setup is the same program with no payload appended,
    /// as the failure test and the hand-built installer show.
    /// </summary>
    static readonly string Setup = Path.Combine(Root, "out", "AURA-Setup.exe");
    /// <summary>
    /// xUnit makes a new instance for each test, so every test gets its own temporary home, which
    /// Dispose deletes.
    /// </summary>
    readonly string home = Directory.CreateTempSubdirectory("aura-setup-").FullName;
    string Work => Path.Combine(home, "work");
    string Folder => Path.Combine(home, "AURA");
    string Entry => Path.Combine(home, "data", "registry", "HKEY_CURRENT_USER", "Software", "Microsoft", "Windows", "CurrentVersion", "Uninstall", "AURA");

    public SetupTests() => Directory.CreateDirectory(Work);

    public void Dispose() => Directory.Delete(home, true);

    (int Code, string Output) Run(string exe, string answers, params string[] args)
    {
        // Runs in Work, so relative targets resolve against it: /D=../AURA/ lands on Folder.
        var start = new ProcessStartInfo(Path.Combine(Root, "stubs", "run")) { WorkingDirectory = Work, RedirectStandardInput = true, RedirectStandardOutput = true };
        start.ArgumentList.Add(exe);
        foreach (var arg in args) start.ArgumentList.Add(arg);
        start.Environment["HOME"] = home;
        start.Environment["XDG_DATA_HOME"] = Path.Combine(home, "data");
        using var process = Process.Start(start)!;
        // All answers are written up front and stdin is then closed, so any further read gets end
        // of input instead of waiting.
        process.StandardInput.Write(answers);
        process.StandardInput.Close();
        // Output is read to the end before WaitForExit, so a full pipe cannot block the child.
        var output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return (process.ExitCode, output);
    }

    string Value(string name) => File.ReadAllText(Path.Combine(Entry, name));

    [Fact]
    public void InstallAsksReplacesTheFolderAndLaunchesTheApp()
    {
        Directory.CreateDirectory(Folder);
        File.WriteAllText(Path.Combine(Folder, "AURA.exe"), "old");
        File.WriteAllText(Path.Combine(Folder, "stale.txt"), "old");
        // The old AURA.exe and stale.txt set up an existing install; three "y" answers go to the
        // installer's prompts.
        var (code, output) = Run(Setup, "y\ny\ny\n", "/D=" + Folder);
        Assert.Equal(0, code);
        Assert.Contains("Install AURA 2.2.0?\n\nLocation:\n" + Folder, output);
        // The stale file being gone shows the folder is replaced, not just overwritten file by
        // file.
        Assert.False(File.Exists(Path.Combine(Folder, "stale.txt")));
        Assert.True(File.Exists(Path.Combine(Folder, "Microsoft Aura.xml")));
        // The installed AURA-Setup.exe has the length of the payload-free program, so the
        // installer copies itself without the appended zip.
        Assert.Equal(new FileInfo(Path.Combine(Root, "out", "setup", "AURA-Setup")).Length, new FileInfo(Path.Combine(Folder, "AURA-Setup.exe")).Length);
        foreach (var shortcut in new[] { Path.Combine(Work, "AURA.lnk"), Path.Combine(home, "Desktop", "AURA.lnk") })
            Assert.Contains("TargetPath=" + Path.Combine(Folder, "AURA.exe"), File.ReadAllText(shortcut));
        Assert.Equal("2.2.0", Value("DisplayVersion"));
        Assert.Equal(Folder, Value("InstallLocation"));
        // The uninstall command quotes the installed installer's path and adds /uninstall.
        Assert.Equal($"\"{Folder}/AURA-Setup.exe\" /uninstall", Value("UninstallString"));
        string app = Path.Combine(Folder, "AURA.exe");
        // The launched app is polled up to 100 times at 100 ms, about ten seconds.
        for (int i = 0; i < 100 && !Running(app); i++) Thread.Sleep(100);
        Assert.True(Running(app));
        // The launched app is ended so it does not outlive the test; it is matched by its mono
        // command line, as in Running.
        Process.Start("pkill", ["-f", "mono " + app])!.WaitForExit();
    }

    static bool Running(string app)
    {
        // pgrep -f matches the whole command line; exit code 0 means at least one process matched.
        using var pgrep = Process.Start(new ProcessStartInfo("pgrep", ["-f", "mono " + app]) { RedirectStandardOutput = true })!;
        pgrep.WaitForExit();
        return pgrep.ExitCode == 0;
    }

    [Fact]
    public void SilentInstallAsksNothingAndUninstallRemovesWhatItRecorded()
    {
        // /S must print nothing and need no input. The relative path with a trailing slash must
        // still be recorded as the plain absolute Folder.
        var (code, output) = Run(Setup, "", "/S", "/D=../AURA/");
        Assert.Equal(0, code);
        Assert.Equal("", output);
        Assert.True(File.Exists(Path.Combine(Folder, "AURA.exe")));
        Assert.Equal(Folder, Value("InstallLocation"));
        Assert.True(File.Exists(Path.Combine(home, "Desktop", "AURA.lnk")));

        (code, output) = Run(Path.Combine(Folder, "AURA-Setup.exe"), "ok\n", "/uninstall", "/D=" + Path.Combine(home, "elsewhere"));
        Assert.Equal(0, code);
        Assert.Contains("Remove AURA from this computer?", output);
        Assert.False(Directory.Exists(Entry));
        Assert.False(File.Exists(Path.Combine(Work, "AURA.lnk")));
        Assert.False(File.Exists(Path.Combine(home, "Desktop", "AURA.lnk")));
        // Removal of the folder may finish after the uninstaller exits, so it is polled for up to
        // six seconds (60 × 100 ms).
        for (int i = 0; i < 60 && Directory.Exists(Folder); i++) Thread.Sleep(100);
        Assert.False(Directory.Exists(Folder));
    }

    [Fact]
    public void CancelExitsTwoAndAFailedInstallExitsOneAndKeepsTheFolder()
    {
        // A "no" cancels with exit code 2 before any folder is made.
        Assert.Equal(2, Run(Setup, "no\n", "/D=" + Folder).Code);
        Assert.False(Directory.Exists(Folder));
        Directory.CreateDirectory(Folder);
        File.WriteAllText(Path.Combine(Folder, "AURA.exe"), "old");
        // The bare program has no payload, so it must exit with 1 and leave the existing AURA.exe
        // in place.
        var (code, output) = Run(Path.Combine(Root, "out", "setup", "AURA-Setup"), "y\n", "/D=" + Folder);
        Assert.Equal(1, code);
        Assert.Contains("Installer payload missing.", output);
        Assert.True(File.Exists(Path.Combine(Folder, "AURA.exe")));
        // With AURA.exe renamed, a silent install into this folder must fail with 1, print nothing
        // and leave notes.txt as the only file.
        File.Move(Path.Combine(Folder, "AURA.exe"), Path.Combine(Folder, "notes.txt"));
        (code, output) = Run(Setup, "", "/S", "/D=" + Folder);
        Assert.Equal(1, code);
        Assert.Equal("", output);
        Assert.Equal(["notes.txt"], Directory.GetFiles(Folder).Select(Path.GetFileName));
    }

    [Fact]
    public void PayloadEntriesOutsideTheFolderAreSkippedAndFolderEntriesMade()
    {
        var zip = Path.Combine(home, "payload.zip");
        using (var archive = ZipFile.Open(zip, ZipArchiveMode.Create))
        {
            // "../outside.txt" would land outside Folder, and "Pictures/" is a directory entry
            // because of its trailing slash.
            archive.CreateEntry("../outside.txt");
            archive.CreateEntry("Pictures/");
            archive.CreateEntry("AURA.exe");
        }
        var setup = Path.Combine(home, "AURA-Setup.exe");
        using (var file = File.Create(setup))
        {
            file.Write(File.ReadAllBytes(Path.Combine(Root, "out", "setup", "AURA-Setup")));
            file.Write(File.ReadAllBytes(zip));
            // The trailer is the zip's length as an 8-byte long in the machine's byte order, so
            // the installer can find where the zip starts.
            file.Write(BitConverter.GetBytes(new FileInfo(zip).Length));
        }
        Assert.Equal(0, Run(setup, "", "/S", "/D=" + Folder).Code);
        Assert.False(File.Exists(Path.Combine(home, "outside.txt")));
        Assert.True(Directory.Exists(Path.Combine(Folder, "Pictures")));
        Assert.True(File.Exists(Path.Combine(Folder, "AURA.exe")));
    }

    [Fact]
    public void CopyPayloadCopiesWhatComesBeforeTheZipOrAllWithoutATrailer()
    {
        var source = Path.Combine(home, "source");
        var copy = Path.Combine(home, "copy");
        // Worked example: 100 program bytes, a 30-byte zip and a trailer of 30 make 138 bytes;
        // only the first 100 are copied.
        File.WriteAllBytes(source, [.. new byte[100], .. new byte[30], .. BitConverter.GetBytes(30L)]);
        Program.CopyPayload(source, copy);
        Assert.Equal(100, new FileInfo(copy).Length);
        // A trailer of 500 exceeds the 100 bytes before it, so it is not taken as a zip length and
        // all 108 bytes are copied.
        File.WriteAllBytes(source, [.. new byte[100], .. BitConverter.GetBytes(500L)]);
        Program.CopyPayload(source, copy);
        Assert.Equal(108, new FileInfo(copy).Length);
    }
}
