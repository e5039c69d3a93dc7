// Stand-in for Aspose.Pdf (a paid library, not to be used): a document of sections holding text and
// images, written as a real PDF with PDFsharp; BindXML takes an existing PDF as the document's pages.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

namespace Aspose.Pdf
{
    public enum ImageFileType { Jpeg, Bmp, Gif, Png, Tiff }
    public enum CcittSubFormat { Unknown, Group31D, Group32D, Group4 }
    public enum AlignmentType { Left, Center, Right }

    public class Pdf
    {
        static Pdf()
        {
            if (GlobalFontSettings.FontResolver == null)
                GlobalFontSettings.FontResolver = new DejaVuFontResolver();
        }

        byte[] boundPdf;

        public Pdf()
        {
            Sections = new Sections(this);
            HtmlInfo = new HtmlInfo();
        }

        public Sections Sections { get; private set; }
        public HtmlInfo HtmlInfo { get; private set; }

        /// <summary>Takes the PDF in the stream (as the Office stand-ins write it) as this document's first pages.</summary>
        public void BindXML(Stream xml, Stream xsl)
        {
            // The xsl stream is ignored and the xml stream must hold a PDF, whereas Aspose.Pdf
            // reads its own XML document format here, transformed by the XSL when one is given.
            boundPdf = ((MemoryStream)Copy(xml)).ToArray();
        }

        public void Save(string path)
        {
            using (FileStream stream = File.Create(path))
                Save(stream);
        }

        public void Save(Stream stream)
        {
            PdfDocument document = new PdfDocument();
            if (boundPdf != null)
                using (PdfDocument bound = PdfReader.Open(new MemoryStream(boundPdf), PdfDocumentOpenMode.Import))
                    foreach (PdfPage page in bound.Pages)
                        document.AddPage(page);
            foreach (Section section in Sections)
                section.Render(document);
            document.Save(stream, false);
        }

        internal static Stream Copy(Stream stream)
        {
            MemoryStream copy = new MemoryStream();
            if (stream.CanSeek)
                stream.Position = 0;
            stream.CopyTo(copy);
            copy.Position = 0;
            return copy;
        }
    }

    public class HtmlInfo
    {
        /// <summary>
        /// ImgUrl is never read when the document is written.
        /// </summary>
        public string ImgUrl { get; set; }
    }

    public class Sections : List<Section>
    {
        readonly Pdf pdf;

        internal Sections(Pdf pdf)
        {
            this.pdf = pdf;
        }

        public Section Add()
        {
            Section section = new Section(pdf);
            Add(section);
            return section;
        }
    }

    public class MarginInfo
    {
        public float Top { get; set; } = 72;
        public float Bottom { get; set; } = 72;
        public float Left { get; set; } = 72;
        public float Right { get; set; } = 72;
    }

    /// <summary>Page size in points; A4 unless set.</summary>
    public class PageInfo
    {
        public float PageWidth { get; set; } = 595;
        public float PageHeight { get; set; } = 842;
        public MarginInfo Margin { get; private set; } = new MarginInfo();
    }

    public abstract class Paragraph
    {
        internal abstract void Render(PageWriter writer);
    }

    public class Paragraphs : List<Paragraph> {}

    /// <summary>A run of pages with the same size and margins; its paragraphs flow from page to page.</summary>
    public class Section
    {
        /// <summary>
        /// The pdf argument is ignored.
        /// </summary>
        public Section(Pdf pdf)
        {
            Paragraphs = new Paragraphs();
            PageInfo = new PageInfo();
        }

        public Paragraphs Paragraphs { get; private set; }
        public PageInfo PageInfo { get; private set; }

        internal void Render(PdfDocument document)
        {
            PageWriter writer = new PageWriter(document, PageInfo);
            foreach (Paragraph paragraph in Paragraphs)
                paragraph.Render(writer);
            writer.Close();
        }
    }

    /// <summary>Keeps the page being written and the position on it, and starts a new page when one is full.</summary>
    internal class PageWriter
    {
        readonly PdfDocument document;
        readonly PageInfo info;
        XGraphics graphics;
        internal double Y;

