using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace MSAToolsLibrary.PublisherEntry.AssignmentInfo
{
	#region ASSIGNMENTS
	/// <summary>
	/// Assignments information
	/// </summary>
	public class Assignments
	{
		#region Member Variables
		/// <summary>
		/// Demonstrations is kept as its own bool rather than a bit in _Assignments, so CanUseFor
		/// special-cases AssignmentType.Demonstration to read this field instead of the flags.
		/// </summary>
		private bool _UseForDemonstrations;
		/// <summary>
		/// Every boolean property except UseForDemonstrations reads and writes one bit of this
		/// single flags value, so the XML attributes are just views over it and setting one never
		/// touches another.
		/// </summary>
		private AssignmentType _Assignments;
		#endregion

		#region To Be Removed
		/// <summary>
		/// This property is no longer used, and has been replaced with the UseForMicrophones property.
		/// </summary>
		[XmlAttribute("Attendant")]
		public bool IsAttendant
		{
			// Still serialized under its old attribute name so older files load; the bit it sets
			// also counts towards IsPersonnel.
			get { return _Assignments.HasFlag(AssignmentType.Attendant); }
			set
			{
				if (value)
					_Assignments |= AssignmentType.Attendant;
				else
					_Assignments &= ~AssignmentType.Attendant;
			}
		}

		/// <summary>
		/// This property is no longer used, and has been replaced with the "IsZoomAttendant" property.
		/// </summary>
		[XmlAttribute("ConductorCBS")]
		public bool IsConductorCBS
		{
			// Kept for reading older files; the ConductorCBS bit still makes IsPersonnel return
			// true.
			get { return _Assignments.HasFlag(AssignmentType.ConductorCBS); }
			set
			{
				if (value)
					_Assignments |= AssignmentType.ConductorCBS;
				else
					_Assignments &= ~AssignmentType.ConductorCBS;
			}
		}

		/// <summary>
		/// This property is no longer used, and has been replaced with the "UseForStudentDiscussion" property.
		/// </summary>
		[XmlAttribute("ReaderCBS")]
		public bool IsReaderCBS
		{
			// Kept for reading older files; the ReaderCBS bit still makes IsPersonnel return true.
			get { return _Assignments.HasFlag(AssignmentType.ReaderCBS); }
			set
			{
				if (value)
					_Assignments |= AssignmentType.ReaderCBS;
				else
					_Assignments &= ~AssignmentType.ReaderCBS;
			}
		}

		/// <summary>
		/// This property is no longer used, and has been replaced with the UseForGemsItem and UseForLivingItems properties.
		/// </summary>
		[XmlAttribute("Chairman")]
		public bool IsChairman
		{
			// Kept for reading older files; the Chairman bit still makes IsPersonnel return true.
			get { return _Assignments.HasFlag(AssignmentType.Chairman); }
			set
			{
				if (value)
					_Assignments |= AssignmentType.Chairman;
				else
					_Assignments &= ~AssignmentType.Chairman;
			}
		}

		/// <summary>
		/// This property is no longer used.
		/// </summary>
		[XmlAttribute("AuxClassCounsellor")]
		public bool IsAuxClassCounsellor
		{
			// Kept for reading older files; unlike the other retired flags, AuxClassCounsellor is
			// not checked by IsPersonnel.
			get { return _Assignments.HasFlag(AssignmentType.AuxClassCounsellor); }
			set
			{
				if (value)
					_Assignments |= AssignmentType.AuxClassCounsellor;
				else
					_Assignments &= ~AssignmentType.AuxClassCounsellor;
			}
		}
		#endregion

		#region Property Access
		/// <summary>
		/// Gets/sets a flag indicating whether this publisher can use for microphones.
		/// </summary>
		[XmlAttribute("Microphones")]
		public bool UseForMicrophones
		{
			get { return _Assignments.HasFlag(AssignmentType.Mike); }
			set
			{
				if (value)
					_Assignments |= AssignmentType.Mike;
				else
					_Assignments &= ~AssignmentType.Mike;
			}
		}

		/// <summary>
		/// Gets/sets a flag indicating whether this publisher can use for the Platform Attendant position.
		/// </summary>
		[XmlAttribute("PlatformAttendant")]
		public bool UseForPlatformAttendant
		{
			get { return _Assignments.HasFlag(AssignmentType.PlatformAttendant); }
			set
			{
				if (value)
					_Assignments |= AssignmentType.PlatformAttendant;
				else
					_Assignments &= ~AssignmentType.PlatformAttendant;
			}
		}

		/// <summary>
		/// Gets/sets a flag indicating whether this person can use for prayers.
		/// </summary>
		[XmlAttribute("Prayer")]
		public bool UseForPrayers
		{
			get { return _Assignments.HasFlag(AssignmentType.Prayer); }
			set
			{
				if (value)
					_Assignments |= AssignmentType.Prayer;
				else
					_Assignments &= ~AssignmentType.Prayer;
			}
		}

		/// <summary>
		/// Gets/sets a flag indicating whether this person can be used for OCLM assignments.
		/// </summary>
		[Obsolete("Use the OCLMTreasures, OCLMGems and OCLMLiving flag values instead.")]
		[XmlAttribute("OCLM")]
		public bool UseForOCLMAssignments
		{
			// Still serialized and still counted by IsPersonnel, so an old file with OCLM set
			// keeps the person listed as personnel.
			get { return _Assignments.HasFlag(AssignmentType.OCLM); }
			set
			{
				if (value)
					_Assignments |= AssignmentType.OCLM;
				else
					_Assignments &= ~AssignmentType.OCLM;
			}
		}

		/// <summary>
		/// Gets/sets a flag indicating whether this person can use for sound assignments.
		/// </summary>
		[XmlAttribute("Sound")]
		public bool IsSoundServant
		{
			get { return _Assignments.HasFlag(AssignmentType.Sound); }
			set
			{
				if (value)
					_Assignments |= AssignmentType.Sound;
				else
					_Assignments &= ~AssignmentType.Sound;
			}
		}

		/// <summary>
		/// Gets/sets a flag indicating whether this person can be used as a student in the Treasures from the Word portion.
		/// </summary>
		[Obsolete("Use the StudentBibleReading, StudentDiscussion and StudentTalk flag values instead.")]
		[XmlAttribute("Student")]
		public bool IsStudent
		{
			// Still serialized but not checked by IsPersonnel, so students alone never make
			// someone personnel.
			get { return _Assignments.HasFlag(AssignmentType.Student); }
			set
			{
				if (value)
					_Assignments |= AssignmentType.Student;
				else
					_Assignments &= ~AssignmentType.Student;
			}
		}
		/// <summary>
		/// Gets/sets a flag indicating whether this person can be used as a student for the Bible Reading part.
		/// </summary>
		[XmlAttribute("StudentBibleReading")]
		public bool CanUseForStudentBibleReading
		{
			get { return _Assignments.HasFlag(AssignmentType.StudentBibleReading); }
			set
			{
				if (value)
					_Assignments |= AssignmentType.StudentBibleReading;
				else
					_Assignments &= ~AssignmentType.StudentBibleReading;
			}
		}
		/// <summary>
		/// Gets/sets a flag indicating whether this person can be used as a student for the Student Discussion part.
		/// </summary>
		[XmlAttribute("StudentDiscussion")]
		public bool CanUseForStudentDiscussion
		{
			get { return _Assignments.HasFlag(AssignmentType.StudentDiscussion); }
			set
			{
				if (value)
					_Assignments |= AssignmentType.StudentDiscussion;
				else
					_Assignments &= ~AssignmentType.StudentDiscussion;
			}
		}
		/// <summary>
		/// Gets/sets a flag indicating whether this person can be used as a student for the Speech part.
		/// </summary>
		[XmlAttribute("StudentTalk")]
		public bool CanUseForStudentTalk
		{
			get { return _Assignments.HasFlag(AssignmentType.StudentTalk); }
			set
			{
				if (value)
					_Assignments |= AssignmentType.StudentTalk;
				else
					_Assignments &= ~AssignmentType.StudentTalk;
			}
		}
		/// <summary>
		/// Gets/sets a flag indicating whether this person can be used as an ministry demonstration assistant.
		/// </summary>
		[XmlAttribute("Assistant")]
		public bool IsAssistant
		{
			get { return _Assignments.HasFlag(AssignmentType.Assistant); }
			set
			{
				if (value)
					_Assignments |= AssignmentType.Assistant;
				else
					_Assignments &= ~AssignmentType.Assistant;
			}
		}
		/// <summary>
		/// Gets/sets a flag indicating whether this person can be used to host the meeting.
		/// </summary>
		[XmlAttribute("Host")]
		public bool IsHost
		{
			get { return _Assignments.HasFlag(AssignmentType.Host); }
			set
			{
				if (value)
					_Assignments |= AssignmentType.Host;
				else
					_Assignments &= ~AssignmentType.Host;
			}
		}
		/// <summary>
		/// Gets/sets a flag indicating whether this person can be used to co-host the meeting.
		/// </summary>
		[XmlAttribute("CoHost")]
		public bool IsCoHost
		{
			get { return _Assignments.HasFlag(AssignmentType.CoHost); }
			set
			{
				if (value)
					_Assignments |= AssignmentType.CoHost;
				else
					_Assignments &= ~AssignmentType.CoHost;
			}
		}
		/// <summary>
		/// Gets/sets a flag indicating whether this person can be used to host the Zoom session.
		/// </summary>
		[XmlAttribute("ZoomAttendant")]
		public bool IsZoomAttendant
		{
			get { return _Assignments.HasFlag(AssignmentType.ZoomAttendant); }
			set
			{
				if (value)
					_Assignments |= AssignmentType.ZoomAttendant;
				else
					_Assignments &= ~AssignmentType.ZoomAttendant;
			}
		}
		/// <summary>
		/// Gets/sets a flag indicating whether this person can be used for OCLM Treasures assignments.
		/// </summary>
		[XmlAttribute("OCLMTreasures")]
		public bool UseForTreasuresItem
		{
			get { return _Assignments.HasFlag(AssignmentType.OCLMTreasures); }
			set
			{
				if (value)
					_Assignments |= AssignmentType.OCLMTreasures;
				else
					_Assignments &= ~AssignmentType.OCLMTreasures;
			}
		}
		/// <summary>
		/// Gets/sets a flag indicating whether this person can be used for OCLM Gems assignments.
		/// </summary>
		[XmlAttribute("OCLMGems")]
		public bool UseForGemsItem
		{
			get { return _Assignments.HasFlag(AssignmentType.OCLMGems); }
			set
			{
				if (value)
					_Assignments |= AssignmentType.OCLMGems;
				else
					_Assignments &= ~AssignmentType.OCLMGems;
			}
		}
		/// <summary>
		/// Gets/sets a flag indicating whether this person can be used for OCLM living assignments.
		/// </summary>
		[XmlAttribute("OCLMLiving")]
		public bool UseForLivingItems
		{
			get { return _Assignments.HasFlag(AssignmentType.OCLMLiving); }
			set
			{
				if (value)
					_Assignments |= AssignmentType.OCLMLiving;
				else
					_Assignments &= ~AssignmentType.OCLMLiving;
			}
		}
		/// <summary>
		/// Gets/sets a flag indicating whether this person can be used for ministry demonstrations.
		/// </summary>
		[XmlAttribute("Demonstrations")]
		public bool UseForDemonstrations
		{
			// Backed by its own field, not by _Assignments.
			get { return _UseForDemonstrations; }
			set { _UseForDemonstrations = value; }
		}
		/// <summary>
		/// Gets/sets a flag indicating whether this publisher can use for the Weekend Chairman position.
		/// </summary>
		[XmlAttribute("WeekendChairman")]
		public bool IsWeekendChairman
		{
			get { return _Assignments.HasFlag(AssignmentType.WeekendChairman); }
			set
			{
				if (value)
					_Assignments |= AssignmentType.WeekendChairman;
				else
					_Assignments &= ~AssignmentType.WeekendChairman;
			}
		}
		/// <summary>
		/// Gets/sets a flag indicating whether this person can use for weekend meeting prayers.
		/// </summary>
		[XmlAttribute("WeekendPrayer")]
		public bool UseForWeekendPrayer
		{
			get { return _Assignments.HasFlag(AssignmentType.WeekendPrayer); }
			set
			{
				if (value)
					_Assignments |= AssignmentType.WeekendPrayer;
				else
					_Assignments &= ~AssignmentType.WeekendPrayer;
			}
		}
        /// <summary>
		/// Gets/sets a flag indicating whether this person can use for Interpreter.
		/// </summary>
		[XmlAttribute("Interpreter")]
		public bool IsInterpreter
		{
			get { return _Assignments.HasFlag(AssignmentType.Interpreter); }
			set
			{
				if (value)
					_Assignments |= AssignmentType.Interpreter;
				else
					_Assignments &= ~AssignmentType.Interpreter;
			}
		}
		/// <summary>
		/// Gets/sets a flag indicating whether this person can use for Public Talk Conductor.
		/// </summary>
		[XmlAttribute("WatchtowerConductor")]
		public bool IsWatchtowerConductor
		{
			get { return _Assignments.HasFlag(AssignmentType.WatchtowerConductor); }
			set
			{
				if (value)
					_Assignments |= AssignmentType.WatchtowerConductor;
				else
					_Assignments &= ~AssignmentType.WatchtowerConductor;
			}
		}
		/// <summary>
		/// Gets/sets a flag indicating whether this person can use for Watchtower article Reader (in Public Talk).
		/// </summary>
		[XmlAttribute("WatchtowerReader")]
		public bool IsWatchtowerReader
		{
			get { return _Assignments.HasFlag(AssignmentType.WatchtowerReader); }
			set
			{
				if (value)
					_Assignments |= AssignmentType.WatchtowerReader;
				else
					_Assignments &= ~AssignmentType.WatchtowerReader;
			}
		}

		/// <summary>
		/// Gets/sets a flag indicating whether this person can be used for the Bible Verses Reader assignment.
		/// </summary>
		[XmlAttribute("BibleVersesReader")]
		public bool IsBibleVersesReader
		{
			get { return _Assignments.HasFlag(AssignmentType.BibleVersesReader); }
			set
			{
				if (value)
					_Assignments |= AssignmentType.BibleVersesReader;
				else
					_Assignments &= ~AssignmentType.BibleVersesReader;
			}
		}

		/// <summary>
		/// Add to the flag for the specified assignment (if the person can be used for that).
		/// </summary>
		/// <param name="eAssignment">Type of assignment.</param>
		public void UseFor(AssignmentType eAssignment)
		{
			// Only ever sets bits; there is no matching call to clear one, so removal goes through
			// the individual property setters. Passing a combined value sets every bit in it.
			// Demonstration sets its own bool, which CanUseFor reads.
			if (eAssignment == AssignmentType.Demonstration)
				UseForDemonstrations = true;
			else
				_Assignments |= eAssignment;
		}

		/// <summary>
		/// Check if this publisher can be used for the specified assignment.
		/// </summary>
		/// <param name="eAssignment">Type of assignment</param>
		/// <returns>TRUE - CAN be used for this, FALSE - CANNOT</returns>
		public bool CanUseFor(AssignmentType eAssignment)
		{
			// Demonstration is answered from the separate bool; HasFlag on a combined value is
			// true only when every bit in it is set, and a zero value always returns true.
			if (eAssignment == AssignmentType.Demonstration)
				return UseForDemonstrations;
			else
				return _Assignments.HasFlag(eAssignment);
		}

		/// <summary>
		/// This object holds the list of custom assignments this person is allowed to use for.
		/// </summary>
		[XmlArray]
		public List<CustomAssignment> CustomAssignments
		{
			get { return _CustomAssignments; }
			set { _CustomAssignments = value; }
		}
		/// <summary>
		/// Starts empty so IsPersonnel can read Count; XML deserialization or the setter may
		/// replace it, and a null assigned through the setter would make IsPersonnel throw.
		/// </summary>
		private List<CustomAssignment> _CustomAssignments = new List<CustomAssignment>();

		/// <summary>
		/// Returns TRUE if this person can be used for ANY personnel assignment.
		/// </summary>
		public bool IsPersonnel()
		{
			// Student, student parts, Assistant, AuxClassCounsellor and Demonstrations are left
			// out on purpose of this list, so a person with only those duties is not personnel.
			bool bResult = false;
			if (_Assignments.HasFlag(AssignmentType.Attendant) ||
				_Assignments.HasFlag(AssignmentType.ConductorCBS) ||
				_Assignments.HasFlag(AssignmentType.ReaderCBS) ||
				_Assignments.HasFlag(AssignmentType.Chairman) ||
				_Assignments.HasFlag(AssignmentType.Mike) ||
				_Assignments.HasFlag(AssignmentType.PlatformAttendant) ||
				_Assignments.HasFlag(AssignmentType.Prayer) ||
				_Assignments.HasFlag(AssignmentType.OCLM) ||
				_Assignments.HasFlag(AssignmentType.Sound) ||
				_Assignments.HasFlag(AssignmentType.Host) ||
				_Assignments.HasFlag(AssignmentType.CoHost) ||
				_Assignments.HasFlag(AssignmentType.ZoomAttendant) ||
				_Assignments.HasFlag(AssignmentType.OCLMTreasures) ||
				_Assignments.HasFlag(AssignmentType.OCLMGems) ||
				_Assignments.HasFlag(AssignmentType.OCLMLiving) ||
				_Assignments.HasFlag(AssignmentType.WeekendChairman) ||
				_Assignments.HasFlag(AssignmentType.WeekendPrayer) ||
				_Assignments.HasFlag(AssignmentType.Interpreter) ||
				_Assignments.HasFlag(AssignmentType.WatchtowerConductor) ||
				_Assignments.HasFlag(AssignmentType.WatchtowerReader) ||
				_Assignments.HasFlag(AssignmentType.BibleVersesReader) ||
				CustomAssignments.Count > 0)
			{
				// Any custom assignment at all counts, whatever its index.
				bResult = true;
			}

			return bResult;
		}
		#endregion
	}

	/// <summary>
	/// One entry per custom duty the person may take; Index identifies the custom duty and is the
	/// only thing stored.
	/// </summary>
	public class CustomAssignment
	{
		#region Member Variables
		private int _Index;
		#endregion

		#region Serialize To XML
		/// <summary>
		/// The index of the custom assignment this person is allowed to use for.
		/// </summary>
		[XmlAttribute]
		public int Index
		{
			get { return _Index; }
			set { _Index = value; }
		}
		#endregion
	}
	#endregion
}
