/*
 * Holds the constants that the agent's other classes share, grouped by use: byte item codes,
 * interval values, request codes, INI file names and keys, log and tool paths, status texts,
 * device labels, sizes and version strings. Smartctl returns several of the status texts, and its
 * own "N/A" fallback literal is the same text as STATUS_UNKNOWN.
 */
namespace ThinAgentService
{
    static class Const
    {

        /// <summary>
        /// The item codes run consecutively from 0xC0 to 0xD0 with no gaps or repeats, so each name
        /// maps to a distinct byte.
        /// </summary>
        public const byte OS_NAME = 0xC0;
        public const byte OS_VER = 0xC1;
        public const byte LAN_NUM = 0xC2;
        public const byte LAN = 0xC3;
        public const byte CPU_PERC = 0xC4;
        public const byte MEMORY_PERC = 0xC5;
        public const byte HDD_NUM = 0xC6;        
        public const byte HDD_PERC = 0xC7;    
        public const byte NETWORK_NUM = 0xC8;
        public const byte NETWORK_PERC = 0xC9;
        public const byte TIMESTAMP = 0xCA;
        public const byte USER_REQUEST = 0xCB;        
        public const byte TAS_INFO = 0xCC;
        public const byte NVME_NUM = 0xCD;
        public const byte NVME_PERC = 0xCE;
        public const byte COMMAND_REQUEST = 0xCF;
        public const byte COMMAND_RESPONSE = 0xD0;

        /// <summary>
        /// Interval values kept as plain ints; DEFAULT_FREQ (10000) lies inside the
        /// MIN_FREQ..MAX_FREQ range of 1000..60000, and MEMORY_FREQ equals MIN_FREQ.
        /// </summary>
        public const int DEFAULT_FREQ = 10000;
        public const int MEMORY_FREQ = 1000;
        public const int MIN_FREQ = 1000;
        public const int MAX_FREQ = 60000;
        public const int USER_REQUEST_FREQ = 5000;
        public const int COMMAND_REQUEST_FREQ = 5000;
        public const int BMC_RESTART_MONITOR_FREQ = 60000;
        public const int WATCHDOG_RESET_MONITOR_FREQ = 5000;

        /// <summary>
        /// Request codes overlap: STATUS_REQ and PAUSE_REQ are both 0x01, and RESUME_REQ and
        /// FREQ_REQ are both 0x02. The number alone does not tell the names in a pair apart, and
        /// one switch cannot use both names of a pair as case labels. From 0x03 to 0x09 each value
        /// is used once.
        /// </summary>
        public const int STATUS_REQ = 0x01;
        public const int PAUSE_REQ = 0x01;
        public const int RESUME_REQ = 0x02;
        public const int FREQ_REQ = 0x02;
        public const int CLEAR_REQ = 0x03;
        public const int COMMAND_REQ = 0x04;
        public const int RELOAD_REQ = 0x05;
        public const int REMOVE_NVME_REQ = 0x06;
        public const int LOCATE_NVME_REQ = 0x07;
        public const int STOP_NVME_REQ = 0x08;
        public const int RESCAN_NVME_REQ = 0x09;

        /// <summary>
        /// Name of the settings file, plus the section names (Path, Config, Customize) and the key
        /// names used with it.
        /// </summary>
        public const string INI_NAME = "tas.ini";        
        public const string PATH_SEC = "Path";
        public const string CONFIG_SEC = "Config";
        public const string UPDATE_FREQ_KEY = "updateFreq";
        public const string INSTALLED_PATH_KEY = "installedPath";
        public const string LOG_PATH_KEY = "logPath";
        public const string COMMAND_PATH_KEY = "commandPath";
        public const string ERR_LOG_PATH_KEY = "errLogPath";
        public const string SMART_PATH_KEY = "smartPath";
        public const string RSTCLI_PATH_KEY = "rstcliPath";
        public const string SAS3_PATH_KEY = "sas3Path";
        public const string RAID_KEY = "raid";
        public const string CUSTOMIZE_SEC = "Customize";        
        public const string NIC_STATUS_SEL_KEY = "nicStatusSel";
        public const string INTEL_RSTE_VROC_KEY = "intelRsteVroc";
        public const string RAID_CARD_3RD_PARTY_KEY = "raidCard3rdParty";
        public const string RAID_CARDS_KEY = "raidCards";

