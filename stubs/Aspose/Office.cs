// Stand-in for Aspose.Words, Aspose.Cells and Aspose.Slides (a paid library, not to be used): each
// document is converted to PDF by Debian's LibreOffice, and every save gives that PDF.
using System;
using System.Diagnostics;
using System.IO;

namespace Aspose
{
    /// <summary>Runs `soffice --headless --convert-to pdf` on a copy of the document.</summary>
    internal static class OfficeConverter
    {
        internal static byte[] ToPdf(Stream input, string extension)
        {
            string folder = Path.Combine(Path.GetTempPath(), "aspose-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                string source = Path.Combine(folder, "document" + extension);
                using (FileStream file = File.Create(source))
                    Pdf.Pdf.Copy(input).CopyTo(file);
                ProcessStartInfo start = new ProcessStartInfo("soffice",
                    string.Format("-env:UserInstallation=file://{0}/profile --headless --convert-to pdf --outdir \"{0}\" \"{1}\"", folder, source))
                { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
                using (Process process = Process.Start(start))
                {
                    string error = process.StandardError.ReadToEnd();
                    process.StandardOutput.ReadToEnd();
                    process.WaitForExit();
                    string pdf = Path.Combine(folder, "document.pdf");
                    if (!File.Exists(pdf))
                        throw new InvalidOperationException("LibreOffice could not convert the document: " + error);
                    return File.ReadAllBytes(pdf);
                }
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        internal static void Write(byte[] pdf, Stream output)
        {
            output.Write(pdf, 0, pdf.Length);
        }
    }
}

namespace Aspose.Words
{
    public enum SaveFormat { FormatAsposePdf, Pdf }

    public class Document
    {
        readonly byte[] pdf;

        public Document(Stream stream)
        {
            pdf = OfficeConverter.ToPdf(stream, ".doc");
        }

        public Document(string fileName)
        {
            using (FileStream stream = File.OpenRead(fileName))
                pdf = OfficeConverter.ToPdf(stream, Path.GetExtension(fileName));
        }

        /// <summary>
        /// The format is ignored and the PDF is written for both values, whereas Aspose.Words
        /// writes Aspose.Pdf XML for FormatAsposePdf.
        /// </summary>
        public void Save(Stream stream, SaveFormat format)
        {
            OfficeConverter.Write(pdf, stream);
        }

        public void Save(string fileName)
        {
            // The file gets the PDF whatever its extension, whereas Aspose.Words picks the format
            // from the extension.
            File.WriteAllBytes(fileName, pdf);
        }
    }
}

namespace Aspose.Cells
{
    public enum FileFormatType { Default, AsposePdf }

    /// <summary>Saved as AsposePdf, the workbook is the PDF that LibreOffice makes of it; saved as Default, it is the spreadsheet file itself.</summary>
    public class Workbook
    {
        byte[] workbook;

        public void Open(Stream stream)
        {
            workbook = ((MemoryStream)Pdf.Pdf.Copy(stream)).ToArray();
        }

        public void Save(Stream stream, FileFormatType format)
        {
            OfficeConverter.Write(format == FileFormatType.AsposePdf ? OfficeConverter.ToPdf(new MemoryStream(workbook), ".xls") : workbook, stream);
        }
    }
}

namespace Aspose.Slides
{
    public class Presentation
    {
        readonly byte[] pdf;

        public Presentation(Stream stream)
        {
            pdf = OfficeConverter.ToPdf(stream, ".ppt");
        }

        public void SaveToPdf(Stream stream)
        {
            OfficeConverter.Write(pdf, stream);
        }
    }
}
