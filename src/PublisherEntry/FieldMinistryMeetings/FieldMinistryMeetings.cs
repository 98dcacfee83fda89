namespace MSAToolsLibrary.PublisherEntry.FieldMinistryMeetings
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using System.Xml.Serialization;

    /// <summary>
    /// Represents meetings that take place on a given day
    /// </summary>
    public class MinistryDay
    {
        /// <summary>
        /// DayOfWeek
        /// </summary>
        private DayOfWeek _DayOfWeek;

        /// <summary>
        /// List of ministry meetings
        /// </summary>
        private List<MinistryMeeting> _MinistryMeetings;

        /// <summary>
        /// Gets the Day of Week within the MinistryDay xml node.
        /// </summary>
        [XmlAttribute]
        public DayOfWeek DayOfWeek
        {
            // This is written as an XML attribute, using the enum member name, such as "Monday".
            get { return _DayOfWeek; }
            set { _DayOfWeek = value; }
        }

        /// <summary>
        /// Gets the Ministry Meetings within the MinistryDay xml node
        /// </summary>
        [XmlElement("Meeting")]
        public List<MinistryMeeting> MinistryMeetings
        {
            // Each meeting is serialized as a repeated Meeting element directly under the day,
            // without a wrapping list element.
            get { return _MinistryMeetings; }
            set { _MinistryMeetings = value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MinistryDay" /> class.
        /// </summary>
        public MinistryDay()
        {
            // Make sure we get a new instance of the ministry meetings list.
            this.DayOfWeek = DayOfWeek.Monday;
            // The parameterless constructor is required by XmlSerializer and must allocate the
            // list, because AddMinistryMeeting adds to it without a null check.
            _MinistryMeetings = new List<MinistryMeeting>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MinistryDay" /> class.
        /// </summary>
        /// <param name="dayOfWeek"><see cref="DayOfWeek" /></param>
        /// <param name="ministryMeetings"><see cref="MinistryMeetings" /></param>
        public MinistryDay(DayOfWeek dayOfWeek, List<MinistryMeeting> ministryMeetings)
        {
            this.DayOfWeek = dayOfWeek;
            // The caller's list is stored by reference, not copied. A null argument leaves
            // MinistryMeetings null.
            this.MinistryMeetings = ministryMeetings;
        }
    }

    /// <summary>
    /// Represents a ministry meeting, should at least take into consideration: Time, Location and Conductor
    /// </summary>
    [Guid("7294A166-F4B0-4971-8BCB-242E216B61D8")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class MinistryMeeting : IMinistryMeeting
    {
        /// <summary>
        /// Time of meeting
        /// </summary>
        private DateTime _Time;

        /// <summary>
        /// Meeting Conductor
        /// </summary>
        private string _Conductor;

        /// <summary>
        /// Location of meeting
        /// </summary>
        private string _Location;

        /// <summary>
        /// Link to a map of the location for this ministry meeting
        /// </summary>
        private string _LocationMap;

        /// <summary>
        /// Arrangement
        /// </summary>
        private int _Arrangement;

        /// <summary>
        /// Gets or sets the meeting arrangement
        /// </summary>
        [XmlAttribute]
        public int Arrangement
        {
            // Arrangement is the lookup key for a meeting within a day in AddMinistryMeeting, and
            // it defaults to 1.
            get { return _Arrangement; }
            set { _Arrangement = value; }
        }

        /// <summary>
        /// Gets or sets the conductor of the current ministry meeting
        /// </summary>
        public string Conductor
        {
            get { return _Conductor; }
            set { _Conductor = value; }
        }

        /// <summary>
        /// Gets or sets the location for the current ministry meeting
        /// </summary>
        public string Location
        {
            get { return _Location; }
            set { _Location = value; }
        }

        /// <summary>
        /// Gets or sets the location map for the current ministry meeting
        /// </summary>
        public string LocationMap
        {
            get { return _LocationMap; }
            set { _LocationMap = value; }
        }

        /// <summary>
        /// Gets or sets the time of the current ministry meeting as a formatted
        /// string xml element
        /// </summary>
        [XmlElement("Time")]
        public string TimeString
        {
            // Only the hour and minute are written. For example, 16:00 on any date serializes as
            // "16:00", so the date part is lost on every save.
            get { return this.Time.ToString("HH:mm"); }
            // Parsing a time-only string such as "09:30" uses the current date for the date part,
            // using culture-sensitive parsing. An unparsable value throws FormatException during
            // deserialization.
            set { this.Time = DateTime.Parse(value); }
        }

        /// <summary>
        /// Gets or sets the time of the current ministry meeting
        /// </summary>
        [XmlIgnore]
        public DateTime Time
        {
            get { return _Time; }
            set { _Time = value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MinistryMeeting" /> class.
        /// </summary>
        public MinistryMeeting() 
        {
            // Set defaults.
            this.Arrangement = 1;
            _Conductor = String.Empty;
            _Location = String.Empty;
            this.LocationMap = String.Empty;
            // The default time is 10:00 today. As with the other times, the date is not kept
            // beyond a save and reload.
            this.Time = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 10, 0, 0);
        }
    }
}
