/*
 * Holds one publisher's record for COM callers and XML serialization: personal and group fields,
 * plus an Availability and an Assignments object. CanUseFor and SetCanUseFor read and write
 * eligibility per assignment, mapping each fixed AssignmentType to a flag on Assignments and
 * keeping custom assignments as a list of indices. The default-exclusion methods keep their modes
 * in the ScheduleType entries of Availability.DefaultExclusions, keyed by schedule index, and add
 * an entry only when a mode other than None is set. Both sub-objects are created with the
 * publisher and replaced as a whole by their setters, so a caller holding an old reference goes on
 * editing the detached object.
 */
using MSAToolsLibrary;
using MSAToolsLibrary.PublisherEntry.AssignmentInfo;
using MSAToolsLibrary.PublisherEntry.DefaultExclusions;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace MSAToolsLibrary.PublisherEntry
{
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("EDC9C6BE-6837-4D31-B2F7-C91A75276DAF")]
    [ComVisible(true)]
    public class Publisher : IPublisher
    {

        /// <summary>
        /// Starts the publisher as assigned to the congregation, outside any foreign-language
        /// group, in group 0 and with no group role; Name, Notes and the enum fields keep their
        /// type defaults, null for the strings.
        /// </summary>
        public Publisher()
        {
            _AssignedToCongregation = true;
            _AssignedToForeignLanguageGroup = false;
            _GroupId = 0;
            _GroupOverseer = false;
            _GroupAssistant = false;
        }

        #region Public Objects

        /// <summary>
        /// Created with the publisher and must stay non-null, because the exclusion methods below
        /// read _Availability.DefaultExclusions without a null check.
        /// </summary>
        private Availability _Availability = new Availability();
        /// <summary>
        /// bool days available for midweek and weekend, list of dates not availale to assign publisher and the default exclusion days
        /// </summary>
        public Availability Availability
        {
            get
            {
                return _Availability;
            }
            set
            {
                _Availability = value;
            }
        }

        /// <summary>
        /// Created with the publisher and must stay non-null, because CanUseFor and SetCanUseFor
        /// use it without a null check.
        /// </summary>
        private Assignments _Assignments = new Assignments();
        /// <summary>
        /// Contains all possible assignment for a publisher and which are valid
        /// </summary>
        public Assignments Assignments
        {
            get
            {
                return _Assignments;
            }
            set
            {
                _Assignments = value;
            }
        }
        #endregion Public Objects

        #region Public Properties

        #region Private Variables

        private string _Name;
        private string _Notes;
        private Gender _Gender;
        private Appointed _AppointedAs;
        private Serving _ServingAs;
        private bool _AssignedToCongregation;
        private bool _AssignedToForeignLanguageGroup;
        private int _GroupId;
        private bool _GroupOverseer;
        private bool _GroupAssistant;
        #endregion Private Variables

        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
            }
        }

        public string Notes
        {
            get
            {
                return _Notes;
            }
            set
            {
                _Notes = value;
            }
        }

        [XmlAttribute()]
        public Gender Gender
        {
            get
            {
                return _Gender;
            }
            set
            {
                _Gender = value;
            }
        }

        [XmlAttribute("Appointed")]
        public Appointed AppointedAs
        {
            get
            {
                return _AppointedAs;
            }
            set
            {
                _AppointedAs = value;
            }
        }

        [XmlAttribute("Serving")]
        public Serving ServingAs
        {
            get
            {
                return _ServingAs;
            }
            set
            {
                _ServingAs = value;
            }
        }

        [XmlAttribute()]
        public bool AssignedToCongregation
        {
            get
            {
                return _AssignedToCongregation;
            }
            set
            {
                _AssignedToCongregation = value;
            }
        }

        [XmlAttribute()]
        public bool AssignedToForeignLanguageGroup
        {
            get
            {
                return _AssignedToForeignLanguageGroup;
            }
            set
            {
                _AssignedToForeignLanguageGroup = value;
            }
        }

        public int GroupId
        {
            get
            {
                return _GroupId;
            }
            set
            {
                _GroupId = value;
            }
        }

        public bool GroupOverseer
        {
            get
            {
                return _GroupOverseer;
            }
            set
            {
                _GroupOverseer = value;
            }
        }

        public bool GroupAssistant
        {
            get
            {
                return _GroupAssistant;
            }
            set
            {
                _GroupAssistant = value;
            }
        }

        #endregion Public Properties

        #region Is Eligable for


        /// <summary>
        /// Returns true if assignment is enabled
        /// </summary>
        /// <param name="eAssignment"></param>
        /// <returns></returns>
        public bool CanUseFor(AssignmentType eAssignment, int iCustomAssignmentIndex = -1)
        {
            // The checks run in order and any one that passes gives true. A false
            // UseForDemonstrations or an unmatched custom index does not end the search: the call
            // falls through to Assignments.CanUseFor with the same type, and its answer decides.
            bool bCanUse = false;
            if ((eAssignment == AssignmentType.Demonstration) && Assignments.UseForDemonstrations)
            { 
                bCanUse = true;
            }
            else if((eAssignment == AssignmentType.Custom) && _Assignments.CustomAssignments.Any(x => x.Index == iCustomAssignmentIndex))
            {
                bCanUse = true;
            }
            else if (Assignments.CanUseFor(eAssignment))
            { 
                bCanUse = true;
            }

            return bCanUse;
        }
        #endregion Is Eligable for

        #region settings


        /// <summary>
        /// Sets whether the assignment is enabled
        /// </summary>
        /// <param name="bCanUse"></param>
        /// <param name="eAssignment"></param>
        /// <param name="iCustomAssignmentIndex"></param>
        public void SetCanUseFor(bool bCanUse, AssignmentType eAssignment, int iCustomAssignmentIndex = -1)
        {
            // Each fixed type overwrites exactly one flag on Assignments with bCanUse;
            // iCustomAssignmentIndex is read only for Custom.
            switch (eAssignment)
            {
                case AssignmentType.Attendant:
                    _Assignments.IsAttendant = bCanUse;
                    break;
                case AssignmentType.Chairman:
                    _Assignments.IsChairman = bCanUse;
                    break;
                case AssignmentType.Demonstration:
                    _Assignments.UseForDemonstrations = bCanUse;
                    break;
                case AssignmentType.Mike:
                    _Assignments.UseForMicrophones = bCanUse;
                    break;
                case AssignmentType.PlatformAttendant:
                    _Assignments.UseForPlatformAttendant = bCanUse;
                    break;
                case AssignmentType.Prayer:
                    _Assignments.UseForPrayers = bCanUse;
                    break;
                case AssignmentType.ReaderCBS:
                    _Assignments.IsReaderCBS = bCanUse;
                    break;
                case AssignmentType.Sound:
                    _Assignments.IsSoundServant = bCanUse;
                    break;
                case AssignmentType.ConductorCBS:
                    _Assignments.IsConductorCBS = bCanUse;
                    break;
                case AssignmentType.StudentBibleReading:
                    _Assignments.CanUseForStudentBibleReading = bCanUse;
                    break;
                case AssignmentType.Assistant:
                    _Assignments.IsAssistant = bCanUse;
                    break;
                case AssignmentType.AuxClassCounsellor:
                    _Assignments.IsAuxClassCounsellor = bCanUse;
                    break;
                case AssignmentType.Host:
                    _Assignments.IsHost = bCanUse;
                    break;
                case AssignmentType.CoHost:
                    _Assignments.IsCoHost = bCanUse;
                    break;
                case AssignmentType.OCLMTreasures:
                    _Assignments.UseForTreasuresItem = bCanUse;
                    break;
                case AssignmentType.StudentDiscussion:
                    _Assignments.CanUseForStudentDiscussion = bCanUse;
                    break;
                case AssignmentType.StudentTalk:
                    _Assignments.CanUseForStudentTalk = bCanUse;
                    break;
                case AssignmentType.Custom:
                    // Enabling adds an entry only when the index is absent, so repeated calls
                    // leave one entry per index.
                    if (bCanUse && !_Assignments.CustomAssignments.Any(x => x.Index == iCustomAssignmentIndex))
                    {
                        _Assignments.CustomAssignments.Add(new CustomAssignment() { Index = iCustomAssignmentIndex });
                    }
                    else if (!bCanUse && _Assignments.CustomAssignments.Any(x => x.Index == iCustomAssignmentIndex))
                    {
                        _Assignments.CustomAssignments.RemoveAll(x => x.Index == iCustomAssignmentIndex);
                    }
                    break;

                #region zoom

                case AssignmentType.ZoomAttendant:
                    _Assignments.IsZoomAttendant = bCanUse;
                    break;

                #endregion zoom

                #region ClassMidweek

                case AssignmentType.OCLMGems:
                    _Assignments.UseForGemsItem = bCanUse;
                    break;

                case AssignmentType.OCLMLiving:
                    _Assignments.UseForLivingItems = bCanUse;
                    break;

                #endregion ClassMidweek

                #region ClassWeekend

                case AssignmentType.WeekendChairman:
                    _Assignments.IsWeekendChairman = bCanUse;
                    break;

                case AssignmentType.WeekendPrayer:
                    _Assignments.UseForWeekendPrayer = bCanUse;
                    break;

                case AssignmentType.Interpreter:
                    _Assignments.IsInterpreter = bCanUse;
                    break;

                case AssignmentType.WatchtowerConductor:
                    _Assignments.IsWatchtowerConductor = bCanUse;
                    break;

                case AssignmentType.WatchtowerReader:
                    _Assignments.IsWatchtowerReader = bCanUse;
                    break;

                case AssignmentType.BibleVersesReader:
                    _Assignments.IsBibleVersesReader = bCanUse;
                    break;
#endregion ClassWeekend

                // A type without a case is ignored, so SetCanUseFor has no effect for it.
                default:
                    break;
            }
        }


        /// <summary>
        /// Sets the DefaultExclusionMode for an assignment
        /// </summary>
        /// <param name="eAssignment">the requested assignment to set the exclusion for</param>
        /// <param name="eDefaultExcludeMode">if the requested exclusion mode is None, the requested assignment will be removed from this schedule from the list</param>
        /// <param name="iCustomAssignmentIndex"></param>
        /// <param name="iScheduleType"></param>
        public void SetDefaultExclusionModeForAssignment(AssignmentType eAssignment, int iCustomAssignmentIndex = -1, int iScheduleType = 0,
            DefaultExclusions.DefaultExcludeMode eDefaultExcludeMode = DefaultExclusions.DefaultExcludeMode.None)
        {
            // Exclusions are grouped by schedule index; Find gives the first ScheduleType with
            // that index, or null if there is none.
            ScheduleType type = _Availability.DefaultExclusions.Find(x => x.Index == iScheduleType);
            // A missing schedule entry is created only for a real mode, so setting None where no
            // entry exists leaves DefaultExclusions unchanged instead of adding an empty entry.
            if ((type == null) && (eDefaultExcludeMode != DefaultExclusions.DefaultExcludeMode.None))
            {
                type = new ScheduleType() { Index = iScheduleType };
                _Availability.DefaultExclusions.Add(type);
            }
            // An existing ScheduleType gets the call even for None, so SetExclusions decides how
            // None is stored; this method never removes the ScheduleType itself from the list.
            if (type != null)
            {
                type.SetExclusions(eAssignment, iCustomAssignmentIndex, eDefaultExcludeMode);
            }
        }

        /// <summary>
        /// Gets the DefaultExclusionMode for an assignment
        /// </summary>
        /// <param name="eAssignment">the requested assignment to set the exclusion for</param>
        /// <param name="iCustomAssignmentIndex"></param>
        /// <param name="iScheduleType"></param>
        /// <returns>Returns the exclusion mode for the requested assignment</returns>
        public DefaultExclusions.DefaultExcludeMode GetDefaultExclusionModeForAssignment(AssignmentType eAssignment, int iCustomAssignmentIndex = -1, int iScheduleType = 0)
        {
            // None is returned whenever there is no schedule entry or no matching item, so an
            // assignment never configured reads as None.
            DefaultExclusions.DefaultExcludeMode eModeToReturn = DefaultExclusions.DefaultExcludeMode.None;
            ScheduleType type = _Availability.DefaultExclusions.Find(x => x.Index == iScheduleType);
            if (type != null)
            {
                // HasFlag matches an item whose AssignmentType contains every bit of eAssignment,
                // so one item can cover several types; the custom index must also match exactly,
                // and the first match in list order wins.
                DefaultExclusionItem exclusion = type.DefaultExclusionItems.Find(x => x.AssignmentType.HasFlag(eAssignment) && x.CustomAssignmentIndex == iCustomAssignmentIndex);
                if (exclusion != null)
                {
                    eModeToReturn = exclusion.DefaultExcludeMode;
                }
            }
            return eModeToReturn;
        }
        #endregion settings
    }
}
