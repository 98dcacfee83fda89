/*
 * Drives UpgradeDatabase from lists stored in the current user's registry hive. Each list is
 * written under its own subkey, and Dispose deletes the whole application key; xUnit makes a new
 * instance for each test, so this runs after every test. Each list entry is a name followed by
 * flag letters, and the checks read back the publishers the upgrade creates from them.
 */
using System;
using Microsoft.Win32;
using Xunit;
using MSAToolsLibrary.PublisherEntry;
using MSAToolsLibrary.PublisherEntry.AssignmentInfo;

namespace MSAToolsLibrary.Tests
{
    /// <summary>
    /// UpgradeDatabase on the assignment lists that the calling program kept in the current
    /// user's registry. The keys are written here and removed afterwards.
    /// </summary>
    public class RegistryUpgradeTests : IDisposable
    {
        private const string ApplicationKey = @"Software\MeetSchedAssist\Meeting Schedule Assistant";

        public void Dispose()
        {
            // The false argument avoids an exception when the key is already gone.
            Registry.CurrentUser.DeleteSubKeyTree(ApplicationKey, false);
        }

        /// <summary>
        /// Arguments alternate between value name and value; SetValue stores integers as DWORD and
        /// strings as string values.
        /// </summary>
        private static void WriteList(string list, params object[] values)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(ApplicationKey + @"\Brothers " + list))
            {
                for (int i = 0; i < values.Length; i += 2)
                {
                    key.SetValue((string)values[i], values[i + 1]);
                }
            }
        }

        [Fact]
        public void UpgradeDatabase_ReadsFlagsAvailabilityAndCustomSlots()
        {
            using (RegistryKey application = Registry.CurrentUser.CreateSubKey(ApplicationKey))
            {
                // The application key must exist with the custom slot count; without it the
                // upgrade returns false, as the second test shows.
                application.SetValue("NumCustomAssignments", 3);
            }

            WriteList("Custom0", "Description", "Door");
            // This slot's description is the deleted marker, and its only member is never created.
            WriteList("Custom1", "Description", "*** DELETED ***", "NumCustom1", 1, "Custom10", "Del EteYY");
            WriteList("Custom2", "Description", "Car park", "NumCustom2", 1, "Custom20", "Cy DoeYY");
            // Sid appears only here, and his trailing NY yields midweek but not weekend.
            WriteList("Prayer", "NumPrayer", 2, "Prayer0", "Bob BrownYN", "Prayer1", "Sid SmithNY");
            // Ann's codes give female, not appointed, regular pioneer and no demonstrations; Bob's
            // give male, elder and demonstrations.
            WriteList("Demo", "NumAssignCB", 2, "AssignCB0", "Ann Lee-F-RN", "AssignCB1", "Bob Brown-MExY");
            // Custom0 is opened a second time, adding its entry to the subkey that already holds
            // the description.
            WriteList("Custom0", "NumCustom0", 1, "Custom00", "Bob BrownNN");
            var library = new MSAToolsLibraryClass();

            Assert.True(library.UpgradeDatabase());

            library.GetPublisherNames(AssignmentType.Prayer, out string[] names, false, true);
            Assert.Equal(new[] { "Bob Brown", "Sid Smith" }, names);
            library.GetPublisher("Bob Brown", out Publisher bob, out bool _);
            Assert.Equal(Appointed.Elder, bob.AppointedAs);
            Assert.Equal(Gender.Male, bob.Gender);
            Assert.True(bob.Assignments.UseForDemonstrations);
            Assert.True(bob.CanUseFor(AssignmentType.Student));
            Assert.True(bob.Availability.Weekend);
            Assert.False(bob.Availability.Midweek);
            library.GetPublisher("Sid Smith", out Publisher sid, out bool _);
            Assert.True(sid.Availability.Midweek);
            Assert.False(sid.Availability.Weekend);
            library.GetPublisher("Ann Lee", out Publisher ann, out bool _);
            Assert.Equal(Gender.Female, ann.Gender);
            Assert.Equal(Appointed.NotAppointed, ann.AppointedAs);
            Assert.Equal(Serving.RegularPioneer, ann.ServingAs);
            Assert.False(ann.Assignments.UseForDemonstrations);
            library.GetCustomPublisherNames(0, out names, true);
            Assert.Equal(new[] { "Bob Brown" }, names);
            library.GetCustomPublisherNames(2, out names, true);
            Assert.Equal(new[] { "Cy Doe" }, names);
            Assert.False(library.PublisherExists("Del Ete"));
        }

        [Fact]
        public void UpgradeDatabase_WithoutTheApplicationKey_ReturnsFalse()
        {
            // Removes the key so the upgrade finds nothing to read.
            Registry.CurrentUser.DeleteSubKeyTree(ApplicationKey, false);

            Assert.False(new MSAToolsLibraryClass().UpgradeDatabase());
        }
    }
}
