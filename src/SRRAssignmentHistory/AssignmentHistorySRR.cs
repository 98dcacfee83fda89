using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace MSAToolsLibrary.SRRAssignmentHistory
{
	public class AssignmentHistorySRR
	{
		#region Static Members

		/// <summary>
		/// The static logger instance for all Assignment History SRR instances of the object.
		/// </summary>
		private static Logger _logger = LogManager.GetCurrentClassLogger();
		#endregion
		#region Member Variables

		/// <summary>
		/// Variable to store the duty assignment history.
		/// </summary>
		private DutyAssignmentHistory _DutyAssignmentHistory;

		private string _strPathXML;

		/// <summary>
		/// List of duty assignments (database object tied to historical duty assignment information stored in the SRR XML file)
		/// </summary>
		public DutyAssignmentHistory DutyAssignmentHistory => _DutyAssignmentHistory;



		#endregion
		/// <summary>
		/// The path starts empty, so SetPathXML must be called before reading or saving or the file
		/// open fails and is logged.
		/// </summary>
		public AssignmentHistorySRR()
		{
			_DutyAssignmentHistory = new DutyAssignmentHistory();
			_strPathXML = "";
		}


		/// <summary>
		/// iResult is always 1; the out parameter only gives COM callers a result value.
		/// </summary>
		public void SetPathXML(string strPathXML, out long iResult)
		{
			_strPathXML = strPathXML;
			iResult = 1;
		}

		public bool ReadDutyAssignmentHistory(out long iNumberEntriesRead)
		{
			bool bResult = false;
			iNumberEntriesRead = 0;

			try
			{

				// Cleared first so that, if the file cannot be opened, the old history is not left
				// looking loaded; a failed read returns false with an empty list.
				_DutyAssignmentHistory.DutyAssignments.Clear();

				XmlSerializer objSerializer = new XmlSerializer(_DutyAssignmentHistory.GetType());
				using (StreamReader objSR = new StreamReader(_strPathXML))
				{
					// Replaces the whole object, so any reference taken earlier through
					// DutyAssignmentHistory now points at the old copy.
					_DutyAssignmentHistory = (DutyAssignmentHistory)objSerializer.Deserialize(objSR);
					// The dictionary is not serialized and must be rebuilt after loading; if two
					// entries share a template and date, the first is kept.
					_DutyAssignmentHistory.BuildDutyAssignmentDictionaryFromList();
					iNumberEntriesRead = _DutyAssignmentHistory.DutyAssignments.Count;
					bResult = true;
				}
			}
			catch (Exception ex)
			{
				_logger.Error(ex);
			}

			return bResult;
		}

		public bool SaveDutyAssignmentHistory()
		{
			bool bResult = false;

			try
			{
				// Adds made through AddAssignments live only in the dictionary, so the list is
				// refreshed from it before writing or they would be lost.
				_DutyAssignmentHistory.BuildDutyAssignmentListFromDictionary();

				XmlSerializer objSerializer = new XmlSerializer(_DutyAssignmentHistory.GetType());
				// StreamWriter overwrites the file, so a serialization failure part way can leave
				// it truncated.
				using (StreamWriter objSR = new StreamWriter(_strPathXML))
				{
					objSerializer.Serialize(objSR, _DutyAssignmentHistory);
					bResult = true;
				}
			}
			catch (Exception ex)
			{
				_logger.Error(ex);
			}

			return bResult;
		}

		/// <summary>
		/// Writes six fixed entries for template -1 under today's date and saves to a hard-coded
		/// path; a second run the same day fails the add because the key already exists.
		/// </summary>
		public void Test()
		{
			long iResult;
			SetPathXML(@"d:\testsrr.xml", out iResult);
			List<int> Indices = new List<int>();
			List<int> Types = new List<int>();
			List<string> Names = new List<string>();
			Indices.Add(1);
			Indices.Add(2);
			Indices.Add(3);
			Indices.Add(4);
			Indices.Add(5);
			Indices.Add(6);
			Types.Add(0);
			Types.Add(0);
			Types.Add(0);
			Types.Add(0);
			Types.Add(0);
			Types.Add(0);
			Names.Add("Assign 1");
			Names.Add("Assign 2");
			Names.Add("Assign 3");
			Names.Add("Assign 4");
			Names.Add("Assign 5");
			Names.Add("Assign 6");
			_DutyAssignmentHistory.AddAssignments(DateTime.Today, "W20180101", -1, AssignmentMode.Weekly, Indices, Types, Names);
			SaveDutyAssignmentHistory();
		}
	}
}
