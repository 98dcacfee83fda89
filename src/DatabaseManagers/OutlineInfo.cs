/*
 * Holds tracking data for one talk outline: whether it is excluded and from when, how many times
 * it was heard and when it was last heard, and a note. Exposed to COM through IOutlineInfo.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace MSAToolsLibrary.DatabaseManagers
{
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [Guid("E1680EE2-45A8-429C-9E17-7A9536300DF5")]
    public class OutlineInfo : IOutlineInfo
    {
        // Fields
        private bool _excluded;
        private int _numTimesHeard;
        private DateTime _dateExcludedFrom;
        private DateTime _dateLastHeard;
        private string _note;

        public bool Excluded
        {
            get { return _excluded; }
            set { _excluded = value; }
        }

        public int NumTimesHeard
        {
            get { return _numTimesHeard; }
            set { _numTimesHeard = value; }
        }

        public DateTime DateExcludedFrom
        {
            get { return _dateExcludedFrom; }
            set { _dateExcludedFrom = value; }
        }

        public string Note
        {
            get { return _note; }
            set { _note = value; }
        }

        public DateTime DateLastHeard
        {
            get { return _dateLastHeard; }
            set { _dateLastHeard = value; }
        }

        /// <summary>
        /// Both dates start at an early fixed default instead of DateTime.MinValue, the count
        /// starts at zero and the note is empty rather than null, so a new record reads as never
        /// heard and not excluded.
        /// </summary>
        public OutlineInfo()
        {
            _excluded = false;
            _numTimesHeard = 0;
            _dateExcludedFrom = new DateTime(1900, 1, 1);
            _dateLastHeard = new DateTime(1900, 1, 1);
            _note = string.Empty;
        }
    }
}
