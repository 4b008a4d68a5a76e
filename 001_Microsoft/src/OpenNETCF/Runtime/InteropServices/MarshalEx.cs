/*
 * Static wrappers over System.Runtime.InteropServices.Marshal that allocate and free native memory
 * and read or write it at a byte offset from a base pointer. Memory from AllocHGlobal belongs to
 * the caller, who must release it with FreeHGlobal.
 */
using System;
using System.Runtime.InteropServices;

namespace OpenNETCF.Runtime.InteropServices
{
    /// <summary>
    /// Reads and writes unmanaged memory at byte offsets, over Marshal.
    /// </summary>
    public sealed class MarshalEx
    {
        public static IntPtr AllocHGlobal(int cb)
        {
            return Marshal.AllocHGlobal(cb);
        }

        public static void FreeHGlobal(IntPtr hglobal)
        {
            Marshal.FreeHGlobal(hglobal);
        }

        public static int ReadInt32(IntPtr ptr, int ofs)
        {
            return Marshal.ReadInt32(ptr, ofs);
        }

        public static void WriteInt32(IntPtr ptr, int ofs, int val)
        {
            Marshal.WriteInt32(ptr, ofs, val);
        }

        public static IntPtr ReadIntPtr(IntPtr ptr, int ofs)
        {
            return Marshal.ReadIntPtr(ptr, ofs);
        }

        public static void WriteIntPtr(IntPtr ptr, int ofs, IntPtr val)
        {
            Marshal.WriteIntPtr(ptr, ofs, val);
        }

        public static byte[] ReadByteArray(IntPtr ptr, int ofs, int length)
        {
            byte[] data = new byte[length];
            // The offset is added to the pointer's 64-bit value because Marshal.Copy takes no
            // offset on the unmanaged side; base 0x1000 with ofs 16 copies from 0x1010.
            Marshal.Copy(new IntPtr(ptr.ToInt64() + ofs), data, 0, length);
            return data;
        }

        public static void WriteByteArray(IntPtr ptr, int ofs, byte[] val)
        {
            Marshal.Copy(val, 0, new IntPtr(ptr.ToInt64() + ofs), val.Length);
        }
    }
}
