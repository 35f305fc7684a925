/*
 * Drives RulesEngine over the RSA Edit Checks folder and a second rule set written to a temporary
 * folder. One test checks that ReadFirstRule copies a rule file's version and date into RulesXml's
 * static properties, while ReadServerFirstRule only returns the parsed root. The other loads the
 * numbered extract and FIPS codes into an in-memory SQLite database and checks the totals, columns
 * and error rows that ProcessRules builds.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Microsoft.Data.Sqlite;
using Xunit;

namespace RSA911EditCheckerLib.Tests
{
    public class RulesEngineTests
    {
        /// <summary>
        /// This path is relative to the working directory; the folder's own name, RSA Edit Checks,
        /// becomes the Edit Type of its results.
        /// </summary>
        private static readonly string StubRules = Path.Combine("rules", "RSA Edit Checks");

        [Fact]
        public void ReadFirstRule_SetsVersionAndDate_ReadServerFirstRule_LeavesThem()
        {
            RulesEngine.ReadFirstRule(Path.Combine(StubRules, "Element1.xml"));
            Assert.Equal("Sample 1.0", RulesXml.RsaRulesVersion);
            Assert.Equal("2026-12-01", RulesXml.RSARulesModifiedDate);

            string serverRules = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            File.WriteAllText(serverRules, "<RsaRules Version=\"Sample 2.0\" ModifiedDate=\"2027-01-01\" ElementNumber=\"1\" ElementName=\"Agency Code\" />");
            RulesXml.RsaRules serverRulesRoot = RulesEngine.ReadServerFirstRule(serverRules);

            Assert.Equal("2027-01-01", serverRulesRoot.ModifiedDate);
            Assert.Equal("2026-12-01", RulesXml.RSARulesModifiedDate);
            Assert.Equal("Sample 1.0", RulesXml.RsaRulesVersion);
        }

        // The Run path as MainWindow.ProcessFile joins it, over the stub rules and a second rule set
        [Theory]
        [InlineData(false, 3)]
        [InlineData(true, 4)]
        public void ProcessRules_RunsEveryEditCheckOfEachRuleSet(bool showAllErrors, int expectedIssues)
        {
            // Its one check flags row 3, the only row whose agency code is 20, so it adds one edit
            // check and one error to the totals.
            string agencyRules = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "Agency Checks")).FullName;
            File.WriteAllText(Path.Combine(agencyRules, "Element1.xml"),
                "<RsaRules ElementNumber=\"1\" ElementName=\"Agency Code\"><EditCheck ErrorMessage=\"Not agency 10\">[Element1] != '10'</EditCheck></RsaRules>");

            string errorMessage = null;
            // InsertDataIntoSql and ProcessRules both read this shared static table name, so it is
            // set before either runs.
            Sql.SqlTableName = "RSA911Extract";
            DataTable fipsData = Files.ReadFIPSCodeCsvFile("FIPSCodes.csv", false, ref errorMessage);
            DataTable csvData = TestExtract.ReadNumbered(ref errorMessage);
            int totalEditChecks = 0;
            int totalErrors = 0;
            DataTable rulesResults;
            // An in-memory SQLite database lives only while its connection is open, so the rules
            // must run inside this block.
            using (SqliteConnection connection = new SqliteConnection("Data Source=:memory:"))
            {
                connection.Open();
                Sql.InsertDataIntoSql(csvData, fipsData, connection);
                rulesResults = RulesEngine.ProcessRules(new List<string> { StubRules, agencyRules }, ref totalEditChecks, csvData, ref totalErrors, connection, showAllErrors);
            }

            // Four checks find four rows in all: the agency check finds 1, element 4 finds the two
            // rows lacking a date of birth, element 5 finds one county, and the remaining check
            // finds none. Listing only each check's first row drops one element 4 row, which gives
            // 3 issues instead of 4.
            Assert.Equal(4, totalEditChecks);
            Assert.Equal(4, totalErrors);
            Assert.Equal(expectedIssues, rulesResults.Rows.Count);
            Assert.Equal(new[] { "Element Number", "Element Name", "Error Message", "Error Row", "Cleaned Error Row", "Edit Type" },
                rulesResults.Columns.Cast<DataColumn>().Select(column => column.ColumnName));

            DataRow county = rulesResults.Select("[Element Number] = 5").Single();
            Assert.Equal("County code is not a FIPS code", county["Error Message"]);
            Assert.Equal("10,A002,222334444,,99999,2", county["Error Row"]);
            Assert.Equal("10,,,,99999,2", county["Cleaned Error Row"]);
            Assert.Equal("RSA Edit Checks", county["Edit Type"]);
            Assert.Equal("Agency Checks", rulesResults.Select("[Element Number] = 1").Single()["Edit Type"]);
            Assert.Equal(showAllErrors ? 2 : 1, rulesResults.Select("[Element Number] = 4").Length);
        }
    }
}
