/*
 * Replaces a store placeholder such as <store city> in report text with the matching field from
 * the configuration table. That table is read once into a static cache that later calls reuse; any
 * failure returns the input unchanged.
 */
using System;
using System.Linq;

namespace MELDADEX.Reports.Core
{
    public class StoreInfoSelector
    {
        private static System.Data.DataTable _StoreInfoTable;

        public static string GetStoreFieldName(string fieldName)
        {
            string result;
            try
            {
                System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex(@"<\s*store\s*(?<storefield>name|city|address|email|zip|phone|fax)\s*>", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                System.Text.RegularExpressions.Match m = r.Match(fieldName);
                if (m.Success)
                {
                    // Loaded lazily; if the query fails before assignment the cache stays null and
                    // the next call tries again.
                    if (_StoreInfoTable == null)
                    {
                        using (var connection = new System.Data.SqlClient.SqlConnection(ReportDefinition.ConnectionString))
                        {
                            connection.Open();
                            System.Data.SqlClient.SqlDataAdapter adapter = new System.Data.SqlClient.SqlDataAdapter(new System.Data.SqlClient.SqlCommand(@"select StoreName as Name,StoreAddress1+','+ StoreAddress2 as address,StoreCity as city,
                            StoreZip as zip,StorePhone as phone,StoreFax as fax,StoreEmail as email from configuration", connection));
                            System.Data.DataSet ds = new System.Data.DataSet();
                            adapter.Fill(ds);
                            _StoreInfoTable = ds.Tables[0];
                        }
                    }
                    // Only the first row is read, and the captured field name selects the column
                    // by its alias in the query above.
                    string value = Convert.ToString(_StoreInfoTable.Rows[0][m.Groups["storefield"].Value]);
                    if (String.IsNullOrEmpty(value))
                    {
                        // An empty field keeps the token itself.
                        value = m.Value;
                    }
                    // Replaces every copy of that exact token: "Sales, <store city>" with city
                    // Springfield becomes "Sales, Springfield".
                    result = fieldName.Replace(m.Value, value);
                }
                else
                {
                    result = fieldName;
                }
            }
            catch (Exception)
            {
                result = fieldName;
            }
            return result;

        }
    }
}
