/*
 * Runs an external smartctl executable once per query and scans its standard output for labelled
 * lines to get a disk's serial number, health, firmware, rotation rate, temperature or USB-bridge
 * flag. One Process object is reused: every method sets Arguments, starts the process, reads its
 * output in a using block and then closes it, so calls on one instance must run one at a time.
 * Plain disks are addressed as /dev/pd or /dev/nvme plus an integer, and RAID members as /dev/csmi
 * plus a string id. When the expected text is not found, most methods fall back to "N/A".
 */
using System;
using System.Linq;
using System.Diagnostics;
using System.IO;


namespace ThinAgentService
{
    class Smartctl
    {
        /// <summary>
        /// Shared by all methods; the Arguments left by the previous call are replaced at the start
        /// of each query.
        /// </summary>
        private Process process;

        /// <summary>
        /// UseShellExecute must be false for the redirections to work; stdin and stderr are
        /// redirected but never read here.
        /// </summary>
        public Smartctl(String exePath)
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
        /// Rejects ids containing a space, tab, double quote, CR or LF, because those could split
        /// the id into extra command-line arguments; for example "2" passes and "0 -x" fails. A
        /// null id passes.
        /// </summary>
        private static bool isSafeDeviceId(String index)
        {
            return index == null || index.IndexOfAny(new char[] { ' ', '\t', '"', '\r', '\n' }) == -1;
        }

        public String getSN(int index)
        {
            // Returned unchanged when no line contains the label.
            string sn = "N/A";
            String condition = "Serial Number:";
            process.StartInfo.Arguments = "-i /dev/pd" + index;
            process.Start();
            String sline = "";

            using (StreamReader reader = process.StandardOutput)
            {
                while ((sline = reader.ReadLine()) != null)
                {
                    // Stops at the first matching line; for "Serial Number:    ABC123" the label
                    // is removed and the rest trimmed to "ABC123".
                    if (sline.Contains(condition))
                    {
                        sn = sline.Replace(condition, "").Trim();
                        break;
                    }
                }
                reader.Close();
            }

            // Close releases the finished process's resources so the same Process object can be
            // started again for the next query.
            process.Close();
            return sn;
        }

        /// <summary>
        /// A type of 2 means an NVMe device and switches the path to /dev/nvme; any other value
        /// keeps /dev/pd.
        /// </summary>
        public String getStatus(int index, int type)
        {
            String condition1 = "test result: ";
            String condition2 = "SMART overall-health";

            process.StartInfo.Arguments = "-H /dev/pd" + index;
            
            // NVMe
            if(type == 2)
            {
                process.StartInfo.Arguments = "-H /dev/nvme" + index;
            }

            process.Start();

            String result;
            int count1 = condition1.Length;
            String status = "N/A";
            Boolean isFind = false;

            using (StreamReader reader = process.StandardOutput)
            {
                // Reads the whole output because both labels are located with LastIndexOf rather
                // than line by line.
                result = reader.ReadToEnd();
                int findIndex = result.LastIndexOf(condition2);
                // If "SMART overall-health" appears nowhere in the output, the result is
                // STATUS_UNKNOWN even when a test result was found.
                if (findIndex != -1)
                    isFind = true;
                int index1 = result.LastIndexOf(condition1);
                if (index1 != -1)
                {
                    // Takes everything from after the last "test result: " to the end of the
                    // output, with line breaks removed. So "test result: PASSED\r\n" gives
                    // "PASSED", but any later lines are glued on: "PASSED" followed by a line
                    // "Note" yields "PASSEDNote".
                    status = result.Substring(index1 + count1, result.Length - (index1 + count1)).Replace("\r\n", "");
                    status = status.Replace("\r", "");
                }

                reader.Close();
            }

            process.Close();

            if (isFind)
            {
                // Exact "PASSED" or "OK" maps to STATUS_OK. Text that merely contains PASSED, such
                // as the glued "PASSEDNote", maps to STATUS_WARNING. The untouched "N/A" default
                // maps to STATUS_UNKNOWN, and anything else, such as "FAILED!", maps to
                // STATUS_FAIL.
                if (status.Equals("PASSED") || status.Equals("OK"))
                    return Const.STATUS_OK;
                else if (status.Contains("PASSED"))
                    return Const.STATUS_WARNING;
                else if (status.Equals("N/A"))
                    return Const.STATUS_UNKNOWN;
                else
                    return Const.STATUS_FAIL;
            }
            else
            {
                return Const.STATUS_UNKNOWN;
            }
            
        }

