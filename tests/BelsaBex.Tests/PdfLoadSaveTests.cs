using Mivoza.Pdf;
using Mivoza.Pdf.Graphics;
using Xunit;

namespace BelsaBex.Tests
{
    // The certificate builders' path through Mivoza.Pdf: load a template, add and draw on pages, save plain or
    // with object compression, and load the result again.
    public class PdfLoadSaveTests
    {
        private static MemoryStream WriteOnePageTemplate()
        {
            var template = new PdfFixedDocument();
            template.Pages.Add();
            var stream = new MemoryStream();
            template.Save(stream);
            stream.Position = 0;
            return stream;
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void LoadedTemplateGetsAPageWithDrawingAndSavesBothWays(bool compressObjects)
        {
            var document = new PdfFixedDocument(WriteOnePageTemplate());
            Assert.Equal(1, document.Pages.Count);

            PdfPage page = document.Pages.Add();
            page.Graphics.DrawLine(new PdfPen(PdfRgbColor.Black, 1), 20, 20, 200, 20);
            page.Graphics.DrawRectangle(new PdfPen(PdfRgbColor.Black, 0.5), 20, 40, 180, 60);

            var saved = new MemoryStream();
            if (compressObjects)
            {
                document.Save(saved, true);
            }
            else
            {
                document.Save(saved);
            }

            string text = System.Text.Encoding.Latin1.GetString(saved.ToArray());
            Assert.StartsWith("%PDF-", text);
            Assert.Equal(compressObjects, text.Contains("/ObjStm"));

            saved.Position = 0;
            var reloaded = new PdfFixedDocument(saved);
            Assert.Equal(2, reloaded.Pages.Count);
        }
    }
}
