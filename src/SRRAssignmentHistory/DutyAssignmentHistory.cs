using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace MSAToolsLibrary.SRRAssignmentHistory
{
	[XmlRoot(ElementName = "DutyAssignmentHistory", Namespace = "http://www.dranelia.co.uk/msa")]
	public class DutyAssignmentHistory
	{
		#region Static Members

		/// <summary>
		/// The static logger instance for all Assignment History SRR instances of the object.
		/// </summary>
		private static Logger _logger = LogManager.GetCurrentClassLogger();

		#endregion Static Members

		private List<DutyAssignmentEntry> _DutyAssignments;

		public List<DutyAssignmentEntry> DutyAssignments
		{
			get { return _DutyAssignments; }
			set { _DutyAssignments = value; }
		}

		/// <summary>
		/// Keyed by Template and Date (see DutyAssignmentEntry.Key); the list and dictionary are
		/// two copies that each operation syncs one way, so call order matters.
		/// </summary>
		private SortedDictionary<string, DutyAssignmentEntry> _DutyAssignmentsDictionary = new SortedDictionary<string, DutyAssignmentEntry>();

		public DutyAssignmentHistory()
		{
			_DutyAssignments = new List<DutyAssignmentEntry>();
		}

		public bool BuildDutyAssignmentDictionaryFromList()
		{
			try
			{
				// Of entries with the same template and date, the first is kept.
				_DutyAssignmentsDictionary = new SortedDictionary<string, DutyAssignmentEntry>(_DutyAssignments.GroupBy(x => x.Key).ToDictionary(x => x.Key, x => x.First()));
			}
			catch (Exception ex)
			{
				_logger.Error(ex);
				return false;
			}
			return true;
		}

		public bool BuildDutyAssignmentListFromDictionary()
		{
			try
			{
				// Output is ordered by Date only; entries for different templates on the same date
				// keep dictionary key order.
				_DutyAssignments = _DutyAssignmentsDictionary.Select(x => x.Value).OrderBy(x => x.Date).ToList();
			}
			catch (Exception ex)
			{
				_logger.Error(ex);
				return false;
			}
			return true;
		}

		

		/// <summary>
		/// Index, Type and Names are matched by position and Names sets the count, so shorter Index
		/// or Type lists throw and the entry is not added.
		/// </summary>
		public bool AddAssignments(DateTime Date, string Week, Int32 Template, AssignmentMode eMode, List<Int32> Index, List<Int32> Type, List<string> Names)
		{
			try
			{
				DutyAssignmentEntry objNewEntry = new DutyAssignmentEntry();
				objNewEntry.Date = Date;
				objNewEntry.Week = Week;
				objNewEntry.Template = Template;
				objNewEntry.Mode = eMode;
				for (int i = 0; i < Names.Count; i++)
				{
					Assignment objNew = new Assignment();
					objNew.Index = Index[i];
					objNew.Name = Names[i];
					objNew.IndexType = IndexType.Fixed;
					// A Type outside 0 to 2 is left as Fixed.
					switch (Type[i])
					{
						case (int)IndexType.Fixed:
							objNew.IndexType = IndexType.Fixed;
							break;
						case (int)IndexType.CustomFixed:
							objNew.IndexType = IndexType.CustomFixed;
							break;
						case (int)IndexType.Custom:
							objNew.IndexType = IndexType.Custom;
							break;
					}

					objNewEntry.Assignments.Add(objNew);
				}
				// Goes to the dictionary only, not to DutyAssignments, so the purge and lookup
				// methods do not see it until the list is rebuilt on save; a second add for the
				// same template and date throws and returns false.
				_DutyAssignmentsDictionary.Add(objNewEntry.Key, objNewEntry);
			}
			catch (Exception ex)
			{
				_logger.Error(ex);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Both ends are inclusive and compared by calendar day only. Because the dictionary is
		/// rebuilt from the list, any add not yet saved is dropped.
		/// </summary>
		public bool PurgeHistoryForDateRange(DateTime Start, DateTime End, Int32 Template)
		{
			try
			{
				//we remove then rebuild all to save manipulating this strange string index of the major dictionary
				_DutyAssignments.RemoveAll(x => x.Date >= Start.Date && x.Date <= End.Date && x.Template == Template);
				BuildDutyAssignmentDictionaryFromList();
			}
			catch (Exception ex)
			{
				_logger.Error(ex);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Rebuilding from the list also drops adds not yet saved.
		/// </summary>
		public bool PurgeHistoryForTemplate(Int32 Template)
		{
			try
			{
				//we remove then rebuild all to save manipulating this strange string index of the major dictionary
				_DutyAssignments.RemoveAll(x => x.Template == Template);
				BuildDutyAssignmentDictionaryFromList();
			}
			catch (Exception ex)
			{
				_logger.Error(ex);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Only Custom entries match; CustomFixed entries with the same index stay. Entries left
		/// with no assignments are kept.
		/// </summary>
		public bool PurgeHistoryForCustomAssignment(Int32 Index)
		{
			try
			{
				for (Int32 i = 0; i < _DutyAssignments.Count; i++)
				{
					DutyAssignmentEntry objDE = _DutyAssignments[i];
					Int32 iChanged = objDE.Assignments.RemoveAll(x => x.Index == Index && x.IndexType == IndexType.Custom);
					if (iChanged > 0)
					{
						_DutyAssignments[i] = objDE;
					}
				}
				//we remove then rebuild all to save manipulating this strange string index of the major dictionary
				BuildDutyAssignmentDictionaryFromList();
			}
			catch (Exception ex)
			{
				_logger.Error(ex);
				return false;
			}
			return true;
		}

		public bool PurgeHistory()
		{
			// Anything older than 2000 days before now is removed; with now on a given day, an
			// entry dated 2001 days earlier goes and one 1999 days earlier stays.
			TimeSpan dSpan = new TimeSpan(2000, 0, 0, 0);
			DateTime dateLimit = DateTime.Now - dSpan;
			try
			{
				_DutyAssignments.RemoveAll(x => x.Date < dateLimit);
				BuildDutyAssignmentDictionaryFromList();
			}
			catch (Exception ex)
			{
				_logger.Error(ex);
				return false;
			}
			return true;
		}


		/// <summary>
		/// Returns one row per name with the latest date before Limit (exclusive), oldest first, or
		/// null on error. Only entries in the list are searched, not unsaved adds.
		/// </summary>
		public DutyAssignmentLookup[] LookupDutyHistory(DateTime Limit, Int32 Template, Int32 Index, IndexType Type, bool bLookupRange)
		{
			try
			{
				Dictionary<string, DateTime> objDic = new Dictionary<string, DateTime>();
				List<DutyAssignmentLookup> objPreSort = new List<DutyAssignmentLookup>();

				Int32 indexEnd = Index;
				// With bLookupRange, a Fixed index that starts a group widens the match to the
				// whole group, for example 6 matches 6 to 12; any other index matches only itself.
				if ((Type == IndexType.Fixed) & bLookupRange)
				{
					switch (Index)
					{
						case 1:								//Talk 1,2 and 3
							indexEnd = 4;
							break;
						case 6:								//WT reader & Talk 4 & 5
							indexEnd = 12;
							break;
						case 13:							//Treasures (all 3),Gems,bible reading,congreg stuyd (all 3)
							indexEnd = 16;
							break;
						case 17:							//Talk segment
							indexEnd = 18;
							break;
					}
				}

				foreach (DutyAssignmentEntry objDAE in _DutyAssignments)
				{
					if ((objDAE.Template == Template) && (objDAE.Date < Limit))
					{
						//for the custom ones we know there is only one per assignment to look through
						//but for the others there is a range...6,7,8,9,10
						foreach (Assignment objA in objDAE.Assignments)
						{
							if ((objA.Index >= Index) && (objA.Index <= indexEnd) && (objA.IndexType == Type))
							{
								// The list is kept in date order after a load or save, so the last
								// write is the most recent date; entries added without saving are
								// not in the list.
								objDic[objA.Name] = objDAE.Date;						//multiple entries, last one counts that way!
							}
						}

					}
				}

				foreach (KeyValuePair<string, DateTime> objKVP in objDic)
				{
					DutyAssignmentLookup objValue = new DutyAssignmentLookup();
					objValue.Name = objKVP.Key;
					objValue.Date = objKVP.Value;
					objPreSort.Add(objValue);
				}
				return objPreSort.OrderBy(x => x.Date).ToArray();
			}
			catch (Exception ex)
			{
				_logger.Error(ex);
				return null;
			}
		}

		/// <summary>
		/// Removes the names from the entries in the list. The dictionary built from the list holds
		/// the same entries, so a later save keeps the removal. On error returns 0, even if some
		/// were removed.
		/// </summary>
		public Int32 DeleteHistoryForPublisher(string Name)
		{
			Int32 iResult = 0;
			try
			{
				for (Int32 i = 0; i < _DutyAssignments.Count; i++)
				{
					DutyAssignmentEntry objDE = _DutyAssignments[i];
					Int32 iChanged = objDE.Assignments.RemoveAll(x => x.Name == Name);
					iResult = iResult + iChanged;
				}
			}
			catch (Exception ex)
			{
				_logger.Error(ex);
				return 0;
			}
			return iResult;
		}

		/// <summary>
		/// Renames in place, and the same Assignment objects are shared with the dictionary after a
		/// build, so both copies see the new name.
		/// </summary>
		public bool ReplaceNameInHistoryForPublisher(string OldName, string NewName, out Int32 iTotalReplaced)
		{
			iTotalReplaced = 0;
			try
			{
				List<Assignment> objAssign = _DutyAssignments
					.SelectMany(da => da.Assignments.Where(a => a.Name == OldName))
					.ToList();

				objAssign.ForEach(x => x.Name = NewName);
				iTotalReplaced = objAssign.Count;
			}
			catch (Exception ex)
			{
				_logger.Error(ex);
				return false;
			}
			return true;
		}
	}

	public class DutyAssignmentEntry
	{
		private DateTime _Date;
		private string _Week;
		private Int32 _Template;
		private AssignmentMode _Mode;
		private List<Assignment> _Assignments;

		[XmlAttribute(DataType = "date")]
		public DateTime Date
		{
			get { return _Date; }
			set { _Date = value; }
		}

		[XmlAttribute]
		public string Week
		{
			get { return _Week; }
			set { _Week = value; }
		}

		[XmlAttribute]
		public Int32 Template
		{
			get { return _Template; }
			set { _Template = value; }
		}

		[XmlAttribute]
		public AssignmentMode Mode
		{
			get { return _Mode; }
			set { _Mode = value; }
		}

		[XmlElement(ElementName = "Assignment")]
		public List<Assignment> Assignments
		{
			get { return _Assignments; }
			set { _Assignments = value; }
		}

		[XmlIgnore]
		public string Key
		{
			// The date only, as the file keeps it, so the same day at two times is one entry.
			get { return _Template.ToString() + "_" + _Date.ToString("yyyy-MM-dd"); }
		}

		public DutyAssignmentEntry()
		{
			_Date = DateTime.Today;
			_Week = "";
			_Template = 0;
			_Mode = AssignmentMode.Weekly;
			_Assignments = new List<Assignment>();
		}
	}

    public class Assignment
	{
		private Int32 _Index;
		private string _Name;
		private IndexType _IndexType;

		[XmlAttribute]
		public Int32 Index
		{
			get { return _Index; }
			set { _Index = value; }
		}

		[XmlAttribute]
		public IndexType IndexType
		{
			get { return _IndexType; }
			set { _IndexType = value; }
		}

		[XmlText]
		public string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}

		public Assignment()
		{
			// -1 marks an index that has not been set.
			_Index = -1;
			_IndexType = IndexType.Fixed;
			_Name = "";
		}
	}


	[Guid("93A797E4-FB37-43C7-BF0D-339667639EE1")]
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.None)]
	public class DutyAssignmentLookup : IDutyAssignmentLookup
	{
		public DateTime Date { get; set; }
		public string Name { get; set; }
	}





}
