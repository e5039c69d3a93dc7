/*
 * Converts files into PDF documents held in memory streams and merges them into a single PDF file,
 * using the Aspose libraries for Word, Excel, PowerPoint, image, text, HTML and TIFF inputs.
 * SaveMergedPdf asks GeneratePdfs for one stream per converted file, concatenates them into the
 * target file, and then closes the streams. GeneratePdfs chooses a conversion from the lower-cased
 * file extension and drops files whose extension has no case. ConvertSingleFile separately saves a
 * single Word document as a PDF beside its source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Aspose.Pdf.Kit;
using Aspose.Pdf;

using Aspose.Words;
using Aspose.Cells;
using Aspose.Slides;

namespace Prirerio.Osprey.Common
{
    public class PdfHelper
    {
        /// <summary>
        /// The target file is created or overwritten before any merging. An exception from a
        /// conversion in GeneratePdfs happens first and leaves no file behind.
        /// </summary>
        public static void SaveMergedPdf(List<string> filesName, string filePath)
        {
            // Generate PDF representation of document to a MemoryStream
            List<MemoryStream> lst = GeneratePdfs(filesName);

            // create our FileStream object
            using (FileStream fs = new FileStream(filePath
              , FileMode.Create))
            {
                PdfFileEditor editor = new PdfFileEditor();
                // Concatenate writes the merged result straight into the file stream. The order of
                // lst follows the input names, minus any files that were dropped.
                editor.Concatenate(lst.ToArray(), fs);

                // If there is no PDF file, than add blank page
                if (lst.Count > 0)
                {
                    // Closes the file explicitly. The using block disposes it again on exit, which
                    // has no further effect on a FileStream.
                    fs.Close();
                }
                else
                {
                    // When no file produced a PDF, a Pdf with one added section is saved into the
                    // same file stream after Concatenate, which gives the file a page.
                    Pdf pdf = new Pdf();
                    pdf.Sections.Add();
                    pdf.Save(fs);
                }

                // The caller owns the streams returned by GeneratePdfs. They are closed only here,
                // after the merge has read them.
                foreach (MemoryStream item in lst)
                {
                    item.Close();
                }
            }
        }

        /// <summary>
		/// Convert various file types to pdf stream
		/// </summary>
		/// <param name="listFileName"></param>
		/// <returns>List of pdf memory streams</returns>
		public static List<MemoryStream> GeneratePdfs(List<string> listFileName)
        {
            // Each stream in the list is owned by the caller, which must close it, as
            // SaveMergedPdf does.
            List<MemoryStream> retValue = new List<MemoryStream>();

            foreach (string filePath in listFileName)
            {
                FileInfo info = new FileInfo(filePath);
                // A missing or unreadable file throws here with no catch, so one bad path aborts
                // the whole list. The bytes feed the Office branches through inputMs and are
                // reused directly for .pdf, while the image, text, HTML and TIFF branches read the
                // file from filePath themselves.
                byte[] fileBuffer = File.ReadAllBytes(filePath);
                MemoryStream inputMs = new MemoryStream(fileBuffer);

                MemoryStream outputMs = new MemoryStream();

                // Matching is done on the lower-cased extension, so ".PDF" and ".pdf" take the
                // same branch. Any extension without a case reaches default, leaves outputMs
                // empty, and is dropped by the length check at the end.
                switch (info.Extension.ToLower())
                {
                    case ".doc":
                    case ".docx":
                        // Need intermediate stream for MS Office documents
                        using (MemoryStream ms = new MemoryStream())
                        {
                            //first convert the current documents into XML format
                            Document doc = new Document(inputMs);
                            // This format is Aspose.Pdf XML rather than finished PDF bytes. It is
                            // held in ms only so that BindXML can load it into a Pdf object.
                            doc.Save(ms, Aspose.Words.SaveFormat.FormatAsposePdf);

                            // Bind XML to PDF and save resulting PDF to MemoryStream
                            Pdf pdf = new Pdf();
                            pdf.BindXML(ms, null);
                            pdf.Save(outputMs);
                        }
                        break;
                    case ".xls":
                    case ".xlsx":
                        // Need intermediate stream for Excel documents
                        using (MemoryStream ms = new MemoryStream())
                        {
                            Workbook excelWorkBook = new Workbook();
                            excelWorkBook.Open(inputMs);
                            // Same two-step route as the Word case: the workbook is saved as
                            // Aspose.Pdf XML into ms, then bound and saved as PDF.
                            excelWorkBook.Save(ms, Aspose.Cells.FileFormatType.AsposePdf);

                            // Bind XML to PDF and save resulting PDF to MemoryStream
                            Pdf pdf = new Pdf();
                            pdf.BindXML(ms, null);
                            pdf.Save(outputMs);

                        }
                        break;
                    case ".ppt":
                        Presentation slides = new Presentation(inputMs);
                        slides.SaveToPdf(outputMs);
                        break;
                    case ".pdf":
                        // A PDF input is passed through unchanged. The empty outputMs created
                        // above is replaced rather than written to.
                        outputMs = new MemoryStream(fileBuffer);
                        break;
                    case ".jpg":
                    case ".bmp":
                    case ".gif":
                    case ".png":
                        Pdf pdfDocument = new Pdf();

                        Aspose.Pdf.Section section = pdfDocument.Sections.Add();
                        Aspose.Pdf.Image image = new Aspose.Pdf.Image(section);
                        section.Paragraphs.Add(image);
                        // The image is referenced by path rather than taken from fileBuffer. The
                        // inner switch below always matches, because only these four extensions
                        // reach this case.
                        image.ImageInfo.File = filePath;
                        switch (info.Extension.ToLower())
                        {
                            case ".jpg":
                                image.ImageInfo.ImageFileType = ImageFileType.Jpeg;
                                break;
                            case ".bmp":
                                image.ImageInfo.ImageFileType = ImageFileType.Bmp;
                                break;
                            case ".gif":
                                image.ImageInfo.ImageFileType = ImageFileType.Gif;
                                break;
                            case ".png":
                                image.ImageInfo.ImageFileType = ImageFileType.Png;
                                break;
                        }

                        image.ImageInfo.Title = "image";

                        pdfDocument.Save(outputMs);
                        break;
                    case ".txt":
                        // The text is read whole and placed as one Text paragraph in a single
                        // section.
                        TextReader tr = new StreamReader(filePath);
                        Pdf pdfDocumentTxt = new Pdf();

                        Aspose.Pdf.Section sectionTxt = pdfDocumentTxt.Sections.Add();

                        Aspose.Pdf.Text text = new Aspose.Pdf.Text(tr.ReadToEnd());
                        tr.Close();
                        sectionTxt.Paragraphs.Add(text);

                        pdfDocumentTxt.Save(outputMs);

                        break;
                    case ".html":
                    case ".htm":
                        TextReader trHtml = new StreamReader(filePath);
                        Pdf pdfDocumentHtml = new Pdf();

                        Aspose.Pdf.Section sectionHtml = pdfDocumentHtml.Sections.Add();
                        Aspose.Pdf.Text textHtml = new Aspose.Pdf.Text(trHtml.ReadToEnd());
                        trHtml.Close();

                        // With tag support switched on, the file's markup is interpreted as HTML
                        // rather than printed as literal text.
                        textHtml.IsHtmlTagSupported = true;
                        // Relative image references are read from the page's own folder.
                        pdfDocumentHtml.HtmlInfo.ImgUrl = info.DirectoryName + Path.DirectorySeparatorChar;

                        sectionHtml.Paragraphs.Add(textHtml);
                        pdfDocumentHtml.Save(outputMs);
                        break;
                    case ".tiff":
                    case ".tif":
                        Pdf pdfTiff = new Pdf();

                        // Size, resolution and pixel format are read once with System.Drawing.
                        // Disposing the image straight after releases the file that Image.FromFile
                        // keeps open while Aspose reads the same path.
                        System.Drawing.Image originalImage = System.Drawing.Image.FromFile(filePath);
                        float height = originalImage.Height;
                        float width = originalImage.Width;
                        int horzRes = (int)originalImage.HorizontalResolution;
                        int vertRes = (int)originalImage.VerticalResolution;
                        System.Drawing.Imaging.PixelFormat pxFormat = originalImage.PixelFormat;

                        // Clean up the original image reference
                        originalImage.Dispose();

                        Aspose.Pdf.Section sectionTiff = new Aspose.Pdf.Section(pdfTiff);
                        pdfTiff.Sections.Add(sectionTiff);
                        float marginPt = 20;   // 20 points = ~1/4 inch

                        sectionTiff.PageInfo.Margin.Bottom = marginPt;
                        sectionTiff.PageInfo.Margin.Left = marginPt;
                        sectionTiff.PageInfo.Margin.Right = marginPt;
                        sectionTiff.PageInfo.Margin.Top = marginPt;


                        Aspose.Pdf.Image imgTiff = new Aspose.Pdf.Image(sectionTiff);
                        sectionTiff.Paragraphs.Add(imgTiff);

                        // Add the file path info to the images
                        imgTiff.ImageInfo.File = filePath;
                        imgTiff.ImageInfo.ImageFileType = Aspose.Pdf.ImageFileType.Tiff;

                        //EXCEPTION: Unable to load TIFF image
                        if (pxFormat.ToString().Contains("1bpp") &&
                                width == 1728 && horzRes == 204 &&
                                (vertRes == 196 || vertRes == 98)
                            )
                        {
                            // Applied only to 1-bit images, matched by pixel-format name such as
                            // Format1bppIndexed, that are exactly 1728 pixels wide at 204
                            // horizontal dpi with 196 or 98 vertical dpi.
                            imgTiff.ImageInfo.CcittSubFormat = Aspose.Pdf.CcittSubFormat.Unknown;
                            imgTiff.ImageInfo.IsBlack1 = true;
                            imgTiff.ImageInfo.IsBlackWhite = true;
                        }

                        imgTiff.ImageInfo.TiffFrame = -1;

                        float scaleTiff = 1;
                        float origScaleTiff = 1;

                        // The printable area is the page size minus the 20-point margins on each
                        // side. The image's pixel width and height are compared directly against
                        // these point sizes.
                        float maxWidth = sectionTiff.PageInfo.PageWidth - sectionTiff.PageInfo.Margin.Left - sectionTiff.PageInfo.Margin.Right;
                        float maxHeight = sectionTiff.PageInfo.PageHeight - sectionTiff.PageInfo.Margin.Top - sectionTiff.PageInfo.Margin.Bottom;

                        if (height > maxHeight)
                        {
                            origScaleTiff = maxHeight / height;
                        }

                        if (width > maxWidth)
                        {
                            scaleTiff = maxWidth / width;
                        }

                        if (origScaleTiff < 1 || scaleTiff < 1)
                        {
                            // The smaller of the two ratios is used, so both sides fit and the
                            // aspect ratio is kept, and images already inside the area stay at
                            // scale 1. If the printable area were 555 by 800 and the image 1728 by
                            // 2200, the width ratio is 555/1728 ≈ 0.321 and the height ratio
                            // 800/2200 ≈ 0.364. The width ratio wins, giving about 555 by 706.
                            scaleTiff = (origScaleTiff < scaleTiff ? origScaleTiff : scaleTiff);
                        }

                        imgTiff.ImageInfo.FixWidth = width * scaleTiff;
                        imgTiff.ImageInfo.FixHeight = height * scaleTiff;

                        imgTiff.ImageInfo.Alignment = Aspose.Pdf.AlignmentType.Left;

                        pdfTiff.Save(outputMs);

                        break;
                    default:
                        break;
                }

                // Streams with nothing written are left out, so the returned list can be shorter
                // than the input and its positions need not match the input names.
                if (outputMs.Length > 0)
                {
                    retValue.Add(outputMs);
                }
            }

            return retValue;
        }

		/// <summary>
		/// Saves the PDF beside the source with only the extension changed (report.docx becomes
		/// report.pdf) and returns that path. Aspose.Words picks the output format from the .pdf
		/// extension.
		/// </summary>
		public static string ConvertSingleFile(string fn)
        {
            // Converts Microsoft Word DOC to Adobe PDF format

            string strEndFilePath = Path.ChangeExtension(fn, ".pdf");

            // Open the source Word document

            Document doc = new Document(fn);


            doc.Save(strEndFilePath);

            return strEndFilePath;
        }
    }
}
