/*
 * Collects drive and CPU health readings in three ways: it launches command-line disk tools as
 * child processes and scrapes labelled lines from their standard output, calls a native NVMe
 * library, and samples a Windows performance counter. The entry point hosts all of it as a Windows
 * service. IntelRSTCli and Smartctl each own one Process, configured once in the constructor.
 * Every query method overwrites its Arguments, starts it, reads standard output until the wanted
 * label, then closes the stream and the process, so queries on one instance must run one at a
 * time. Values come back as strings, with "N/A" or an empty string when nothing matched, and
 * CPUUtilization must be constructed before sampling and closed last.
 */
using System;
using System.IO;
using System.Linq;
using System.Timers;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Net.NetworkInformation;
using System.ServiceProcess;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.InteropServices;
using System.Management;

namespace ThinAgentService
{
    /// <summary>
    /// Runs the RAID command-line tool once per query: getVolume lists volumes, getDisk gives the
    /// member disk IDs of one volume by name, and getDiskState and getDiskSN read one disk by such
    /// an ID.
    /// </summary>
    class IntelRSTCli
    {
        /// <summary>
        /// Shared by every query; its StartInfo keeps the executable and redirection settings
        /// between runs, and only Arguments changes per call.
        /// </summary>
        Process process;
        /// <summary>
        /// UseShellExecute must be off for StandardOutput to be readable; input and error are
        /// redirected as well but never read here.
        /// </summary>
        public IntelRSTCli(string exePath)
        {
            process = new Process();
            process.StartInfo.FileName = exePath;
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.RedirectStandardInput = true;
            process.StartInfo.RedirectStandardError = true;
        }
        /// <summary>
        /// Returns one IntelRSTeInfo per volume block, and a block counts only once its "Cache
        /// Policy:" line is reached, so the name, disk count, state and RAID level lines must come
        /// before it.
        /// </summary>
        public List<IntelRSTeInfo> getVolume()
        {
            String volume_information = "VOLUME INFORMATION";
            String volume_name = "Name: ";
            String volume_num_disks = "Num Disks: ";
            String volume_state = "State: ";
            String volume_raid_level = "Raid Level: ";
            String volume_caches_policy = "Cache Policy:";
            String line = "";
            
            List<IntelRSTeInfo> volumeList = new List<IntelRSTeInfo>();

            // Each method sets its own Arguments before Start because the string left by the
            // previous call would otherwise be reused.
            process.StartInfo.Arguments = "-I -v";
            process.Start();

            //* Read the output
            using (System.IO.StreamReader myOutput = process.StandardOutput)
            {
                // Any exception, such as short.Parse on a non-numeric count, ends parsing
                // silently, and the volumes finished so far are still returned.
                try
                {
                    while ((line = myOutput.ReadLine()) != null)
                    {
                        if (line.Contains(volume_information))
                        {
                            IntelRSTeInfo volume = new IntelRSTeInfo();
                            // The inner loop consumes lines from the same reader, so once a block
                            // is added the outer loop resumes scanning for the next "VOLUME
                            // INFORMATION" header.
                            while ((line = myOutput.ReadLine()) != null)
                            {
                                // Matching uses Contains and Replace, so the label may sit
                                // anywhere in the line and every copy of it is removed; for
                                // example "  Name: Vol0" yields "Vol0".
                                if (line.Contains(volume_name))
                                {
                                    volume.setVolumeName(line.Replace(volume_name, "").Trim());
                                }
                                else if (line.Contains(volume_num_disks))
                                {
                                    // "Num Disks: 2" becomes "2" and then the short 2; text that
                                    // is not a number in short range throws and ends parsing.
                                    volume.setHddNum(short.Parse(line.Replace(volume_num_disks, "").Trim()));
                                }
                                else if (line.Contains(volume_state))
                                {
                                    volume.setStatus(line.Replace(volume_state, "").Trim());
                                }
                                else if (line.Contains(volume_raid_level))
                                {
                                    volume.setRaidLv(short.Parse(line.Replace(volume_raid_level, "").Trim()));
                                }
                                else if (line.Contains(volume_caches_policy))
                                {
                                    // A fresh IntelRSTeInfo is created for each header above, so
                                    // each stored entry is a separate object.
                                    volumeList.Add(volume);
                                    break;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {

                }
                // Closing the reader and then the process releases the pipe and handle, so the
                // same Process can be started again by the next query.
                myOutput.Close();
            }
            process.Close();
            return volumeList;
        }
        public List<String> getDisk(String name)
        {
            String disks_in_volume = "DISKS IN VOLUME";
            String volume_id = "ID: ";
            String line = "";

            List<String> diskList = new List<string>();

            // name is appended unquoted to "-I -v ", so "Vol0" gives the arguments "-I -v Vol0".
            process.StartInfo.Arguments = "-I -v " + name;
            process.Start();

            //* Read the output
            using (System.IO.StreamReader myOutput = process.StandardOutput)
            {
                try
                {
                    while ((line = myOutput.ReadLine()) != null)
                    {
                        // Every "ID: " line after the "DISKS IN VOLUME" header is collected, up to
                        // the end of output; for example "ID: 0-1-0-0" adds "0-1-0-0".
                        if (line.Contains(disks_in_volume))
                        {
                            while ((line = myOutput.ReadLine()) != null)
                            {
                                if (line.Contains(volume_id))
                                {
                                    diskList.Add(line.Replace(volume_id, "").Trim());
                                }
                            }
                            // The inner loop has already read to the end of the output, so this
                            // break only leaves the outer loop.
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {

                }
                myOutput.Close();
            }
            process.Close();
            return diskList;
        }
        /// <summary>
        /// Returns the first "State: " value after the "DISK INFORMATION" header, or an empty
        /// string when either is missing or an exception occurs.
        /// </summary>
        public string getDiskState(String id)
        {
            String disk_information = "DISK INFORMATION";
            String disk_state = "State: ";
            String line = "";
            String result = "";

            // id can be an ID returned by getDisk; "0-1-0-0" gives the arguments "-I -d 0-1-0-0".
            process.StartInfo.Arguments = "-I -d " + id;
            process.Start();

            //* Read the output
            using (System.IO.StreamReader myOutput = process.StandardOutput)
            {
                try
                {
                    while ((line = myOutput.ReadLine()) != null)
                    {
                        if (line.Contains(disk_information))
                        {
                            while ((line = myOutput.ReadLine()) != null)
                            {
                                if (line.Contains(disk_state))
                                {
                                    result = line.Replace(disk_state, "").Trim();
                                    // Stopping at the first match keeps any later "State: " line
                                    // from overwriting the result.
                                    break;
                                }
                            }
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {

                }
                myOutput.Close();
            }
            process.Close();
            return result;
        }
        /// <summary>
        /// Same scan as getDiskState, but for the "Serial Number: " line, returning an empty string
        /// when none is found.
        /// </summary>
        public string getDiskSN(String id)
        {
            String disk_information = "DISK INFORMATION";
            String disk_sn = "Serial Number: ";
            String line = "";
            String result = "";

            process.StartInfo.Arguments = "-I -d " + id;
            process.Start();

            //* Read the output
            using (System.IO.StreamReader myOutput = process.StandardOutput)
            {
                try
                {
                    while ((line = myOutput.ReadLine()) != null)
                    {
                        if (line.Contains(disk_information))
                        {
                            while ((line = myOutput.ReadLine()) != null)
                            {
                                if (line.Contains(disk_sn))
                                {
                                    // The label is removed first and then any remaining colons, so
                                    // "Serial Number: AB:12" yields "AB12".
                                    result = line.Replace(disk_sn, "").Replace(":","").Trim();
                                    break;
                                }
                            }
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {

                }
                myOutput.Close();
            }
            process.Close();
            return result;
        }
    }
    /// <summary>
    /// Runs smartctl once per query, addressing a disk as /dev/pd, /dev/nvme or /dev/csmi followed
    /// by an index, and scans the output for one label.
    /// </summary>
    class Smartctl
    {
        Process process;
        public Smartctl(string exePath)
        {
            process = new Process();
            process.StartInfo.FileName = exePath;
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.RedirectStandardInput = true;
            process.StartInfo.RedirectStandardError = true;
        }
        /// <summary>
        /// Index 2 gives "-i /dev/pd2"; the first "Serial Number:" value is returned, or "N/A" when
        /// none appears.
        /// </summary>
        public string getSN(int index)
        {
            String result = "N/A";
            String sn = "Serial Number:";
            process.StartInfo.Arguments = "-i /dev/pd" + index;
            process.Start();
			string line = "";
			//* Read the output
			using (System.IO.StreamReader myOutput = process.StandardOutput)
            {
                while ((line = myOutput.ReadLine()) != null)
                {
                    if (line.Contains(sn))
                    {
                        result = line.Replace(sn, "").Trim();
                        break;
                    }
                }
                myOutput.Close();
            }
			process.Close();
			return result;
        }
        /// <summary>
        /// Returns "OK", "PredictiveFailureAnalysis", "Fail" or "N/A" from the health check of one
        /// drive.
        /// </summary>
        public string getStatus(int index, int type)
        {
            String testResult = "test result: ";
            String overallHealth = "SMART overall-health";
            process.StartInfo.Arguments = "-H /dev/pd" + index;
            // Only type 2 selects /dev/nvme; every other value keeps /dev/pd.
            if(type==2){
                process.StartInfo.Arguments = "-H /dev/nvme" + index;
            }
            process.Start();

            String output;
            int message_length = testResult.Length;
            String result = "N/A";
            bool errorCheck = false;

            //* Read the output
            using (System.IO.StreamReader myOutput = process.StandardOutput)
            {
                // The whole output is read at once because the result text runs from a label to
                // the end of the output rather than to the end of one line.
                output = myOutput.ReadToEnd();

                // If no "SMART overall-health" line appears, the answer is "N/A" whatever else was
                // found.
                int indexSearch = output.LastIndexOf(overallHealth);
                if (indexSearch != -1)
                {
                    //to know if smart is enabled
                    errorCheck = true;
                }
                indexSearch = output.LastIndexOf(testResult);
                if (indexSearch != -1)
                {
                    
                    // Everything after the last "test result: " is kept with line breaks removed,
                    // so "test result: PASSED\r\n" gives "PASSED", while trailing text as in
                    // "PASSED\r\nNote\r\n" gives "PASSEDNote".
                    result = output.Substring(indexSearch + message_length, output.Length - (indexSearch + message_length)).Replace("\r\n", "");
                    result = result.Replace("\r", "");
                }
                myOutput.Close();
            }
			process.Close();
			// With the health line present, the order is: an exact "PASSED" or "OK" maps to "OK",
			// text containing "PASSED" maps to "PredictiveFailureAnalysis", a missing result maps
			// to "N/A", and anything else maps to "Fail".
			if (errorCheck)
			{
				if (result.Equals("PASSED") || result.Equals("OK"))
				{
					return "OK";
				}
                else if (result.Contains("PASSED"))
                {
                    // The "PASSEDNote" case from above ends here because it contains "PASSED" but
                    // does not equal it.
                    return "PredictiveFailureAnalysis";
                }
                else if (result.Equals("N/A"))
                {
                    // Reached when the health line exists but no "test result: " label appears
                    // anywhere in the output.
                    return "N/A";
                }
                return "Fail";
			}
			else
			{
				return "N/A";
			}
        }
        /// <summary>
        /// Returns the firmware version only when a "SMART support is:" line containing "Enabled"
        /// is seen; otherwise it returns "N/A".
        /// </summary>
        public string getFW(int index)
        {
            bool status = false;
            String result = "N/A";
            String smartSupport = "SMART support is:";
            String check_status = "Enabled";
            String fw = "Firmware Version:";
            process.StartInfo.Arguments = "-i /dev/pd" + index;
            process.Start();
            //* Read the output
            String line="";
            using (System.IO.StreamReader myOutput = process.StandardOutput)
            {
                while ((line = myOutput.ReadLine()) != null)
                {
                    if (line.Contains(fw))
                    {
                        result = line.Replace(fw, "").Trim();
                    }
                    // A support line without "Enabled" does not stop the scan, so a later support
                    // line can still set the status.
                    int indexSearch = line.LastIndexOf(smartSupport);
                    if (indexSearch != -1)
                    {
                        if (line.Substring(indexSearch).Contains(check_status))
                        {
                            status = true;
                            // The scan stops at the enabled line, so the firmware line has to come
                            // before it to be returned.
                            break;
                        }
                        //to know if smart is enabled
                    }
                }
                myOutput.Close();
            }
			process.Close();
			if (status)
			{
				return result;
			}
			else
			{
				return "N/A";
			}
        }
        /// <summary>
        /// Same enabled-line rule as getFW, applied to the "Rotation Rate:" line.
        /// </summary>
        public string getRPM(int index)
        {
            bool status = false;
            String result = "N/A";
            String smartSupport = "SMART support is:";
            String check_status = "Enabled";
            String rotationRate = "Rotation Rate:";
            process.StartInfo.Arguments = "-i /dev/pd" + index;
            process.Start();
            //* Read the output
            String line = "";
            using (System.IO.StreamReader myOutput = process.StandardOutput)
            {
                while ((line = myOutput.ReadLine()) != null)
                {
                    if (line.Contains(rotationRate))
                    {
                        result = line.Replace(rotationRate, "").Trim();
                        // "Rotation Rate: 7200 rpm" becomes "7200"; text without "rpm" is returned
                        // trimmed as it is.
                        result = result.Replace("rpm", "").Trim();
                    }
                    int indexSearch = line.LastIndexOf(smartSupport);
                    if (indexSearch != -1)
                    {
                        if (line.Substring(indexSearch).Contains(check_status))
                        {
                            status = true;
                            break;
                        }
                        //to know if smart is enabled
                    }
                }
                myOutput.Close();
            }
			process.Close();
			if (status)
			{
				return result;
			}
			else
			{
				return "N/A";
			}
        }
        /// <summary>
        /// Returns true when any output line contains "unknown usb bridge" in any letter case,
        /// since each line is lower-cased before the test.
        /// </summary>
        public bool isUSBType(int index)
        {
            String unknown = "unknown usb bridge";
            process.StartInfo.Arguments = "-i /dev/pd" + index;
            process.Start();
            //* Read the output
            bool status = false;
            String line = "";
            using (System.IO.StreamReader myOutput = process.StandardOutput)
            {
                while ((line = myOutput.ReadLine()) != null)
                {
                    if (line.ToLower().Contains(unknown))
                    {
                        status = true;
                        break;
                    }
                }
                myOutput.Close();
            }
			process.Close();

			return status;
        }
        /// <summary>
        /// Same as getFW but reads "Serial Number:"; the string index is appended unchanged, so "0"
        /// gives "-i /dev/csmi0".
        /// </summary>
        public string getRaidSN(string index)
        {
            bool status = false;
            String result = "N/A";
            String smartSupport = "SMART support is:";
            String check_status = "Enabled";
            String sn = "Serial Number:";
            process.StartInfo.Arguments = "-i /dev/csmi" + index;
            process.Start();
            //* Read the output
            String line = "";
            using (System.IO.StreamReader myOutput = process.StandardOutput)
            {
                while ((line = myOutput.ReadLine()) != null)
                {
                    if (line.Contains(sn))
                    {
                        result = line.Replace(sn, "").Trim();
                    }
                    int indexSearch = line.LastIndexOf(smartSupport);
                    if (indexSearch != -1)
                    {
                        if (line.Substring(indexSearch).Contains(check_status))
                        {
                            status = true;
                            break;
                        }
                        //to know if smart is enabled
                    }
                }
                myOutput.Close();
            }
            process.Close();
            if (status)
            {
                return result;
            }
            else
            {
                return "N/A";
            }
        }
        /// <summary>
        /// Same decision rules as getStatus, run with "-H" on a /dev/csmi device.
        /// </summary>
        public string getRaidStatus(string index)
        {
            String testResult = "test result: ";
            String overallHealth = "SMART overall-health";
            process.StartInfo.Arguments = "-H /dev/csmi" + index;
            process.Start();

            String output;
            int message_length = testResult.Length;
            String result = "N/A";
            bool errorCheck = false;

            //* Read the output
            using (System.IO.StreamReader myOutput = process.StandardOutput)
            {
                output = myOutput.ReadToEnd();

                int indexSearch = output.LastIndexOf(overallHealth);
                if (indexSearch != -1)
                {
                    //to know if smart is enabled
                    errorCheck = true;
                }
                indexSearch = output.LastIndexOf(testResult);
                if (indexSearch != -1)
                {

                    result = output.Substring(indexSearch + message_length, output.Length - (indexSearch + message_length)).Replace("\r\n", "");
                    result = result.Replace("\r", "");
                }
                myOutput.Close();
            }
            process.Close();
            if (errorCheck)
            {
                
                if (result.Equals("PASSED") || result.Equals("OK"))
                {
                    return "OK";
                }
                else if (result.Contains("PASSED"))
                {
                    return "PredictiveFailureAnalysis";
                }
                else if (result.Equals("N/A"))
                {
                    return "N/A";
                }
                return "Fail";
            }
            else
            {
                return "N/A";
            }
        }
        /// <summary>
        /// Same enabled-line rule as getFW, run on a /dev/csmi device.
        /// </summary>
        public string getRaidFW(string index)
        {
            bool status = false;
            String result = "N/A";
            String smartSupport = "SMART support is:";
            String check_status = "Enabled";
            String fw = "Firmware Version:";
            process.StartInfo.Arguments = "-i /dev/csmi" + index;
            process.Start();
            //* Read the output
            String line = "";
            using (System.IO.StreamReader myOutput = process.StandardOutput)
            {
                while ((line = myOutput.ReadLine()) != null)
                {
                    if (line.Contains(fw))
                    {
                        result = line.Replace(fw, "").Trim();
                    }
                    int indexSearch = line.LastIndexOf(smartSupport);
                    if (indexSearch != -1)
                    {
                        if (line.Substring(indexSearch).Contains(check_status))
                        {
                            status = true;
                            break;
                        }
                        //to know if smart is enabled
                    }
                }
                myOutput.Close();
            }
            process.Close();
            if (status)
            {
                return result;
            }
            else
            {
                return "N/A";
            }
        }
        /// <summary>
        /// Returns the first temperature found, either from an attribute table row or from a
        /// "Current Drive Temperature:" line, or "N/A" when neither appears.
        /// </summary>
        public string getTemperatureC_HDD(int index)
        {
            String result = "N/A";
            String tempLookup = "194 Temperature_Celsius";
            String tempLookup1 = "Current Drive Temperature:";
            char[] charSeparators = new char[] { ' ' };
            process.StartInfo.Arguments = "-A /dev/pd" + index;
            process.Start();
            
            String line = "";
            using (System.IO.StreamReader myOutput = process.StandardOutput)
            {
                while ((line = myOutput.ReadLine()) != null){
                    if (line.Contains(tempLookup)){
                        String[] output = line.Split(charSeparators, StringSplitOptions.RemoveEmptyEntries);
                        // Token 9 is the tenth non-empty field; for the row "194
                        // Temperature_Celsius 0x0022 036 045 000 Old_age Always - 36" that field
                        // is "36".
                        result = output[9];
                        break;
                    } else if (line.Contains(tempLookup1)){
                        // "Current Drive Temperature: 40 C" becomes "40 C", and the first
                        // space-separated token "40" is kept.
                        result = line.Replace(tempLookup1, "").Trim();
                        String[] output = result.Split(new char[] { ' ' });
                        result = output[0];
                        break;
                    }
                }
                myOutput.Close();
            }
			process.Close();
			return result;
        }
        /// <summary>
        /// Reads /dev/nvme plus the index and returns the second token of the first line containing
        /// "Temperature:", so "Temperature: 35 Celsius" gives "35".
        /// </summary>
        public string getTemperatureC_SSD(int index)
        {
            String result = "N/A";
            String tempLookup = "Temperature:";
            char[] charSeparators = new char[] { ' ' };
            process.StartInfo.Arguments = "-A /dev/nvme" + index;
            process.Start();
            
            String line = "";
            using (System.IO.StreamReader myOutput = process.StandardOutput)
            {
                while ((line = myOutput.ReadLine()) != null){
                    if (line.Contains(tempLookup)){
                        String[] output = line.Split(charSeparators, StringSplitOptions.RemoveEmptyEntries);
                        result = output[1];
						break;
					}
                }
                myOutput.Close();
            }
			process.Close();
			return result;
        }
    }

    /// <summary>
    /// Static wrappers over NVMeLib.dll; the library is loaded on the first call, so it must be
    /// found beside the executable or on the DLL search path.
    /// </summary>
    public class NVMEInfo
    {
        [DllImport(@"NVMeLib.dll", EntryPoint = "getNVMeNum")]
        static extern byte Lib_getNVMeNum();
        [DllImport(@"NVMeLib.dll", EntryPoint = "getSmartStr")]
        static extern IntPtr Lib_getSmartStr(byte NVMeNumIndex);
        [DllImport(@"NVMeLib.dll", EntryPoint = "getSerialNumber")]
        static extern IntPtr Lib_getSerialNumber(byte PhysicalDiskIndex);
        [DllImport(@"NVMeLib.dll", EntryPoint = "disableDevice")]
        static extern byte Lib_disableDevice(byte PhysicalDiskIndex);
        [DllImport(@"NVMeLib.dll", EntryPoint = "enableALL")]
        static extern byte Lib_enableALL();




        //Remove Drive
        public static int RemoveDev(byte PhysicalDiskIndex)
        {
            // The library's byte result is widened to int without change.
            return Lib_disableDevice(PhysicalDiskIndex);
        }

        /// <summary>
        /// Returns the byte from the library's enableALL entry point unchanged.
        /// </summary>
        public static byte Reload()
        {
            return Lib_enableALL();
        }

        /// <summary>
        /// Copies the ANSI string from the library and then frees the native buffer, so the library
        /// must hand over a block that Marshal.FreeHGlobal can release and must not use it again;
        /// the return value is always true.
        /// </summary>
        public static bool getSmartStr(byte NVMeNumIndex, out string strSmart)
        {
            IntPtr ptrSmartStr = Lib_getSmartStr(NVMeNumIndex);
            strSmart = Marshal.PtrToStringAnsi(ptrSmartStr);
            Marshal.FreeHGlobal(ptrSmartStr);
            return true;
        }

        /// <summary>
        /// Same ownership rule as getSmartStr, applied to a drive's serial number.
        /// </summary>
        public static bool getSerialNumber(byte PhysicalDiskIndex, out string strSerialNumber)
        {
            IntPtr ptrSerialNumber = Lib_getSerialNumber(PhysicalDiskIndex);
            strSerialNumber = Marshal.PtrToStringAnsi(ptrSerialNumber);
            Marshal.FreeHGlobal(ptrSerialNumber);
            return true;
        }

        /// <summary>
        /// The count comes back as a byte, so it lies between 0 and 255.
        /// </summary>
        public static byte getDevNum()
        {
            return Lib_getNVMeNum();
        }
    }
    static class Program
    {
        /// <summary>
        /// Az alkalmazás belépési pontja.
        /// </summary>
        static void Main()
        {
            // ServiceBase.Run hands control to the service control manager and blocks until the
            // service stops.
            ServiceBase[] ServicesToRun = new ServiceBase[]
			{
				new SMCTAS()
			};
            ServiceBase.Run(ServicesToRun);
        }
    }
    /// <summary>
    /// Reports total CPU load as an integer percent string ending in ";".
    /// </summary>
    class CPUUtilization
    {
        PerformanceCounter cpuCounter;
        public CPUUtilization()
        {
            try
            {
                // The final true opens the counter read-only.
                cpuCounter = new PerformanceCounter("Processor", "% Processor Time", "_Total", true);
                // A rate counter's first NextValue has no earlier sample and returns 0, so this
                // priming call lets the first getCPUUsage report the load since construction; if
                // creation fails, the exception is swallowed and cpuCounter stays null.
                cpuCounter.NextValue();
            }
            catch (Exception){
            }
        }
        public string getCPUUsage()
        {
            string str;
            try
            {
                // Convert.ToInt32 rounds to the nearest integer with ties to even, so 12.5 gives
                // "12;" and 37.6 gives "38;".
                str = Convert.ToInt32(cpuCounter.NextValue()).ToString() + ";";
            }
            catch(Exception){
                // Any failure, including a counter that was never created, yields "-1;".
                str = -1 + ";";
            }
            return str;
        }
        /// <summary>
        /// Releases the counter, if it was created, so no sampling should follow on this instance.
        /// </summary>
        public void Close()
        {
            cpuCounter?.Close();
            cpuCounter?.Dispose();
        }
    }
}