        internal PageWriter(PdfDocument document, PageInfo info)
        {
            this.document = document;
            this.info = info;
            NewPage();
        }

        internal XGraphics Graphics { get { return graphics; } }
        internal double Left { get { return info.Margin.Left; } }
        internal double Top { get { return info.Margin.Top; } }
        internal double Width { get { return info.PageWidth - info.Margin.Left - info.Margin.Right; } }
        internal double Bottom { get { return info.PageHeight - info.Margin.Bottom; } }

        internal void NewPage()
        {
            if (graphics != null)
                graphics.Dispose();
            PdfPage page = document.AddPage();
            page.Width = XUnit.FromPoint(info.PageWidth);
            page.Height = XUnit.FromPoint(info.PageHeight);
            graphics = XGraphics.FromPdfPage(page);
            Y = info.Margin.Top;
        }

        /// <summary>Makes room for a block of the given height, on a new page when this one lacks it.</summary>
        internal void Reserve(double height)
        {
            if (Y + height > Bottom && Y > Top)
                NewPage();
        }

        internal void Close()
        {
            graphics.Dispose();
        }
    }

    public class Text : Paragraph
    {
        static readonly Regex BlockTag = new Regex(@"<\s*(br|/p|/div|/li|/tr|/h[1-6]|/title)\b[^>]*>", RegexOptions.IgnoreCase);
        static readonly Regex HiddenElement = new Regex(@"<(script|style|head)\b.*?</\1\s*>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        static readonly Regex Tag = new Regex(@"<[^>]*>");

        readonly string content;

        public Text(string content)
        {
            this.content = content ?? "";
        }

        /// <summary>When set, the content is HTML and its text is written.</summary>
        public bool IsHtmlTagSupported { get; set; }

        internal string PlainText
        {
            get
            {
                if (!IsHtmlTagSupported)
                    return content;
                // Only the text of the HTML is kept: script, style and head elements are dropped,
                // br and closing block tags become line breaks, other tags vanish and entities are
                // decoded, so no formatting, tables or links are drawn.
                string text = HiddenElement.Replace(content.Replace("\r", "").Replace("\n", " "), "");
                text = Tag.Replace(BlockTag.Replace(text, "\n"), "");
                return WebUtility.HtmlDecode(text);
            }
        }

        internal override void Render(PageWriter writer)
        {
            // Every text is drawn black and left-aligned in DejaVu Sans at 10 points, unlike
            // Aspose.Pdf, whose Text takes its font, size and colour from TextInfo.
            XFont font = new XFont("DejaVu Sans", 10);
            double lineHeight = font.GetHeight();
            foreach (string line in PlainText.Replace("\r", "").Split('\n'))
                foreach (string wrapped in Wrap(writer.Graphics, font, line.TrimEnd(), writer.Width))
                {
                    writer.Reserve(lineHeight);
                    writer.Graphics.DrawString(wrapped, font, XBrushes.Black, new XRect(writer.Left, writer.Y, writer.Width, lineHeight), XStringFormats.TopLeft);
                    writer.Y += lineHeight;
                }
        }

        static IEnumerable<string> Wrap(XGraphics graphics, XFont font, string line, double width)
        {
            string current = "";
            foreach (string word in line.Split(' '))
            {
                string candidate = current.Length == 0 ? word : current + " " + word;
                if (current.Length > 0 && graphics.MeasureString(candidate, font).Width > width)
                {
                    yield return current;
                    current = word;
                }
                else
                    current = candidate;
            }
            yield return current;
        }
    }

    public class ImageInfo
    {
        public string File { get; set; }
        public ImageFileType ImageFileType { get; set; }
        public string Title { get; set; }
        public CcittSubFormat CcittSubFormat { get; set; }
        /// <summary>
        /// Title, CcittSubFormat, IsBlack1 and IsBlackWhite are stored but never read by Render, so
        /// they change nothing in the output.
        /// </summary>
        public bool IsBlack1 { get; set; }
        public bool IsBlackWhite { get; set; }
        /// <summary>The frame of a multi-frame image to show; -1 shows every frame.</summary>
        public int TiffFrame { get; set; }
        public float FixWidth { get; set; }
        public float FixHeight { get; set; }
        public AlignmentType Alignment { get; set; }
    }

