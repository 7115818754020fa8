/*
 * Holds one disk's type, name, path, space figures, status, index, slot, serial number and two
 * flags. They live in a private fixed-layout struct and are reached only through paired set/get
 * methods. Each setter overwrites one struct field and the matching getter reads it back, with no
 * checks or conversions. A new instance starts with zero sizes, presence true and check false.
 */
using System.Runtime.InteropServices;

namespace ThinAgentService
{
    public class HDDInfo
    {
        /// <summary>
        /// Sequential layout with Pack = 1 keeps the fields in declaration order with no padding
        /// when the struct is marshalled. Each ByValTStr string then takes exactly SizeConst bytes
        /// of ANSI text including its terminator, so a longer value is cut to SizeConst - 1
        /// characters.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct HDDINFOEX
        {
            public short hddType;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string hddName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string hddPath;
            public long freeSpace;
            public long usedSpace;
            public long totalSpace;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string status;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 4)]
            public string index;
            public int slotId;
            /// <summary>
            /// When marshalled, 21 bytes leave room for a serial number of at most 20 characters.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 21)]
            public string serialNum;
            public bool presence;
            public bool check;
        };

        /// <summary>
        /// A value-type field, so setters change this one copy in place and getters hand back
        /// single members, never the whole struct.
        /// </summary>
        private HDDINFOEX mHddInfoEx = new HDDINFOEX();

        /// <summary>
        /// The string fields are not touched here, so getHddName, getHddPath, getStatus, getIndex
        /// and getSN return null until their setters run.
        /// </summary>
        public HDDInfo()
        {
            mHddInfoEx.usedSpace = 0;
            mHddInfoEx.freeSpace = 0;
            mHddInfoEx.totalSpace = 0;
            mHddInfoEx.presence = true;
            mHddInfoEx.check = false;
        }

        public void setIndex(string index)
        {
            mHddInfoEx.index = index;
        }

        public string getIndex()
        {
            return mHddInfoEx.index;
        }

        public void setHddType(short type)
        {
            mHddInfoEx.hddType = type;
        }

        public short getHddType()
        {
            return mHddInfoEx.hddType;
        }

        public void setHddName(string name) 
        {
            mHddInfoEx.hddName = name;
        }

        public string getHddName()
        {
            return mHddInfoEx.hddName;
        }

        public void setHddPath(string path)
        {
            mHddInfoEx.hddPath = path;
        }

        public string getHddPath()
        {
            return mHddInfoEx.hddPath;
        }

        public void setFreeSpace(long size)
        {
            mHddInfoEx.freeSpace = size;
        }

        public long getFreeSpace()
        {
            return mHddInfoEx.freeSpace;
        }

        public void setUsedSpace(long size)
        {
            mHddInfoEx.usedSpace = size;
        }

        public long getUsedSpace()
        {
            return mHddInfoEx.usedSpace;
        }

        public void setTotalSpace(long size) 
        {
            mHddInfoEx.totalSpace = size;
        }

        public long getTotalSpace() 
        {
            return mHddInfoEx.totalSpace;
        }

        public void setStatus(string status) 
        {
            mHddInfoEx.status = status;
        }
        public string getStatus()
        {
            return mHddInfoEx.status;
        }

        public void setSlotId(int id) 
        {
            mHddInfoEx.slotId = id;
        }

        public int getSlotId()
        {
            return mHddInfoEx.slotId;
        }
        
        public void setSN(string sn) 
        {
            mHddInfoEx.serialNum = sn;
        }

        public string getSN() 
        {
            return mHddInfoEx.serialNum;
        }

        public void setPresence(bool exist) 
        {
            mHddInfoEx.presence = exist;
        }

        public bool getPresence()
        {
            return mHddInfoEx.presence;
        }

        public void setCheck(bool check)
        {
            mHddInfoEx.check = check;
        }

        public bool getCheck()
        {
            return mHddInfoEx.check;
        }
    }
}