        /// <summary>
        /// Keeps the latest firmware value seen, but returns it only if a "SMART support is:" line
        /// containing "Enabled" appears; otherwise returns "N/A".
        /// </summary>
        public String getFW(int index)
        {
            Boolean isSMART = false;
            String ret = "N/A";
            String condition2 = "SMART support is:";
            String condition = "Firmware Version:";
            process.StartInfo.Arguments = "-i /dev/pd" + index;
            process.Start();
            String sline = "";
            using (StreamReader reader = process.StandardOutput)
            {
                while ((sline = reader.ReadLine()) != null)
                {
                    if (sline.Contains(condition))
                    {
                        ret = sline.Replace(condition, "").Trim();
                    }
                    int findIndex = sline.LastIndexOf(condition2);
                    if (findIndex != -1)
                    {
                        if (sline.Substring(findIndex).Contains("Enabled"))
                        {
                            isSMART = true;
                            // Reading stops at the Enabled line, so a Firmware Version line
                            // printed after it is never seen and the result stays "N/A".
                            break;
                        }
                    }
                }
                reader.Close();
            }

            process.Close();
            if (isSMART)
                return ret;
            else
                return "N/A";
        }

        /// <summary>
        /// Uses the same SMART-enabled gate as getFW. The label and "rpm" are stripped, so
        /// "Rotation Rate:    7200 rpm" gives "7200"; text without "rpm" is returned trimmed but
        /// otherwise as printed.
        /// </summary>
        public String getRPM(int index)
        {
            Boolean isSMART = false;
            String ret = "N/A";
            String condition2 = "SMART support is:";
            String condition = "Rotation Rate:";
            process.StartInfo.Arguments = "-i /dev/pd" + index;
            process.Start();
            String sline = "";
            using (StreamReader reader = process.StandardOutput)
            {
                while ((sline = reader.ReadLine()) != null)
                {
                    if (sline.Contains(condition))
                    {
                        ret = sline.Replace(condition, "").Trim();
                        ret = ret.Replace("rpm", "").Trim();
                    }
                    int findIndex = sline.LastIndexOf(condition2);
                    if (findIndex != -1)
                    {
                        if (sline.Substring(findIndex).Contains("Enabled"))
                        {
                            isSMART = true;
                            break;
                        }
                    }
                }
                reader.Close();
            }

            process.Close();
            if (isSMART)
                return ret;
            else
                return "N/A";
        }

        /// <summary>
        /// Matches case-insensitively by lowering each line, so "Unknown USB bridge" counts;
        /// returns true on the first match.
        /// </summary>
        public bool isUSBType(int index)
        {
            string condition = "unknown usb bridge";
            process.StartInfo.Arguments = "-i /dev/pd" + index;
            process.Start();
            bool ret = false;
            string sline = "";
            using (StreamReader reader = process.StandardOutput)
            {
                while ((sline = reader.ReadLine()) != null)
                {
                    if(sline.ToLower().Contains(condition))
                    {
                        ret = true;
                        break;
                    }
                }
                reader.Close();
            }

            process.Close();
            return ret;
        }

        /// <summary>
        /// Same parsing as getFW, but for "Serial Number:" on a /dev/csmi device. An id that fails
        /// isSafeDeviceId returns "N/A" without starting the process.
        /// </summary>
        public String getRaidSN(String index)
        {
            if (!isSafeDeviceId(index))
                return "N/A";

            Boolean isSMART = false;
            String ret = "N/A";
            String condition2 = "SMART support is:";
            String condition = "Serial Number:";
            process.StartInfo.Arguments = "-i /dev/csmi" + index;
            process.Start();
            String sline = "";
            using (StreamReader reader = process.StandardOutput)
            {
                while ((sline = reader.ReadLine()) != null)
                {
                    if (sline.Contains(condition))
                    {
                        ret = sline.Replace(condition, "").Trim();
                    }
                    int findIndex = sline.LastIndexOf(condition2);
                    if (findIndex != -1)
                    {
                        if (sline.Substring(findIndex).Contains("Enabled"))
                        {
                            isSMART = true;
                            break;
                        }
                    }
                }
                reader.Close();
            }

            process.Close();

            if(isSMART)
                return ret;
            else
                return "N/A";

        }

