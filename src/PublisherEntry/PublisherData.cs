namespace MSAToolsLibrary.PublisherEntry
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Serialization;

    using MSAToolsLibrary.PublisherEntry.FieldMinistryMeetings;
    using NLog;

    /// <summary>
    /// Object model for hierarchical xml data structure
    /// </summary>
    [XmlRoot(ElementName = "PublisherDatabase", Namespace = "http://www.meetingtools.example/msa")]
    public class PublisherData
    {
        #region Member Variables

        /// <summary>
        /// Version
        /// </summary>
        private int _Version;

        /// <summary>
        /// Ministry Meeting database.
        /// </summary>
        private List<MinistryDay> _MinistryMeetings;

        /// <summary>
        /// Field service groups
        /// </summary>
        private List<FieldServiceGroups.Group> _FieldServiceGroups;

        /// <summary>
        /// The publishers.
        /// </summary>
        private List<Publisher> _Publishers;

        /// <summary>
        /// The publishers dictionary.
        /// </summary>
        private Dictionary<string, Publisher> _PublishersDictionary;
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="PublisherData"/> class. 
        /// </summary>
        public PublisherData()
        {
            // Version starts at -1 until a value is set, either by the XML attribute on load or by
            // the caller.
            _Version = -1;
            _Publishers = new List<Publisher>();
            _PublishersDictionary = new Dictionary<string, Publisher>();
            _FieldServiceGroups = new List<FieldServiceGroups.Group>();
            // Uses the property setter rather than the field, so a later change to that setter
            // also runs during construction.
            this.MinistryMeetings = new List<MinistryDay>();
        }
        #endregion

        #region MinistryMeetings

        /// <summary>
        /// Gets or sets the Field Ministry meeting database.
        /// </summary>
        /// <value>The ministry meetings.</value>
        public List<MinistryDay> MinistryMeetings
        {
            get { return _MinistryMeetings; }
            set { _MinistryMeetings = value; }
        }
        #endregion

        #region FieldServiceGroups

        /// <summary>
        /// Gets or sets the publisher field service groups.
        /// </summary>
        /// <value>The field service groups.</value>
        public List<FieldServiceGroups.Group> FieldServiceGroups
        {
            get { return _FieldServiceGroups; }
            set { _FieldServiceGroups = value; }
        }
        #endregion

        #region Publishers
        /// <summary>
        /// Gets or sets the publishers.
        /// </summary>
        public List<Publisher> Publishers
        {
            // The list and the dictionary are two separate copies of the publishers; nothing here
            // keeps them in step. Call BuildPublisherDictionaryFromList after loading or replacing
            // this list, and BuildPublisherListFromDictionary before saving, or one side will be
            // stale.
            get { return _Publishers; }
            set { _Publishers = value; }
        }
        #endregion

        #region PublishersDictionary
        /// <summary>
        /// Gets or sets the publishers dictionary.
        /// </summary>
        [XmlIgnore]
        public Dictionary<string, Publisher> PublisherDictionary
        {
            // This property is ignored by XML serialization, so after a load it stays empty until
            // the dictionary is rebuilt from the list.
            get { return _PublishersDictionary; }
            set { _PublishersDictionary = value; }
        }
        #endregion

        #region Version

        /// <summary>
        /// Gets or sets the Version.
        /// </summary>
        [XmlAttribute("Version")]
        public int Version
        {
            get { return _Version; }
            set { _Version = value; }
        }
        #endregion

        #region Methods

        #region BuildPublisherDictionaryFromList
        /// <summary>
        /// Build a dictionary with the publishers, key'd by their name
        /// </summary>
        public void BuildPublisherDictionaryFromList()
        {
            // Replaces the dictionary outright, so publishers that were added only through
            // AddPublisher and never copied into the list are lost. Of publishers with the same
            // name, the first is kept.
            _PublishersDictionary = _Publishers.GroupBy(x => x.Name).ToDictionary(x => x.Key, x => x.First());
        }
        #endregion

        #region BuildPublisherListFromDictionary
        /// <summary>
        /// Build a list of publishers from the dictionary
        /// </summary>
        public void BuildPublisherListFromDictionary()
        {
            // The order comes from the dictionary's enumeration order, not from the previous list.
            // The old list instance is replaced, so references held elsewhere keep the stale
            // contents.
            _Publishers = _PublishersDictionary.Select(x => x.Value).ToList();
        }
        #endregion

        #region AddPublisher
        /// <summary>
        /// Add a publisher to the database.
        /// </summary>
        /// <param name="strName">Publisher name.</param>
        /// <param name="strNotes">Notes about the publisher. engaged in at present.</param>
        /// <param name="eGender">Gender</param>
        /// <param name="eAppointedAs">Special privileges in the congregation.</param>
        /// <param name="eServingAs">Serving As (should sisters be included in presentations, and what sort of privileges are they currently able to receive?)</param>
        /// <param name="bUseForDemonstrations">if set to <c>true</c> [use for demonstrations].</param>
        /// <param name="bAvailableMidweek">if set to <c>true</c> [available midweek].</param>
        /// <param name="bAvailableWeekend">if set to <c>true</c> [available weekend].</param>
        /// <param name="listDatesNotAvailable">List of DateTimes not available</param>
        public void AddPublisher(string strName, string strNotes, Gender eGender, Appointed eAppointedAs, Serving eServingAs, bool bUseForDemonstrations, bool bAvailableMidweek, bool bAvailableWeekend, DateTime[] listDatesNotAvailable)
        {
            // The code assumes Publisher creates its Assignments and Availability objects itself,
            // since they are written to below without being allocated here.
            Publisher newPublisher = new Publisher();

            newPublisher.Name = strName;
            newPublisher.Notes = strNotes;
            newPublisher.Gender = eGender;
            newPublisher.AppointedAs = eAppointedAs;
            newPublisher.ServingAs = eServingAs;
            newPublisher.Assignments.UseForDemonstrations = bUseForDemonstrations;
            newPublisher.Availability.Midweek = bAvailableMidweek;
            newPublisher.Availability.Weekend = bAvailableWeekend;

            // A null array leaves the publisher's default DatesNotAvailable in place. A non-null
            // array is copied, so later changes to the caller's array have no effect.
            if (listDatesNotAvailable != null)
            {
                newPublisher.Availability.DatesNotAvailable = new List<DateTime>(listDatesNotAvailable);
            }

            // Only the dictionary receives the new publisher; the list will not hold it until
            // BuildPublisherListFromDictionary is called. A name that already exists throws
            // ArgumentException, and a null name throws ArgumentNullException.
            _PublishersDictionary.Add(strName, newPublisher);
        }
        #endregion

        #region Reset
        /// <summary>
        /// Reset the publishers collection AND the publishers dictionary
        /// so that currentPublishers.PublisherDictionary.Count will == 0
        /// unless something is added back or a new instance is assigned
        /// to PublisherDictionary
        /// </summary>
        public void Reset()
        {
            // Both collections are cleared in place rather than replaced, so any outside reference
            // to them sees them become empty.
            _Publishers.Clear();
            _PublishersDictionary.Clear();
        }
        #endregion

        #region CreateMinistryMeetingDatabase
        /// <summary>
        /// Create a demo ministry meeting database
        /// </summary>
        public void CreateDemoFieldMinistryMeetingDatabase()
        {
            // This replaces any existing meetings without merging. The times carry today's date,
            // but only the hour and minute matter, because TimeString writes just HH:mm.
            this._MinistryMeetings = new List<MinistryDay> 
            {
                new MinistryDay(DayOfWeek.Monday, 
                    new List<MinistryMeeting> 
                    {
                        new MinistryMeeting{ Arrangement = 1, Conductor = "Mr Happy", Location = "My House", Time = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 9, 30, 0) },
                        new MinistryMeeting{ Arrangement = 2, Conductor = "Ms Joy", Location = "Community Hall", Time = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 16, 0, 0) }
                    }),
                new MinistryDay(DayOfWeek.Tuesday,
                    new List<MinistryMeeting> 
                    {
                        new MinistryMeeting{ Arrangement = 1, Conductor = "Mr Peace", Location = "Library", Time = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 9, 30, 0)}
                    }),
                new MinistryDay(DayOfWeek.Wednesday,
                    new List<MinistryMeeting> 
                    {
                        new MinistryMeeting{ Arrangement = 1, Conductor = "Ms Kindness", Location = "Cafe", Time = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 9, 30, 0)
                        }
                    }),
                new MinistryDay(DayOfWeek.Thursday,
                    new List<MinistryMeeting> 
                    {
                        new MinistryMeeting{ Arrangement = 1, Conductor = "Mr Patience", Location = "Town Square", Time = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 9, 30, 0) }
                    }),
                new MinistryDay(DayOfWeek.Friday,
                    new List<MinistryMeeting> 
                    {
                        new MinistryMeeting{ Arrangement = 1, Conductor = "Ms Faith", Location = "Park", Time = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 9, 30, 0)
                        }
                    }),
                new MinistryDay(DayOfWeek.Saturday,
                    new List<MinistryMeeting> 
                    {
                        new MinistryMeeting{ Arrangement = 1, Conductor = "Mr Goodness", Location = "Church", Time = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 9, 45, 0)
                        }
                    }),
                new MinistryDay(DayOfWeek.Sunday,
                    new List<MinistryMeeting> 
                    {
                        new MinistryMeeting{ Arrangement = 1, Conductor = "Ms Hope", Location = "Convention Center", Time = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 12, 5, 0)
                        }
                    })
            };
        }
        #endregion

        #region AddMinistryMeeting
        /// <summary>
        /// Add a ministry meeting
        /// </summary>
        /// <param name="dayOfWeek">Day of week</param>
        /// <param name="arrangement">Arrangement number</param>
        /// <param name="conductor">Conductor</param>
        /// <param name="location">Where it is meeting</param>
        /// <param name="locationMap">Map for the location</param>
        /// <param name="time">Time of meeting</param>
        public void AddMinistryMeeting(DayOfWeek dayOfWeek, int arrangement, string conductor, string location, string locationMap, DateTime time)
        {
            // At most one MinistryDay per weekday is expected. If duplicates exist, only the first
            // one is ever read or updated.
            MinistryDay dayMatch = this.MinistryMeetings.FirstOrDefault(m => m.DayOfWeek == dayOfWeek);

            // A missing weekday is created on demand, so the list order is the order in which days
            // were first added.
            if (dayMatch == null)
            {
                dayMatch = new MinistryDay { DayOfWeek = dayOfWeek };
                this.MinistryMeetings.Add(dayMatch);
            }

            // Within a day, Arrangement acts as the key: an existing number is overwritten in
            // place, and a new number is appended.
            var ministryMeeting = dayMatch.MinistryMeetings.FirstOrDefault(m => m.Arrangement == arrangement);

            if (ministryMeeting != null)
            {
                ministryMeeting.Conductor = conductor;
                ministryMeeting.Location = location;
                ministryMeeting.LocationMap = locationMap;
                ministryMeeting.Time = time;
            }
            else
            {
                dayMatch.MinistryMeetings.Add(new MinistryMeeting { Arrangement = arrangement, Conductor = conductor, Location = location, LocationMap = locationMap, Time = time });
            }
        }
        #endregion

        #region DeleteAllMinistryMeetingsForDay
        /// <summary>
        /// Delete all ministry meetings for a given day
        /// </summary>
        /// <param name="dayOfWeek">Day of week</param>
        public void DeleteAllMeetingsForDay(DayOfWeek dayOfWeek)
        {
            // Only the first MinistryDay for that weekday is removed; any duplicate days stay in
            // the list.
            MinistryDay dayMatch = this.MinistryMeetings.FirstOrDefault(m => m.DayOfWeek == dayOfWeek);

            if (dayMatch != null)
            {
                // Clearing before removal also empties the meeting list for anyone who still holds
                // a reference to it.
                dayMatch.MinistryMeetings.Clear();
                this.MinistryMeetings.Remove(dayMatch);
            }
        }
        #endregion

        #region DeleteAllMinistryMeetings
        /// <summary>
        /// Delete all the ministry meetings
        /// </summary>
        public void DeleteAllMinistryMeetings()
        {
            this.MinistryMeetings.Clear();
        }
        #endregion

        #region MinistryMeetingCount
        /// <summary>
        /// Return the number of ministry meetings for a given day
        /// </summary>
        /// <param name="dayOfWeek">Day of week</param>
        /// <returns>Number of ministry meetings for a given day</returns>
        public int MinistryMeetingCount(DayOfWeek dayOfWeek)
        {
            // A weekday with no MinistryDay counts as 0, the same as a day that exists but has no
            // meetings.
            MinistryDay dayMatch = this.MinistryMeetings.FirstOrDefault(m => m.DayOfWeek == dayOfWeek);

            if (dayMatch != null)
            {
                return dayMatch.MinistryMeetings.Count();
            }

            return 0;
        }
        #endregion

        #endregion
    }
}
