/*
 * Turns a report table, a header row plus rows of cell strings, into an HTML, CSV or XML file in
 * the temp folder and returns the file's path. ReportWriter.CreateReport gathers the rows and
 * calls Write. XML is streamed straight to the file through XmlWriter and returns early. CSV and
 * HTML are built in a StringBuilder and written in one call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;

namespace SelnoRa.Reports
{
    // Writes a report table to a file in the temp folder for the desktop to open.
    public static class DesktopReportFormatter
    {
        public static IEnumerable<ReportOutputFormat> AvailableFormats
        {
            get { return new[] { ReportOutputFormat.Html, ReportOutputFormat.Csv, ReportOutputFormat.Xml }; }
        }

        public static string Write(string name, string[] headers, List<string[]> rows, ReportOutputFormat format)
        {
            // The file name is the report name, a local timestamp and the lowercased format name
            // as the extension, e.g. "Legs_<yyyyMMdd>_<HHmmss>.csv". Two writes of one report
            // within the same second get the same path, and the later write replaces the earlier
            // file.
            string path = Path.Combine(Path.GetTempPath(), name + DateTime.Now.ToString("_yyyyMMdd_HHmmss.") + format.ToString().ToLower());
            if (format == ReportOutputFormat.Xml)
            {
                using (XmlWriter xw = XmlWriter.Create(path, new XmlWriterSettings { Indent = true }))
                {
                    xw.WriteStartElement("Report");
                    xw.WriteAttributeString("Name", name);
                    foreach (string[] row in rows)
                    {
                        xw.WriteStartElement("Row");
                        // Cells are paired with headers by index, so each row needs at least as
                        // many entries as there are headers, and any extra entries are not
                        // written.
                        for (int i = 0; i < headers.Length; i++)
                        {
                            xw.WriteStartElement("Cell");
                            xw.WriteAttributeString("Name", headers[i]);
                            xw.WriteString(row[i]);
                            xw.WriteEndElement();
                        }
                        xw.WriteEndElement();
                    }
                    xw.WriteEndElement();
                }
                return path;
            }
            StringBuilder sb = new StringBuilder();
            if (format == ReportOutputFormat.Csv)
            {
                // The header line comes first. A cell is quoted only if it holds a comma, a quote
                // or a newline, and its inner quotes are doubled, so a"b becomes "a""b".
                foreach (string[] row in new[] { headers }.Concat(rows))
                    sb.AppendLine(string.Join(",", row.Select(c => c.IndexOfAny(new[] { ',', '"', '\n' }) < 0 ? c : "\"" + c.Replace("\"", "\"\"") + "\"")));
            }
            else
            {
                // The name, headers and cells are all HTML-encoded, so characters such as < and &
                // show as text and do not break the table markup.
                sb.Append("<html><head><meta charset=\"utf-8\"><title>").Append(WebUtility.HtmlEncode(name)).Append("</title></head><body><h2>")
                  .Append(WebUtility.HtmlEncode(name)).AppendLine("</h2><table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
                sb.Append("<tr>").Append(string.Concat(headers.Select(h => "<th>" + WebUtility.HtmlEncode(h) + "</th>"))).AppendLine("</tr>");
                foreach (string[] row in rows)
                    sb.Append("<tr>").Append(string.Concat(row.Select(c => "<td>" + WebUtility.HtmlEncode(c) + "</td>"))).AppendLine("</tr>");
                sb.AppendLine("</table></body></html>");
            }
            // UTF8Encoding(true) writes a byte-order mark at the start of the file.
            File.WriteAllText(path, sb.ToString(), new UTF8Encoding(true));
            return path;
        }
    }
}
