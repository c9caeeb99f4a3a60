using System.Collections.Generic;

namespace SelnoRa.Reports
{
    // One report: a table of rows under its headers, written in the chosen format.
    public abstract class ReportWriter
    {
        protected ReportWriter(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        // Every report here is built from the loaded race, so it is ready at once.
        public virtual bool Ready { get { return true; } }

        protected abstract string[] Headers { get; }

        protected abstract void AddRows(List<string[]> rows);

        // Returns the path of the written report.
        public string CreateReport(ReportOutputFormat format)
        {
            List<string[]> rows = new List<string[]>();
            AddRows(rows);
            return DesktopReportFormatter.Write(Name, Headers, rows, format);
        }
    }
}
