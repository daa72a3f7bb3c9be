// Stands in for Microsoft Word's interop assembly, which needs Word on Windows: it keeps a document as plain text, and saves it as text or, through PdfPig, as a one-page PDF.
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;

namespace Microsoft.Office.Core
{
    public enum MsoLanguageID
    {
    }
}

namespace Microsoft.Office.Interop.Word
{
    public enum WdSaveFormat { wdFormatDocument = 0, wdFormatPDF = 17 }
    public enum WdSaveOptions { wdDoNotSaveChanges = 0 }
    public enum WdOrientation { wdOrientPortrait = 0, wdOrientLandscape = 1 }

    public class Application
    {
        private Documents documents = new Documents();

        public string Name { get { return "Microsoft Word"; } }
        public Microsoft.Office.Core.MsoLanguageID Language { get { return (Microsoft.Office.Core.MsoLanguageID)CultureInfo.CurrentUICulture.LCID; } }
        public Documents Documents { get { return documents; } }

        /// <summary>
        /// Quit does nothing in this stub, unlike Word, which closes the application.
        /// </summary>
        public void Quit()
        {
        }
    }

    public class Documents
    {
        public Document Open(string FileName, bool ConfirmConversions, bool ReadOnly, bool AddToRecentFiles, bool Visible, bool NoEncodingDialog)
        {
            string extension = Path.GetExtension(FileName).ToLower();
            if (extension != ".docx" && extension != ".odt")
            {
                return new Document(File.ReadAllText(FileName));
            }
            using (ZipArchive zip = ZipFile.OpenRead(FileName))
            using (Stream xml = zip.GetEntry(extension == ".docx" ? "word/document.xml" : "content.xml").Open())
            {
                var paragraphs = XDocument.Load(xml).Descendants().Where(e => e.Name.LocalName == "p").Select(e => e.Value);
                return new Document(string.Join("\n", paragraphs));
            }
        }

        public Document Add()
        {
            return new Document("");
        }
    }

    public class Document
    {
        internal string Text;
        private PageSetup pageSetup = new PageSetup();

        internal Document(string text)
        {
            Text = text;
        }

        public PageSetup PageSetup { get { return pageSetup; } }
        public Range Content { get { return new Range(this); } }

        public void SaveAs(string FileName, WdSaveFormat FileFormat)
        {
            // Any format other than PDF writes the bare text here, where Word writes a file in the
            // chosen format.
            if (FileFormat != WdSaveFormat.wdFormatPDF)
            {
                File.WriteAllText(FileName, Text);
                return;
            }
            PdfDocumentBuilder builder = new PdfDocumentBuilder();
            PdfDocumentBuilder.AddedFont font = builder.AddStandard14Font(Standard14Font.Helvetica);
            PdfPageBuilder page = builder.AddPage(PageSize.A4, pageSetup.Orientation != WdOrientation.wdOrientLandscape);
            double y = page.PageSize.Height - pageSetup.TopMargin - 12;
            foreach (string line in Text.Split('\n'))
            {
                page.AddText(line, 12, new PdfPoint(pageSetup.LeftMargin, y), font);
                y -= 14;
            }
            File.WriteAllBytes(FileName, builder.Build());
        }

        /// <summary>
        /// Close ignores SaveChanges and does nothing in this stub, unlike Word, which closes the
        /// document.
        /// </summary>
        public void Close(ref object SaveChanges)
        {
        }
    }

    public class PageSetup
    {
        public WdOrientation Orientation;
        public float TopMargin = 72, BottomMargin = 72, LeftMargin = 72, RightMargin = 72;
    }

    public class Range
    {
        private static string clipboard = "";
        private Document document;

        internal Range(Document document)
        {
            this.document = document;
        }

        public void Paste()
        {
            document.Text += clipboard;
        }

        /// <summary>
        /// Copy keeps the text in a static field shared by all ranges, not the system clipboard
        /// that Word uses.
        /// </summary>
        public void Copy()
        {
            clipboard = document.Text;
        }
    }
}
