using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Parses CSV text into CSVLine rows and looks cells up by row ID and header name. Each row's first
/// cell is its ID, and the header row is the one whose ID is "ID". Lookups scan rows in order, so
/// with duplicate IDs the first row wins.
/// </summary>
public class CSVReader
{
    //Stores everything in the CSV text file as a string
    private string csvString = "";

    //The List houses the separate items, while CSVLines house an ID for the line, and the items of the line itself
    public List<CSVLine> lines = new List<CSVLine>();

    //This function sets the csvString and iterates through the lines, which it adds into the lines list
    public void SetCSVData(string newString)
    {
        csvString = newString;
        // Clearing first means each call replaces the rows rather than adding to those of earlier
        // text.
        lines.Clear();

        //Take every line and parse it into the lines list
        foreach (string line in GetEscapedLines())
        {
            //This gets the cells in the line, beig parsed, and parses them as well
            List<string> items = GetEscapedCells(line);
            //Add them to the list
            lines.Add(new CSVLine(items));
        }
    }

    //Parses the csv into readable lines
    public List<string> GetEscapedLines()
    {
        //The list being housed and returned by the function
        List<string> items = new List<string>();
        //Stores whether the parser is within an escape ("") or not
        bool isWithinEscape = false;
        //Stores whether the parser is within a nested escape ('""')
        bool isWithinDoubleEscape = false;

        //This stores the current line being parsed
        string currentLine = "";

        // Null or empty text gives one line starting with "Error: ". GetEscapedCells passes that
        // line through as a single cell instead of parsing it.
        if (String.IsNullOrEmpty(csvString))
        {
            Debug.Log("Error: Trying to get values with no csv data set.");
            items.Add("Error: csv data undefined");
            return items;
        }

        //Parser
        foreach (char c in csvString)
        {
            //Reset the statuses if they're in a crazy state
            if ((isWithinDoubleEscape) && (isWithinEscape))
            {
                // Both flags are set only on the character after a closing quote. Clearing them
                // here lets a following quote open a quoted section again, as with a doubled
                // quote.
                isWithinEscape = false;
                isWithinDoubleEscape = false;
            }

            //First half of status setting. This sets whether the parser is within an or double escape, where valid
            if (c == '\"')
            {
                //Set isWithinEscape, if this quote isn't the second in a set
                if (!isWithinEscape && !isWithinDoubleEscape)
                {
                    // Quote characters are left in the line here; GetEscapedCells removes them.
                    isWithinEscape = true;
                }
                //If it is the second quote in a set, set isWithinDoubleEscape to true
                else if (isWithinEscape && (!isWithinDoubleEscape))
                {
                    isWithinDoubleEscape = true;
                }
            }

            //Second half of status setting. This checks what the next character is, based on the statuses determined above
            if (c == LINE_PARSER)
            {
                //If we're inside an escape, keep the line break as part of the current line
                if (isWithinEscape && (!isWithinDoubleEscape))
                {
                    currentLine += c.ToString();
                    continue;
                }

                //We're not inside an escape, so add this line to the list and start a new one
                items.Add(currentLine);
                // '\r' is not a separator, so with CRLF text each line keeps a trailing '\r' until
                // the Trim on its last cell.
                currentLine = "";
                continue;
            }

            //If there are no special cases, just add the char to the current lin
            currentLine += c.ToString();
        }

        //Finish off and clean up
        items.Add(currentLine + " ");
        // The space added to the final line is removed by the Trim on its last cell. Text ending
        // in a newline therefore yields one more row with a single empty cell, whose ID is "" and
        // which reports isBlank.
        currentLine = "";
        return items;
    }

