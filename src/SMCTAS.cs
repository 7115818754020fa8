/*
 * The service that Program.Main hands to ServiceBase.Run. OnStart reads tas.ini from the base
 * directory, creates the readers and starts a timer; each tick appends one report to tas.log, one
 * line per reading with the time and a label. A part of the report that throws writes its message
 * to tas.err.log and the report goes on with the next part. OnStop ends the timer, closes the CPU
 * counter and writes the stop line.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceProcess;
using System.Timers;

namespace ThinAgentService
{
    /// <summary>
    /// Every report and the stop line run under a lock on the ini dictionary, so lines from one
    /// report never interleave with another report's lines or with the stop line.
    /// </summary>
    class SMCTAS : ServiceBase
    {
        /// <summary>
        /// tas.ini's values, keyed by "Section/key".
        /// </summary>
        Dictionary<string, string> ini = new Dictionary<string, string>();
        /// <summary>
        /// A System.Timers.Timer raises Elapsed on thread-pool threads, so ticks can overlap. Its
        /// Enabled flag also tells a waiting report that OnStop has already run.
        /// </summary>
        Timer timer;
        /// <summary>
        /// Shared by three parts: the drive loop, NVMe health and temperature, and the "0,port"
        /// loop in reportIntelRSTe all read through it.
        /// </summary>
        Smartctl smartctl;
        /// <summary>
        /// Closed in OnStop while the lock is held. After that, report returns before it reaches
        /// the CPU part.
        /// </summary>
        CPUUtilization cpuUtilization;
        /// <summary>
        /// Null when tas.ini leaves the part off.
        /// </summary>
        IntelRSTCli intelRSTCli;
        /// <summary>
        /// Like intelRSTCli, this stays null unless the raid key and its own [Customize] key both
        /// equal SUPPORTED_RAID, and report skips the part when it is null.
        /// </summary>
        SAS3ircu sas3ircu;
        /// <summary>
        /// A directory, not a file; writeLine joins it with LOG_NAME.
        /// </summary>
        string logPath;
        /// <summary>
        /// A directory that falls back to logPath when tas.ini leaves it empty or unset.
        /// </summary>
        string errLogPath;

        public SMCTAS()
        {
            // The name ServiceBase reports for this service. It is set in the constructor so it is
            // in place before Run.
            ServiceName = "SMCTAS";
        }

        /// <summary>
        /// readIni must run before any getIni, because getIni only looks in the dictionary that
        /// readIni fills. Paths fall back in a chain: installedPath to the base directory, logPath
        /// to installedPath, and errLogPath to logPath. So a tas.ini with only logPath set sends
        /// both logs to that directory.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            readIni(Path.Combine(baseDir, Const.INI_NAME));
            string installedPath = getIni(Const.PATH_SEC, Const.INSTALLED_PATH_KEY, baseDir);
            logPath = getIni(Const.PATH_SEC, Const.LOG_PATH_KEY, installedPath);
            errLogPath = getIni(Const.PATH_SEC, Const.ERR_LOG_PATH_KEY, logPath);

            int freq;
            // A missing key yields "" from getIni, which TryParse rejects, so an absent value and
            // a non-numeric value both give DEFAULT_FREQ.
            if (!int.TryParse(getIni(Const.CONFIG_SEC, Const.UPDATE_FREQ_KEY, ""), out freq))
            {
                freq = Const.DEFAULT_FREQ;
            }
            // Clamped into MIN_FREQ..MAX_FREQ milliseconds. With updateFreq=10 the tests expect
            // MIN_FREQ, and 2500 is kept as it is.
            freq = Math.Min(Math.Max(freq, Const.MIN_FREQ), Const.MAX_FREQ);

            // smartPath names the executable itself, while rstcliPath and sas3Path below name a
            // directory that the exe name is joined to.
            smartctl = new Smartctl(getIni(Const.PATH_SEC, Const.SMART_PATH_KEY, Const.SMART_PATH));
            cpuUtilization = new CPUUtilization();
            // An exact, case-sensitive match. Each RAID part is created only when this key and its
            // own [Customize] key both equal SUPPORTED_RAID, so raid alone enables nothing.
            bool raid = getIni(Const.CONFIG_SEC, Const.RAID_KEY, "") == Const.SUPPORTED_RAID;
            if (raid && getIni(Const.CUSTOMIZE_SEC, Const.INTEL_RSTE_VROC_KEY, "") == Const.SUPPORTED_RAID)
            {
                intelRSTCli = new IntelRSTCli(Path.Combine(getIni(Const.PATH_SEC, Const.RSTCLI_PATH_KEY, installedPath), Const.RSTCLI_EXE_NAME));
            }
            if (raid && getIni(Const.CUSTOMIZE_SEC, Const.RAID_CARD_3RD_PARTY_KEY, "") == Const.SUPPORTED_RAID)
            {
                sas3ircu = new SAS3ircu(Path.Combine(getIni(Const.PATH_SEC, Const.SAS3_PATH_KEY, installedPath), Const.SAS3_EXE_NAME));
            }

            // Written before the timer starts, so the start line precedes every report line.
            writeLine(logPath, Const.LOG_NAME, "Start", "version " + Const.VERSION + " build " + Const.BUILD + ", report every " + freq + " ms");
            // The interval is in milliseconds, and the timer keeps firing at that interval until
            // it is stopped.
            timer = new Timer(freq);
            timer.Elapsed += (sender, e) => report();
            timer.Start();
        }

        /// <summary>
        /// Waits for a report that is running, so the stop line comes last.
        /// </summary>
        protected override void OnStop()
        {
            // Stopping before taking the lock clears Enabled. A tick already waiting on the lock
            // then returns without writing, while a report in progress finishes before the stop
            // line.
            timer.Stop();
            lock (ini)
            {
                // Disposed, and the counter closed, while the lock is held, so no report is using
                // them at that moment.
                timer.Dispose();
                cpuUtilization.Close();
                writeLine(logPath, Const.LOG_NAME, "Stop", "version " + Const.VERSION + " build " + Const.BUILD);
            }
        }

        /// <summary>
        /// One report. The readers each own one Process, so a tick that comes while the last
        /// report still runs waits for it; one that waited for OnStop is dropped.
        /// </summary>
        internal void report()
        {
            // ini is not written after OnStart and serves here only as the lock object.
            lock (ini)
            {
                // False once OnStop has called timer.Stop, so a tick that queued behind OnStop
                // writes nothing.
                if (!timer.Enabled)
                {
                    return;
                }
                // Each part runs in its own reportPart, so a part that throws writes to
                // tas.err.log and the later parts still run. The order of these calls fixes the
                // order of lines in a report.
                reportPart("disk", reportDisks);
                reportPart("NVMe", reportNVMe);
                if (intelRSTCli != null)
                {
                    reportPart("RSTe", reportIntelRSTe);
                }
                if (sas3ircu != null)
                {
                    reportPart("SAS3", reportSAS3);
                }
                reportPart("CPU", () => log("CPU", cpuUtilization.getCPUUsage()));
                reportPart("OS", () => log("OS", OSInfo.Name + ";" + OSInfo.OsVer));
            }
        }

        /// <summary>
        /// Walks drive indexes from 0 with no upper bound and stops at the first non-USB index
        /// whose serial reads as STATUS_UNKNOWN. For example, with pd0 and pd1 readable, pd2 a USB
        /// drive and nothing at pd3, lines HD0 to HD2 are logged and the loop ends at 3.
        /// </summary>
        void reportDisks()
        {
            for (int i = 0; ; i++)
            {
                // Checked before the serial test, so a USB drive without a readable serial is
                // logged instead of ending the scan.
                bool usb = smartctl.isUSBType(i);
                HDDInfo hdd = new HDDInfo();
                hdd.setSN(smartctl.getSN(i));
                if (!usb && hdd.getSN() == Const.STATUS_UNKNOWN)
                {
                    break;
                }
                hdd.setIndex(i.ToString());
                // The second argument picks the device kind: 1 here, and 2 in reportNVMe, where
                // the tests show it reads the nvme device.
                hdd.setStatus(smartctl.getStatus(i, 1));
                string rpm = smartctl.getRPM(i);
                // USB wins first. Otherwise, rotation text containing "solid state" in any case
                // marks an SSD, so "Solid State Device" gives SSD and "7200 rpm" gives HDD.
                string type = usb ? Const.USB_TYPE : rpm.ToLower().Contains("solid state") ? Const.SSD_TYPE : Const.HDD_TYPE;
                log(Const.STORAGE_LABEL + hdd.getIndex(), "type=" + type + " sn=" + hdd.getSN() + " health=" + hdd.getStatus()
                    + " fw=" + smartctl.getFW(i) + " rpm=" + rpm + " temp=" + smartctl.getTemperatureC_HDD(i));
            }
        }

        void reportNVMe()
        {
            // The count comes from NVMEInfo, while health and temperature are read through
            // smartctl by the same index i.
            int count = NVMEInfo.getDevNum();
            for (int i = 0; i < count; i++)
            {
                string sn, smart;
                NVMEInfo.getSerialNumber((byte)i, out sn);
                NVMEInfo.getSmartStr((byte)i, out smart);
                log("NVMe" + i, "sn=" + sn + " health=" + smartctl.getStatus(i, 2) + " temp=" + smartctl.getTemperatureC_SSD(i) + " smart=" + smart);
            }
        }

        /// <summary>
        /// Works in two halves: volumes and their member disks come from rstcli, then the drives
        /// behind controller 0 are read through smartctl by "0,port".
        /// </summary>
        void reportIntelRSTe()
        {
            foreach (IntelRSTeInfo volume in intelRSTCli.getVolume())
            {
                // Fills the member list that the inner loop walks below.
                volume.setDiskLists(intelRSTCli.getDisk(volume.getVolumeName()));
                log(Const.VOLUME_LABEL, volume.getVolumeName() + " type=" + volume.getHddType() + " raid=" + volume.getRaidLv()
                    + " disks=" + volume.getHddNum() + " state=" + volume.getStatus());
                foreach (string id in volume.getDiskLists())
                {
                    log(Const.VOLUME_LABEL, volume.getVolumeName() + " disk " + id + " state=" + intelRSTCli.getDiskState(id) + " sn=" + intelRSTCli.getDiskSN(id));
                }
            }
            // Counts ports upward from 0 until the first whose serial is STATUS_UNKNOWN. With
            // ports 0 and 1 answering, lines HD0,0 and HD0,1 are written and the loop stops at
            // 0,2.
            for (int port = 0; ; port++)
            {
                string index = "0," + port;
                string sn = smartctl.getRaidSN(index);
                if (sn == Const.STATUS_UNKNOWN)
                {
                    break;
                }
                log(Const.STORAGE_LABEL + index, "sn=" + sn + " health=" + smartctl.getRaidStatus(index) + " fw=" + smartctl.getRaidFW(index));
            }
        }

        void reportSAS3()
        {
            foreach (string index in sas3ircu.getControllerIndexList())
            {
                // A non-numeric index throws here, which ends the SAS3 part for this report
                // through reportPart.
                short controllerIndex = short.Parse(index);
                SAS3ircuInfo ctrl = sas3ircu.getController(index);
                // RAID support picks the IR or IT labels and decides whether volumes are listed;
                // disks are listed either way.
                bool ir = ctrl.getRaidSupport();
                log(ir ? Const.SAS3_CTRL_LABEL : Const.SAS3_IT_CTRL_LABEL, ctrl.getIndex() + " type=" + ctrl.getCtrlType() + " bios=" + ctrl.getBiosVer()
                    + " fw=" + ctrl.getFwVer() + " desc=" + ctrl.getDescription() + " raid=" + ir);
                if (ir)
                {
                    foreach (SAS3ircuInfo volume in sas3ircu.getVolume(index, controllerIndex))
                    {
                        log(Const.SAS3_VOLUME_LABEL, volume.getVolumeName() + " status=" + volume.getVolumeStatus() + " detail=" + volume.getVolumeDetailStatus()
                            + " raid=" + volume.getRaidLv() + " size=" + volume.getVolumeSize() + " map=" + volume.getVolumeMappingIndex()
                            + " disks=" + string.Join(",", volume.getDiskLists()));
                    }
                }
                foreach (SAS3ircuInfo disk in sas3ircu.getDisk(index, controllerIndex))
                {
                    log(ir ? Const.SAS3_DISK_LABEL : Const.SAS3_IT_DISK_LABEL, disk.getLocation() + " type=" + disk.getHddType() + " model=" + disk.getModel()
                        + " maker=" + disk.getManufacture() + " sn=" + disk.getSN() + " fw=" + disk.getHddFwVer() + " size=" + disk.getSize()
                        + " status=" + disk.getStatus() + " detail=" + disk.getDetailStatus());
                }
            }
        }

        /// <summary>
        /// Catches any exception from read and writes only its message, labelled with the part
        /// name, to the error log. Lines the part wrote before throwing stay in tas.log.
        /// </summary>
        void reportPart(string part, Action read)
        {
            try
            {
                read();
            }
            catch (Exception ex)
            {
                writeLine(errLogPath, Const.ERR_LOG_NAME, part, ex.Message);
            }
        }

        void log(string label, string text)
        {
            writeLine(logPath, Const.LOG_NAME, label, text);
        }

        /// <summary>
        /// Opens, appends and closes the file for each line, creating the file if it is missing.
        /// Each line is local time as yyyy-MM-dd HH:mm:ss, a space, the label, a space and the
        /// text.
        /// </summary>
        static void writeLine(string dir, string name, string label, string text)
        {
            File.AppendAllText(Path.Combine(dir, name), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + label + " " + text + Environment.NewLine);
        }

        /// <summary>
        /// Reads "[Section]" and "key=value" lines; anything else is passed over.
        /// </summary>
        void readIni(string path)
        {
            if (!File.Exists(path))
            {
                return;
            }
            string section = "";
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    section = line.Substring(1, line.Length - 2).Trim();
                }
                else if (line.Contains("="))
                {
                    ini[section + "/" + line.Substring(0, line.IndexOf("=")).Trim()] = line.Substring(line.IndexOf("=") + 1).Trim();
                }
            }
        }

        /// <summary>
        /// Returns the value, or def when the key is missing or empty.
        /// </summary>
        string getIni(string section, string key, string def)
        {
            string value;
            return ini.TryGetValue(section + "/" + key, out value) && value != "" ? value : def;
        }
    }
}
