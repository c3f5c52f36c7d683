/*
 * Resolves a field name of the form "!Caption" + Item, Supplier or Customer + a type + a number to
 * a caption stored in the CustomCaption table, and returns any other name unchanged. The caption
 * rows are read from the database on the first matching call and kept in a static table shared by
 * every later call. The captured number plus offsets for the entity and the type gives the Style
 * value to look up. Any exception returns the input name as it was.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text.RegularExpressions;

namespace MELDADEX.Reports.Core
{
    public class CustomCaptionSelector
    {
        /// <summary>
        /// Loaded lazily on the first matching call and kept for the life of the process; nothing
        /// in this class clears or reloads it.
        /// </summary>
        private static DataTable captionTable;

        public static string GetCustomFieldName(string fieldName)
        {

            try
            {
                // Not anchored and matched case-insensitively, so the pattern may appear anywhere
                // inside the field name.
                var pattern = @"(!Caption)(?<CaptionType>Item|Supplier|Customer)(?<TypeName>(Subdescription|CustomText|CustomNumber|CustomDate))(?<style>\d+)";

                var regex = new Regex(pattern, RegexOptions.IgnoreCase);
                var match = regex.Match(fieldName);

                // Names that do not follow the caption pattern never touch the database.
                if (!match.Success)
                {
                    return fieldName;
                }

                if (captionTable == null)
                {
                    using (var connection = new SqlConnection(ReportDefinition.ConnectionString))
                    {
                        connection.Open();
                        var adapter = new SqlDataAdapter(new SqlCommand("Select ID,Style,Caption From CustomCaption", connection));
                        var ds = new DataSet();
                        adapter.Fill(ds);
                        captionTable = ds.Tables[0];
                    }
                }



                var captionRow = captionTable.AsEnumerable().FirstOrDefault(a =>
                {
                    var style = a.Field<int>("Style");
                    var styleNumber = Convert.ToInt32(match.Groups["style"].Value);

                    // Style is the captured number plus 15 for Item, 18 for Supplier or 0 for
                    // Customer, plus 5 for CustomNumber, 10 for CustomDate or 0 otherwise;
                    // "!CaptionSupplierCustomNumber2" looks for Style 2 + 18 + 5 = 25.
                    var typeOffset = (match.Groups["CaptionType"].Value.ToLower() == "item" ? 15 :
                    match.Groups["CaptionType"].Value.ToLower() == "supplier" ? 18 : 0);

                    return style == (styleNumber + typeOffset + (match.Groups["TypeName"].Value.ToLower() == "customnumber" ? 5 :
                    match.Groups["TypeName"].Value.ToLower() == "customdate" ? 10 : 0));

                });
                var caption = string.Empty;
                if (captionRow != null)
                {
                    caption = Convert.ToString(captionRow["Caption"]);
                }

                // With no row or an empty caption, the text after the entity name is used, so
                // "!CaptionItemCustomText3" falls back to "CustomText3".
                if (string.IsNullOrEmpty(caption))
                {
                    caption = fieldName.Substring(match.Groups["CaptionType"].Index + match.Groups["CaptionType"].Value.Length);
                }

                return caption;

            }
            catch
            {
                // Database errors, a style number too large for Int32 or a failed cast of Style
                // all end here.
                return fieldName;
            }
        }
    }
}
