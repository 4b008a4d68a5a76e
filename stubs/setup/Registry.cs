// Stand-in for the Windows registry (HKEY_CURRENT_USER) for AURA-Setup off Windows, where .NET's
// Microsoft.Win32.Registry throws PlatformNotSupportedException: a folder for each key under
// LocalApplicationData/registry, and a file holding each value.
namespace Microsoft.Win32;

internal static class Registry
{
    public static readonly RegistryKey CurrentUser = new(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "registry", "HKEY_CURRENT_USER"));
}

internal sealed class RegistryKey(string path) : IDisposable
{
    private string Sub(string name) => Path.Combine(path, name.Replace('\\', '/'));

    public RegistryKey CreateSubKey(string name) => new(Directory.CreateDirectory(Sub(name)).FullName);

    public RegistryKey? OpenSubKey(string name) => Directory.Exists(Sub(name)) ? new(Sub(name)) : null;

    public void DeleteSubKeyTree(string name, bool throwOnMissingSubKey)
    {
        if (Directory.Exists(Sub(name))) Directory.Delete(Sub(name), true);
        else if (throwOnMissingSubKey) throw new ArgumentException("Cannot delete a subkey tree because the subkey does not exist.");
    }

    public object? GetValue(string name) => File.Exists(Path.Combine(path, name)) ? File.ReadAllText(Path.Combine(path, name)) : null;

    public void SetValue(string name, object value) => File.WriteAllText(Path.Combine(path, name), value.ToString());

    /// <summary>
    /// The kind is ignored and values are kept as text, so GetValue returns a string where Windows
    /// gives back an int for a DWORD.
    /// </summary>
    public void SetValue(string name, object value, RegistryValueKind kind) => SetValue(name, value);

    public void Dispose() { }
}
