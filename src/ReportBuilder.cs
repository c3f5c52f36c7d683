/*
 * Reads a plain-text report definition and turns its Begin/End sections into ReportSummary,
 * TitleRow, Column and Filter objects, then writes a modified copy of that text to another file.
 * GetReportDefinition keeps the raw text in a static field and walks its lines with one shared
 * enumerator. It hands that enumerator to PopulateObject, which consumes lines up to the matching
 * End line and sets properties by reflection through SetPropertyValue. MemorizeReport starts from
 * the stored text, so it needs an earlier GetReportDefinition call; it swaps in new filters,
 * title, grouping and sort order and saves the result elsewhere.
 */
using System;
using System.IO;
using System.Reflection;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Text;
using System.Data;
using System.Collections;
using System.Collections.Generic;

namespace MELDADEX.Reports.Core
{
	public class ReportBuilder
	{
		/// <summary>
		/// Raw text of the most recently parsed file; being static, it is shared by all callers and
		/// replaced by each GetReportDefinition call.
		/// </summary>
		private static string contents;

		/// <summary>
		/// Parse the report file and populate the report definition.
		/// </summary>
		/// <param name="fileName"></param>
		/// <returns></returns>
		public static ReportDefinition GetReportDefinition(string fileName, string connectionString)
		{
			ReportDefinition aReportDefinition = new ReportDefinition(connectionString);
			using (StreamReader aStreamReader = new StreamReader(fileName))
			{
				// Process the file content.
				contents = aStreamReader.ReadToEnd();
				// Splitting on '\r' alone leaves the '\n' of each CRLF at the start of the next
				// line, so continuation lines keep a line break inside multi-line values.
				IEnumerator enumerator = contents.Split(new char[1] { '\r' }).GetEnumerator();
				// Moves the enumerator onto the first line; an empty file still splits into one
				// empty element, so Current is valid.
				enumerator.MoveNext();
				do
				{
					string line = Convert.ToString(enumerator.Current);
					// After PopulateObject returns, the enumerator sits on the section's End line,
					// and the loop's MoveNext steps past it.
					if (Regex.IsMatch(line, "Begin\\s+ReportSummary", RegexOptions.IgnoreCase))
					{
						aReportDefinition.Summary = PopulateObject<ReportSummary>(enumerator);
					}
					if (Regex.IsMatch(line, "Begin\\s+TitleRow", RegexOptions.IgnoreCase))
					{
						aReportDefinition.TitleRows.Add(PopulateObject<TitleRow>(enumerator));
					}
					if (Regex.IsMatch(line, "Begin\\s+Column", RegexOptions.IgnoreCase))
						aReportDefinition.Columns.Add(PopulateObject<Column>(enumerator));
					if (Regex.IsMatch(line, "Begin\\s+Filter", RegexOptions.IgnoreCase))
						aReportDefinition.Filters.Add(PopulateObject<Filter>(enumerator));
				} while (enumerator.MoveNext());
			}

			return aReportDefinition;
		}

		/// <summary>
		/// propName is a '|'-joined list of names, so the group captures whichever listed name is
		/// followed by '='; the pattern is unanchored and keeps the file's own casing.
		/// </summary>
		private static Match GetObjectProperty(string line, string propName)
		{
			return Regex.Match(line, string.Format("\\s*(?<PropertyName>{0})\\s*=\\s*(.*\\r?\\n?)*", propName), RegexOptions.IgnoreCase);
		}

		/// <summary>
		/// A Section attribute's name overrides the class name as the word expected after End.
		/// </summary>
		private static string GetObjectSectionName<T>(T obj)
		{
			Section[] customAttributes = (Section[])obj.GetType().GetCustomAttributes(typeof(Section), false);
			if (customAttributes.Length == 0)
				return obj.GetType().Name;
			else
				return customAttributes[0].Name;

		}

