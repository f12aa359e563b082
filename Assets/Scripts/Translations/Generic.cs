/*
 * A singleton table of the general interface texts (window, popup buttons, settings and side
 * buttons, game descriptions, fatal errors), each row an ID with an English text and five empty
 * columns for other languages. The constructor runs once, on the first read of Instance, and
 * appends every row in order; GetRow then finds a row by ID, or logs an error and returns null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Translations
{
	public sealed class Generic : DB
	{

		#pragma warning disable 0414 // suggests the following variable is never used (it is used in the Inspector).
		#pragma warning disable 0219 // suggests the initialized variable value is never used (it is used in Inspector).
		public List<string> rowIDs { get { return _rowIDs; } set { _rowIDs = value;} }
		public List<Row> Rows = new List<Row>();
		public List<string> _rowIDs = new List<string>();
		#pragma warning restore 0219
		#pragma warning restore 0414


		private Generic()
		{
			// Window and About popup
			AddRow("title",
				"Rentavex Launcher",
				"",
				"",
				"",
				"",
				""
				);

			AddRow("credits",
				"Unofficial Code Lyoko fan games. Code Lyoko is the property of its respective owners.",
				"",
				"",
				"",
				"",
				""
				);

			AddRow("trailer",
				"Trailer",
				"",
				"",
				"",
				"",
				""
				);

			// Popup buttons and titles
			AddRow("yes",
				"Yes",
				"",
				"",
				"",
				"",
				""
				);

			AddRow("no",
				"No",
				"",
				"",
				"",
				"",
				""
				);

			AddRow("ok",
				"OK",
				"",
				"",
				"",
				"",
				""
				);

			AddRow("cancel",
				"CANCEL",
				"",
				"",
				"",
				"",
				""
				);

			AddRow("quit",
				"Quit",
				"",
				"",
				"",
				"",
				""
				);

			AddRow("tryAgain",
				"Try again",
				"",
				"",
				"",
				"",
				""
				);

			AddRow("back",
				"Back",
				"",
				"",
				"",
				"",
				""
				);

			// Settings menu titles missing from Settings ("discord" is also the Discord side button)
			AddRow("languages",
				"Languages",
				"",
				"",
				"",
				"",
				""
				);

			// Has the same English as the self-updater row of the updater texts table, but the two
			// are separate rows, so editing one leaves the other as it is.
			AddRow("rentavexUpdater",
				"Rentavex Launcher self-updater",
				"",
				"",
				"",
				"",
				""
				);

			AddRow("discord",
				"Discord",
				"",
				"",
				"",
				"",
				""
				);

			// Side buttons
			AddRow("changelog",
				"Changelog",
				"",
				"",
				"",
				"",
				""
				);

			AddRow("website",
				"Website",
				"",
				"",
				"",
				"",
				""
				);

			AddRow("youtube",
				"YouTube",
				"",
				"",
				"",
				"",
				""
				);

			AddRow("forum",
				"Forum",
				"",
				"",
				"",
				"",
				""
				);

			AddRow("facebook",
				"Facebook",
				"",
				"",
				"",
				"",
				""
				);

			AddRow("reddit",
				"Reddit",
				"",
				"",
				"",
				"",
				""
				);

			AddRow("installationFolder",
				"Installation folder",
				"",
				"",
				"",
				"",
				""
				);

			AddRow("savedDataFolder",
				"Saved data folder",
				"",
				"",
				"",
				"",
				""
				);

			AddRow("pluginsFolder",
				"Plugins folder",
				"",
				"",
				"",
				"",
				""
				);

			AddRow("language",
				"Language",
				"",
				"",
				"",
				"",
				""
				);

			AddRow("options",
				"Options",
				"",
				"",
				"",
				"",
				""
				);

			// Game descriptions
			AddRow("IFSCL_uninst_descr",
				"IFSCL is a Code Lyoko fan game in which you run the supercomputer interface.\nSee the Changelog for the latest changes.",
				"",
				"",
				"",
				"",
				""
				);

			// The \n escape puts a line break into the text; the IDs of both descriptions start
			// with the name of a Game enum member followed by _uninst_descr.
			AddRow("LyokoConquerors_uninst_descr",
				"LyokoConquerors is a Code Lyoko fan game.\nSee the Changelog for the latest changes.",
				"",
				"",
				"",
				"",
				""
				);

			// Fatal errors
			AddRow("noGameConnectedError",
				"No game is connected to this launcher",
				"",
				"",
				"",
				"",
				""
				);

			AddRow("managerInterruptedUnknownError",
				"The game manager stopped because of an unknown error",
				"",
				"",
				"",
				"",
				""
				);

			AddRow("fatalErrorContactDev",
				"Please contact the developers",
				"",
				"",
				"",
				"",
				""
				);
		}

		/// <summary>
		/// Each call returns the same Row object held in Rows, a reference type, so a change made
		/// through the result stays in the table.
		/// </summary>
		public Row GetRow(string in_RowString)
		{
			Row ret = null;
			// List.Contains compares strings ordinally, so IDs are case-sensitive: "Yes" finds
			// nothing, only "yes" does.
			if (!rowIDs.Contains(in_RowString))
			{
				Debug.LogError("\""+in_RowString+"\" is not a member of the \"Generic\" IDs enumeration.");
				return ret;
			}
			// IndexOf gives the first match, so if an ID were added twice, its later row could
			// never be returned.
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
			// Appending to both lists in one call is what keeps rowIDs[i] and Rows[i] describing
			// the same row.
			rowIDs.Add(ID);
			Rows.Add(new Row(ID,en,fr,es,it,pl,pt));
		}

		public static Generic Instance { get { return NestedDB.instance; } }
		private class NestedDB { static NestedDB() { } internal static readonly Generic instance = new Generic(); }
	}
}
