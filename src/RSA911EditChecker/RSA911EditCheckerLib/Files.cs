using System;
using System.Data;
using System.IO;

namespace RSA911EditCheckerLib
{
    /// <summary>
    /// Reads the RSA-911 extract and the FIPS code files.
    /// </summary>
    public class Files
    {
        public static string RulesWebsiteURL { get; set; }

        public static bool FileExists(string path)
        {
            return File.Exists(path);
        }

        /// <summary>
        /// Reads the extract: column i (from 1) is named Element + i, whether or not the file has a header row.
        /// </summary>
        public static DataTable ReadCsvFile(string fileName, bool hasHeaderRow, ref string errorMessage)
        {
            return ReadCsv(fileName, hasHeaderRow, ref errorMessage);
        }

        public static DataTable ReadFIPSCodeCsvFile(string fileName, bool hasHeaderRow, ref string errorMessage)
        {
            return ReadCsv(fileName, hasHeaderRow, ref errorMessage, "FIPSCode", "CountyName");
        }

        private static DataTable ReadCsv(string fileName, bool hasHeaderRow, ref string errorMessage, params string[] columnNames)
        {
            DataTable csvData = new DataTable();
            try
            {
                string[] lines = File.ReadAllLines(fileName);
                for (int i = 0; i < lines.Length; i++)
                {
                    if (lines[i].Trim() == "")
                    {
                        continue;
                    }
                    // Lines are split on every comma, with no quote handling, and an empty field
                    // between commas becomes an empty string.
                    string[] fields = lines[i].Split(',');
                    while (csvData.Columns.Count < fields.Length)
                    {
                        int column = csvData.Columns.Count;
                        // Example: with no names, index 0 becomes Element1; for the FIPS file,
                        // index 0 is FIPSCode, 1 is CountyName and 2 would be Element3.
                        csvData.Columns.Add(column < columnNames.Length ? columnNames[column] : "Element" + (column + 1), typeof(string));
                    }
                    if (i > 0 || !hasHeaderRow)
                    {
                        csvData.Rows.Add(fields);
                    }
                }
            }
            catch (Exception ex)
            {
                errorMessage = "Could not read the file " + fileName + ": " + ex.Message;
                // Any rows read before the failure are discarded.
                return new DataTable();
            }
            return csvData;
        }
    }
}
