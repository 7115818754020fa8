/*
 * Static wrappers over functions exported by NVMeLib.dll that return the NVMe device count, SMART
 * text and serial numbers, and that disable or re-enable devices. String results are copied from
 * native ANSI memory and then freed on the managed side.
 */
using System;
using System.Runtime.InteropServices;

namespace ThinAgentService
{
    public class NVMEInfo
    {
        
        // To get NVMeNum
        [DllImport("NVMeLib.dll", EntryPoint = "getNVMeNum")]
        static private extern byte Lib_getNVMeNum();

        //CALLBACK_FUNC_SMARTSTR
        [DllImport("NVMeLib.dll", EntryPoint = "getSmartStr")]
        static private extern IntPtr Lib_getSmartStr(byte NVMeNumIndex);

        //GetSerialNumber
        [DllImport("NVMeLib.dll", EntryPoint = "getSerialNumber")]
        static private extern IntPtr Lib_getSerialNumber(byte PhysicalDiskIndex);

        //disableDevice
        [DllImport("NVMeLib.dll", EntryPoint = "disableDevice")]
        static private extern byte Lib_disableDevice(byte PhysicalDiskIndex);

        //enableALL
        [DllImport("NVMeLib.dll", EntryPoint = "enableALL")]
        static private extern byte Lib_enableALL();

        /// <summary>构造函数</summary>
        public NVMEInfo()
        {
        }

        /// <summary>
        /// Passes the native byte result through unchanged, widened to int.
        /// </summary>
        public static int RemoveDev(byte PhysicalDiskIndex)
        {
            byte ret = Lib_disableDevice(PhysicalDiskIndex);
            return ret;
        }

        public static byte Reload()
        {            
            return Lib_enableALL();
        }


        /// <summary>
        /// The native buffer is freed with FreeHGlobal right after copying, so the library must
        /// allocate it in a way FreeHGlobal can release. The method returns true whatever the
        /// result, and a zero pointer yields a null string.
        /// </summary>
        public static bool getSmartStr(byte NVMeNumIndex, out string strSmart)
        {
            String strRt;

            IntPtr result = Lib_getSmartStr(NVMeNumIndex);
            strRt = Marshal.PtrToStringAnsi(result);
            Marshal.FreeHGlobal(result);

            strSmart = strRt;
            return true;
        }

        /// <summary>
        /// Uses the same copy-then-free handling as getSmartStr, keyed by physical disk index.
        /// </summary>
        public static bool getSerialNumber(byte PhysicalDiskIndex, out string strSerialNumber)
        {
            String strRt;

            IntPtr result = Lib_getSerialNumber(PhysicalDiskIndex);
            strRt = Marshal.PtrToStringAnsi(result);
            Marshal.FreeHGlobal(result);

            strSerialNumber = strRt;
            return true;
        }

        public static byte getDevNum()
        {
            return Lib_getNVMeNum();
        }
    }
}
