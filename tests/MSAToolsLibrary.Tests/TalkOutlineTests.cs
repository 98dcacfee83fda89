using System;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace MSAToolsLibrary.Tests
{
    /// <summary>
    /// Job 17: talk outlines, their info file and the history of who gave them.
    /// </summary>
    public class TalkOutlineTests
    {
        private static string Talks(params string[] talks)
        {
            return "<PublicTalkTitles><en>" + string.Concat(talks) + "</en></PublicTalkTitles>";
        }

        private static string Info(int number, bool excluded, string from, string note, int heard, string last)
        {
            return $"<PublicTalk Number=\"{number}\" Excluded=\"{excluded.ToString().ToLower()}\" ExcludedFromDate=\"{from}\" Note=\"{note}\" TimesHeard=\"{heard}\" LastHeard=\"{last}\" />";
        }

        private static string[] Numbers(string path)
        {
            return XDocument.Load(path).Descendants("PublicTalk").Select(e => (string)e.Attribute("Number") + ":" + (string)e.Attribute("TimesHeard") + ":" + (string)e.Attribute("LastHeard")).ToArray();
        }

        [Fact]
        public void UpdatePublicTalkInfo_AddsEachMissingNumberOnceInOrder()
        {
            using (var folder = new TempFolder())
            {
                string heard = DateTime.Today.AddDays(-10).ToString("yyyy-MM-dd");
                string talks = folder.File("talks.xml", Talks("<PublicTalk Number=\"3\" />", "<PublicTalk Number=\"12\" />", "<PublicTalk Number=\"20\" />"));
                string info = folder.File("info.xml", Talks(Info(3, false, "1900-01-01", "", 1, "2020-02-02")));
                string history = folder.File("history.xml", $"<AssignmentHistory><W20240101><PublicTalkInfo><PublicTalkNumber>12</PublicTalkNumber><MeetingDate>{heard}</MeetingDate></PublicTalkInfo></W20240101></AssignmentHistory>");
                var library = new MSAToolsLibraryClass();

                library.UpdatePublicTalkInfo(talks, info, history, "en");

                string[] expected = { "3:1:2020-02-02", "12:1:" + heard, "20:0:1900-01-01" };
                Assert.Equal(expected, Numbers(info));
                library.UpdatePublicTalkInfo(talks, info, history, "en");
                Assert.Equal(expected, Numbers(info));
            }
        }
    }
}
