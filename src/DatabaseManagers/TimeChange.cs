/*
 * One step of a rotating meeting-time schedule: Months months after the previous change, the
 * meeting moves to Time. Only HH:mm is written, as the Time attribute, and on load DateTime.Parse
 * puts that time on the current date.
 */
using System;
using System.Xml.Serialization;

namespace MSAToolsLibrary.DatabaseManagers
{
    public class TimeChange
    {
        // Fields
        private int _Months;
        private DateTime _Time;

        [XmlAttribute]
        public int Months
        {
            get { return _Months; }
            set { _Months = value; }
        }

        [XmlIgnore]
        public DateTime Time
        {
            get { return _Time; }
            set { _Time = value; }
        }

        [XmlAttribute("Time")]
        public string TimeString
        {
            get => Time.ToString("HH:mm");
            set => Time = DateTime.Parse(value);
        }

        public TimeChange()
        { }

        public TimeChange(int months, DateTime time)
        {
            _Months = months;
            _Time = time;
        }
    }
}