    //This function separates the cells (the column elements of each line) into their own strings
    //It then returns the List that stores all the cells
    //This function takes the string of the line that is being parsed again, consequently parsing it as well
    public List<string> GetEscapedCells(string line)
    {
        //The list that this function returns
        List<string> cells = new List<string>();
        //If an error message has been sent back, pass it through
        if (line.StartsWith("Notfound: ") || line.StartsWith("Error: "))
        {
            // Kept whole so the marker becomes both the row's ID and its only cell.
            cells.Add(line);
            return cells;
        }
        //Two bools, which include whether the parser is within an escape (i.e. quotation mark -> ") and whether the parser is within a nested escape (i.e. '\"")
        bool isWithinEscape = false;
        // isWithinComma marks a quote seen inside quotes. If the very next character is also a
        // quote, one literal quote is kept, so the cell text "a""b" parses to a"b.
        bool isWithinDoubleEscape = false;
        //Stores whether the parser is within an isWithinComma range
        bool isWithinComma = false;
        //Stores the current cell being parsed
        string currentLine = "";

        // No quote is appended except the second of a doubled pair, so the surrounding quotes are
        // dropped.
        foreach (char c in line)
        {
            //In the case that the bools are in an illegal state, reset both. The only legal states are both bools being false or only one being true
            if ((isWithinDoubleEscape) && (isWithinEscape))
            {
                // From here on a comma splits cells again.
                isWithinEscape = false;
                isWithinDoubleEscape = false;
            }

            //Determine what mode the parser is in
            if (c == '\"')
            {
                //Determine whether the previous character was a quote as well, and keep this quote if so
                if (isWithinComma)
                {
                    // This is the second quote of a pair. The state check above has just cleared
                    // both flags, so the code below opens the quoted section again and the cell
                    // carries on as quoted.
                    currentLine += c.ToString();
                    isWithinComma = false;
                }
                else
                {
                    //An opening quote pairs with none
                    isWithinComma = isWithinEscape;
                }

                //If we're not already parsing inside a quote, but we are in one now, set this as such
                if (!isWithinEscape && !isWithinDoubleEscape)
                {
                    isWithinEscape = true;
                }
                else if (isWithinEscape && (!isWithinDoubleEscape))
                {
                    isWithinDoubleEscape = true;
                }
            }
            //This is dependent upon the isWithinComma bool, so this function must be here
            else if (c != '\"')
            {
                // Any other character ends a pending pair, so two quotes with text between them
                // are not merged.
                isWithinComma = false;
            }

            //The parser has either reached a comma or it hasn't
            if (c == CELL_PARSER)
            {
                //Only parse inside the escape if the parser isn't being nested in another escape (i.e. so someone could write ""something, and insert a comma into the CSV and it would appear)
                if (isWithinEscape && (!isWithinDoubleEscape))
                {
                    currentLine += c.ToString();
                    continue;
                }

                //If the parser is no longer in an escape, add this cell to the list of cells and set currentLine to blank for the next cell
                cells.Add(currentLine);
                // Cells split here are not trimmed, so "a, b" gives "a" and " b". Only the final
                // cell of a line is trimmed.
                currentLine = "";
                continue;
            }
            else if (c != '\"')
            {
                currentLine += c.ToString();
            }
        }

        //End this line's processing and clean it up
        cells.Add(currentLine.Trim());
        currentLine = "";
        return cells;
    }

    //This function searches through the CSV lines list, testing to see of a line contains a specified ID, specified as the string parameter
    //It returns the first line that matches that ID
    public CSVLine GetLineFromID(string ID)
    {
        //Run a loop that checks each line's ID against the specified ID 
        foreach (CSVLine line in lines)
        {
            // The comparison is exact and case-sensitive.
            if (line.ID == ID)
            {
                //If the IDs matches, return the line
                return line;
            }
        }

        //Let the user know the line has not been found and return it
        Debug.LogError("\"" + ID + "\" isn't within the IDs of the current csv data\nCSV data:\n" + csvString);
        // The returned row has the single cell "Notfound: " + ID, which is also its ID, so GetCell
        // and Parse can recognise it.
        return new CSVLine(new List<string>() { "Notfound: " + ID });
    }

    //Returns a string held in a CSVLine's list of strings
    public string GetCell(CSVLine line, int column)
    {
        //A line shorter than the header has blank cells; a line not found passes its message on
        if (column >= line.items.Count)
            return line.ID.StartsWith("Notfound: ") ? line.ID : "";
        // The column must be zero or more; counts past the end of the row are handled above.
        return line[column];
    }

    //This function searches through the provided csv data, dictated by the ID (the first item) of each line, which is found through GetLineFromID, and returning the cell based on the cell number (the column number)
    public string GetCellFromCSV(string ID, int columnIndex)
    {
        //GetLineFromID searches through the csv lines and returns the line with the specified ID, and then GetCell parses ID with the column number
        return GetCell(GetLineFromID(ID), columnIndex);
    }

    //This function returns the item, or rather cell, basd off the specified header and ID (ID = x coordinate and tag = y coordinate)
    public string Parse(string ID, string column)
    {
        //Get the columns, an essential part of the CSV
        List<string> columns = GetColumns();

        //If the 0th value of the retrieved columns was either "Notfound: " or "Error: ", the parser couldn't foind one or the other, and so the column row is missing
        if (columns[0].StartsWith("Notfound: ") || columns[0].StartsWith("Error: "))
        {
            // Without a header row, GetColumns returns the "Notfound: " row from GetLineFromID.
            Debug.LogError("Error: the header row couldn't be found in the provided csv data\nThe header row's ID must be \"ID\".\nIf header row is missing, use GetCellFromCSV(string ID, int columnNumber) instead\nCSV Data:\n" + csvString);
            return "Error: language row not found";
        }

        //If the requested column (the x coordinate, so to speak), isn't found within the columns list, the function informs the user and then ends
        if (!columns.Contains(column))
        {
            Debug.LogError("Error: the demanded header ID (" + column + ") doesn't exist in the csv data\n" + csvString);
            return "Error: language undefined";
        }

        //GetLineFromID searches through the csv lines and returns the line with the specified ID, and then GetCell parses the result, as well as GetColumnIDIndex, which returns the column'g ID
        return GetCell(GetLineFromID(ID), GetColumnIDIndex(column));
    }

