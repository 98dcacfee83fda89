/*
 * COM contract for one field ministry meeting, identified by its arrangement number; the time
 * appears both as a DateTime and as TimeString, each with its own setter.
 */
using System;
using System.Runtime.InteropServices;

namespace MSAToolsLibrary.PublisherEntry.FieldMinistryMeetings
{
    [ComVisible(true)]
    [Guid("A4BB9C4A-CDBF-4F41-916D-F3A5157640B9")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMinistryMeeting
    {
        int Arrangement { get; set; }
        string Conductor { get; set; }
        string Location { get; set; }
        string LocationMap { get; set; }
        DateTime Time { get; set; }
        string TimeString { get; set; }
    }// interface IMinistryMeeting
}
