/*
 * Imports the numbered extract and the FIPS codes twice into an in-memory SQLite database. It then
 * checks that the second import replaces the tables, that fields keep their text, and that the
 * summary title lists the distinct agency codes.
 */
using System.Data;
using System.Data.Common;
using Microsoft.Data.Sqlite;
using Xunit;

namespace RSA911EditCheckerLib.Tests
{
    public class SqlTests
    {
        /// <summary>
        /// Returns the first column of the first row as an int, so it also reads a single value
        /// such as a Row number, not only counts.
        /// </summary>
        private static int Count(DbConnection connection, string sql)
        {
            using (DbCommand command = connection.CreateCommand())
            {
                command.CommandText = sql;
                return System.Convert.ToInt32(command.ExecuteScalar());
            }
        }

        [Fact]
        public void InsertDataIntoSql_ImportsExtractAndFIPSCodes_ReplacesOnReimport_AndTitlesAgencies()
        {
            string errorMessage = null;
            Sql.SqlTableName = "RSA911Extract";
            DataTable csvData = TestExtract.ReadNumbered(ref errorMessage);
            DataTable fipsData = Files.ReadFIPSCodeCsvFile("FIPSCodes.csv", false, ref errorMessage);

            using (SqliteConnection connection = new SqliteConnection("Data Source=:memory:"))
            {
                connection.Open();
                Sql.InsertDataIntoSql(csvData, fipsData, connection);
                Sql.InsertDataIntoSql(csvData, fipsData, connection);

                Assert.Equal(3, Count(connection, "SELECT COUNT(*) FROM [RSA911Extract]"));
                // Row 3 is the A003 row, and its missing date of birth is stored as an empty
                // string, so = '' matches it.
                Assert.Equal(3, Count(connection, "SELECT [Row] FROM [RSA911Extract] WHERE [Element2] = 'A003' AND [Element4] = ''"));
                Assert.Equal(fipsData.Rows.Count, Count(connection, "SELECT COUNT(*) FROM [FIPSCodes]"));
                Assert.Equal(1, Count(connection, "SELECT COUNT(*) FROM [FIPSCodes] WHERE [FIPSCode] = '01001' AND [CountyName] = 'Autauga County'"));
                Assert.Equal("RSA-911 extract for agency code(s) 10, 20", Sql.RetrieveSummaryTitle(connection));
            }
        }
    }
}
