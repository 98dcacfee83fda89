/*
 * Checks the history queries of MSAToolsLibraryClass against the History XML, which each test
 * writes to a temporary file, and the name replacements that rewrite such files. Weeks are
 * elements named W followed by a yyyyMMdd date. The Future queries take only weeks after the given
 * date, while the personnel queries pick the week a date falls in. A missing file gives null,
 * false, -1 or the current year, depending on the call.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Xunit;
using MSAToolsLibrary.PublisherEntry.AssignmentInfo;

namespace MSAToolsLibrary.Tests
{
    /// <summary>
    /// Meeting history queries on a history file of two weeks, W20240101 and W20240115.
    /// </summary>
    public class HistoryTests
    {
        /// <summary>
        /// W20240115 holds the edge cases: an empty AuxCounsellor2, an empty sixth Items name, a
        /// student name with both quote characters, a Teaching2 name without a Class, the same
        /// speaker as PublicTalkSpeaker and PublicTalkSpeaker2, and an empty Misc.
        /// </summary>
        internal const string History = @"<?xml version=""1.0"" encoding=""utf-8""?>
<AssignmentHistory>
  <W20240101>
    <Chairman>Early Chair</Chairman>
    <Items><Name>t</Name><Name>g</Name><Name>r</Name><Name>l1</Name><Name>l2</Name><Name>l3</Name></Items>
    <StudentItems><Item><Name Counsel=""2"">O'Neil</Name><Type>Reading</Type></Item></StudentItems>
    <Teaching><Name Class=""0"">Early Main</Name><Name Class=""1"">Early Aux</Name><Name Class=""2"">Early Aux2</Name></Teaching>
    <PublicTalkInfo><MeetingDate>2024-01-07</MeetingDate><PublicTalkNumber>12</PublicTalkNumber><PublicTalkSpeaker>Sam Speaker</PublicTalkSpeaker><PublicTalkCongregation>North</PublicTalkCongregation></PublicTalkInfo>
  </W20240101>
  <W20240115>
    <Chairman>Carl</Chairman>
    <AuxCounsellor1>Aux One</AuxCounsellor1>
    <AuxCounsellor2></AuxCounsellor2>
    <VideoConferenceHost>Hank</VideoConferenceHost>
    <ZoomAttendant>Zak</ZoomAttendant>
    <PrayerOpen>Pete</PrayerOpen>
    <PrayerClose>Paula</PrayerClose>
    <CBSConductor>Con</CBSConductor>
    <CBSReader>Ray</CBSReader>
    <Items><Name>Treas</Name><Name>Gems</Name><Name>Reader</Name><Name>Liv A</Name><Name>Liv B</Name><Name></Name></Items>
    <StudentItems>
      <Item><Name Counsel=""7"">O'Neil</Name><Type>Talk</Type></Item>
      <Item><Name>Other</Name><Type>Reading</Type></Item>
      <Item><Name>Jo 'Jay"" Doe</Name><Type>Talk</Type></Item>
    </StudentItems>
    <Teaching><Name Class=""0"">Main Teach</Name><Name Class=""1"">Aux Teach</Name><Name Class=""2"">Aux2 Teach</Name></Teaching>
    <Teaching2><Name Class=""0"">Second Teach</Name><Name>No Class</Name></Teaching2>
    <PublicTalkInfo>
      <MeetingDate>2024-01-21</MeetingDate><PublicTalkNumber>20</PublicTalkNumber>
      <PublicTalkSpeaker>Sam Speaker</PublicTalkSpeaker><PublicTalkCongregation>North</PublicTalkCongregation>
      <PublicTalkSpeaker2>Sam Speaker</PublicTalkSpeaker2>
      <PublicTalkChairman>Will</PublicTalkChairman><PrayerOpen>Wes</PrayerOpen><PrayerClose>Walt</PrayerClose>
      <WatchtowerConductor>Wat</WatchtowerConductor><WatchtowerReader>Red</WatchtowerReader><Misc></Misc><ZoomAttendant>Zia</ZoomAttendant>
      <AwayTalks><AwayTalk><Speaker>Away Al</Speaker><Congregation>South</Congregation><TalkNumber>5</TalkNumber><MeetingDate>2024-01-21</MeetingDate></AwayTalk></AwayTalks>
    </PublicTalkInfo>
  </W20240115>
</AssignmentHistory>";

        private static readonly DateTime Week1 = new DateTime(2024, 1, 1);
        private static readonly DateTime Week2 = new DateTime(2024, 1, 15);

        [Fact]
        public void ExtractFutureStudentHistory_GivesTheStudentsLaterWeeks()
        {
            using (var folder = new TempFolder())
            {
                var library = new MSAToolsLibraryClass();

                // Only W20240115 lies after January 8, so the earlier Reading is left out, and
                // Study 7 comes from the Counsel attribute.
                StudentItem[] items = library.ExtractFutureStudentHistory("O'Neil", new DateTime(2024, 1, 8), folder.File("history.xml", History));

                StudentItem item = Assert.Single(items);
                Assert.Equal("Talk", item.Type);
                Assert.Equal(Week2, item.Week);
                Assert.Equal(7, item.Study);
            }
        }

        [Fact]
        public void ExtractFutureDiscussionItems_GivesTeachingNamesWithTheirClass()
        {
            using (var folder = new TempFolder())
            {
                var library = new MSAToolsLibraryClass();

                // Week1 is not later than itself, so only W20240115 counts. Its Teaching names
                // come first and then Teaching2, where the name with no Class is dropped.
                DiscussionItem[] items = library.ExtractFutureDiscussionItems(Week1, folder.File("history.xml", History));

                Assert.Equal(new[] { "Main Teach/0", "Aux Teach/1", "Aux2 Teach/2", "Second Teach/0" }, items.Select(i => i.Name + "/" + i.Location));
                Assert.All(items, i => Assert.Equal(Week2, i.Week));
            }
        }

        [Fact]
        public void StudentHasFutureAssignmentHistory_LooksOnlyAfterTheWeek()
        {
            using (var folder = new TempFolder())
            {
                var library = new MSAToolsLibraryClass();
                string history = folder.File("history.xml", History);

                Assert.True(library.StudentHasFutureAssignmentHistory("O'Neil", Week1, history));
                // Nothing lies after Week2, so the same student now has no future history.
                Assert.False(library.StudentHasFutureAssignmentHistory("O'Neil", Week2, history));
                // A name holding both a double quote and an apostrophe must still match.
                Assert.True(library.StudentHasFutureAssignmentHistory("Jo 'Jay\" Doe", Week1, history));
                Assert.False(library.StudentHasFutureAssignmentHistory("Nobody", Week1, history));
                Assert.False(library.StudentHasFutureAssignmentHistory("O'Neil", Week1, folder.File("missing.xml")));
                Assert.Null(library.ExtractFutureStudentHistory("O'Neil", Week1, folder.File("missing.xml")));
            }
        }

        [Fact]
        public void ExtractFutureMeetings_ReadTheMidweekAndWeekendParts()
        {
            using (var folder = new TempFolder())
            {
                var library = new MSAToolsLibraryClass();
                string history = folder.File("history.xml", History);

                MidweekMeetingHistoryItem midweek = Assert.Single(library.ExtractFutureMidweekAssignments(Week1, history));
                Assert.Equal(Week2, midweek.Week);
                Assert.Equal(new[] { "Carl", "Aux One", "Hank", "Zak", "Pete", "Paula", "Con", "Ray" }, new[] { midweek.Chairman, midweek.AuxCounsellor1, midweek.Host, midweek.ZoomAttendant, midweek.OpeningPrayer, midweek.ConcludingPrayer, midweek.CBSConductor, midweek.CBSReader });
                // The six Items names map by position. Treasures1 and Treasures2 are the first
                // two, the third has no field here, and Living1 to Living3 are the last three,
                // with the empty sixth name giving an empty string.
                Assert.Equal(new[] { "Treas", "Gems", "Liv A", "Liv B", "" }, new[] { midweek.Treasures1, midweek.Treasures2, midweek.Living1, midweek.Living2, midweek.Living3 });
                Assert.Equal(new[] { "Main Teach", "Aux Teach", "Aux2 Teach" }, new[] { midweek.TeachingMain, midweek.TeachingAux1, midweek.TeachingAux2 });
                // A day earlier, W20240101 counts as later too, so both weeks come back.
                Assert.Equal(2, library.ExtractFutureMidweekAssignments(Week1.AddDays(-1), history).Length);

                WeekendMeetingHistoryItem weekend = Assert.Single(library.ExtractFutureWeekendMeetingHistoryItems(Week1, history));
                Assert.Equal(Week2, weekend.Week);
                Assert.Equal(new[] { "Will", "Wes", "Walt", "Sam Speaker", "Wat", "Red", "" }, new[] { weekend.Chairman, weekend.OpeningPrayer, weekend.ConcludingPrayer, weekend.HomeSpeaker, weekend.WatchtowerConductor, weekend.WatchtowerReader, weekend.Miscellaneous });
                Assert.Equal("Zia", weekend.ZoomAttendant);
                // The week has no interpreter element, so the field stays null.
                Assert.Null(weekend.Interpreter);
                Assert.Equal(1, weekend.AwayTalkCount());
                Assert.Equal("Away Al", weekend.GetAwayTalkSpeaker(0));
                Assert.Equal(new DateTime(2024, 1, 21), weekend.AwayTalks[0].MeetingDate);
                // A week with one Items name and one Teaching name gives null, not an empty
                // string, for the positions that are missing.
                MidweekMeetingHistoryItem shortWeek = Assert.Single(library.ExtractFutureMidweekAssignments(Week1, folder.File("short.xml", "<AssignmentHistory><W20240115><Items><Name>Treas</Name></Items><Teaching><Name Class=\"0\">Main</Name></Teaching></W20240115></AssignmentHistory>")));
                Assert.Equal(new[] { "Treas", null, null, "Main", null }, new[] { shortWeek.Treasures1, shortWeek.Treasures2, shortWeek.Living3, shortWeek.TeachingMain, shortWeek.TeachingAux1 });
                // The test expects null for a file whose only week element is Week1, whose name
                // carries no date.
                Assert.Null(library.ExtractFutureMidweekAssignments(Week1, folder.File("bad.xml", "<AssignmentHistory><Week1 /></AssignmentHistory>")));
            }
        }

        [Fact]
        public void MeetingPersonnel_IncludesOnlyTheAskedForParts()
        {
            using (var folder = new TempFolder())
            {
                var library = new MSAToolsLibraryClass();
                string history = folder.File("history.xml", History);

                // January 17 falls in the week of W20240115. The empty AuxCounsellor2 and the
                // empty sixth Items name are left out, and the three Teaching names are part of
                // the result too.
                string[] midweek = library.GetMeetingPersonnel(new DateTime(2024, 1, 17), history, AssignmentType.Chairman | AssignmentType.Prayer | AssignmentType.ConductorCBS | AssignmentType.OCLMTreasures | AssignmentType.OCLMLiving);
                Assert.Equal(new[] { "Carl", "Aux One", "Pete", "Paula", "Con", "Treas", "Liv A", "Liv B", "Main Teach", "Aux Teach", "Aux2 Teach" }, midweek);
                Assert.Equal(new[] { "Gems" }, library.GetMeetingPersonnel(new DateTime(2024, 1, 15), history, AssignmentType.OCLMGems));
                // CoHost adds no name for this week, so only the two prayers come back.
                Assert.Equal(new[] { "Pete", "Paula" }, library.GetMeetingPersonnel(Week2, history, AssignmentType.CoHost | AssignmentType.Prayer));

                // January 21 also maps to W20240115, whose weekend names sit in its
                // PublicTalkInfo; the empty Misc adds nothing.
                string[] weekend = library.GetWeekendMeetingPersonnel(new DateTime(2024, 1, 21), history, WeekendAssignmentType.Chairman | WeekendAssignmentType.Prayer | WeekendAssignmentType.Conductor | WeekendAssignmentType.Reader | WeekendAssignmentType.Misc | WeekendAssignmentType.AwaySpeaker);
                Assert.Equal(new[] { "Will", "Wes", "Wat", "Red", "Away Al" }, weekend);
                // No interpreter is recorded, so only the away speaker is returned.
                Assert.Equal(new[] { "Away Al" }, library.GetWeekendMeetingPersonnel(Week2, history, WeekendAssignmentType.Interpretor | WeekendAssignmentType.AwaySpeaker));
            }
        }

        [Fact]
        public void GetMaximumHistoryYear_TakesTheLastTalkOrThisYear()
        {
            using (var folder = new TempFolder())
            {
                var library = new MSAToolsLibraryClass();

                // 2024 comes from the file; with no file, the current year is returned.
                Assert.Equal(2024, library.GetMaximumHistoryYear(folder.File("history.xml", History)));
                Assert.Equal(DateTime.Now.Year, library.GetMaximumHistoryYear(folder.File("missing.xml")));
            }
        }

        [Fact]
        public void RenamesInXmlFiles_ChangeOnlyExactMatches()
        {
            using (var folder = new TempFolder())
            {
                var library = new MSAToolsLibraryClass();
                string document = folder.File("doc.xml", "<Root><A>Sam Speaker</A><B><C> Sam Speaker </C><D>Sam Speakers</D></B></Root>");
                string history = folder.File("history.xml", History);

                // Only whole values match, compared without surrounding spaces: ' Sam Speaker ' is
                // replaced, but 'Sam Speakers' is not.
                Assert.True(library.ReplaceNameInXMLDocument(document, "Sam Speaker", "Samuel"));
                Assert.Equal(new[] { "Samuel", "Samuel", "Sam Speakers" }, XDocument.Load(document).Root.Descendants().Where(e => !e.HasElements).Select(e => e.Value));
                Assert.False(library.ReplaceNameInXMLDocument(folder.File("missing.xml"), "Sam Speaker", "Samuel"));

                // Each call returns how many values it changed. Carl once as Chairman and Wes once
                // as a weekend PrayerOpen give 1 + 1 = 2. Repeating finds nothing and gives 0, and
                // a missing file gives -1.
                Assert.Equal(2, library.ReplaceTextInDatabase(history, new[] { "Chairman", "PrayerOpen" }, "Carl", "Karl") + library.ReplaceTextInDatabase(history, new[] { "PrayerOpen" }, "Wes", "West"));
                Assert.Equal(0, library.ReplaceTextInDatabase(history, new[] { "Chairman" }, "Carl", "Karl"));
                Assert.Equal(-1, library.ReplaceTextInDatabase(folder.File("missing.xml"), new[] { "Chairman" }, "Carl", "Karl"));

                // Only talks under the named congregation count. Every Sam Speaker entry is under
                // North, so South changes none and North changes three: PublicTalkSpeaker in both
                // weeks plus PublicTalkSpeaker2.
                Assert.Equal(0, library.UpdateSpeakerNameInHistoryDatabase(history, "South", "Sam Speaker", "Samuel"));
                Assert.Equal(3, library.UpdateSpeakerNameInHistoryDatabase(history, "North", "Sam Speaker", "Samuel"));
                Assert.Equal(-1, library.UpdateSpeakerNameInHistoryDatabase(folder.File("missing.xml"), "North", "Sam Speaker", "Samuel"));

                XDocument changed = XDocument.Load(history);
                // Early Chair and the midweek Pete were not matches, so they keep their values.
                Assert.Equal(new[] { "Early Chair", "Karl" }, changed.Descendants("Chairman").Select(e => e.Value));
                Assert.Equal(new[] { "Pete", "West" }, changed.Descendants("PrayerOpen").Select(e => e.Value));
                Assert.Equal(new[] { "Samuel", "Samuel", "Samuel" }, changed.Descendants().Where(e => e.Name.LocalName.StartsWith("PublicTalkSpeaker")).Select(e => e.Value));
            }
        }
    }
}
