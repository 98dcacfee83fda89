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
