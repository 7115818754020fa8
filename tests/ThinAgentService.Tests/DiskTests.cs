/*
 * Checks the drive readers against smartctl output recorded through Agent.Device, which files each
 * output by tool and arguments such as "-i /dev/pd0". Two cases run a whole report and look for
 * the HD and NVMe lines. The rest build a Smartctl on the same tool and call its readers directly,
 * pinning how health, identity fields and temperature are picked out of the text.
 */
using Xunit;

namespace ThinAgentService.Tests
{
    public class DiskTests
    {
        /// <summary>
        /// The prefix of the health line that getStatus and getRaidStatus look for; the Unknown
        /// cases below lack it.
        /// </summary>
        const string Health = "SMART overall-health self-assessment test result: ";

        /// <summary>
        /// Puts "SMART support is: Enabled" after the fields, which the readers require, as
        /// ReadersNeedSmartEnabledAfterTheirLine shows.
        /// </summary>
        static string info(string sn, string fw, string rpm)
        {
            return "Serial Number:    " + sn + "\nFirmware Version: " + fw + "\nRotation Rate:    " + rpm + "\nSMART support is: Enabled\n";
        }

        [Fact]
        public void PhysicalDisks()
        {
            // Records three drives: pd0 spins, pd1 is solid state and fails its health check, and
            // pd2's only output mentions a USB bridge. Nothing is recorded for pd3, so its serial
            // is unknown and reportDisks stops there.
            string log = new Agent()
                .Device("smartctl", "-i /dev/pd0", info("ZC1A", "TN03", "7200 rpm"))
                .Device("smartctl", "-H /dev/pd0", Health + "PASSED\n")
                .Device("smartctl", "-A /dev/pd0", "194 Temperature_Celsius 0x0022 036 045 000 Old_age Always - 36 (0 18 0 0 0)\n")
                .Device("smartctl", "-i /dev/pd1", info("S45P", "HXT7", "Solid State Device"))
                .Device("smartctl", "-H /dev/pd1", Health + "FAILED!\n")
                .Device("smartctl", "-A /dev/pd1", "Current Drive Temperature:     41 C\n")
                .Device("smartctl", "-i /dev/pd2", "/dev/pd2: Unknown USB bridge [0x152d:0x0578 (0x100)]\n")
                .Run();

            // The temperature is the raw value 36 of attribute 194. PASSED maps to OK and FAILED!
            // maps to Fail.
            Assert.Contains(" HD0 type=HDD sn=ZC1A health=OK fw=TN03 rpm=7200 temp=36\n", log);
            Assert.Contains(" HD1 type=SSD sn=S45P health=Fail fw=HXT7 rpm=Solid State Device temp=41\n", log);
            // A USB drive is logged with every field N/A rather than ending the scan.
            Assert.Contains(" HD2 type=USB sn=N/A health=N/A fw=N/A rpm=N/A temp=N/A\n", log);
            Assert.DoesNotContain(" HD3 ", log);
        }

        [Fact]
        public void NVMeDrives()
        {
            // NVMeLib records give the serial and smart text for each nvme index, and smartctl's
            // nvme records give health and temperature.
            string log = new Agent()
                .Device("NVMeLib", "nvme0", "S4EV01\nCritical Warning: 0x00\n")
                .Device("NVMeLib", "nvme1", "S4EV02\nCritical Warning: 0x04\n")
                .Device("smartctl", "-H /dev/nvme0", Health + "PASSED\n")
                .Device("smartctl", "-A /dev/nvme0", "Critical Warning: 0x00\nTemperature:      35 Celsius\n")
                .Device("smartctl", "-H /dev/nvme1", Health + "FAILED!\n")
                .Device("smartctl", "-A /dev/nvme1", "Temperature:      44 Celsius\n")
                .Run();

            // As expected here, the first line of the NVMeLib output becomes sn and the rest
            // becomes smart.
            Assert.Contains(" NVMe0 sn=S4EV01 health=OK temp=35 smart=Critical Warning: 0x00\n", log);
            Assert.Contains(" NVMe1 sn=S4EV02 health=Fail temp=44 smart=Critical Warning: 0x04\n", log);
            Assert.DoesNotContain(" NVMe2 ", log);
        }

