using System.Data;
using System.IO;

namespace RSA911EditCheckerLib.Tests
{
    /// <summary>
    /// A small extract, read and numbered as MainWindow.ProcessFile does.
    /// Row 2 lacks a date of birth and has a county code that is not a FIPS code; row 3 lacks a date of birth.
    /// </summary>
    public static class TestExtract
    {
        public const string HeaderRow = "AgencyCode,UniqueIdentifier,SSN,DateOfBirth,County";
        public const string DataRows = "10,A001,111223333,19900101,01001\n10,A002,222334444,,99999\n20,A003,333445555,,01003\n";

        public static string Write(string text)
        {
            // The temp file is left on disk.
            string fileName = Path.GetTempFileName();
            File.WriteAllText(fileName, text);
            return fileName;
        }

        public static DataTable ReadNumbered(ref string errorMessage)
        {
            DataTable csvData = Files.ReadCsvFile(Write(HeaderRow + "\n" + DataRows), true, ref errorMessage);
            // Row is an int column, so the import makes it INT. It numbers rows from 1, as
            // ProcessRules expects when it maps a Row back to csvData.
            csvData.Columns.Add("Row", typeof(System.Int32));
            for (int i = 0; i < csvData.Rows.Count; i++)
            {
                csvData.Rows[i]["Row"] = i + 1;
            }
            return csvData;
        }
    }
}
