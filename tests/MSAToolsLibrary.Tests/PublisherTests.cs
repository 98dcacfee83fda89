/*
 * Covers the publisher database held by MSAToolsLibraryClass: adding and editing entries, saving
 * to and reading from XML, filtering names for assignments, custom-assignment lists, default
 * exclusions, version upgrades, field service groups, renaming and field ministry meetings. Two
 * helpers shorten setup: Add creates a publisher and returns the stored object, and Reader opens
 * the saved file in a fresh library so a test can prove a change reached disk. Publishers returned
 * by GetPublisher are edited in place and the library's lists reflect the change with no further
 * call, which several tests rely on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Xunit;
using MSAToolsLibrary.PublisherEntry;
using MSAToolsLibrary.PublisherEntry.AssignmentInfo;
using MSAToolsLibrary.PublisherEntry.DefaultExclusions;

namespace MSAToolsLibrary.Tests
{
    /// <summary>
    /// The publisher database and the lists drawn from it.
    /// </summary>
    public class PublisherTests
    {
        /// <summary>
        /// Adds a not-appointed publisher with demonstrations on and no unavailable dates, then
        /// fetches the instance the library holds; later edits to that object change the library's
        /// own data directly.
        /// </summary>
        private static Publisher Add(MSAToolsLibraryClass library, string name, bool midweek = true, bool weekend = true, Gender gender = Gender.Male)
        {
            Assert.True(library.AddPublisher(name, "", gender, Appointed.NotAppointed, Serving.Publisher, true, midweek, weekend, new DateTime[0]));
            library.GetPublisher(name, out Publisher publisher, out bool found);
            Assert.True(found);
            return publisher;
        }

        /// <summary>
        /// Fails the test unless the file reads back, so assertions made on the result check what
        /// was saved, not what is still in memory.
        /// </summary>
        private static MSAToolsLibraryClass Reader(string path)
        {
            var reader = new MSAToolsLibraryClass();
            reader.SetPathXML(path, out long _);
            Assert.True(reader.ReadPublisherData(out long _));
            return reader;
        }

        [Fact]
        public void PublisherDatabase_KeepsPublishersThroughSaveAndRead()
        {
            using (var folder = new TempFolder())
            {
                var library = new MSAToolsLibraryClass();
                // The test expects 1 from SetPathXML when the file does not exist yet.
                library.SetPathXML(folder.File("publishers.xml"), out long result);
                Assert.Equal(1, result);
                // Test() loads five sample publishers; the exported names further down list them,
                // one of which is deleted below.
                library.Test();
                DateTime future = new DateTime(2099, 5, 1);
                // The arguments after serving are the demonstrations flag and then midweek and
                // weekend availability, which the checks after reading confirm: demonstrations
                // false, midweek true, weekend false.
                Assert.True(library.AddPublisher("Zoe", "notes", Gender.Female, Appointed.NotAppointed, Serving.RegularPioneer, false, true, false, new DateTime[0]));
                // A second add under an existing name returns false and leaves the first entry as
                // it was, as the later gender and serving checks show.
                Assert.False(library.AddPublisher("Zoe", "", Gender.Male, Appointed.Elder, Serving.Publisher, true, true, true, new DateTime[0]));
                library.SetPublisherNotes("Zoe", "new notes");
                // One date lies in the past and one in the future; after saving and reading only
                // the future date remains, so past unavailable dates are dropped.
                library.SetPublisherDatesNotAvailable("Zoe", new[] { DateTime.Today.AddDays(-1), future });
                library.DeletePublisher("Finlay");
                Assert.True(library.SavePublisherData());

                var reader = new MSAToolsLibraryClass();
                reader.SetPathXML(folder.File("publishers.xml"), out long _);
                Assert.True(reader.ReadPublisherData(out long count));
                // Five samples plus the new entry minus the deleted one gives five.
                Assert.Equal(5, count);
                Assert.Equal(5, reader.GetAllPublishers().Length);
                Assert.False(reader.PublisherExists("Finlay"));
                reader.GetPublisher("Zoe", out Publisher zoe, out bool found);
                Assert.True(found);
                Assert.Equal(Gender.Female, zoe.Gender);
                Assert.Equal(Serving.RegularPioneer, zoe.ServingAs);
                Assert.Equal("new notes", zoe.Notes);
                Assert.True(zoe.Availability.Midweek);
                Assert.False(zoe.Availability.Weekend);
                Assert.False(zoe.Assignments.UseForDemonstrations);
                Assert.Equal(new[] { future }, zoe.Availability.GetDatesNotAvailable());
                // An unknown name gives found false and a null publisher rather than an exception.
                reader.GetPublisher("Nobody", out Publisher nobody, out found);
                Assert.False(found);
                Assert.Null(nobody);
                // A whole new dictionary is assigned, and PublisherExists sees the added key, so
                // lookups read whatever dictionary is assigned at the time of the call.
                reader.PublisherData.PublisherDictionary = new Dictionary<string, Publisher>(reader.PublisherData.PublisherDictionary) { ["Extra"] = new Publisher { Name = "Extra" } };
                Assert.True(reader.PublisherExists("Extra"));

                // A file that holds a publisher twice keeps the first.
                XDocument file = XDocument.Load(folder.File("publishers.xml"));
                XElement first = file.Descendants().First(e => e.Name.LocalName == "Publisher");
                // The copied element repeats a name already in the file; reading still succeeds,
                // and after a save and a second read there are still five entries, so the copy is
                // not written back.
                first.AddAfterSelf(new XElement(first));
                file.Save(folder.File("publishers.xml"));
                Assert.True(Reader(folder.File("publishers.xml")).SavePublisherData());
                Assert.Equal(5, Reader(folder.File("publishers.xml")).GetAllPublishers().Length);

                reader.SetPathXML(folder.File("missing.xml"), out long _);
                // A missing file makes the read fail and reports a count of zero.
                Assert.False(reader.ReadPublisherData(out count));
                Assert.Equal(0, count);
                reader.SetPathXML(folder.File("no-such-folder/publishers.xml"), out long _);
                // A target folder that does not exist makes the save return false instead of being
                // created.
                Assert.False(reader.SavePublisherData());
            }
        }

        [Fact]
        public void NamesForAnAssignment_FollowGroupAvailabilityAndFilters()
        {
            using (var folder = new TempFolder())
            {
                var library = new MSAToolsLibraryClass();
                library.SetPathXML(folder.File("publishers.xml"), out long _);
                DateTime meeting = new DateTime(2099, 1, 6);
                // Bob is used for prayer, available on both days and in the main congregation, and
                // serves as the baseline every list below should contain.
                Add(library, "Bob").SetCanUseFor(true, AssignmentType.Prayer);
                // Cal is midweek only and is moved from the congregation to the foreign-language
                // group, so he shows up only in group lists.
                Publisher cal = Add(library, "Cal", weekend: false);
                cal.SetCanUseFor(true, AssignmentType.Prayer);
                cal.AssignedToCongregation = false;
                cal.AssignedToForeignLanguageGroup = true;
                // Dan is weekend only, sits in group 2 and is marked unavailable on the meeting
                // date.
                Publisher dan = Add(library, "Dan", midweek: false);
                dan.SetCanUseFor(true, AssignmentType.Prayer);
                dan.GroupId = 2;
                library.SetPublisherDatesNotAvailable("Dan", new[] { meeting });
                // Eve is female and only used for student talks, so she is absent from every
                // prayer list.
                Add(library, "Eve", gender: Gender.Female).SetCanUseFor(true, AssignmentType.StudentTalk);

                // The third argument selects the foreign-language group instead of the
                // congregation, so Cal appears only when it is true.
                library.GetPublisherNames(AssignmentType.Prayer, out string[] names, false, true);
                Assert.Equal(new[] { "Bob", "Dan" }, names);
                library.GetPublisherNames(AssignmentType.Prayer, out names, true, true);
                Assert.Equal(new[] { "Cal" }, names);
                // Dan drops out because of his unavailable date, leaving only Bob of the
                // congregation members.
                library.GetAvailablePublisherNames(AssignmentType.Prayer, meeting.AddHours(19), out names, false, true);
                Assert.Equal(new[] { "Bob" }, names);
                // The Ex form splits by day availability: Dan is weekend only so he is missing
                // from the midweek list, and Cal is left out of both because the group flag is
                // false.
                library.GetPublisherNamesEx(AssignmentType.Prayer, out string[] midweek, out string[] weekend, false, true);
                Assert.Equal(new[] { "Bob" }, midweek);
                Assert.Equal(new[] { "Bob", "Dan" }, weekend);
                // Unlike the name lists, this includes Cal and leaves out Dan, so it applies the
                // unavailable date but not the congregation or group split.
                Assert.Equal(new[] { "Bob", "Cal" }, library.GetAvailablePublishers(AssignmentType.Prayer, meeting).Select(p => p.Name).OrderBy(n => n));
                // The last two arguments are a name filter and a group id, with -1 meaning no
                // group filter.
                library.GetAllPublisherNames(out names, true, DisplayPublisherMode.Congregation, "", -1);
                Assert.Equal(new[] { "Bob", "Dan", "Eve" }, names);
                library.GetAllPublisherNames(out names, true, DisplayPublisherMode.ForeignLanguageGroup, "", -1);
                Assert.Equal(new[] { "Cal" }, names);
                // The filter "A" matches Cal and Dan, which contain only a lower-case a, so the
                // match ignores case; Everyone mode brings in Cal from the group.
                library.GetAllPublisherNames(out names, true, DisplayPublisherMode.Everyone, "A", -1);
                Assert.Equal(new[] { "Cal", "Dan" }, names);
                // Group 2 holds only Dan.
                library.GetAllPublisherNames(out names, true, DisplayPublisherMode.Everyone, "", 2);
                Assert.Equal(new[] { "Dan" }, names);
                Assert.Equal(new[] { "Bob", "Cal", "Dan" }, library.GetPersonnelNames(true));

                Assert.True(library.SavePublisherData());
                // After saving, the count of one matches Cal, the only publisher moved to the
                // foreign-language group.
                Assert.Equal(1, library.ForeignLanguageGroupPublisherCount());
            }
        }

        [Fact]
        public void CustomAssignmentLists_RemoveLimitAndDeduplicate()
        {
            var library = new MSAToolsLibraryClass();
            Publisher ann = Add(library, "Ann");
            // The indices are out of order and 2 appears twice, so the later steps show which copy
            // survives and that order is kept.
            foreach (int index in new[] { 2, 0, 2, 1, 5 })
            {
                ann.Assignments.CustomAssignments.Add(new CustomAssignment { Index = index });
            }

            // Passing an index to SetCanUseFor adds that custom slot; Ben is midweek only, which
            // shapes the split lists below.
            Add(library, "Ben", weekend: false).SetCanUseFor(true, AssignmentType.Custom, 1);
            library.GetCustomPublisherNames(1, out string[] names, true);
            Assert.Equal(new[] { "Ann", "Ben" }, names);
            library.GetCustomPublisherNamesEx(1, out string[] midweek, out string[] weekend, true);
            Assert.Equal(new[] { "Ann", "Ben" }, midweek);
            // Ann has both days, Ben only midweek, so only Ann is in the weekend list.
            Assert.Equal(new[] { "Ann" }, weekend);

            // The second 2 is removed and the rest keep insertion order: 2, 0, 2, 1, 5 becomes 2,
            // 0, 1, 5.
            library.RemoveDuplicateCustomAssignmentFromPublishers();
            Assert.Equal(new[] { 2, 0, 1, 5 }, ann.Assignments.CustomAssignments.Select(c => c.Index));
            // With a limit of 2, index 5 is removed but 2 stays, so only indices greater than the
            // limit are dropped.
            library.SetCustomAssignmentLimitForPublishers(2);
            Assert.Equal(new[] { 2, 0, 1 }, ann.Assignments.CustomAssignments.Select(c => c.Index));
            // Removing index 1 does not renumber the others, since 2 is still 2 afterwards, and
            // Ben loses the slot too, as the empty list shows.
            library.RemoveCustomAssignmentFromPublishers(1);
            Assert.Equal(new[] { 2, 0 }, ann.Assignments.CustomAssignments.Select(c => c.Index));
            library.GetCustomPublisherNames(1, out names, true);
            Assert.Empty(names);
        }

        [Fact]
        public void GetAvailablePublisherNames2_DayModesApplyTheirOwnExclusionPerScheduleType()
        {
            var library = new MSAToolsLibraryClass();
            DateTime meeting = new DateTime(2099, 1, 6);
            Publisher notWeekend = Add(library, "Not Weekend");
            notWeekend.SetCanUseFor(true, AssignmentType.Custom, 4);
            // The arguments are assignment type, custom index, schedule type and mode; this
            // publisher is excluded from weekend meetings for schedule type 1.
            notWeekend.SetDefaultExclusionModeForAssignment(AssignmentType.Custom, 4, 1, DefaultExcludeMode.Weekend);
            Publisher notMidweek = Add(library, "Not Midweek");
            notMidweek.SetCanUseFor(true, AssignmentType.Custom, 4);
            notMidweek.SetDefaultExclusionModeForAssignment(AssignmentType.Custom, 4, 1, DefaultExcludeMode.Midweek);
            // Weekend Only has no exclusion but is not available midweek, and Other Custom uses a
            // different index, so neither can appear in midweek lists for index 4.
            Add(library, "Weekend Only", midweek: false).SetCanUseFor(true, AssignmentType.Custom, 4);
            Add(library, "Other Custom").SetCanUseFor(true, AssignmentType.Custom, 5);

            // For schedule type 1 in midweek mode the publisher excluded from midweek drops out,
            // leaving only Not Weekend.
            Assert.Equal(new[] { "Not Weekend" }, library.GetAvailablePublisherNames2(meeting, AssignmentType.Custom, 4, 1, ListMode.Midweek));
            // In weekend mode the weekend exclusion applies instead, and Weekend Only now
            // qualifies.
            Assert.Equal(new[] { "Not Midweek", "Weekend Only" }, library.GetAvailablePublisherNames2(meeting, AssignmentType.Custom, 4, 1, ListMode.Weekend));
            // Schedule type 2 has no exclusions, so both excluded publishers return: exclusions
            // are keyed by schedule type.
            Assert.Equal(new[] { "Not Midweek", "Not Weekend" }, library.GetAvailablePublisherNames2(meeting, AssignmentType.Custom, 4, 2, ListMode.Midweek));

            // Clearing custom index 4 from the exclusions lifts both, so the type-1 midweek list
            // holds both again.
            library.RemoveCustomAssignmentFromDefaultExclusions(4);
            Assert.Equal(new[] { "Not Midweek", "Not Weekend" }, library.GetAvailablePublisherNames2(meeting, AssignmentType.Custom, 4, 1, ListMode.Midweek));
            notMidweek.SetDefaultExclusionModeForAssignment(AssignmentType.Custom, 4, 1, DefaultExcludeMode.Midweek);
            // The midweek exclusion is set again, then schedule type 2 is cleared; that entry is
            // for type 1, so it still applies.
            library.RemoveScheduleTypeFromDefaultExclusions(2);
            Assert.Equal(new[] { "Not Weekend" }, library.GetAvailablePublisherNames2(meeting, AssignmentType.Custom, 4, 1, ListMode.Midweek));
            // Clearing type 1 empties this publisher's exclusion list entirely.
            library.RemoveScheduleTypeFromDefaultExclusions(1);
            Assert.Empty(notMidweek.Availability.DefaultExclusions);
            Assert.Equal(new[] { "Not Midweek", "Not Weekend" }, library.GetAvailablePublisherNames2(meeting, AssignmentType.Custom, 4, 1, ListMode.Midweek));
        }

        [Fact]
        public void PublisherDatabaseVersions_UpgradeStepByStepAndSave()
        {
            using (var folder = new TempFolder())
            {
                string path = folder.File("publishers.xml");
                var library = new MSAToolsLibraryClass();
                library.SetPathXML(path, out long _);
                Add(library, "Stu").Assignments.UseFor(AssignmentType.Student);
                Publisher ollie = Add(library, "Ollie");
                ollie.Assignments.UseFor(AssignmentType.OCLM);
                Add(library, "Sis", gender: Gender.Female);
                // A library that has never read or written a file reports version -1.
                Assert.Equal(-1, library.GetVersion());

                // The upgrade to version 2 is written to disk, as a fresh reader shows; students
                // also become assistants and the single OCLM flag expands into its three parts.
                Assert.True(library.UpgradePublisherDatabase());
                Assert.Equal(2, Reader(path).GetVersion());
                library.GetPublisher("Stu", out Publisher stu, out bool _);
                Assert.True(stu.CanUseFor(AssignmentType.Assistant));
                Assert.False(ollie.CanUseFor(AssignmentType.Assistant));
                Assert.True(ollie.CanUseFor(AssignmentType.OCLMTreasures) && ollie.CanUseFor(AssignmentType.OCLMGems) && ollie.CanUseFor(AssignmentType.OCLMLiving));
                Assert.False(stu.CanUseFor(AssignmentType.OCLMGems));

                // Version 3 splits student work into talk, Bible reading and discussion, and
                // sisters receive only discussion.
                Assert.True(library.UpgradePublisherDatabaseToVersion3(true));
                Assert.Equal(3, Reader(path).GetVersion());
                library.GetPublisher("Sis", out Publisher sis, out bool _);
                Assert.True(stu.CanUseFor(AssignmentType.StudentTalk) && stu.CanUseFor(AssignmentType.StudentBibleReading) && stu.CanUseFor(AssignmentType.StudentDiscussion));
                Assert.True(sis.CanUseFor(AssignmentType.StudentDiscussion));
                Assert.False(sis.CanUseFor(AssignmentType.StudentTalk) || sis.CanUseFor(AssignmentType.StudentBibleReading));

                foreach (int index in new[] { 2, 0, 2, 5 })
                {
                    ollie.Assignments.CustomAssignments.Add(new CustomAssignment { Index = index });
                }

                // With argument 2 the saved result lists Ollie for custom index 2 and keeps 2 and
                // 0 from 2, 0, 2, 5: the duplicate and the index above 2 are both gone.
                Assert.True(library.UpgradePublisherDatabaseToVersion4(2));
                var reader = Reader(path);
                Assert.Equal(4, reader.GetVersion());
                reader.GetCustomPublisherNames(2, out string[] names, true);
                Assert.Equal(new[] { "Ollie" }, names);
                reader.GetPublisher("Ollie", out Publisher saved, out bool _);
                Assert.Equal(new[] { 2, 0 }, saved.Assignments.CustomAssignments.Select(c => c.Index));

                // SetVersion changes only the value in memory: it returns true and reports 7,
                // while a fresh reader still sees 4.
                Assert.True(reader.SetVersion(7));
                Assert.Equal(7, reader.GetVersion());
                Assert.Equal(4, Reader(path).GetVersion());
            }
        }

        [Fact]
        public void ExportPublisherNames_WritesTheSavedNamesSorted()
        {
            using (var folder = new TempFolder())
            {
                var library = new MSAToolsLibraryClass();
                library.SetPathXML(folder.File("publishers.xml"), out long _);
                library.Test();
                Assert.True(library.SavePublisherData());
                // Added after the save, so it exists only in memory.
                Add(library, "Unsaved");

                // Export takes the names from the saved file and writes them sorted; afterwards
                // the unsaved publisher is gone from the library, so export reloads the data from
                // disk.
                Assert.True(library.ExportPublisherNames(folder.File("names.xml")));

                var root = System.Xml.Linq.XElement.Load(folder.File("names.xml"));
                System.Xml.Linq.XNamespace ns = "http://www.dranelia.co.uk/msa";
                Assert.Equal(ns + "Names", root.Name);
                Assert.Equal(new[] { "Andrew", "Finlay", "Joshua", "Paul", "Rachel" }, root.Elements(ns + "Name").Select(e => e.Value));
                Assert.False(library.PublisherExists("Unsaved"));
            }
        }

        [Fact]
        public void FieldServiceGroups_AreAddedUpdatedCountedAndSaved()
        {
            using (var folder = new TempFolder())
            {
                var library = new MSAToolsLibraryClass();
                library.SetPathXML(folder.File("publishers.xml"), out long _);
                // Ids start at 1 and rise with each new group.
                Assert.Equal(1, library.AddFieldServiceGroup("North"));
                Assert.Equal(2, library.AddFieldServiceGroup("South"));
                Assert.Equal(3, library.AddFieldServiceGroup("East"));
                library.DeleteFieldServiceGroup(2);
                // Deleting id 2 leaves ids 1 and 3.
                Assert.Equal(2, library.FieldServiceGroupsCount());
                library.UpdateFieldServiceGroup(3, "Eastside");
                Add(library, "Bob").GroupId = 3;
                Add(library, "Cal").GroupId = 3;
                Assert.True(library.SavePublisherData());

                var reader = Reader(folder.File("publishers.xml"));
                int id = 0;
                string name = null;
                // The first argument is a position, not an id: position 1 holds the group with id
                // 3.
                reader.FieldServiceGroupInfo(1, ref id, ref name);
                Assert.Equal(3, id);
                Assert.Equal("Eastside", name);
                // Counts come from the GroupId values saved with each publisher; group 1 has none.
                Assert.Equal(2, reader.FieldServiceGroupPublisherCount(3));
                Assert.Equal(0, reader.FieldServiceGroupPublisherCount(1));
                reader.GetFieldServiceGroupsLists(out string[] names);
                Assert.Equal(new[] { "Eastside", "North" }, names);
            }
        }

        [Fact]
        public void AddFieldServiceGroup_HandsOutTheSmallestFreeId()
        {
            var library = new MSAToolsLibraryClass();
            library.AddFieldServiceGroup("A");
            library.AddFieldServiceGroup("B");
            library.AddFieldServiceGroup("C");
            library.AddFieldServiceGroup("D");
            // With ids 1 to 4 in use, removing 3 and 1 leaves gaps that are filled lowest first
            // before a new top id is used: 1, then 3, then 5.
            library.DeleteFieldServiceGroup(3);
            library.DeleteFieldServiceGroup(1);

            Assert.Equal(1, library.AddFieldServiceGroup("E"));
            Assert.Equal(3, library.AddFieldServiceGroup("F"));
            Assert.Equal(5, library.AddFieldServiceGroup("G"));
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
                // Renaming fails when the old name is missing or when the new name is already
                // taken.
                Assert.False(library.ReplaceNameInDictionary("Nobody", "Somebody"));
                Assert.False(library.ReplaceNameInDictionary("Paul", "Rachel"));

                library.GetAllPublisherNames(out string[] names, true, DisplayPublisherMode.Everyone, "", -1);
                // The renamed entry takes its place in the sorted list.
                Assert.Equal(new[] { "Andy", "Finlay", "Joshua", "Paul", "Rachel" }, names);
                Assert.True(library.SavePublisherData());
                var reader = Reader(folder.File("publishers.xml"));
                Assert.True(reader.PublisherExists("Andy"));
                Assert.False(reader.PublisherExists("Andrew"));
                // The notes stored under the old name travel with the entry to the new key in the
                // saved file.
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
                // The demo meetings are written to the file, since a fresh reader finds two on
                // Monday.
                library.CreateDemoFieldMinistryMeetingDatabase();
                var reader = Reader(folder.File("publishers.xml"));
                Assert.Equal(2, reader.MinistryMeetingCount(DayOfWeek.Monday));

                // The second argument is a zero-based position within the day.
                reader.GetMinistryMeeting(DayOfWeek.Monday, 1, out var meeting, out bool found);
                Assert.True(found);
                Assert.Equal("Ms Joy", meeting.Conductor);
                Assert.Equal("16:00", meeting.TimeString);

                reader.AddMinistryMeeting(DayOfWeek.Monday, 2, "Mr Calm", "Hall", "map", new DateTime(2024, 1, 1, 18, 15, 0));
                reader.AddMinistryMeeting(DayOfWeek.Monday, 3, "Ms Able", "Park", "", new DateTime(2024, 1, 1, 11, 0, 0));
                reader.GetMinistryMeeting(DayOfWeek.Monday, 1, out meeting, out found);
                Assert.Equal("Mr Calm", meeting.Conductor);
                Assert.Equal(3, reader.MinistryMeetingCount(DayOfWeek.Monday));

                // Position 3 lies past the end of three meetings, so found is false and the
                // meeting null.
                reader.GetMinistryMeeting(DayOfWeek.Monday, 3, out meeting, out found);
                Assert.False(found);
                Assert.Null(meeting);

                // Clearing Tuesday leaves other days alone: Friday still has one meeting.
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
            // This publisher's All entry stays in force; the later call for AssignmentType.None
            // with mode None does not cancel it.
            excluded.SetDefaultExclusionModeForAssignment(AssignmentType.None, -1, 0, DefaultExcludeMode.None);
            Publisher midweekExcluded = Add(library, "Excluded Midweek");
            midweekExcluded.SetCanUseFor(true, AssignmentType.Prayer);
            // A midweek-only exclusion does not count against ListMode.All.
            midweekExcluded.SetDefaultExclusionModeForAssignment(AssignmentType.Prayer, -1, 0, DefaultExcludeMode.Midweek);

            // All mode needs both midweek and weekend availability, so Midweek Only is left out;
            // No Prayer is not used for prayer at all.
            string[] names = library.GetAvailablePublisherNames2(new DateTime(2030, 1, 1), AssignmentType.Prayer, -1, 0, ListMode.All);

            Assert.Equal(new[] { "Both", "Excluded Midweek" }, names);
        }
    }
}
