using System;
using System.Threading;
using System.Windows.Forms;
using SelnoRa.Model;

namespace SelnoRa.View
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // An unhandled error is written as an error report, which MainForm offers to send at
            // the next start.
            Application.ThreadException += HandleThreadException;
            Application.Run(new MainForm(args));
        }

        private static void HandleThreadException(object sender, ThreadExceptionEventArgs e)
        {
            WebReportError.GenerateReport(e.Exception, "Unhandled exception", "");
            MessageBox.Show(e.Exception.Message, "SelnoRa Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
