/*
 * Tests talk-outline queries that combine the congregation database, an assignment history file
 * and two small XML files. One file lists talks with issue dates and media flags; the other
 * records each talk's exclusion, note, times heard and last heard. Talks and Info build these
 * files inline, and Numbers reads an info file back as number:timesHeard:lastHeard strings, so
 * order and content are checked in one assertion.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace MSAToolsLibrary.Tests
{
    /// <summary>
    /// Talk outlines, their info file and the history of who gave them.
    /// </summary>
    public class TalkOutlineTests
    {
        private static string Talks(params string[] talks)
        {
            // Talk elements are wrapped in a root and one language element, the same shape every
            // file here uses.
            return "<PublicTalkTitles><en>" + string.Concat(talks) + "</en></PublicTalkTitles>";
        }

        private static string Info(int number, bool excluded, string from, string note, int heard, string last)
        {
            return $"<PublicTalk Number=\"{number}\" Excluded=\"{excluded.ToString().ToLower()}\" ExcludedFromDate=\"{from}\" Note=\"{note}\" TimesHeard=\"{heard}\" LastHeard=\"{last}\" />";
        }

        private static string[] Numbers(string path)
        {
            // A missing attribute leaves an empty segment, because casting a null attribute to
            // string gives null.
            return XDocument.Load(path).Descendants("PublicTalk").Select(e => (string)e.Attribute("Number") + ":" + (string)e.Attribute("TimesHeard") + ":" + (string)e.Attribute("LastHeard")).ToArray();
        }

        [Fact]
        public void TalkOutlines_AreFoundBySpeakerHistoryAndInfoFile()
        {
            using (var folder = new TempFolder())
            {
                string path = folder.File("congregations.xml");
                var library = new MSAToolsLibraryClass();
                library.SetCongregationDatabasePath(path, out long _);
                CongregationTests.Add(library, "North").LocalCong = true;
                CongregationTests.AddSpeaker(library, "North", "Sam", 20, 12);
                CongregationTests.Add(library, "South");
                CongregationTests.AddSpeaker(library, "South", "Tom", 12);
                library.SaveCongregationDatabase();
                // Reopened from disk so the queries below run on saved data.
                library = CongregationTests.Open(path);

                // Each entry pairs a speaker with their congregation, and only speakers offering
                // outline 12 are listed.
                Assert.Equal(new[] { "Sam — North", "Tom — South" }, library.GetSpeakersWhoGiveTalkOutline(12));
                Assert.Empty(library.GetSpeakersWhoGiveTalkOutline(5));
                // Only the local congregation's outlines count, and they come back sorted: Sam's
                // 20 and 12 give 12, 20, while Tom's are left out.
                Assert.Equal(new[] { 12, 20 }, library.BuildLocalTalkOutlinesList());
                // An extra week with an empty PublicTalkInfo is added, and the result below still
                // has one entry, so talk entries without a number are skipped.
                string history = folder.File("history.xml", HistoryTests.History.Replace("<W20240115>", "<W20240108><PublicTalkInfo /></W20240108><W20240115>"));
                // Each entry is the meeting date in the current culture's short format, then
                // speaker and congregation.
                Assert.Equal(new[] { new DateTime(2024, 1, 7).ToString("d") + ", Sam Speaker (North)" }, library.GetHistoryForTalkOutline(history, 12));

                string talks = folder.File("talks.xml", Talks("<PublicTalk Number=\"12\" IssueDate=\"2020-05-01\" Media=\"true\" />", "<PublicTalk Number=\"20\" IssueDate=\"2021-06-01\" Media=\"false\" />"));
                library.GetOutlineDateAndMediaClassification(talks, 12, out DateTime issued, out bool media);
                Assert.Equal(new DateTime(2020, 5, 1), issued);
                Assert.True(media);
                library.GetOutlineDateAndMediaClassification(talks, 99, out issued, out media);
                // An unknown number returns the placeholder date these files use for never.
                Assert.Equal(new DateTime(1900, 1, 1), issued);
                Assert.True(library.TalkOutlineHasMedia(talks, 12));
                Assert.False(library.TalkOutlineHasMedia(talks, 20));

                // The language element starts empty, so SetOutlineInfo must create the entry.
                string info = folder.File("info.xml", Talks());
                library.SetOutlineInfo(info, 12, "en", true, new DateTime(2024, 3, 1), "note", 2, new DateTime(2023, 1, 1));
                library.GetOutlineInfo(info, 12, "en", out bool excluded, out DateTime from, out string note, out int heard, out DateTime last);
                Assert.Equal((true, new DateTime(2024, 3, 1), "note", 2, new DateTime(2023, 1, 1)), (excluded, from, note, heard, last));
                library.GetOutlineInfo(info, 12, "en", out DatabaseManagers.OutlineInfo outline);
                Assert.Equal((true, new DateTime(2024, 3, 1), "note", 2, new DateTime(2023, 1, 1)), (outline.Excluded, outline.DateExcludedFrom, outline.Note, outline.NumTimesHeard, outline.DateLastHeard));
                library.GetOutlineInfo(info, 20, "en", out outline);
                // Talk 20 has no entry, so the defaults come back: not excluded, zero times heard
                // and the placeholder date.
                Assert.Equal((false, 0, new DateTime(1900, 1, 1)), (outline.Excluded, outline.NumTimesHeard, outline.DateLastHeard));
            }
        }

        [Fact]
        public void SetOutlineInfo_InsertsNewNumbersInOrderAndUpdatesExistingOnes()
        {
            using (var folder = new TempFolder())
            {
                // Talks 3 and 5 exist; 4 and 1 must be inserted in numeric order, while 5 is
                // updated in place.
                string info = folder.File("info.xml", Talks(Info(3, false, "1900-01-01", "", 0, "1900-01-01"), Info(5, false, "1900-01-01", "", 1, "2020-01-01")));
                var library = new MSAToolsLibraryClass();

                library.SetOutlineInfo(info, 4, "en", false, new DateTime(1900, 1, 1), "", 4, new DateTime(2024, 4, 4));
                library.SetOutlineInfo(info, 1, "en", false, new DateTime(1900, 1, 1), "", 1, new DateTime(2024, 1, 1));
                library.SetOutlineInfo(info, 5, "en", false, new DateTime(1900, 1, 1), "", 6, new DateTime(2024, 5, 5));

                Assert.Equal(new[] { "1:1:2024-01-01", "3:0:1900-01-01", "4:4:2024-04-04", "5:6:2024-05-05" }, Numbers(info));
            }
        }

        [Fact]
        public void DatabaseVersionNumbers_AreReadOrFallBackToOne()
        {
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // A culture that writes decimals with a comma shows that version strings such as 3.5
            // are read independently of culture; finally restores the thread's culture for later
            // tests.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                using (var folder = new TempFolder())
                {
                    var library = new MSAToolsLibraryClass();
                    string languages = folder.File("languages.xml", "<Databases><Database Language=\"en\" Version=\"3.5\" /><Database Language=\"de\" Version=\"x\" /><Database Language=\"fr\" /></Databases>");

                    Assert.Equal(2.5, library.GetDatabaseVersionNumber(folder.File("versioned.xml", "<PublicTalkTitles Version=\"2.5\" />")));
                    Assert.Equal(1.0, library.GetDatabaseVersionNumber(folder.File("plain.xml", "<PublicTalkTitles />")));
                    // A non-numeric version, a missing attribute and a missing file all fall back
                    // to 1.0.
                    Assert.Equal(1.0, library.GetDatabaseVersionNumber(folder.File("bad.xml", "<PublicTalkTitles Version=\"new\" />")));
                    Assert.Equal(1.0, library.GetDatabaseVersionNumber(folder.File("missing.xml")));
                    Assert.Equal(3.5, library.GetLatestDatabaseVersionNumberForLanguage(languages, "en"));
                    // A language with a bad version, one without a version and one absent from the
                    // file all give 1.0.
                    Assert.Equal(1.0, library.GetLatestDatabaseVersionNumberForLanguage(languages, "de"));
                    Assert.Equal(1.0, library.GetLatestDatabaseVersionNumberForLanguage(languages, "fr"));
                    Assert.Equal(1.0, library.GetLatestDatabaseVersionNumberForLanguage(languages, "es"));
                }
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void UpdatePublicTalkInfo_AddsEachMissingNumberOnceInOrder()
        {
            using (var folder = new TempFolder())
            {
                // Formatted the way the info file stores dates, so Numbers' output can be compared
                // as text.
                string heard = DateTime.Today.AddDays(-10).ToString("yyyy-MM-dd");
                string talks = folder.File("talks.xml", Talks("<PublicTalk Number=\"3\" />", "<PublicTalk Number=\"12\" />", "<PublicTalk Number=\"20\" />"));
                string info = folder.File("info.xml", Talks(Info(3, false, "1900-01-01", "", 1, "2020-02-02")));
                string history = folder.File("history.xml", $"<AssignmentHistory><W20240101><PublicTalkInfo><PublicTalkNumber>12</PublicTalkNumber><MeetingDate>{heard}</MeetingDate></PublicTalkInfo></W20240101></AssignmentHistory>");
                var library = new MSAToolsLibraryClass();

                // Talk 3 keeps its values, 12 gains count 1 and the history date, and 20 is added
                // with zero and the placeholder.
                library.UpdatePublicTalkInfo(talks, info, history, "en");

                string[] expected = { "3:1:2020-02-02", "12:1:" + heard, "20:0:1900-01-01" };
                Assert.Equal(expected, Numbers(info));
                // A second run adds nothing and changes nothing, so each missing number is
                // inserted once.
                library.UpdatePublicTalkInfo(talks, info, history, "en");
                Assert.Equal(expected, Numbers(info));
            }
        }
    }
}
