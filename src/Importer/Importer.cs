/*
 * Imports meeting-history weeks from a CSV file into an XML history document, reading either a
 * CLMExplorer export or a generic template. The constructor loads MSA strings from the given JSON
 * and, when a language code is set, CLMExplorer strings from an embedded resource. Each import
 * keeps records from the last 730 days that fall on a Monday, rewrites their codes and labels into
 * MSA strings, adds each week as a date-named element and saves after every kept record. The
 * generic path also validates codes, study numbers and names, and inserts weeks in date order,
 * refusing duplicates.
 */
#region Imports

using MSAToolsLibrary.Importer.CLMExplorer;
using MSAToolsLibrary.Importer.Generic;
using SimpleLogger;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;

#endregion Imports

namespace MSAToolsLibrary.Importer
{
    internal class Importer
    {
        #region Private Fields

        /// <summary>
        /// CLMExplorer label strings for the configured language. This stays null when the
        /// constructor gets no language code, and UpdateHistoryWeek and
        /// DetectStudentItemDescriptionAndType both read it, so the CLMExplorer import needs a
        /// language code.
        /// </summary>
        private CLMExplorerTranslations _trans;
        /// <summary>
        /// Target MSA strings that every import writes into the history document; set on every
        /// construction from the JSON argument.
        /// </summary>
        private MSATranslations _transMSA;
        private string _languageCode;
        /// <summary>
        /// Path of the CSV read by both imports; if it does not exist, an import returns false
        /// before touching the history file.
        /// </summary>
        private string _calendarDBPath;
        /// <summary>
        /// Path of the XML history document; it is loaded once per import and saved again after
        /// each record within range.
        /// </summary>
        private string _historyDBPath;
        private string _translationsJson;
        /// <summary>
        /// Owner object, used here only for the publisher-name lookup during generic validation.
        /// </summary>
        private MSAToolsLibraryClass _parent;

        #endregion Private Fields

        #region Public Constructors

        public Importer(MSAToolsLibraryClass parent, string strLanguageCode, string strCalendarDBPath, string strHistoryDBPath, string strTranslationsJson)
        {
            _parent = parent;
            _languageCode = strLanguageCode;
            _calendarDBPath = strCalendarDBPath;
            _historyDBPath = strHistoryDBPath;
            _translationsJson = strTranslationsJson;

            // The MSA strings are loaded whatever the language code, since both import paths write
            // them.
            _transMSA = GetMSATranslations(_translationsJson);

            if (!string.IsNullOrEmpty(_languageCode))
            {
                _trans = GetTranslations(_languageCode);
            }
        }

        #endregion

        #region CLMExplorer

        /// <summary>
        /// Loads the CLMExplorer strings from the resource named after the code, e.g. code "en"
        /// reads "MSAToolsLibrary.Resources.language-en.json" from the assembly that holds
        /// MSAToolsLibraryClass.
        /// </summary>
        private CLMExplorerTranslations GetTranslations(string languageCode)
        {
            Assembly _assembly = typeof(MSAToolsLibraryClass).Assembly;

            // If no resource has that name the stream is null and the StreamReader constructor
            // throws, so construction of the Importer fails rather than leaving _trans null.
            using (Stream stream = _assembly.GetManifestResourceStream("MSAToolsLibrary.Resources." + "language-" + languageCode + ".json"))
            using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
            {
                return Newtonsoft.Json.JsonConvert.DeserializeObject<CLMExplorerTranslations>(reader.ReadToEnd());
            }
        }

        private MSATranslations GetMSATranslations(string strTranslationsJson)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<MSATranslations>(strTranslationsJson);
        }

