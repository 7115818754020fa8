/*
 * Checks the rstcli reader against recorded "-I -v" volume output and "-I -d" disk output. One
 * case runs a full report with both RAID keys on, which also covers the smartctl port walk after
 * the volumes. The others call IntelRSTCli directly.
 */
using System.Collections.Generic;
using Xunit;

namespace ThinAgentService.Tests
{
    public class RSTeTests
    {
        /// <summary>
        /// One volume block; the reader treats Cache Policy as the block's last line.
        /// </summary>
        const string Volume = "--VOLUME INFORMATION--\nName:        Volume0\nRaid Level:  1\nNum Disks:   2\nState:       Normal\nCache Policy: Off\n";

        static string disk(string id, string state, string sn)
        {
            return "--DISK INFORMATION--\nID:            " + id + "\nState:         " + state + "\nSerial Number: " + sn + "\n";
        }

        static string csmi(string sn)
        {
            return "Serial Number:    " + sn + "\nFirmware Version: 01.01A01\nSMART support is: Enabled\n";
        }

        [Fact]
        public void VolumeMembersAndCsmiDisks()
        {
            // Both keys enable this part. csmi0,1 has no -H record, so its health is N/A, and
            // csmi0,2 has no record at all, so the port walk stops after 0,1.
            string log = new Agent("[Config]\nraid=true\n[Customize]\nintelRsteVroc=true\n")
                .Device("rstcli", "-I -v", Volume)
                .Device("rstcli", "-I -v Volume0", Volume + "--DISKS IN VOLUME: Volume0 --\nID:            0-0-0-0\nID:            0-1-0-0\n")
                .Device("rstcli", "-I -d 0-0-0-0", disk("0-0-0-0", "Normal", "WD-1"))
                .Device("rstcli", "-I -d 0-1-0-0", disk("0-1-0-0", "Failed", "WD-2"))
                .Device("smartctl", "-i /dev/csmi0,0", csmi("WD-1"))
                .Device("smartctl", "-H /dev/csmi0,0", "SMART overall-health self-assessment test result: PASSED\n")
                .Device("smartctl", "-i /dev/csmi0,1", csmi("WD-2"))
                .Run();

            Assert.Contains(" Logical Volume0 type=Intel RSTe raid=1 disks=2 state=Normal\n", log);
            Assert.Contains(" Logical Volume0 disk 0-0-0-0 state=Normal sn=WD-1\n", log);
            Assert.Contains(" Logical Volume0 disk 0-1-0-0 state=Failed sn=WD-2\n", log);
            Assert.Contains(" HD0,0 sn=WD-1 health=OK fw=01.01A01\n", log);
            Assert.Contains(" HD0,1 sn=WD-2 health=N/A fw=01.01A01\n", log);
            Assert.DoesNotContain(" HD0,2 ", log);
        }

        /// <summary>
        /// In the first row, Volume1 never reaches Cache Policy; in the second, it has a
        /// non-numeric disk count. Either way only Volume0 is kept.
        /// </summary>
        [Theory]
        [InlineData(Volume + "--VOLUME INFORMATION--\nName: Volume1\nRaid Level: 0\nState: Normal\n")]
        [InlineData(Volume + "--VOLUME INFORMATION--\nName: Volume1\nNum Disks: two\nCache Policy: Off\n" + Volume)]
        public void VolumesEndAtCachePolicyAndAtABadDiskCount(string output)
        {
            new Agent().Device("rstcli", "-I -v", output);

            List<IntelRSTeInfo> volumes = new IntelRSTCli(Agent.Tool("rstcli")).getVolume();

            Assert.Equal("Volume0", Assert.Single(volumes).getVolumeName());
        }

        [Fact]
        public void DiskIdsStateAndSerial()
        {
            // The ID before the DISKS IN VOLUME header is ignored. The disk's state and serial
            // come from inside its DISK INFORMATION block, not from the lines around it.
            new Agent()
                .Device("rstcli", "-I -v Volume0", Volume + "ID: 9-9-9-9\n--DISKS IN VOLUME: Volume0 --\nID: 0-0-0-0\nState: Normal\nID: 0-1-0-0\n")
                .Device("rstcli", "-I -d 0-0-0-0", "State: Failed\nSerial Number: X\n" + disk("0-0-0-0", "Normal", "AB:12:CD") + "State: Failed\n");
            IntelRSTCli rstcli = new IntelRSTCli(Agent.Tool("rstcli"));

            Assert.Equal(new List<string> { "0-0-0-0", "0-1-0-0" }, rstcli.getDisk("Volume0"));
            Assert.Equal("Normal", rstcli.getDiskState("0-0-0-0"));
            // Colons are dropped from the serial, so "AB:12:CD" becomes "AB12CD".
            Assert.Equal("AB12CD", rstcli.getDiskSN("0-0-0-0"));
        }
    }
}
