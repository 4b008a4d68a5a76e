namespace OpenNETCF.Win32
{
    /// <summary>
    /// Provides access to the registry
    /// </summary>
    public sealed class Registry
    {
        /// <summary>
        /// Represents the HKEY_LOCAL_MACHINE Win32 registry key
        /// </summary>
        public static readonly RegistryKey LocalMachine = new RegistryKey(0x80000002u, "HKEY_LOCAL_MACHINE", true, true);
        /// <summary>
        /// Represents the HKEY_CURRENT_USER Win32 registry key
        /// </summary>
        public static readonly RegistryKey CurrentUser = new RegistryKey(0x80000001u, "HKEY_CURRENT_USER", true, true);
        /// <summary>
        /// Represents the HKEY_CLASSES_ROOT Win32 registry key
        /// </summary>
        public static readonly RegistryKey ClassesRoot = new RegistryKey(0x80000000u, "HKEY_CLASSES_ROOT", true, true);
        /// <summary>
        /// Represents the HKEY_USERS Win32 registry key
        /// </summary>
        public static readonly RegistryKey Users = new RegistryKey(0x80000003u, "HKEY_USERS", true, true);
    }
}
