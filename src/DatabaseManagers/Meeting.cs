/*
 * Pairs a meeting date with a congregation name read from history entries.
 */
using System;

namespace MSAToolsLibrary.DatabaseManagers
{
    public class Meeting
    {
        public DateTime? MeetingDate { get; set; }

        public string Congregation { get; set; }
    }
}
