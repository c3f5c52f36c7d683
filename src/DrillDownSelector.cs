/*
 * Turns a drill-down column name such as "Table.Field" or "[Table].[Field]" and a cell value into
 * the table and key of the matching row by querying SQL Server. Both methods share the same
 * pattern and branches: Transaction reads the batch number, Cashier returns an empty result
 * without a query, and any other table reads its ID. The Central variant also reads AutoID and ID
 * for Customer rows. Each call opens and closes its own connection, and a name that does not match
 * or any exception gives null.
 */
using System;
using System.Data.SqlClient;
using System.Text.RegularExpressions;

namespace MELDADEX.Reports.Core
{
    public class DrillDownSelector
    {
        public static DrillDownData GetTableIdentifierByDrillDownColumn(string sqlconnectionString, string DrillDownFieldName, object value)
        {
            try
            {
                // Brackets are optional and both names are word characters; "[Item].[Code]" and
                // "Item.Code" both give table Item and field Code. The separator is an unescaped
                // dot, so any single character is accepted there.
                var match =
                    Regex.Match(
                        DrillDownFieldName,
                        @"^\[?(?<tableName>\w*)\s*\]?.\[?(?<fieldName>\w*)\s*\]?$");

                if (!match.Success)
                {
                    return null;
                }
                // Transaction is a T-SQL reserved word, so this query wraps the table name in
                // brackets.
                if (string.Equals(match.Groups["tableName"].Value, "Transaction",
                StringComparison.InvariantCultureIgnoreCase))
                {
                    using (SqlConnection connection = new SqlConnection(sqlconnectionString))
                    {
                        connection.Open();
                        // Table and field names go into the SQL text from the regex groups; only
                        // the cell value is a parameter.
                        SqlCommand cmd = new SqlCommand(string.Format(@"SELECT BatchNumber
                 FROM [{0}] WHERE {1}=@value", match.Groups["tableName"].Value, match.Groups["fieldName"].Value), connection);
                        cmd.Parameters.AddWithValue("@value", value);

                        // With no matching row ExecuteScalar returns null and Convert.ToInt32
                        // turns it into 0; a DBNull value throws and ends in the catch.
                        int batchNumber = Convert.ToInt32(cmd.ExecuteScalar());

                        // The unboxing cast needs the value to be a boxed int; any other type
                        // throws and the method returns null.
                        return new DrillDownData
                        {
                            ID = (int)value,
                            BatchNumber = batchNumber,
                            TableName = match.Groups["tableName"].Value
                        };
                    }
                }
                else if (string.Equals(match.Groups["tableName"].Value, "Cashier",
                StringComparison.InvariantCultureIgnoreCase))
                {
                    // Cashier needs no query; the caller gets ID 0 and an empty table name.
                    return new DrillDownData
                    {
                        ID = 0,
                        TableName = "",

                    };
                }
                else
                {
                    using (SqlConnection connection = new SqlConnection(sqlconnectionString))
                    {
                        connection.Open();
                        // The ID of the first matching row is used, or 0 when none matches.
                        SqlCommand cmd = new SqlCommand(string.Format(@"SELECT 
                ID FROM {0} WHERE {1}=@value", match.Groups["tableName"].Value, match.Groups["fieldName"].Value), connection);
                        cmd.Parameters.AddWithValue("@value", value);

                        int id = Convert.ToInt32(cmd.ExecuteScalar());
                        return new DrillDownData
                        {
                            ID = id,
                            TableName = match.Groups["tableName"].Value,

                        };
                    }
                }
            }
            catch (Exception)
            {
            }
            // Reached only after an exception, which is swallowed.
            return null;
        }



        /// <summary>
        /// Follows the same steps as GetTableIdentifierByDrillDownColumn, but sets AutoID
        /// explicitly and reads both AutoID and ID for Customer.
        /// </summary>
        public static DrillDownData GetTableIdentifierByDrillDownColumnForCentral(string sqlconnectionString, string DrillDownFieldName, object value)
        {
            try
            {
                var match = Regex.Match(DrillDownFieldName, @"^\[?(?<tableName>\w*)\s*\]?.\[?(?<fieldName>\w*)\s*\]?$");
                if (!match.Success)
                    return null;

                if (string.Equals(match.Groups["tableName"].Value, "Transaction",
                    StringComparison.InvariantCultureIgnoreCase))
                {
                    using (var connection = new SqlConnection(sqlconnectionString))
                    {
                        connection.Open();
                        var cmd = new SqlCommand(
                            $@"SELECT BatchNumber
                 FROM [{match.Groups["tableName"].Value}] WHERE {match.Groups["fieldName"].Value}=@value", connection);
                        cmd.Parameters.AddWithValue("@value", value);

                        var batchNumber = Convert.ToInt32(cmd.ExecuteScalar());

                        return new DrillDownData
                        {
                            AutoID = 0,
                            ID = (int)value,
                            BatchNumber = batchNumber,
                            TableName = match.Groups["tableName"].Value
                        };
                    }
                }
                else if (string.Equals(match.Groups["tableName"].Value, "Cashier",
                    StringComparison.InvariantCultureIgnoreCase))
                {
                    return new DrillDownData
                    {
                        AutoID = 0,
                        ID = 0,
                        TableName = "",
                    };
                }
                else
                {
                    // Customer rows have two keys, so a reader is used instead of ExecuteScalar.
                    if (string.Equals(match.Groups["tableName"].Value, "Customer",
                        StringComparison.InvariantCultureIgnoreCase))
                    {
                        using (var connection = new SqlConnection(sqlconnectionString))
                        {
                            connection.Open();
                            using (var cmd =
                                new SqlCommand($@"SELECT AutoID, ID FROM {match.Groups["tableName"].Value} WHERE {match.Groups["fieldName"].Value}=@value",
                                    connection))
                            {
                                cmd.Parameters.AddWithValue("@value", value);
                                using (var reader = cmd.ExecuteReader())
                                {
                                    // Both stay 0 when no row matches.
                                    var autoId = 0;
                                    var id = 0;

                                    // Only the first row is read; a value that is not a non-null
                                    // int makes the cast throw and the method return null.
                                    if (reader.Read())
                                    {
                                        autoId = (int)reader["AutoID"];
                                        id = (int)reader["ID"];
                                    }

                                    return new DrillDownData
                                    {
                                        AutoID = autoId,
                                        ID = id,
                                        TableName = match.Groups["tableName"].Value
                                    };
                                }
                            }
                        }
                    }

                    // Customer returns inside the block above, so only other tables get here.
                    using (var connection = new SqlConnection(sqlconnectionString))
                    {
                        connection.Open();
                        var cmd = new SqlCommand(
                            $@"SELECT 
                ID FROM {match.Groups["tableName"].Value} WHERE {match.Groups["fieldName"].Value}=@value", connection);
                        cmd.Parameters.AddWithValue("@value", value);

                        var id = Convert.ToInt32(cmd.ExecuteScalar());

                        return new DrillDownData
                        {
                            ID = id,
                            TableName = match.Groups["tableName"].Value
                        };
                    }
                }
            }
            catch (Exception)
            {
            }
            // Reached only after an exception, which is swallowed.
            return null;
        }

    }
}
