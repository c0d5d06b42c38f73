/*
 * Holds application settings in one lazily created shared instance; the class is marked
 * serializable, and the Instance setter replaces the shared object outright.
 */
using System;

namespace FlasherBL
{
    [Serializable()]
    public class CSettingsBL
    {
        private static CSettingsBL _instance;

        /// <summary>
        /// A new instance starts as Simple, the enum's zero value.
        /// </summary>
        public EVcpFlasherType VcpFlasherType;

        public static CSettingsBL Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new CSettingsBL();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        /// <summary>
        /// Private, so other code cannot create instances with new.
        /// </summary>
        private CSettingsBL()
        {
        }

        public enum EVcpFlasherType
        {
            Simple,
            Detailed            
        }
    }
}
