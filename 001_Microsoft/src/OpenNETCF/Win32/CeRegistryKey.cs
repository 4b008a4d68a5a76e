/*
 * Enumerates registry root keys and registry value kinds.
 */
using System;

namespace OpenNETCF.Win32
{
	/// <summary>
	/// Each value equals the predefined Win32 HKEY handle, for example HKEY_LOCAL_MACHINE is
	/// 0x80000002.
	/// </summary>
	internal enum RootKeys : uint
	{
		ClassesRoot = 0x80000000,
		CurrentUser = 0x80000001,
		LocalMachine = 0x80000002,
		Users = 0x80000003
	}

	public enum RegistryValueKind
	{
		Unknown = 0, 
		String = 1, 
		ExpandString = 2, 
		Binary = 3, 
		DWord = 4, 
		MultiString = 7
	}
}
