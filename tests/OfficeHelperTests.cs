/*
 * Checks the helper's Word conversions against the Word stub, building input in a fresh temporary
 * folder and reading each PDF back with PdfPig. The Word paths are expected to throw
 * PlatformNotSupportedException yet still leave their PDF written, so the output is checked after
 * the throw.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Threading;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Content;
using Xunit;

namespace OfficeHelper.Tests
{
    public class OfficeHelperTests
    {
        private string folder = Directory.CreateTempSubdirectory().FullName;

        /// <summary>
        /// Writes a minimal .docx, a zip holding only word/document.xml with one p element per
        /// argument; text goes in unescaped, so arguments must avoid &lt; and &amp;.
        /// </summary>
        private string Docx(params string[] paragraphs)
        {
            string path = Path.Combine(folder, "report.docx");
            using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create))
            using (StreamWriter xml = new StreamWriter(zip.CreateEntry("word/document.xml").Open()))
            {
                xml.Write("<w:document xmlns:w=\"urn:w\"><w:body>");
                foreach (string paragraph in paragraphs)
                {
                    xml.Write("<w:p><w:r><w:t>" + paragraph + "</w:t></w:r></w:p>");
                }
                xml.Write("</w:body></w:document>");
            }
            return path;
        }

        private static Page FirstPage(string pdf)
        {
            return PdfDocument.Open(pdf).GetPage(1);
        }

        [Fact]
        public void ConvertToPdfWritesWordDocumentsOnly()
        {
            string docx = Docx("First paragraph", "Second paragraph");
            Assert.Throws<PlatformNotSupportedException>(() => IOfficeApplication.ConvertToPdf(docx));
            string text = FirstPage(docx + ".pdf").Text;
            Assert.Contains("First paragraph", text);
            Assert.Contains("Second paragraph", text);

            string txt = Path.Combine(folder, "notes.txt");
            File.WriteAllText(txt, "notes");
            // A .txt input gives false and must leave no PDF behind.
            Assert.False(IOfficeApplication.ConvertToPdf(txt));
            Assert.False(File.Exists(txt + ".pdf"));
        }

        [Fact]
        public void SavedDocConvertsWithTheSameText()
        {
            WordApplication word = new WordApplication();
            word.OpenActiveDocument(Docx("Saved as doc"));
            string doc = Path.Combine(folder, "saved.doc");
            // The stub writes any non-PDF save as plain text, so saved.doc holds just the
            // paragraph and reopens as text.
            word.SaveActiveDocument(doc);
            Assert.Throws<PlatformNotSupportedException>(() => IOfficeApplication.ConvertToPdf(doc));
            Assert.Contains("Saved as doc", FirstPage(doc + ".pdf").Text);
        }

        [Fact]
        public void PasteAndSavePdfMakesALandscapePageWithoutMargins()
        {
            // Copy stores the text in the stub's static clipboard, so the separate application
            // created below can paste it.
            new Microsoft.Office.Interop.Word.Application().Documents.Open(Docx("Copied text"), false, true, false, false, true).Content.Copy();
            string pdf = Path.Combine(folder, "pasted.pdf");
            Assert.Throws<PlatformNotSupportedException>(() => new WordApplication().PasteAndSavePdf(pdf));
            Page page = FirstPage(pdf);
            Assert.True(page.Width > page.Height);
            Assert.Contains("Copied text", page.Text);
            // A first letter at baseline X zero, to three decimals, shows the text starts at the
            // page edge, a left margin of 0 in the stub's layout.
            Assert.Equal(0, page.Letters[0].StartBaseLine.X, 3);
        }

        [Fact]
        public void PasteAndSavePdfFallsBackToATimestampedNameInTheCurrentFolder()
        {
            string name = "pasted" + Guid.NewGuid().ToString("N");
            // The folder named missing is never created, so the PDF is expected in the working
            // directory, named with the GUID prefix and twelve digits.
            Assert.Throws<PlatformNotSupportedException>(() => new WordApplication().PasteAndSavePdf(Path.Combine(folder, "missing", name + ".pdf")));
            string saved = Assert.Single(Directory.GetFiles(".", name + "*.pdf"));
            File.Delete(saved);
            Assert.Matches("^" + name + @"\d{12}\.pdf$", Path.GetFileName(saved));
        }

        [Fact]
        public void WatchdogClosesThenKillsWord()
        {
            string winword = Path.Combine(folder, "WINWORD");
            // A copy of /bin/sleep named WINWORD gives a process with that name living 30 seconds,
            // so this test needs a Unix-like system.
            File.Copy("/bin/sleep", winword);
            Process process = Process.Start(winword, "30");
            List<string> messages = new List<string>();
            IOfficeApplication.infoDelegate info = messages.Add;
            IOfficeApplication.Info += info;
            IOfficeApplication.TimeOut = 100;
            Assert.Throws<PlatformNotSupportedException>(() => IOfficeApplication.ConvertToPdf(Docx("Watched")));
            // Exit within 10 seconds, far short of sleep's 30, shows the watchdog ended the
            // process.
            Assert.True(process.WaitForExit(10000));
            SpinWait.SpinUntil(() => messages.Count == 2, 1000);
            // Info is static, so the handler is removed to keep it out of later tests.
            IOfficeApplication.Info -= info;
            Assert.Equal(new[] { "Timeout passed, WINWORD closed", "WINWORD killed" }, messages);
        }
    }
}
