/*
 * Holds the names assigned to each midweek meeting role for one week as settable string
 * properties, with Week giving the date of that week. The class is exposed to COM with no
 * generated class interface, so COM callers reach these properties only through the interface it
 * implements.
 */
using System.Runtime.InteropServices;

namespace MSAToolsLibrary
{
    /// <summary>
    /// This fixed GUID is the class identity that COM clients register and create against; changing
    /// it leaves previously registered callers unable to find the class.
    /// </summary>
    [Guid("168EA5FE-63EB-4DE2-B877-737ED4ACDDAA")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class MidweekMeetingHistoryItem : IMidweekMeetingHistoryItem
    {
        /// <summary>
        /// Nothing here initialises the properties, so each string starts as null and Week starts
        /// as DateTime.MinValue until assigned.
        /// </summary>
        public System.DateTime Week
        {
            get;
            set;
        }

        public string Chairman
        {
            get;
            set;
        }

        public string AuxCounsellor1
        {
            get;
            set;
        }

        public string AuxCounsellor2
        {
            get;
            set;
        }

        public string OpeningPrayer
        {
            get;
            set;
        }

        public string Treasures1
        {
            get;
            set;
        }

        public string Treasures2
        {
            get;
            set;
        }

        public string TeachingMain
        {
            get;
            set;
        }

        public string TeachingAux1
        {
            get;
            set;
        }

        public string TeachingAux2
        {
            get;
            set;
        }

        public string Living1
        {
            get;
            set;
        }

        public string Living2
        {
            get;
            set;
        }

        public string Living3
        {
            get;
            set;
        }

        public string CBSConductor
        {
            get;
            set;
        }

        public string CBSReader
        {
            get;
            set;
        }

        public string ConcludingPrayer
        {
            get;
            set;
        }

        public string Host
        {
            get;
            set;
        }

        public string Cohost
        {
            get;
            set;
        }

        public string ZoomAttendant
        {
            get;
            set;
        }
    }
}
