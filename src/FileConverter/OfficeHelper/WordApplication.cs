/*
 * Wraps one Word automation instance and at most one active document, held in a field.
 * OpenActiveDocument or NewDocument sets that document, the save methods write it as .doc or PDF,
 * and CloseActiveDocument discards its changes and releases it. PasteAndSavePdf builds a
 * landscape, margin-free document from the clipboard and saves it as PDF, retrying once under a
 * timestamped name. Dispose closes any open document, then quits Word and releases it.
 */
using System;
using System.IO;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;

namespace OfficeHelper
{
    public partial class WordApplication : IOfficeApplication
    {
        private Microsoft.Office.Interop.Word.Application app;
        private Document activeDocument = null;

        #region properties
        public override bool IsOk { get { return app != null; } }
        #endregion
        /// <summary>
        /// If o is not a Word Application the cast fails and app stays null, which IsOk reports as
        /// false.
        /// </summary>
        public WordApplication(object o)
        {
            try { app = (Microsoft.Office.Interop.Word.Application)o;}
            catch { app = null; }
        }

        public override string AppName
        {
            get { return app.Name; }
        }

        public MsoLanguageID LanguageID
        {
            get { return app.Language; }
        }

        public override int Language
        {
            get { return (int)LanguageID; }
        }

        public override void SaveActiveDocument(string fileName)
        {
            // Needs a document opened or created first; with none, activeDocument is null and the
            // call throws.
            activeDocument.SaveAs(fileName, Microsoft.Office.Interop.Word.WdSaveFormat.wdFormatDocument);
        }

        public override void SaveActiveDocumentAsPdf(string fileName)
        {
            activeDocument.SaveAs(fileName, Microsoft.Office.Interop.Word.WdSaveFormat.wdFormatPDF);
        }

        public override void CloseActiveDocument()
        {
            object saveOptionsAsObject = Microsoft.Office.Interop.Word.WdSaveOptions.wdDoNotSaveChanges;
            // Changes are discarded, and setting the field to null afterwards keeps Dispose from
            // closing the same document twice.
            activeDocument.Close(ref saveOptionsAsObject);
            System.Runtime.InteropServices.Marshal.FinalReleaseComObject(activeDocument);
            activeDocument = null;
        }

        public override void OpenActiveDocument(string fileName)
        {
            try
            {
                // Opens hidden and read-only, with no conversion or encoding dialog and no
                // recent-files entry; any failure propagates to the caller.
                activeDocument = app.Documents.Open(fileName, ConfirmConversions: false, ReadOnly: true, AddToRecentFiles: false, Visible: false, NoEncodingDialog: true);
            }
            catch { throw; }
        }

        public void NewDocument()
        {
            activeDocument = app.Documents.Add();
        }

        public void PasteAndSavePdf(string fileName)
        {
            NewDocument();
            activeDocument.PageSetup.Orientation = WdOrientation.wdOrientLandscape;
            activeDocument.PageSetup.TopMargin = 0;
            activeDocument.PageSetup.BottomMargin = 0;
            activeDocument.PageSetup.LeftMargin = 0;
            activeDocument.PageSetup.RightMargin = 0;
            activeDocument.Content.Paste();

            try
            {
                SaveActiveDocumentAsPdf(fileName);
            }
            catch
            {
                // The fallback name drops the directory and extension and adds a 12-digit
                // timestamp with a 12-hour clock, so "out\r.pdf" becomes "r" plus those digits
                // plus ".pdf".
                fileName = Path.GetFileNameWithoutExtension(fileName) + DateTime.Now.ToString("yyMMddhhmmss") + ".pdf";
                try
                {
                    SaveActiveDocumentAsPdf(fileName);
                }
                catch
                {
                    // If this throws, CloseActiveDocument below is skipped and the document stays
                    // open until Dispose.
                    throw new Exception(string.Format("Can not save file {0}", fileName));
                }
            }
            CloseActiveDocument();
        }

        public override string Extention
        {
            get { return ".doc";}
        }

        public WordApplication()
        {
            app = new Microsoft.Office.Interop.Word.Application();
        }

        public override void Dispose()
        {
            if (activeDocument != null)
            {
                CloseActiveDocument();
            }

            if (app != null)
            {
                try
                {
                    app.Quit();
                    System.Runtime.InteropServices.Marshal.FinalReleaseComObject(app);
                    app = null;
                    // Errors from Quit or the release are swallowed, so Dispose does not throw
                    // from this block.
                    GC.Collect();
                }
                catch { }
            }
        }
    }
}
