/*
 * Builds the CSV export address for one sheet tab of a Google Sheets spreadsheet, on a host that
 * an environment variable can replace.
 */
using System;

namespace Online
{
    public static class GoogleDrive
    {
        public static string baseURL
        {
            get
            {
                string url = Environment.GetEnvironmentVariable("RENTAVEX_SHEETS_URL");
                // An unset or empty variable keeps the public host, and every trailing slash is
                // trimmed so the path joined after it begins with exactly one.
                return string.IsNullOrEmpty(url) ? "https://docs.google.com" : url.TrimEnd('/');
            }
        }

        public static string GetSheetDownloadLink(string id, string gid)
        {
            return baseURL + "/spreadsheets/d/" + id + "/export?format=csv&gid=" + gid;
        }
    }
}
