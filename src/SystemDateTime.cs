/*
 * Win32 declarations for setting the clock and adjusting process token privileges, with structs
 * laid out to match the native types. InstallUpdates fills a SystemTime and passes it to
 * SetLocalTime.
 */
using System;
using System.Runtime.InteropServices;


namespace SolvoRix
{
    class SystemDateTime
    {
        /// <summary>
        /// Takes local time. A nonzero return means success, and SetLastError lets
        /// Marshal.GetLastWin32Error report the reason for a failure.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern int SetLocalTime(ref SystemTime lpSystemTime);
        /// <summary>
        /// Takes the time as UTC instead of local time.
        /// </summary>
        [DllImport("Kernel32.DLL")]
        public static extern bool SetSystemTime(ref SystemTime systime);
        /// <summary>
        /// Field order and 16-bit widths follow SYSTEMTIME. wDayOfWeek is ignored when setting the
        /// time.
        /// </summary>
        public struct SystemTime
        {
            public short wYear;
            public short wMonth;
            public short wDayOfWeek;
            public short wDay;
            public short wHour;
            public short wMinute;
            public short wSecond;
            public short wMilliseconds;
        }


        [DllImport("advapi32.dll", CharSet = CharSet.Auto)]
        public static extern bool OpenProcessToken(IntPtr ProcessHandle, Int32 DesiredAccess, ref IntPtr TokenHandle);
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr GetCurrentProcess();
        [DllImport("advapi32.dll", CharSet = CharSet.Auto)]
        public static extern bool LookupPrivilegeValue(string lpSystemName, string lpName, [MarshalAs(UnmanagedType.Struct)] ref LUID lpLuid);
        [DllImport("advapi32.dll", CharSet = CharSet.Auto)]
        public static extern bool AdjustTokenPrivileges(IntPtr TokenHandle, Int32 DisableAllPrivileges, [MarshalAs(UnmanagedType.Struct)] ref TOKEN_PRIVILEGES NewState, Int32 BufferLength, [MarshalAs(UnmanagedType.Struct)] ref TOKEN_PRIVILEGES PreviousState, ref Int32 ReturnLength);

        private const Int32 ANYSIZE_ARRAY = 1;
        /// <summary>
        /// A 64-bit locally unique identifier, split into low and high 32-bit halves.
        /// </summary>
        public struct LUID
        {
            public Int32 LowPart;
            public Int32 HighPart;
        }

        public struct LUID_AND_ATTRIBUTES
        {
            public LUID Luid;
            public Int32 Attributes;
        }

        public struct TOKEN_PRIVILEGES
        {
            public Int32 PrivilegeCount;
            /// <summary>
            /// SizeConst ANYSIZE_ARRAY marshals a single inline entry, so this struct carries
            /// exactly one privilege.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = ANYSIZE_ARRAY)]
            public LUID_AND_ATTRIBUTES[] Privileges;
        }
    }


}
