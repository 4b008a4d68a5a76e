namespace OpenNETCF.Win32
{
    /// <summary>
    /// Represents a key in the registry. Off the device it is the Win32 registry through
    /// Microsoft.Win32, which Mono keeps in files.
    /// </summary>
    public sealed class RegistryKey
    {
        private Microsoft.Win32.RegistryKey m_key;

        internal RegistryKey(uint hKey, string name, bool writable, bool isRoot)
        {
            switch ((RootKeys)hKey)
            {
                case RootKeys.ClassesRoot: m_key = Microsoft.Win32.Registry.ClassesRoot; break;
                case RootKeys.CurrentUser: m_key = Microsoft.Win32.Registry.CurrentUser; break;
                case RootKeys.LocalMachine: m_key = Microsoft.Win32.Registry.LocalMachine; break;
                case RootKeys.Users: m_key = Microsoft.Win32.Registry.Users; break;
            }
        }

        private RegistryKey(Microsoft.Win32.RegistryKey key)
        {
            m_key = key;
        }

        /// <summary>
        /// Creates a new subkey or opens an existing one for writing.
        /// </summary>
        public RegistryKey CreateSubKey(string subkey)
        {
            return new RegistryKey(m_key.CreateSubKey(subkey));
        }

        /// <summary>
        /// Opens a subkey read-only; null when it does not exist.
        /// </summary>
        public RegistryKey OpenSubKey(string name)
        {
            Microsoft.Win32.RegistryKey key = m_key.OpenSubKey(name);
            return key == null ? null : new RegistryKey(key);
        }

        public object GetValue(string name)
        {
            return m_key.GetValue(name);
        }

        public object GetValue(string name, object defaultValue)
        {
            return m_key.GetValue(name, defaultValue);
        }

        public void SetValue(string name, object value)
        {
            m_key.SetValue(name, value);
        }

        public void Close()
        {
            m_key.Close();
        }
    }
}
