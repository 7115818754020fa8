/*
 * Drives whole service runs through Agent and reads the log files back. The cases cover a smartctl
 * path that does not exist, timer ticks ending at OnStop, the CPU and OS lines, how updateFreq is
 * parsed and clamped, and which RAID parts the ini keys switch on.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace ThinAgentService.Tests
{
    public class ServiceTests
    {
        [Fact]
        public void MissingSmartctlGoesToErrLogAndTheReportGoesOn()
        {
            // This line has no section header, so it lands in the [Path] section Agent writes
            // first and, coming later, overrides its smartPath.
            Agent agent = new Agent("smartPath=/nowhere/smartctl.exe\n");
            string log = agent.Run();

            Assert.Contains(" Start version " + Const.VERSION + " build " + Const.BUILD, log);
            Assert.Matches(" OS .+;", log);
            Assert.Matches(" CPU -?\\d+;", log);
            Assert.DoesNotContain(" HD0 ", log);
            // The failure is logged under the disk part with the missing path, while the OS and
            // CPU parts still write their lines.
            Assert.Matches(" disk .*/nowhere/smartctl.exe", agent.Err);
        }

        [Fact]
        public void TimerReportsUntilStop()
        {
            Agent agent = new Agent("[Config]\nupdateFreq=1000\n");
            agent.StartService();
            // Waits up to 50 × 100 ms for the first tick's CPU line.
            for (int i = 0; i < 50 && !agent.Log.Contains(" CPU "); i++)
            {
                Thread.Sleep(100);
            }
            agent.StopService();
            string stopped = agent.Log;
            // Sleeps past another 1000 ms interval; an unchanged log shows that no tick wrote
            // after OnStop and that the stop line stays last.
            Thread.Sleep(1500);

            Assert.Contains(" CPU ", stopped);
            Assert.EndsWith(" Stop version " + Const.VERSION + " build " + Const.BUILD + Environment.NewLine, stopped);
            Assert.Equal(stopped, agent.Log);
        }

        [Fact]
        public void CpuLoadIsAPercent()
        {
            int load = int.Parse(Regex.Match(new Agent().Run(), " CPU (-?\\d+);").Groups[1].Value);

            Assert.InRange(load, 0, 100);
        }

        [Fact]
        public void OsNameAndVersion()
        {
            // The expected version is the first three numbers of /proc/sys/kernel/osrelease.
            Match release = Regex.Match(File.ReadAllText("/proc/sys/kernel/osrelease"), "^(\\d+)\\.(\\d+)\\.(\\d+)");

            Assert.Contains(" OS Microsoft Windows Server 2008 R2 Standard Service Pack 1;" + release.Groups[1] + "." + release.Groups[2] + "." + release.Groups[3] + Environment.NewLine, new Agent().Run());
        }

        /// <summary>
        /// An empty or non-numeric value falls back to DEFAULT_FREQ, 10 and 3600000 are clamped to
        /// the bounds, and 2500 is kept.
        /// </summary>
        [Theory]
        [InlineData("", Const.DEFAULT_FREQ)]
        [InlineData("updateFreq=often", Const.DEFAULT_FREQ)]
        [InlineData("updateFreq=10", Const.MIN_FREQ)]
        [InlineData("updateFreq=3600000", Const.MAX_FREQ)]
        [InlineData("updateFreq=2500", 2500)]
        public void UpdateFreq(string line, int freq)
        {
            Assert.Contains(", report every " + freq + " ms", new Agent("[Config]\n" + line + "\n").Run());
        }

        [Theory]
        [InlineData("raid=true\n[Customize]\nintelRsteVroc=true", true, false)]
        [InlineData("raid=true\n[Customize]\nraidCard3rdParty=true", false, true)]
        [InlineData("raid=false\n[Customize]\nintelRsteVroc=true\nraidCard3rdParty=true", false, false)]
        public void RaidPartsRunOnlyWhenTheKeysSaySo(string config, bool rste, bool sas3)
        {
            // Both tools have records in every case, so only the ini keys decide which parts
            // write. raid=false turns both parts off even with both [Customize] keys set.
            string log = new Agent("[Config]\n" + config + "\n")
                .Device("rstcli", "-I -v", "VOLUME INFORMATION\nName: V0\nCache Policy: Off\n")
                .Device("sas3ircu", "list", "  0  SAS3008  1000h  97h\n")
                .Device("sas3ircu", "0 display", "Controller information\n  RAID Support : Yes\nIR Volume information\n")
                .Run();

            Assert.Equal(rste, log.Contains(" " + Const.VOLUME_LABEL + " V0 "));
            Assert.Equal(sas3, log.Contains(" " + Const.SAS3_CTRL_LABEL + " 0 "));
        }
    }
}