        /// <summary>
        /// Imports a CLMExplorer CSV. Returns true only when every in-range record was on a Monday
        /// and nothing threw; returns false when the CSV is missing or any step throws. Records
        /// older than the limit are skipped without affecting the result.
        /// </summary>
        public bool ImportHistoryFromCLMExplorer()
        {
            // 365 * 2 = 730 days back from now; earlier records are ignored silently.
            DateTime purgeLimit = DateTime.Now.AddDays(-1 * 365 * 2);
            bool bSuccess = false;

            if (!File.Exists(_calendarDBPath))
            {
                return false;
            }

            try
            {
                using (StreamReader readerDB = new StreamReader(_calendarDBPath))
                using (CsvHelper.CsvReader csv = new CsvHelper.CsvReader(readerDB, CultureInfo.InvariantCulture, false))
                {
                    // CsvHelper yields records lazily, so a malformed row throws inside the
                    // foreach and is reported by the catch below as false, after earlier weeks
                    // were already saved.
                    var records = csv.GetRecords<CLMExplorerHistory>();

                    // Loaded before bSuccess is set to true, so an unreadable history file ends
                    // the import as false.
                    XDocument xdoc = XDocument.Load(_historyDBPath);

                    // Starts as true; each rejected record clears it, but the loop continues with
                    // the remaining records.
                    bSuccess = true;

                    foreach (CLMExplorerHistory record in records)
                    {
                        if (record.Date >= purgeLimit)
                        {
                            // A non-Monday record is logged and skipped without being written and
                            // without saving the file.
                            if (record.Date.DayOfWeek != DayOfWeek.Monday)
                            {
                                SimpleLog.Log(string.Format("Date: {0} Error: Date needs to be on a Monday.", record.Date.ToString("dd/MM/yyyy")), SimpleLog.Severity.Info);
                                bSuccess = false;
                                continue;
                            }

                            MSAHistoryWeek historyWeek = record.HistoryWeek;

                            // Weeks with no meeting are not added here, but the file is still
                            // saved with a new purge date below.
                            if (historyWeek.Meeting)
                            {
                                // Must run before AddWeekToHistory: it fills each student item's
                                // Type, which DetectStudentItemDescriptionAndType matches and the
                                // writer uses for the Included flag.
                                UpdateHistoryWeek(ref historyWeek);
                                // No sort flag, so the week is appended at the end of the root
                                // without a duplicate check, and the call then always returns
                                // true.
                                AddWeekToHistory(ref xdoc, historyWeek, DetectStudentItemDescriptionAndType);
                            }

                            // Saving per record keeps weeks already written on disk even if a
                            // later record throws and the method returns false.
                            xdoc.Root.SetAttributeValue("DateLastPurged", DateTime.Now.ToString("yyyy-MM-dd"));
                            xdoc.Save(_historyDBPath);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                SimpleLog.Log(ex);

                return false;
            }

            return bSuccess;
        }

        /// <summary>
        /// Imports a generic-template CSV under the same range, Monday and save rules as the
        /// CLMExplorer import. A week is written only if its codes and study numbers convert, every
        /// named person exists as a publisher, and its date is not already in the file. Any
        /// rejection clears the result while the remaining records are still processed.
        /// </summary>
        public bool ImportHistoryFromGeneric()
        {
            DateTime purgeLimit = DateTime.Now.AddDays(-1 * 365 * 2);
            bool bSuccess = false;

            if (!File.Exists(_calendarDBPath))
            {
                return false;
            }

            try
            {
                using (StreamReader readerDB = new StreamReader(_calendarDBPath))
                using (CsvHelper.CsvReader csv = new CsvHelper.CsvReader(readerDB, CultureInfo.InvariantCulture, false))
                {
                    var records = csv.GetRecords<GenericHistory>();

                    XDocument xdoc = XDocument.Load(_historyDBPath);

                    bSuccess = true;

                    foreach (GenericHistory record in records)
                    {
                        if (record.Date >= purgeLimit)
                        {
                            if (record.Date.DayOfWeek != DayOfWeek.Monday)
                            {
                                SimpleLog.Log(string.Format("Date: {0} Error: Date needs to be on a Monday.", record.Date.ToString("dd/MM/yyyy")), SimpleLog.Severity.Info);
                                bSuccess = false;
                                continue;
                            }

                            MSAHistoryWeek historyWeek = record.HistoryWeek;

                            if (record.Meeting)
                            {
                                // A conversion failure skips both validation and writing for this
                                // week.
                                if (UpdateHistoryWeekGeneric(ref historyWeek))
                                {
                                    if (ValidatePersonnelToImport(historyWeek))
                                    {
                                        // AddWeekToHistory writes the week's content only when
                                        // historyWeek.Meeting is true, so the record's flag is
                                        // copied onto the week before writing.
                                        historyWeek.Meeting = record.Meeting;
                                        // Sorted insert: a date already present returns false and
                                        // nothing is added for it.
                                        if (!AddWeekToHistory(ref xdoc, historyWeek, null, true))
                                        {
                                            bSuccess = false;
                                        }
                                    }
                                    else
                                    {
                                        bSuccess = false;
                                    }
                                }
                                else
                                {
                                    bSuccess = false;
                                }
                            }

                            xdoc.Root.SetAttributeValue("DateLastPurged", DateTime.Now.ToString("yyyy-MM-dd"));
                            xdoc.Save(_historyDBPath);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                SimpleLog.Log(ex);

                return false;
            }

            return bSuccess;
        }

        /// <summary>
        /// Converts the generic CSV codes in place into MSA strings. Returns false at the first bad
        /// talk method or study number, leaving the talks before it already rewritten.
        /// </summary>
        private bool UpdateHistoryWeekGeneric(ref MSAHistoryWeek historyWeek)
        {
            // Talk method codes, matched case-sensitively; e.g. "QAD" becomes
            // _transMSA.QuestionAnswerDemos.
            var dict = new Dictionary<string, string>
            {
                { "D", _transMSA.Discuss },
                { "DD", _transMSA.DiscussDemos },
                { "DDI", _transMSA.DiscussDemosInterviews },
                { "DI", _transMSA.DiscussInterviews },
                { "DV", _transMSA.DiscussVideo },
                { "DVS", _transMSA.DiscussVideos },
                { "QA", _transMSA.QuestionAnswer },
                { "QAD", _transMSA.QuestionAnswerDemos },
                { "QADI", _transMSA.QuestionAnswerDemosInterviews },
                { "QAI", _transMSA.QuestionAnswerInterviews },
                { "T", _transMSA.Talk },
                { "TD", _transMSA.TalkDemos },
                { "TDI", _transMSA.TalkDemosInterviews },
                { "TI", _transMSA.TalkInterviews },
                { "TV", _transMSA.TalkVideo },
                { "TVS", _transMSA.TalkVideos },
                { "V", _transMSA.Video }
            };

            foreach (MSAHistoryItemTalk talk in historyWeek.TalkItems)
            {
                var method = talk.Method;

                if (!string.IsNullOrEmpty(method))
                {
                    if (dict.ContainsKey(method))
                    {
                        talk.Method = dict[method];

                        continue;
                    }

                    SimpleLog.Log(string.Format("Date: {0} Error: Invalid Talk Method ({1}).", historyWeek.Week.ToString("dd/MM/yyyy"), method), SimpleLog.Severity.Info);

                    return false;
                }
                else
                {
                    // An empty method defaults to the discuss-with-video string rather than
                    // failing.
                    talk.Method = _transMSA.DiscussVideo;
                }
            }

            // Every study number must parse as an integer from 0 to 20 inclusive: "20" passes,
            // while "21", "-1", "abc" and an empty string each log and return false.
            foreach (string study in historyWeek.StudentItemStudyNumbers)
            {
                if (int.TryParse(study, out int iStudy))
                {
                    if (iStudy > 20 || iStudy < 0)
                    {
                        SimpleLog.Log(string.Format("Date: {0} Error: Study Number must be between 0 and 20 ({1}).", historyWeek.Week.ToString("dd/MM/yyyy"), study), SimpleLog.Severity.Info);

                        return false;
                    }
                }
                else
                {
                    SimpleLog.Log(string.Format("Date: {0} Error: Could not parse Study Number ({1}).", historyWeek.Week.ToString("dd/MM/yyyy"), study), SimpleLog.Severity.Info);

                    return false;
                }
            }

            // Student description codes map to three strings: the item label, the main-class type
            // and the auxiliary-class type. E.g. "BS" gives BibleStudy, BibleStudyMain and
            // BibleStudyAux, while both video codes use the literal "Sample Conversation" as type
            // in every class.
            var dictMethods = new Dictionary<string, string>
            {
                { "IC_Video", _transMSA.InitialCallVideo },
                { "RV_Video", _transMSA.ReturnVisitVideo },
                { "IC", _transMSA.InitialCall },
                { "RV", _transMSA.ReturnVisit },
                { "BS", _transMSA.BibleStudy },
                { "T", _transMSA.Talk }
            };

            var dictTypeMain = new Dictionary<string, string>
            {
                { "IC_Video", "Sample Conversation" },
                { "RV_Video", "Sample Conversation" },
                { "IC", _transMSA.InitialCallMain },
                { "RV", _transMSA.ReturnVisitMain },
                { "BS", _transMSA.BibleStudyMain },
                { "T", _transMSA.TalkMain }
            };

            var dictTypeAux = new Dictionary<string, string>
            {
                { "IC_Video", "Sample Conversation" },
                { "RV_Video", "Sample Conversation" },
                { "IC", _transMSA.InitialCallAux },
                { "RV", _transMSA.ReturnVisitAux },
                { "BS", _transMSA.BibleStudyAux },
                { "T", _transMSA.TalkAux }
            };

            // A copy is needed because class 0 overwrites StudentItemDescriptions with translated
            // labels; later classes still read the original code here, so "BS" in class 1 still
            // finds BibleStudyAux.
            List<string> listDescriptions = new List<string>(historyWeek.StudentItemDescriptions);

            for (int iClass =0;iClass< historyWeek.NumClasses;iClass++)
            {
                // The description and study lists are indexed by the item position in each class,
                // so they need at least as many entries as the longest class list.
                for (int item=0;item< historyWeek.StudentItems[iClass].Count;item++)
                {
                    string strTypeItem = _transMSA.BibleReading;
                    string strTypeMain = _transMSA.BibleReadingMain;
                    string strTypeAux = _transMSA.BibleReadingAux;

                    // Position 0 is always the Bible reading. Later positions take their code from
                    // the description list, and an unknown code is used verbatim as the label and
                    // as both types.
                    if(item > 0)
                    {
                        string strDescription = listDescriptions[item];
                        strTypeItem = strDescription;
                        strTypeMain = strTypeItem;
                        strTypeAux = strTypeItem;

                        if(dictMethods.ContainsKey(strDescription))
                        {
                            strTypeItem = dictMethods[strDescription];
                            strTypeMain = dictTypeMain[strDescription];
                            strTypeAux = dictTypeAux[strDescription];
                        }
                    }

                    // Only class 0 writes the label back to the shared description list; other
                    // classes only set their own Type.
                    if(iClass == 0)
                    {
                        historyWeek.StudentItems[iClass][item].Type = strTypeMain;
                        historyWeek.StudentItemDescriptions[item] = strTypeItem;
                    }
                    else
                    {
                        historyWeek.StudentItems[iClass][item].Type = strTypeAux;
                    }

                    historyWeek.StudentItems[iClass][item].Study = historyWeek.StudentItemStudyNumbers[item];
                }
            }

            // Talks at positions 1 and 2 get a fixed theme and method whatever the CSV held, so
            // the week needs at least three talk items.
            historyWeek.TalkItems[1].Theme = _transMSA.SpiritualGems;
            historyWeek.TalkItems[1].Method = _transMSA.QuestionAnswer;

            historyWeek.TalkItems[2].Theme = _transMSA.Presentations;
            historyWeek.TalkItems[2].Method = _transMSA.DiscussVideo;

            return true;
        }

        /// <summary>
        /// Normalizes a CLMExplorer week in place. Talks 0 to 4 get fixed methods, so five talk
        /// items are required. A video-labelled student position becomes the teaching item, and
        /// each student item's Type and Study are copied from the week lists.
        /// </summary>
        private void UpdateHistoryWeek(ref MSAHistoryWeek historyWeek)
        {
            historyWeek.TalkItems[0].Method = _transMSA.Talk;
            historyWeek.TalkItems[1].Method = _transMSA.QuestionAnswer;
            historyWeek.TalkItems[2].Method = _transMSA.DiscussVideo;
            historyWeek.TalkItems[3].Method = _transMSA.DiscussVideo;
            historyWeek.TalkItems[4].Method = _transMSA.DiscussVideo;

            // When position 1 is the video, its three class names move to Teaching and the
            // position is removed from every list. An empty entry is then appended to each list so
            // counts stay unchanged; the appended entries get an empty Type and are later written
            // with Included "0".
            if (historyWeek.StudentItemDescriptions[1] == _trans.Video)
            {
                historyWeek.HasTeachingItem = true;
                historyWeek.Teaching[0] = historyWeek.StudentItems[0][1].Name;
                historyWeek.Teaching[1] = historyWeek.StudentItems[1][1].Name;
                historyWeek.Teaching[2] = historyWeek.StudentItems[2][1].Name;

                historyWeek.StudentItemDescriptions.RemoveAt(1);
                historyWeek.StudentItemStudyNumbers.RemoveAt(1);
                historyWeek.StudentItems[0].RemoveAt(1);
                historyWeek.StudentItems[1].RemoveAt(1);
                historyWeek.StudentItems[2].RemoveAt(1);

                historyWeek.StudentItemDescriptions.Add(string.Empty);
                historyWeek.StudentItemStudyNumbers.Add("0");

                historyWeek.StudentItems[0].Add(new MSAHistoryItemStudent());
                historyWeek.StudentItems[1].Add(new MSAHistoryItemStudent());
                historyWeek.StudentItems[2].Add(new MSAHistoryItemStudent());
            }
            else if (historyWeek.StudentItemDescriptions[2] == _trans.Video)
            {
                historyWeek.HasTeachingItem = true;
                historyWeek.Teaching[0] = historyWeek.StudentItems[0][2].Name;
                historyWeek.Teaching[1] = historyWeek.StudentItems[1][2].Name;
                historyWeek.Teaching[2] = historyWeek.StudentItems[2][2].Name;

                historyWeek.StudentItems[0][2].Name = string.Empty;
                historyWeek.StudentItems[1][2].Name = string.Empty;
                historyWeek.StudentItems[2][2].Name = string.Empty;

                historyWeek.StudentItemDescriptions[2] = string.Empty;
            }

            // Types and studies come from the shared per-position lists, so every class at the
            // same position gets the same CLMExplorer label.
            for (int iClass = 0; iClass < historyWeek.NumClasses; iClass++)
            {
                for (int item = 0; item < historyWeek.StudentItems[iClass].Count; item++)
                {
                    historyWeek.StudentItems[iClass][item].Type = historyWeek.StudentItemDescriptions[item];
                    historyWeek.StudentItems[iClass][item].Study = historyWeek.StudentItemStudyNumbers[item];

                    // An empty study number becomes "0", so the Counsel attribute written later is
                    // "0" rather than empty.
                    if (historyWeek.StudentItems[iClass][item].Study == string.Empty) { historyWeek.StudentItems[iClass][item].Study = "0"; }
                }
            }
        }

        #endregion

        #region Functions

        /// <summary>
        /// Supplies the description and type written for one student item; bFirstStudent is true
        /// for the first item of each class. Passing null makes AddWeekToHistory use the item's
        /// Type and the week's description at that position.
        /// </summary>
        public delegate void DetectStudentItemDescriptionAndTypeDelegate(MSAHistoryItemStudent studentItem, bool bFirstStudent, int iClass, out string strDesc, out string strType);

        /// <summary>
        /// Builds one week element and adds it to the root. Returns false only when bSort is set
        /// and a week with the same date exists. Without bSort the element is appended at the end
        /// of the root.
        /// </summary>
        private bool AddWeekToHistory(ref XDocument xdoc, MSAHistoryWeek historyWeek, DetectStudentItemDescriptionAndTypeDelegate funcDetectStudentItemDescriptionAndType, bool bSort = false)
        {
            // The element name is "W" followed by the week date as yyyyMMdd, which is also the key
            // for duplicate detection and date ordering below.
            XElement xweek = new XElement("W" + historyWeek.Week.ToString("yyyyMMdd"));

            // A week without a meeting is still added, as an empty element.
            if (historyWeek.Meeting)
            {
                xweek.Add(
                    new XElement("Chairman", historyWeek.Chairman),
                    new XElement("AuxCounsellor1", historyWeek.AuxCounsellor1),
                    new XElement("AuxCounsellor2", historyWeek.AuxCounsellor2),
                    new XElement("VideoConferenceHost", historyWeek.Host),
                    new XElement("VideoConferenceCohost", historyWeek.Cohost),
                    new XElement("PrayerOpen", historyWeek.PrayerOpen),
                    new XElement("PrayerClose", historyWeek.PrayerClose),
                    new XElement("CBSConductor", historyWeek.CBSConductor),
                    new XElement("CBSReader", historyWeek.CBSReader),
                    new XElement("ReviewQuestion", string.Empty)
                    );

                XElement xItems = new XElement("Items", new XAttribute("ItemCount", historyWeek.TalkItems.Count));

                foreach (MSAHistoryItemTalk talk in historyWeek.TalkItems)
                {
                    xItems.Add(
                        new XElement("Item",
                            new XElement("Name", talk.Name),
                            new XElement("Theme", talk.Theme),
                            new XElement("Method", talk.Method)
                            ));
                }

                xweek.Add(xItems);

                XElement xTeaching = new XElement("Teaching");

                // The Teaching element is always written, but holds one name per class only when a
                // teaching item exists.
                if (historyWeek.HasTeachingItem)
                {
                    for (int iClass = 0; iClass < historyWeek.NumClasses; iClass++)
                    {
                        xTeaching.Add(new XElement("Name", new XAttribute("Class", iClass), new XText(historyWeek.Teaching[iClass])));
                    }
                }

                xweek.Add(xTeaching);

                XElement xStudentItems = new XElement("StudentItems");

                // Student items of all classes go into one flat StudentItems element, class 0
                // first; the class of each item is implied only by its position.
                for (int iClass = 0; iClass < historyWeek.NumClasses; iClass++)
                {
                    // The first item of each class is the Bible reading: it is written alone, with
                    // no Included attribute and no assistant entry.
                    bool bFirstStudent = true;
                    int item = -1;

                    foreach (MSAHistoryItemStudent studentItem in historyWeek.StudentItems[iClass])
                    {
                        // item counts positions within this class and indexes the shared
                        // description list when no delegate is given.
                        item++;

                        string strStudentDesc;
                        string strStudentType;

                        if (funcDetectStudentItemDescriptionAndType != null)
                        {
                            funcDetectStudentItemDescriptionAndType(studentItem, bFirstStudent, iClass, out strStudentDesc, out strStudentType);
                        }
                        else
                        {
                            strStudentType = studentItem.Type;
                            strStudentDesc = historyWeek.StudentItemDescriptions[item];
                        }

                        XElement item1 = new XElement("Item",
                                new XElement("Name", new XAttribute("Counsel", studentItem.Study), new XAttribute("NextCounsel", 0), new XAttribute("Completed", "1"), new XText(studentItem.Name)),
                                new XElement("Type", strStudentType),
                                new XElement("Description", strStudentDesc)
                                );

                        // Included is "1" when the item has a non-empty Type; an emptied position,
                        // such as a cleared video slot, is written with "0".
                        if (!bFirstStudent) { item1.SetAttributeValue("Included", studentItem.Type != string.Empty ? "1" : "0"); }

                        xStudentItems.Add(item1);

                        // Every later item is followed by an assistant entry that shares its
                        // Included flag, with the MSA assistant label as Type and the student's
                        // type as Description. E.g. a class with three items yields five Item
                        // elements.
                        if (!bFirstStudent)
                        {
                            XElement item2 = new XElement("Item",
                                new XAttribute("Included", studentItem.Type != string.Empty ? "1" : "0"),
                                new XElement("Name", studentItem.Assistant),
                                new XElement("Type", _transMSA.Assistant),
                                new XElement("Description", strStudentType)
                                );

                            xStudentItems.Add(item2);
                        }

                        bFirstStudent = false;
                    }
                }

                xweek.Add(xStudentItems);

                xweek.Add(new XElement("DemoItems", new XAttribute("Count", "0")));
                xweek.Add(new XElement("DemoItems", new XAttribute("Count", "0")));

                xweek.Add(new XElement("PublicTalkInfo",
                    new XElement("PublicTalkChairman", historyWeek.WeekendMeeting.Chairman),
                    new XElement("PrayerOpen", historyWeek.WeekendMeeting.PrayerOpen),
                    new XElement("PrayerClose", historyWeek.WeekendMeeting.PrayerClose),
                    new XElement("VideoConferenceHost", historyWeek.WeekendMeeting.Host),
                    new XElement("VideoConferenceCohost", historyWeek.WeekendMeeting.Cohost),
                    new XElement("PublicTalkSpeaker", historyWeek.WeekendMeeting.PublicTalkSpeaker),
                    new XElement("PublicTalkTheme", historyWeek.WeekendMeeting.PublicTalkTheme),
                    new XElement("PublicTalkNumber", historyWeek.WeekendMeeting.PublicTalkNumber),
                    new XElement("PublicTalkHospitality", historyWeek.WeekendMeeting.PublicTalkHospitality),
                    new XElement("WatchtowerConductor", historyWeek.WeekendMeeting.WTConductor),
                    new XElement("WatchtowerReader", historyWeek.WeekendMeeting.WTReader),
                    new XElement("BibleVersesReader", historyWeek.WeekendMeeting.WTBibleVersesReader),
                    new XElement("Interpreter", historyWeek.WeekendMeeting.Interpreter),
                    new XElement("AwaySpeaker1", historyWeek.WeekendMeeting.AwaySpeaker1),
                    new XElement("AwaySpeaker2", historyWeek.WeekendMeeting.AwaySpeaker2),
                    new XElement("Misc", historyWeek.WeekendMeeting.Miscellaneous)
                    ));
            }

            // Sorted insertion requires every existing root child to be named W plus yyyyMMdd,
            // since ParseExact throws on any other name; that exception reaches the import's
            // catch.
            if (bSort)
            {
                if(xdoc.Root.Elements(xweek.Name.LocalName).Any())
                {
                    SimpleLog.Log(string.Format("Date: {0} Error: Week already exists in the history database ({1}).", historyWeek.Week.ToString("dd/MM/yyyy"), xweek.Name.LocalName), SimpleLog.Severity.Info);

                    return false;
                }

                // The new week goes before the first existing week with a later date, or at the
                // end when none is later. E.g. with weeks on the 1st and 15th, a week on the 8th
                // lands before the 15th. This keeps the order only if the existing weeks are
                // already ascending.
                var xElmnt = xdoc.Root.Elements().Where(weekDB =>
                {
                    DateTime dWeek = DateTime.ParseExact(weekDB.Name.LocalName, "WyyyyMMdd", CultureInfo.InvariantCulture);

                    return dWeek.Date > historyWeek.Week.Date;
                }).FirstOrDefault();

                if (xElmnt == null)
                {
                    xdoc.Root.Add(xweek);
                }
                else
                {
                    xElmnt.AddBeforeSelf(xweek);
                }
            }
            else
            {
                xdoc.Root.Add(xweek);
            }

            return true;
        }

        /// <summary>
        /// Maps a CLMExplorer student item to an MSA description and type. The first item of a
        /// class is always the Bible reading. Other items are matched by Type against the
        /// CLMExplorer strings, with class 0 taking the main variant and other classes the
        /// auxiliary one.
        /// </summary>
        private void DetectStudentItemDescriptionAndType(MSAHistoryItemStudent studentItem, bool bFirstStudent, int iClass, out string strDesc, out string strType)
        {
            if (bFirstStudent)
            {
                strDesc = _transMSA.BibleReading;
                strType = iClass == 0 ? _transMSA.BibleReadingMain : _transMSA.BibleReadingAux;

                return;
            }

            // Both video kinds take the literal type "Sample Conversation" in every class.
            if (studentItem.Type == _trans.IC_Video)
            {
                strDesc = _transMSA.InitialCallVideo;
                strType = "Sample Conversation";

                return;
            }
            else if (studentItem.Type == _trans.RV_Video)
            {
                strDesc = _transMSA.ReturnVisitVideo;
                strType = "Sample Conversation";

                return;
            }
            else if (studentItem.Type == _trans.InitialCall)
            {
                strDesc = _transMSA.InitialCall;
                strType = iClass == 0 ? _transMSA.InitialCallMain : _transMSA.InitialCallAux;

                return;
            }
            else if (studentItem.Type == _trans.ReturnVisit)
            {
                strDesc = _transMSA.ReturnVisit;
                strType = iClass == 0 ? _transMSA.ReturnVisitMain : _transMSA.ReturnVisitAux;

                return;
            }
            else if (studentItem.Type == _trans.BibleStudy)
            {
                strDesc = _transMSA.BibleStudy;
                strType = iClass == 0 ? _transMSA.BibleStudyMain : _transMSA.BibleStudyAux;

                return;
            }
            else if (studentItem.Type == _trans.Talk)
            {
                strDesc = _transMSA.Talk;
                strType = iClass == 0 ? _transMSA.TalkMain : _transMSA.TalkAux;

                return;
            }

            // An unmatched type, including an empty one, is written unchanged as both description
            // and type.
            strDesc = studentItem.Type;
            strType = studentItem.Type;

            return;
        }

        /// <summary>
        /// Checks every person name in the week against the publisher database. It keeps going
        /// after a miss so that each unknown name is logged, and returns false if any name was
        /// missing.
        /// </summary>
        private bool ValidatePersonnelToImport(MSAHistoryWeek historyWeek)
        {
            bool ValidatePersonnelName(DateTime week, string strName)
            {
                // Empty or null names pass without a lookup.
                if(!string.IsNullOrEmpty(strName))
                {
                    if (!_parent.PublisherExists(strName))
                    {
                        SimpleLog.Log(string.Format("Date: {0} Error: Name not found Publishers Database ({1}).", week.ToString("dd/MM/yyyy"), strName), SimpleLog.Severity.Info);

                        return false;
                    }
                }
 
                return true;
            }

            bool bValid = true;

            foreach(MSAHistoryItemTalk talk in historyWeek.TalkItems)
            {
                if (!ValidatePersonnelName(historyWeek.Week, talk.Name))
                {
                    bValid = false;
                }
            }

            for (int iClass = 0; iClass < historyWeek.NumClasses; iClass++)
            {
                foreach (MSAHistoryItemStudent studentItem in historyWeek.StudentItems[iClass])
                {
                    if (!ValidatePersonnelName(historyWeek.Week, studentItem.Name))
                    {
                        bValid = false;
                    }

                    if (!ValidatePersonnelName(historyWeek.Week, studentItem.Assistant))
                    {
                        bValid = false;
                    }
                }
            }

            // Teaching names are checked only when a teaching item exists.
            if(historyWeek.HasTeachingItem)
            {
                foreach(string strName in historyWeek.Teaching)
                {
                    if (!ValidatePersonnelName(historyWeek.Week, strName))
                    {
                        bValid = false;
                    }
                }
            }

            // The weekend speaker and hospitality names are not in this list and so are never
            // checked.
            foreach(string strName in new List<string>{
                historyWeek.Host, historyWeek.Cohost, historyWeek.ZoomAttendant, historyWeek.Chairman, historyWeek.AuxCounsellor1, historyWeek.AuxCounsellor2, historyWeek.PrayerOpen, historyWeek.PrayerClose, historyWeek.CBSConductor, historyWeek.CBSReader,
                historyWeek.WeekendMeeting.Host, historyWeek.WeekendMeeting.Cohost, historyWeek.WeekendMeeting.ZoomAttendant, historyWeek.WeekendMeeting.Chairman, historyWeek.WeekendMeeting.AwaySpeaker1, historyWeek.WeekendMeeting.AwaySpeaker2, historyWeek.WeekendMeeting.Interpreter, historyWeek.WeekendMeeting.PrayerOpen, historyWeek.WeekendMeeting.PrayerClose, historyWeek.WeekendMeeting.WTConductor, historyWeek.WeekendMeeting.WTReader, historyWeek.WeekendMeeting.WTBibleVersesReader
            })
            {
                if (!ValidatePersonnelName(historyWeek.Week, strName))
                {
                    bValid = false;
                }
            }

            return bValid;
        }

        #endregion

        #region Static

        /// <summary>
        /// Writes a CSV containing only the GenericHistory header row, giving a template that
        /// ImportHistoryFromGeneric reads; any existing file at the path is overwritten.
        /// </summary>
        public static void CreateEmptyHistoryFile(string path)
        {
            using (StreamWriter writerDB = new StreamWriter(path))
            using (CsvHelper.CsvWriter writer = new CsvHelper.CsvWriter(writerDB, CultureInfo.InvariantCulture, false))
            {
                writer.WriteHeader<GenericHistory>();
            }
        }

        #endregion
    }
}
