using System;
using System.Linq;
using Xunit;
using MSAToolsLibrary.PublisherEntry.AssignmentInfo;

namespace MSAToolsLibrary.Tests
{
    /// <summary>
    /// Job 7: meeting history queries on a history file of two weeks, W20240101 and W20240115.
    /// </summary>
    public class HistoryTests
    {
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
    <PrayerOpen>Pete</PrayerOpen>
    <PrayerClose>Paula</PrayerClose>
    <CBSConductor>Con</CBSConductor>
    <CBSReader>Ray</CBSReader>
    <Items><Name>Treas</Name><Name>Gems</Name><Name>Reader</Name><Name>Liv A</Name><Name>Liv B</Name><Name></Name></Items>
    <StudentItems>
      <Item><Name Counsel=""7"">O'Neil</Name><Type>Talk</Type></Item>
      <Item><Name>Other</Name><Type>Reading</Type></Item>
    </StudentItems>
    <Teaching><Name Class=""0"">Main Teach</Name><Name Class=""1"">Aux Teach</Name><Name Class=""2"">Aux2 Teach</Name></Teaching>
    <Teaching2><Name Class=""0"">Second Teach</Name><Name>No Class</Name></Teaching2>
    <PublicTalkInfo>
      <MeetingDate>2024-01-21</MeetingDate><PublicTalkNumber>20</PublicTalkNumber>
      <PublicTalkSpeaker>Sam Speaker</PublicTalkSpeaker><PublicTalkCongregation>North</PublicTalkCongregation>
      <PublicTalkSpeaker2>Sam Speaker</PublicTalkSpeaker2>
      <PublicTalkChairman>Will</PublicTalkChairman><PrayerOpen>Wes</PrayerOpen><PrayerClose>Walt</PrayerClose>
      <WatchtowerConductor>Wat</WatchtowerConductor><WatchtowerReader>Red</WatchtowerReader><Misc></Misc>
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

                DiscussionItem[] items = library.ExtractFutureDiscussionItems(Week1, folder.File("history.xml", History));

                Assert.Equal(new[] { "Main Teach/0", "Aux Teach/1", "Aux2 Teach/2", "Second Teach/0" }, items.Select(i => i.Name + "/" + i.Location));
                Assert.All(items, i => Assert.Equal(Week2, i.Week));
            }
        }
    }
}
