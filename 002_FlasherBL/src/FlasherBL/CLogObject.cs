/*
 * Records one log entry: the constructor stamps the current local time and keeps the type and
 * details. TypeStr gives the type's text through CEnumUtils.GetDescription.
 */
using System;
using System.ComponentModel;

namespace FlasherBL
{
    /// <summary>
    /// One log entry as FormLog's grid shows it: time, type text, type and details.
    /// </summary>
    public class CLogObject
    {
        [Flags]
        public enum EType
        {
            [Description("TX frame")]
            TX_FRAME = 0x01,
            [Description("RX frame")]
            RX_FRAME_GOOD = 0x02,
            [Description("RX frame (bad)")]
            RX_FRAME_BAD = 0x04,
            [Description("TX data")]
            TX_DATA = 0x08,
            [Description("RX data")]
            RX_DATA = 0x10,
            [Description("Info")]
            PROGRESS_INFO = 0x20,
            [Description("Error")]
            ERROR_INFO = 0x40,
            /// <summary>
            /// ALL = 0x7F sets all seven type bits above at once and has no Description of its own.
            /// </summary>
            ALL = 0x7F,
        }

        public string Time { get; private set; }

        public string TypeStr
        {
            get { return CEnumUtils.GetDescription(Type); }
        }

        public EType Type { get; private set; }

        public string Details { get; private set; }

        public CLogObject(EType type, string details)
        {
            // The time has no date and uses a 24-hour clock with milliseconds, e.g. 14:05:09.123.
            Time = DateTime.Now.ToString("HH:mm:ss.fff");
            Type = type;
            Details = details;
        }
    }
}
