/*
 * Enables the time-zone privilege on the current process token through Win32 calls, and keeps
 * three lazily filled static caches: the machine's time zone id, the zone list from
 * Drasavo.Timezone.TimeZoneInfo, and the working zone. WorkingTimeZone reads both other caches and
 * keeps the first list entry whose Id equals CurrentTimeZoneID. The local id comes from
 * System.TimeZoneInfo, so it only matches when the two sources use the same id strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using TimeZoneInfo = Drasavo.Timezone.TimeZoneInfo;


namespace Drasavo.Data.Utils
{
    public class TimeZoneHelper
    {

        /// <summary>
        /// Attribute value placed in TokPriv1Luid.Attr to switch the privilege on.
        /// </summary>
        internal const int SE_PRIVILEGE_ENABLED = 0x00000002;
        /// <summary>
        /// Access rights ORed together when opening the token, so it can be both read and adjusted.
        /// </summary>
        internal const int TOKEN_QUERY = 0x00000008;
        internal const int TOKEN_ADJUST_PRIVILEGES = 0x00000020;
        internal const string SE_TIME_ZONE_NAMETEXT = "SeTimeZonePrivilege";

        /// <summary>
        /// The sequential, one-byte-packed layout gives 4 + 8 + 4 bytes. This matches a Win32
        /// TOKEN_PRIVILEGES holding exactly one LUID and attribute pair.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct TokPriv1Luid
        {
            public int Count;
            public long Luid;
            public int Attr;
        }
        [DllImport("kernel32.dll", ExactSpelling = true)]
        internal static extern IntPtr GetCurrentProcess();
        [DllImport("advapi32.dll", ExactSpelling = true, SetLastError = true)]
        internal static extern bool OpenProcessToken(IntPtr h, int acc, ref IntPtr
        phtok);
        [DllImport("advapi32.dll", SetLastError = true)]
        internal static extern bool LookupPrivilegeValue(string host, string name,
        ref long pluid);
        [DllImport("advapi32.dll", ExactSpelling = true, SetLastError = true)]
        internal static extern bool AdjustTokenPrivileges(IntPtr htok, bool disall,
        ref TokPriv1Luid newst, int len, IntPtr prev, IntPtr relen);
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern Int32 SetSystemTime(ref SYSTEMTIME st);

        /// <summary>
        /// CSD-343 
        /// for non-elevated environment
        /// </summary>
        public bool SetPriv()
        {
            try
            {
                // GetCurrentProcess returns a pseudo-handle for this process.
                IntPtr hproc = GetCurrentProcess();
                IntPtr htok = IntPtr.Zero;
                TokPriv1Luid tp;
                OpenProcessToken(hproc, TOKEN_ADJUST_PRIVILEGES | TOKEN_QUERY, ref htok);
                tp.Count = 1;
                tp.Luid = 0;
                tp.Attr = SE_PRIVILEGE_ENABLED;
                // A null host looks up the privilege's LUID on the local system and writes it into
                // tp.Luid.
                LookupPrivilegeValue(null, SE_TIME_ZONE_NAMETEXT, ref tp.Luid);
                // The result of AdjustTokenPrivileges is returned as is. A length of 0 and null
                // pointers mean the previous privilege state is not captured.
                return AdjustTokenPrivileges(htok, false, ref tp, 0, IntPtr.Zero, IntPtr.Zero);
            }
            catch (System.Exception)
            {
                throw;
            }

        }
        /// <summary>
        /// The fields follow the Win32 SYSTEMTIME order, each a 16-bit value, because SetSystemTime
        /// reads the struct by position.
        /// </summary>
        public struct SYSTEMTIME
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

        private static string currentTimezoneID;

        /// <summary>
        /// CSD-277
        /// Name refer to current machine's timezone
        /// </summary>
        public static string CurrentTimeZoneID
        {
            get
            {
                // Both null and empty count as unset, so setting the property to either makes the
                // next read take the local machine id again.
                if (string.IsNullOrEmpty(currentTimezoneID))
                {

                    currentTimezoneID = System.TimeZoneInfo.Local.Id;
                }
                return currentTimezoneID;
            }
            set
            {
                currentTimezoneID = value;
            }
        }

        /// <summary>
        /// Filled once on first read, and the same list instance is handed to every caller
        /// afterwards.
        /// </summary>
        private static List<TimeZoneInfo> timeZoneList; 
        
        /// <summary>
        /// CSD-283
        /// </summary>
        public static List<TimeZoneInfo> TimeZoneList
        {
            get
            {
                if (timeZoneList == null)
                {

                    timeZoneList = TimeZoneInfo.GetTimeZones().ToList();
                }
                return timeZoneList;
            }


        }

        private static TimeZoneInfo workingTimeZone; 

        /// <summary>
        /// CSD-284
        /// </summary>
        public static TimeZoneInfo WorkingTimeZone
        {
            get
            {
                if (workingTimeZone == null)
                {
                    // Linear scan where the first matching entry wins. String == is an ordinal,
                    // case-sensitive comparison.
                    for (int i = 0; i < TimeZoneList.Count; i++)
                    {
                        var item = TimeZoneList[i];
                        if (item.Id == CurrentTimeZoneID)
                        {
                            workingTimeZone = item;
                            break;
                        }
                    }

                }
                // If no entry matches, this returns null and the scan runs again on the next read.
                // Changing CurrentTimeZoneID does not clear a zone already found.
                return workingTimeZone;
            }
            set
            {
                // Overrides the cached zone without touching CurrentTimeZoneID.
                workingTimeZone = value;
            }
        }




    }
}
