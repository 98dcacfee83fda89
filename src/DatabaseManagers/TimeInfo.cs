using MSAToolsLibrary;
using MSAToolsLibrary.DatabaseManagers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace MSAToolsLibrary.DatabaseManagers
{
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("11BDCA76-4392-4568-A87A-797C9A78E5D2")]
    [ComVisible(true)]
    public class TimeInfo : ITimeInfo
    {
        /// <summary>
        /// The default is to meet at the same time, with an empty change list. XML deserialization
        /// goes through this constructor, so TimeChanges is never null after a load where the
        /// element is absent.
        /// </summary>
        public TimeInfo()
        {
            _MeetSameTime = true;
            _TimeChanges = new List<TimeChange>();
        }

        public TimeInfo(bool meetSameTime, DateTime currentMeetingTime, DateTime currentMeetingTimeValidFrom, List<TimeChange> timeChanges)
        {
            _MeetSameTime = meetSameTime;
            _CurrentMeetingTime = currentMeetingTime;
            _CurrentMeetingTimeValidFrom = currentMeetingTimeValidFrom;
            // The list is kept as given, not copied, so the caller's list and this object share
            // changes. A null here makes AddTimeChange, GetTimeChange, ResetTimeChanges and
            // GetTimeChangeCount throw.
            _TimeChanges = timeChanges;
        }

        #region Public Properties

        [XmlAttribute()]
        public bool MeetSameTime
        {
            get
            {
                return _MeetSameTime;
            }
            set
            {
                _MeetSameTime = value;
            }
        }

        [XmlIgnore()]
        public DateTime CurrentMeetingTime
        {
            get
            {
                return _CurrentMeetingTime;
            }
            set
            {
                _CurrentMeetingTime = value;
            }
        }
        /// <summary>
        /// Written as a 24-hour "HH:mm" string, so only the time of day is saved. Reading it back
        /// uses DateTime.Parse, which gives that time on today's date; the stored date part is
        /// never kept.
        /// </summary>
        [XmlElement("CurrentMeetingTime")]
        public string CurrentMeetingTimeString
        {
            get
            {
                return CurrentMeetingTime.ToString("HH:mm");
            }
            set
            {
                CurrentMeetingTime = DateTime.Parse(value);
            }
        }
        /// <summary>
        /// Needed so when saving the currentMeetingTime will only be saved if NOT equal to true
        /// </summary>
        /// <returns></returns>
        public bool ShouldSerializeCurrentMeetingTimeString()
        {
            // Serializer convention: the element is written only when this returns false for
            // MeetSameTime. When the congregation meets at the same time, the current time is left
            // out of the XML and the property keeps its default on load.
            return !_MeetSameTime;
        }

        /// <summary>
        /// DataType "date" writes only the calendar date, so any time of day set here is lost on a
        /// save and reload.
        /// </summary>
        [XmlElement(DataType = "date")]
        public DateTime CurrentMeetingTimeValidFrom
        {
            get
            {
                return _CurrentMeetingTimeValidFrom;
            }
            set
            {
                _CurrentMeetingTimeValidFrom = value;
            }
        }
        /// <summary>
        /// Needed so when saving the currentMeetingTime will only be saved if NOT equal to true
        /// </summary>
        /// <returns></returns>
        public bool ShouldSerializeCurrentMeetingTimeValidFrom()
        {
            return !_MeetSameTime;
        }

        /// <summary>
        /// List of time changes
        /// </summary>
        public List<TimeChange> TimeChanges
        {
            get
            {
                return _TimeChanges;
            }
            set
            {
                _TimeChanges = value;
            }
        }
        /// <summary>
        /// Needed so TimeChanges will only be saved if NOT equal to true
        /// </summary>
        /// <returns></returns>
        public bool ShouldSerializeTimeChanges()
        {
            // When MeetSameTime is true the list is not written, so after a reload the list comes
            // from the constructor as empty.
            return !_MeetSameTime;
        }

        #endregion Public Properties
        /// <summary>
        /// Adds a time change to the list
        /// </summary>
        /// <param name="months">how many months from the change will be valid</param>
        /// <param name="time">the time of the change</param>
        public void AddTimeChange(int months, DateTime time)
        {
            _TimeChanges.Add(new TimeChange(months, time));
        }

        /// <summary>
        /// returns the time change at the given index
        /// </summary>
        /// <param name="index">index of the requested time change</param>
        /// <param name="months">the corresponding months for the time</param>
        /// <param name="time">the time of the change</param>
        public void GetTimeChange(int index, out int months, out DateTime time)
        {
            // Out-of-range indexes throw ArgumentOutOfRangeException from the list. Valid indexes
            // run from 0 to GetTimeChangeCount() - 1.
            months = _TimeChanges[index].Months;
            time = _TimeChanges[index].Time;
        }

        /// <summary>
        /// Removes all time changes
        /// </summary>
        public void ResetTimeChanges()
        {
            _TimeChanges.Clear();
        }

        /// <summary>
        /// Returns the count of TimeChanges of this object
        /// </summary>
        /// <returns>The count of time changes for this object</returns>
        public int GetTimeChangeCount()
        {
            return _TimeChanges.Count;
        }



        #region Private vars

        private bool _MeetSameTime;
        private DateTime _CurrentMeetingTime;
        private DateTime _CurrentMeetingTimeValidFrom;
        private List<TimeChange> _TimeChanges;
        #endregion Private vars
    }

}