        /// <summary>
        /// PASSED gives OK, or Warning when a marginal-attributes line follows it. Text without the
        /// full prefix is Unknown even when it carries "test result: PASSED".
        /// </summary>
        [Theory]
        [InlineData(Health + "PASSED\n\n", Const.STATUS_OK)]
        [InlineData(Health + "PASSED\nPlease note the following marginal Attributes:\n", Const.STATUS_WARNING)]
        [InlineData(Health + "FAILED!\n", Const.STATUS_FAIL)]
        [InlineData("SMART overall-health self-assessment: unknown\n", Const.STATUS_UNKNOWN)]
        [InlineData("SMART support is: Unavailable\ntest result: PASSED\n", Const.STATUS_UNKNOWN)]
        public void HealthOfDiskAndCsmiDisk(string output, string status)
        {
            // The same output under pd0 and csmi0,0 lets one row check both getStatus and
            // getRaidStatus.
            new Agent().Device("smartctl", "-H /dev/pd0", output).Device("smartctl", "-H /dev/csmi0,0", output);
            Smartctl smartctl = new Smartctl(Agent.Tool("smartctl"));

            Assert.Equal(status, smartctl.getStatus(0, 1));
            Assert.Equal(status, smartctl.getRaidStatus("0,0"));
        }

        [Fact]
        public void HealthOfType2ReadsNVMe()
        {
            // pd0 says FAILED! and nvme0 says PASSED, so an OK result proves that kind 2 reads
            // /dev/nvme0.
            new Agent().Device("smartctl", "-H /dev/pd0", Health + "FAILED!\n").Device("smartctl", "-H /dev/nvme0", Health + "PASSED\n");

            Assert.Equal(Const.STATUS_OK, new Smartctl(Agent.Tool("smartctl")).getStatus(0, 2));
        }

        /// <summary>
        /// Fields count only when "SMART support is: Enabled" comes after them; Disabled, or
        /// Enabled placed first, gives N/A. The rotation value keeps only the number, 7200.
        /// </summary>
        [Theory]
        [InlineData("Serial Number: S1\nFirmware Version: F1\nRotation Rate: 7200 rpm\nSMART support is: Enabled\n", "S1", "F1", "7200")]
        [InlineData("Serial Number: S1\nFirmware Version: F1\nRotation Rate: 7200 rpm\nSMART support is: Disabled\n", "N/A", "N/A", "N/A")]
        [InlineData("SMART support is: Enabled\nSerial Number: S1\nFirmware Version: F1\nRotation Rate: 7200 rpm\n", "N/A", "N/A", "N/A")]
        public void ReadersNeedSmartEnabledAfterTheirLine(string output, string sn, string fw, string rpm)
        {
            new Agent().Device("smartctl", "-i /dev/pd0", output).Device("smartctl", "-i /dev/csmi0,0", output);
            Smartctl smartctl = new Smartctl(Agent.Tool("smartctl"));

            Assert.Equal(fw, smartctl.getFW(0));
            Assert.Equal(rpm, smartctl.getRPM(0));
            Assert.Equal(sn, smartctl.getRaidSN("0,0"));
            Assert.Equal(fw, smartctl.getRaidFW("0,0"));
        }

        /// <summary>
        /// Attribute 194 wins over 190 (38, not 36), Current Drive Temperature wins over Drive Trip
        /// Temperature, and output with neither gives N/A.
        /// </summary>
        [Theory]
        [InlineData("190 Airflow_Temperature_Cel 0x0022 064 055 040 Old_age Always - 36\n194 Temperature_Celsius 0x0022 036 045 000 Old_age Always - 38\n", "38")]
        [InlineData("Current Drive Temperature:     40 C\nDrive Trip Temperature:        65 C\n", "40")]
        [InlineData("Critical Warning: 0x00\n", "N/A")]
        public void Temperature(string output, string temperature)
        {
            new Agent().Device("smartctl", "-A /dev/pd0", output);

            Assert.Equal(temperature, new Smartctl(Agent.Tool("smartctl")).getTemperatureC_HDD(0));
        }
    }
}
