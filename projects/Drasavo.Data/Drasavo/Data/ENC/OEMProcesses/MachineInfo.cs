/*
 * Gathers values that identify this Windows machine: WMI queries return the MAC address of the
 * first IP-enabled adapter and the serial numbers of non-USB disk drives, and the registry
 * supplies MachineGuid. MachineGUID returns Impersonate when that is set; otherwise it reads the
 * registry through the 64-bit view, falls back to the 32-bit view, and appends IMONumber.
 * Impersonate and IMONumber are static, so setting either one changes what every later MachineGUID
 * read returns. That includes the decryption key that S63ProtectionScheme builds from it.
 */
using System;
using System.Collections.Generic;
using System.Management;
using Microsoft.Win32;
using Drasavo.Data.General;
using Drasavo.Data.S57;

namespace Drasavo.Data.ENC.OEMProcesses
{
    public static class MachineInfo
    {
        /// <summary>
        /// Get runs the WQL text at once and returns the results; the searcher itself is not kept.
        /// </summary>
        private static ManagementObjectCollection GetManagementObjectCollection(string strQuery)
        {
            ManagementObjectSearcher objMOS = new ManagementObjectSearcher(strQuery);
            ManagementObjectCollection objMOC = objMOS.Get();
            return objMOC;
        }
        /// <summary>
        /// Returns the MACAddress of the first adapter WMI yields, or an empty string when no
        /// IP-enabled adapter exists; a null property casts to null.
        /// </summary>
        public static String QueryMacAddress()
        {
            String macAddress = string.Empty; 
            ManagementObjectCollection objMOC =
                GetManagementObjectCollection("SELECT * " +
                          "FROM Win32_NetworkAdapterConfiguration " +
                          "WHERE IPEnabled = True");

            foreach (ManagementObject objNetworkAdapterConfiguration in objMOC)
            {
                macAddress = (String)objNetworkAdapterConfiguration["MACAddress"];
                // Only the first match is wanted, so the loop stops after one adapter.
                break;
            }
            return macAddress;
        }

        /// <summary>
        /// Returns the SerialNumber of each non-USB drive, and entries may be null; on any
        /// exception the serials gathered so far are returned, possibly none.
        /// </summary>
        private static List<String> QueryDiskSerialnumbers()
        {
            List<string> serialnums = new List<string>();
            try
            {
                ManagementObjectCollection objMOC =
                    GetManagementObjectCollection("SELECT * " +
                          "FROM Win32_DiskDrive " +
                          "WHERE InterfaceType!='USB'");

                string serialnum;
                foreach (ManagementObject objMO in objMOC)
                {
                    serialnum = (String)objMO["SerialNumber"];
                    serialnums.Add(serialnum);
                    objMO.Dispose();
                }
                objMOC.Dispose();

            }
            catch (Exception ex)
            {
                ExceptionHandler eh = new ExceptionHandler(ex, "QueryDiskSerialnumbers ERROR");
            }

            return serialnums;
        }

        /// <summary>
        /// Resolution order is Impersonate, then the 64-bit registry view, then the 32-bit view;
        /// the IMONumber suffix is added only in the registry case.
        /// </summary>
        public static String MachineGUID
        {
            get
            {                
                string MachineGuid = string.Empty;

                // A non-empty Impersonate skips the registry entirely.
                if (!String.IsNullOrEmpty(Impersonate))
                {
                    return Impersonate;
                }

                //get 64 bit key
                RegistryKey keyBase64 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                if (keyBase64 != null)
                {
                    RegistryKey keySub64 = keyBase64.OpenSubKey(@"SOFTWARE\Microsoft\Cryptography");

                    // The value is checked for null before ToString, so a missing MachineGuid
                    // value leaves the result empty rather than throwing.
                    if (keySub64 != null && keySub64.GetValue("MachineGuid") != null)
                    {
                        MachineGuid = keySub64.GetValue("MachineGuid").ToString();
                    }
                }

                //If we didn't find the MachineGuid in the 64 bit registry, search the 32 bit version next
                if (string.IsNullOrEmpty(MachineGuid))
                {
                    //get 32 bit key
                    RegistryKey keyBase32 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                    // Reached only when the 64-bit view gave nothing, so a value found there is
                    // never overwritten.
                    if (keyBase32 != null)
                    {
                        RegistryKey keySub32 = keyBase32.OpenSubKey(@"SOFTWARE\Microsoft\Cryptography");

                        if (keySub32 != null && keySub32.GetValue("MachineGuid") != null)
                        {
                            MachineGuid = keySub32.GetValue("MachineGuid").ToString();
                        }
                    }
                }
                if (!String.IsNullOrEmpty(Impersonate))
                {
                    return Impersonate;
                }

                // For example, a 36-character GUID plus IMONumber "1234567" gives a 43-character
                // key, which DecryptS63Bytes splits back into the GUID and a suffix; if neither
                // view has the value, only IMONumber is returned.
                return MachineGuid + IMONumber;

            }
            // Setting MachineGUID stores into Impersonate and so overrides the registry; setting
            // null or empty restores the lookup.
            set 
            {
                Impersonate = value;
            }
        }        

        /// <summary>
        /// Override returned as is by MachineGUID, with no IMONumber appended.
        /// </summary>
        public static string Impersonate { get; set; }

        /// <summary>
        /// Suffix appended to the registry GUID; it defaults to empty, so by default the bare GUID
        /// is returned.
        /// </summary>
        public static string IMONumber { get; set; } = string.Empty;        
    }
}
