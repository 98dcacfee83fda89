/*
 * Acts as a COM-facing facade over three in-memory stores (congregations, publishers and duty
 * assignment history) and over several XML files passed in by path. The stores are read from and
 * written to XML at paths set beforehand through the setter methods, so a Set…Path call must come
 * before the matching Read or Save call. After a read, the deserialized lists are turned into
 * dictionaries, and edits act on those dictionaries. Before each save the lists are rebuilt from
 * the dictionaries, so the dictionaries are the working copy. Other members query or rewrite
 * history and talk-outline files directly, transform XML to HTML, import settings from the
 * registry, and encrypt text. Most members catch exceptions, log them through NLog, and return
 * false, null, -1 or a default instead of throwing.
 */
using System.Runtime.InteropServices;

namespace MSAToolsLibrary
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Text;
    using System.Xml;
    using System.Xml.Linq;
    using System.Xml.Serialization;
    using System.Xml.Xsl;

    using NLog;

    using Microsoft.Win32;

    using MSAToolsLibrary.DatabaseManagers;
    using MSAToolsLibrary.PublisherEntry;
    using MSAToolsLibrary.PublisherEntry.AssignmentInfo;
    using MSAToolsLibrary.PublisherEntry.DefaultExclusions;
    using MSAToolsLibrary.PublisherEntry.FieldMinistryMeetings;
    using MSAToolsLibrary.PublisherEntry.FieldServiceGroups;
    using MSAToolsLibrary.SRRAssignmentHistory;

    using AssignmentInfo = MSAToolsLibrary.PublisherEntry.AssignmentInfo;

    /// <summary>
    /// The fixed GUID keeps the COM class identity stable across builds. ClassInterfaceType.None
    /// generates no automatic class interface, so COM clients reach the members only through
    /// IMSAToolsLibraryInterface.
    /// </summary>
    [Guid("940255DE-0AD7-4DCD-9BD4-D06C348F48EA")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class MSAToolsLibraryClass : IMSAToolsLibraryInterface
    {
        /// <summary>
        /// Numeric false and true values handed to COM callers through out long parameters.
        /// MakeResult picks between them.
        /// </summary>
        private readonly long _iFalse = 0;
        private readonly long _iTrue = 1;

        /// <summary>
        /// One logger shared by every instance. Its targets come from the configuration that
        /// SetupLogging installs, or from NLog's own configuration until that runs.
        /// </summary>
        private static Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Path of the publisher data XML file, used by ReadPublisherData, SavePublisherData and
        /// ExportPublisherNames. It stays null until SetPathXML runs, and then opening the stream
        /// throws; that exception is logged and the caller gets false.
        /// </summary>
        private string _strPathXML;
        /// <summary>
        /// Path of the congregation database XML file, used by ReadCongregationDatabase and
        /// SaveCongregationDatabase and by every method that saves after changing congregations.
        /// </summary>
        private string _strCongregationDatabasePath;
        /// <summary>
        /// Static, so one log path is shared by all instances. SetLoggingPath stores it and applies
        /// it at once, while SetLogPath only stores it for the next SetupLogging call.
        /// </summary>
        private static string m_LogFile;
        /// <summary>
        /// Replaced by a new object on every successful ReadCongregationDatabase, so a reference
        /// taken earlier from the CongregationData property keeps pointing at the old manager.
        /// </summary>
        private CongregationDatabaseManager _CongregationData;
        /// <summary>
        /// Replaced on every successful ReadPublisherData or ExportPublisherNames, so earlier
        /// references from the PublisherData property go stale in the same way.
        /// </summary>
        private PublisherData _PublisherData;
        /// <summary>
        /// Holds the duty assignment history. Its file path and its read and save calls are
        /// forwarded by SetDutyAssignmentHistoryPath, ReadDutyAssignmentHistory and
        /// SaveDutyAssignmentHistory.
        /// </summary>
        private AssignmentHistorySRR _DutyAssignmentHistoryData;

        /// <summary>
        /// Creates empty stores so that queries and additions work before any file is read; their
        /// results then reflect only what was added in memory.
        /// </summary>
        public MSAToolsLibraryClass()
        {
            this._CongregationData = new CongregationDatabaseManager();
            this._PublisherData = new PublisherData();
            this._DutyAssignmentHistoryData = new AssignmentHistorySRR();
        }

        /// <summary>
        /// The setter lets a caller swap in another manager, and the next SaveCongregationDatabase
        /// writes whatever object is set here.
        /// </summary>
        public CongregationDatabaseManager CongregationData
        {
            get => this._CongregationData;
            set => this._CongregationData = value;
        }

        /// <summary>
        /// Exposed so other code can work on the publisher store directly; the upgrade methods
        /// below read Version and the dictionary through this property.
        /// </summary>
        public PublisherData PublisherData
        {
            get => this._PublisherData;
            set => this._PublisherData = value;
        }

        public AssignmentHistorySRR DutyAssignmentHistoryData
        {
            get => this._DutyAssignmentHistoryData;
            set => this._DutyAssignmentHistoryData = value;
        }

        /// <summary>
        /// Only stores the path; nothing checks that the file exists until a read or save opens it.
        /// The out result is 1 in every case.
        /// </summary>
        public void SetPathXML(string strPathXML, out long iResult)
        {
            this._strPathXML = strPathXML;
            iResult = this.MakeResult(true);
        }

        /// <summary>
        /// Stores the congregation file path without checking it. The out result is 1 in every
        /// case.
        /// </summary>
        public void SetCongregationDatabasePath(string strPath, out long iResult)
        {
            this._strCongregationDatabasePath = strPath;
            iResult = this.MakeResult(true);
        }

        /// <summary>
        /// Deserializes a whole CongregationDatabaseManager from the congregation file and replaces
        /// the current one. It then builds the congregation dictionary and each congregation's
        /// speaker dictionary from the serialized lists, because later lookups go through the
        /// dictionaries. The out count is the number of dictionary entries. Any failure is logged
        /// and returns false with a count of 0.
        /// </summary>
        public bool ReadCongregationDatabase(out long iNumberCongregationsRead)
        {
            bool bResult = false;
            iNumberCongregationsRead = 0;

            try
            {
                // The clear runs before the file is opened, so a failed read leaves the previous
                // manager in place with its Congregations list emptied.
                this._CongregationData.Congregations.Clear();
                XmlSerializer serializer = new XmlSerializer(this._CongregationData.GetType());
                using (StreamReader rdr = new StreamReader(this._strCongregationDatabasePath))
                {
                    this._CongregationData = (CongregationDatabaseManager)serializer.Deserialize(rdr);
                    // Speaker dictionaries have to be rebuilt per congregation; building only the
                    // congregation dictionary would leave speaker lookups empty after a read.
                    this._CongregationData.BuildCongregationDictionaryFromList();

                    foreach (var congregation in this._CongregationData.Congregations)
                    {
                        congregation.BuildSpeakerDictionaryFromList();
                    }

                    iNumberCongregationsRead = this._CongregationData.CongregationDictionary.Count;
                    bResult = true;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }

            return bResult;
        }

        /// <summary>
        /// Writes the current congregation data back to the congregation file. Edits such as
        /// AddCongregation and AddCongregationSpeaker change only the dictionaries, so both the
        /// congregation list and each congregation's speaker list are rebuilt from them first;
        /// without that step the file would keep the old lists. The StreamWriter opens, and so
        /// empties, the file before serialization starts.
        /// </summary>
        public bool SaveCongregationDatabase()
        {
            bool bResult = false;

            try
            {
                XmlSerializer serializer = new XmlSerializer(this._CongregationData.GetType());
                using (StreamWriter wtr = new StreamWriter(this._strCongregationDatabasePath))
                {
                    this._CongregationData.BuildCongregationListFromDictionary();

                    foreach (var congregation in this._CongregationData.Congregations)
                    {
                        congregation.BuildSpeakerListFromDictionary();
                    }

                    serializer.Serialize(wtr, this._CongregationData);
                    bResult = true;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }

            return bResult;
        }

        /// <summary>
        /// Saves the publisher store to the publisher file after rebuilding its list from the
        /// dictionary, which is where AddPublisher, DeletePublisher and the setters make their
        /// changes. Returns false and logs the error if opening or serializing fails.
        /// </summary>
        public bool SavePublisherData()
        {
            bool bResult = false;

            try
            {
                XmlSerializer serializer = new XmlSerializer(this._PublisherData.GetType());
                using (StreamWriter wtr = new StreamWriter(this._strPathXML))
                {
                    this._PublisherData.BuildPublisherListFromDictionary();
                    serializer.Serialize(wtr, this._PublisherData);
                    bResult = true;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }

            return bResult;
        }

        /// <summary>
        /// Mirror of ReadCongregationDatabase for publishers: it deserializes a new PublisherData,
        /// replaces the field, rebuilds the name-keyed dictionary and reports its size. The list is
        /// cleared before the file is opened, so a failed read leaves the old object with an empty
        /// list.
        /// </summary>
        public bool ReadPublisherData(out long iNumberPublishersRead)
        {
            bool bResult = false;
            iNumberPublishersRead = 0;

            try
            {
                this._PublisherData.Publishers.Clear();
                XmlSerializer serializer = new XmlSerializer(this._PublisherData.GetType());
                using (StreamReader rdr = new StreamReader(this._strPathXML))
                {
                    this._PublisherData = (PublisherData)serializer.Deserialize(rdr);
                    this._PublisherData.BuildPublisherDictionaryFromList();
                    iNumberPublishersRead = this._PublisherData.PublisherDictionary.Count;
                    bResult = true;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }

            return bResult;
        }

        /// <summary>
        /// Fills the in-memory store with five sample publishers of varied gender, appointment,
        /// serving status and availability, all passed the same array of unavailable dates. Nothing
        /// is saved. A failure in any add is logged and stops the remaining adds.
        /// </summary>
        public void Test()
        {
            try
            {
                DateTime[] listDatesNotAvailable = new DateTime[] { new DateTime(2017, 2, 5), new DateTime(2017, 4, 6), new DateTime(2017, 5, 7), new DateTime(2017, 6, 8) };
                this._PublisherData.AddPublisher("Andrew", "Andrew's Notes", Gender.Male, Appointed.Elder, MSAToolsLibrary.PublisherEntry.Serving.Publisher, true, true, false, listDatesNotAvailable);
                this._PublisherData.AddPublisher("Rachel", "Rachel's Notes", Gender.Female, Appointed.NotAppointed, MSAToolsLibrary.PublisherEntry.Serving.Publisher, true, false, false, listDatesNotAvailable);
                this._PublisherData.AddPublisher("Joshua", "Joshua's Notes", Gender.Male, Appointed.MinisterialServant, MSAToolsLibrary.PublisherEntry.Serving.UnbaptisedPublisher, false, false, false, listDatesNotAvailable);
                this._PublisherData.AddPublisher("Finlay", "Finlay's Notes", Gender.Female, Appointed.NotAppointed, MSAToolsLibrary.PublisherEntry.Serving.UnbaptisedPublisher, false, false, false, listDatesNotAvailable);
                this._PublisherData.AddPublisher("Paul", "Paul's Notes", Gender.Male, Appointed.NotAppointed, MSAToolsLibrary.PublisherEntry.Serving.RegularPioneer, true, true, true, listDatesNotAvailable);
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        /// <summary>
        /// Wraps PublisherData.AddPublisher for COM callers by turning an exception into false. The
        /// name is logged at Info level after the error, so the failing entry can be found in the
        /// log.
        /// </summary>
        public bool AddPublisher(string strName, string strNotes, Gender eGender, Appointed eAppointedAs, MSAToolsLibrary.PublisherEntry.Serving eServingAs, bool bUseForDemonstrations, bool bAvailableMidweek, bool bAvailableWeekend, DateTime[] listDatesNotAvailable)
        {
            try
            {
                this._PublisherData.AddPublisher(strName, strNotes, eGender, eAppointedAs, eServingAs, bUseForDemonstrations, bAvailableMidweek, bAvailableWeekend, listDatesNotAvailable);
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                _logger.Info(strName);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Removes the entry from the dictionary only. The file changes at the next
        /// SavePublisherData, when the list is rebuilt from the dictionary. An unknown name does
        /// nothing.
        /// </summary>
        public void DeletePublisher(string strName)
        {
            try
            {
                if (this._PublisherData.PublisherDictionary.ContainsKey(strName))
                {
                    this._PublisherData.PublisherDictionary.Remove(strName);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        /// <summary>
        /// Imports publishers from the per-user registry settings of an older storage format into
        /// the in-memory publisher dictionary. Each assignment subkey lists names carrying trailing
        /// flag characters. Names not yet present are added, and every listed name is marked usable
        /// for that assignment. Nothing is saved here, and work done before an exception stays in
        /// memory while the method returns false.
        /// </summary>
        public bool UpgradeDatabase()
        {
            bool bResult = true;

            try
            {
                // These two lists are parallel: entry i of the names list pairs with entry i of
                // the types list, so any change has to be made to both at the same position. The
                // names form the registry subkey and value names; the types are what the publisher
                // is marked for.
                List<string> listAssignmentNames = new List<string>() { "Attendant", "CBS Conductor", "CBS Reader", "Chairman", "Mike", "Platform", "Prayer", "ServMeet", "Sound", "Demo" };
                List<AssignmentInfo.AssignmentType> listAssignmentTypes = new List<AssignmentInfo.AssignmentType>()
                {
                    AssignmentInfo.AssignmentType.Attendant,
                    AssignmentInfo.AssignmentType.ConductorCBS,
                    AssignmentInfo.AssignmentType.ReaderCBS,
                    AssignmentInfo.AssignmentType.Chairman,
                    AssignmentInfo.AssignmentType.Mike,
                    AssignmentInfo.AssignmentType.PlatformAttendant,
                    AssignmentInfo.AssignmentType.Prayer,
                    AssignmentInfo.AssignmentType.OCLM,
                    AssignmentInfo.AssignmentType.Sound,
                    AssignmentInfo.AssignmentType.Student
                };
                // Maps each added name such as Custom2 back to its registry index 2, so the
                // CustomAssignment created later keeps the original index even when earlier custom
                // entries were skipped.
                Dictionary<string, int> dictCustomIndexes = new Dictionary<string, int>();
                // A boxed 0 is returned when a count value is missing, so the int cast then reads
                // it as zero names.
                object objDefault = 0;

                // Collect the custom assignments that have not been deleted
                using (RegistryKey rkApplication = Registry.CurrentUser.OpenSubKey(@"Software\MeetSchedAssist\Meeting Schedule Assistant"))
                {
                    // If the application key itself is not there, rkApplication is null, this call
                    // throws, and the import ends with false before any publisher is read.
                    int iNumCustomAssignments = (int)rkApplication.GetValue("NumCustomAssignments", objDefault);
                    for (int iCustom = 0; iCustom < iNumCustomAssignments; iCustom++)
                    {
                        // Custom subkeys are numbered from 0. A deleted one is skipped but still
                        // uses up its number. For example, with a count of 3 and number 1 deleted,
                        // Custom0 maps to 0 and Custom2 maps to 2.
                        string strCustomKey = "Brothers Custom" + iCustom.ToString();
                        using (RegistryKey rkCustom = rkApplication.OpenSubKey(strCustomKey))
                        {
                            if ((string)rkCustom.GetValue("Description") != "*** DELETED ***")
                            {
                                string strCustomName = "Custom" + iCustom.ToString();
                                listAssignmentNames.Add(strCustomName);
                                listAssignmentTypes.Add(AssignmentInfo.AssignmentType.Custom);
                                dictCustomIndexes.Add(strCustomName, iCustom);
                            }
                        }
                    }
                }

                Publisher p = null;

                for (int iAssignment = 0; iAssignment < listAssignmentNames.Count; iAssignment++)
                {
                    // An absent subkey is logged at Info level and skipped, so an assignment that
                    // was never used does not stop the import.
                    using (RegistryKey rkAssignment = Registry.CurrentUser.OpenSubKey(@"Software\MeetSchedAssist\Meeting Schedule Assistant\Brothers " + listAssignmentNames[iAssignment]))
                    {
                        if (rkAssignment != null)
                        {
                            int iNumNames = 0;
                            // Students keep their count in NumAssignCB and their names in
                            // AssignCB0, AssignCB1 and so on. Every other assignment uses Num plus
                            // its name for the count and its name plus the position for each
                            // value, for example NumSound and Sound0.
                            if (listAssignmentTypes[iAssignment] == AssignmentInfo.AssignmentType.Student)
                            {
                                iNumNames = (int)rkAssignment.GetValue("NumAssignCB", objDefault);
                            }
                            else
                            {
                                iNumNames = (int)rkAssignment.GetValue("Num" + listAssignmentNames[iAssignment], objDefault);
                            }

                            for (int iName = 0; iName < iNumNames; iName++)
                            {
                                string strValueName = "";
                                if (listAssignmentTypes[iAssignment] == AssignmentInfo.AssignmentType.Student)
                                {
                                    strValueName = "AssignCB" + iName.ToString();
                                }
                                else
                                {
                                    strValueName = listAssignmentNames[iAssignment] + iName.ToString();
                                }

                                // The registry value is the publisher name with the flag
                                // characters appended; they are split off below.
                                string strPublisher = (string)rkAssignment.GetValue(strValueName);

                                if (listAssignmentTypes[iAssignment] == AssignmentInfo.AssignmentType.Student)
                                {
                                    // Students carry five flag characters at the end of the name
                                    string strFlags = strPublisher.Substring(strPublisher.Length - 5);
                                    // Flag positions after the name: position 0 is not read, 1 'F'
                                    // means female, 2 'E' elder or 'M' ministerial servant, 3 'R'
                                    // regular pioneer, 4 'N' not used for demonstrations. Any
                                    // other character keeps the default. For example, the flags
                                    // xMEPY give male, elder, publisher, and used for
                                    // demonstrations. A value shorter than five characters makes
                                    // Substring throw and ends the import.
                                    Gender eGender = Gender.Male;
                                    Appointed eAppointedAs = Appointed.NotAppointed;
                                    MSAToolsLibrary.PublisherEntry.Serving eServingAs = MSAToolsLibrary.PublisherEntry.Serving.Publisher;
                                    bool bUseForDemonstrations = true;

                                    if (strFlags[1] == 'F')
                                    {
                                        eGender = Gender.Female;
                                    }

                                    if (strFlags[2] == 'E')
                                    {
                                        eAppointedAs = Appointed.Elder;
                                    }
                                    else if (strFlags[2] == 'M')
                                    {
                                        eAppointedAs = Appointed.MinisterialServant;
                                    }

                                    if (strFlags[3] == 'R')
                                    {
                                        eServingAs = MSAToolsLibrary.PublisherEntry.Serving.RegularPioneer;
                                    }

                                    if (strFlags[4] == 'N')
                                    {
                                        bUseForDemonstrations = false;
                                    }

                                    strPublisher = strPublisher.Substring(0, strPublisher.Length - 5);

                                    // A new student is created as available both midweek and
                                    // weekend with no unavailable dates. An existing entry has
                                    // only its gender, appointment, serving status and
                                    // demonstration flag overwritten; its availability and notes
                                    // are kept.
                                    if (!this._PublisherData.PublisherDictionary.ContainsKey(strPublisher))
                                    {
                                        DateTime[] listDatesNotAvailable = new DateTime[0];
                                        this.AddPublisher(strPublisher, "", eGender, eAppointedAs, eServingAs, bUseForDemonstrations, true, true, listDatesNotAvailable);
                                    }
                                    else
                                    {
                                        p = this._PublisherData.PublisherDictionary[strPublisher];
                                        p.Gender = eGender;
                                        p.AppointedAs = eAppointedAs;
                                        p.ServingAs = eServingAs;
                                        p.Assignments.UseForDemonstrations = bUseForDemonstrations;
                                        this._PublisherData.PublisherDictionary[strPublisher] = p;
                                    }
                                }
                                else
                                {
                                    // Other assignments carry two availability flags at the end of the name
                                    string strFlags = strPublisher.Substring(strPublisher.Length - 2);
                                    // Position 0 of the two flags is the weekend and position 1 is
                                    // midweek; only 'Y' sets availability. For example, the flags
                                    // YN mean available at the weekend only. The flags are used
                                    // only when the publisher is created here, because an existing
                                    // entry keeps its availability.
                                    bool bAvailableWeekend = false;
                                    bool bAvailableMidweek = false;

                                    if (strFlags[0] == 'Y')
                                    {
                                        bAvailableWeekend = true;
                                    }

                                    if (strFlags[1] == 'Y')
                                    {
                                        bAvailableMidweek = true;
                                    }

                                    strPublisher = strPublisher.Substring(0, strPublisher.Length - 2);

                                    if (!this._PublisherData.PublisherDictionary.ContainsKey(strPublisher))
                                    {
                                        DateTime[] listDatesNotAvailable = new DateTime[0];
                                        this.AddPublisher(strPublisher, "", Gender.Male, Appointed.NotAppointed, MSAToolsLibrary.PublisherEntry.Serving.Publisher, true, bAvailableMidweek, bAvailableWeekend, listDatesNotAvailable);
                                    }
                                }

                                // At this point the name is expected in the dictionary. If the
                                // AddPublisher call above failed, this lookup throws and the
                                // import stops with false.
                                p = this._PublisherData.PublisherDictionary[strPublisher];

                                if (listAssignmentTypes[iAssignment] == AssignmentInfo.AssignmentType.Custom)
                                {
                                    // The add does not check for an existing entry with the same
                                    // Index, so running the import again repeats entries.
                                    // RemoveDuplicateCustomAssignmentFromPublishers collapses such
                                    // repeats.
                                    p.Assignments.CustomAssignments.Add(new CustomAssignment() { Index = dictCustomIndexes[listAssignmentNames[iAssignment]] });
                                }
                                else
                                {
                                    // Built-in types go through UseFor; only custom assignments
                                    // are kept in the separate indexed list.
                                    p.Assignments.UseFor(listAssignmentTypes[iAssignment]);
                                }

                                this._PublisherData.PublisherDictionary[strPublisher] = p;
                            }
                        }
                        else
                        {
                            _logger.Info(@"Registry key does not exist: Software\MeetSchedAssist\Meeting Schedule Assistant\Brothers " + listAssignmentNames[iAssignment]);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                bResult = false;
            }

            return bResult;
        }

        /// <summary>
        /// Only updates a name that is present; an unknown name is ignored. The change stays in
        /// memory until SavePublisherData.
        /// </summary>
        public void SetPublisherNotes(string strPublisher, string strNotes)
        {
            try
            {
                if (this._PublisherData.PublisherDictionary.ContainsKey(strPublisher))
                {
                    Publisher p = this._PublisherData.PublisherDictionary[strPublisher];

                    p.Notes = strNotes;

                    this._PublisherData.PublisherDictionary[strPublisher] = p;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        /// <summary>
        /// Replaces the unavailable dates of one publisher. Null clears the list. Otherwise only
        /// dates whose day is today or later, as measured when the call runs, are kept, so past
        /// dates passed in are dropped. An unknown publisher is ignored.
        /// </summary>
        public void SetPublisherDatesNotAvailable(string strPublisher, DateTime[] listDatesNotAvailable)
        {
            try
            {
                if (this._PublisherData.PublisherDictionary.ContainsKey(strPublisher))
                {
                    Publisher p = this._PublisherData.PublisherDictionary[strPublisher];

                    if (listDatesNotAvailable == null)
                    {
                        p.Availability.DatesNotAvailable.Clear();
                    }
                    else
                    {
                        p.Availability.DatesNotAvailable = new List<DateTime>(listDatesNotAvailable.Where(d => d.Date >= DateTime.Today));
                    }

                    this._PublisherData.PublisherDictionary[strPublisher] = p;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        /// <summary>
        /// Lists publisher names after three filters applied in turn: membership chosen by the
        /// display mode, a case-insensitive substring match on the name, and a field service group
        /// id. A mode value outside the three cases adds nobody. Names come from Publisher.Name,
        /// not from the dictionary key. On an exception the out array is null rather than empty.
        /// </summary>
        public void GetAllPublisherNames(out string[] aryStrPublisherNames, bool bSort, DisplayPublisherMode eDisplayMode, string strFilterText = "", int iGroupId = -1)
        {
            try
            {
                List<string> listStrPublisherNames = new List<string>();

                foreach (KeyValuePair<string, Publisher> pair in this._PublisherData.PublisherDictionary)
                {
                    bool bAddToList = false;

                    switch (eDisplayMode)
                    {
                        case DisplayPublisherMode.Everyone:
                            bAddToList = true;
                            break;
                        case DisplayPublisherMode.Congregation:
                            if (pair.Value.AssignedToCongregation)
                            {
                                bAddToList = true;
                            }

                            break;
                        case DisplayPublisherMode.ForeignLanguageGroup:
                            if (pair.Value.AssignedToForeignLanguageGroup)
                            {
                                bAddToList = true;
                            }

                            break;
                    }

                    // An empty or null filter text skips the substring test. For example, the
                    // filter "an" matches a name containing "AN" or "an" anywhere.
                    if (bAddToList && !string.IsNullOrEmpty(strFilterText))
                    {
                        bAddToList = pair.Value.Name.IndexOf(strFilterText, StringComparison.OrdinalIgnoreCase) >= 0;
                    }

                    // -1 means any group; any other value keeps only publishers whose GroupId
                    // equals it.
                    if (bAddToList && iGroupId != -1)
                    {
                        if (pair.Value.GroupId == iGroupId)
                        {
                            bAddToList = true;
                        }
                        else
                        {
                            bAddToList = false;
                        }
                    }

                    if (bAddToList)
                    {
                        listStrPublisherNames.Add(pair.Value.Name);
                    }
                }

                // OrderBy uses the default string comparer, which sorts by the current culture.
                // Without sorting, the order is the dictionary's enumeration order.
                if (bSort)
                {
                    aryStrPublisherNames = listStrPublisherNames.OrderBy(p => p).ToArray();
                }
                else
                {
                    aryStrPublisherNames = listStrPublisherNames.ToArray();
                }
            }
            catch (Exception ex)
            {
                aryStrPublisherNames = null;
                _logger.Error(ex);
            }
        }

        /// <summary>
        /// Names of publishers marked usable for one assignment type. The flag picks which
        /// membership counts: true keeps foreign language group members, and false keeps
        /// congregation members. Because &amp;&amp; binds tighter than ||, the condition reads as
        /// two alternatives, so a publisher with both memberships appears under either setting and
        /// one with neither appears under none.
        /// </summary>
        public void GetPublisherNames(AssignmentInfo.AssignmentType eAssignment, out string[] aryStrPublisherNames, bool bFilterForForeignLanguageGroup, bool bSort)
        {
            try
            {
                List<string> listStrPublisherNames = new List<string>();

                foreach (KeyValuePair<string, Publisher> pair in this._PublisherData.PublisherDictionary)
                {
                    if (pair.Value.Assignments.CanUseFor(eAssignment))
                    {
                        if (bFilterForForeignLanguageGroup && pair.Value.AssignedToForeignLanguageGroup
                         || !bFilterForForeignLanguageGroup && pair.Value.AssignedToCongregation)
                        {
                            listStrPublisherNames.Add(pair.Value.Name);
                        }
                    }
                }

                if (bSort)
                {
                    aryStrPublisherNames = listStrPublisherNames.OrderBy(p => p).ToArray();
                }
                else
                {
                    aryStrPublisherNames = listStrPublisherNames.ToArray();
                }
            }
            catch (Exception ex)
            {
                aryStrPublisherNames = null;
                _logger.Error(ex);
            }
        }

        /// <summary>
        /// Same selection as GetPublisherNames, plus a check that the meeting day is not in the
        /// publisher's unavailable dates. Only the date part of dateMeeting is compared, so a time
        /// of day on the argument does not matter.
        /// </summary>
        public void GetAvailablePublisherNames(AssignmentInfo.AssignmentType eAssignment, DateTime dateMeeting, out string[] aryStrPublisherNames, bool bFilterForForeignLanguageGroup, bool bSort)
        {
            try
            {
                List<string> listStrPublisherNames = new List<string>();

                foreach (KeyValuePair<string, Publisher> pair in this._PublisherData.PublisherDictionary)
                {
                    if (pair.Value.Assignments.CanUseFor(eAssignment))
                    {
                        if (!pair.Value.Availability.DatesNotAvailable.Contains(dateMeeting.Date))
                        {
                            if (bFilterForForeignLanguageGroup && pair.Value.AssignedToForeignLanguageGroup
                             || !bFilterForForeignLanguageGroup && pair.Value.AssignedToCongregation)
                            {
                                listStrPublisherNames.Add(pair.Value.Name);
                            }
                        }
                    }
                }

                if (bSort)
                {
                    aryStrPublisherNames = listStrPublisherNames.OrderBy(p => p).ToArray();
                }
                else
                {
                    aryStrPublisherNames = listStrPublisherNames.ToArray();
                }
            }
            catch (Exception ex)
            {
                aryStrPublisherNames = null;
                _logger.Error(ex);
            }
        }

        /// <summary>
        /// Splits the eligible publishers into midweek and weekend lists by their availability
        /// flags, so a publisher available on both appears in both arrays. On failure both outs are
        /// null.
        /// </summary>
        public void GetPublisherNamesEx(AssignmentInfo.AssignmentType eAssignment, out string[] aryStrPublisherNamesMidweek, out string[] aryStrPublisherNamesWeekend, bool bFilterForForeignLanguageGroup, bool bSort)
        {
            try
            {
                List<string> listStrPublisherNamesMidweek = new List<string>();
                List<string> listStrPublisherNamesWeekend = new List<string>();

                foreach (KeyValuePair<string, Publisher> pair in this._PublisherData.PublisherDictionary)
                {
                    if (pair.Value.Assignments.CanUseFor(eAssignment))
                    {
                        if (bFilterForForeignLanguageGroup && pair.Value.AssignedToForeignLanguageGroup
                         || !bFilterForForeignLanguageGroup && pair.Value.AssignedToCongregation)
                        {
                            if (pair.Value.Availability.Midweek)
                            {
                                listStrPublisherNamesMidweek.Add(pair.Value.Name);
                            }
                            if (pair.Value.Availability.Weekend)
                            {
                                listStrPublisherNamesWeekend.Add(pair.Value.Name);
                            }
                        }
                    }
                }

                if (bSort)
                {
                    aryStrPublisherNamesMidweek = listStrPublisherNamesMidweek.OrderBy(p => p).ToArray();
                    aryStrPublisherNamesWeekend = listStrPublisherNamesWeekend.OrderBy(p => p).ToArray();
                }
                else
                {
                    aryStrPublisherNamesMidweek = listStrPublisherNamesMidweek.ToArray();
                    aryStrPublisherNamesWeekend = listStrPublisherNamesWeekend.ToArray();
                }
            }
            catch (Exception ex)
            {
                aryStrPublisherNamesMidweek = null;
                aryStrPublisherNamesWeekend = null;
                _logger.Error(ex);
            }
        }

        /// <summary>
        /// Matches any CustomAssignments entry with the given index. No congregation or language
        /// group filter is applied here, unlike the built-in assignment lookups.
        /// </summary>
        public void GetCustomPublisherNames(int iCustomAssignmentIndex, out string[] aryStrPublisherNames, bool bSort)
        {
            try
            {
                List<string> listStrPublisherNames = new List<string>();

                foreach (KeyValuePair<string, Publisher> pair in this._PublisherData.PublisherDictionary)
                {
                    if (pair.Value.Assignments.CustomAssignments.Any(x => x.Index == iCustomAssignmentIndex))
                    {
                        listStrPublisherNames.Add(pair.Value.Name);
                    }
                }

                if (bSort)
                {
                    aryStrPublisherNames = listStrPublisherNames.OrderBy(p => p).ToArray();
                }
                else
                {
                    aryStrPublisherNames = listStrPublisherNames.ToArray();
                }
            }
            catch (Exception ex)
            {
                aryStrPublisherNames = null;
                _logger.Error(ex);
            }
        }

        /// <summary>
        /// Custom assignment counterpart of GetPublisherNamesEx: it splits the matching publishers
        /// by midweek and weekend availability, with no membership filter.
        /// </summary>
        public void GetCustomPublisherNamesEx(int iCustomAssignmentIndex, out string[] aryStrPublisherNamesMidweek, out string[] aryStrPublisherNamesWeekend, bool bSort)
        {
            try
            {
                List<string> listStrPublisherNamesMidweek = new List<string>();
                List<string> listStrPublisherNamesWeekend = new List<string>();

                foreach (KeyValuePair<string, Publisher> pair in this._PublisherData.PublisherDictionary)
                {
                    if (pair.Value.Assignments.CustomAssignments.Any(x => x.Index == iCustomAssignmentIndex))
                    {
                        if (pair.Value.Availability.Midweek)
                        {
                            listStrPublisherNamesMidweek.Add(pair.Value.Name);
                        }
                        if (pair.Value.Availability.Weekend)
                        {
                            listStrPublisherNamesWeekend.Add(pair.Value.Name);
                        }
                    }
                }

                if (bSort)
                {
                    aryStrPublisherNamesMidweek = listStrPublisherNamesMidweek.OrderBy(p => p).ToArray();
                    aryStrPublisherNamesWeekend = listStrPublisherNamesWeekend.OrderBy(p => p).ToArray();
                }
                else
                {
                    aryStrPublisherNamesMidweek = listStrPublisherNamesMidweek.ToArray();
                    aryStrPublisherNamesWeekend = listStrPublisherNamesWeekend.ToArray();
                }
            }
            catch (Exception ex)
            {
                aryStrPublisherNamesMidweek = null;
                aryStrPublisherNamesWeekend = null;
                _logger.Error(ex);
            }
        }

        /// <summary>
        /// Returns the Publisher objects themselves, in dictionary order and unsorted. Membership
        /// in the congregation or language group is not checked, only the assignment and the date.
        /// </summary>
        public Publisher[] GetAvailablePublishers(AssignmentInfo.AssignmentType eAssignment, DateTime dateMeeting)
        {
            try
            {
                List<Publisher> listPublishers = new List<Publisher>();

                foreach (KeyValuePair<string, Publisher> pair in this._PublisherData.PublisherDictionary)
                {
                    if (pair.Value.Assignments.CanUseFor(eAssignment))
                    {
                        if (!pair.Value.Availability.DatesNotAvailable.Contains(dateMeeting.Date))
                        {
                            listPublishers.Add(pair.Value);
                        }
                    }
                }

                return listPublishers.ToArray();
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }

            return null;
        }

        /// <summary>
        /// Copies the dictionary values into an array in enumeration order; null is returned only
        /// if the enumeration throws.
        /// </summary>
        public Publisher[] GetAllPublishers()
        {
            try
            {
                List<Publisher> listPublishers = new List<Publisher>();

                foreach (KeyValuePair<string, Publisher> pair in this._PublisherData.PublisherDictionary)
                {
                    listPublishers.Add(pair.Value);
                }

                return listPublishers.ToArray();
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }

            return null;
        }

        /// <summary>
        /// The bool out tells a missing name apart from a failure: both leave the Publisher null,
        /// and only a match sets the bool to true.
        /// </summary>
        public void GetPublisher(string strPublisher, out Publisher thePublisher, out bool bResult)
        {
            bResult = false;
            thePublisher = null;

            try
            {
                if (this._PublisherData.PublisherDictionary.ContainsKey(strPublisher))
                {
                    bResult = true;
                    thePublisher = this._PublisherData.PublisherDictionary[strPublisher];
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        /// <summary>
        /// The dictionary key and Publisher.Name both change. True when the old name was there and
        /// the new one was not.
        /// </summary>
        public bool ReplaceNameInDictionary(string strOldName, string strNewName)
        {
            bool bResult = false;

            try
            {
                // The indexer throws when the old name is absent, and Add throws when the new name
                // is already present. Add runs before Remove, so in both cases the dictionary is
                // left unchanged. Only the in-memory dictionary and the object's Name change;
                // files holding the old name are updated through ReplaceNameInXMLDocument and
                // ReplaceNameInDutyHistoryForPublisher.
                Publisher p = this._PublisherData.PublisherDictionary[strOldName];
                if (p != null)
                {
                    this._PublisherData.PublisherDictionary.Add(strNewName, p);
                    this._PublisherData.PublisherDictionary.Remove(strOldName);
                    p.Name = strNewName;
                    bResult = true;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }

            return bResult;
        }

        /// <summary>
        /// Loads any XML file and replaces, in every leaf element, text that equals the old name
        /// once trimmed; then it saves the whole file back. It returns true whenever load and save
        /// succeed, even if nothing matched, because the result of the private overload is not
        /// used.
        /// </summary>
        public bool ReplaceNameInXMLDocument(string strDocument, string strOldName, string strNewName)
        {
            bool bResult = false;

            try
            {
                XElement rootElement = XElement.Load(strDocument);
                this.ReplaceNameInXMLDocument(rootElement, strOldName, strNewName);
                rootElement.Save(strDocument);

                bResult = true;
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }

            return bResult;
        }

        /// <summary>
        /// An element with children calls itself on every descendant, not only on its direct
        /// children. Only a leaf, meaning an element with no child elements, compares its trimmed
        /// text. A match is given the new name without the surrounding whitespace, so "  Old "
        /// becomes the new name exactly. Leaves deep in the tree can be reached more than once, but
        /// after the first replacement the text no longer equals the old name.
        /// </summary>
        private bool ReplaceNameInXMLDocument(XElement pElement, string strOldName, string strNewName)
        {
            bool bResult = false;

            try
            {
                if (pElement.HasElements == true)
                {
                    foreach (var child in pElement.Descendants())
                    {
                        this.ReplaceNameInXMLDocument(child, strOldName, strNewName);
                    }
                }
                else
                {
                    if (pElement.Value.Trim() == strOldName)
                    {
                        pElement.Value = strNewName;
                    }
                }

                bResult = true;
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }

            return bResult;
        }

        /// <summary>
        /// A null name makes ContainsKey throw; that is logged and reported as false.
        /// </summary>
        public bool PublisherExists(string strPublisher)
        {
            bool bResult = false;

            try
            {
                bResult = this._PublisherData.PublisherDictionary.ContainsKey(strPublisher);
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }

            return bResult;
        }

        /// <summary>
        /// Removes, from every publisher, the default exclusion entries whose Index equals the
        /// schedule type, so no exclusions refer to that schedule type any more. Changes stay in
        /// memory until saved.
        /// </summary>
        public void RemoveScheduleTypeFromDefaultExclusions(int iScheduleType)
        {
            try
            {
                foreach (KeyValuePair<string, Publisher> pair in this._PublisherData.PublisherDictionary)
                {
                    pair.Value.Availability.DefaultExclusions.RemoveAll(x => x.Index == iScheduleType);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        /// <summary>
        /// Walks every schedule type of every publisher's default exclusions and drops the items
        /// that refer to the custom assignment, leaving the schedule entries themselves in place.
        /// </summary>
        public void RemoveCustomAssignmentFromDefaultExclusions(int iCustomAssignment)
        {
            try
            {
                foreach (KeyValuePair<string, Publisher> pair in this._PublisherData.PublisherDictionary)
                {
                    foreach (ScheduleType scheduleExclusions in pair.Value.Availability.DefaultExclusions)
                    {
                        scheduleExclusions.DefaultExclusionItems.RemoveAll(x => x.CustomAssignmentIndex == iCustomAssignment);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        /// <summary>
        /// Drops the publisher's eligibility for one custom assignment index. Other indexes are not
        /// renumbered.
        /// </summary>
        public void RemoveCustomAssignmentFromPublishers(int iCustomAssignment)
        {
            try
            {
                foreach (KeyValuePair<string, Publisher> pair in this._PublisherData.PublisherDictionary)
                {
                    pair.Value.Assignments.CustomAssignments.RemoveAll(x => x.Index == iCustomAssignment);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        /// <summary>
        /// Keeps custom assignment indexes up to and including the limit. For example, a limit of 4
        /// keeps indexes 0 to 4 and removes 5 and above.
        /// </summary>
        public void SetCustomAssignmentLimitForPublishers(int iCustomAssignment)
        {
            try
            {
                foreach (KeyValuePair<string, Publisher> pair in this._PublisherData.PublisherDictionary)
                {
                    pair.Value.Assignments.CustomAssignments.RemoveAll(x => x.Index > iCustomAssignment);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        /// <summary>
        /// GroupBy yields groups in the order their key first appears, and the first entry of each
        /// group is kept. For example, indexes 2, 0, 2, 1 become 2, 0, 1. A group is never empty,
        /// so FirstOrDefault does not return null here.
        /// </summary>
        public void RemoveDuplicateCustomAssignmentFromPublishers()
        {
            try
            {
                foreach (KeyValuePair<string, Publisher> pair in this._PublisherData.PublisherDictionary)
                {
                    pair.Value.Assignments.CustomAssignments = pair.Value.Assignments.CustomAssignments.GroupBy(x => x.Index).Select(x => x.FirstOrDefault()).ToList();
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        /// <summary>
        /// The result is always sorted. All mode needs availability on both days and excludes only
        /// an All default exclusion. Midweek and Weekend modes also exclude the exclusion for their
        /// own day.
        /// </summary>
        public string[] GetAvailablePublisherNames2(DateTime dateMeeting, AssignmentInfo.AssignmentType eAssignment, int iCustomAssignmentIndex, int iScheduleType, ListMode eListMode)
        {
            try
            {
                // The queries are deferred: these Where calls only chain filters, and they run
                // when the foreach below enumerates them. The base filter applies to every mode; a
                // ListMode value other than the three handled cases gets only this filter. For
                // example, a publisher with a Weekend default exclusion is kept for Midweek and
                // All but dropped for Weekend.
                IEnumerable<Publisher> publishers = this._PublisherData.PublisherDictionary.Values.Where(p => p.CanUseFor(eAssignment, iCustomAssignmentIndex) && !p.Availability.DatesNotAvailable.Contains(dateMeeting.Date));

                if (eListMode == ListMode.All)
                {
                    publishers = publishers.Where(p => p.Availability.Midweek && p.Availability.Weekend);
                    publishers = publishers.Where(p => p.GetDefaultExclusionModeForAssignment(eAssignment, iCustomAssignmentIndex, iScheduleType) != DefaultExcludeMode.All);
                }
                else if (eListMode == ListMode.Midweek)
                {
                    publishers = publishers.Where(p => p.Availability.Midweek);
                    // The exclusion mode is computed twice per publisher in this lambda, once for
                    // each comparison.
                    publishers = publishers.Where(p => (p.GetDefaultExclusionModeForAssignment(eAssignment, iCustomAssignmentIndex, iScheduleType) != DefaultExcludeMode.All) && (p.GetDefaultExclusionModeForAssignment(eAssignment, iCustomAssignmentIndex, iScheduleType) != DefaultExcludeMode.Midweek));
                }
                else if (eListMode == ListMode.Weekend)
                {
                    publishers = publishers.Where(p => p.Availability.Weekend);
                    publishers = publishers.Where(p => (p.GetDefaultExclusionModeForAssignment(eAssignment, iCustomAssignmentIndex, iScheduleType) != DefaultExcludeMode.All) && (p.GetDefaultExclusionModeForAssignment(eAssignment, iCustomAssignmentIndex, iScheduleType) != DefaultExcludeMode.Weekend));
                }

                List<string> listResult = new List<string>();
                foreach (Publisher p in publishers)
                {
                    listResult.Add(p.Name);
                }

                return listResult.OrderBy(p => p).ToArray();
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }

            return null;
        }

        /// <summary>
        /// Personnel here means whatever Assignments.IsPersonnel reports. Sorting is on by default,
        /// and failure returns null.
        /// </summary>
        public string[] GetPersonnelNames(bool bSort = true)
        {
            try
            {
                List<string> listStrPublisherNames = new List<string>();

                foreach (KeyValuePair<string, Publisher> pair in this._PublisherData.PublisherDictionary)
                {
                    if (pair.Value.Assignments.IsPersonnel())
                    {
                        listStrPublisherNames.Add(pair.Value.Name);
                    }
                }

                if (bSort)
                {
                    return listStrPublisherNames.OrderBy(p => p).ToArray();
                }
                
                return listStrPublisherNames.ToArray();
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }

            return null;
        }

        /// <summary>
        /// Stores the path and rebuilds the NLog configuration at once, unlike SetLogPath, which
        /// only stores it.
        /// </summary>
        public void SetLoggingPath(string strLogPath)
        {
            m_LogFile = strLogPath;
            SetupLogging();
        }

        /// <summary>
        /// Turns a bool into the 0 or 1 used in out long results.
        /// </summary>
        private long MakeResult(bool bResult)
        {
            long iResult = this._iFalse;
            if (bResult)
            {
                iResult = this._iTrue;
            }

            return iResult;
        }

        /// <summary>
        /// Returns the student's items for weeks strictly after the given week, comparing dates
        /// only. An XPath query selects Item elements under every week's StudentItems whose Name
        /// child equals the student. The week comes from the name of the item's grandparent
        /// element: the first character is dropped and the next eight digits are read as year,
        /// month and day. Any parse failure or missing Type child returns null instead of a partial
        /// list.
        /// </summary>
        public StudentItem[] ExtractFutureStudentHistory(string strStudent, DateTime datWeekOfMeeting, string strHistoryDatabase)
        {
            XmlDocument doc = new XmlDocument();
            List<StudentItem> listItems = new List<StudentItem>();

            try
            {
                doc.Load(strHistoryDatabase);
                // The student name is turned into an XPath literal so that names containing quotes
                // neither break nor change the query.
                XmlNodeList nodeListStudents = doc.SelectNodes("AssignmentHistory/*/StudentItems/Item[Name=" + ToXPathLiteral(strStudent) + "]");
                if (nodeListStudents != null)
                {
                    foreach (XmlNode nodeStudentItem in nodeListStudents)
                    {
                        string strWeek = nodeStudentItem.ParentNode.ParentNode.Name.Substring(1);
                        DateTime datWeek = new DateTime(Convert.ToInt32(strWeek.Substring(0, 4)), Convert.ToInt32(strWeek.Substring(4, 2)), Convert.ToInt32(strWeek.Substring(6, 2)));

                        if (datWeek.Date > datWeekOfMeeting.Date)
                        {
                            int iStudy = 0;
                            XmlElement xmlElement = (XmlElement)nodeStudentItem.SelectSingleNode("Name");
                            if (xmlElement != null && xmlElement.HasAttribute("Counsel"))
                            {
                                // A Counsel attribute on the Name element gives the study number;
                                // without it the study is 0.
                                iStudy = Convert.ToInt32(xmlElement.Attributes["Counsel"].Value);
                            }

                            StudentItem student = new StudentItem
                            {
                                Type = nodeStudentItem.SelectSingleNode("Type").InnerText,
                                Week = datWeek,
                                Study = iStudy
                            };

                            listItems.Add(student);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                return null;
            }

            return listItems.ToArray();
        }

        /// <summary>
        /// Reports whether any matching item falls in a week after the given one, stopping at the
        /// first such item. A load, query or week-name error is logged and reported as false, the
        /// same as no future history.
        /// </summary>
        public bool StudentHasFutureAssignmentHistory(string strStudent, DateTime datWeekOfMeeting, string strHistoryDatabase)
        {
            XmlDocument doc = new XmlDocument();
            bool bResult = false;

            try
            {
                doc.Load(strHistoryDatabase);
                XmlNodeList nodeListStudents = doc.SelectNodes("AssignmentHistory/*/StudentItems/Item[Name=" + ToXPathLiteral(strStudent) + "]");
                if (nodeListStudents != null)
                {
                    foreach (XmlNode nodeStudentItem in nodeListStudents)
                    {
                        if (this.ConvertWeekNameToDate(nodeStudentItem.ParentNode.ParentNode.Name).Date > datWeekOfMeeting.Date)
                        {
                            bResult = true;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                return false;
            }

            return bResult;
        }

        /// <summary>
        /// XPath 1.0 string literals have no escape character, so the quote style is chosen to suit
        /// the text. Text with no apostrophe goes in single quotes, and text with an apostrophe but
        /// no double quote goes in double quotes. Text with both is built with concat; for example,
        /// a'b"c becomes concat('a', "'", 'b"c'). Null is treated as empty.
        /// </summary>
        private static string ToXPathLiteral(string strValue)
        {
            strValue = strValue ?? string.Empty;

            if (!strValue.Contains("'"))
            {
                return "'" + strValue + "'";
            }

            if (!strValue.Contains("\""))
            {
                return "\"" + strValue + "\"";
            }

            return "concat('" + strValue.Replace("'", "', \"'\", '") + "')";
        }

        private DateTime ConvertWeekNameToDate(string weekName)
        {
            // Week element names are one letter followed by yyyyMMdd. Anything else throws
            // FormatException, which makes the calling extractors return null or false.
            return DateTime.ParseExact(weekName.Substring(1), "yyyyMMdd", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Collects the named entries of every Teaching and Teaching2 element whose parent week is
        /// later than the given DateTime. The full value is compared, so a time of day on the
        /// argument excludes a week starting on that same day. Only Name children with a Class
        /// attribute are kept, with Class read as the location number. A Teaching element under a
        /// parent that is not a week name makes the date parse throw, and the whole result is null.
        /// </summary>
        public DiscussionItem[] ExtractFutureDiscussionItems(DateTime datWeekOfMeeting, string strHistoryDatabase)
        {
            List<DiscussionItem> discussionItems = new List<DiscussionItem>();

            try
            {
                // Load the XML document
                XDocument doc = XDocument.Load(strHistoryDatabase);

                // Select nodes based on the specified conditions
                IEnumerable<XElement> discussionElements = doc.Descendants()
                    .Where(e => e.Name == "Teaching" || e.Name == "Teaching2")
                    .Where(x => this.ConvertWeekNameToDate(x.Parent.Name.ToString()) > datWeekOfMeeting);

                foreach (XElement discussionElement in discussionElements)
                {
                    // Find the week
                    DateTime week = this.ConvertWeekNameToDate(discussionElement.Parent.Name.ToString());

                    // Iterate through each parameter
                    foreach (XElement parameter in discussionElement.Elements("Name"))
                    {
                        // Extract name and location for each parameter
                        if (parameter.Attribute("Class") != null)
                        {
                            DiscussionItem discussionItem = new DiscussionItem
                            {
                                Name = parameter.Value,
                                Week = week,
                                Location = Convert.ToInt32(parameter.Attribute("Class").Value)
                            };
                            discussionItems.Add(discussionItem);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                return null;
            }

            return discussionItems.ToArray();
        }

        /// <summary>
        /// Builds one item per PublicTalkInfo element whose parent week is after the given date.
        /// Each optional child element becomes null when absent, thanks to the ?. operator. A
        /// missing AwayTalks element gives an empty list, but every AwayTalk inside it needs all
        /// four children, and its MeetingDate is parsed in the current culture. Any failure returns
        /// null for the whole call.
        /// </summary>
        public WeekendMeetingHistoryItem[] ExtractFutureWeekendMeetingHistoryItems(DateTime datWeekOfMeeting, string strHistoryDatabase)
        {
            List<WeekendMeetingHistoryItem> weekendMeetingItems = new List<WeekendMeetingHistoryItem>();

            try
            {
                // Load the XML document
                XDocument doc = XDocument.Load(strHistoryDatabase);

                // Select all PublicTalkInfo elements
                IEnumerable<XElement> publicTalkInfoElements = doc.Descendants("PublicTalkInfo");

                foreach (XElement publicTalkInfoElement in publicTalkInfoElements.Where(x => this.ConvertWeekNameToDate(x.Parent.Name.ToString()) > datWeekOfMeeting))
                {
                    // Find the week
                    DateTime week = this.ConvertWeekNameToDate(publicTalkInfoElement.Parent.Name.ToString());

                    WeekendMeetingHistoryItem weekendMeetingItem = new WeekendMeetingHistoryItem
                    {
                        Week = week,
                        Chairman = publicTalkInfoElement.Element("PublicTalkChairman")?.Value,
                        OpeningPrayer = publicTalkInfoElement.Element("PrayerOpen")?.Value,
                        ConcludingPrayer = publicTalkInfoElement.Element("PrayerClose")?.Value,
                        Host = publicTalkInfoElement.Element("VideoConferenceHost")?.Value,
                        Cohost = publicTalkInfoElement.Element("VideoConferenceCohost")?.Value,
                        ZoomAttendant = publicTalkInfoElement.Element("ZoomAttendant")?.Value,
                        HomeSpeaker = publicTalkInfoElement.Element("PublicTalkSpeaker")?.Value,
                        Interpreter = publicTalkInfoElement.Element("Interpreter")?.Value,
                        Hospitality = publicTalkInfoElement.Element("PublicTalkHospitality")?.Value,
                        AwaySpeaker1 = publicTalkInfoElement.Element("AwaySpeaker1")?.Value,
                        AwaySpeaker2 = publicTalkInfoElement.Element("AwaySpeaker2")?.Value,
                        WatchtowerConductor = publicTalkInfoElement.Element("WatchtowerConductor")?.Value,
                        WatchtowerReader = publicTalkInfoElement.Element("WatchtowerReader")?.Value,
                        WatchtowerBibleVersesReader = publicTalkInfoElement.Element("BibleVersesReader")?.Value,
                        Miscellaneous = publicTalkInfoElement.Element("Misc")?.Value,
                        AwayTalks = publicTalkInfoElement.Element("AwayTalks")?.Descendants("AwayTalk").Select(r => new AwayTalk()
                        {
                            Speaker = r.Element("Speaker").Value,
                            Congregation = r.Element("Congregation").Value,
                            TalkNumber = r.Element("TalkNumber").Value,
                            MeetingDate = DateTime.Parse(r.Element("MeetingDate").Value)
                        }).ToList() ?? new List<AwayTalk>()
                    };
                    weekendMeetingItems.Add(weekendMeetingItem);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                return null;
            }

            return weekendMeetingItems.ToArray();
        }

        /// <summary>
        /// Reads every direct child of the root AssignmentHistory as a week. A child whose name is
        /// not a week name therefore makes the whole result null. The Items element must exist,
        /// because its Name descendants are read by position: 0 and 1 fill the treasures fields, 2
        /// is skipped, and 3 to 5 fill the living fields. Positions that are absent give null.
        /// </summary>
        public MidweekMeetingHistoryItem[] ExtractFutureMidweekAssignments(DateTime datWeekOfMeeting, string strHistoryDatabase)
        {
            List<MidweekMeetingHistoryItem> assignments = new List<MidweekMeetingHistoryItem>();

            try
            {
                // Load the XML
                XDocument doc = XDocument.Load(strHistoryDatabase);

                foreach (XElement element in doc.Descendants("AssignmentHistory").Elements().Where(x => this.ConvertWeekNameToDate(x.Name.ToString()) > datWeekOfMeeting))
                {
                    // Get the week start date from the element name
                    IEnumerable<XElement> itemNames = element.Element("Items").Descendants("Name");
                    DateTime week = this.ConvertWeekNameToDate(element.Name.ToString());

                    var assignment = new MidweekMeetingHistoryItem
                    {
                        Week = week,
                        Chairman = element.Element("Chairman")?.Value,
                        AuxCounsellor1 = element.Element("AuxCounsellor1")?.Value,
                        AuxCounsellor2 = element.Element("AuxCounsellor2")?.Value,
                        Host = element.Element("VideoConferenceHost")?.Value,
                        Cohost = element.Element("VideoConferenceCohost")?.Value,
                        ZoomAttendant = element.Element("ZoomAttendant")?.Value,
                        OpeningPrayer = element.Element("PrayerOpen")?.Value,
                        ConcludingPrayer = element.Element("PrayerClose")?.Value,
                        CBSConductor = element.Element("CBSConductor")?.Value,
                        CBSReader = element.Element("CBSReader")?.Value,
                        Treasures1 = itemNames.ElementAtOrDefault(0)?.Value,
                        Treasures2 = itemNames.ElementAtOrDefault(1)?.Value,
                        Living1 = itemNames.ElementAtOrDefault(3)?.Value,
                        Living2 = itemNames.ElementAtOrDefault(4)?.Value,
                        Living3 = itemNames.ElementAtOrDefault(5)?.Value,
                    };

                    XElement teaching = element.Element("Teaching");
                    if (teaching != null && teaching.HasElements)
                    {
                        // Classes 0, 1 and 2 give the main and two auxiliary teaching names; a
                        // class that is not there leaves its name null.
                        XElement teachingName = teaching.Elements("Name").Where(x => x.Attribute("Class")?.Value == "0").FirstOrDefault();
                        if (teachingName != null)
                        {
                            assignment.TeachingMain = teachingName.Value;
                        }

                        teachingName = teaching.Elements("Name").Where(x => x.Attribute("Class")?.Value == "1").FirstOrDefault();
                        if (teachingName != null)
                        {
                            assignment.TeachingAux1 = teachingName.Value;
                        }

                        teachingName = teaching.Elements("Name").Where(x => x.Attribute("Class")?.Value == "2").FirstOrDefault();
                        if (teachingName != null)
                        {
                            assignment.TeachingAux2 = teachingName.Value;
                        }
                    }

                    assignments.Add(assignment);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                return null;
            }

            return assignments.ToArray();
        }

        public void SetDutyAssignmentHistoryPath(string strPathXML)
        {
            // The out result of the path setter is discarded.
            this._DutyAssignmentHistoryData.SetPathXML(strPathXML, out _);
        }

        public bool ReadDutyAssignmentHistory()
        {
            // Forwards the read and drops the count it reports, keeping only success or failure.
            return this._DutyAssignmentHistoryData.ReadDutyAssignmentHistory(out _);
        }

        public bool SaveDutyAssignmentHistory()
        {
            return this._DutyAssignmentHistoryData.SaveDutyAssignmentHistory();
        }

        /// <summary>
        /// The arrays are copied into lists for the history object. A null array throws here; no
        /// try block catches it in this method.
        /// </summary>
        public bool AddDutyAssignments(DateTime Date, string Week, int Template, AssignmentMode eMode, int[] Index, int[] Type, string[] Names)
        {
            return this._DutyAssignmentHistoryData.DutyAssignmentHistory.AddAssignments(Date, Week, Template, eMode, Index.ToList(), Type.ToList(), Names.ToList());
        }

        public bool PurgeHistoryForDateRange(DateTime Start, DateTime End, int Template)
        {
            // The template limits the purge to one template's entries within the range.
            return this._DutyAssignmentHistoryData.DutyAssignmentHistory.PurgeHistoryForDateRange(Start, End, Template);
        }

        public bool PurgeHistoryForTemplate(int Template)
        {
            return this._DutyAssignmentHistoryData.DutyAssignmentHistory.PurgeHistoryForTemplate(Template);
        }

        public bool PurgeHistoryForCustomAssignment(int Index)
        {
            return this._DutyAssignmentHistoryData.DutyAssignmentHistory.PurgeHistoryForCustomAssignment(Index);
        }

        public bool PurgeHistory()
        {
            return this._DutyAssignmentHistoryData.DutyAssignmentHistory.PurgeHistory();
        }

        public DutyAssignmentLookup[] LookupDutyHistory(DateTime Limit, int Template, int Index, IndexType Type, bool bLookupRange)
        {
            return this._DutyAssignmentHistoryData.DutyAssignmentHistory.LookupDutyHistory(Limit, Template, Index, Type, bLookupRange);
        }

        /// <summary>
        /// Reads the history file first, then deletes the publisher's entries and saves only when
        /// something was removed. It returns true when nothing matched, and false only when the
        /// read or the save fails.
        /// </summary>
        public bool DeleteDutyHistoryForPublisher(string Name)
        {
            if (this.ReadDutyAssignmentHistory() == true)
            {
                if (this._DutyAssignmentHistoryData.DutyAssignmentHistory.DeleteHistoryForPublisher(Name) > 0)
                {
                    if (this.SaveDutyAssignmentHistory() == false)
                    {
                        return false;
                    }
                }
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same read, change and save pattern as DeleteDutyHistoryForPublisher: a successful
        /// replacement with a count of 0 is true without saving, and a failed read, replacement or
        /// save is false.
        /// </summary>
        public bool ReplaceNameInDutyHistoryForPublisher(string OldName, string NewName)
        {
            if (this.ReadDutyAssignmentHistory() == true)
            {
                if (this._DutyAssignmentHistoryData.DutyAssignmentHistory.ReplaceNameInHistoryForPublisher(OldName, NewName, out int Count) == true)
                {
                    if (Count > 0)
                    {
                        if (this.SaveDutyAssignmentHistory() == false)
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// bEncrypt picks the direction: plain text to Base64 cipher text, or the reverse. Crypt
        /// returns null on any failure, which is what the bool reports. This uses a different key
        /// phrase from DecryptDatabasePassword, so text encrypted by one cannot be decrypted by the
        /// other.
        /// </summary>
        public bool Encrypt(string strText, ref string strOutputText, bool bEncrypt)
        {
            strOutputText = this.Crypt(strText, "YOUR_TEXT_ENCRYPTION_PASSWORD", bEncrypt);

            return strOutputText != null;
        }

        /// <summary>
        /// Despite the name, bEncrypt set to true encrypts; CompactAccessDatabase uses it both
        /// ways, decrypting the stored old password and encrypting the new one for the registry.
        /// </summary>
        public bool DecryptDatabasePassword(string strText, ref string strOutputText, bool bEncrypt)
        {
            strOutputText = this.Crypt(strText, "YOUR_DATABASE_PASSWORD_ENCRYPTION_PASSWORD", bEncrypt);

            return strOutputText != null;
        }

        /// <summary>
        /// Compacts a database file through the DAO engine, created by COM ProgID and called
        /// through late binding. It can add, change or remove the password, or change the file
        /// format, depending on the mode. The old password arrives encrypted and is decrypted
        /// first, while the new one arrives as plain text. After a password change, the encrypted
        /// new password, or an empty string when the password is deleted, is written to a
        /// preferences value under HKEY_CURRENT_USER. Any failure is logged and returns false.
        /// </summary>
        public bool CompactAccessDatabase(string strSourceDB, string strTargetDB, string strOldPassword, string strNewPassword, CompactDBMode eMode)
        {
            try
            {
                // Instantiate COM DBEngine
                object oDBEngine = Activator.CreateInstance(Type.GetTypeFromProgID("DAO.DBEngine.120"));

                if (oDBEngine == null)
                {
                    return false;
                }

                string unPass = "";
                string strOldDBPassword = "";
                if (string.IsNullOrEmpty(strOldPassword) == false)
                {
                    if (this.DecryptDatabasePassword(strOldPassword, ref unPass, false) == false)
                    {
                        _logger.Info("DecryptDatabasePassword returned false");
                        return false;
                    }

                    strOldDBPassword = ";pwd=" + unPass;
                }

                // The connection-string form ";pwd=" with nothing after it is passed for every
                // mode that does not set a password, including DeletePassword and the format
                // conversions.
                string strNewDBPassword = ";pwd=";
                if (eMode == CompactDBMode.AddPassword || eMode == CompactDBMode.EditPassword)
                {
                    strNewDBPassword = ";pwd=" + strNewPassword;
                }

                // The conversion modes pass 64 or 128 as the version argument, and every other
                // mode passes 0.
                int iVersion = 0;
                if (eMode == CompactDBMode.ConvertToMDB)
                {
                    iVersion = 64;
                }
                else if (eMode == CompactDBMode.ConvertToACCDB)
                {
                    iVersion = 128;
                }

                // Call CompactDatabase through late binding.
                dynamic d = oDBEngine;
                d.CompactDatabase(strSourceDB, strTargetDB, strNewDBPassword, iVersion, strOldDBPassword);

                // The registry value is written only after CompactDatabase returns. If compaction
                // throws, the stored password is left as it was.
                if (eMode == CompactDBMode.AddPassword || eMode == CompactDBMode.EditPassword || eMode == CompactDBMode.DeletePassword)
                {
                    String cPass = "";

                    if (eMode == CompactDBMode.AddPassword || eMode == CompactDBMode.EditPassword)
                    {
                        this.DecryptDatabasePassword(strNewPassword, ref cPass, true);
                    }

                    // Update registry
                    using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(@"software\Community Talks\Public Talks\Preferences", true))
                    {
                        // A key that cannot be opened gives null, and the ?. operator then skips
                        // the write without failing the method.
                        rk?.SetValue("JET Connection Info", cPass, RegistryValueKind.String);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Symmetric encryption with a key and IV derived from a pass phrase. PasswordDeriveBytes
        /// with a fixed salt gives the same key and IV for the same pass phrase, which is what lets
        /// text encrypted earlier be decrypted later. Encryption turns UTF-16 text into Base64
        /// cipher text, and decryption reverses it. Bad Base64, a wrong key or bad padding throws,
        /// which is logged and returns null.
        /// </summary>
        private string Crypt(string strData, string strPassword, bool bEncrypt)
        {
            try
            {
                byte[] salt = Encoding.ASCII.GetBytes("YOUR_SALT_HERE");

                PasswordDeriveBytes pdb = new PasswordDeriveBytes(strPassword, salt);

                Rijndael rdj = Rijndael.Create();
                // The key and IV come from consecutive GetBytes calls on one deriver. Swapping or
                // adding calls would change both values and make existing cipher text unreadable.
                rdj.Key = pdb.GetBytes(32); //256 / 8
                rdj.IV = pdb.GetBytes(16);  //128 / 8

                // SymmetricAlgorithm defaults to CBC mode with PKCS7 padding, so the output length
                // is rounded up to whole 16-byte blocks.
                ICryptoTransform cryptoTransform = bEncrypt ? rdj.CreateEncryptor() : rdj.CreateDecryptor();
                // The MemoryStream is read after the CryptoStream is disposed. Disposing writes
                // the final padded block and closes the memory stream, and ToArray still works on
                // a closed MemoryStream.
                MemoryStream ms = new MemoryStream();

                using (CryptoStream cs = new CryptoStream(ms, cryptoTransform, CryptoStreamMode.Write))
                {
                    byte[] plainBytes;

                    if (bEncrypt)
                    {
                        plainBytes = Encoding.Unicode.GetBytes(strData);
                    }
                    else
                    {
                        plainBytes = Convert.FromBase64String(strData);
                    }

                    // Reading ms inside the using block would miss the final block, because the
                    // CryptoStream writes it only on dispose.
                    cs.Write(plainBytes, 0, plainBytes.Length);
                }

                if (bEncrypt)
                {
                    return Convert.ToBase64String(ms.ToArray());
                }
                else
                {
                    return Encoding.Unicode.GetString(ms.ToArray());
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Reloads the publisher file from disk, replacing the in-memory data and losing any
        /// unsaved edits. It then writes every publisher name, sorted, as Name elements under a
        /// Names root to the given UTF-8 file. The list is cleared before the file is opened, so a
        /// failed read leaves the previous object with an empty list.
        /// </summary>
        public bool ExportPublisherNames(string strPathToXML)
        {
            bool bResult = false;

            try
            {
                this._PublisherData.Publishers.Clear();
                XmlSerializer serializer = new XmlSerializer(this._PublisherData.GetType());
                using (StreamReader rdr = new StreamReader(this._strPathXML))
                {
                    this._PublisherData = (PublisherData)serializer.Deserialize(rdr);
                    this._PublisherData.BuildPublisherDictionaryFromList();
                    // The Everyone mode with empty filter text and group -1 applies no filter, so
                    // every name in the dictionary is exported.
                    this.GetAllPublisherNames(out string[] aryPublisherNames, true, DisplayPublisherMode.Everyone, "", -1);
                    XmlTextWriter writer = new XmlTextWriter(strPathToXML, Encoding.UTF8);
                    writer.WriteStartDocument(true);
                    writer.Formatting = Formatting.Indented;
                    writer.Indentation = 2;
                    writer.WriteStartElement("Names");
                    writer.WriteAttributeString("xmlns", "http://www.dranelia.co.uk/msa");

                    foreach (var name in aryPublisherNames)
                    {
                        writer.WriteStartElement("Name");
                        writer.WriteString(name);
                        writer.WriteEndElement();
                    }

                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                    writer.Close();

                    bResult = true;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }

            return bResult;
        }

        /// <summary>
        /// Renders a schedule XML file to HTML with an XSLT stylesheet. Before compiling, it finds
        /// the stylesheet's link elements with rel="stylesheet" and resolves each href against the
        /// stylesheet's folder. Each file that exists is read into an XSLT parameter named
        /// CSSFile1, CSSFile2 and so on, in document order, so the CSS text can be embedded in the
        /// output. Any failure is logged and returns false.
        /// </summary>
        public bool TransformXMLToHTML(string strTransformXSLPath, string strScheduleXMLPath, string strScheduleHTMLPath)
        {
            try
            {
                XmlUrlResolver resolver = new XmlUrlResolver();
                XsltArgumentList xslMake = new XsltArgumentList();

                string strXSLFolder = Path.GetDirectoryName(strTransformXSLPath);

                // Determine linked CSS files, and read their content into xsl:param elements
                XDocument xmlDoc = XDocument.Load(strTransformXSLPath);
                int iCount = 0;

                // Try xhtml namespace
                foreach (XElement e in xmlDoc.Descendants(XName.Get("link", "http://www.w3.org/1999/xhtml")))
                {
                    string strRel = (string)e.Attribute("rel") ?? "";
                    string strHRef = (string)e.Attribute("href") ?? "";

                    if (strRel == "stylesheet")
                    {
                        string fullCSSPath = Path.Combine(strXSLFolder, strHRef);

                        if (File.Exists(fullCSSPath))
                        {
                            iCount++;
                            string strParamName = "CSSFile" + iCount.ToString();
                            string strParam = File.ReadAllText(fullCSSPath);
                            xslMake.AddParam(strParamName, "", strParam);
                        }
                    }
                }

                // No namespace
                if (iCount == 0)
                {
                    foreach (XElement e in xmlDoc.Descendants(XName.Get("link")))
                    {
                        string strRel = (string)e.Attribute("rel") ?? "";
                        string strHRef = (string)e.Attribute("href") ?? "";

                        if (strRel == "stylesheet")
                        {
                            string fullCSSPath = Path.Combine(strXSLFolder, strHRef);

                            if (File.Exists(fullCSSPath))
                            {
                                iCount++;
                                string strParamName = "CSSFile" + iCount.ToString();
                                string strParam = File.ReadAllText(fullCSSPath);
                                xslMake.AddParam(strParamName, "", strParam);
                            }
                        }
                    }
                }

                XslCompiledTransform xslt = new XslCompiledTransform();

                // Enabling the document() function together with an XmlUrlResolver lets the
                // stylesheet load other XML files by URI during the transform.
                xslt.Load(strTransformXSLPath, new XsltSettings { EnableDocumentFunction = true }, resolver);

                using (StreamWriter wtr = new StreamWriter(strScheduleHTMLPath))
                {
                    xslt.Transform(strScheduleXMLPath, xslMake, wtr);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Brings the in-memory publisher data up to version 2 in steps. Each step runs only when
        /// the stored Version is below it, so a file at version 0 goes through both steps, and
        /// calling again changes nothing. The data is saved only when a step ran, and the save
        /// result is returned. Versions 3 and 4 have their own methods, which the caller runs
        /// separately.
        /// </summary>
        public bool UpgradePublisherDatabase()
        {
            bool bDatabaseUpdated = false;

            try
            {
                // Version=1 : 2018 - Add Demonstration Assistant
                // Version=2 : 2019 - Split OCLM into Treasures, Gems and Living
                // Version=3 : 2021 - Add Student Discussion assignment, and update list to include talk or reading
                // Version=4 : 2023 - Limit custom assignments

                // Check version 1
                if (this.PublisherData.Version < 1)
                {
                    this.PublisherData.Version = 1;

                    // Loops over a snapshot of the keys so that it does not enumerate the
                    // dictionary it writes into.
                    var listPublishers = new List<string>(this.PublisherData.PublisherDictionary.Keys);

                    foreach (string strPublisher in listPublishers)
                    {
                        Publisher p = this.PublisherData.PublisherDictionary[strPublisher];

                        // Can use for either, use for assistance.
                        if (p.CanUseFor(AssignmentInfo.AssignmentType.Student, -1) == true)
                        {
                            // Everyone eligible for student parts also becomes eligible as an
                            // assistant. Existing eligibility is not removed.
                            p.SetCanUseFor(true, AssignmentInfo.AssignmentType.Assistant, -1);
                        }

                        this.PublisherData.PublisherDictionary[strPublisher] = p;
                    }

                    bDatabaseUpdated = true;
                }

                // Version 2
                if (this.PublisherData.Version < 2)
                {
                    this.PublisherData.Version = 2;

                    var listPublishers = new List<string>(this.PublisherData.PublisherDictionary.Keys);

                    foreach (string strPublisher in listPublishers)
                    {
                        Publisher p = this.PublisherData.PublisherDictionary[strPublisher];

                        // Split OCLM assignments into their sections.
                        if (p.CanUseFor(AssignmentInfo.AssignmentType.OCLM, -1) == true)
                        {
                            // A publisher eligible for OCLM becomes eligible for each of the three
                            // sections, and the OCLM flag itself stays set.
                            p.SetCanUseFor(true, AssignmentInfo.AssignmentType.OCLMTreasures, -1);
                            p.SetCanUseFor(true, AssignmentInfo.AssignmentType.OCLMGems, -1);
                            p.SetCanUseFor(true, AssignmentInfo.AssignmentType.OCLMLiving, -1);
                        }

                        this.PublisherData.PublisherDictionary[strPublisher] = p;
                    }

                    bDatabaseUpdated = true;
                }

                if (bDatabaseUpdated == true)
                {
                    return this.SavePublisherData();
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sets Version to 3 whatever its current value, so calling it on newer data lowers the
        /// number. With bResetStudents, every publisher becomes eligible for student discussion,
        /// and male publishers also for Bible reading and student talks. Eligibility is only added,
        /// never cleared. The data is saved on every successful path, and the save result is
        /// returned.
        /// </summary>
        public bool UpgradePublisherDatabaseToVersion3(bool bResetStudents)
        {
            try
            {
                // Version 3

                this.PublisherData.Version = 3;

                if (bResetStudents == true)
                {
                    var listPublishers = new List<string>(this.PublisherData.PublisherDictionary.Keys);

                    foreach (string strPublisher in listPublishers)
                    {
                        Publisher p = this.PublisherData.PublisherDictionary[strPublisher];

                        // Can use Student Discussion for all publishers (was included with Student Bible Reading).
                        p.SetCanUseFor(true, AssignmentInfo.AssignmentType.StudentDiscussion, -1);

                        // Can use for student bible reading, or student talk (male)
                        if (p.Gender == Gender.Male)
                        {
                            p.SetCanUseFor(true, AssignmentInfo.AssignmentType.StudentBibleReading, -1);
                            p.SetCanUseFor(true, AssignmentInfo.AssignmentType.StudentTalk, -1);
                        }

                        this.PublisherData.PublisherDictionary[strPublisher] = p;
                    }
                }

                return this.SavePublisherData();
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Sets Version to 4, collapses repeated custom assignment indexes, then drops indexes
        /// above the limit, and saves. For example, with a limit of 3, indexes 1, 5, 1, 3 become 1,
        /// 5, 3 and then 1, 3.
        /// </summary>
        public bool UpgradePublisherDatabaseToVersion4(int iMaxCustomAssignmentIndex)
        {
            try
            {
                // Version 4: limit the custom assignments
                this.PublisherData.Version = 4;

                this.RemoveDuplicateCustomAssignmentFromPublishers();
                this.SetCustomAssignmentLimitForPublishers(iMaxCustomAssignmentIndex);

                return this.SavePublisherData();
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                return false;
            }
        }

        public int GetVersion()
        {
            // -1 is returned only if reading Version throws, for example when the PublisherData
            // property has been set to null.
            int iVersion = -1;

            try
            {
                iVersion = this.PublisherData.Version;
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }

            return iVersion;
        }

        public bool SetVersion(int version)
        {
            try
            {
                // Changes only the in-memory value; SavePublisherData has to run for it to reach
                // the file.
                this.PublisherData.Version = version;
                return true;
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Returns the names filling the selected midweek roles for the week containing the date,
        /// found under the element named W plus the yyyyMMdd of the week start that StartOfWeek
        /// returns. The file is loaded outside the try block, so a missing or malformed file throws
        /// to the caller. The same person can appear more than once when they fill several roles.
        /// </summary>
        public string[] GetMeetingPersonnel(DateTime dateMeeting, string strHistoryDatabase, AssignmentType eTypesToInclude)
        {
            DateTime datWeek = dateMeeting.StartOfWeek(DayOfWeek.Monday);

            //Load the XML document
            XDocument doc = XDocument.Load(strHistoryDatabase);

            string strAssignmentElement = "W" + datWeek.ToString("yyyyMMdd");

            List<string> listNames = new List<string>();

            // Adds the first matching descendant's text when its type flag is set and the element
            // is there with a name.
            void AddPersonnel(XElement itemMeeting, string strAssignment, AssignmentType eIncludedTypes, AssignmentType eType)
            {
                if (eIncludedTypes.HasFlag(eType))
                {
                    string strName = itemMeeting.Descendants(strAssignment)?.FirstOrDefault()?.Value;
                    if (string.IsNullOrEmpty(strName) == false)
                    {
                        listNames.Add(strName);
                    }
                }
            }

            try
            {
                // Check if the WeekItem element exists, and extract prayer names
                XElement itemMeeting = doc.Descendants(strAssignmentElement)?.First();

                if (itemMeeting != null)
                {
                    // A self-closing week element, with no content at all, returns the empty list
                    // straight away.
                    if (itemMeeting.IsEmpty)
                    {
                        return listNames.ToArray();
                    }

                    // The chairman flag also covers both auxiliary counsellors, and the prayer
                    // flag covers both opening and closing prayers.
                    AddPersonnel(itemMeeting, "Chairman", eTypesToInclude, AssignmentType.Chairman);
                    AddPersonnel(itemMeeting, "AuxCounsellor1", eTypesToInclude, AssignmentType.Chairman);
                    AddPersonnel(itemMeeting, "AuxCounsellor2", eTypesToInclude, AssignmentType.Chairman);

                    AddPersonnel(itemMeeting, "VideoConferenceHost", eTypesToInclude, AssignmentType.Host);
                    AddPersonnel(itemMeeting, "VideoConferenceCohost", eTypesToInclude, AssignmentType.CoHost);
                    AddPersonnel(itemMeeting, "ZoomAttendant", eTypesToInclude, AssignmentType.ZoomAttendant);

                    AddPersonnel(itemMeeting, "PrayerOpen", eTypesToInclude, AssignmentType.Prayer);
                    AddPersonnel(itemMeeting, "PrayerClose", eTypesToInclude, AssignmentType.Prayer);
                    AddPersonnel(itemMeeting, "CBSConductor", eTypesToInclude, AssignmentType.ConductorCBS);
                    AddPersonnel(itemMeeting, "CBSReader", eTypesToInclude, AssignmentType.ReaderCBS);

                    XElement itemItems = itemMeeting.Descendants("Items")?.FirstOrDefault();
                    if (itemItems != null)
                    {
                        IEnumerable<XElement> itemNames = itemItems.Descendants("Name");
                        int iCount = 0;

                        // The position among the Name elements decides the section: 0 is
                        // treasures, 1 is gems, 2 is never included, and 3 and later are living.
                        // For example, with five names and only the living flag set, names 3 and 4
                        // are added.
                        foreach (XElement item in itemNames)
                        {
                            // Check if we are going to include the item

                            // If we want Treasures student items, and this is the first then get it
                            // or if we want Gems, and this is the second then get it
                            // or if we want Living then its any of the last three
                            if ((eTypesToInclude.HasFlag(AssignmentType.OCLMTreasures) && iCount == 0) ||
                               (eTypesToInclude.HasFlag(AssignmentType.OCLMGems) && iCount == 1) ||
                               (eTypesToInclude.HasFlag(AssignmentType.OCLMLiving) && iCount >= 3))
                            {
                                if (item.Value != string.Empty)
                                {
                                    listNames.Add(item.Value);
                                }
                            }

                            iCount++;
                        }
                    }

                    // Check if the XML element exists, and extract teaching names
                    if (eTypesToInclude.HasFlag(AssignmentType.OCLMTreasures))
                    {
                        XElement itemTeachingGroup = itemMeeting.Descendants("Teaching")?.FirstOrDefault();
                        if (itemTeachingGroup != null)
                        {
                            IEnumerable<XElement> itemTeaching = itemTeachingGroup.Descendants("Name");
                            listNames.AddRange(itemTeaching.Where(itemTeachingName => itemTeachingName.Value != string.Empty).Select(itemTeachingName => itemTeachingName.Value));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }

            return listNames.ToArray();
        }

        /// <summary>
        /// Weekend counterpart of GetMeetingPersonnel, reading the selected roles from the week's
        /// PublicTalkInfo element. The file is loaded outside the try block, so load errors reach
        /// the caller. A missing week or PublicTalkInfo element makes First throw, and the
        /// exception is logged while the names gathered so far are returned.
        /// </summary>
        public string[] GetWeekendMeetingPersonnel(DateTime dateMeeting, string strHistoryDatabase, WeekendAssignmentType eTypesToInclude)
        {
            DateTime datWeek = dateMeeting.StartOfWeek(DayOfWeek.Monday);

            //Load the XML document
            XDocument doc = XDocument.Load(strHistoryDatabase);

            string strAssignmentElement = "W" + datWeek.ToString("yyyyMMdd");

            List<string> listNames = new List<string>();

            void AddPersonnel(XElement itemMeeting, string strAssignment, WeekendAssignmentType eIncludedTypes, WeekendAssignmentType eType)
            {
                if (eIncludedTypes.HasFlag(eType))
                {
                    string strName = itemMeeting.Descendants(strAssignment)?.FirstOrDefault()?.Value;
                    if (string.IsNullOrEmpty(strName) == false)
                    {
                        listNames.Add(strName);
                    }
                }
            }

            try
            {
                // Check if the WeekItem element exists, and extract prayer names
                XElement itemMeeting = doc.Descendants(strAssignmentElement)?.First();

                if (itemMeeting != null)
                {
                    if (itemMeeting.IsEmpty)
                    {
                        return listNames.ToArray();
                    }

                    // Check if the PublicTalkInfo element exists, and extract info
                    XElement itemInfo = itemMeeting.Descendants("PublicTalkInfo")?.First();
                    if (itemInfo != null)
                    {
                        if (itemInfo.IsEmpty)
                        {
                            return listNames.ToArray();
                        }

                        AddPersonnel(itemInfo, "PublicTalkChairman", eTypesToInclude, WeekendAssignmentType.Chairman);
                        AddPersonnel(itemInfo, "PrayerOpen", eTypesToInclude, WeekendAssignmentType.Prayer);
                        AddPersonnel(itemInfo, "VideoConferenceHost", eTypesToInclude, WeekendAssignmentType.Host);
                        AddPersonnel(itemInfo, "VideoConferenceCohost", eTypesToInclude, WeekendAssignmentType.CoHost);
                        AddPersonnel(itemInfo, "ZoomAttendant", eTypesToInclude, WeekendAssignmentType.ZoomAttendant);
                        AddPersonnel(itemInfo, "WatchtowerConductor", eTypesToInclude, WeekendAssignmentType.Conductor);
                        AddPersonnel(itemInfo, "WatchtowerReader", eTypesToInclude, WeekendAssignmentType.Reader);
                        AddPersonnel(itemInfo, "BibleVersesReader", eTypesToInclude, WeekendAssignmentType.BibleVersesReader);
                        AddPersonnel(itemInfo, "Interpreter", eTypesToInclude, WeekendAssignmentType.Interpretor);
                        AddPersonnel(itemInfo, "PublicTalkHospitality", eTypesToInclude, WeekendAssignmentType.Hospitality);
                        AddPersonnel(itemInfo, "Misc", eTypesToInclude, WeekendAssignmentType.Misc);

                        // Away talks are sub-categorized by Speaker
                        if (eTypesToInclude.HasFlag(WeekendAssignmentType.AwaySpeaker))
                        {
                            // Extract the speakers of all away talks
                            IEnumerable<XElement> itemTalk = itemInfo.Descendants("AwayTalks").Descendants("AwayTalk");

                            foreach (XElement item in itemTalk)
                            {
                                string strSpeaker = item.Element("Speaker")?.Value;
                                if (string.IsNullOrEmpty(strSpeaker) == false)
                                {
                                    listNames.Add(strSpeaker);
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

            return listNames.ToArray();
        }

        public int FieldServiceGroupsCount()
        {
            // There is no try block here, so a null group list throws to the COM caller.
            return this._PublisherData.FieldServiceGroups.Count;
        }

        /// <summary>
        /// The index is a position in the unsorted FieldServiceGroups list, from 0 to
        /// FieldServiceGroupsCount() - 1. An index out of range throws to the caller.
        /// </summary>
        public void FieldServiceGroupInfo(int index, ref int groupId, ref string groupName)
        {
            groupId = this._PublisherData.FieldServiceGroups[index].Id;
            groupName = this._PublisherData.FieldServiceGroups[index].Name;
        }

        public int AddFieldServiceGroup(string groupName)
        {
            // Returns the lowest free id from 1 upward. For example, ids 1, 2, 4 give 3; ids 2, 3
            // give 1; ids 1, 2, 3 give 4; and an empty list gives 1.
            int iNextFreeId = 1;
            if (this._PublisherData.FieldServiceGroups.Count > 0)
            {
                // Groups can have placeholders and different first Id.
                // So, iterate through groups in sorted order, only breaking when first missing item found.

                var sortedGroups = this._PublisherData.FieldServiceGroups.OrderBy(o => o.Id).ToList();

                int iTestId = 0;
                bool bFoundMissingId = false;
                foreach (Group group in sortedGroups)
                {
                    iTestId++;
                    if (iTestId != group.Id)
                    {
                        // Got it
                        iNextFreeId = iTestId;
                        bFoundMissingId = true;
                        break;
                    }
                }

                if (bFoundMissingId == false)
                {
                    // At end of list, none of groups were missing, so advance by one.
                    iNextFreeId = this._PublisherData.FieldServiceGroups.Max(x => x.Id) + 1;
                }
            }

            this._PublisherData.FieldServiceGroups.Add(new Group(iNextFreeId, groupName));

            return iNextFreeId;
        }

        /// <summary>
        /// An unknown id makes First throw rather than return null, and with no try block the
        /// exception reaches the caller, so the null check does not cover that case.
        /// </summary>
        public void UpdateFieldServiceGroup(int groupId, string groupName)
        {
            Group g = this._PublisherData.FieldServiceGroups.First(x => x.Id == groupId);
            if (g != null)
            {
                g.Name = groupName;
            }
        }

        public int FieldServiceGroupPublisherCount(int groupId)
        {
            // Counts by the GroupId field of each publisher; a deleted group's id can still be
            // counted while publishers keep it.
            return this._PublisherData.PublisherDictionary.Values.Where(x => x.GroupId == groupId).Count();
        }

        /// <summary>
        /// Publishers that still carry this GroupId are not changed, and AddFieldServiceGroup may
        /// later reuse the freed id for a new group.
        /// </summary>
        public void DeleteFieldServiceGroup(int groupId)
        {
            this._PublisherData.FieldServiceGroups.RemoveAll(x => x.Id == groupId);
        }

        public void GetFieldServiceGroupsLists(out string[] aryStrGroupNames)
        {
            try
            {
                // Only the names come back, sorted by the current culture, so positions here do
                // not line up with the indexes used by FieldServiceGroupInfo.
                aryStrGroupNames = this._PublisherData.FieldServiceGroups.Select(s => s.Name).OrderBy(p => p).ToArray();
            }
            catch (Exception ex)
            {
                aryStrGroupNames = null;
                _logger.Error(ex);
            }
        }

        /// <summary>
        /// Adds to the dictionary only; the list and the file pick it up at the next
        /// SaveCongregationDatabase. An existing name leaves the result false and the Congregation
        /// null.
        /// </summary>
        public void AddCongregation(string strCongregation, out Congregation theCongregation, out bool bResult)
        {
            bResult = false;
            theCongregation = null;

            try
            {
                if (this._CongregationData.CongregationDictionary.ContainsKey(strCongregation) == false)
                {
                    bResult = true;
                    theCongregation = new Congregation() { Name = strCongregation };
                    this._CongregationData.CongregationDictionary.Add(strCongregation, theCongregation);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        /// <summary>
        /// An unknown congregation or an existing speaker name leaves the result false. Nothing is
        /// saved here.
        /// </summary>
        public void AddCongregationSpeaker(string congregation, string speaker, out Speaker theSpeaker, out bool bResult)
        {
            bResult = false;
            theSpeaker = null;

            try
            {
                Congregation c = this._CongregationData.GetCongregation(congregation);
                if (c != null)
                {
                    if (c.SpeakerDictionary.ContainsKey(speaker) == false)
                    {
                        bResult = true;
                        theSpeaker = new Speaker() { Name = speaker };
                        c.SpeakerDictionary.Add(speaker, theSpeaker);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        public void RenameCongregation(string oldCongregation, string newCongregation)
        {
            // Not wrapped in a try block and not saved here; errors and persistence are left to
            // the manager and the caller.
            this._CongregationData.RenameCongregation(oldCongregation, newCongregation);
        }

        /// <summary>
        /// Moves the speaker to the new dictionary key and updates its Name, in memory only.
        /// </summary>
        public void RenameCongregationSpeaker(string congregation, string oldSpeaker, string newSpeaker)
        {
            try
            {
                Congregation c = this._CongregationData.GetCongregation(congregation);
                if (c != null)
                {
                    // A missing old speaker makes the indexer throw, and a taken new name makes Add
                    // throw before anything changes; either is only logged.
                    Speaker p = c.SpeakerDictionary[oldSpeaker];

                    if (p != null)
                    {
                        c.SpeakerDictionary.Add(newSpeaker, p);
                        c.SpeakerDictionary.Remove(oldSpeaker);
                        p.Name = newSpeaker;
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        public string[] GetCongregationsList()
        {
            return this._CongregationData.GetCongregationsList();
        }

        /// <summary>
        /// Saves the congregation file when the manager reports an update. The save result is
        /// ignored, so true means the update succeeded even if writing the file failed.
        /// </summary>
        public bool UpdateCongregationDatabase(string historyDatabase)
        {
            if (this._CongregationData.UpdateCongregationDatabase(historyDatabase))
            {
                this.SaveCongregationDatabase();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same pattern as UpdateCongregationDatabase, for meeting times.
        /// </summary>
        public bool UpdateCongregationMeetingTimes()
        {
            if (this._CongregationData.UpdateCongregationMeetingTimes())
            {
                this.SaveCongregationDatabase();
                return true;
            }
            return false;
        }

        public bool CongregationExists(string congregation)
        {
            return this._CongregationData.CongregationExists(congregation);
        }

        public Congregation GetCongregation(string congregation)
        {
            return this._CongregationData.GetCongregation(congregation);
        }

        public Speaker GetCongregationSpeaker(string congregation, string speaker)
        {
            try
            {
                // A missing congregation or speaker makes the dictionary indexer throw; that is
                // logged and returns null.
                return this._CongregationData.CongregationDictionary[congregation].SpeakerDictionary[speaker];
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
            return null;
        }

        public bool CongregationSpeakerExists(string congregation, string speaker)
        {
            try
            {
                // A missing congregation throws and is logged, giving false, the same answer as
                // for a missing speaker.
                return this._CongregationData.CongregationDictionary[congregation].SpeakerDictionary.ContainsKey(speaker);
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
            return false;
        }

        public void DeleteCongregation(string congregation)
        {
            // Saves only when the manager reports that a congregation was removed.
            if (this._CongregationData.DeleteCongregation(congregation))
            {
                this.SaveCongregationDatabase();
            }
        }

        public void DeleteCongregationSpeaker(string congregation, string speaker)
        {
            try
            {
                // Saves only when DeleteSpeaker reports a removal; an unknown congregation throws
                // on the indexer and is logged.
                if (this._CongregationData.CongregationDictionary[congregation].DeleteSpeaker(speaker))
                {
                    this.SaveCongregationDatabase();
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }

        }

        /// <summary>
        /// Searches the Congregations list rather than the dictionary, so it sees the state as of
        /// the last read or save. With no local congregation, First throws and an empty string is
        /// returned.
        /// </summary>
        public string GetLocalCongregationName()
        {
            try
            {
                return this._CongregationData.Congregations.Where(c => c.LocalCong == true).First().Name;
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Finds both congregations in the list, so a congregation added since the last save is not
        /// found. A missing name makes First throw and is only logged. On success the speaker is
        /// moved between speaker dictionaries and the file is saved at once.
        /// </summary>
        public void ChangeCongregationForSpeaker(string speaker, string oldCongregation, string newCongregation)
        {
            try
            {
                Congregation oldCong = this._CongregationData.Congregations.Where(c => c.Name == oldCongregation).First();
                Congregation newCong = this._CongregationData.Congregations.Where(c => c.Name == newCongregation).First();
                if (oldCong != null && newCong != null)
                {
                    Speaker theSpeaker = oldCong.GetSpeaker(speaker);
                    if (theSpeaker != null)
                    {
                        oldCong.SpeakerDictionary.Remove(speaker);
                        newCong.SpeakerDictionary[speaker] = theSpeaker;
                        this.SaveCongregationDatabase();
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        public int ForeignLanguageGroupPublisherCount()
        {
            try
            {
                // Counts publishers flagged for the foreign language group, whatever their
                // congregation flag.
                return this._PublisherData.PublisherDictionary.Values.Where(p => p.AssignedToForeignLanguageGroup).Count();
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                return 0;
            }
        }

        public DateTime GetMeetingTimeForDate(DateTime date, string congregation)
        {
            return this._CongregationData.GetMeetingTimeForDate(date, congregation);
        }

        public string[] GetSpeakersWhoGiveTalkOutline(int talknumber)
        {
            return this._CongregationData.GetSpeakersWhoGiveTalkOutline(talknumber);
        }

        /// <summary>
        /// Lists every meeting in the history file that heard the talk, newest first, as the short
        /// date in the current culture, then the speaker and, in parentheses, the congregation. The
        /// talk number is matched as text against its ToString(), so a stored value with leading
        /// zeros or spaces does not match. Entries lacking the date, speaker or congregation
        /// element are skipped, and any error returns null.
        /// </summary>
        public string[] GetHistoryForTalkOutline(string historyDatabase, int talknumber)
        {
            List<(DateTime, string)> weeksOfMeetings = new List<(DateTime, string)>();

            try
            {
                XDocument xmlDoc = XDocument.Load(historyDatabase);
                var matchingElements = xmlDoc.Descendants("PublicTalkInfo")
                    .Where(p => p.Element("PublicTalkNumber")?.Value == talknumber.ToString()).ToList();
                foreach (var element in matchingElements)
                {
                    var date = element.Element("MeetingDate");
                    var speaker = element.Element("PublicTalkSpeaker");
                    var congregation = element.Element("PublicTalkCongregation");

                    if (date != null && speaker != null && congregation != null)
                    {
                        DateTime meetingDate = DateTime.Parse(date.Value);
                        string s = meetingDate.ToString("d") + ", ";
                        s += speaker.Value + " (";
                        s += congregation.Value + ")";
                        weeksOfMeetings.Add((meetingDate, s));
                    }
                }
                return weeksOfMeetings.OrderByDescending(x => x.Item1).Select(x => x.Item2).ToArray();
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                return null;
            }
        }

        public void GetOutlineDateAndMediaClassification(string talksdatabase, int talknumber, out DateTime date, out bool hasMedia)
        {
            // A failure while loading or querying leaves the default DateTime, which is earlier
            // than the 1900 value set once the query succeeds, so callers can see two different
            // "not found" dates.
            date = new DateTime();
            hasMedia = false;
            try
            {
                // Open a connection to the database
                XDocument xmlDoc = XDocument.Load(talksdatabase);

                // Query the database using the value of talknumber
                var result = xmlDoc.Descendants("PublicTalk").Where(p => p.Attribute("Number").Value == talknumber.ToString());

                // Extract the result, if found
                var node = result.FirstOrDefault();
                date = new DateTime(1900, 1, 1);
                hasMedia = false;
                if (node != null)
                {
                    date = DateTime.Parse(node.Attribute("IssueDate").Value).Date;
                    // Convert.ToBoolean accepts true or false in any letter case and throws on
                    // other text, which is then logged.
                    hasMedia = Convert.ToBoolean(node.Attribute("Media").Value);
                }

            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        /// <summary>
        /// Returns false for an unknown talk and for any error, so the two cases cannot be told
        /// apart.
        /// </summary>
        public bool TalkOutlineHasMedia(string talksdatabase, int talknumber)
        {
            try
            {
                // Open a connection to the database
                XDocument xmlDoc = XDocument.Load(talksdatabase);
                // Query the database using the value of talknumber
                var result = xmlDoc.Descendants("PublicTalk").Where(p => p.Attribute("Number").Value == talknumber.ToString());
                // Extract the result, if found
                var node = result.FirstOrDefault();
                if (node != null)
                {
                    return Convert.ToBoolean(node.Attribute("Media").Value);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
            return false;
        }

        /// <summary>
        /// Reads one talk's exclusion and hearing statistics from the element named after the
        /// language code. A code that is not a valid XML name throws when the name is built. All
        /// five attributes are required, and they are read in order, so a missing attribute leaves
        /// the earlier outs filled and the later ones at their defaults.
        /// </summary>
        public void GetOutlineInfo(string talksdatabase, int talknumber, string languageCode, out bool talkExcluded, out DateTime dateExcudedFrom, out string excludedNote, out int numTimesHeard, out DateTime dateLastHeard)
        {
            talkExcluded = false;
            dateExcudedFrom = new DateTime(1900, 1, 1);
            excludedNote = string.Empty;
            numTimesHeard = 0;
            dateLastHeard = new DateTime(1900, 1, 1);

            try
            {
                // Open a connection to the database
                XDocument xmlDoc = XDocument.Load(talksdatabase);

                var languageNode = xmlDoc.Descendants(languageCode).FirstOrDefault();

                if (languageNode != null)
                {
                    // Query the database using the value of talknumber
                    var result = languageNode.Descendants("PublicTalk").Where(p => p.Attribute("Number").Value == talknumber.ToString());

                    var node = result.FirstOrDefault();

                    if (node != null)
                    {
                        talkExcluded = Convert.ToBoolean(node.Attribute("Excluded").Value);
                        dateExcudedFrom = DateTime.Parse(node.Attribute("ExcludedFromDate").Value).Date;
                        excludedNote = node.Attribute("Note").Value;
                        numTimesHeard = Convert.ToInt32(node.Attribute("TimesHeard").Value);
                        dateLastHeard = DateTime.Parse(node.Attribute("LastHeard").Value).Date;
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        /// <summary>
        /// Fills an OutlineInfo with the same attributes as the overload above. A missing attribute
        /// stops the fill partway, leaving the remaining fields at OutlineInfo's defaults.
        /// </summary>
        public void GetOutlineInfo(string talksdatabase, int talknumber, string languageCode, out OutlineInfo talk)
        {
            talk = new OutlineInfo();
            try
            {
                XDocument xmlDoc = XDocument.Load(talksdatabase);

                var languageNode = xmlDoc.Descendants(languageCode).FirstOrDefault();

                if (languageNode != null)
                {
                    // Query the database using the value of talknumber
                    var result = languageNode.Descendants("PublicTalk").Where(p => p.Attribute("Number").Value == talknumber.ToString());

                    var node = result.FirstOrDefault();

                    if (node != null)
                    {
                        talk.Excluded = Convert.ToBoolean(node.Attribute("Excluded").Value);
                        talk.DateExcludedFrom = DateTime.Parse(node.Attribute("ExcludedFromDate").Value).Date;
                        talk.Note = node.Attribute("Note").Value;
                        talk.NumTimesHeard = Convert.ToInt32(node.Attribute("TimesHeard").Value);
                        talk.DateLastHeard = DateTime.Parse(node.Attribute("LastHeard").Value).Date;
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        /// <summary>
        /// Writes one talk's exclusion and hearing data under the language element, which must be a
        /// direct child of the PublicTalkTitles root. A matching entry is updated in place.
        /// Otherwise a new entry goes after the entry with the nearest lower number, or first when
        /// none is lower, which keeps a number-sorted file in order. For example, with entries 3, 7
        /// and 10, setting 8 inserts after 7, and setting 2 puts the new entry first. The file is
        /// saved only when the language element exists.
        /// </summary>
        public void SetOutlineInfo(string talksdatabase, int talknumber, string languageCode, bool talkExcluded, DateTime dateExcudedFrom, string excludedNote, int numTimesHeard, DateTime dateLastHeard)
        {
            try
            {
                XDocument xmlDoc = XDocument.Load(talksdatabase);
                var languageNode = xmlDoc.Element("PublicTalkTitles").Element(languageCode);

                if (languageNode != null)
                {
                    // Find the closest match
                    var elementToSetOrPrevious = languageNode.Elements("PublicTalk")
                        .Where(p => int.Parse(p.Attribute("Number").Value) <= talknumber)
                        .OrderByDescending(p => int.Parse(p.Attribute("Number").Value))
                        .FirstOrDefault();

                    // Found the element being reset
                    if (int.Parse(elementToSetOrPrevious?.Attribute("Number").Value ?? "0") == talknumber)
                    {
                        // Dates are stored as yyyy-MM-dd. The XAttribute built from a bool in the
                        // insert branch also writes lowercase true or false, so both branches
                        // store the same text.
                        elementToSetOrPrevious.Attribute("Excluded").Value = talkExcluded ? "true" : "false";
                        elementToSetOrPrevious.Attribute("ExcludedFromDate").Value = dateExcudedFrom.ToString("yyyy-MM-dd");
                        elementToSetOrPrevious.Attribute("Note").Value = excludedNote;
                        elementToSetOrPrevious.Attribute("TimesHeard").Value = numTimesHeard.ToString();
                        elementToSetOrPrevious.Attribute("LastHeard").Value = dateLastHeard.ToString("yyyy-MM-dd");
                    }
                    else // Not found, so insert a new element after the immediate previous
                    {
                        var newElement = new XElement("PublicTalk",
                            new XAttribute("Number", talknumber),
                            new XAttribute("Excluded", talkExcluded),
                            new XAttribute("ExcludedFromDate", dateExcudedFrom.ToString("yyyy-MM-dd")),
                            new XAttribute("Note", excludedNote),
                            new XAttribute("TimesHeard", numTimesHeard),
                            new XAttribute("LastHeard", dateLastHeard.ToString("yyyy-MM-dd")));

                        if (elementToSetOrPrevious != null)
                        {
                            elementToSetOrPrevious.AddAfterSelf(newElement);
                        }
                        else
                        {
                            languageNode.AddFirst(newElement);
                        }
                    }

                    // Save the modified XML document to the file
                    xmlDoc.Save(talksdatabase);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        /// <summary>
        /// Recomputes the times heard and the last-heard date of every talk in the talk database
        /// from the meeting history, and writes them to the info file for one language. Talks
        /// absent from the info file are added with zero counts, or with the counted values when
        /// the history has meetings for them. The entries are then sorted by number and the info
        /// file saved. Meetings on or after today are not counted. An unparsable number or date
        /// aborts the run without saving.
        /// </summary>
        public void UpdatePublicTalkInfo(string talkDatabase, string talkInfoDatabase, string historyDatabase, string languageCode)
        {
            try
            {
                XDocument xmlDoc = XDocument.Load(talkDatabase);
                XDocument infoDoc = XDocument.Load(talkInfoDatabase);
                XDocument historyDoc = XDocument.Load(historyDatabase);

                var languageNode = xmlDoc.Element("PublicTalkTitles").Element(languageCode);
                var infoLanguageNode = infoDoc.Element("PublicTalkTitles").Element(languageCode);

                if (languageNode != null && infoLanguageNode != null)
                {
                    DateTime datNow = DateTime.Now.Date;
                    var missingTalkNumbers = new List<int>();

                    // Loop over talk outlines in database
                    foreach (var element in languageNode.Elements("PublicTalk"))
                    {
                        // Get the talk number
                        int talkNumber = int.Parse(element.Attribute("Number").Value);

                        DateTime lastHeard = new DateTime(1900, 1, 1);
                        int totalTimesHeard = 0;
                        bool bUpdateInfo = false;

                        // Find the closest match
                        var elementToUpdatePreviousOrSame = infoLanguageNode.Elements("PublicTalk")
                            .Where(p => int.Parse(p.Attribute("Number").Value) <= talkNumber)
                            .OrderByDescending(p => int.Parse(p.Attribute("Number").Value))
                            .FirstOrDefault();

                        // No element for next talk to be heard
                        if (int.Parse(elementToUpdatePreviousOrSame?.Attribute("Number").Value ?? "0") != talkNumber)
                        {
                            missingTalkNumbers.Add(talkNumber);
                        }

                        if (int.Parse(elementToUpdatePreviousOrSame?.Attribute("Number").Value ?? "0") == talkNumber)
                        {
                            lastHeard = DateTime.Parse(elementToUpdatePreviousOrSame.Attribute("LastHeard").Value).Date;
                            totalTimesHeard = int.Parse(elementToUpdatePreviousOrSame.Attribute("TimesHeard").Value);
                        }

                        // A last-heard date of today or later needs no recount, because only
                        // meetings before today are counted.
                        if (lastHeard < datNow)
                        {
                            // Loop over history database for actual time the talk outline was heard
                            foreach (var heardElement in historyDoc.Descendants("PublicTalkInfo"))
                            {
                                var talkNumberElement = heardElement.Element("PublicTalkNumber");
                                var dateElement = heardElement.Element("MeetingDate");

                                if (talkNumberElement != null && dateElement != null && int.Parse(talkNumberElement.Value) == talkNumber)
                                {
                                    DateTime date = DateTime.Parse(dateElement.Value).Date;

                                    // lastHeard moves forward with each match, so a meeting counts
                                    // only if it is later than the previous match. With the
                                    // history in ascending date order, each past meeting after the
                                    // recorded date counts once; for example, a stored count of 4
                                    // and two newer meetings gives 6.
                                    if (date > lastHeard && date < datNow)
                                    {
                                        lastHeard = date;
                                        totalTimesHeard++;
                                        bUpdateInfo = true;
                                    }
                                }
                            }

                            if (bUpdateInfo)
                            {
                                if (int.Parse(elementToUpdatePreviousOrSame?.Attribute("Number").Value ?? "0") == talkNumber)
                                {
                                    elementToUpdatePreviousOrSame.Attribute("LastHeard").Value = lastHeard.ToString("yyyy-MM-dd");
                                    elementToUpdatePreviousOrSame.Attribute("TimesHeard").Value = totalTimesHeard.ToString();
                                }
                                else
                                {
                                    var newElement = new XElement("PublicTalk",
                                        new XAttribute("Number", talkNumber),
                                        new XAttribute("Excluded", false),
                                        new XAttribute("ExcludedFromDate", "1900-01-01"),
                                        new XAttribute("Note", ""),
                                        new XAttribute("TimesHeard", totalTimesHeard),
                                        new XAttribute("LastHeard", lastHeard.ToString("yyyy-MM-dd")));

                                    if (elementToUpdatePreviousOrSame != null)
                                    {
                                        elementToUpdatePreviousOrSame.AddAfterSelf(newElement);
                                    }
                                    else
                                    {
                                        infoLanguageNode.AddFirst(newElement);
                                    }

                                    // Removed so that the loop after this one does not add a
                                    // second, zero-count entry for the same talk.
                                    missingTalkNumbers.Remove(talkNumber);
                                }
                            }
                        }
                    }

                    // Create new elements
                    foreach (var talkNumber in missingTalkNumbers)
                    {
                        var newElement = new XElement("PublicTalk",
                            new XAttribute("Number", talkNumber),
                            new XAttribute("Excluded", false),
                            new XAttribute("ExcludedFromDate", "1900-01-01"),
                            new XAttribute("Note", ""),
                            new XAttribute("TimesHeard", 0),
                            new XAttribute("LastHeard", "1900-01-01"));

                        infoLanguageNode.Add(newElement);
                    }

                    // Sorts the info database on ascending talk outline number
                    var sortedPublicTalks = infoLanguageNode.Elements("PublicTalk")
                        .OrderBy(e => (int?)e.Attribute("Number"))
                        .ToList();
                    // The sorted list is built first, then every element is detached from the
                    // parent and added back in that order. Removing while enumerating the live
                    // Elements() sequence would disturb the enumeration.
                    sortedPublicTalks.Remove();
                    infoLanguageNode.Add(sortedPublicTalks);


                    // Save the modified XML document to its file
                    infoDoc.Save(talkInfoDatabase);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        /// <summary>
        /// Takes the last PublicTalkInfo in document order, not the latest date, so the answer
        /// assumes the file is stored in date order. Any failure, a missing element or missing date
        /// falls back to the current year.
        /// </summary>
        public int GetMaximumHistoryYear(string historyDatabase)
        {
            try
            {
                // Open a connection to the database
                XDocument xmlDoc = XDocument.Load(historyDatabase);
                // Take the last public talk entry
                var result = xmlDoc.Descendants("PublicTalkInfo").LastOrDefault();
                // Extract the result, if found
                if (result != null)
                {
                    var date = result.Element("MeetingDate");
                    if (date != null)
                    {
                        return DateTime.Parse(date.Value).Year;
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }

            return DateTime.Now.Year;
        }

        public int[] BuildLocalTalkOutlinesList()
        {
            try
            {
                // An empty local congregation name from GetLocalCongregationName is passed on as
                // it stands; the manager decides what that yields.
                return this._CongregationData.BuildLocalTalkOutlinesList(this.GetLocalCongregationName());
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }

            return null;
        }

        /// <summary>
        /// Replaces the whole NLog configuration: Info and above go to the console, and Debug and
        /// above go to the file at m_LogFile. The file is written with a byte order mark and
        /// pipe-separated fields, and an exception's text is appended after a further pipe.
        /// </summary>
        private static void SetupLogging()
        {
            NLog.Config.LoggingConfiguration config = new NLog.Config.LoggingConfiguration();
            NLog.Targets.FileTarget logfile = new NLog.Targets.FileTarget("logfile")
            {
                FileName = m_LogFile,
                WriteBom = true,
                Layout = "${longdate}|${level:uppercase=true}|${logger}|${message:withException=true:exceptionSeparator=|}"
            };
            NLog.Targets.ConsoleTarget logcons = new NLog.Targets.ConsoleTarget("logconsole");

            config.AddRule(NLog.LogLevel.Info, NLog.LogLevel.Fatal, logcons);
            config.AddRule(NLog.LogLevel.Debug, NLog.LogLevel.Fatal, logfile);

            NLog.LogManager.Configuration = config;
        }

        public void Shutdown()
        {
            // Flushes and closes the NLog targets; messages logged after this may be dropped.
            NLog.LogManager.Shutdown();
        }

        public void SetLogPath(string LogPath)
        {
            m_LogFile = LogPath;
        }

        /// <summary>
        /// Returns the href of every link element, in the XHTML namespace first and without a
        /// namespace only if none were found. Unlike TransformXMLToHTML, rel is not checked and the
        /// files are not tested for existence. There is no try block, so a load error or a link
        /// without href throws to the caller.
        /// </summary>
        public string[] GetLinkedCssFilesList(string xslFilePath)
        {
            XDocument doc = XDocument.Load(xslFilePath);
            List<string> results = new List<string>();

            XNamespace ns = "http://www.w3.org/1999/xhtml";
            foreach (var e in doc.Descendants(ns + "link"))
            {
                results.Add(e.Attribute("href").Value);
            }

            if (results.Count == 0)
            {
                foreach (var e in doc.Descendants("link"))
                {
                    results.Add(e.Attribute("href").Value);
                }
            }

            return results.ToArray();
        }

        /// <summary>
        /// Writes the named congregations, with their speakers, to a new congregation file. The
        /// arguments are checked first, and every name is looked up before the file is opened, so
        /// an unknown name fails the export without creating or emptying the target. Any error is
        /// logged and returns false.
        /// </summary>
        public bool ExportCongregations(string pathToDatabase, string[] listCongregationsToExport)
        {
            bool bResult = false;

            try
            {
                if (string.IsNullOrWhiteSpace(pathToDatabase))
                {
                    throw new ArgumentException("The path to the database must not be null or empty.", nameof(pathToDatabase));
                }

                if (listCongregationsToExport == null || listCongregationsToExport.Length == 0)
                {
                    throw new ArgumentException("The list of congregations to export must not be null or empty.", nameof(listCongregationsToExport));
                }

                CongregationDatabaseManager congregationDatabase = new CongregationDatabaseManager();
                listCongregationsToExport
                    .Select(congregationName => this._CongregationData.GetCongregation(congregationName))
                    .ToList()
                    .ForEach(congregation =>
                    {
                        if (congregation == null)
                        {
                            throw new ArgumentException($"Congregation '{congregation}' could not be found.");
                        }

                        congregationDatabase.AddCongregation(congregation);
                    });

                XmlSerializer serializer = new XmlSerializer(congregationDatabase.GetType());
                using (StreamWriter wtr = new StreamWriter(pathToDatabase))
                {
                    congregationDatabase.BuildCongregationListFromDictionary();
                    // ToList takes a snapshot so that ForEach can run over the congregations while
                    // each rebuilds its own speaker list.
                    congregationDatabase.Congregations.ToList().ForEach(congregation =>
                    {
                        congregation.BuildSpeakerListFromDictionary();
                    });

                    serializer.Serialize(wtr, congregationDatabase);
                    bResult = true;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }

            return bResult;
        }

        /// <summary>
        /// Merges the congregations from another congregation file into the current data and saves.
        /// Imported entries lose the local flag, so the existing local congregation stays the only
        /// one. A name that clashes gets a numbered suffix: with North and North (1) already
        /// present, an incoming North tries (1), then becomes North (2), and a second incoming
        /// North continues from that counter and becomes North (3). Returns false when the file is
        /// missing or on any error; true with a count of 0 when it holds none.
        /// </summary>
        public bool ImportCongregations(string pathToDatabase, out int countImportedCongregations)
        {
            countImportedCongregations = 0;

            try
            {
                if (File.Exists(pathToDatabase))
                {
                    CongregationDatabaseManager importedCongregations = new CongregationDatabaseManager();
                    XmlSerializer serializer = new XmlSerializer(importedCongregations.GetType());
                    using (StreamReader rdr = new StreamReader(pathToDatabase))
                    {
                        importedCongregations = (CongregationDatabaseManager)serializer.Deserialize(rdr);
                        importedCongregations.BuildCongregationDictionaryFromList();

                        // Counters are kept per original name for this call only, so several
                        // clashes with the same name keep numbering upward instead of retrying
                        // from 1.
                        Dictionary<string, int> dictIncrementors = new Dictionary<string, int>();

                        foreach (Congregation c in importedCongregations.Congregations)
                        {
                            c.BuildSpeakerDictionaryFromList();
                            // Turns off the local congregation designation for newly added congregations.
                            c.LocalCong = false;

                            string strCheck = c.Name;
                            string strNewName = strCheck;
                            if (this._CongregationData.CongregationExists(strNewName))
                            {
                                if (!dictIncrementors.ContainsKey(strCheck))
                                {
                                    dictIncrementors[strCheck] = 1;
                                }
                                else
                                {
                                    dictIncrementors[strCheck]++;
                                }

                                strNewName = $"{strCheck} ({dictIncrementors[strCheck]})";

                                while (this._CongregationData.CongregationExists(strNewName))
                                {
                                    dictIncrementors[strCheck]++;
                                    strNewName = $"{strCheck} ({dictIncrementors[strCheck]})";
                                }
                            }

                            c.Name = strNewName;

                            this._CongregationData.AddCongregation(c);
                            countImportedCongregations++;
                        }

                        // If the save fails after congregations were added, the method returns
                        // false, but the additions stay in memory and the count stays as it is.
                        if (countImportedCongregations > 0)
                        {
                            return this.SaveCongregationDatabase();
                        }

                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }

            return false;
        }

        /// <summary>
        /// In the given XML file, sets the text of every element with one of the given names whose
        /// whole value equals the match string. XElement.Value concatenates all descendant text,
        /// and setting it replaces the element's content with the new text. The file is saved only
        /// when something changed. The return is the number of elements changed, or -1 on any
        /// error.
        /// </summary>
        public int ReplaceTextInDatabase(string xmlFileName, string[] elementNames, string stringToMatch, string replacementString)
        {
            int count = 0;

            try
            {
                // Load the XML file
                XDocument doc = XDocument.Load(xmlFileName);

                // Iterate over each element name to look for
                foreach (string elementName in elementNames)
                {
                    // Search for elements with the specified name and match the string
                    var elements = doc.Descendants(elementName).Where(e => e.Value == stringToMatch);

                    // Replace the matching string with the new string
                    foreach (var element in elements)
                    {
                        element.Value = replacementString;
                        count++;
                    }
                }

                // Save the modified XML back to the file
                if (count > 0)
                {
                    doc.Save(xmlFileName);
                }
            }
            catch (FileNotFoundException fnfEx)
            {
                _logger.Error(fnfEx);
                return -1;
            }
            catch (IOException ioEx)
            {
                _logger.Error(ioEx);
                return -1;
            }
            catch (XmlException xmlEx)
            {
                _logger.Error(xmlEx);
                return -1;
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                return -1;
            }

            return count;
        }

        /// <summary>
        /// Renames a speaker in the history file, only where the sibling PublicTalkCongregation
        /// equals the given congregation. Both PublicTalkSpeaker and PublicTalkSpeaker2 are checked
        /// against that same congregation element. Returns the number of elements changed, or -1 on
        /// error, and saves only when something changed.
        /// </summary>
        public int UpdateSpeakerNameInHistoryDatabase(string xmlFileName, string congregationName, string existingSpeakerName, string newSpeakerName)
        {
            int count = 0;

            try
            {
                // Load the XML file
                XDocument doc = XDocument.Load(xmlFileName);

                // Update the speaker where the talk congregation matches
                count += UpdateDescendant("PublicTalkSpeaker", "PublicTalkCongregation");

                // Update the second speaker where the talk congregation matches
                count += UpdateDescendant("PublicTalkSpeaker2", "PublicTalkCongregation");

                // A local function can be called before its declaration; it captures doc and the
                // method's arguments.
                int UpdateDescendant(string speakerElementName, string congregationElementName)
                {
                    int updatedCount = 0;
                    var elementsToUpdate = doc.Descendants(speakerElementName)
                        .Where(e =>
                            e.Parent.Element(congregationElementName)?.Value == congregationName &&
                            e.Value == existingSpeakerName);

                    foreach (var element in elementsToUpdate)
                    {
                        element.Value = newSpeakerName;
                        updatedCount++;
                    }

                    return updatedCount;
                }

                // Save the modified XML back to the file
                if (count > 0)
                {
                    doc.Save(xmlFileName);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                return -1;
            }

            return count;
        }

        public void CreateDemoFieldMinistryMeetingDatabase()
        {
            // Saves at once; the save result is not reported to the caller.
            this._PublisherData.CreateDemoFieldMinistryMeetingDatabase();

            this.SavePublisherData();
        }

        public void AddMinistryMeeting(DayOfWeek dayOfWeek, int arrangement, string conductor, string location, string locationMap, DateTime time)
        {
            // Changes the in-memory meeting list only; SavePublisherData persists it.
            this._PublisherData.AddMinistryMeeting(dayOfWeek, arrangement, conductor, location, locationMap, time);
        }

        public void DeleteAllMeetingsForDay(DayOfWeek dayOfWeek)
        {
            this._PublisherData.DeleteAllMeetingsForDay(dayOfWeek);
        }

        public void DeleteAllMinistryMeetings()
        {
            this._PublisherData.DeleteAllMinistryMeetings();
        }

        public int MinistryMeetingCount(DayOfWeek dayOfWeek)
        {
            return this._PublisherData.MinistryMeetingCount(dayOfWeek);
        }

        /// <summary>
        /// Arrangement is a zero-based position in that day's meeting list. An unknown day leaves
        /// the result false. An index out of range throws, and because the result is set only after
        /// the indexer, it stays false and the exception is logged.
        /// </summary>
        public void GetMinistryMeeting(DayOfWeek dayOfWeek, int arrangement, out MinistryMeeting theMeeting, out bool bResult)
        {
            bResult = false;
            theMeeting = null;

            try
            {
                MinistryDay dayGroup = this._PublisherData.MinistryMeetings.FirstOrDefault(m => m.DayOfWeek == dayOfWeek);

                if (dayGroup != null)
                {
                    theMeeting = dayGroup.MinistryMeetings[arrangement];
                    bResult = true;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        /// <summary>
        /// Reads the root Version attribute, with a point as the decimal separator whatever the
        /// culture. Any failure gives 1.0.
        /// </summary>
        public double GetDatabaseVersionNumber(string xmlFilePath)
        {
            try
            {
                // Load XML file
                XDocument doc = XDocument.Load(xmlFilePath);

                // Get version number from the root element
                XAttribute versionAttribute = doc.Root?.Attribute("Version");
                if (versionAttribute != null)
                {
                    if (double.TryParse(versionAttribute.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double versionNumber))
                    {
                        return versionNumber;
                    }
                    else
                    {
                        throw new FormatException("The Version attribute is not a valid double.");
                    }
                }
                else
                {
                    throw new InvalidOperationException("The Version attribute is missing from the XML root element.");
                }
            }
            catch (Exception ex)
            {
                // The specific reason, a missing attribute, an unreadable value or a load error,
                // goes to the log, while the caller sees only the 1.0 fallback.
                _logger.Error(ex);
                return 1.0;
            }
        }

        /// <summary>
        /// Looks for the first Database element anywhere in the file whose Language attribute
        /// equals the code and reads its Version with a point as the decimal separator, so "2.5" is
        /// 2.5 under any culture. A missing element, missing attribute or unparsable value throws
        /// inside the try block; the reason is logged and 1.0 is returned.
        /// </summary>
        public double GetLatestDatabaseVersionNumberForLanguage(string xmlFilePath, string languageCode)
        {
            try
            {
                // Load the XML file
                XDocument doc = XDocument.Load(xmlFilePath);

                // Find the <Database> element with Language attribute equal to the language code
                XElement databaseElement = doc.Descendants("Database")
                    .FirstOrDefault(db => db.Attribute("Language")?.Value == languageCode);

                if (databaseElement != null)
                {
                    // Get the value of the Version attribute
                    XAttribute versionAttribute = databaseElement.Attribute("Version");
                    if (versionAttribute != null)
                    {
                        if (double.TryParse(versionAttribute.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double versionNumber))
                        {
                            return versionNumber;
                        }
                        else
                        {
                            throw new FormatException("The Version attribute is not a valid double.");
                        }
                    }
                    else
                    {
                        throw new InvalidOperationException("The Version attribute is missing for the Language '" + languageCode + "'.");
                    }
                }
                else
                {
                    throw new InvalidOperationException("No <Database> element found for the Language '" + languageCode + "'.");
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                return 1d;
            }
        }
    }
}
