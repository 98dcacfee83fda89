using System;
using System.Linq;
using Xunit;
using MSAToolsLibrary.PublisherEntry;
using MSAToolsLibrary.PublisherEntry.AssignmentInfo;
using MSAToolsLibrary.PublisherEntry.DefaultExclusions;

namespace MSAToolsLibrary.Tests
{
    /// <summary>
    /// Jobs 1, 2, 3, 5, 11, 13 and 19: the publisher database and the lists drawn from it.
    /// </summary>
    public class PublisherTests
    {
        private static Publisher Add(MSAToolsLibraryClass library, string name, bool midweek = true, bool weekend = true, Gender gender = Gender.Male)
        {
            Assert.True(library.AddPublisher(name, "", gender, Appointed.NotAppointed, Serving.Publisher, true, midweek, weekend, new DateTime[0]));
            library.GetPublisher(name, out Publisher publisher, out bool found);
            Assert.True(found);
            return publisher;
        }

        [Fact]
        public void ReplaceNameInDictionary_RenamesThePublisherInListsAndFile()
        {
            using (var folder = new TempFolder())
            {
                var library = new MSAToolsLibraryClass();
                library.SetPathXML(folder.File("publishers.xml"), out long _);
                library.Test();

                Assert.True(library.ReplaceNameInDictionary("Andrew", "Andy"));
                Assert.False(library.ReplaceNameInDictionary("Nobody", "Somebody"));

                library.GetAllPublisherNames(out string[] names, true, DisplayPublisherMode.Everyone, "", -1);
                Assert.Equal(new[] { "Andy", "Finlay", "Joshua", "Paul", "Rachel" }, names);
                Assert.True(library.SavePublisherData());
                var reader = new MSAToolsLibraryClass();
                reader.SetPathXML(folder.File("publishers.xml"), out long _);
                Assert.True(reader.ReadPublisherData(out long _));
                Assert.True(reader.PublisherExists("Andy"));
                Assert.False(reader.PublisherExists("Andrew"));
                Assert.Equal("Andrew's Notes", reader.GetAllPublishers().Single(p => p.Name == "Andy").Notes);
            }
        }

        [Fact]
        public void FieldMinistryMeetings_AreKeptPerDayAndFoundByPosition()
        {
            using (var folder = new TempFolder())
            {
                var library = new MSAToolsLibraryClass();
                library.SetPathXML(folder.File("publishers.xml"), out long _);
                library.CreateDemoFieldMinistryMeetingDatabase();
                var reader = new MSAToolsLibraryClass();
                reader.SetPathXML(folder.File("publishers.xml"), out long _);
                Assert.True(reader.ReadPublisherData(out long _));
                Assert.Equal(2, reader.MinistryMeetingCount(DayOfWeek.Monday));

                reader.GetMinistryMeeting(DayOfWeek.Monday, 1, out var meeting, out bool found);
                Assert.True(found);
                Assert.Equal("Ms Joy", meeting.Conductor);
                Assert.Equal("16:00", meeting.TimeString);

                reader.AddMinistryMeeting(DayOfWeek.Monday, 2, "Mr Calm", "Hall", "map", new DateTime(2024, 1, 1, 18, 15, 0));
                reader.AddMinistryMeeting(DayOfWeek.Monday, 3, "Ms Able", "Park", "", new DateTime(2024, 1, 1, 11, 0, 0));
                reader.GetMinistryMeeting(DayOfWeek.Monday, 1, out meeting, out found);
                Assert.Equal("Mr Calm", meeting.Conductor);
                Assert.Equal(3, reader.MinistryMeetingCount(DayOfWeek.Monday));

                reader.GetMinistryMeeting(DayOfWeek.Monday, 3, out meeting, out found);
                Assert.False(found);
                Assert.Null(meeting);

                reader.DeleteAllMeetingsForDay(DayOfWeek.Tuesday);
                Assert.Equal(0, reader.MinistryMeetingCount(DayOfWeek.Tuesday));
                reader.GetMinistryMeeting(DayOfWeek.Tuesday, 0, out meeting, out found);
                Assert.False(found);
                Assert.Null(meeting);
                Assert.Equal(1, reader.MinistryMeetingCount(DayOfWeek.Friday));

                reader.DeleteAllMinistryMeetings();
                Assert.Equal(0, reader.MinistryMeetingCount(DayOfWeek.Friday));
            }
        }

        [Fact]
        public void GetAvailablePublisherNames2_AllModeNeedsBothDaysAndNoAllExclusion()
        {
            var library = new MSAToolsLibraryClass();
            Add(library, "Both").SetCanUseFor(true, AssignmentType.Prayer);
            Add(library, "Midweek Only", weekend: false).SetCanUseFor(true, AssignmentType.Prayer);
            Add(library, "No Prayer");
            Publisher excluded = Add(library, "Excluded All");
            excluded.SetCanUseFor(true, AssignmentType.Prayer);
            excluded.SetDefaultExclusionModeForAssignment(AssignmentType.Prayer, -1, 0, DefaultExcludeMode.All);
            Publisher midweekExcluded = Add(library, "Excluded Midweek");
            midweekExcluded.SetCanUseFor(true, AssignmentType.Prayer);
            midweekExcluded.SetDefaultExclusionModeForAssignment(AssignmentType.Prayer, -1, 0, DefaultExcludeMode.Midweek);

            string[] names = library.GetAvailablePublisherNames2(new DateTime(2030, 1, 1), AssignmentType.Prayer, -1, 0, ListMode.All);

            Assert.Equal(new[] { "Both", "Excluded Midweek" }, names);
        }
    }
}