    public class Image : Paragraph
    {
        public Image(Section section)
        {
            ImageInfo = new ImageInfo();
        }

        public ImageInfo ImageInfo { get; private set; }

        /// <summary>Each frame, on a page of its own, is read with System.Drawing and drawn as PNG, at FixWidth/FixHeight when set, shrunk to fit the page otherwise.</summary>
        internal override void Render(PageWriter writer)
        {
            using (System.Drawing.Image source = System.Drawing.Image.FromFile(ImageInfo.File))
            {
                System.Drawing.Imaging.FrameDimension pages = System.Drawing.Imaging.FrameDimension.Page;
                int frameCount = ImageInfo.ImageFileType == ImageFileType.Tiff ? source.GetFrameCount(pages) : 1;
                int first = ImageInfo.TiffFrame > 0 ? ImageInfo.TiffFrame : 0;
                int last = ImageInfo.TiffFrame == -1 ? frameCount - 1 : first;
                for (int frame = first; frame <= last; frame++)
                {
                    if (frame > first)
                        writer.NewPage();
                    if (frameCount > 1)
                        source.SelectActiveFrame(pages, frame);
                    MemoryStream png = new MemoryStream();
                    source.Save(png, System.Drawing.Imaging.ImageFormat.Png);
                    png.Position = 0;
                    // A file that stores no resolution is taken at the 96 dpi that System.Drawing assumes for the screen.
                    using (XImage image = XImage.FromStream(png))
                        Draw(writer, image, source.Width * 72.0 / (source.HorizontalResolution > 0 ? source.HorizontalResolution : 96), source.Height * 72.0 / (source.VerticalResolution > 0 ? source.VerticalResolution : 96));
                }
            }
        }

        void Draw(PageWriter writer, XImage image, double width, double height)
        {
            if (ImageInfo.FixWidth > 0 && ImageInfo.FixHeight > 0)
            {
                width = ImageInfo.FixWidth;
                height = ImageInfo.FixHeight;
            }
            double scale = Math.Min(1, Math.Min(writer.Width / width, (writer.Bottom - writer.Top) / height));
            width *= scale;
            height *= scale;
            writer.Reserve(height);
            double x = writer.Left;
            if (ImageInfo.Alignment == AlignmentType.Center)
                x += (writer.Width - width) / 2;
            else if (ImageInfo.Alignment == AlignmentType.Right)
                x += writer.Width - width;
            writer.Graphics.DrawImage(image, x, writer.Y, width, height);
            writer.Y += height;
        }
    }

    /// <summary>Reads DejaVu Sans from Debian's fonts-dejavu-core for every face asked for.</summary>
    internal class DejaVuFontResolver : IFontResolver
    {
        const string Folder = "/usr/share/fonts/truetype/dejavu/";

        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
        {
            // Every family maps to DejaVu Sans, and italic is ignored.
            return new FontResolverInfo(isBold ? "DejaVuSans-Bold" : "DejaVuSans");
        }

        public byte[] GetFont(string faceName)
        {
            return File.ReadAllBytes(Folder + faceName + ".ttf");
        }
    }
}

namespace Aspose.Pdf.Kit
{
    public class PdfFileEditor
    {
        /// <summary>
        /// Writes every page of every input, in order, and closes the output; with no inputs it
        /// writes nothing, leaves the output open and returns false.
        /// </summary>
        public bool Concatenate(System.IO.Stream[] inputs, System.IO.Stream output)
        {
            if (inputs.Length == 0)
                return false;
            using (PdfDocument merged = new PdfDocument())
            {
                foreach (System.IO.Stream input in inputs)
                    using (PdfDocument document = PdfReader.Open(Pdf.Copy(input), PdfDocumentOpenMode.Import))
                        foreach (PdfPage page in document.Pages)
                            merged.AddPage(page);
                merged.Save(output, true);
            }
            return true;
        }
    }
}
