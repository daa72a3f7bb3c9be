/*
 * Picks an Office automation wrapper from a file's extension and converts that file to a PDF saved
 * next to it. A shared static one-shot timer guards the conversion: ConvertToPdf restarts its
 * countdown before opening the document, and when it fires it closes, then kills, every running
 * Word, PowerPoint, Excel and Outlook process. The static Info event reports each close and kill.
 */
using System;
using System.IO;
using System.Timers;
using System.Threading;
using System.Diagnostics;

namespace OfficeHelper
{
    public abstract class IOfficeApplication : IDisposable
    {
        public delegate void infoDelegate(string message);
        public static event infoDelegate Info;

        private static System.Timers.Timer killer = null;
        private static int timeOut = 10000;

        #region abstract
        public abstract string AppName { get; }
        public abstract int Language { get; }
        public abstract string Extention { get; }
        public abstract bool IsOk { get; }

        public abstract void SaveActiveDocument(string fileName);
        public abstract void CloseActiveDocument();
        public abstract void OpenActiveDocument(string fileName);
        public abstract void SaveActiveDocumentAsPdf(string fileName);
        public abstract void Dispose();
        #endregion

        public static int TimeOut { set { timeOut = value; } }
        public static IOfficeApplication GetApplication(string extention)
        {
            // Dots are trimmed from both ends and the text is lowercased, so ".DOCX" becomes
            // "docx"; only doc, docx and odt get a Word wrapper, and anything else gives null.
            string e = extention.ToLower().Trim(new char[] {'.'});
            if (e == "doc" || e == "docx" || e == "odt")
            {
                return new WordApplication();
            }
            return null;
        }

        public static bool ConvertToPdf(string fileName)
        {
            // A null result is fine inside using; for a wrapper, leaving the block calls Dispose,
            // which quits the Office instance.
            using (var o = GetApplication(Path.GetExtension(fileName)))
            {
                if (o != null)
                {
                    // The timer is created once and shared by all calls; AutoReset false makes
                    // each Start fire at most once.
                    if (killer == null)
                    {
                        killer = new System.Timers.Timer();
                        killer.AutoReset = false;
                        killer.Elapsed += new ElapsedEventHandler(KillOfficeApplications);
                    }
                    // Stopping before setting Interval and Start makes each call's countdown begin
                    // again from zero.
                    killer.Enabled = false;
                    killer.Interval = timeOut;
                    killer.Start();
                    o.OpenActiveDocument(fileName);
                    // The output name appends ".pdf" to the full input name, so "a.docx" becomes
                    // "a.docx.pdf".
                    o.SaveActiveDocumentAsPdf(fileName + ".pdf");
                    return true;
                }
                return false;
            }
        }

        public static void KillOfficeApplications(object sender, ElapsedEventArgs e)
        {
            if (killer != null)
                killer.Stop();

            // Each name is killed in its own try so one failure does not stop the others.
            string[] names = { "WINWORD", "POWERPNT", "EXCEL", "OUTLOOK" };
            foreach (string name in names)
            {
                try
                {
                    KillProcessByName(name);
                }
                catch { }
            }
        }

        private static void KillProcessByName(string name)
        {
            foreach (Process p in Process.GetProcessesByName(name))
            {
                p.CloseMainWindow();
                if (Info != null)
                    Info("Timeout passed, " + name + " closed");
            }

            // Windows get three seconds to close normally; any process still listed after that is
            // killed.
            Thread.Sleep(3000);
            foreach (Process p in Process.GetProcessesByName(name))
            {
                p.Kill();
                if (Info != null)
                    Info(name + " killed");
            }
        }

              
    }
}
