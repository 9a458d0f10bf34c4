// Stand-in for the PdfSharp.Xamarin.Forms package, which NuGet does not serve here; the PDF itself is
// made with the real PdfSharpCore. No rasterizing: the visible Labels' texts of the view tree are
// written one per line, top to bottom (a new page when one is full). PdfSharpCore finds its fonts
// under /usr/share/fonts (Debian package fonts-dejavu-core); an unknown family falls back to one found.
using System.Collections.Generic;
using PdfSharpCore;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;

namespace PdfSharp.Xamarin.Forms
{
    public static class PDFManager
    {
        private const double Margin = 40;
        private const string FontFamily = "DejaVu Sans";

        public static PdfDocument GeneratePDFFromView(global::Xamarin.Forms.View view, PageOrientation orientation = PageOrientation.Portrait,
            PageSize pageSize = PageSize.A4, bool shouldApplyAppRasterScale = true)
        {
            var document = new PdfDocument();
            var font = new XFont(FontFamily, 11);
            var lineHeight = font.GetHeight() * 1.4;
            PdfPage page = null;
            XGraphics graphics = null;
            var y = 0.0;

            foreach (var text in Texts(view))
            {
                if (page == null || y + lineHeight > page.Height.Point - Margin)
                {
                    graphics?.Dispose();
                    page = document.AddPage();
                    page.Size = pageSize;
                    page.Orientation = orientation;
                    graphics = XGraphics.FromPdfPage(page);
                    y = Margin;
                }

                graphics.DrawString(text, font, XBrushes.Black, new XRect(Margin, y, page.Width.Point - 2 * Margin, lineHeight), XStringFormats.TopLeft);
                y += lineHeight;
            }

            graphics?.Dispose();
            if (document.PageCount == 0)
            {
                document.AddPage().Size = pageSize;
            }

            return document;
        }

        private static IEnumerable<string> Texts(global::Xamarin.Forms.Element element)
        {
            if (element is global::Xamarin.Forms.VisualElement visual && !visual.IsVisible)
            {
                yield break;
            }

            if (element is global::Xamarin.Forms.Label label)
            {
                var text = label.FormattedText?.ToString() ?? label.Text;
                foreach (var line in (text ?? "").Split('\n'))
                {
                    if (line.Trim().Length > 0)
                    {
                        yield return line.TrimEnd('\r');
                    }
                }
            }

            foreach (var child in ((global::Xamarin.Forms.IElementController)element).LogicalChildren)
            {
                foreach (var text in Texts(child))
                {
                    yield return text;
                }
            }
        }
    }
}
