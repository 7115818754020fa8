/*
 * Runs the controller utility as a child process and scans its text output line by line to build
 * SAS3ircuInfo records. getControllerIndexList runs "list" and returns the first column of each
 * SAS3008 line. The other three methods each run "<index> display" and read only their own
 * section: controller properties, IR volumes, or physical devices. All methods share one Process
 * object, setting its Arguments, starting it and closing it when done, so calls must run one at a
 * time and never overlap. Keys are matched as lower-cased substrings and values are the text after
 * the first colon. A read or parse error is rethrown as a plain Exception whose message names the
 * method.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Threading;

namespace ThinAgentService
{
    class SAS3ircu
    {
        /// <summary>
        /// The one Process reused by every call. Start launches a fresh run with the current
        /// Arguments, and Close releases it afterwards.
        /// </summary>
        Process process;

        /// <summary>
        /// UseShellExecute must be false for stream redirection to work. CreateNoWindow keeps the
        /// utility from opening a console window.
        /// </summary>
        public SAS3ircu(string exePath)
        {
            this.process = new Process();

            /* [Start] Process information */
            this.process.StartInfo.FileName = exePath;
            this.process.StartInfo.UseShellExecute = false;
            this.process.StartInfo.RedirectStandardOutput = true;
            this.process.StartInfo.CreateNoWindow = true;
            this.process.StartInfo.RedirectStandardInput = true;
            this.process.StartInfo.RedirectStandardError = true;
            /* [End] Process information */
        }

        /// <summary>
        /// Returns controller index strings in output order, or an empty list if no line mentions
        /// the controller model.
        /// </summary>
        public List<string> getControllerIndexList() 
        {
            // Only lines containing this model text count as controller entries.
            string controllerModel = "SAS3008";
            this.process.StartInfo.Arguments = "list";

            List<string> list = new List<string>();
            string result = "";
            char[] separators = { ' ', '\t' };
            // Set once the wait below is over; the process is closed only after that, so the wait
            // never reaches a closed process or the next call's run.
            ManualResetEvent waited = new ManualResetEvent(false);

            process.Start();
			
			// wait for exit process until 60sec
            ThreadPool.QueueUserWorkItem(new WaitCallback((d) =>
            {
                // Runs on a pool thread while this thread reads output. If the utility has not
                // exited within 60000 ms it is killed, which ends its stdout so the ReadLine loop
                // below can finish. Errors here are only written to the console.
                try
                {
                    if (!process.WaitForExit(60000))
                    {
                        process.Kill();
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("[SAS3] wait to long at getControllerIndexList: " + ex.Message);
                }
                finally
                {
                    waited.Set();
                }


            }));

            using (StreamReader sr = process.StandardOutput)
            { 
                try
                {
                    // ReadLine returns null once the utility's output ends, which stops the loop.
                    while ((result = sr.ReadLine()) != null) 
                    {
                        if (result.Contains(controllerModel))
                        {
                            // After trimming, each run of whitespace collapses to one space so the
                            // split yields the leading column, e.g. "  0   SAS3008 ..." gives "0".
                            result = Regex.Replace(result.Trim(), @"\s+", " ");
                            list.Add(result.Split(separators)[0]);
                        }
                    }
                }
                catch (Exception ex)
                {
                    waited.WaitOne();
                    waited.Close();
                    this.process.Close();
                    // Only the message of the original exception is kept, prefixed with the method
                    // name.
                    throw new Exception("[SAS3] getControllerIndexList: " + ex.Message);
                }
                sr.Close();
            }
            waited.WaitOne();
            waited.Close();
            this.process.Close();
            return list;
        }

        /// <summary>
        /// Returns a record holding the controller's type, BIOS, firmware, description and RAID
        /// support, or null if no controller information heading appears.
        /// </summary>
        public SAS3ircuInfo getController(string index)
        {
            string controllerInfoKey = "controller information";
            string controllerTypeKey = "controller type";
            string biosVersionKey = "bios version";
            string firmwareVersionKey = "firmware version";
            string channelDescriptionKey = "channel description";
            string raidSupportKey = "raid support";
            string irVolumeInfoKey = "ir volume information";
            string result = "";
            SAS3ircuInfo ctrl = null;

            // Only the digits of index reach the utility, e.g. "c1" becomes "1 display" and null
            // becomes " display".
            this.process.StartInfo.Arguments = Regex.Replace(index ?? "", @"[^0-9]", "") + " display";

            process.Start();
            using (StreamReader sr = process.StandardOutput)
            {
                try
                {
                    while ((result = sr.ReadLine()) != null) 
                    {
                        if (result.ToLower().Contains(controllerInfoKey))
                        {
                            // The record is created only when the heading is seen, so output
                            // without it leaves ctrl null.
                            ctrl = new SAS3ircuInfo();
                            while ((result = sr.ReadLine()) != null)
                            {
                                if (result.ToLower().Contains(controllerTypeKey))
                                {
                                    // Keeps the text after the first colon. A line without a colon
                                    // gives IndexOf -1, so Substring(0) keeps the whole line.
                                    result = result.Substring(result.IndexOf(":") + 1);
                                    ctrl.setCtrlType(result.Trim());
                                }
                                else if (result.ToLower().Contains(biosVersionKey))
                                {
                                    result = result.Substring(result.IndexOf(":") + 1);
                                    ctrl.setBiosVer(result.Trim());
                                }
                                else if (result.ToLower().Contains(firmwareVersionKey))
                                {
                                    result = result.Substring(result.IndexOf(":") + 1);
                                    ctrl.setFwVer(result.Trim());
                                }
                                else if (result.ToLower().Contains(channelDescriptionKey))
                                {
                                    result = result.Substring(result.IndexOf(":") + 1);
                                    ctrl.setDescription(result.Trim());
                                }
                                else if (result.ToLower().Contains(raidSupportKey))
                                {
                                    result = result.Substring(result.IndexOf(":") + 1);
                                    ctrl.setRaidSupport(result.Trim() == "Yes");
                                }
                                else if (result.ToLower().Contains(irVolumeInfoKey))
                                {
                                    // Parses index as given, not the digits-only form sent to the
                                    // utility, so non-digit text throws here. This also marks the
                                    // end of the controller block.
                                    ctrl.setIndex(Int16.Parse(index));
                                    break;
                                }
                            }
                            // Stops after the first controller section, so later sections in the
                            // output are ignored.
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    this.process.Close();
                    throw new Exception("[SAS3] getController: " + ex.Message);
                }
                sr.Close();
            }
            this.process.Close();
            return ctrl;
        }

        /// <summary>
        /// Reads the IR volume section of one controller's output into one record per volume,
        /// stopping at the physical device heading. Fields collect in the current record, which is
        /// added to the list when its run of enclosure/slot lines ends, or at its RAID level line
        /// if its status was Missing. A fresh record is then started for the next volume.
        /// </summary>
        public List<SAS3ircuInfo> getVolume(string index, short controller_index) 
        {
            string irVolumeInfoKey = "ir volume information";
            string volumeIdKey = "volume id";
            string sizeKey = "size";
            string volumeStatusKey = "status of volume";
            string raidLevelKey = "raid level";
            string enclosureSlotKey = "enclosure#/slot#";
            string physicalDeviceInfoKey = "physical device information";
            string result = "";
            List<SAS3ircuInfo> list = new List<SAS3ircuInfo>();
            this.process.StartInfo.Arguments = Regex.Replace(index ?? "", @"[^0-9]", "") + " display";

            process.Start();

            using (StreamReader sr = process.StandardOutput)
            {
                try
                {
                    while ((result = sr.ReadLine()) != null)
                    {
                        if (result.ToLower().Contains(irVolumeInfoKey))
                        {
                            SAS3ircuInfo info = new SAS3ircuInfo();
                            // Set when the current volume's status contains "Missing"; it changes
                            // when and how that volume is added.
                            bool isMissing = false;
                            while ((result = sr.ReadLine()) != null)
                            {
                                if (result.ToLower().Contains(volumeIdKey))
                                {
                                    result = result.Substring(result.IndexOf(":") + 1);
                                    // Name is "<controller_index>-<volume ID>", e.g. controller 0
                                    // and ID 286 give "0-286".
                                    info.setVolumeName(controller_index + "-" + result.Trim());
                                    // Mapping index is SAS_3008_VOLUME_MAX_INDEX (323) minus the
                                    // volume ID, e.g. 286 gives 37. A non-numeric ID makes
                                    // int.Parse throw.
                                    info.setVolumeMappingIndex(Const.SAS_3008_VOLUME_MAX_INDEX - int.Parse(result.Trim()));
                                }
                                else if (result.ToLower().Contains(sizeKey))
                                {
                                    result = result.Substring(result.IndexOf(":") + 1);
                                    // Divides by 1024 and truncates to two decimals, e.g. 476940
                                    // gives 465.7617... then 46576 after truncation, so 465.76 is
                                    // stored.
                                    info.setVolumeSize((float) (Math.Truncate((long.Parse(result.Trim())) / 1024.0 * 100) / 100.0));
                                }
                                else if (result.ToLower().Contains(volumeStatusKey))
                                {
                                    result = result.Substring(result.IndexOf(":") + 1);
                                    // All whitespace goes first so a bracketed tag becomes one run
                                    // the next pattern can drop, e.g. "Okay (OKY)" becomes
                                    // "Okay(OKY)" and then "Okay".
                                    result = Regex.Replace(result.Trim(), @"\s+", "");
                                    result = Regex.Replace(result.Trim(), @"\(\S+\)", "");
                                    info.setVolumeDetailStatus(result.Trim());
                                    // Substring checks in this order, first match wins, and any
                                    // other text becomes "N/A". The cleaned raw text is kept
                                    // separately as the detail status.
                                    if (result.ToLower().Contains(Const.STATUS_DEGRADED.ToLower()))
                                    {
                                        info.setVolumeStatus(Const.STATUS_WARNING);
                                    }
                                    else if (result.ToLower().Contains(Const.STATUS_OKAY.ToLower())
                                        || result.ToLower().Contains(Const.STATUS_ONLINE.ToLower())
                                        || result.ToLower().Contains(Const.STATUS_INIT.ToLower()))
                                    {
                                        info.setVolumeStatus(Const.STATUS_OK);
                                    }
                                    else if (result.ToLower().Contains(Const.STATUS_FAILED.ToLower()))
                                    {
                                        info.setVolumeStatus(Const.STATUS_FAIL);
                                    }
                                    else if (result.ToLower().Contains(Const.STATUS_MISSING.ToLower()))
                                    {
                                        isMissing = true;
                                        info.setVolumeStatus(Const.STATUS_MISSING);
                                    }
                                    else
                                    {
                                        info.setVolumeStatus(Const.STATUS_UNKNOWN);
                                    }
                                } 
                                else if (result.ToLower().Contains(raidLevelKey)) 
                                {
                                    result = result.Substring(result.IndexOf(":") + 1);
                                    info.setRaidLv(result.Trim());

                                    // A Missing volume is added here with an empty disk list
                                    // instead of waiting for enclosure/slot lines, and a new
                                    // record takes its place.
                                    if (isMissing)
                                    {
                                        isMissing = false;
                                        info.setDiskLists(new List<string>());
                                        info.setVolumeCtrlIndex(controller_index);
                                        list.Add(info);

                                        info = new SAS3ircuInfo();
                                    }
                                }
                                else if (result.ToLower().Contains(enclosureSlotKey)) 
                                {
                                    List<string> ids = new List<string>();
                                    // The value looks like "2:5" and is split at its own colon
                                    // into enclosure and slot, giving C0E2S5 for controller 0. A
                                    // value without a second colon makes Substring(0, -1) throw.
                                    result = result.Substring(result.IndexOf(":") + 1).Trim();
                                    ids.Add("C" + controller_index +
                                        "E" + result.Substring(0, result.IndexOf(":"))
                                        + "S" + result.Substring(result.IndexOf(":") + 1));
                                    // Consumes consecutive enclosure/slot lines. The first line
                                    // that is not one closes the record and is not examined by the
                                    // outer key checks.
                                    while ((result = sr.ReadLine())  != null)
                                    {
                                        if (result.ToLower().Contains(enclosureSlotKey))
                                        {
                                            result = result.Substring(result.IndexOf(":") + 1).Trim();
                                            ids.Add("C" + controller_index +
                                                "E" + result.Substring(0, result.IndexOf(":"))
                                                + "S" + result.Substring(result.IndexOf(":") + 1));
                                        }
                                        else
                                        {
                                            // The record is held back while the Missing flag is
                                            // still set, i.e. when its RAID level line has not
                                            // been seen yet.
                                            if (!isMissing)
                                            {
                                                info.setDiskLists(ids);
                                                info.setVolumeCtrlIndex(controller_index);
                                                list.Add(info);

                                                info = new SAS3ircuInfo();
                                            }
                                            isMissing = false;
                                            break;
                                        }
                                    }
                                }
                                else if (result.ToLower().Contains(physicalDeviceInfoKey))
                                {
                                    // The physical device heading marks the end of all volumes.
                                    break;
                                }
                            }
                            // Only the first IR volume section is read.
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    this.process.Close();
                    throw new Exception("[SAS3] getVolume: " + ex.Message);
                }
                sr.Close();
            }
            this.process.Close();
            return list;
        }

        /// <summary>
        /// Reads the physical device section of one controller's output into one record per disk,
        /// ending at the enclosure information heading. Fields collect in the current record, and
        /// the drive type line closes it and starts a fresh one. A disk is therefore listed only if
        /// a drive type line follows its other fields.
        /// </summary>
        public List<SAS3ircuInfo> getDisk(string index, short controller_index) 
        {
            string physicalDeviceInfoKey = "physical device information";
            string slotKey = "slot #";
            string firmwareRevisionKey = "firmware revision";
            string sizeKey = "size";
            string enclosureKey = "enclosure #";
            string stateKey = "state";
            string manufacturerKey = "manufacturer";
            string modelNumberKey = "model number";
            string serialNoKey = "serial no";
            string driveTypeKey = "drive type";
            string enclosureInfoKey = "enclosure information";
            string result = "";
            List<SAS3ircuInfo> list = new List<SAS3ircuInfo>();

            this.process.StartInfo.Arguments = Regex.Replace(index ?? "", @"[^0-9]", "") + " display";

            process.Start();

            using (StreamReader sr = process.StandardOutput) 
            {
                try 
                {
                    
                    while ((result = sr.ReadLine()) != null) 
                    {
                        if (result.ToLower().Contains(physicalDeviceInfoKey))
                        {
                            SAS3ircuInfo info = new SAS3ircuInfo();
                            bool isMissing = false;
                            while ((result = sr.ReadLine()) != null) 
                            {
                                // Keys are tested in this order and the first substring match
                                // wins, so a line holding several keys sets only the first one's
                                // field.
                                if (result.ToLower().Contains(slotKey))
                                {
                                    result = result.Substring(result.IndexOf(":") + 1);
                                    // Int16.Parse throws on non-numeric text or values beyond the
                                    // short range, which aborts the whole scan.
                                    info.setSlotId(Int16.Parse(result.Trim()));
                                }
                                else if (result.ToLower().Contains(enclosureKey))
                                {
                                    result = result.Substring(result.IndexOf(":") + 1);
                                    info.setEnclosureID(Int16.Parse(result.Trim()));
                                }
                                else if (result.ToLower().Contains(sizeKey))
                                {
                                    result = result.Substring(result.IndexOf(":") + 1).Trim();
                                    // Keeps the text before the first "/", e.g.
                                    // "953869/1953525167" gives 953869, stored as 931.51. A value
                                    // without "/" makes Substring(0, -1) throw.
                                    result = result.Substring(0, result.IndexOf("/"));
                                    info.setSize((float)(Math.Truncate((long.Parse(result.Trim())) / 1024.0 * 100) / 100.0));
                                }
                                else if (result.ToLower().Contains(stateKey))
                                {
                                    result = result.Substring(result.IndexOf(":") + 1);
                                    result = Regex.Replace(result.Trim(), @"\s+", "");
                                    // Removing whitespace first lets spaced states match, e.g.
                                    // "Hot Spare (HSP)" becomes "HotSpare(HSP)" and then
                                    // "HotSpare".
                                    result = Regex.Replace(result.Trim(), @"\(\S+\)", "");
                                    info.setDetailStatus(result.Trim());
                                    // Unlike getVolume, this compares the whole cleaned state with
                                    // Equals, so only an exact, case-insensitive state maps to a
                                    // status. Anything else becomes "N/A".
                                    if (result.ToLower().Equals(Const.STATUS_DEGRADED.ToLower()))
                                    {
                                        info.setStatus(Const.STATUS_WARNING);
                                    }
                                    else if (result.ToLower().Equals(Const.STATUS_OPTIMAL.ToLower())
                                        || result.ToLower().Equals(Const.STATUS_ONLINE.ToLower())
                                        || result.ToLower().Equals(Const.STATUS_HOT_SPARE.ToLower())
                                        || result.ToLower().Equals(Const.STATUS_READY.ToLower()))
                                    {
                                        info.setStatus(Const.STATUS_OK);
                                    }
                                    else if (result.ToLower().Equals(Const.STATUS_FAILED.ToLower()))
                                    {
                                        info.setStatus(Const.STATUS_FAIL);
                                    }
                                    else if (result.ToLower().Equals(Const.STATUS_MISSING.ToLower())
                                        || result.ToLower().Equals(Const.STATUS_STANDBY.ToLower()))
                                    {
                                        info.setStatus(Const.STATUS_MISSING);
                                    }
                                    else
                                    {
                                        info.setStatus(Const.STATUS_UNKNOWN);
                                    }
                                }
                                else if (result.ToLower().Contains(manufacturerKey))
                                {
                                    result = result.Substring(result.IndexOf(":") + 1);
                                    info.setManufacture(result.Trim());
                                } 
                                else if (result.ToLower().Contains(firmwareRevisionKey))
                                {
                                    result = result.Substring(result.IndexOf(":") + 1);
                                    info.setHddFwVer(result.Trim());
                                }
                                else if (result.ToLower().Contains(modelNumberKey))
                                {
                                    result = result.Substring(result.IndexOf(":") + 1);
                                    info.setModel(result.Trim());
                                }
                                else if (result.ToLower().Contains(serialNoKey))
                                {
                                    result = result.Substring(result.IndexOf(":") + 1);
                                    info.setSN(result.Trim());
                                }
                                else if (result.ToLower().Contains(driveTypeKey))
                                {
                                    if (!isMissing)
                                    {
                                        result = result.Substring(result.IndexOf(":") + 1).Trim();
                                        // Keeps the text after the first underscore, e.g.
                                        // "SAS_HDD" gives "HDD". With no underscore IndexOf gives
                                        // -1 and the whole value is kept.
                                        info.setHddType(result.Substring(result.IndexOf("_") + 1).Trim());
                                        // Uses the parsed enclosure and slot, so a disk missing
                                        // either line gets 0 in that position, e.g. C0E0S3.
                                        info.setLocation("C" + controller_index
                                         + "E" + info.getEnclosureID()
                                         + "S" + info.getSlotId());
                                        list.Add(info);

                                        // Set after Add, but the list holds the same object, so
                                        // the entry still gets it. This must happen before info is
                                        // replaced on the next line.
                                        info.setHddCtrlIndex(controller_index);
                                        info = new SAS3ircuInfo();
                                    }
                                    isMissing = false;
                                }
                                else if (result.ToLower().Contains(enclosureInfoKey)) 
                                {
                                    // The enclosure information heading ends the disk section.
                                    break;
                                }

                            }
                            // Only the first physical device section is read.
                            break;
                        }
                    }
                } 
                catch (Exception ex)
                {
                    this.process.Close();
                    throw new Exception("[SAS3] getDisk: " + ex.Message);
                }
                sr.Close();
            }
            // Closing releases the finished run so the shared Process can be started again by the
            // next call.
            this.process.Close();
            return list;
        }
    }

    
}
