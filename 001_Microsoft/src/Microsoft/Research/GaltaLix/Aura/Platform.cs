namespace Microsoft.Research.GaltaLix.Aura {
    /// <summary>
    /// Specifies the platform on which the application is currently executing.
    /// </summary>
    public enum Platform {
        /// <summary>
        /// Pocket PC
        /// </summary>
        PocketPC=0,
        /// <summary>
        /// Windows CE
        /// </summary>
        WindowsCE=1,
        /// <summary>
        /// Windows Mobile 5.0 SmartPhone
        /// </summary>
        Smartphone=2,
        /// <summary>
        /// Windows NT
        /// </summary>
        Win32NT=3,
        /// <summary>
        /// Win32s
        /// </summary>
        Win32S=4,
        /// <summary>
        /// Windows 95/98/Me
        /// </summary>
        Win32Windows=5,
        /// <summary>
        /// Unknown
        /// </summary>
        Unknown=6
    }
}
