/*
 * Wraps a RAIDINFOEX struct that describes one RAID volume behind get and set methods. The
 * constructor fills in defaults, the setters overwrite fields in place, and setDiskLists adds to
 * the disk list instead of replacing it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ThinAgentService
{
    class IntelRSTeInfo
    {
        
        /// <summary>
        /// The MarshalAs sizes fix string buffer lengths only when the struct is marshalled to
        /// native memory; they do not limit strings assigned in managed code.
        /// </summary>
        public struct RAIDINFOEX
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public String hddType;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public String volumeName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public String status;
            public short hddNum;
            public short raidLv;
            public List<String> diskList;
        };

        /// <summary>
        /// Held by value inside this object, so each setter changes this copy directly.
        /// </summary>
        private RAIDINFOEX mRaidInfoEx = new RAIDINFOEX();

        /// <summary>
        /// hddNum and raidLv start at -1 and status at STATUS_UNKNOWN ("N/A") to mark values not
        /// yet set; volumeName stays null.
        /// </summary>
        public IntelRSTeInfo()
        {
            mRaidInfoEx.hddType = "Intel RSTe";
            mRaidInfoEx.diskList = new List<String>();
            mRaidInfoEx.hddNum = -1;
            mRaidInfoEx.raidLv = -1;
            mRaidInfoEx.status = Const.STATUS_UNKNOWN;
        }

        public void setHddType(String type)
        {
            mRaidInfoEx.hddType = type;
        }

        public String getHddType()
        {
            return mRaidInfoEx.hddType;
        }

        public void setVolumeName(String name)
        {
            mRaidInfoEx.volumeName = name;
        }

        public String getVolumeName()
        {
            return mRaidInfoEx.volumeName;
        }

        public void setStatus(String status)
        {
            mRaidInfoEx.status = status;
        }

        public String getStatus()
        {
            return mRaidInfoEx.status;
        }

        public void setHddNum(Int16 number)
        {
            mRaidInfoEx.hddNum = number;
        }

        public Int16 getHddNum()
        {
            return mRaidInfoEx.hddNum;
        }

        public void setRaidLv(Int16 lv)
        {
            mRaidInfoEx.raidLv = lv;
        }

        public Int16 getRaidLv()
        {
            return mRaidInfoEx.raidLv;
        }

        /// <summary>
        /// Appends rather than replaces, so two calls keep both lists, duplicates included; a null
        /// argument makes AddRange throw.
        /// </summary>
        public void setDiskLists(List<String> ids)
        {
            mRaidInfoEx.diskList.AddRange(ids);
        }

        /// <summary>
        /// Returns the stored list itself, so a caller's edits change this object's list.
        /// </summary>
        public List<String> getDiskLists()
        {
            return mRaidInfoEx.diskList;
        }
    }
}