		/// <summary>
		/// Generic routine which popultates a report definition object from the report file.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="loopEnumerator"></param>
		/// <returns></returns>
		private static T PopulateObject<T>(IEnumerator loopEnumerator) where T : new()
		{
			T obj = new T();
			bool valueSet = true;
			bool endOfFile = false;
			string propName = "";
			string propValue = string.Empty;
			// Builds the alternation for GetObjectProperty, using a property's Section name where
			// one is present: properties A and B, with B named C by Section, give "A|C". Aggregate
			// throws on a type with no public properties.
			string objectProperties = obj.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public).Select(prop => prop.GetCustomAttributes(typeof(Section), false).Length == 0 ? prop.Name : ((Section[])prop.GetCustomAttributes(typeof(Section), false)).First().Name).Aggregate((x, y) => x + "|" + y);
			do
			{
				// The first pass sees the Begin line itself, which has no '=' and normally falls
				// through to the continuation branch with no property pending.
				string originalLine = Convert.ToString(loopEnumerator.Current);

				Match objectProperty = GetObjectProperty(originalLine, objectProperties);
				if (objectProperty.Success)
				{
					// valueSet false marks a value that gained continuation lines; it is set again
					// in full before the next property starts.
					if (!string.IsNullOrEmpty(propName) && !valueSet)
					{
						SetPropertyValue(obj, propName, propValue);
						valueSet = true;
					}
					propName = objectProperty.Groups["PropertyName"].Value.Trim();
					// The value is everything after the first '=', so a value that itself contains
					// '=' stays intact.
					propValue = originalLine.Substring(originalLine.IndexOf('=') + 1).Trim();
					// Errors from setting a value on its first line alone are ignored; the
					// property keeps its default unless a later full set succeeds.
					try
					{
						SetPropertyValue(obj, propName, propValue);
					}
					catch (Exception)
					{
					}
				}
				else if (Regex.IsMatch(originalLine, string.Format("\\s*End\\s+{0}", GetObjectSectionName(obj)), RegexOptions.IgnoreCase)) {
					// Flushes any pending multi-line value and stops with the enumerator on the
					// End line, leaving the caller to advance it.
					if (!valueSet)
						SetPropertyValue(obj, propName, propValue);
					valueSet = true;
					break;
				}
				else if (!string.IsNullOrEmpty(propName))
				{
					// Example: "P = <begin>SELECT a" followed by "\nFROM t<end>" builds
					// "<begin>SELECT a\nFROM t<end>", which SetPropertyValue reduces to "SELECT
					// a\nFROM t".
					propValue += Convert.ToString(loopEnumerator.Current);
					valueSet = false;
				}
				// Without an End line the loop consumes every remaining line and returns the
				// partly filled object.
				endOfFile = !loopEnumerator.MoveNext();
			} while (!endOfFile);

			return obj;
		}

		private static void SetPropertyValue(object obj, string propName, string propVal)
		{
			// GetProperty is case-sensitive, so a name written in other casing in the file, or a
			// Section alias, yields null and takes the ISection path below.
			PropertyInfo property = obj.GetType().GetProperty(propName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty);
			// Removes every double quote in the value, not only the surrounding ones.
			propVal = propVal.Trim().Replace("\"", "");

			if (string.IsNullOrEmpty(propVal.Trim()))
			{
				return;
			}

			// A complete <begin>...<end> pair collapses to its inner text; the next two steps
			// strip a lone marker left when only the first line of a value has been read.
			propVal = Regex.Replace(propVal, "<begin>(?<data>(?:.?\\r?\\n?)*)<end>", match => 
				match.Groups["data"].Value, RegexOptions.IgnoreCase | RegexOptions.Multiline);
			propVal = propVal.Trim().StartsWith("<begin>", StringComparison.OrdinalIgnoreCase) ? 
				propVal.Substring("<begin>".Length) : 
				propVal;
			propVal = propVal.Trim().EndsWith("<end>", StringComparison.OrdinalIgnoreCase) ? 
				propVal.Substring(0, propVal.IndexOf("<end>", StringComparison.OrdinalIgnoreCase)) : 
				propVal;

			if (string.IsNullOrEmpty(propVal.Trim()))
			{
				return;
			}
			// Names with no matching property go to ISection when implemented, otherwise
			// they are ignored.
			if (property == null) {
				ISection complexObject = obj as ISection;
				if (complexObject != null) {
					complexObject.ResolveProperty(propName, propVal);
				}
				return;
			}
			// Enum names parse case-insensitively; other types go through Convert.ChangeType, e.g.
			// "5" becomes 5 for an int property, and unparsable text throws to the caller.
			if (property.PropertyType.IsEnum) {
				property.SetValue(obj, Enum.Parse(property.PropertyType, propVal, true));
				return;
			}
			property.SetValue(obj, Convert.ChangeType(propVal.Trim(), property.PropertyType));
		}

