/*
 * Copies DataTables into database tables through any DbConnection. Each table is dropped,
 * recreated with the DataTable's column names and filled row by row with one parameterised INSERT,
 * and both imports share one transaction. The extract goes into the table named by the static
 * SqlTableName, which must be set first and is also read by RetrieveSummaryTitle and RulesEngine.
 * RetrieveSummaryTitle lists the distinct agency codes of that table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace RSA911EditCheckerLib
{
    /// <summary>
    /// Imports the extract and the FIPS codes into the database. Takes any DbConnection and
    /// uses only SQL that both SQL Server and SQLite accept.
    /// </summary>
    public class Sql
    {
        public static string SqlExpressInstance { get; set; }
        public static string SqlDatabaseName { get; set; }
        public static string SqlTableName { get; set; }

        //RSA-911 elements 2, 3 and 4: the identifying columns
        public const string elementUniqueIdentifierColumn = "Element2";
        public const string elementSSNColumn = "Element3";
        public const string elementDateofBirthColumn = "Element4";

        private const string FIPSCodesTableName = "FIPSCodes";

        public static void InsertDataIntoSql(DataTable csvData, DataTable fipsData, DbConnection connection)
        {
            // If either import throws, the transaction is disposed without Commit and rolled back,
            // so neither table is left half replaced.
            using (DbTransaction transaction = connection.BeginTransaction())
            {
                InsertTable(csvData, SqlTableName, connection, transaction);
                InsertTable(fipsData, FIPSCodesTableName, connection, transaction);
                transaction.Commit();
            }
        }

        private static void InsertTable(DataTable data, string tableName, DbConnection connection, DbTransaction transaction)
        {
            List<DataColumn> columns = data.Columns.Cast<DataColumn>().ToList();
            using (DbCommand command = connection.CreateCommand())
            {
                // A command on a connection with a pending transaction must be enlisted in it, or
                // providers such as Microsoft.Data.Sqlite reject it.
                command.Transaction = transaction;
                // Dropping first makes a second import replace the table rather than add to it.
                command.CommandText = "DROP TABLE IF EXISTS [" + tableName + "]";
                command.ExecuteNonQuery();

                // Int columns such as Row become INT and all others NVARCHAR(255), for example
                // [Element1] NVARCHAR(255), ..., [Row] INT.
                command.CommandText = "CREATE TABLE [" + tableName + "] (" +
                    string.Join(", ", columns.Select(column => "[" + column.ColumnName + "] " + (column.DataType == typeof(int) ? "INT" : "NVARCHAR(255)"))) + ")";
                command.ExecuteNonQuery();

                command.CommandText = "INSERT INTO [" + tableName + "] (" +
                    string.Join(", ", columns.Select(column => "[" + column.ColumnName + "]")) + ") VALUES (" +
                    string.Join(", ", columns.Select(column => "@p" + column.Ordinal)) + ")";
                // Parameters are added in column order, so Parameters[i] matches column i in the
                // loop below.
                foreach (DataColumn column in columns)
                {
                    DbParameter parameter = command.CreateParameter();
                    parameter.ParameterName = "@p" + column.Ordinal;
                    command.Parameters.Add(parameter);
                }
                foreach (DataRow row in data.Rows)
                {
                    for (int i = 0; i < columns.Count; i++)
                    {
                        command.Parameters[i].Value = row[i];
                    }
                    command.ExecuteNonQuery();
                }
            }
        }

        public static string RetrieveSummaryTitle(DbConnection connection)
        {
            List<string> agencyCodes = new List<string>();
            using (DbCommand command = connection.CreateCommand())
            {
                // Codes are stored as text, so they sort as strings: 10 before 20, and 100 before
                // 9.
                command.CommandText = "SELECT DISTINCT [Element1] FROM [" + SqlTableName + "] ORDER BY [Element1]";
                using (DbDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        agencyCodes.Add(reader[0].ToString());
                    }
                }
            }
            // An empty table leaves nothing after the prefix.
            return "RSA-911 extract for agency code(s) " + string.Join(", ", agencyCodes);
        }
    }
}
