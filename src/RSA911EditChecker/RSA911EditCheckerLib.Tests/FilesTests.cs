/*
 * Tests the two CSV readers in Files. Extract columns are named by position whether or not a
 * header row is skipped, and field text such as leading zeros and empty fields stays as strings. A
 * missing file fills the ref error message and yields an empty table, and a later good read leaves
 * that message in place.
 */
using System.Data;
using Xunit;

namespace RSA911EditCheckerLib.Tests
{
    public class FilesTests
    {
        [Fact]
        public void ReadCsvFile_NamesColumnsByPosition_WithOrWithoutHeaderRow()
        {
            string errorMessage = null;
            // The header line only adds columns and is not kept as a row, so both tables end with
            // the same three data rows.
            DataTable withHeader = Files.ReadCsvFile(TestExtract.Write(TestExtract.HeaderRow + "\n" + TestExtract.DataRows), true, ref errorMessage);
            DataTable withoutHeader = Files.ReadCsvFile(TestExtract.Write(TestExtract.DataRows), false, ref errorMessage);

            Assert.Null(errorMessage);
            foreach (DataTable csvData in new[] { withHeader, withoutHeader })
            {
                Assert.Equal(3, csvData.Rows.Count);
                Assert.Equal(5, csvData.Columns.Count);
                Assert.Equal("A001", csvData.Rows[0][Sql.elementUniqueIdentifierColumn]);
                // The empty field between two commas in row 3 is read as an empty string, not a
                // null.
                Assert.Equal("", csvData.Rows[2][Sql.elementDateofBirthColumn]);
                Assert.Equal("01003", csvData.Rows[2]["Element5"]);
            }
        }

        [Fact]
        public void ReadFIPSCodeCsvFile_ReadsTheShippedFile_CodesAsText()
        {
            string errorMessage = null;
            // The file is read from the working directory with no header row, so its first line is
            // the first data row.
            DataTable fipsData = Files.ReadFIPSCodeCsvFile("FIPSCodes.csv", false, ref errorMessage);

            Assert.Null(errorMessage);
            Assert.Equal("01001", fipsData.Rows[0]["FIPSCode"]);
            Assert.Equal("Autauga County", fipsData.Rows[0]["CountyName"]);
        }

        [Fact]
        public void Readers_MissingFile_SetErrorMessageNamingIt_AndLaterReadsKeepIt()
        {
            string errorMessage = null;
            DataTable fipsData = Files.ReadFIPSCodeCsvFile("Missing FIPS.csv", false, ref errorMessage);
            Assert.Contains("Missing FIPS.csv", errorMessage);
            Assert.Equal(0, fipsData.Rows.Count);

            // As in ProcessFile: a good extract read after a failed one must not hide the failure
            Files.ReadCsvFile(TestExtract.Write(TestExtract.DataRows), false, ref errorMessage);
            Assert.Contains("Missing FIPS.csv", errorMessage);

            errorMessage = null;
            DataTable csvData = Files.ReadCsvFile("Missing extract.csv", true, ref errorMessage);
            Assert.Contains("Missing extract.csv", errorMessage);
            Assert.Equal(0, csvData.Rows.Count);
        }
    }
}
