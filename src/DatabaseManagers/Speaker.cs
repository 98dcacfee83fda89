/*
 * Describes one visiting speaker: name, flags, link, memos, dates not available and the talk
 * outlines they give, each with a favourite mark. Its methods add to the two lists while refusing
 * duplicates, clear them, and hand out or replace their contents in forms COM callers can use,
 * such as arrays and index-based out parameters. Dates not available are written to XML as
 * date-only values, so any time of day is dropped on save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using NLog;

namespace MSAToolsLibrary.DatabaseManagers
{
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [Guid("8CE9B991-72B5-4565-AABD-69578E250B1B")]
    public class Speaker : ISpeaker
    {
        // Fields
        private static Logger _logger = LogManager.GetCurrentClassLogger();
        private string _Name;
        private bool _NotAvailable;
        private bool _MinisterialServant;
        private string _SpeakerLink;
        private MemoInfo _MemoInfo;
        /// <summary>
        /// AddDateNotAvailableToList keeps this free of exact duplicates; SetDatesNotAvailableList
        /// stores whatever it is given.
        /// </summary>
        private List<DateTime> _DatesNotAvailable;
        /// <summary>
        /// Entries added through AddTalkOutline are unique by Number.
        /// </summary>
        private List<TalkOutline> _TalkOutlines;

        // Properties
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public MemoInfo MemoInfo
        {
            get { return _MemoInfo; }
            set { _MemoInfo = value; }
        }

        public bool NotAvailable
        {
            get { return _NotAvailable; }
            set { _NotAvailable = value; }
        }

        public bool MinisterialServant
        {
            get { return _MinisterialServant; }
            set { _MinisterialServant = value; }
        }

        public string SpeakerLink
        {
            get { return _SpeakerLink; }
            set { _SpeakerLink = value; }
        }

        [XmlArray]
        [XmlArrayItem(ElementName = "Date", DataType = "date")]
        public List<DateTime> DatesNotAvailable
        {
            get { return _DatesNotAvailable; }
            set { _DatesNotAvailable = value; }
        }

        public List<TalkOutline> TalkOutlines
        {
            get { return _TalkOutlines; }
            set { _TalkOutlines = value; }
        }

        public Speaker()
        {
            _NotAvailable = false;
            _MinisterialServant = false;
            _MemoInfo = new MemoInfo();
            _DatesNotAvailable = new List<DateTime>();
            _TalkOutlines = new List<TalkOutline>();
        }

        /// <summary>
        /// The given lists and MemoInfo are stored as they are, so they can be null here, unlike
        /// with the default constructor.
        /// </summary>
        public Speaker(string name, bool notAvailable, bool ministerialServant, string speakerLink,
                       MemoInfo memoInfo, List<DateTime> datesNotAvailable, List<TalkOutline> talkOutlines)
        {
            _Name = name;
            _NotAvailable = notAvailable;
            _MinisterialServant = ministerialServant;
            _SpeakerLink = speakerLink;
            _MemoInfo = memoInfo;
            _DatesNotAvailable = datesNotAvailable;
            _TalkOutlines = talkOutlines;
        }

        public void ResetTalkOutlinesList()
        {
            _TalkOutlines.Clear();
        }

        public void AddTalkOutline(int iTalkOutline, bool bFavourite)
        {
            // A number already present is skipped and its Favourite flag is left unchanged, even
            // when bFavourite differs.
            if (!_TalkOutlines.Any(x => x.Number == iTalkOutline))
            {
                _TalkOutlines.Add(new TalkOutline() {Number = iTalkOutline, Favourite = bFavourite});
            }
        }

        public void ResetDatesNotAvailableList()
        {
            _DatesNotAvailable.Clear();
        }

        public void AddDateNotAvailableToList(DateTime date)
        {
            // Equality is on the full DateTime, so the same day at two times gives two entries.
            // Once saved as date-only, they reload as duplicates.
            if (!_DatesNotAvailable.Any(x => x == date))
            {
                _DatesNotAvailable.Add(date);
            }
        }

        public int GetTalkOutlineCount()
        {
            return _TalkOutlines.Count;
        }

        /// <summary>
        /// index must be from 0 to GetTalkOutlineCount() - 1; COM callers walk the outlines this
        /// way instead of taking the list.
        /// </summary>
        public void GetTalkOutline(int index, out int iTalkOutline, out bool bFavourite)
        {
            iTalkOutline = _TalkOutlines[index].Number;
            bFavourite = _TalkOutlines[index].Favourite;
        }

        public DateTime[] GetDatesNotAvailableList()
        {
            try
            {
                // Hands out a copy as an array; changing it does not change the speaker's list.
                return _DatesNotAvailable.ToArray();
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }

            return null;
        }

        public void SetDatesNotAvailableList(DateTime[] datesNotAvailable)
        {
            try
            {
                // Replaces the list with a copy of the array. A null array throws here, is logged,
                // and the old list stays.
                _DatesNotAvailable = datesNotAvailable.ToList();
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }
    }
}