		/// <summary>
		/// This routine modifies the existing report file in memory by removing all previous Filters,
		/// GroupColumn and SortOrder sections. A new updated report file is created for each execution
		/// of a report so no physical modifications are done to the standard report file.
		/// </summary>
		/// <param name="reportFile"></param>
		/// <param name="reportFilters"></param>
		/// <param name="groupedColumns"></param>
		/// <param name="sortedColumns"></param>
		public static void MemorizeReport(string reportFile, IEnumerable<Filter> reportFilters, 
			IEnumerable<string> groupedColumns, IEnumerable<KeyValuePair<string, string>> sortedColumns,
			string reportTitle = "")
		{
			// Works on a local copy, so each call starts from the file as read, not from a
			// previous call's output.
			string contents = ReportBuilder.contents;

			//Remove any existing filters string in the output report
			bool removeCurrentSectionExecuted = false;

			if (!string.IsNullOrWhiteSpace(reportTitle))
			{
				// Only a non-empty quoted title is replaced, and Replace swaps every identical
				// occurrence of the matched text.
				Match matchTitle = Regex.Match(contents, "ReportTitle\\s*=\\s*\"([^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Multiline);
				if (matchTitle.Success)
				{
					string strExistingTitle = matchTitle.Value;
					string strNewTitle = "ReportTitle = \"" + reportTitle + "\"";
					contents = contents.Replace(strExistingTitle, strNewTitle);
				}
			}

			//Remove the existing Filters section in the temporary report output file.
			while (!removeCurrentSectionExecuted)
			{
				//Extract existing Filters string within the temporary program output report.
				Match beginLabel = Regex.Match(contents, "Begin\\s+Filter", RegexOptions.IgnoreCase | RegexOptions.Multiline);
				// Each pass deletes the first Begin Filter block through its End Filter line and
				// trailing whitespace; the loop repeats until no Begin Filter remains.
				if (beginLabel != null && beginLabel.Success) //Found the section "Filters"
				{
					Match endLabel = Regex.Match(contents.Substring(beginLabel.Index), "End\\s+Filter\\s*", RegexOptions.IgnoreCase | RegexOptions.Multiline);
					if (endLabel != null)
					{
						string str = contents.Substring(beginLabel.Index, endLabel.Length + endLabel.Index);
						contents = contents.Replace(str, string.Empty);
					}
				}
				else
					removeCurrentSectionExecuted = true;
			}

			//This line defines the position to insert the next properties being memorized in temporary program output file.
			int startPos = 0;

			//Checks the position where to insert the properties.
			Match matchReportFilters = Regex.Match(contents, "\\s*\\/\\/\\s*-*\\s*Filters", RegexOptions.IgnoreCase);
			// Insertion point is the end of a "// --- Filters" comment line, else the line break
			// after the last End TitleRow (RightToLeft search); with neither, startPos stays 0 and
			// filters go at the top.
			if (matchReportFilters != null && matchReportFilters.Success)
				startPos = contents.IndexOf("\r\n", matchReportFilters.Index + matchReportFilters.Length);
			else
			{
				Match matchTitleRow = Regex.Match(contents, "End\\s+TitleRow", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.RightToLeft);
				if (matchTitleRow.Success)
					startPos = contents.IndexOf("\r\n", matchTitleRow.Index);
			}

			//We should jump to the next line if -1
			if (startPos < 0)
				startPos = 1;

			//Try getting all the Filter statements
			StringBuilder sb = new StringBuilder();
			// Text values are written quoted and unquoted again by SetPropertyValue when read. A
			// non-null but empty filter list still inserts one blank line.
			sb.AppendLine();
			if (reportFilters != null)
			{
				foreach (Filter item in reportFilters)
				{
					sb.Append("Begin Filter");
					sb.AppendFormat(Environment.NewLine + "\tFieldName=\"{0}\"", item.FieldName);
					sb.AppendFormat(Environment.NewLine + "\tFilterOp={0}", item.FilterOperator.ToString());
					sb.AppendFormat(Environment.NewLine + "\tFilterLoLim=\"{0}\"", item.FilterLoLimit);
					sb.AppendFormat(Environment.NewLine + "\tFilterHiLim=\"{0}\"", item.FilterHiLimit);
					sb.AppendFormat(Environment.NewLine + "\tFilterConnector={0}", item.FilterConnector);
					sb.AppendFormat(Environment.NewLine + "\tFilterNegated={0}", item.FilterNegated.ToString());
					sb.AppendLine();
					sb.AppendLine("End Filter");
					sb.AppendLine();
				}
				// Newlines are forced to CRLF to match the file's own line breaks.
				contents = contents.Insert(startPos, sb.ToString().Replace(Environment.NewLine, "\r\n"));
			}

			//Removing existing report current state from the Program Output Report
			string[] reportProperty = new string[2]
			{
				"GroupByColumns",
				"SortOrder"
			};

			// Only the first occurrence of each name after position 0 is cut, from the name up to
			// but not including its CRLF, so an empty line remains.
			for (int i = 0; i < reportProperty.Length; ++i)
			{
				string strItem = reportProperty[i];
				int startIndex = contents.IndexOf(strItem, 1, StringComparison.OrdinalIgnoreCase);
				if (startIndex > 0)
				{
					int index = contents.IndexOf("\r\n", startIndex);
					if (index > 0)
					{
						int count = index - startIndex;
						contents = contents.Remove(startIndex, count);
					}
				}
			}

			//Modify the the Output Report display order.
			Match reportSummarySection = Regex.Match(contents, "\\s*Begin\\s+ReportSummary", RegexOptions.IgnoreCase | RegexOptions.Multiline);
			if (reportSummarySection.Success)
			{
				// The match starts at the whitespace before End ReportSummary, so new lines go
				// ahead of the preceding line break. Example: groupedColumns Dept, Region and
				// sortedColumns (Name, ASC) add GroupByColumns="Dept,Region" and SortOrder="Name
				// ASC".
				Match endLabel = Regex.Match(contents, "\\s*End\\s+ReportSummary", RegexOptions.IgnoreCase | RegexOptions.Multiline);
				if (endLabel.Success)
				{
					//Clear the string builder first.
					sb.Clear();
					if (groupedColumns != null && groupedColumns.Count() > 0)
					{
						sb.AppendLine();
						sb.AppendFormat(Environment.NewLine + "\tGroupByColumns=\"{0}\"", string.Join(",", groupedColumns));
					}
					if (sortedColumns != null && sortedColumns.Count() > 0)
					{
						sb.AppendLine();
						string strSortOrder = string.Join(",", sortedColumns.Select(x => x.Key + " " + x.Value).ToArray());
						// string.Join over the single already joined string returns it unchanged.
						sb.AppendFormat(Environment.NewLine + "\tSortOrder=\"{0}\"", string.Join(",", strSortOrder));
					}
					if (sb.Length > 0)
					{
						sb.AppendLine();
						contents = contents.Insert(endLabel.Index, sb.ToString().Replace(Environment.NewLine, "\r\n"));
					}
				}
			}
			// Overwrites reportFile or creates it; WriteLine adds one trailing CRLF.
			using (StreamWriter sw = new StreamWriter(reportFile))
			{
				sw.NewLine = "\r\n";
				sw.WriteLine(contents);
				sw.Flush();
				sw.Close();
			}
		}
	}
}
