/*
 * COM contract for one publisher, covering identity, appointment and service status, group
 * membership, availability, assignments and assignment eligibility.
 */
using System;
using System.Runtime.InteropServices;
using MSAToolsLibrary.PublisherEntry.AssignmentInfo;
using MSAToolsLibrary.PublisherEntry.DefaultExclusions;

namespace MSAToolsLibrary.PublisherEntry
{
    [ComVisible(true)]
    [Guid("CF30ED77-03D1-4CA3-A6F3-468EF8165A0B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPublisher
    {
        /// <summary>
        /// iCustomAssignmentIndex defaults to -1 for calls that name no custom assignment.
        /// </summary>
        bool CanUseFor(AssignmentType eAssignment, int iCustomAssignmentIndex = -1);
        void SetCanUseFor(bool bCanUse, AssignmentType eAssignment, int iCustomAssignmentIndex = -1);

        /// <summary>
        /// Exclusion modes are keyed by assignment, custom index and schedule type, which defaults
        /// to 0; leaving out eDefaultExcludeMode sets None.
        /// </summary>
        void SetDefaultExclusionModeForAssignment(AssignmentType eAssignment, int iCustomAssignmentIndex = -1, int iScheduleType = 0, DefaultExcludeMode eDefaultExcludeMode = DefaultExcludeMode.None);
        DefaultExcludeMode GetDefaultExclusionModeForAssignment(AssignmentType eAssignment, int iCustomAssignmentIndex = -1, int iScheduleType = 0);

        string Name { get; set; }

        string Notes { get; set; }

        Gender Gender { get; set; }

        Appointed AppointedAs { get; set; }

        Serving ServingAs { get; set; }

        bool AssignedToCongregation { get; set; }

        bool AssignedToForeignLanguageGroup { get; set; }

        Availability Availability { get; set; }

        Assignments Assignments { get; set; }

        int GroupId { get; set; }

        bool GroupOverseer { get; set; }

        bool GroupAssistant { get; set; }

    }//interface IPublisher
}//namespace PublisherEntry