        /// <summary>
        /// Default file names for the three logs.
        /// </summary>
        public const string LOG_NAME = "tas.log";
        public const string ERR_LOG_NAME = "tas.err.log";
        public const string COMMAND_LOG_NAME = "tas.com.log";
        /// <summary>
        /// The smartctl locations are full Windows paths, while the two RAID tools are given only
        /// as bare executable names.
        /// </summary>
        public const string SMART_PATH = @"C:\Program Files\smartmontools\bin\smartctl.exe";
        public const string SMART_DIR_PATH = @"C:\Program Files\smartmontools";
        public const string RSTCLI_EXE_NAME = "rstcli.exe";
        public const string SAS3_EXE_NAME = "sas3ircu.exe";

        /// <summary>
        /// STATUS_UNKNOWN is "N/A", the same literal Smartctl uses as its default.
        /// Smartctl.getStatus and getRaidStatus return only STATUS_OK, STATUS_WARNING,
        /// STATUS_UNKNOWN or STATUS_FAIL from this group.
        /// </summary>
        public const string STATUS_WARNING = "PredictiveFailureAnalysis";
        public const string STATUS_UNKNOWN = "N/A";
        public const string STATUS_FAIL = "Fail";
        public const string STATUS_OK = "OK";
        public const string STATUS_DEGRADED = "Degraded";
        public const string STATUS_INIT = "Initializing";
        public const string STATUS_VERIFY = "Verifying";
        public const string STATUS_REPAIR = "Verifying and repairing";
        public const string STATUS_REBUILD = "Rebuilding";
        public const string STATUS_FAILED = "Failed";
        public const string STATUS_OKAY = "Okay";
        public const string STATUS_ONLINE = "Online";
        public const string STATUS_MISSING = "Missing";
        public const string STATUS_STANDBY = "Standby";
        public const string STATUS_HOT_SPARE = "HotSpare";
        public const string STATUS_OUT_OF_SYNC = "OutofSync";
        public const string STATUS_OPTIMAL = "Optimal";
        public const string STATUS_READY = "Ready";
        public const int SAS_3008_VOLUME_MAX_INDEX = 323;

        /// <summary>
        /// Label texts for link state, storage type and storage entries, including the SAS3 volume,
        /// controller and disk labels.
        /// </summary>
        public const string LINK_UP = "up";
        public const string LINK_DOWN = "down";
        public const string STORAGE_LABEL = "HD";
        public const string PARTITION_LABEL = "PT";
        public const string VOLUME_LABEL = "Logical";
        public const string HDD_TYPE = "HDD";
        public const string SSD_TYPE = "SSD";
        public const string USB_TYPE = "USB";
        public const string SAS3_VOLUME_LABEL = "BRCM_IR_VD";
        public const string SAS3_CTRL_LABEL = "BRCM_IR_CNTL";
        public const string SAS3_DISK_LABEL = "BRCM_IR_PD";
        public const string SAS3_IT_CTRL_LABEL = "BRCM_IT_CNTL";
        public const string SAS3_IT_DISK_LABEL = "BRCM_IT_PD";

        /// <summary>
        /// SUPPORTED_RAID is a string rather than a bool, so any comparison against it is a text
        /// comparison.
        /// </summary>
        public const string SUPPORTED_RAID = "true";
        public const byte SAS3_VD_SENSOR_NUM = 253;
        public const byte SAS3_PD_SENSOR_NUM = 254;
        public const byte SAS3_IT_PD_SENSOR_NUM = 95;
        /// <summary>
        /// These limits and sizes are ints, except WATCHDOG_EXPIRE_TIME, which is a byte and so
        /// cannot exceed 255.
        /// </summary>
        public const int KCS_CHANNEL_MAX = 32;
        public const int SLOT_ID_SIZE = 2;
        public const int SN_SIZE = 21;
        public const int GET_INSTANCE_SIZE = 27;
        public const int SERVICE_UNINSTALL_CLEAR_DATA = 130;
        public const int CPU_USAGE_COUNT = 100;
        public const byte WATCHDOG_EXPIRE_TIME = 60;

        /// <summary>
        /// Agent version, build and protocol version are all kept as text; PROTOCOL_VERSION is the
        /// string "0x01", not a number.
        /// </summary>
        public const string VERSION = "1.7.0";
        public const string BUILD = "220503";
        public const string PROTOCOL_VERSION = "0x01";

    }

    
}
