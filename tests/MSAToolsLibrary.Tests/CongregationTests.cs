/*
 * Exercises the congregation database of MSAToolsLibraryClass against XML files in a temporary
 * folder. Each test builds congregations and speakers through the library, saves, and reopens the
 * file with a fresh instance to see what was kept. Open, Add and AddSpeaker wrap calls that report
 * success through out values, and they fail the test at once when a call does not succeed. Several
 * checks reopen the file after a rename, move, delete, update or import with no save in between,
 * so those calls are expected to write the file themselves.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Xunit;
using MSAToolsLibrary.DatabaseManagers;

namespace MSAToolsLibrary.Tests
{
    /// <summary>
    /// The congregation database, its speakers, meeting times, export and
    /// import.
    /// </summary>
    public class CongregationTests
    {
        /// <summary>
        /// Fails the test when the file cannot be read, so use it only on a path a save has already
        /// written; a missing file makes ReadCongregationDatabase return false.
        /// </summary>
        internal static MSAToolsLibraryClass Open(string path)
        {
            var library = new MSAToolsLibraryClass();
            library.SetCongregationDatabasePath(path, out long _);
            Assert.True(library.ReadCongregationDatabase(out long _));
            return library;
        }

        /// <summary>
        /// Returns the library's own Congregation object, so properties set on it afterwards, such
        /// as LocalCong, are what a later save writes.
        /// </summary>
        internal static Congregation Add(MSAToolsLibraryClass library, string name)
        {
            library.AddCongregation(name, out Congregation congregation, out bool added);
            Assert.True(added);
            return congregation;
        }

        internal static Speaker AddSpeaker(MSAToolsLibraryClass library, string congregation, string name, params int[] outlines)
        {
            library.AddCongregationSpeaker(congregation, name, out Speaker speaker, out bool added);
            Assert.True(added);
            foreach (int outline in outlines)
            {
                // Only an outline equal to the first one is passed as favourite. With 12, 20, 12
                // the repeated 12 also passes true, yet the reopened speaker counts just two
                // outlines, so a repeat is not stored twice.
                speaker.AddTalkOutline(outline, outline == outlines[0]);
            }

            return speaker;
        }

        [Fact]
        public void CongregationDatabase_KeepsCongregationsThroughSaveAndRead()
        {
            using (var folder = new TempFolder())
            {
                string path = folder.File("congregations.xml");
                var library = new MSAToolsLibraryClass();
                library.SetCongregationDatabasePath(path, out long result);
                Assert.Equal(1, result);
                Add(library, "North").LocalCong = true;
                Add(library, "South");
                // A congregation with a name already in use is refused: added is false and no
                // object comes back.
                library.AddCongregation("North", out Congregation again, out bool added);
                Assert.False(added);
                Assert.Null(again);
                Assert.True(library.SaveCongregationDatabase());

                library = new MSAToolsLibraryClass();
                library.SetCongregationDatabasePath(path, out long _);
                Assert.True(library.ReadCongregationDatabase(out long count));
                Assert.Equal(2, count);
                Assert.Equal(new[] { "North", "South" }, library.GetCongregationsList());
                Assert.True(library.CongregationExists("South"));
                Assert.True(library.GetCongregation("North").LocalCong);
                Assert.Equal("North", library.GetLocalCongregationName());
                library.RenameCongregation("South", "Southside");
                Assert.Equal(new[] { "North", "Southside" }, library.GetCongregationsList());
                Assert.Equal("Southside", library.GetCongregation("Southside").Name);
                // Renaming onto a name that already exists is refused, so the list still shows
                // North and Southside.
                library.RenameCongregation("Southside", "North");
                Assert.Equal(new[] { "North", "Southside" }, library.GetCongregationsList());
                library.DeleteCongregation("North");

                // No save followed the renames or the delete, yet the reread file shows them.
                // Deleting the local congregation also leaves GetLocalCongregationName with an
                // empty string.
                library = Open(path);
                Assert.Equal(new[] { "Southside" }, library.GetCongregationsList());
                Assert.Null(library.GetCongregation("North"));
                Assert.Equal(string.Empty, library.GetLocalCongregationName());
                library.SetCongregationDatabasePath(folder.File("missing.xml"), out long _);
                Assert.False(library.ReadCongregationDatabase(out count));
            }
        }

        [Fact]
        public void Speakers_AreAddedRenamedMovedAndDeleted()
        {
            using (var folder = new TempFolder())
            {
                string path = folder.File("congregations.xml");
                var library = new MSAToolsLibraryClass();
                library.SetCongregationDatabasePath(path, out long _);
                Add(library, "North");
                Add(library, "South");
                Speaker sam = AddSpeaker(library, "North", "Sam", 12, 20, 12);
                sam.AddDateNotAvailableToList(new DateTime(2030, 1, 1));
                AddSpeaker(library, "North", "Tom");
                // Adding a speaker name the congregation already has, or adding to a congregation
                // that does not exist, is refused with added false.
                library.AddCongregationSpeaker("North", "Sam", out Speaker again, out bool added);
                Assert.False(added);
                Assert.Null(again);
                library.AddCongregationSpeaker("Nowhere", "Sam", out again, out added);
                Assert.False(added);
                Assert.True(library.SaveCongregationDatabase());

                library = Open(path);
                sam = library.GetCongregationSpeaker("North", "Sam");
                Assert.Equal(2, sam.GetTalkOutlineCount());
                sam.GetTalkOutline(0, out int outline, out bool favourite);
                Assert.Equal(12, outline);
                Assert.True(favourite);
                Assert.Equal(new[] { new DateTime(2030, 1, 1) }, sam.GetDatesNotAvailableList());
                Assert.True(library.CongregationSpeakerExists("North", "Sam"));
                Assert.False(library.CongregationSpeakerExists("South", "Sam"));
                Assert.False(library.CongregationSpeakerExists("Nowhere", "Sam"));
                Assert.Null(library.GetCongregationSpeaker("South", "Sam"));

                library.RenameCongregationSpeaker("North", "Tom", "Tommy");
                Assert.Equal("Tommy", library.GetCongregationSpeaker("North", "Tommy").Name);
                // Sam already exists in North, so this rename is refused and Tommy keeps his name,
                // as the reread list shows.
                library.RenameCongregationSpeaker("North", "Tommy", "Sam");
                // Moves Sam from North to South; like the renames, the move reaches the file
                // without a save call.
                library.ChangeCongregationForSpeaker("Sam", "North", "South");

                library = Open(path);
                Assert.Equal(new[] { "Tommy" }, library.GetCongregation("North").GetSpeakersList());
                Assert.Equal(new[] { "Sam" }, library.GetCongregation("South").GetSpeakersList());
                library.DeleteCongregationSpeaker("South", "Sam");
                Assert.Equal(0, Open(path).GetCongregation("South").GetSpeakersCount());

                // A file that holds a speaker, and a congregation, twice keeps the first of each.
                XDocument file = XDocument.Load(path);
                // Tommy is now the only speaker in the file, so First finds him. The element two
                // levels above him is copied as well, so the file holds his entry twice and its
                // surrounding block twice.
                XElement tommy = file.Descendants().First(e => e.Name.LocalName == "Speaker");
                tommy.AddAfterSelf(new XElement(tommy));
                tommy.Parent.Parent.AddAfterSelf(new XElement(tommy.Parent.Parent));
                file.Save(path);
                // Reading the doubled file and saving it again rewrites it, and the reread shows a
                // single North and a single Tommy.
                Assert.True(Open(path).SaveCongregationDatabase());
                library = Open(path);
                Assert.Equal(new[] { "North", "South" }, library.GetCongregationsList());
                Assert.Equal(new[] { "Tommy" }, library.GetCongregation("North").GetSpeakersList());
            }
        }

        [Fact]
        public void MeetingTimes_RollForwardAndLastVisitComesFromHistory()
        {
            using (var folder = new TempFolder())
            {
                string path = folder.File("congregations.xml");
                DateTime today = DateTime.Today;
                var library = new MSAToolsLibraryClass();
                library.SetCongregationDatabasePath(path, out long _);
                Congregation north = Add(library, "North");
                // North changes times on a cycle. 10:00 has been current for eight months, and the
                // two change entries give 14:00 after six months, then 10:00 after another six.
                north.TimeInfo.MeetSameTime = false;
                north.TimeInfo.CurrentMeetingTime = today.AddHours(10);
                north.TimeInfo.CurrentMeetingTimeValidFrom = today.AddMonths(-8);
                north.TimeInfo.AddTimeChange(6, today.AddHours(14));
                north.TimeInfo.AddTimeChange(6, today.AddHours(10));
                Add(library, "South").Time = today.AddHours(11.5);
                library.SaveCongregationDatabase();
                library = Open(path);

                // The first call rolls North forward, because eight months exceed the six-month
                // change, and reports true. The second finds nothing due and reports false. The
                // reopened file shows the result, so the update saves by itself.
                Assert.True(library.UpdateCongregationMeetingTimes());
                Assert.False(library.UpdateCongregationMeetingTimes());
                library = Open(path);
                TimeInfo times = library.GetCongregation("North").TimeInfo;
                Assert.Equal("14:00", times.CurrentMeetingTime.ToString("HH:mm"));
                // The new start is the old start plus the six months used: eight months ago plus
                // six, which is two months ago.
                Assert.Equal(today.AddMonths(-8).AddMonths(6), times.CurrentMeetingTimeValidFrom);
                // The applied change moves to the end of the list, so 10:00 is next and 14:00
                // follows it.
                times.GetTimeChange(0, out int months, out DateTime next);
                Assert.Equal("10:00", next.ToString("HH:mm"));
                times.GetTimeChange(1, out months, out next);
                Assert.Equal("14:00", next.ToString("HH:mm"));
                // Traced from a 14:00 start two months ago: the switch to 10:00 falls at plus four
                // months, back to 14:00 at plus ten, and to 10:00 again at plus sixteen. So plus
                // one gives 14:00, plus five and plus seventeen give 10:00, minus one still gives
                // 14:00, and minus five, before the start, gives the earlier 10:00.
                Assert.Equal("14:00", library.GetMeetingTimeForDate(today.AddMonths(1), "North").ToString("HH:mm"));
                Assert.Equal("10:00", library.GetMeetingTimeForDate(today.AddMonths(5), "North").ToString("HH:mm"));
                Assert.Equal("10:00", library.GetMeetingTimeForDate(today.AddMonths(17), "North").ToString("HH:mm"));
                Assert.Equal("14:00", library.GetMeetingTimeForDate(today.AddMonths(-1), "North").ToString("HH:mm"));
                Assert.Equal("10:00", library.GetMeetingTimeForDate(today.AddMonths(-5), "North").ToString("HH:mm"));
                // South only had Time set, never its TimeInfo, and that time is what comes back.
                Assert.Equal("11:30", library.GetMeetingTimeForDate(today, "South").ToString("HH:mm"));

                string history = folder.File("history.xml", "<AssignmentHistory>"
                    + "<W1><PublicTalkInfo><MeetingDate>2024-03-03</MeetingDate><PublicTalkCongregation>South</PublicTalkCongregation></PublicTalkInfo></W1>"
                    + "<W2><PublicTalkInfo><MeetingDate>2024-05-05</MeetingDate><PublicTalkCongregation>South</PublicTalkCongregation></PublicTalkInfo></W2>"
                    + "<W3><PublicTalkInfo><MeetingDate>" + today.AddDays(7).ToString("yyyy-MM-dd") + "</MeetingDate><PublicTalkCongregation>South</PublicTalkCongregation></PublicTalkInfo></W3>"
                    + "</AssignmentHistory>");
                // The South talk a week ahead is skipped, so LastInvited becomes the latest past
                // date, 2024-05-05. A second run changes nothing and returns false.
                Assert.True(library.UpdateCongregationDatabase(history));
                Assert.False(library.UpdateCongregationDatabase(history));
                Assert.Equal(new DateTime(2024, 5, 5), Open(path).GetCongregation("South").LastInvited);
            }
        }

        [Fact]
        public void CongregationsExportAndImport_RenameClashesAndClearLocal()
        {
            using (var folder = new TempFolder())
            {
                string export = folder.File("export.xml");
                // This library has no database path set, yet adding and exporting still work on
                // it.
                var library = new MSAToolsLibraryClass();
                Add(library, "North").LocalCong = true;
                AddSpeaker(library, "North", "Sam", 12);
                Add(library, "South");
                Assert.True(library.ExportCongregations(export, new[] { "North", "South" }));
                // A list naming an unknown congregation fails without creating the file, and an
                // empty list fails as well.
                Assert.False(library.ExportCongregations(folder.File("none.xml"), new[] { "North", "Nowhere" }));
                Assert.False(System.IO.File.Exists(folder.File("none.xml")));
                Assert.False(library.ExportCongregations(folder.File("none.xml"), new string[0]));

                string path = folder.File("congregations.xml");
                var importer = new MSAToolsLibraryClass();
                importer.SetCongregationDatabasePath(path, out long _);
                Add(importer, "North");
                Add(importer, "North (1)");
                // Imported names that clash get the first free number in brackets. North becomes
                // North (2) because North (1) is taken, while South is free and keeps its name.
                // The second import then yields North (3) and South (1). The count is the number
                // of congregations brought in.
                Assert.True(importer.ImportCongregations(export, out int count));
                Assert.Equal(2, count);
                Assert.True(importer.ImportCongregations(export, out count));
                // A missing export file fails, with a count of 0.
                Assert.False(importer.ImportCongregations(folder.File("missing.xml"), out count));
                Assert.Equal(0, count);

                // Nothing here called a save, so the reopened file was written by the imports, and
                // it also holds the two congregations added before them.
                importer = Open(path);
                // The names come back sorted; insertion order would have put South before North
                // (3).
                Assert.Equal(new[] { "North", "North (1)", "North (2)", "North (3)", "South", "South (1)" }, importer.GetCongregationsList());
                // The imported copy of North is not local although it was local when exported, and
                // its speaker Sam comes along with it.
                Assert.False(importer.GetCongregation("North (2)").LocalCong);
                Assert.True(importer.CongregationSpeakerExists("North (3)", "Sam"));
                Assert.Equal(string.Empty, importer.GetLocalCongregationName());
            }
        }
    }
}
