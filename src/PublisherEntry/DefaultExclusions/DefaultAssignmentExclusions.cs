namespace MSAToolsLibrary.PublisherEntry.DefaultExclusions
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    using MSAToolsLibrary.PublisherEntry.AssignmentInfo;

    #region DefaultExclusionItem
    /// <summary>
    /// Represents the default exclusion for a given assignment or custom assignment
    /// </summary>
    public class DefaultExclusionItem
    {
        #region Member Variables
        /// <summary>
        /// Holds the AssignmentType of the current DefaultExclusionItem
        /// </summary>
        private AssignmentType _AssignmentType;

        /// <summary>
        /// Holds the assignment type index of the CustomAssignment
        /// </summary>
        private int _CustomAssignmentIndex;

        /// <summary>
        /// Holds the default exclude mode of the current DefaultExclusionItem
        /// </summary>
        private DefaultExcludeMode _DefaultExcludeMode;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultExclusionItem" /> class.
        /// </summary>
        public DefaultExclusionItem()
        {
            _AssignmentType = AssignmentType.None;
            // An index of -1 marks a built-in assignment with no custom index. SetExclusions
            // treats negative values as "not relevant", but it still matches on equality.
            _CustomAssignmentIndex = -1;
            _DefaultExcludeMode = DefaultExcludeMode.None;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the assignment type for the current DefaultExclusionItem
        /// </summary>
        [XmlAttribute]
        public AssignmentType AssignmentType
        {
            get { return _AssignmentType; }
            set { _AssignmentType = value; }
        }

        /// <summary>
        /// Gets or sets the custom assignment index
        /// </summary>
        [XmlAttribute]
        public int CustomAssignmentIndex
        {
            get { return _CustomAssignmentIndex; }
            set { _CustomAssignmentIndex = value; }
        }

        /// <summary>
        /// Gets the ExcludeMode for the current DefaultExclusionItem
        /// </summary>
        [XmlAttribute]
        public DefaultExcludeMode DefaultExcludeMode
        {
            get { return _DefaultExcludeMode; }
            set { _DefaultExcludeMode = value; }
        }
        #endregion


    }
    #endregion

    #region ScheduleType
    /// <summary>
    /// Represents an exclusion mode, and to what assignment/s it applies to
    /// </summary>
    public class ScheduleType
    {
        /// <summary>
        /// Holds the index of the current ScheduleType
        /// </summary>
        private int _Index;

        /// <summary>
        /// Holds the assignment exclusions
        /// </summary>
        private List<DefaultExclusionItem> _DefaultExclusionItems;

        /// <summary>
        /// Gets the index of the ScheduleType. The consts for the
        /// our standard scheduling types are AllWeek, Midweek or Weekend
        /// </summary>
        [XmlAttribute(DataType = "int")]
        public int Index
        {
            // The value is read as the schedule kind; the property comment names All Week, Midweek
            // and Weekend as the standard ones.
            get
            {
                return _Index;
            }

            set
            {
                _Index = value;
            }
        }

        /// <summary>
        /// Gets the DefaultExclusion. Returns the default exclusions for this
        /// scheduling type (All Week / Midweek / Weekend)
        /// </summary>
        [XmlArray]
        public List<DefaultExclusionItem> DefaultExclusionItems
        {
            get { return _DefaultExclusionItems; }
            set { _DefaultExclusionItems = value; }
        }

        /// <summary>
        /// Initializes a new instance of the ScheduleType class.
        /// </summary>
        public ScheduleType()
        {
            _Index = 0;
            _DefaultExclusionItems = new List<DefaultExclusionItem>();
        }

        /// <summary>
        /// Sets the exclusion for the given assignment (and custom assignment index if applicable)
        /// </summary>
        /// <param name="eAssignmentType">AssignmentType</param>
        /// <param name="iCustomAssignmentIndex">Custom exclusion mode (negative value means not relevant)</param>
        /// <param name="eExcludeMode">DefaultExcludeMode</param>
        public void SetExclusions(AssignmentType eAssignmentType, int iCustomAssignmentIndex, DefaultExcludeMode eExcludeMode)
        {
            // Do we have this default exlusion mode?
            var match = _DefaultExclusionItems.Find
                (
                    x => x.AssignmentType == eAssignmentType && x.CustomAssignmentIndex == iCustomAssignmentIndex
                );

            if (match == null)
            {
                // Not matched, so add new only if excludemode isn't "None"
                if (eExcludeMode != DefaultExcludeMode.None)
                {
                    // Setting None on a missing item adds nothing, so the list only holds real
                    // exclusions.
                    DefaultExclusionItem newExclusion = new DefaultExclusionItem();
                    newExclusion.AssignmentType = eAssignmentType;
                    newExclusion.CustomAssignmentIndex = iCustomAssignmentIndex;
                    newExclusion.DefaultExcludeMode = eExcludeMode;
                    _DefaultExclusionItems.Add(newExclusion);
                }                
            }
            else
            {
                // Matched, so update...
                if (eExcludeMode == DefaultExcludeMode.None)
                {
                    // ... remove existing if set to None
                    _DefaultExclusionItems.Remove(match);
                }
                else
                {
                    // ... update existing
                    match.DefaultExcludeMode = eExcludeMode;
                }
            }
        }
    }
    #endregion
}
