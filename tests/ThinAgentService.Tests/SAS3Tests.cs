/*
 * Checks the sas3ircu reader on recorded "list" and "0 display" output built from the helpers
 * below. The helpers stack controller, volume, physical device and enclosure sections in the order
 * display prints them. Full reports check the labelled lines and that a throwing part leaves the
 * rest of the report intact. The theories call SAS3ircu directly to pin how state text maps to the
 * Const statuses.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace ThinAgentService.Tests
{
    public class SAS3Tests
    {
        /// <summary>
        /// Enables the SAS3 part; without these keys, OnStart leaves sas3ircu null.
        /// </summary>
        const string Sas3On = "[Config]\nraid=true\n[Customize]\nraidCard3rdParty=true\n";
        /// <summary>
        /// The index table that getControllerIndexList reads, with one controller at index 0.
        /// </summary>
        const string List = "         Adapter      Vendor  Device\n Index    Type          ID      ID\n   0     SAS3008       1000h   97h\n";

        static string controller(string raid)
        {
            return "Controller information\n  Controller type : SAS3008\n  BIOS version : 8.37.00.00\n  Firmware version : 16.00.01.00\n"
                + "  Channel description : 1 Serial Attached SCSI\n  RAID Support : " + raid + "\nIR Volume information\n";
        }

        static string volume(string status, string slots)
        {
            // slots holds the PHY lines that name the member disks as enclosure:slot.
            return "IR volume 1\n  Volume ID : 286\n  Status of volume : " + status + "\n  RAID level : RAID1\n  Size (in MB) : 952729\n" + slots;
        }

        static string disk(string slot, string state)
        {
            // The serial ends in the slot number, so each disk's line can be told apart.
            return "Device is a Hard disk\n  Enclosure # : 2\n  Slot # : " + slot + "\n  State : " + state + "\n  Size (in MB)/(in sectors) : 953869/1953525167\n"
                + "  Manufacturer : ATA\n  Model Number : ST1000NM0033\n  Firmware Revision : SN06\n  Serial No : Z1W4A00" + slot + "\n  Drive Type : SATA_HDD\n";
        }

        /// <summary>
        /// volumes is passed empty for a controller without RAID support.
        /// </summary>
        static string display(string raid, string volumes, string disks)
        {
            return controller(raid) + volumes + "------\nPhysical device information\n" + disks + "Enclosure information\n  Enclosure# : 1\n";
        }

        [Fact]
        public void ControllerVolumeAndDisks()
        {
            string log = new Agent(Sas3On)
                .Device("sas3ircu", "list", List)
                .Device("sas3ircu", "0 display", display("Yes", volume("Okay (OKY)", "  PHY[0] Enclosure#/Slot# : 2:0\n  PHY[1] Enclosure#/Slot# : 2:1\n"),
                    disk("0", "Optimal (OPT)") + disk("1", "Optimal (OPT)") + disk("2", "Hot Spare (HSP)")))
                .Run();

            Assert.Contains(" BRCM_IR_CNTL 0 type=SAS3008 bios=8.37.00.00 fw=16.00.01.00 desc=1 Serial Attached SCSI raid=True\n", log);
            // The volume is named by controller and volume ID, 0-286. Size is MB divided by 1024
            // and cut to two places: 952729 gives 930.399…, logged as 930.39. Members become C,
            // controller, E, enclosure, S, slot, so 2:0 gives C0E2S0.
            Assert.Contains(" BRCM_IR_VD 0-286 status=OK detail=Okay raid=RAID1 size=930.39 map=37 disks=C0E2S0,C0E2S1\n", log);
            // Disk size 953869 MB gives 931.51 the same way. "Optimal (OPT)" yields status OK with
            // detail Optimal, and "Hot Spare (HSP)" yields OK with detail HotSpare.
            Assert.Contains(" BRCM_IR_PD C0E2S0 type=HDD model=ST1000NM0033 maker=ATA sn=Z1W4A000 fw=SN06 size=931.51 status=OK detail=Optimal\n", log);
            Assert.Contains(" BRCM_IR_PD C0E2S2 type=HDD model=ST1000NM0033 maker=ATA sn=Z1W4A002 fw=SN06 size=931.51 status=OK detail=HotSpare\n", log);
        }

        [Fact]
        public void ControllerWithoutRaidSupportUsesTheITLabels()
        {
            string log = new Agent(Sas3On)
                .Device("sas3ircu", "list", List)
                .Device("sas3ircu", "0 display", display("No", "", disk("4", "Ready (RDY)")))
                .Run();

            // RAID Support No switches the controller and disk lines to the IT labels, and no
            // volume lines are written.
            Assert.Contains(" BRCM_IT_CNTL 0 type=SAS3008 ", log);
            Assert.Contains(" BRCM_IT_PD C0E2S4 type=HDD ", log);
            Assert.DoesNotContain(" BRCM_IR_", log);
        }

        [Fact]
        public void MalformedSlotGoesToErrLogAndTheReportGoesOn()
        {
            // Slot "x" makes getDisk throw in the middle of the SAS3 part.
            Agent agent = new Agent(Sas3On).Device("sas3ircu", "list", List).Device("sas3ircu", "0 display", display("Yes", "", disk("x", "Optimal (OPT)")));
            string log = agent.Run();

            // The controller line written before the throw stays in tas.log, and the OS line shows
            // the later parts still ran. The error line carries the part name SAS3, then the
            // message.
            Assert.Contains(" BRCM_IR_CNTL 0 ", log);
            Assert.Contains(" OS ", log);
            Assert.Contains(" SAS3 [SAS3] getDisk: ", agent.Err);
        }

        [Fact]
        public void ControllerListAndRaidSupport()
        {
            // The row at index 2 has another adapter type and is left out of the list.
            Agent agent = new Agent().Device("sas3ircu", "list", List + "   1     SAS3008       1000h   97h\n   2     SAS3108       1000h   97h\n");
            SAS3ircu sas3 = new SAS3ircu(Agent.Tool("sas3ircu"));

            Assert.Equal(new List<string> { "0", "1" }, sas3.getControllerIndexList());
            foreach (string raid in new[] { "Yes", "yes", "No" })
            {
                // Recording again overwrites the file, so the same SAS3ircu reads each new output.
                // Only "Yes" in exactly that case gives RAID support.
                agent.Device("sas3ircu", "0 display", controller(raid));
                Assert.Equal(raid == "Yes", sas3.getController("0").getRaidSupport());
            }
        }

        [Theory]
        [InlineData("Degraded (DGD)", Const.STATUS_WARNING)]
        [InlineData("Okay (OKY)", Const.STATUS_OK)]
        [InlineData("Online", Const.STATUS_OK)]
        [InlineData("Initializing (INIT)", Const.STATUS_OK)]
        [InlineData("Failed (FLD)", Const.STATUS_FAIL)]
        [InlineData("Missing (MIS)", Const.STATUS_MISSING)]
        [InlineData("Inactive (INA)", Const.STATUS_UNKNOWN)]
        public void VolumeStatus(string text, string status)
        {
            // The Missing case has no PHY lines, so its member list is expected empty.
            string slots = status == Const.STATUS_MISSING ? "" : "  PHY[0] Enclosure#/Slot# : 2:0\n";
            new Agent().Device("sas3ircu", "0 display", display("Yes", volume(text, slots), ""));

            // getVolume takes both the index string and the parsed short, as reportSAS3 passes
            // them.
            SAS3ircuInfo info = Assert.Single(new SAS3ircu(Agent.Tool("sas3ircu")).getVolume("0", 0));

            Assert.Equal(status, info.getVolumeStatus());
            Assert.Equal(slots == "" ? new List<string>() : new List<string> { "C0E2S0" }, info.getDiskLists());
        }

        [Theory]
        [InlineData("Optimal (OPT)", Const.STATUS_OK)]
        [InlineData("Online (ONL)", Const.STATUS_OK)]
        [InlineData("Hot Spare (HSP)", Const.STATUS_OK)]
        [InlineData("Ready (RDY)", Const.STATUS_OK)]
        [InlineData("Degraded (DGD)", Const.STATUS_WARNING)]
        [InlineData("Failed (FLD)", Const.STATUS_FAIL)]
        [InlineData("Missing (MIS)", Const.STATUS_MISSING)]
        [InlineData("Standby (SBY)", Const.STATUS_MISSING)]
        [InlineData("Optimal Rebuilding", Const.STATUS_UNKNOWN)]
        public void DiskState(string text, string status)
        {
            // "Optimal Rebuilding" maps to Unknown, while Standby counts as Missing.
            new Agent().Device("sas3ircu", "0 display", display("Yes", "", disk("3", text)));

            Assert.Equal(status, Assert.Single(new SAS3ircu(Agent.Tool("sas3ircu")).getDisk("0", 0)).getStatus());
        }
    }
}
