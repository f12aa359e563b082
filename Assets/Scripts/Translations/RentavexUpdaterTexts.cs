/*
 * A singleton table of the self-updater's status texts, keyed by ID like the other translation
 * tables: the private constructor fills it once, in English only, on the first read of Instance,
 * and it is read through GetRow, which logs an error and returns null for an unknown ID.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Translations
{
	public sealed class RentavexUpdaterTexts : DB
	{

		#pragma warning disable 0414 // suggests the following variable is never used (it is used in the Inspector).
		#pragma warning disable 0219 // suggests the initialized variable value is never used (it is used in Inspector).
		public List<string> rowIDs { get { return _rowIDs; } set { _rowIDs = value;} }
		public List<Row> Rows = new List<Row>();
		public List<string> _rowIDs = new List<string>();
		#pragma warning restore 0219
		#pragma warning restore 0414


		private RentavexUpdaterTexts()
		{
			AddRow("rentavexSelfUpdater",
				"Rentavex Launcher self-updater",
				"",
				"",
				"",
				"",
				""
				);

			// {cur} is stored as written; whatever shows this text has to put the current version
			// in its place.
			AddRow("rentavexUpdated",
				"Rentavex is up to date ({cur})",
				"",
				"",
				"",
				"",
				""
				);

			AddRow("rentavexObsolete",
				"A new version of Rentavex is available",
				"",
				"",
				"",
				"",
				""
				);

			AddRow("rentavexUnsupported",
				"This version of Rentavex is no longer supported, please update it",
				"",
				"",
				"",
				"",
				""
				);

			AddRow("maintenanceMode",
				"Maintenance in progress, please come back later",
				"",
				"",
				"",
				"",
				""
				);

			AddRow("updateRentavex",
				"This game needs a newer version of Rentavex, please update it",
				"",
				"",
				"",
				"",
				""
				);
		}

		/// <summary>
		/// A caller that reads a field of the result without checking for null throws a
		/// NullReferenceException on a mistyped ID, after the logged error.
		/// </summary>
		public Row GetRow(string in_RowString)
		{
			Row ret = null;
			if (!rowIDs.Contains(in_RowString))
			{
				Debug.LogError("\""+in_RowString+"\" is not a member of the \"RentavexUpdaterTexts\" IDs enumeration.");
				return ret;
			}
			ret = Rows[rowIDs.IndexOf(in_RowString)];
			return ret;
		}

		private void AddRow(string ID,
		                    string en,
		                    string fr,
		                    string es,
		                    string it,
		                    string pl,
		                    string pt
		                    )
		{
			rowIDs.Add(ID);
			Rows.Add(new Row(ID,en,fr,es,it,pl,pt));
		}

		public static RentavexUpdaterTexts Instance { get { return NestedDB.instance; } }
		private class NestedDB { static NestedDB() { } internal static readonly RentavexUpdaterTexts instance = new RentavexUpdaterTexts(); }
	}
}
