/*
 * The report output formats; each lowercased name becomes the file extension.
 */
namespace SelnoRa.Reports
{
    public enum ReportOutputFormat { Html, Csv, Xml }
}
