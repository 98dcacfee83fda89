/*
 * Declares the COM-visible contracts for the congregation database. A congregation holds its
 * speakers plus memo, talk-coordinator and meeting-time details, and each speaker carries
 * unavailable dates and a list of talk outlines. Every interface is IUnknown-based with a fixed
 * Guid, so COM clients bind to the member order as declared; reordering, inserting or removing
 * members, or changing a Guid, changes the binary contract that existing clients were built
 * against. Lists are reached through add, count, indexed-get and reset methods that pass only
 * simple values, out parameters and arrays.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Resources;
using MSAToolsLibrary.PublisherEntry;
using MSAToolsLibrary.PublisherEntry.AssignmentInfo;
using MSAToolsLibrary.PublisherEntry.FieldMinistryMeetings;
using MSAToolsLibrary.SRRAssignmentHistory;
using MSAToolsLibrary.DatabaseManagers;
using NLog;


namespace MSAToolsLibrary.DatabaseManagers
{
    /// <summary>
    /// Speakers are addressed by name in the add, delete and get members, and AddSpeaker hands the
    /// speaker back through an out parameter rather than a return value.
    /// </summary>
    [ComVisible(true)]
    [Guid("327D0418-39E3-4B17-9EB5-87302D327D50")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ICongregation
    {
        //--- Speakers ---

        void AddSpeaker(string name, out Speaker speaker);
        bool DeleteSpeaker(string name);
        Speaker GetSpeaker(string name);
        int GetSpeakersCount();
        string[] GetSpeakersList();

        string CongLink { get; set; }

        DateTime LastInvited { get; set; }

        DateTime Time { get; set; }

        bool LocalCong { get; set; }

        string LocationMap { get; set; }

        /// <summary>
        /// MemoInfo, TalkCoordinator and TimeInfo are typed as the concrete classes rather than the
        /// IMemoInfo, ITalkCoordinator and ITimeInfo interfaces declared below.
        /// </summary>
        MemoInfo MemoInfo { get; set; }

        string Name { get; set; }

        TalkCoordinator TalkCoordinator { get; set; }

        TimeInfo TimeInfo { get; set; }

        /// <summary>
        /// The weekend and midweek days are separate DayOfWeek values, and MidweekMeetingTime goes
        /// with MidweekMeetingDay, so the two weekly meetings can be set independently.
        /// </summary>
        DayOfWeek MeetingDay { get; set; }

        DayOfWeek MidweekMeetingDay { get; set; }

        DateTime MidweekMeetingTime { get; set; }

    }// interface ICongregation

    /// <summary>
    /// The same memo bundle type is used by ICongregation, ITalkCoordinator and ISpeaker, so a
    /// change here reaches all three.
    /// </summary>
    [ComVisible(true)]
    [Guid("AEBBB11A-F8B9-4B30-B43B-9F3E87F81D5D")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMemoInfo
    {
        string Memo1 { get; set; }

        string Memo2 { get; set; }

        string Memo3 { get; set; }

        string Memo4 { get; set; }

        string Memo5 { get; set; }

        string Notes { get; set; }

    }// interface IMemoInfo

    /// <summary>
    /// Holds the same five values that IMSAToolsLibraryInterface.GetOutlineInfo and SetOutlineInfo
    /// pass as separate parameters: the exclusion flag with its start date and note, and the
    /// hearing count with the last date heard.
    /// </summary>
    [ComVisible(true)]
    [Guid("BB710AE4-EA72-48C9-8D5C-5DE97C1B73E0")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IOutlineInfo
    {
        DateTime DateExcludedFrom { get; set; }

        DateTime DateLastHeard { get; set; }

        bool Excluded { get; set; }

        string Note { get; set; }

        int NumTimesHeard { get; set; }

    }// interface IOutlineInfo

    [ComVisible(true)]
    [Guid("C4F1947A-2F12-48A9-A597-43FA710958CB")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ITalkCoordinator
    {
        MemoInfo MemoInfo { get; set; }

        string Name { get; set; }

    }// interface ITalkCoordinator

    /// <summary>
    /// Time changes form an indexed list of months/time pairs: AddTimeChange adds one,
    /// GetTimeChangeCount bounds the index given to GetTimeChange, and ResetTimeChanges clears the
    /// list.
    /// </summary>
    [ComVisible(true)]
    [Guid("078BC241-9999-4E53-BD30-1D98F29AF341")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ITimeInfo
    {
        //--- Time changes ---

        void AddTimeChange(int months, DateTime time);
        void GetTimeChange(int index, out int months, out DateTime time);
        int GetTimeChangeCount();
        void ResetTimeChanges();

        DateTime CurrentMeetingTime { get; set; }

        DateTime CurrentMeetingTimeValidFrom { get; set; }

        bool MeetSameTime { get; set; }

    }// interface ITimeInfo

    /// <summary>
    /// Unavailable dates can be added one at a time or passed as a whole array, and talk outlines
    /// are read back by index up to GetTalkOutlineCount, each with its favourite flag.
    /// </summary>
    [ComVisible(true)]
    [Guid("6AF3A1FB-5DA0-4EEE-94F8-1C88B488B7A5")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISpeaker
    {
        //--- Date not available ---

        void AddDateNotAvailableToList(DateTime date);

        DateTime[] GetDatesNotAvailableList();
        void ResetDatesNotAvailableList();
        void SetDatesNotAvailableList(DateTime[] datesNotAvailable);

        //--- Talk outlines ----

        void AddTalkOutline(int iTalkOutline, bool bFavourite);
        void GetTalkOutline(int index, out int iTalkOutline, out bool bFavourite);
        int GetTalkOutlineCount();
        void ResetTalkOutlinesList();

        //--- MemoInfo ---

        MemoInfo MemoInfo { get; set; }

        //--- Ministerial Servant ---

        bool MinisterialServant { get; set; }

        //--- Name ---

        string Name { get; set; }

        //--- Not available ---

        bool NotAvailable { get; set; }

        //--- Speaker Link ---

        string SpeakerLink { get; set; }
    } // interface ISpeaker
}
