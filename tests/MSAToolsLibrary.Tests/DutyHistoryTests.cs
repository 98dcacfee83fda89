/*
 * Tests the duty assignment history of MSAToolsLibraryClass by adding entries, saving, rereading
 * with a fresh instance, and comparing lookup results reduced to name@MMdd strings. Across the
 * tests, the second integer array given to AddDutyAssignments decides which IndexType finds an
 * entry: 0 with Fixed, 1 with CustomFixed and 2 with Custom.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Xunit;
using MSAToolsLibrary.SRRAssignmentHistory;

namespace MSAToolsLibrary.Tests
{
    /// <summary>
    /// The duty assignment history file and the lookups on it.
    /// </summary>
    public class DutyHistoryTests
    {
        private static readonly DateTime First = new DateTime(2024, 1, 7);
        private static readonly DateTime Second = new DateTime(2024, 1, 14);
        /// <summary>
        /// Default lookup limit, later than both dates. Lookups leave out entries on the limit
        /// date, as the check that uses Second as the limit shows.
        /// </summary>
        private static readonly DateTime Limit = new DateTime(2024, 2, 1);

        private static MSAToolsLibraryClass Open(string path)
        {
            var library = new MSAToolsLibraryClass();
            library.SetDutyAssignmentHistoryPath(path);
            Assert.True(library.ReadDutyAssignmentHistory());
            return library;
        }

        private static string[] Lookup(MSAToolsLibraryClass library, int template, int index, IndexType type, bool range, DateTime? limit = null)
        {
            return library.LookupDutyHistory(limit ?? Limit, template, index, type, range).Select(l => l.Name + "@" + l.Date.ToString("MMdd")).ToArray();
        }

        [Fact]
        public void DutyHistory_IsSavedReadLookedUpAndEditedByName()
        {
            using (var folder = new TempFolder())
            {
                string path = folder.File("duties.xml");
                var library = new MSAToolsLibraryClass();
                library.SetDutyAssignmentHistoryPath(path);
                // Template 1 on First gets Al at 6 and Bo at 8 as fixed entries, and Cy at 3 as a
                // custom entry.
                Assert.True(library.AddDutyAssignments(First, "W20240101", 1, AssignmentMode.Weekly, new[] { 6, 8, 3 }, new[] { 0, 0, 2 }, new[] { "Al", "Bo", "Cy" }));
                Assert.True(library.AddDutyAssignments(Second, "W20240108", 1, AssignmentMode.Midweek, new[] { 7 }, new[] { 0 }, new[] { "Al" }));
                Assert.False(library.AddDutyAssignments(Second, "W20240108", 1, AssignmentMode.Midweek, new[] { 9 }, new[] { 0 }, new[] { "Di" }));
                // A second entry for the same template and date is refused, even at 19:00 on that
                // day, so only the date part is compared.
                Assert.False(library.AddDutyAssignments(Second.AddHours(19), "W20240108", 1, AssignmentMode.Midweek, new[] { 9 }, new[] { 0 }, new[] { "Di" }));
                Assert.True(library.SaveDutyAssignmentHistory());

                library = Open(path);
                // With range true, index 6 also finds Bo at 8 and Al at 7, so the three indexes
                // act as one group; template 2 has no entries at all.
                Assert.Equal(new[] { "Bo@0107", "Al@0114" }, Lookup(library, 1, 6, IndexType.Fixed, true));
                Assert.Equal(new[] { "Cy@0107" }, Lookup(library, 1, 3, IndexType.Custom, false));
                Assert.Empty(Lookup(library, 2, 6, IndexType.Fixed, true));

                Assert.True(library.ReplaceNameInDutyHistoryForPublisher("Al", "Alan"));
                Assert.True(library.DeleteDutyHistoryForPublisher("Bo"));
                // The rename and the delete reach the file without a save. Alan now has entries on
                // both dates, and only the later one is listed.
                Assert.Equal(new[] { "Alan@0114" }, Lookup(Open(path), 1, 6, IndexType.Fixed, true));

                // A file that holds a template twice on one date keeps the first entry.
                XDocument file = XDocument.Load(path);
                // Moving the last entry onto First puts two template 1 entries on one date. After
                // the reread and save only the First entry remains, whose Alan is at 6, so the
                // result is Alan@0107.
                file.Descendants().Last(e => e.Name.LocalName == "DutyAssignmentEntry").SetAttributeValue("Date", "2024-01-07");
                file.Save(path);
                Assert.True(Open(path).SaveDutyAssignmentHistory());
                Assert.Equal(new[] { "Alan@0107" }, Lookup(Open(path), 1, 6, IndexType.Fixed, true));

                library.SetDutyAssignmentHistoryPath(folder.File("missing.xml"));
                Assert.False(library.ReadDutyAssignmentHistory());
                // After the failed read, the delete also reports false.
                Assert.False(library.DeleteDutyHistoryForPublisher("Alan"));
            }
        }

        [Fact]
        public void LookupDutyHistory_WidensFixedGroupsAndKeepsTheLatestDatePerName()
        {
            using (var folder = new TempFolder())
            {
                string path = folder.File("duties.xml");
                var library = new MSAToolsLibraryClass();
                library.SetDutyAssignmentHistoryPath(path);
                // Each index gets the name N plus the index, all fixed, to show which indexes a
                // range lookup groups together.
                int[] indexes = { 1, 4, 5, 6, 12, 13, 16, 17, 18, 19 };
                string[] names = indexes.Select(i => "N" + i).ToArray();
                library.AddDutyAssignments(First, "W20240101", 1, AssignmentMode.Weekly, indexes, new int[indexes.Length], names);
                library.AddDutyAssignments(Second, "W20240108", 1, AssignmentMode.Weekly, new[] { 4, 4 }, new[] { 0, 1 }, new[] { "N1", "Fixed Custom" });
                library.SaveDutyAssignmentHistory();
                library = Open(path);

                // Groups seen here: 1 with 4, 6 with 12, 13 with 16, 17 with 18 but not 19, and 5
                // alone. For index 1, N1 appears on both dates and only its Second entry is kept.
                // The Fixed Custom entry at 4 is not a fixed one, so it stays out.
                Assert.Equal(new[] { "N4@0107", "N1@0114" }, Lookup(library, 1, 1, IndexType.Fixed, true));
                Assert.Equal(new[] { "N6@0107", "N12@0107" }, Lookup(library, 1, 6, IndexType.Fixed, true));
                Assert.Equal(new[] { "N13@0107", "N16@0107" }, Lookup(library, 1, 13, IndexType.Fixed, true));
                Assert.Equal(new[] { "N17@0107", "N18@0107" }, Lookup(library, 1, 17, IndexType.Fixed, true));
                Assert.Equal(new[] { "N5@0107" }, Lookup(library, 1, 5, IndexType.Fixed, true));
                Assert.Equal(new[] { "N1@0107" }, Lookup(library, 1, 1, IndexType.Fixed, false));
                // With Second as the limit, N1's entry on that date is left out, so its First
                // entry is the one shown.
                Assert.Equal(new[] { "N1@0107", "N4@0107" }, Lookup(library, 1, 1, IndexType.Fixed, true, Second));
                Assert.Equal(new[] { "Fixed Custom@0114" }, Lookup(library, 1, 4, IndexType.CustomFixed, true));
            }
        }

        [Fact]
        public void PurgeHistory_RemovesByAgeDateRangeTemplateAndCustomIndex()
        {
            using (var folder = new TempFolder())
            {
                string path = folder.File("duties.xml");
                // The two dates sit on either side of the age cut-off PurgeHistory applies: Old is
                // removed and Recent is kept.
                DateTime old = DateTime.Today.AddDays(-2001);
                DateTime recent = DateTime.Today.AddDays(-1999);
                var library = new MSAToolsLibraryClass();
                library.SetDutyAssignmentHistoryPath(path);
                library.AddDutyAssignments(old, "W", 1, AssignmentMode.Weekly, new[] { 1 }, new[] { 0 }, new[] { "Old" });
                library.AddDutyAssignments(recent, "W", 1, AssignmentMode.Weekly, new[] { 1 }, new[] { 0 }, new[] { "Recent" });
                library.AddDutyAssignments(First, "W", 1, AssignmentMode.Weekly, new[] { 2, 2, 3 }, new[] { 2, 1, 2 }, new[] { "Custom", "Custom Fixed", "Other Custom" });
                library.AddDutyAssignments(Second, "W", 1, AssignmentMode.Weekly, new[] { 1 }, new[] { 0 }, new[] { "In Range" });
                library.AddDutyAssignments(Second.AddDays(1), "W", 1, AssignmentMode.Weekly, new[] { 1 }, new[] { 0 }, new[] { "After Range" });
                library.AddDutyAssignments(Second, "W", 2, AssignmentMode.Weekly, new[] { 1 }, new[] { 0 }, new[] { "Template 2" });
                library.SaveDutyAssignmentHistory();
                library = Open(path);

                Assert.True(library.PurgeHistory());
                // The range includes its end date, so In Range on Second goes while After Range, a
                // day later, stays.
                Assert.True(library.PurgeHistoryForDateRange(Second.AddDays(-1), Second, 1));
                Assert.True(library.PurgeHistoryForTemplate(2));
                // Removes only custom entries at index 2. Custom goes, while Custom Fixed at the
                // same index and Other Custom at 3 stay.
                Assert.True(library.PurgeHistoryForCustomAssignment(2));
                Assert.True(library.SaveDutyAssignmentHistory());

                library = Open(path);
                DateTime limit = DateTime.Today.AddDays(1);
                Assert.Equal(new[] { "Recent", "After Range" }, library.LookupDutyHistory(limit, 1, 1, IndexType.Fixed, false).Select(l => l.Name));
                Assert.Empty(library.LookupDutyHistory(limit, 2, 1, IndexType.Fixed, false));
                Assert.Empty(library.LookupDutyHistory(limit, 1, 2, IndexType.Custom, false));
                Assert.Equal(new[] { "Custom Fixed" }, library.LookupDutyHistory(limit, 1, 2, IndexType.CustomFixed, false).Select(l => l.Name));
                Assert.Equal(new[] { "Other Custom" }, library.LookupDutyHistory(limit, 1, 3, IndexType.Custom, false).Select(l => l.Name));
            }
        }
    }
}
