/*
 * Turns a mixed set of input files into PDFs through PdfHelper and checks page counts, order,
 * merging and single-file conversion. The inputs are built on disk first: text and HTML are
 * written directly, images come from System.Drawing, a PDF from Aspose, a TIFF from the test data
 * folder, and Office documents from running soffice headless. GeneratePdfs, SaveMergedPdf and
 * ConvertSingleFile are then checked against each other, with every page count read back through
 * PdfSharp.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using Prirerio.Osprey.Common;
using Xunit;

namespace Osprey.Tests
{
    public class PdfHelperTests
    {
        /// <summary>
        /// Rewinds first so the count never depends on where the caller left the stream; import
        /// mode is enough to read the page count.
        /// </summary>
        static int Pages(Stream pdf)
        {
            pdf.Position = 0;
            using (PdfDocument document = PdfReader.Open(pdf, PdfDocumentOpenMode.Import))
                return document.PageCount;
        }

        static int Pages(string path)
        {
            using (FileStream file = File.OpenRead(path))
                return Pages(file);
        }

        /// <summary>LibreOffice writes the Office inputs: Writer from text, Calc from CSV, Impress from a flat ODP.</summary>
        static string Office(string folder, string format)
        {
            // The source extension follows the target format: xlsx is converted from .csv, ppt
            // from .fodp, and doc or docx from .txt, so format "doc" writes office-doc.txt.
            string source = Path.Combine(folder, "office-" + format + (format == "xlsx" ? ".csv" : format == "ppt" ? ".fodp" : ".txt"));
            // The presentation source is a single page holding one text frame; every other format
            // gets the same two-line text.
            if (format == "ppt")
                File.WriteAllText(source, "<?xml version=\"1.0\" encoding=\"UTF-8\"?><office:document xmlns:office=\"urn:oasis:names:tc:opendocument:xmlns:office:1.0\" xmlns:draw=\"urn:oasis:names:tc:opendocument:xmlns:drawing:1.0\" xmlns:text=\"urn:oasis:names:tc:opendocument:xmlns:text:1.0\" xmlns:svg=\"urn:oasis:names:tc:opendocument:xmlns:svg-compatible:1.0\" office:version=\"1.2\" office:mimetype=\"application/vnd.oasis.opendocument.presentation\"><office:body><office:presentation><draw:page draw:name=\"p1\"><draw:frame svg:x=\"2cm\" svg:y=\"2cm\" svg:width=\"10cm\" svg:height=\"3cm\"><draw:text-box><text:p>Fees</text:p></draw:text-box></draw:frame></draw:page></office:presentation></office:body></office:document>");
            else
                File.WriteAllText(source, "Fees,42\nTotal,100\n");
            // The user profile is kept under the test folder, and output goes back to that folder,
            // where the converted file keeps the source's base name.
            string args = string.Format("-env:UserInstallation=file://{0}/profile --headless --convert-to {1} --outdir {0} {2}", folder, format, source);
            using (Process process = Process.Start(new ProcessStartInfo("soffice", args) { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                // Standard output is drained before waiting, since a redirected pipe that fills up
                // would block the child process and WaitForExit with it.
                process.StandardOutput.ReadToEnd();
                process.WaitForExit();
            }
            // Predicts the converter's output name, for example office-xlsx.csv becomes
            // office-xlsx.xlsx; nothing here checks that the file was written.
            return Path.ChangeExtension(source, format);
        }

        /// <summary>
        /// Writes a 120 by 80 picture of one flat colour in the given format and returns its path.
        /// </summary>
        static string Image(string folder, string name, ImageFormat format)
        {
            string path = Path.Combine(folder, name);
            using (Bitmap bitmap = new Bitmap(120, 80))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                    g.Clear(Color.SteelBlue);
                bitmap.Save(path, format);
            }
            return path;
        }

        [Fact]
        public void FilesBecomePdfsAndMerge()
        {
            string folder = CommonTests.NewFolder();
            string txt = Path.Combine(folder, "notes.txt");
            // Joining 200 null strings yields 199 newlines, and each one is replaced by a line of
            // text, so the file holds 199 lines, which the assertion below expects to fill four
            // pages.
            File.WriteAllText(txt, string.Join("\n", new string[200]).Replace("\n", "a long line of notes\n"));
            string html = Path.Combine(folder, "page.html");
            File.WriteAllText(html, "<html><body><h1>Title</h1><p>Body &amp; more</p></body></html>");
            string pdf = Path.Combine(folder, "copy.pdf");
            Aspose.Pdf.Pdf existing = new Aspose.Pdf.Pdf();
            existing.Sections.Add().Paragraphs.Add(new Aspose.Pdf.Text("existing"));
            existing.Save(pdf);
            List<string> files = new List<string>
            {
                txt, html,
                Image(folder, "a.png", ImageFormat.Png), Image(folder, "b.jpg", ImageFormat.Jpeg),
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "two-pages.tif"), pdf,
                Office(folder, "docx"), Office(folder, "doc"), Office(folder, "xlsx"), Office(folder, "ppt"),
                Path.Combine(folder, "unknown.xyz")
            };
            // The last entry is given a real file, so it is dropped for its unknown extension and
            // not for being absent.
            File.WriteAllText(files[files.Count - 1], "ignored");

            List<MemoryStream> pdfs = PdfHelper.GeneratePdfs(files);

            // Eleven inputs give ten PDFs: only the .xyz file yields none, and the rest keep their
            // input order.
            Assert.Equal(10, pdfs.Count);
            // Expected page counts for the text, HTML, PNG, JPEG, two-page TIFF and existing PDF;
            // the four Office outputs only need to have at least one page.
            Assert.Equal(new[] { 4, 1, 1, 1, 2, 1 }, pdfs.GetRange(0, 6).ConvertAll(Pages).ToArray());
            Assert.All(pdfs.GetRange(6, 4), stream => Assert.True(Pages(stream) >= 1));
            // Given the list order, index 3 is b.jpg; its first page's content stream is read
            // decoded as ASCII.
            pdfs[3].Position = 0;
            using (PdfDocument jpeg = PdfReader.Open(pdfs[3], PdfDocumentOpenMode.Import))
            {
                // The JPEG that System.Drawing saved stores no resolution; its picture is still placed and drawn.
                string content = System.Text.Encoding.ASCII.GetString(jpeg.Pages[0].Contents.CreateSingleContent().Stream.UnfilteredValue);
                Assert.Contains(" Do", content);
                Assert.DoesNotContain("NaN", content);
            }

            string merged = Path.Combine(folder, "merged.pdf");
            PdfHelper.SaveMergedPdf(files, merged);
            int total = 0;
            // The merged file must hold exactly the pages of all converted inputs, with the
            // unknown file adding none.
            foreach (MemoryStream stream in PdfHelper.GeneratePdfs(files))
                total += Pages(stream);
            Assert.Equal(total, Pages(merged));

            string blank = Path.Combine(folder, "blank.pdf");
            // An empty list still produces a readable one-page PDF.
            PdfHelper.SaveMergedPdf(new List<string>(), blank);
            Assert.Equal(1, Pages(blank));

            // files[7] is office-doc.doc; its PDF lands beside it with the same base name.
            string converted = PdfHelper.ConvertSingleFile(files[7]);
            Assert.Equal(Path.Combine(folder, "office-doc.pdf"), converted);
            Assert.True(Pages(converted) >= 1);
            Assert.Equal(Path.Combine(folder, "office-docx.pdf"), PdfHelper.ConvertSingleFile(files[6]));
            // Converting leaves the source document in place.
            Assert.True(File.Exists(files[6]));
        }
    }
}
