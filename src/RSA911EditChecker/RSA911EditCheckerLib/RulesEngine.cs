/*
 * Parses rule files with one shared XmlSerializer and runs their edit checks as SQL against the
 * extract table that Sql.InsertDataIntoSql loaded. ProcessRules walks each rule folder, each XML
 * file in it and each check. It selects the Row numbers the check's condition matches, maps each
 * back into csvData, and records the full and cleaned row. ReadFirstRule also stores the parsed
 * version and date in RulesXml's static properties.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace RSA911EditCheckerLib
{
    /// <summary>
    /// Reads the rules and runs their edit checks against the extract in the database.
    /// A rule set is a folder; each ElementN.xml in it is one RulesXml.RsaRules.
    /// </summary>
    public class RulesEngine
    {
        private static XmlSerializer rulesSerializer = new XmlSerializer(typeof(RulesXml.RsaRules));

        /// <summary>
        /// Sets the version and modified date of the latest rules from their first rule file.
        /// </summary>
        public static void ReadFirstRule(string path)
        {
            RulesXml.RsaRules rsaRules = ReadServerFirstRule(path);
            RulesXml.RsaRulesVersion = rsaRules.Version;
            RulesXml.RSARulesModifiedDate = rsaRules.ModifiedDate;
        }

        public static RulesXml.RsaRules ReadServerFirstRule(string path)
        {
            // A missing or unparsable file throws out of this method, since nothing here catches
            // it.
            using (StreamReader reader = new StreamReader(path))
            {
                return (RulesXml.RsaRules)rulesSerializer.Deserialize(reader);
            }
        }

        /// <summary>
        /// totalEditChecks and totalErrors are added to, not reset. csvData must be the same
        /// numbered table that was inserted, since Row values index back into it.
        /// </summary>
        public static DataTable ProcessRules(List<string> rulesPaths, ref int totalEditChecks, DataTable csvData, ref int totalErrors, DbConnection connection, bool showAllErrors)
        {
            //MainWindow removes the Error Row or the Cleaned Error Row by index: keep this order
            DataTable rulesResults = new DataTable();
            rulesResults.Columns.Add("Element Number", typeof(int));
            rulesResults.Columns.Add("Element Name");
            rulesResults.Columns.Add("Error Message");
            rulesResults.Columns.Add("Error Row");
            rulesResults.Columns.Add("Cleaned Error Row");
            rulesResults.Columns.Add("Edit Type");

            // These are the positions of Element2 to Element4 in csvData; a missing one yields -1,
            // and the blanking below would then throw.
            int[] identifyingColumns = new[] { Sql.elementUniqueIdentifierColumn, Sql.elementSSNColumn, Sql.elementDateofBirthColumn }
                .Select(column => csvData.Columns.IndexOf(column)).ToArray();

            foreach (string rulesPath in rulesPaths)
            {
                // The folder's last name labels every result from it; for example, rules/RSA Edit
                // Checks gives RSA Edit Checks.
                string editType = Path.GetFileName(rulesPath);
                foreach (string rulesFile in Directory.GetFiles(rulesPath, "*.xml"))
                {
                    RulesXml.RsaRules rsaRules = ReadServerFirstRule(rulesFile);
                    foreach (RulesXml.EditCheck editCheck in rsaRules.EditChecks)
                    {
                        totalEditChecks += 1;
                        List<int> errorRows = new List<int>();
                        using (DbCommand command = connection.CreateCommand())
                        {
                            // The condition is inserted verbatim and must be valid SQL for the
                            // connected engine. For example, [Element1] != '10' becomes SELECT
                            // [Row] FROM [RSA911Extract] WHERE ([Element1] != '10') ORDER BY
                            // [Row]. Sorting makes the first row listed the lowest numbered.
                            command.CommandText = "SELECT [Row] FROM [" + Sql.SqlTableName + "] WHERE (" + editCheck.Condition + ") ORDER BY [Row]";
                            using (DbDataReader reader = command.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    // Convert.ToInt32 accepts whichever integer type the provider
                                    // returns for the Row column.
                                    errorRows.Add(Convert.ToInt32(reader[0]));
                                }
                            }
                        }
                        // Every matching row counts toward totalErrors, even when only the first
                        // is listed.
                        totalErrors += errorRows.Count;

                        foreach (int errorRow in showAllErrors ? errorRows : errorRows.Take(1).ToList())
                        {
                            //ProcessFile numbers the rows from 1
                            object[] values = csvData.Rows[errorRow - 1].ItemArray;
                            // The full row text is taken before the identifying fields are
                            // blanked, so 10,A002,222334444,,99999,2 gives the cleaned row
                            // 10,,,,99999,2.
                            string errorRowText = string.Join(",", values);
                            foreach (int column in identifyingColumns)
                            {
                                values[column] = "";
                            }
                            rulesResults.Rows.Add(rsaRules.ElementNumber, rsaRules.ElementName, editCheck.ErrorMessage, errorRowText, string.Join(",", values), editType);
                        }
                    }
                }
            }
            return rulesResults;
        }
    }
}
