/*
 * Holds the parsed result for one controller, one RAID volume or one physical disk. Each kind
 * lives in its own private fixed-layout struct and is reached through its own set/get methods. One
 * instance carries all three structs, but SAS3ircu fills only the group matching the section it is
 * reading and leaves the others at their defaults. The constructor gives volume and disk status
 * "N/A", presence true, check false and size 0. It also gives the controller description an empty
 * string and creates the volume's disk list, which setDiskLists then appends to.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ThinAgentService
{
    class SAS3ircuInfo
    {
        // disk define
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct HDDINFOEX
        {
            // display info
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string uName;
            /// <summary>
            /// getDisk stores here the part of the drive type after its first underscore. When
            /// marshalled, only three characters fit in these 4 bytes.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 4)]
            public string hddType;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string model;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string manufacture;
            /// <summary>
            /// Set by getDisk to the reported size divided by 1024 and truncated to two decimals.
            /// It stays 0 if no size line was read.
            /// </summary>
            public float size;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string status;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string detailStatus;
            /// <summary>
            /// getDisk builds this as "C" + controller index + "E" + enclosure + "S" + slot, e.g.
            /// C0E2S5. That is the same form getVolume uses for disk-list entries, so volumes and
            /// disks can be matched by plain string comparison.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string location;
            /// <summary>
            /// 21 bytes when marshalled leave room for at most 20 characters of serial number.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 21)]
            public string serialNum;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string fw;
            public bool presence;

            // custom
            public short mappingIndex;
            /// <summary>
            /// Enclosure and slot come from getDisk through Int16.Parse, so a value above 32767 or
            /// a non-numeric value throws while parsing instead of landing here.
            /// </summary>
            public short enclosureId;
            public short slotId;
            /// <summary>
            /// getDisk sets this after the record is already in its result list. The list holds the
            /// same object, so the value still shows up there.
            /// </summary>
            public short controllerIndex;
            public bool check;
        };

        // controller define
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct CONTROLLERINFOEX
        {
            // display info
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string ctrlType;
            /// <summary>
            /// BIOS and firmware versions keep at most 15 characters each when marshalled.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string bios;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string fw;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string descrpt;

            // custom
            public short mappingIndex;
            /// <summary>
            /// getController sets the controller index only when it reaches the IR volume heading.
            /// If the output ends first, the index keeps its default of 0.
            /// </summary>
            public short index;
            /// <summary>
            /// True only when the RAID support value reads exactly "Yes" after trimming. Any other
            /// spelling, including "yes", gives false.
            /// </summary>
            public bool raid;
        };

        // volume define
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct RAIDINFOEX
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string volumeName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string status;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string detailStatus;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)]
            public string raidLv;
            /// <summary>
            /// Volume size in the same scaled form as the disk size: the reported value divided by
            /// 1024 and truncated to two decimals.
            /// </summary>
            public float size;

            /// <summary>
            /// Unlike the short indices elsewhere, this is an int. getVolume sets it to 323 minus
            /// the volume ID, e.g. ID 286 gives 37.
            /// </summary>
            public int mappingIndex;
            public short controllerIndex;
            public bool presence;
            /// <summary>
            /// Each entry is a disk id in the C&lt;controller&gt;E&lt;enclosure&gt;S&lt;slot&gt;
            /// form. A volume whose status is Missing gets an empty list.
            /// </summary>
            public List<string> diskList;
            public bool check;
        };

        /// <summary>
        /// Every instance owns its own three structs, and the constructor fills the defaults that
        /// the parser later overwrites field by field.
        /// </summary>
        private RAIDINFOEX mRaidInfoEx = new RAIDINFOEX();
        private CONTROLLERINFOEX mCtrlInfoEx = new CONTROLLERINFOEX();
        private HDDINFOEX mHddInfoEx = new HDDINFOEX();

        public SAS3ircuInfo() 
        {
            // The list must exist before setDiskLists runs, since that method appends to it rather
            // than assigning it.
            mRaidInfoEx.diskList = new List<string>();
            mRaidInfoEx.status = "N/A";
            mRaidInfoEx.detailStatus = "N/A";
            mRaidInfoEx.presence = true;
            mRaidInfoEx.check = false;
            mRaidInfoEx.size = 0;

            mCtrlInfoEx.descrpt = "";

            mHddInfoEx.status = "N/A";
            mHddInfoEx.detailStatus = "N/A";
            mHddInfoEx.presence = true;
            mHddInfoEx.size = 0;
            mHddInfoEx.check = false;
        }

        public void setVolumeName(string name) 
        {
            mRaidInfoEx.volumeName = name;
        }

        public string getVolumeName()
        {
            return mRaidInfoEx.volumeName;
        }

        public void setVolumeStatus(string status) 
        {
            mRaidInfoEx.status = status;
        }

        public string getVolumeStatus() 
        {
            return mRaidInfoEx.status;
        }

        public void setVolumeDetailStatus(string status) 
        {
            mRaidInfoEx.detailStatus = status;
        }

        public string getVolumeDetailStatus() 
        {
            return mRaidInfoEx.detailStatus;
        }

        public void setRaidLv(string lv) 
        {
            mRaidInfoEx.raidLv = lv;
        }

        public string getRaidLv()
        {
            return mRaidInfoEx.raidLv;
        }

        public void setVolumeSize(float size) 
        {
            mRaidInfoEx.size = size;
        }

        public float getVolumeSize()
        {
            return mRaidInfoEx.size;
        }

        /// <summary>
        /// Appends rather than replaces, so two calls join both inputs, and an empty argument
        /// leaves the entries unchanged. A null argument makes AddRange throw
        /// ArgumentNullException.
        /// </summary>
        public void setDiskLists(List<string> ids) 
        {
            mRaidInfoEx.diskList.AddRange(ids);
        }

        /// <summary>
        /// Returns the record's own list, not a copy, so a caller that edits it edits the record.
        /// </summary>
        public List<string> getDiskLists()
        {
            return mRaidInfoEx.diskList;
        }

        public void setVolumePresence(bool exist) 
        {
            mRaidInfoEx.presence = exist;
        }

        public bool getVolumePresence() 
        {
            return mRaidInfoEx.presence;
        }

        /// <summary>
        /// The volume mapping index is an int, while setMappingIndex and setHddMappingIndex take
        /// shorts.
        /// </summary>
        public void setVolumeMappingIndex(int index) 
        {
            mRaidInfoEx.mappingIndex = index;
        }

        public int getVolumeMappingIndex() 
        {
            return mRaidInfoEx.mappingIndex;
        }

        public void setVolumeCheck(bool check)
        {
            mRaidInfoEx.check = check;
        }

        public bool getVolumeCheck()
        {
            return mRaidInfoEx.check;
        }

        public void setVolumeCtrlIndex(short index)
        {
            mRaidInfoEx.controllerIndex = index;
        }

        public short getVolumeCtrlIndex() 
        {
            return mRaidInfoEx.controllerIndex;
        }

        public void setCtrlType(string type) 
        {
            mCtrlInfoEx.ctrlType = type;
        }

        public string getCtrlType()
        {
            return mCtrlInfoEx.ctrlType;
        }

        public void setBiosVer(string bios)
        {
            mCtrlInfoEx.bios = bios;
        }

        public string getBiosVer() 
        {
            return mCtrlInfoEx.bios;
        }

        public void setFwVer(string fw) 
        {
            mCtrlInfoEx.fw = fw;
        }

        public string getFwVer()
        {
            return mCtrlInfoEx.fw;
        }

        public void setDescription(string desc)
        {
            mCtrlInfoEx.descrpt = desc;
        }

        public string getDescription() 
        {
            return mCtrlInfoEx.descrpt;
        }

        /// <summary>
        /// Controller mapping index, stored as a short.
        /// </summary>
        public void setMappingIndex(short index) 
        {
            mCtrlInfoEx.mappingIndex = index;
        }

        /// <summary>
        /// Widens the stored short to int on return.
        /// </summary>
        public int getMappingIndex()
        {
            return mCtrlInfoEx.mappingIndex;
        }

        /// <summary>
        /// The controller's own index, set by getController from its index argument.
        /// </summary>
        public void setIndex(short index) 
        {
            mCtrlInfoEx.index = index;
        }

        public short getIndex() 
        {
            return mCtrlInfoEx.index;
        }

        public void setRaidSupport(bool support)
        {
            mCtrlInfoEx.raid = support;
        }
        
        public bool getRaidSupport()
        {
            return mCtrlInfoEx.raid;
        }
        
        public void setHddType(string type)
        {
            mHddInfoEx.hddType = type;
        }

        public string getHddType()
        {
            return mHddInfoEx.hddType;
        }

        public void setModel(string model) 
        {
            mHddInfoEx.model = model;
        }

        public string getModel()
        {
            return mHddInfoEx.model;
        }

        public void setSize(float size) 
        {
            mHddInfoEx.size = size;
        }

        public float getSize() 
        {
            return mHddInfoEx.size;
        }

        public void setStatus(string status) 
        {
            mHddInfoEx.status = status;
        }

        public string getStatus()
        {
            return mHddInfoEx.status;
        }
        
        public void setDetailStatus(string status)
        {
            mHddInfoEx.detailStatus = status;
        }

        public string getDetailStatus()
        {
            return mHddInfoEx.detailStatus;
        }

        public void setLocation(string location) 
        {
            mHddInfoEx.location = location;
        }
        
        public string getLocation()
        {
            return mHddInfoEx.location;
        }

        public void setSN(string sn) 
        {
            mHddInfoEx.serialNum = sn;
        }

        public string getSN()
        {
            return mHddInfoEx.serialNum;
        }

        public void setHddFwVer(string fw) 
        {
            mHddInfoEx.fw = fw;
        }

        public string getHddFwVer()
        {
            return mHddInfoEx.fw;
        }

        public void setPresence(bool exist) 
        {
            mHddInfoEx.presence = exist;
        }

        public bool getPresence()
        {
            return mHddInfoEx.presence;
        }

        /// <summary>
        /// Disk mapping index, kept separate from the volume and controller mapping indices.
        /// </summary>
        public void setHddMappingIndex(short index) 
        {
            mHddInfoEx.mappingIndex = index;
        }

        public short getHddMappingIndex()
        {
            return mHddInfoEx.mappingIndex;
        }

        public void setEnclosureID(short index) 
        {
            mHddInfoEx.enclosureId = index;
        }

        public short getEnclosureID()
        {
            return mHddInfoEx.enclosureId;
        }

        public void setSlotId(short index) 
        {
            mHddInfoEx.slotId = index;
        }

        public short getSlotId()
        {
            return mHddInfoEx.slotId;
        }

        public void setManufacture(string manufacture)
        {
            mHddInfoEx.manufacture = manufacture;
        }
        
        public string getManufacture()
        {
            return mHddInfoEx.manufacture;
        }

        public void setCheck(bool check)
        {
            mHddInfoEx.check = check;
        }

        public bool getCheck()
        {
            return mHddInfoEx.check;
        }

        /// <summary>
        /// The controller a disk belongs to; the same number is also the leading C part of its
        /// location string.
        /// </summary>
        public void setHddCtrlIndex(short index) 
        {
            mHddInfoEx.controllerIndex = index;
        }

        public short getHddCtrlIndex()
        {
            return mHddInfoEx.controllerIndex;
        }

        /// <summary>
        /// Unique display name of a disk, kept in 32 bytes when marshalled, i.e. at most 31
        /// characters.
        /// </summary>
        public void setUniqueName(string name) 
        {
            mHddInfoEx.uName = name;
        }

        public string getUniqueName() 
        {
            return mHddInfoEx.uName;
        }
    }
}
