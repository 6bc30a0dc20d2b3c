/*
 * Sequential, 8-byte-packed struct holding two ints, a native pointer and another int, in that
 * order.
 */
using System;
using System.Runtime.InteropServices;

namespace Steamworks
{
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct CallbackMsg_t
    {
        public int m_hSteamUser;
        public int m_iCallback;
        public IntPtr m_pubParam;
        public int m_cubParam;
    }
}