    //This function runs the Parse function, as well as performing other checks
    //If the ID doesn't exist, it returns the fallback string
    //Otherwise it returns the parsed cell, unless fallbackIfBlank is true and the cell is blank, in which case it returns the fallback string
    public string SafeParse(string ID, string column, string fallbackString = "", bool fallbackIfBlank = false)
    {
        //Check if the ID exists before parsing
        if (!IDExists(ID))
            return fallbackString;

        //This function's main point: Parseing the CSV
        string result = Parse(ID, column);

        //Check if an result has been achieved through Parse and whether the ID was found within this CSV. This check is technically redundant, but is kept in the code for insurance.
        if (IDExists(ID))
        {
            //Return the result unless it is blank and a fallback for blanks is requested
            if ((!fallbackIfBlank) || (result != ""))
                return result;
        }

        // Error strings from Parse, for a missing header or column, are returned as they are. Only
        // an unknown ID, or a blank cell when fallbackIfBlank is set, gives the fallback.
        return fallbackString;
    }

    //This function grabs the columns and then searches through them, finding the index that matches the provided string (called column for reasoning for the name of the function, the columns variable passed in). It returns that index
    public int GetColumnIDIndex(string column)
    {
        // Returns -1 when the header lacks the column. Header cell 0 is "ID", so asking for "ID"
        // gives index 0, the row ID column.
        return GetColumns().IndexOf(column);
    }

    //This function runs through the lines of the csv, first to last, adding the first item to a list, which it then returns
    public List<string> GetIDs()
    {
        //The list being returned
        List<string> IDs = new List<string>();

        //Runs through the csv lines, appending the first of each one to the IDs list and consequently returning it
        foreach (CSVLine line in lines)
        {
            // Every row holds at least one item, because GetEscapedCells always adds a final cell.
            IDs.Add(line.items[0]);
        }
        return IDs;
    }

    //Returns the columns of the CSV, excluding the ID column at the front
    public List<string> GetSimpleColumns()
    {
        // The list is copied first so that removing the ID column leaves the header row's stored
        // items intact.
        List<string> columns = new List<string>(GetColumns());
        columns.RemoveAt(0);
        return columns;
    }

    //This function returns the items of the header line (the line with the ID "ID"), which hold the column IDs
    public List<string> GetColumns()
    {
        // This is the header row's own list, so changing it changes the stored row. With no header
        // row, it is the single-cell "Notfound: ID" list.
        return GetLineFromID(HEADER_ID).items;
    }

    //This function determines whether the provided ID is found within the CSV lines
    public bool IDExists(string ID)
    {
        // Builds the full ID list on every call.
        return GetIDs().Contains(ID);
    }

    //This allows users to create a new CSV Reader, if they prefer to use the function over using new CSVReader()
    public static CSVReader New(string data)
    {
        CSVReader reader = new CSVReader();
        reader.SetCSVData(data);
        return reader;
    }

    //Constants
    private const char CELL_PARSER = ',';
    private const char LINE_PARSER = '\n';
    private const string HEADER_ID = "ID";
}

//This class allows for the CSV items to be stored in the CSVLines, which are subsequently stored in the Lines list (in CSVReader)
public class CSVLine
{
    //The (x,0) value of the CSV line, and the ID of the line respectively
    public string ID;
    //The items are the values of the line, where (0,y)
    public List<string> items = new List<string>();

    //A default setter
    public CSVLine(List<string> data)
    {
        // data must hold at least one item. The list is stored as given, so items and the caller's
        // list are the same object.
        ID = data[0];
        items = data;
    }

    //Check if this line doesn't hold anything but blank (or empty) strings
    public bool isBlank { get { foreach (string item in items) if (!String.IsNullOrEmpty(item)) return false; return true; } }

    //Check if this line doesn't hold an item in (0,0)
    public bool isEmpty { get { return String.IsNullOrEmpty(ID); } }

    //Get an item by `line[i]` rather than `line.items[i]`
    public string this[int i] { get { return items[i]; } set { items[i] = value; } }
}
