/*
 * Holds one congregation's record for XML storage and COM callers: flags, name, links, meeting
 * days and times, coordinator, memos, time-change schedule and its speakers. Speakers are kept
 * twice. The Speakers list is what gets serialized, while the name-keyed SpeakerDictionary is what
 * adding, looking up, deleting, listing and counting work on. After loading,
 * BuildSpeakerDictionaryFromList has to run before any speaker can be found. Before saving,
 * BuildSpeakerListFromDictionary has to run or edits are lost. Dates and times are written through
 * string wrapper properties, while the DateTime properties themselves are excluded from XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using NLog;

namespace MSAToolsLibrary.DatabaseManagers
{
    /// <summary>
    /// Congregation class for congregations database.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [Guid("5128F695-408A-4256-BD9E-F6AC055892BB")]
    public class Congregation : ICongregation
    {
        /// <summary>
        /// Most methods catch any exception, log it here and return a default instead of throwing.
        /// </summary>
        private static Logger _logger = LogManager.GetCurrentClassLogger();

        // Fields
        private bool _LocalCong;
        private string _Name;
        private string _LocationMap;
        private string _CongLink;
        private DayOfWeek _MidweekMeetingDay;
        private DayOfWeek _MeetingDay;
        private DateTime _MidweekMeetingTime;
        private DateTime _Time;
        private DateTime _LastInvited;
        private TalkCoordinator _TalkCoordinator;
        private MemoInfo _MemoInfo;
        private TimeInfo _TimeInfo;
        /// <summary>
        /// Serialized copy of the speakers; it only reflects dictionary edits after
        /// BuildSpeakerListFromDictionary runs.
        /// </summary>
        private List<Speaker> _Speakers;
        /// <summary>
        /// Name-keyed working set; not serialized, so after loading it is the empty dictionary made
        /// by the constructor until it is rebuilt from the list.
        /// </summary>
        private Dictionary<string, Speaker> _SpeakerDictionary;

        [XmlAttribute]
        public bool LocalCong
        {
            get { return _LocalCong; }
            set { _LocalCong = value; }
        }

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public string LocationMap
        {
            get { return _LocationMap; }
            set { _LocationMap = value; }
        }

        public string CongLink
        {
            get { return _CongLink; }
            set { _CongLink = value; }
        }

        public TalkCoordinator TalkCoordinator
        {
            get { return _TalkCoordinator; }
            set { _TalkCoordinator = value; }
        }

        public MemoInfo MemoInfo
        {
            get { return _MemoInfo; }
            set { _MemoInfo = value; }
        }

        [XmlIgnore]
        public DateTime LastInvited
        {
            get { return _LastInvited; }
            set { _LastInvited = value; }
        }

        /// <summary>
        /// Only the date is written, as yyyy-MM-dd, so any time of day in LastInvited is dropped on
        /// save; reading uses DateTime.Parse with the current culture.
        /// </summary>
        [XmlElement("LastInvited")]
        public string LastInvitedString
        {
            get => LastInvited.ToString("yyyy-MM-dd");
            set => LastInvited = DateTime.Parse(value);
        }

        public DayOfWeek MidweekMeetingDay
        {
            get { return _MidweekMeetingDay; }
            set { _MidweekMeetingDay = value; }
        }

        /// <summary>
        /// Only hours and minutes are stored; parsing a time-only string such as 19:00 gives that
        /// time on the current date.
        /// </summary>
        [XmlElement("MidweekMeetingTime")]
        public string MidweekMeetingTimeString
        {
            get => MidweekMeetingTime.ToString("HH:mm");
            set => MidweekMeetingTime = DateTime.Parse(value);
        }

        [XmlIgnore]
        public DateTime MidweekMeetingTime
        {
            get { return _MidweekMeetingTime; }
            set { _MidweekMeetingTime = value; }
        }

        public DayOfWeek MeetingDay
        {
            get { return _MeetingDay; }
            set { _MeetingDay = value; }
        }

        [XmlElement("Time")]
        public string TimeString
        {
            get => Time.ToString("HH:mm");
            set => Time = DateTime.Parse(value);
        }

        [XmlIgnore]
        public DateTime Time
        {
            get { return _Time; }
            set { _Time = value; }
        }

        public TimeInfo TimeInfo
        {
            get { return _TimeInfo; }
            set { _TimeInfo = value; }
        }

        public List<Speaker> Speakers
        {
            get { return _Speakers; }
            set { _Speakers = value; }
        }

        [XmlIgnore]
        public Dictionary<string, Speaker> SpeakerDictionary
        {
            get { return _SpeakerDictionary; }
            set { _SpeakerDictionary = value; }
        }

        /// <summary>
        /// These defaults apply to new records and to XmlSerializer before it fills values:
        /// Thursday at 19:00 and Sunday at 10:00, both dated today, and empty child objects so none
        /// is null; Name and both links stay null.
        /// </summary>
        public Congregation()
        {
            _LocalCong = false;
            _TalkCoordinator = new TalkCoordinator();
            _MidweekMeetingDay = DayOfWeek.Thursday;
            _MeetingDay = DayOfWeek.Sunday;
            _MemoInfo = new MemoInfo();
            _TimeInfo = new TimeInfo();
            _Speakers = new List<Speaker>();
            _SpeakerDictionary = new Dictionary<string, Speaker>();

            _MidweekMeetingTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day,
                                    19, 0, 0);
            _Time = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day,
                                    10, 0, 0);
        }

        /// <summary>
        /// The given objects are stored as they are. Both meeting days keep the DayOfWeek default,
        /// Sunday, and both meeting times keep DateTime.MinValue. SpeakerDictionary stays null
        /// until BuildSpeakerDictionaryFromList runs.
        /// </summary>
        public Congregation(bool localCong, string name, string locationMap, string congLink, DateTime lastInvited,
                            TalkCoordinator talkCoordinator,
                            MemoInfo memoInfo, TimeInfo timeInfo, List<Speaker> speakers)
        {
            _LocalCong = localCong;
            _Name = name;
            _LocationMap = locationMap;
            _CongLink = congLink;
            _LastInvited = lastInvited;
            _TalkCoordinator = talkCoordinator;
            _MemoInfo = memoInfo;
            _TimeInfo = timeInfo;
            _Speakers = speakers;
        }

        /// <summary>
        /// Must run after loading from XML, since only the list is serialized. Of speakers with the
        /// same name, the first is kept.
        /// </summary>
        public void BuildSpeakerDictionaryFromList()
        {
            try
            {
                // Example: speakers A, B, A give keys A and B, holding the first A. A null Name
                // makes ToDictionary throw, which is logged and leaves the previous dictionary in
                // place.
                _SpeakerDictionary = _Speakers.GroupBy(x => x.Name).ToDictionary(x => x.Key, x => x.First());
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        public void BuildSpeakerListFromDictionary()
        {
            try
            {
                // List order is whatever the dictionary enumerates; nothing sorts it here.
                _Speakers = _SpeakerDictionary.Select(x => x.Value).ToList();
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        /// <summary>
        /// speaker stays null when the name is already taken or an error is logged, so a null out
        /// value tells the caller nothing was added; the new Speaker is only in the dictionary
        /// until the list is rebuilt.
        /// </summary>
        public void AddSpeaker(string name, out Speaker speaker)
        {
            speaker = null;

            try
            {
                if (!_SpeakerDictionary.ContainsKey(name))
                {
                    speaker = new Speaker { Name = name };
                    _SpeakerDictionary.Add(name, speaker);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        public Speaker GetSpeaker(string name)
        {
            // Returns null for an unknown name rather than throwing.
            return _SpeakerDictionary.ContainsKey(name) ? _SpeakerDictionary[name] : null;
        }

        public bool DeleteSpeaker(string name)
        {
            try
            {
                // Remove gives false when the name is absent; the list copy still holds a removed
                // speaker until it is rebuilt.
                return _SpeakerDictionary.Remove(name);
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }

            return false;
        }

        public string[] GetSpeakersList()
        {
            try
            {
                var list = new List<string>();

                foreach (var s in _SpeakerDictionary.Values)
                    list.Add(s.Name);

                // Names are read from each Speaker's own Name, not the dictionary key, and sorted
                // with the default string comparer; null comes back only after a logged error.
                return list.OrderBy(p => p).ToArray();
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }

            return null;
        }

        public int GetSpeakersCount()
        {
            try
            {
                // An empty dictionary gives 0, the same value returned after a logged error.
                return _SpeakerDictionary.Values.Count();
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }

            return 0;
        }
    }
}
