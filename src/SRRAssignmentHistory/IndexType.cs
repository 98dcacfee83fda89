using System;
using System.Runtime.InteropServices;

namespace MSAToolsLibrary.SRRAssignmentHistory
{
    [ComVisible(true)]
    [Guid("D1BE6FAA-7EEA-4F5D-918B-01CAB68C9CD9")]
    public enum IndexType : int
    {
        Fixed       = 0x00000000,   // Fixed assignment type {GROUP1 ( Attendant, CBSConductor, CBSReader ),CHAIRMAN,SOUND1,SOUND2,SOUND3,PRAYER1,PRAYER2,MIKE1,MIKE2 }
        /// <summary>
        /// This value lies between Fixed and Custom, and its number must stay at 1 for existing
        /// history records.
        /// </summary>
        CustomFixed = 0x00000001,
        Custom      = 0x00000002    // Custom assignment type {CUSTOM1,CUSTOM2,CUSTOM3,CUSTOM4,CUSTOM5,CUSTOM6,CUSTOM7,CUSTOM8 }
    }
}
