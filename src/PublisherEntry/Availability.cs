/*
 * Holds when a publisher can be scheduled: midweek and weekend flags, a list of dates not
 * available and per-schedule default exclusion entries, all written as XML. COM callers pass the
 * unavailable dates as arrays through the get, set and reset methods.
 */
using MSAToolsLibrary;
using MSAToolsLibrary.PublisherEntry.AssignmentInfo;
using MSAToolsLibrary.PublisherEntry.DefaultExclusions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace MSAToolsLibrary.PublisherEntry
{
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("7E18BF8B-E76B-4621-B97C-6C4DAB5EBCD9")]
    [ComVisible(true)]
    public class Availability : IAvailability
    {
        private List<DateTime> _DatesNotAvailable = new List<DateTime>();
        private List<ScheduleType> _DefaultExclusions = new List<ScheduleType>();

        [XmlAttribute()]
        public bool Midweek { get; set; }

        [XmlAttribute()]
        public bool Weekend { get; set; }

        [XmlArray]
        [XmlArrayItem(ElementName = "Date", DataType = "date")]
        public List<DateTime> DatesNotAvailable {
            get
            {
                return _DatesNotAvailable;
            }
            set
            {
                _DatesNotAvailable = value;
            }
        }

        [XmlArray]
        [XmlArrayItem]
        public List<ScheduleType> DefaultExclusions {
            get
            {
                return _DefaultExclusions;
            }
            set
            {
                _DefaultExclusions = value;
            }
        }

        /// <summary>
        /// Returns a copy, so changing the array leaves the stored dates as they are.
        /// </summary>
        public DateTime[] GetDatesNotAvailable()
        {
            return _DatesNotAvailable.ToArray();
        }

        public void SetDatesNotAvailable(DateTime[] listDatesNotAvailable)
        {
            // Null clears the current list in place rather than replacing it.
            if (listDatesNotAvailable == null)
            {
                _DatesNotAvailable.Clear();
                return;
            }
            // Builds a new list with only the dates from today onward, compared by date part; for
            // example, any time yesterday is dropped and today at any time is kept.
            _DatesNotAvailable = new List<DateTime>(listDatesNotAvailable.Where(d => d.Date >= DateTime.Today));
        }

        public void ResetDatesNotAvailableList()
        {
            _DatesNotAvailable.Clear();
        }
    }
}
