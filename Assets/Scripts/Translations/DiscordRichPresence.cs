/*
 * A singleton table of the rich-presence texts: the private constructor fills parallel ID and Row
 * lists once, and GetRow finds a row by its ID, or logs an error and returns null. The {game} and
 * {perc} placeholders are stored as written.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Translations
{
	public sealed class DiscordRichPresence : DB
	{

		#pragma warning disable 0414 // suggests the following variable is never used (it is used in the Inspector).
		#pragma warning disable 0219 // suggests the initialized variable value is never used (it is used in Inspector).
		/// <summary>
		/// Rows[i] belongs to rowIDs[i], and both lists are public and settable, so whatever
		/// changes one must change the other the same way, or GetRow hands back the wrong row.
		/// </summary>
		public List<string> rowIDs { get { return _rowIDs; } set { _rowIDs = value;} }
		public List<Row> Rows = new List<Row>();
		public List<string> _rowIDs = new List<string>();
		#pragma warning restore 0219
		#pragma warning restore 0414


		private DiscordRichPresence()
		{
			// Only English is filled; the five empty arguments are the fr, es, it, pl and pt
			// texts, in that order.
			AddRow("game_playing",
				"Playing {game}",
				"",
				"",
				"",
				"",
				""
				);

			AddRow("game_downloading",
				"Downloading {game}",
				"",
				"",
				"",
				"",
				""
				);

			AddRow("game_installing",
				"Installing {game}",
				"",
				"",
				"",
				"",
				""
				);

			AddRow("state_percCompleted",
				"{perc} completed",
				"",
				"",
				"",
				"",
				""
				);
		}

		public Row GetRow(string in_RowString)
		{
			Row ret = null;
			if (!rowIDs.Contains(in_RowString))
			{
				Debug.LogError("\""+in_RowString+"\" is not a member of the \"DiscordRichPresence\" IDs enumeration.");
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

		/// <summary>
		/// The first read of Instance builds the table, and the empty static constructor of
		/// NestedDB keeps the runtime from building it any earlier.
		/// </summary>
		public static DiscordRichPresence Instance { get { return NestedDB.instance; } }
		private class NestedDB { static NestedDB() { } internal static readonly DiscordRichPresence instance = new DiscordRichPresence(); }
	}
}
