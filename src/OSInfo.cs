using System;
using System.Management;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.ServiceProcess;

namespace ThinAgentService
{
    internal class OSInfo
    {
        #region Get Operation System Info
        [StructLayout(LayoutKind.Sequential)]
        private struct OSVERSIONINFOEX
        {
            public int dwOSVersionInfoSize;
            public int dwMajorVersion;
            public int dwMinorVersion;
            public int dwBuildNumber;
            public int dwPlatformId;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szCSDVersion;
            public short wServicePackMajor;
            public short wServicePackMinor;
            public short wSuiteMask;
            public byte wProductType;
            public byte wReserved;
        }

        [DllImport("kernel32.dll")]
        private static extern bool GetVersionEx(ref OSVERSIONINFOEX osVersionInfo);

        /// <summary>
        /// Get Operation System Name
        /// </summary>
        static public string Name
        {
            get
            {
                //if already known return it
                if (s_Name != null)
                    return s_Name;

                //inisial result
                string result = "unknown";

                //get value
                string productName = HKLM_GetString(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "ProductName");
                string servicePack = HKLM_GetString(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "CSDVersion");

                //if not equal blank
                if (productName != "")
                {
                    //set result
                    result = (productName.StartsWith("Microsoft") ? "" : "Microsoft ") + productName + ((servicePack != "") ? (" " + servicePack) : "");
                }

                //set OS Name
                s_Name = result;

                //return result
                return result;
            }
        }
        /// <summary>
        /// Get Register value
        /// </summary>
        /// <param name="path"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        static private string HKLM_GetString(string path, string key)
        {
            try
            {
                //open path, closed again on return
                using (RegistryKey rk = Registry.LocalMachine.OpenSubKey(path))
                {
                    //if not found
                    if (rk == null)
                        return "";

                    //return register value
                    return (string)rk.GetValue(key, "");
                }
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Get Operation System Version
        /// </summary>
        static public string OsVer
        {
            get
            {
                //inisial result
                string osVer = String.Empty;

                //inisial param
                OSVERSIONINFOEX osVersionInfo = new OSVERSIONINFOEX();

                //get structs size
                osVersionInfo.dwOSVersionInfoSize = Marshal.SizeOf(typeof(OSVERSIONINFOEX));

                //get the windows version
                if (GetVersionEx(ref osVersionInfo))
                {
                    //convert version to string
                    osVer = osVersionInfo.dwMajorVersion.ToString() + "."
                            + osVersionInfo.dwMinorVersion.ToString() + "."
                            + osVersionInfo.dwBuildNumber.ToString();
                }

                //return version
                return osVer;
            }
        }
        /// <summary>
        /// Get OS Bulid Version
        /// </summary>
        static public int BuildVersion
        {
            get
            {
                //return OS bulid
                return Environment.OSVersion.Version.Build;
            }
        }
        /// <summary>
        /// Get OS Version String
        /// </summary>
        static public string VersionString
        {
            get
            {
                //Get OS version
                return Environment.OSVersion.Version.ToString();
            }
        }
        /// <summary>
        /// Get OS Version
        /// </summary>
        static public Version Version
        {
            get
            {
                //Get OS Version
                return Environment.OSVersion.Version;
            }
        }
        /// <summary>
        /// Get OS major Version
        /// </summary>
        static public int MajorVersion
        {
            get
            {
                //Get OS Version
                return Environment.OSVersion.Version.Major;
            }
        }
        /// <summary>
        /// Get OS monir Version
        /// </summary>
        static public int MinorVersion
        {
            get
            {
                //Get OS Version
                return Environment.OSVersion.Version.Minor;
            }
        }
        /// <summary>
        /// Get OS revision number
        /// </summary>
        static public int RevisionVersion
        {
            get
            {
                //Get OS Version
                return Environment.OSVersion.Version.Revision;
            }
        }
        #endregion        

        static private string s_Name = null;
    } // class OSInfo

}
