/*
 * Declares the main COM entry point of the library, one interface through which COM clients load
 * and save publisher data, query publishers and meeting personnel by assignment, read meeting
 * history, keep duty assignment history, manage congregations and visiting speakers, track public
 * talk outlines, and maintain field service groups and field ministry meetings. The publisher,
 * congregation and duty-history stores each have a set-path call and separate read and save calls,
 * while the history queries take the history database path as an argument on each call. Because
 * the interface is IUnknown-based, member order is the binary layout COM clients use, so new
 * members belong at the end.
 */
using System;
using System.Dynamic;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Xml.Xsl;
using NLog;
using System.Runtime.InteropServices;


namespace MSAToolsLibrary
{
    /// <summary>
    /// .Net interface that allows COM clients to access our .Net class.
    /// </summary>
    [ComVisible(true)]


    [Guid("CC19B8D5-C173-43B1-9E14-52787D8B760C")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMSAToolsLibraryInterface
    {

        /// <summary>
        /// The outcome comes back in iResult rather than as a return value.
        /// </summary>
        void SetPathXML(string strPathXML,out long iResult);

        bool SavePublisherData();

        /// <summary>
        /// The bool reports the outcome, and the number of publishers loaded comes back through
        /// iNumberPublishersRead.
        /// </summary>
        bool ReadPublisherData(out long iNumberPublishersRead);

        void Test();

        /// <summary>
        /// Takes every field of a new entry in one call, including the Gender, Appointed and
        /// Serving enums and the array of unavailable dates.
        /// </summary>
        bool AddPublisher(string strName, string strNotes, PublisherEntry.Gender eGender, PublisherEntry.Appointed eAppointedAs,
            PublisherEntry.Serving eServingAs, bool bUseForDemonstrations,bool bAvailableMidweek,bool bAvailableWeekend,DateTime[] listDatesNotAvailable);

        void DeletePublisher(string strName);

        bool UpgradeDatabase();

        void SetPublisherNotes(string strPublisher, string strNotes);

        void SetPublisherDatesNotAvailable(string strPublisher, DateTime[] listDatesNotAvailable);

        /// <summary>
        /// Names come back through the out array, with bSort, eDisplayMode, strFilterText and
        /// iGroupId shaping the list.
        /// </summary>
        void GetAllPublisherNames(out string[] aryStrPublisherNames, bool bSort, DisplayPublisherMode eDisplayMode,string strFilterText,int iGroupId);

        //Extends to custom assignment counsellors, but is also useful for regular students...
        void GetPublisherNames(PublisherEntry.AssignmentInfo.AssignmentType eAssignment, out string[] aryStrPublisherNames, bool bFilterForForeignLanguageGroup, bool bSort);

        void GetAvailablePublisherNames(PublisherEntry.AssignmentInfo.AssignmentType eAssignment, DateTime dateMeeting, out string[] aryStrPublisherNames, bool bFilterForForeignLanguageGroup, bool bSort);

        /// <summary>
        /// The Ex forms return separate midweek and weekend name lists through two out arrays
        /// instead of one.
        /// </summary>
        void GetPublisherNamesEx(PublisherEntry.AssignmentInfo.AssignmentType eAssignment,  out string[] aryStrPublisherNamesMidweek, out string[] aryStrPublisherNamesWeekend, bool bFilterForForeignLanguageGroup, bool bSort);

        /// <summary>
        /// Custom assignments are selected by an integer index rather than by an AssignmentType
        /// bit.
        /// </summary>
        void GetCustomPublisherNames(int iCustomAssignmentIndex, out string[] aryStrPublisherNames, bool bSort);

        void GetCustomPublisherNamesEx(int iCustomAssignmentIndex, out string[] aryStrPublisherNamesMidweek, out string[] aryStrPublisherNamesWeekend, bool bSort);

        /// <summary>
        /// Returns whole Publisher objects rather than names, so callers can read each entry's
        /// fields without a second GetPublisher call.
        /// </summary>
        PublisherEntry.Publisher[] GetAvailablePublishers(PublisherEntry.AssignmentInfo.AssignmentType eAssignment, DateTime dateMeeting);

        void GetPublisher(string strPublisher, out PublisherEntry.Publisher thePublisher, out bool bResult);//In COM, an out param can't be the return value...

        bool ReplaceNameInXMLDocument(string strDocument, string strOldName, string strNewName);

        bool PublisherExists(string strPublisher);

        /// <summary>
        /// These removal and limit calls take only an integer schedule type or custom assignment
        /// index and no publisher name, so they act across all publishers or default exclusions at
        /// once.
        /// </summary>
        void RemoveScheduleTypeFromDefaultExclusions(int iScheduleType);

        void RemoveCustomAssignmentFromDefaultExclusions(int iCustomAssignment);

        void RemoveCustomAssignmentFromPublishers(int iCustomAssignment);

        void SetCustomAssignmentLimitForPublishers(int iCustomAssignment);

        void RemoveDuplicateCustomAssignmentFromPublishers();


        /// <summary>
        /// Combines the selectors of the other name queries in one call: an AssignmentType, a
        /// custom assignment index, a schedule type and a ListMode of All, Midweek or Weekend, with
        /// the names returned directly.
        /// </summary>
        string[] GetAvailablePublisherNames2(DateTime dateMeeting, PublisherEntry.AssignmentInfo.AssignmentType eAssignment,int iCustomAssignmentIndex,int iScheduleType,ListMode eListMode);


        //New commands for article export...

        string[] GetPersonnelNames(bool bSort);

        //New commands for Swap New Assistant...

        void SetLoggingPath(string strLogPath);

        //Replaces all occurrences of a specific student name with another name.
        bool ReplaceNameInDictionary(string strOldName, string strNewName);

        //Returns all the history items for a student, since a given week.
        StudentItem[] ExtractFutureStudentHistory(string strStudent, DateTime datWeekOfMeeting, string strHistoryDatabase);

        //Is there an assignment in the future for the given student name (using the history)?
        bool StudentHasFutureAssignmentHistory(string strStudent, DateTime datWeekOfMeeting, string strHistoryDatabase);

        /// <summary>
        /// Like the student history calls, these take the starting week and the history database
        /// path on each call instead of using a path set earlier.
        /// </summary>
        DiscussionItem[] ExtractFutureDiscussionItems(DateTime datWeekOfMeeting, string strHistoryDatabase);

        WeekendMeetingHistoryItem[] ExtractFutureWeekendMeetingHistoryItems(DateTime datWeekOfMeeting, string strHistoryDatabase);

        MidweekMeetingHistoryItem[] ExtractFutureMidweekAssignments(DateTime datWeekOfMeeting, string strHistoryDatabase);


        //Duty Assignment History commands...

        void SetDutyAssignmentHistoryPath(string strPathXML);//Set the path only

        bool ReadDutyAssignmentHistory();//Read the actual history from the path set using SetDutyAssignmentHistoryPath

        /// <summary>
        /// Index, Type and Names are separate arrays, so their entries are matched by position.
        /// </summary>
        bool AddDutyAssignments(DateTime Date, string Week, int Template, SRRAssignmentHistory.AssignmentMode eMode, int[] Index, int[] Type, string[] Names);

        bool SaveDutyAssignmentHistory();

        /// <summary>
        /// The purges narrow from a date range within one template, to a whole template, to one
        /// custom assignment index, to the whole history with PurgeHistory; saving is the separate
        /// SaveDutyAssignmentHistory call.
        /// </summary>
        bool PurgeHistoryForDateRange(DateTime Start, DateTime End, int Template);

        bool PurgeHistoryForTemplate(int Template);

        bool PurgeHistoryForCustomAssignment(int Index);

        bool PurgeHistory();

        /// <summary>
        /// Each result carries only a Date and a Name, as declared in IDutyAssignmentLookup.
        /// </summary>
        SRRAssignmentHistory.DutyAssignmentLookup[] LookupDutyHistory(DateTime Limit, int Template, int Index, SRRAssignmentHistory.IndexType Type, bool bLookupRange);

        bool DeleteDutyHistoryForPublisher(string Name);

        bool ReplaceNameInDutyHistoryForPublisher(string OldName, string NewName);

        // Encrypt and Decrypt
        bool Encrypt(string strText, ref string strOutputText, bool bEncrypt);//the User ID (password) for Global Library/Reports on Microsoft Access DB..

        /// <summary>
        /// Has the same shape as Encrypt, including the bEncrypt flag, with the result text
        /// returned through the ref string.
        /// </summary>
        bool DecryptDatabasePassword(string strText, ref string strOutputText, bool bEncrypt);//the actual DB password...
        
        //Compact an Access database, and return TRUE if we succeed, and FALSE if we don't.
        bool CompactAccessDatabase(string strSourceDB, string strTargetDB, string strOldPassword, string strNewPassword, CompactDBMode eMode);

        //Export Publisher Names (XML) database to XML for the JSON Web API...
        bool ExportPublisherNames(string strPathToXML);

        PublisherEntry.Publisher[] GetAllPublishers();

        //New for MSA2010
        bool TransformXMLToHTML(string strTransformXSLPath,string strScheduleXMLPath,string strScheduleHTMLPath);

        /// <summary>
        /// The stepwise upgrades take what their step needs: a flag to reset students for version 3
        /// and the highest custom assignment index for version 4.
        /// </summary>
        bool UpgradePublisherDatabase();

        int GetVersion();

        bool UpgradePublisherDatabaseToVersion3(bool bResetStudents);

        bool UpgradePublisherDatabaseToVersion4(int iMaxCustomAssignmentIndex);

        /// <summary>
        /// The first call filters by AssignmentType and the second by WeekendAssignmentType; both
        /// are flag enums, so roles combine by OR, e.g. WeekendAssignmentType Chairman | Prayer =
        /// 0x08 | 0x10 = 0x18.
        /// </summary>
        string[] GetMeetingPersonnel(DateTime dateMeeting,string strHistoryDatabase,PublisherEntry.AssignmentInfo.AssignmentType eTypesToInclude);

        string[] GetWeekendMeetingPersonnel(DateTime dateMeeting, string strHistoryDatabase, PublisherEntry.AssignmentInfo.WeekendAssignmentType eTypesToInclude);

        // Field Service Groups

        int FieldServiceGroupsCount();

        /// <summary>
        /// Reads one group by position and returns its id and name through ref parameters; the
        /// update, delete and publisher-count calls take the group id, not this position.
        /// </summary>
        void FieldServiceGroupInfo(int index, ref int groupId, ref string groupName);

        int AddFieldServiceGroup(string groupName);

        void UpdateFieldServiceGroup(int groupId, string groupName);

        int FieldServiceGroupPublisherCount(int groupId);

        void DeleteFieldServiceGroup(int groupId);

        void GetFieldServiceGroupsLists(out string[] aryStrGroupNames);

        //Congregation database

        void SetCongregationDatabasePath(string strPath, out long iResult);

        /// <summary>
        /// Mirrors the publisher store: the path is set with an out long result, the read reports
        /// the count loaded, and the save returns a bool.
        /// </summary>
        bool SaveCongregationDatabase();

        bool ReadCongregationDatabase(out long iNumberCongregationsRead);

        //Congregation commands

        void AddCongregation(string strCongregation, out DatabaseManagers.Congregation theCongregation, out bool bResult);

        string[] GetCongregationsList();

        /// <summary>
        /// Takes the history database path as an argument rather than using a stored one.
        /// </summary>
        bool UpdateCongregationDatabase(string historyDatabase);

        bool UpdateCongregationMeetingTimes();

        bool CongregationExists(string congregation);

        /// <summary>
        /// Returns the concrete Congregation class, whose own members give access to its speakers.
        /// </summary>
        DatabaseManagers.Congregation GetCongregation(string congregation);

        void DeleteCongregation(string congregation);

        void RenameCongregation(string oldCongregation,string newCongregation);

        // Speaker commands

        void DeleteCongregationSpeaker(string congregation,string speaker);

        /// <summary>
        /// Speaker calls name both the congregation and the speaker, and
        /// ChangeCongregationForSpeaker takes both the old and the new congregation name.
        /// </summary>
        DatabaseManagers.Speaker GetCongregationSpeaker(string congregation,string speaker);

        void AddCongregationSpeaker(string congregation,string speaker,out DatabaseManagers.Speaker theSpeaker, out bool bResult);

        bool CongregationSpeakerExists(string congregation,string speaker);

        void RenameCongregationSpeaker(string congregation,string oldSpeaker,string newSpeaker);

        //Misc commands

        string GetLocalCongregationName();

        void ChangeCongregationForSpeaker(string speaker,string oldCongregation,string newCongregation);

        //Count the number of foreign language group members.
        int ForeignLanguageGroupPublisherCount();

        //Talk outline commands...

        DateTime GetMeetingTimeForDate(DateTime date,string congregation);

        string[] GetSpeakersWhoGiveTalkOutline(int talknumber);

        string[] GetHistoryForTalkOutline(string historyDatabase,int talknumber);

        /// <summary>
        /// The talks database path, and where present the language code, are passed on each call,
        /// and talks are identified by their integer number.
        /// </summary>
        void GetOutlineDateAndMediaClassification(string talksdatabase,int talknumber,out DateTime date,out bool hasMedia);

        /// <summary>
        /// Passes the five values that IOutlineInfo holds, as separate out parameters.
        /// </summary>
        void GetOutlineInfo(string talksdatabase,int talknumber,string languageCode,out bool talkExcluded,out DateTime dateExcudedFrom,out string excludedNote,out int numTimesHeard,out DateTime dateLastHeard);

        void SetOutlineInfo(string talksdatabase,int talknumber,string languageCode,bool talkExcluded,DateTime dateExcudedFrom,string excludedNote,int numTimesHeard,DateTime dateLastHeard);

        /// <summary>
        /// Takes three database paths and a language code in one call.
        /// </summary>
        void UpdatePublicTalkInfo(string talkDatabase,string talkInfoDatabase,string historyDatabase,string languageCode);

        /// <summary>
        /// COM has no overloading, so the type library exporter gives this second GetOutlineInfo a
        /// decorated name; this form returns the values as one OutlineInfo object.
        /// </summary>
        void GetOutlineInfo(string talksdatabase,int talknumber,string languageCode,out DatabaseManagers.OutlineInfo talk);

        //Other misc fuctions..

        int GetMaximumHistoryYear(string historyDatabase);

        int[] BuildLocalTalkOutlinesList();

        void Shutdown(); //To indicate the program is/has exited...

        //Called for testing and from MSA2010, which has NLog configured in the app config...

        void SetLogPath(string LogPath);

        //Added for refactor of HTML transform to XML...

        bool TalkOutlineHasMedia(string talksdatabase, int talknumber);

        /// <summary>
        /// Takes the path of an XSL file and returns a list of CSS file names.
        /// </summary>
        string[] GetLinkedCssFilesList(string xslFilePath);

        //Congregation database export/import

        bool ExportCongregations(string pathToDatabase,string [] listCongregationsToExport);

        /// <summary>
        /// The number of congregations imported comes back through countImportedCongregations.
        /// </summary>
        bool ImportCongregations(string pathToDatabase,out int countImportedCongregations);

        //Other misc functions
        int ReplaceTextInDatabase(string xmlFileName, string[] elementNames, string stringToMatch, string replacementString);

        int UpdateSpeakerNameInHistoryDatabase(string xmlFileName, string congregationName, string existingSpeakerName, string newSpeakerName);

        //Access the version of the current database
        bool SetVersion(int version);

        //Create settings for the Field Service Ministry Meeting
        void CreateDemoFieldMinistryMeetingDatabase();
        /// <summary>
        /// Ministry meetings are keyed by a DayOfWeek plus an arrangement number, and
        /// MinistryMeetingCount gives the number of meetings for one day.
        /// </summary>
        void AddMinistryMeeting(DayOfWeek dayOfWeek, int arrangement, string conductor, string location, string locationMap, DateTime time);
        void DeleteAllMeetingsForDay(DayOfWeek dayOfWeek);
        void DeleteAllMinistryMeetings();
        int MinistryMeetingCount(DayOfWeek dayOfWeek);
        /// <summary>
        /// The bool in bResult travels with the meeting found for that day and arrangement.
        /// </summary>
        void GetMinistryMeeting(DayOfWeek dayOfWeek, int arrangement, out PublisherEntry.FieldMinistryMeetings.MinistryMeeting theMeeting, out bool bResult);

        /// <summary>
        /// Version numbers are returned as doubles read from the XML file at the given path, the
        /// second limited to one language code.
        /// </summary>
        double GetDatabaseVersionNumber(string xmlFilePath);
        double GetLatestDatabaseVersionNumberForLanguage(string xmlFilePath, string languageCode);

    }// interface

    /// <summary>
    /// A student history entry as returned by ExtractFutureStudentHistory: the type of item, the
    /// week and a study number.
    /// </summary>
    [ComVisible(true)]
    [Guid("C263E8B6-0344-4B89-9FA1-FF1ECD7D79F8")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IStudentItem
    {
        string Type { get; set; }

        DateTime Week { get; set; }

        int Study { get; set; }

    }// interface IStudentItem

    [ComVisible(true)]
    [Guid("67C02F96-75AA-4B1E-9724-846278DDD278")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IWeekendMeetingHistoryItem
    {
        /// <summary>
        /// Away talks are also reachable by index through these two methods, alongside the fixed
        /// AwaySpeaker1 and AwaySpeaker2 properties.
        /// </summary>
        int AwayTalkCount();

        string GetAwayTalkSpeaker(int index);

        DateTime Week { get; set; }

        string Chairman { get; set; }

        string OpeningPrayer { get; set; }

        string HomeSpeaker { get; set; }

        string Interpreter { get; set; }

        string Hospitality { get; set; }

        string Miscellaneous { get; set; }

        string AwaySpeaker1 { get; set; }

        string AwaySpeaker2 { get; set; }

        string WatchtowerConductor { get; set; }

        string WatchtowerReader { get; set; }

        string WatchtowerBibleVersesReader { get; set; }

        string ConcludingPrayer { get; set; }

        string Host { get; set; }

        string Cohost { get; set; }

        string ZoomAttendant { get; set; }

    }// interface IWeekendMeetingHistoryItem

    [ComVisible(true)]
    [Guid("7C1F7C9D-1923-4524-8966-4DEB03F9C7F0")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMidweekMeetingHistoryItem
    {
        DateTime Week { get; set; }

        string Chairman { get; set; }

        string AuxCounsellor1 { get; set; }

        string AuxCounsellor2 { get; set; }

        string OpeningPrayer { get; set; }

        string Treasures1 { get; set; }

        string Treasures2 { get; set; }

        string TeachingMain { get; set; }

        string TeachingAux1 { get; set; }

        string TeachingAux2 { get; set; }

        string Living1 { get; set; }

        string Living2 { get; set; }

        string Living3 { get; set; }

        string CBSConductor { get; set; }

        string CBSReader { get; set; }

        string ConcludingPrayer { get; set; }

        string Host { get; set; }

        string Cohost { get; set; }

        string ZoomAttendant { get; set; }

    }// interface IMidweekMeetingHistoryItem

    /// <summary>
    /// The values are implicit: All is 0, Midweek 1 and Weekend 2; COM clients pass these numbers,
    /// so inserting a member would shift the later ones.
    /// </summary>
    [ComVisible(true)]
    [Guid("1C719698-A929-4BEE-8E2B-4ADEDDE1050E")]
    public enum ListMode
    {
        All,
        Midweek,
        Weekend
    }// enum ListMode    

    /// <summary>
    /// The values are implicit: EmailAddress is 0, PhoneNumber 1 and Remarks 2.
    /// </summary>
    [ComVisible(true)]
    [Guid("28651C92-653C-44E1-B200-1A891763B61D")]
    public enum NotesModeCLM
    {
        EmailAddress,
        PhoneNumber,
        Remarks
    }// enum NotesModeCLM

}// namespace MSAToolsLibrary