        /// <summary>
        /// Same health parsing and mapping as getStatus, run against /dev/csmi. An id that fails
        /// isSafeDeviceId returns STATUS_UNKNOWN without starting the process.
        /// </summary>
        public String getRaidStatus(String index)
        {
            if (!isSafeDeviceId(index))
                return Const.STATUS_UNKNOWN;

            String condition1 = "test result: ";
            String condition2 = "SMART overall-health";

            process.StartInfo.Arguments = "-H /dev/csmi" + index;
            process.Start();

            String result;
            int count1 = condition1.Length;
            String status = "N/A";
            Boolean isFind = false;

            using (StreamReader reader = process.StandardOutput)
            {
                result = reader.ReadToEnd();
                int findIndex = result.LastIndexOf(condition2);
                if (findIndex != -1)
                    isFind = true;
                int index1 = result.LastIndexOf(condition1);
                if (index1 != -1)
                {
                    status = result.Substring(index1 + count1, result.Length - (index1 + count1)).Replace("\r\n", "");
                    status = status.Replace("\r", "");
                }

                reader.Close();
            }

            process.Close();

            if (isFind)
            {
                if (status.Equals("PASSED") || status.Equals("OK"))
                    return Const.STATUS_OK;
                else if (status.Contains("PASSED"))
                    return Const.STATUS_WARNING;
                else if (status.Equals("N/A"))
                    return Const.STATUS_UNKNOWN;
                else
                    return Const.STATUS_FAIL;
            }
            else
            {
                return Const.STATUS_UNKNOWN;
            }
        }

        /// <summary>
        /// Applies getFW's logic to a /dev/csmi id, with the same id check first.
        /// </summary>
        public String getRaidFW(String index)
        {
            if (!isSafeDeviceId(index))
                return "N/A";

            Boolean isSMART = false;
            String ret = "N/A";
            String condition2 = "SMART support is:";
            String condition = "Firmware Version:";
            process.StartInfo.Arguments = "-i /dev/csmi" + index;
            process.Start();
            String sline = "";
            using (StreamReader reader = process.StandardOutput)
            {
                while ((sline = reader.ReadLine()) != null)
                {
                    if (sline.Contains(condition))
                    {
                        ret = sline.Replace(condition, "").Trim();
                    }
                    int findIndex = sline.LastIndexOf(condition2);
                    if (findIndex != -1)
                    {
                        if (sline.Substring(findIndex).Contains("Enabled"))
                        {
                            isSMART = true;
                            break;
                        }
                    }
                }
                reader.Close();
            }

            process.Close();
            if (isSMART)
                return ret;
            else
                return "N/A";
        }

        /// <summary>
        /// Uses the first line that matches either form; a "194 Temperature_Celsius" attribute row
        /// supplies the tenth space-separated token, which is the raw value.
        /// </summary>
        public String getTemperatureC_HDD(int index)
        {
            String tmp = "N/A";
            String condition = "194 Temperature_Celsius";
            String condition2 = "Current Drive Temperature:";
            String[] strSplit = { " " };
            process.StartInfo.Arguments = "-A /dev/pd" + index;
            process.Start();
            String sline = "";

            using (StreamReader reader = process.StandardOutput)
            {
                while ((sline = reader.ReadLine()) != null)
                {
                    if (sline.Contains(condition))
                    {
                        String[] cols = sline.Split(strSplit, StringSplitOptions.RemoveEmptyEntries);
                        // For "194 Temperature_Celsius 0x0022 036 045 000 Old_age Always - 36",
                        // the split gives cols[9] = "36". A matching row with fewer than ten
                        // tokens throws IndexOutOfRangeException.
                        tmp = cols[9];
                        break;
                    }
                    else if (sline.Contains(condition2))
                    {
                        // For "Current Drive Temperature:     35 C", the label is removed, the
                        // rest is trimmed to "35 C", and the first space-separated part "35" is
                        // kept.
                        tmp = sline.Replace(condition2, "").Trim();
                        String[] cols = tmp.Split(' ');
                        tmp = cols[0];
                        break;
                    }
                }
                reader.Close();
            }

            process.Close();
            return tmp;
        }

        /// <summary>
        /// Reads the NVMe attribute listing and returns the second space-separated token of the
        /// first line containing "Temperature:"; for example, "Temperature:   35 Celsius" gives
        /// "35". Returns "N/A" if no such line exists.
        /// </summary>
        public String getTemperatureC_SSD(int index)
        {
            String tmp = "N/A";
            String condition = "Temperature:";
            String[] strSplit = { " " };
            process.StartInfo.Arguments = "-A /dev/nvme" + index;
            process.Start();
            String sline = "";

            using (StreamReader reader = process.StandardOutput)
            {
                while ((sline = reader.ReadLine()) != null)
                {
                    if (sline.Contains(condition))
                    {                        
                        String[] cols = sline.Split(strSplit, StringSplitOptions.RemoveEmptyEntries);
                        tmp = cols[1];
                        break;
                    }
                }
                reader.Close();
            }

            process.Close();
            return tmp;
        }
    }

}
