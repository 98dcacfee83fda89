/*
 * Holds one week's weekend meeting role assignments as settable string properties, plus a list of
 * AwayTalk records. The constructor starts that list empty, and AwayTalkCount and
 * GetAwayTalkSpeaker read it by position, so a caller can walk the speakers with a count and an
 * index. Like the midweek record, it is exposed to COM only through the interface it implements.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace MSAToolsLibrary
{
    [Guid("36DE183C-5AC4-42DD-8790-CE452CA2F60D")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class WeekendMeetingHistoryItem : IWeekendMeetingHistoryItem
    {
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

        public string OpeningPrayer
        {
            get;
            set;
        }

        public string HomeSpeaker
        {
            get;
            set;
        }

        public string Interpreter
        {
            get;
            set;
        }

        public string Hospitality
        {
            get;
            set;
        }

        public string Miscellaneous
        {
            get;
            set;
        }

        public string AwaySpeaker1
        {
            get;
            set;
        }

        public string AwaySpeaker2
        {
            get;
            set;
        }

        public string WatchtowerConductor
        {
            get;
            set;
        }

        public string WatchtowerReader
        {
            get;
            set;
        }

        public string WatchtowerBibleVersesReader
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

        /// <summary>
        /// The setter is public, so a caller can replace this list; AwayTalkCount and
        /// GetAwayTalkSpeaker assume it is non-null.
        /// </summary>
        public List<AwayTalk> AwayTalks
        {
            get;
            set;
        }

        public WeekendMeetingHistoryItem()
        {
            // Starting with an empty list means AwayTalkCount returns 0 for a new item instead of
            // throwing.
            AwayTalks = new List<AwayTalk>();
        }

        public int AwayTalkCount()
        {
            return AwayTalks.Count;
        }

        public string GetAwayTalkSpeaker(int index)
        {
            // Valid indexes run from 0 to AwayTalkCount() - 1; with two talks, index 2 makes the
            // List indexer throw ArgumentOutOfRangeException.
            return AwayTalks[index].Speaker;
        }
    }
}
