/*
 * Holds the whole congregation database as the XML root: a version attribute and the serialized
 * Congregations list, plus a name-keyed dictionary used for lookups, adds, renames and deletes.
 * After loading, the dictionary must be built from the list. Before saving, the list must be
 * rebuilt from the dictionary. Two update passes read the list and return true when they changed
 * something, so the caller knows a save is due. One takes each congregation's latest past meeting
 * date from a separate history XML file. The other rolls each rotating meeting-time schedule
 * forward to today. GetMeetingTimeForDate walks that same schedule forward or back to answer for
 * any date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Xml.Linq;
using NLog;

namespace MSAToolsLibrary.DatabaseManagers
{
    [XmlRoot(ElementName = "CongregationDatabase", Namespace = "http://www.toolmaker.example/msa")]
    public class CongregationDatabaseManager
    {
        /// <summary>
        /// Errors in these methods are logged here and replaced by a default result rather than
        /// thrown.
        /// </summary>
        private static Logger _logger = LogManager.GetCurrentClassLogger();

        // Fields
        private int _Version;
        /// <summary>
        /// Serialized list. The update passes change congregations through it. When the dictionary
        /// was built from this list, both hold the same objects.
        /// </summary>
        private List<Congregation> _Congregations;
        /// <summary>
        /// Name-keyed working set; not serialized, so it stays empty after loading until
        /// BuildCongregationDictionaryFromList runs.
        /// </summary>
        private Dictionary<string, Congregation> _CongregationsDictionary;

        /// <summary>
        /// Written as the Version attribute of the root element; a new database starts at 0.
        /// </summary>
        [XmlAttribute(AttributeName = "Version")]
        public int Version
        {
            get { return _Version; }
            set { _Version = value; }
        }

        public List<Congregation> Congregations
        {
            get { return _Congregations; }
            set { _Congregations = value; }
        }

        [XmlIgnore]
        public Dictionary<string, Congregation> CongregationDictionary
        {
            get { return _CongregationsDictionary; }
            set { _CongregationsDictionary = value; }
        }

        public CongregationDatabaseManager()
        {
            _Version = 0;
            _Congregations = new List<Congregation>();
            _CongregationsDictionary = new Dictionary<string, Congregation>();
        }

        /// <summary>
        /// Call after deserializing; of congregations with the same name, the first is kept.
        /// </summary>
        public void BuildCongregationDictionaryFromList()
        {
            try
            {
                // Example: A, B, A gives keys A and B, holding the first A. A null Name makes
                // ToDictionary throw, which is logged and leaves the old dictionary.
                _CongregationsDictionary = _Congregations.GroupBy(x => x.Name).ToDictionary(x => x.Key, x => x.First());
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        public void BuildCongregationListFromDictionary()
        {
            try
            {
                // Order is whatever the dictionary enumerates, not sorted.
                _Congregations = _CongregationsDictionary.Select(x => x.Value).ToList();
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        public void AddCongregation(Congregation congregation)
        {
            try
            {
                // A name already present, or a null name, throws here and is only logged, so the
                // existing entry stays.
                _CongregationsDictionary.Add(congregation.Name, congregation);
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        /// <summary>
        /// The indexer throws for an unknown old name, and Add throws if the new name is taken. In
        /// the second case nothing changes.
        /// </summary>
        public void RenameCongregation(string oldCongregation, string newCongregation)
        {
            try
            {
                var congregation = _CongregationsDictionary[oldCongregation];
                if (congregation != null)
                {
                    _CongregationsDictionary.Add(newCongregation, congregation);
                    _CongregationsDictionary.Remove(oldCongregation);
                    // Name is set last so the object agrees with its new key; anything else
                    // holding the object sees the new name.
                    congregation.Name = newCongregation;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        public string[] GetCongregationsList()
        {
            try
            {
                var list = new List<string>();

                foreach (var s in _CongregationsDictionary.Values)
                    list.Add(s.Name);

                // Names come from each Congregation's own Name and are sorted; null is returned
                // only after a logged error.
                return list.OrderBy(p => p).ToArray();
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }

            return null;
        }

        /// <summary>
        /// Gets the last time meeting was held for each congregation 
        /// by scanning the history database.
        /// </summary>
        public bool UpdateCongregationDatabase(string historyDatabase)
        {
            bool bAllowDBsave = false;
            try
            {
                // An empty list, or no congregation last invited before today, returns false
                // before the history file is opened.
                if (_Congregations.Count == 0) return false;

                var congregations = _Congregations.Where(a => a.LastInvited < DateTime.Today);
                if (congregations.Count() == 0) return false;

                // Each PublicTalkInfo element becomes a Meeting. An entry with no MeetingDate gets
                // new DateTime(), the minimum value, so it can never be later than LastInvited. An
                // entry with no PublicTalkCongregation gets a null name.
                var xdoc = XDocument.Load(historyDatabase);
                var meetings = (from x in xdoc.Descendants("PublicTalkInfo")
                                select new Meeting
                                {
                                    MeetingDate =
                                                (x.Element("MeetingDate")?.Value != null
                                                        ? DateTime.Parse(x.Element("MeetingDate").Value)
                                                        : new DateTime()
                                                ),
                                    Congregation = x.Element("PublicTalkCongregation")?.Value
                                }).ToList();

                if (meetings.Count == 0) return false;

                foreach (var congregation in congregations)
                {
                    // Example: meetings for this name three weeks ago, one week ago and next week
                    // leave the first two. The one a week ago is taken, and it is stored only if
                    // later than LastInvited, so the date never moves back.
                    var m = meetings.Where(x => x.Congregation == congregation.Name && x.MeetingDate < DateTime.Today);
                    if (m.Count() > 0)
                    {
                        var meeting = m.OrderByDescending(x => x.MeetingDate).First();
                        if (meeting != null)
                        {
                            if (meeting.MeetingDate > congregation.LastInvited)
                            {
                                congregation.LastInvited = (DateTime)meeting.MeetingDate;
                                bAllowDBsave = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }

            // True when at least one LastInvited changed. A missing or malformed file or an
            // unparsable date is logged, and changes made before the error are kept and still
            // reported.
            return bAllowDBsave;
        }

        public bool UpdateCongregationMeetingTimes()
        {
            bool bAllowDBsave = false;

            try
            {
                // Only congregations with MeetSameTime false change. For them, TimeChanges[0] is
                // always the next change due, Months after CurrentMeetingTimeValidFrom.
                var congregations = _Congregations.Where(a => a.TimeInfo.MeetSameTime == false);
                foreach (var congregation in congregations)
                {
                    var dt = congregation.TimeInfo.CurrentMeetingTimeValidFrom;
                    int iTimes = congregation.TimeInfo.TimeChanges.Count();
                    // At most one full cycle is applied per call, and the loop stops at the first
                    // change still ahead, so a schedule more than a cycle behind needs further
                    // calls.
                    for (int i = 0; i < iTimes; i++)
                    {
                        // Example: valid from month 0, changes [(6, 18:00), (6, 10:00)], today in
                        // month 8. Month 6 is due, so 18:00 is applied and valid-from becomes
                        // month 6. The next step reaches month 12, past today, and stops.
                        dt = dt.AddMonths(congregation.TimeInfo.TimeChanges[0].Months);
                        if (dt <= DateTime.Today)
                        {
                            var t = congregation.TimeInfo.TimeChanges[0].Time;
                            congregation.TimeInfo.CurrentMeetingTimeValidFrom = dt;
                            congregation.TimeInfo.CurrentMeetingTime = t;
                            // Time is kept equal to CurrentMeetingTime so code reading
                            // Congregation.Time sees the new value.
                            congregation.Time = t;

                            // The applied change moves to the end, which keeps the next due change
                            // first and lets the cycle repeat.
                            var firstChange = congregation.TimeInfo.TimeChanges[0];
                            congregation.TimeInfo.TimeChanges.RemoveAt(0);
                            congregation.TimeInfo.TimeChanges.Add(firstChange);
                            bAllowDBsave = true;
                        }
                        else break;
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }

            return bAllowDBsave;
        }

        public bool CongregationExists(string congregation)
        {
            try
            {
                // A null name throws in ContainsKey; the error is logged and false returned.
                return _CongregationsDictionary.ContainsKey(congregation);
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }

            return false;
        }

        public Congregation GetCongregation(string congregation)
        {
            return CongregationExists(congregation) ? _CongregationsDictionary[congregation] : null;
        }

        public bool DeleteCongregation(string congregation)
        {
            try
            {
                return _CongregationsDictionary.Remove(congregation);
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }

            return false;
        }

        /// <summary>
        /// An unknown name gives DateTime.Now, and MeetSameTime gives Time. Otherwise the rotating
        /// schedule is walked from CurrentMeetingTimeValidFrom. The date part of the result comes
        /// from the stored time, not from date.
        /// </summary>
        public DateTime GetMeetingTimeForDate(DateTime date, string congregation)
        {
            var time = DateTime.Now;

            try
            {
                if (CongregationExists(congregation))
                {
                    var cong = _CongregationsDictionary[congregation];
                    if (cong != null)
                    {
                        if (cong.TimeInfo.MeetSameTime)
                        {
                            time = cong.Time;
                        }
                        else
                        {
                            int i = 0, iSign = 1;

                            var info = cong.TimeInfo;
                            if (info != null)
                            {
                                time = info.CurrentMeetingTime;

                                // For past dates the change list is walked back from its last
                                // entry, the change that began the current time.
                                if (date.Date < DateTime.Now.Date)
                                {
                                    i = info.TimeChanges.Count - 1;
                                    iSign = -1;
                                }

                                var dt = info.CurrentMeetingTimeValidFrom;
                                // Going forward dtNext is the date change i begins, Months after
                                // the change before it; going back it is the date change i began.
                                // The current time is returned when TimeChanges is empty (going
                                // forward that throws, and is caught and logged) or adds up to no
                                // months, so that the walk would never reach the date.
                                var dtNext = iSign == 1 ? dt.AddMonths(info.TimeChanges[i].Months) : dt;
                                if (info.TimeChanges.Sum(c => c.Months) > 0)
                                {
                                    // Forward example: valid from month 0 at 10:00, changes [(6,
                                    // 18:00), (6, 10:00)], date in month 7. dtNext is month 6, so
                                    // 18:00 is taken and dtNext moves to month 12, past the date,
                                    // giving 18:00. A date in month 13 takes one more step, to
                                    // 10:00.
                                    while (iSign == 1 ? dtNext.Date <= date.Date : date.Date < dtNext.Date)
                                    {
                                        // Going forward, the time of change i is read before i
                                        // moves, since that change has begun by dtNext. Going
                                        // back, dtNext is first moved to the start of the change
                                        // before i, and that change's time is read after, since it
                                        // was in force before.
                                        if (iSign == 1)
                                            time = info.TimeChanges[i].Time;
                                        else dtNext = dtNext.AddMonths(-info.TimeChanges[i].Months);

                                        // Indexes wrap at both ends because the changes form a
                                        // repeating cycle.
                                        i = i + iSign;
                                        if (iSign == 1)
                                        {
                                            if (i == info.TimeChanges.Count)
                                                i = 0;
                                        }
                                        else if (i == -1)
                                            i = info.TimeChanges.Count - 1;

                                        // Backward example: valid from month 6 at 18:00, changes
                                        // [(6, 10:00), (6, 18:00)], date in month 4. i starts at
                                        // 1, dtNext moves back to month 0 and i to 0, giving
                                        // 10:00. Month 4 is not before month 0, so the walk ends.
                                        if (iSign == 1)
                                            dtNext = dtNext.AddMonths(info.TimeChanges[i].Months);
                                        else time = info.TimeChanges[i].Time;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }


            return time;
        }

        public string[] GetSpeakersWhoGiveTalkOutline(int talknumber)
        {
            var speakers = new List<string>();
            try
            {
                // Walks the congregation and speaker dictionaries, so both levels must be built.
                // Each matching outline entry adds one speaker-and-congregation string, unsorted,
                // and no match gives an empty array.
                foreach (var con in CongregationDictionary)
                {
                    foreach (var s in con.Value.SpeakerDictionary)
                    {
                        foreach (var o in s.Value.TalkOutlines)
                        {
                            if (o.Number == talknumber)
                                speakers.Add(s.Value.Name + " — " + con.Value.Name);
                        }
                    }
                }

                return speakers.ToArray();
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }

            return null;
        }

        /// <summary>
        /// Reads the congregation's Speakers list, not its dictionary, and skips null entries.
        /// Example: outlines 5, 3, 5 and 12 across speakers give [3, 5, 12].
        /// </summary>
        public int[] BuildLocalTalkOutlinesList(string congregationName)
        {
            var list = new List<int>();
            var congregation = _CongregationsDictionary[congregationName];
            if (congregation != null)
            {
                foreach (var s in congregation.Speakers)
                {
                    if (s != null)
                    {
                        foreach (var o in s.TalkOutlines)
                        {
                            if (o != null)
                            {
                                if (!list.Contains(o.Number))
                                    list.Add(o.Number);
                            }
                        }
                    }
                }
            }

            list.Sort();
            return list.ToArray();
        }
    }
}
