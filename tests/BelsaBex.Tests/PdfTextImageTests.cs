/*
 * Builds PDF pages in memory with Mivoza.Pdf and checks what comes back out: text metrics,
 * extracted text, image and font resources, barcodes, shadings, DeviceN colours and SVG gradients.
 * Most tests create a PdfFixedDocument, add one page, draw on its Graphics, save to a stream and
 * load a new document from it. They then read the page's raw /Resources dictionaries or run
 * PdfContentExtractor on the reloaded page. Two nested subclasses make the Code 128 check symbols
 * readable, and DecodeQr uses reflection to pull a QR barcode's module matrix and read it with
 * ZXing. No test shares state with another; each builds its own document.
 */
using System.Reflection;
using Mivoza.Pdf;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Svg;
using Mivoza.Pdf.Graphics.Text;
using Mivoza.Pdf.PdfFunctions;
using Xunit;
using ZXing.Common;
using ZXing.QrCode.Internal;

namespace BelsaBex.Tests
{
    /// <summary>
    /// Mivoza.Pdf text, images and QR codes as the certificate builders draw them: standard-font
    /// text, a PNG logo, a JPEG photo and a QR code on one page, saved and loaded again.
    /// </summary>
    public class PdfTextImageTests
    {
        // A 24 x 16 baseline JPEG and a 5 x 3 RGB PNG.
        internal const string Jpeg24x16 = "/9j/4AAQSkZJRgABAQAAAQABAAD/2wBDAAYEBQYFBAYGBQYHBwYIChAKCgkJChQODwwQFxQYGBcUFhYaHSUfGhsjHBYWICwgIyYnKSopGR8tMC0oMCUoKSj/2wBDAQcHBwoIChMKChMoGhYaKCgoKCgoKCgoKCgoKCgoKCgoKCgoKCgoKCgoKCgoKCgoKCgoKCgoKCgoKCgoKCgoKCj/wAARCAAQABgDASIAAhEBAxEB/8QAHwAAAQUBAQEBAQEAAAAAAAAAAAECAwQFBgcICQoL/8QAtRAAAgEDAwIEAwUFBAQAAAF9AQIDAAQRBRIhMUEGE1FhByJxFDKBkaEII0KxwRVS0fAkM2JyggkKFhcYGRolJicoKSo0NTY3ODk6Q0RFRkdISUpTVFVWV1hZWmNkZWZnaGlqc3R1dnd4eXqDhIWGh4iJipKTlJWWl5iZmqKjpKWmp6ipqrKztLW2t7i5usLDxMXGx8jJytLT1NXW19jZ2uHi4+Tl5ufo6erx8vP09fb3+Pn6/8QAHwEAAwEBAQEBAQEBAQAAAAAAAAECAwQFBgcICQoL/8QAtREAAgECBAQDBAcFBAQAAQJ3AAECAxEEBSExBhJBUQdhcRMiMoEIFEKRobHBCSMzUvAVYnLRChYkNOEl8RcYGRomJygpKjU2Nzg5OkNERUZHSElKU1RVVldYWVpjZGVmZ2hpanN0dXZ3eHl6goOEhYaHiImKkpOUlZaXmJmaoqOkpaanqKmqsrO0tba3uLm6wsPExcbHyMnK0tPU1dbX2Nna4uPk5ebn6Onq8vP09fb3+Pn6/9oADAMBAAIRAxEAPwDx+x8P9Pk/SugsvD/T5P0rvrHw/wBPk/SugsfD/T5P0r0MTnXmeRkvEO2pwFj4f6fJ+lFev2Ph/p8n6UV4tTOve3P0/B8Q/u1qf//Z";
        private const string Png5x3 = "iVBORw0KGgoAAAANSUhEUgAAAAUAAAADCAIAAADUVFKvAAAAFElEQVR4nGM8ISfHgASYGFABOh8AMCIBCrIPekkAAAAASUVORK5CYII=";

        [Fact]
        public void TextImagesAndQrCodeSaveIntoOnePdfThatLoadsAgain()
        {
            var document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            var brush = new PdfBrush(PdfRgbColor.Black);
            var helvetica = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);
            var helveticaBold = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 10);
            var zapfDingbats = new PdfStandardFont(PdfStandardFontFace.ZapfDingbats, 10);
            // The three strings are drawn 20 points apart so each face sits on its own line, and
            // each face is later expected as a separate /BaseFont entry.
            page.Graphics.DrawString("Hello", helvetica, brush, 50, 50);
            page.Graphics.DrawString("Hello", helveticaBold, brush, 50, 70);
            page.Graphics.DrawString("4", zapfDingbats, brush, 50, 90);

            // Helvetica H e l l o = 722 556 222 222 556, Bold 722 556 278 278 611, ZapfDingbats
            // "4" (a20, the tick) 846, in 1/1000 of the 10 pt size.
            Assert.Equal(22.78, PdfTextEngine.MeasureString("Hello", helvetica).Width, 6);
            // Bold sums to 722 + 556 + 278 + 278 + 611 = 2445, times 10 / 1000 gives 24.45; the
            // regular face gives 2278 and so 22.78.
            Assert.Equal(24.45, PdfTextEngine.MeasureString("Hello", helveticaBold).Width, 6);
            // The single glyph is 846 units, times 10 / 1000 gives 8.46, checked to six decimal
            // places like the lines above.
            Assert.Equal(8.46, PdfTextEngine.MeasureString("4", zapfDingbats).Width, 6);

            // The Base64 constants are decoded into memory streams, so Width and Height come from
            // the image data itself, not from the sizes passed to DrawImage.
            var png = new PdfPngImage(new MemoryStream(Convert.FromBase64String(Png5x3)));
            var jpeg = new PdfJpegImage(new MemoryStream(Convert.FromBase64String(Jpeg24x16)));
            Assert.Equal((5, 3), (png.Width, png.Height));
            Assert.Equal((24, 16), (jpeg.Width, jpeg.Height));
            // The 5 x 3 PNG is drawn into a 50 x 30 box, ten times its pixel size, and the 24 x 16
            // JPEG below into 48 x 32, twice its size. The saved XObjects must still report the
            // pixel sizes.
            page.Graphics.DrawImage(png, 50, 120, 50, 30);
            page.Graphics.DrawImage(jpeg, 120, 120, 48, 32);

            // The data holds an en dash and an omega, which are outside ASCII, so the UTF-8
            // character set is chosen; XDimension sets the module size used when drawing.
            var qr = new PdfQrBarcode { Data = "EICR 2024/0042 – 0.35 Ω", XDimension = 2, CharacterSet = PdfQrBarcodeCharacterSet.Utf8 };
            page.Graphics.DrawBarcode(qr, 50, 200);
            // DecodeQr reads the matrix the barcode last encoded, so it runs after DrawBarcode. A
            // leading U+FEFF is trimmed so the comparison holds whether or not the decoded text
            // begins with a byte-order mark.
            Assert.Equal(qr.Data, DecodeQr(qr).TrimStart('\uFEFF'));
            page.Graphics.CompressAndClose();

            var saved = new MemoryStream();
            document.Save(saved);
            // Save leaves the stream at its end, so the position is reset to 0 before loading;
            // otherwise the loader would start reading at the end of the data.
            saved.Position = 0;
            var loaded = new PdfFixedDocument(saved);
            // The reloaded page is read through its raw COS dictionary. Each cast here and below
            // throws InvalidCastException if an entry has another type.
            var resources = (PdfCosDictionary)loaded.Pages[0].CosDictionary["/Resources"];
            var fonts = (PdfCosDictionary)resources["/Font"];
            // Each font resource is looked up by key and its /BaseFont name is taken; the names
            // keep their leading slash, as the asserts below expect.
            var baseFonts = fonts.Keys.Select(k => ((PdfCosName)((PdfCosDictionary)fonts[k])["/BaseFont"]).Value).ToList();
            Assert.Contains("/Helvetica", baseFonts);
            Assert.Contains("/Helvetica-Bold", baseFonts);
            Assert.Contains("/ZapfDingbats", baseFonts);
            var xObjects = (PdfCosDictionary)resources["/XObject"];
            // Only XObjects whose /Subtype is /Image are kept, and their /Width and /Height are
            // read as numbers.
            var imageSizes = xObjects.Keys.Select(k => (PdfCosDictionary)xObjects[k])
                .Where(x => ((PdfCosName)x["/Subtype"]).Value == "/Image")
                .Select(x => (((PdfCosNumber)x["/Width"]).Value, ((PdfCosNumber)x["/Height"]).Value)).ToList();
            // PdfCosNumber values are compared as doubles, hence 5.0 and 3.0 rather than integers.
            Assert.Contains((5.0, 3.0), imageSizes);
            Assert.Contains((24.0, 16.0), imageSizes);
        }

        [Fact]
        public void ExtractedTextKeepsQuotesDashesAndLineBreaks()
        {
            var document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            var helvetica = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);
            // The en dash and the curly quotes are outside ASCII, so extraction must map them back
            // to the same characters.
            page.Graphics.DrawString("Zs 0.35 – ‘ok’", helvetica, new PdfBrush(PdfRgbColor.Black), 50, 50);
            page.Graphics.DrawString("second line", helvetica, new PdfBrush(PdfRgbColor.Black), 50, 70);
            page.Graphics.CompressAndClose();

            var saved = new MemoryStream();
            document.Save(saved);
            saved.Position = 0;
            string text = new PdfContentExtractor(new PdfFixedDocument(saved).Pages[0]).ExtractText();
            // The two strings drawn at y 50 and y 70 must come out as two lines joined by CRLF,
            // with the non-ASCII characters unchanged.
            Assert.Equal("Zs 0.35 – ‘ok’\r\nsecond line", text);
        }

        [Fact]
        public void Code128BarcodeAndCjkStandardFontSaveAndLoadAgain()
        {
            var document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            // The assert below expects the barcode's data among the extracted text, so this
            // barcode must put readable text on the page as well as bars.
            page.Graphics.DrawBarcode(new PdfCode128Barcode("EICR-0042"), 50, 50);
            // HeiseiMinchoW3 is a CJK standard face. This test saves without calling
            // CompressAndClose first.
            page.Graphics.DrawString("Abc", new PdfStandardFont(PdfStandardFontFace.HeiseiMinchoW3, 12), new PdfBrush(PdfRgbColor.Black), 50, 150);

            var saved = new MemoryStream();
            document.Save(saved);
            saved.Position = 0;
            string text = new PdfContentExtractor(new PdfFixedDocument(saved).Pages[0]).ExtractText();
            Assert.Contains("EICR-0042", text);
            Assert.Contains("Abc", text);
        }

        [Fact]
        public void StandardFontSwitchedFromACjkFaceMeasuresWithTheNewFace()
        {
            var font = new PdfStandardFont(PdfStandardFontFace.HeiseiMinchoW3, 10);
            // The face is changed after construction; measuring "Hello" must give the Helvetica
            // width from the first test, not CJK metrics.
            font.FontFace = PdfStandardFontFace.Helvetica;
            Assert.Equal(22.78, PdfTextEngine.MeasureString("Hello", font).Width, 6);
        }

        [Fact]
        public void Code128CDataStartingWithFnc1DrawsWithItsCheckSymbol()
        {
            // FNC1 (102) then the pairs 01 and 23: (105 + 102*1 + 1*2 + 23*3) % 103 = 72.
            var barcode = new CheckedCode128CBarcode("\u00f0123");
            // CheckSymbols is read only after DrawBarcode, the same order the one-character Code
            // 128 test uses.
            new PdfFixedDocument().Pages.Add().Graphics.DrawBarcode(barcode, 50, 50);
            // The expected check value 72 is compared as a char, because GetCheckSumSymbols
            // returns char symbols.
            Assert.Equal(new[] { (char)72 }, barcode.CheckSymbols());
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void DefaultShadingBlendsFromBlackToWhite(bool radial)
        {
            var document = new PdfFixedDocument();
            // The shading is default-constructed with no colours or function set, so the saved
            // function shows the defaults.
            document.Pages.Add().Graphics.DrawShading(radial ? new PdfRadialShading() : new PdfAxialShading());

            var resources = (PdfCosDictionary)new PdfFixedDocument(PdfPartsTests.Save(document)).Pages[0].CosDictionary["/Resources"];
            var shadings = (PdfCosDictionary)resources["/Shading"];
            // Single throws unless the page has exactly one shading resource.
            var function = (PdfCosDictionary)((PdfCosDictionary)shadings[shadings.Keys.Single()])["/Function"];
            // Reads the first three numbers of the function's /C0 or /C1 array, one for each RGB
            // component.
            double[] Values(string key) => Enumerable.Range(0, 3).Select(i => ((PdfCosNumber)((PdfCosArray)function[key])[i]).Value).ToArray();
            Assert.Equal(new double[] { 0, 0, 0 }, Values("/C0"));
            Assert.Equal(new double[] { 1, 1, 1 }, Values("/C1"));
        }

        [Fact]
        public void ExponentialFunctionMadeFromItsColoursBlendsBetweenThem()
        {
            // With C0 = 0, C1 = 1 and exponent 1, each output is C0 + x^1 * (C1 - C0). At x = 0.25
            // each channel is 0 + 0.25 * 1 = 0.25.
            var function = new PdfExponentialFunction(new double[] { 0, 0, 0 }, new double[] { 1, 1, 1 }, 1);
            Assert.Equal(new[] { 0.25, 0.25, 0.25 }, function.Calculate(new[] { 0.25 }));
        }

        [Fact]
        public void DeviceNColourWithAttributesFillsAndSavesItsAttributes()
        {
            var colorSpace = new PdfDeviceNColorSpace();
            colorSpace.ColorantNames.Add("/Cyan");
            // Setting Attributes is what should give the saved colour space its fifth array entry.
            colorSpace.Attributes = new PdfDeviceNAttributes();
            var document = new PdfFixedDocument();
            var colour = new PdfDeviceNColor(colorSpace) { ColorComponents = new[] { 0.5 } };
            document.Pages.Add().Graphics.DrawRectangle(new PdfBrush(colour), 20, 20, 100, 50);

            var resources = (PdfCosDictionary)new PdfFixedDocument(PdfPartsTests.Save(document)).Pages[0].CosDictionary["/Resources"];
            var colorSpaces = (PdfCosDictionary)resources["/ColorSpace"];
            var deviceN = (PdfCosArray)colorSpaces[colorSpaces.Keys.Single()];
            // A PDF DeviceN array holds /DeviceN, the colorant names, the alternate space and the
            // tint transform, with an attributes dictionary as the optional fifth entry.
            Assert.Equal(5, deviceN.Length);
            Assert.IsAssignableFrom<PdfCosDictionary>(deviceN[4]);
        }

        [Fact]
        public void DeviceNColourConvertsThroughTheAlternateSpaceSetLast()
        {
            var colorSpace = new PdfDeviceNColorSpace();
            colorSpace.ColorantNames.Add("/Black");
            var rgb = new byte[3];
            // This first conversion uses the default alternate space, and its output is
            // overwritten by the next call.
            colorSpace.ConvertToRgb(new[] { 0.5 }, 0, rgb, 0);

            // The default tint transform {dup dup dup} gives 0.5 for each output; gray reads the first.
            colorSpace.AlternateColorSpace = new PdfGrayColorSpace();
            // After the alternate space is changed, conversion must go through the new gray space
            // rather than the one in use before.
            colorSpace.ConvertToRgb(new[] { 0.5 }, 0, rgb, 0);
            var gray = new byte[3];
            new PdfGrayColorSpace().ConvertToRgb(new[] { 0.5 }, 0, gray, 0);
            Assert.Equal(gray, rgb);
        }

        [Fact]
        public void DeviceNColourStoredAtAnOffsetInALargerBufferConvertsTheTintFoundThere()
        {
            var colorSpace = new PdfDeviceNColorSpace();
            colorSpace.ColorantNames.Add("/Black");
            colorSpace.AlternateColorSpace = new PdfGrayColorSpace();
            var rgb = new byte[3];
            // The tint is read at offset 1, so 0.2 is converted and 0.9 is ignored.
            colorSpace.ConvertToRgb(new[] { 0.9, 0.2 }, 1, rgb, 0);

            var gray = new byte[3];
            // The reference is plain gray 0.2, which is the output the one-colorant default
            // transform should give.
            new PdfGrayColorSpace().ConvertToRgb(new[] { 0.2 }, 0, gray, 0);
            Assert.Equal(gray, rgb);
        }

        [Fact]
        public void SvgGradientsLinkedToOneTemplateKeepTheirOwnGeometryAndStops()
        {
            // a draws top to bottom on the left box, b left to right in its own green to white on the right box.
            const string svg = "<svg xmlns=\"http://www.w3.org/2000/svg\" xmlns:xlink=\"http://www.w3.org/1999/xlink\" width=\"300\" height=\"50\"><defs>" +
                "<linearGradient id=\"t\"><stop offset=\"0\" stop-color=\"#ff0000\"/><stop offset=\"1\" stop-color=\"#0000ff\"/></linearGradient>" +
                "<linearGradient id=\"a\" xlink:href=\"#t\" x2=\"0\"/>" +
                "<linearGradient id=\"b\" xlink:href=\"#t\" y2=\"0\"><stop offset=\"0\" stop-color=\"#00ff00\"/><stop offset=\"1\" stop-color=\"#ffffff\"/></linearGradient>" +
                "</defs><rect x=\"0\" y=\"0\" width=\"100\" height=\"50\" fill=\"url(#a)\"/><rect x=\"200\" y=\"0\" width=\"100\" height=\"50\" fill=\"url(#b)\"/></svg>";
            // The SVG text is turned into UTF-8 bytes and parsed from a memory stream, then drawn
            // as a form 300 x 50 points in size.
            var drawing = new PdfSvgDrawing(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(svg)));
            var document = new PdfFixedDocument();
            document.Pages.Add().Graphics.DrawFormXObject(drawing, 0, 0, 300, 50);

            // Each axial shading in the page's resources and the forms under them, by its coordinates.
            var shadings = new Dictionary<string, PdfCosDictionary>();
            // Walking can reach the same dictionary more than once, so seen stops repeat visits
            // and keeps recursion from looping on cycles.
            var seen = new HashSet<PdfCosDictionary>();
            void Walk(PdfCosDictionary dictionary)
            {
                if (!seen.Add(dictionary))
                    return;
                // Any dictionary with /Coords is treated as a shading; its key is its first four
                // coordinates joined by spaces.
                if (dictionary["/Coords"] is PdfCosArray coords)
                    shadings[string.Join(" ", Enumerable.Range(0, 4).Select(i => ((PdfCosNumber)coords[i]).Value))] = dictionary;
                foreach (string key in dictionary.Keys)
                    if (dictionary[key] is PdfCosDictionary inner)
                        Walk(inner);
            }
            Walk((PdfCosDictionary)new PdfFixedDocument(PdfPartsTests.Save(document)).Pages[0].CosDictionary["/Resources"]);

            // The keys are sorted before comparing. "200 0 300 0" runs left to right across the
            // right box; "0 0 0 50" runs top to bottom on the left box.
            Assert.Equal(new[] { "0 0 0 50", "200 0 300 0" }, shadings.Keys.Order());
            var function = (PdfCosDictionary)shadings["200 0 300 0"]["/Function"];
            // Gradient b's function must start at its own green (0, 1, 0), not at the red of the
            // template it links to.
            Assert.Equal(new double[] { 0, 1, 0 }, Enumerable.Range(0, 3).Select(i => ((PdfCosNumber)((PdfCosArray)function["/C0"])[i]).Value));
        }

        [Fact]
        public void EanSupplementWithEmbeddedTextKeepsItsPlaceBesideTheBarsWhateverTheQuietZones()
        {
            // Distance from the top of the start guard bar to the top of the last supplement bar.
            double SupplementOffset(int quietZone)
            {
                var barcode = new PdfEan13Barcode("590123412345") { Supplement = "12", BarcodeTextPosition = PdfBarcodeTextPosition.BottomEmbedded };
                // Only the top and bottom quiet zones change between the two calls.
                barcode.QuietZones.Top = barcode.QuietZones.Bottom = quietZone;
                var document = new PdfFixedDocument();
                document.Pages.Add().Graphics.DrawBarcode(barcode, 50, 50);
                // Paths with a zero red component are taken as the dark bars, and each one's first
                // point gives its Y.
                var bars = new PdfContentExtractor(new PdfFixedDocument(PdfPartsTests.Save(document)).Pages[0]).ExtractVisualObjects(false)
                    .OfType<PdfPathVisualObject>().Where(p => p.Brush.Color.ToRgbColor().R == 0)
                    .Select(p => p.PathItems[0].Points[0].Y).ToList();
                // The last dark path minus the first gives the offset from the start guard to the
                // last supplement bar.
                return bars[^1] - bars[0];
            }

            // The supplement must sit at the same offset, to six decimal places, with no quiet
            // zone and with one of 3.
            Assert.Equal(SupplementOffset(0), SupplementOffset(3), 6);
        }

        [Fact]
        public void Code128DataOfOneCharacterDrawsWithItsCheckSymbol()
        {
            // Start A (103) then 'A' (33): (103 + 33*1) % 103 = 33, the value of 'A' itself.
            var barcode = new CheckedCode128Barcode("A");
            new PdfFixedDocument().Pages.Add().Graphics.DrawBarcode(barcode, 50, 50);
            // For the single character 'A' the check value 33 equals the value of 'A' itself, so
            // the expected symbol is 'A'.
            Assert.Equal(new[] { 'A' }, barcode.CheckSymbols());
        }

        /// <summary>
        /// Subclass that makes GetCheckSumSymbols reachable through CheckSymbols, so tests can read
        /// the check symbols after drawing.
        /// </summary>
        private class CheckedCode128Barcode : PdfCode128Barcode
        {
            public CheckedCode128Barcode(string data) : base(data)
            {
            }

            public char[] CheckSymbols() => GetCheckSumSymbols();
        }

        /// <summary>
        /// The same wrapper for the Code 128 C barcode, used by the FNC1 test.
        /// </summary>
        private class CheckedCode128CBarcode : PdfCode128CBarcode
        {
            public CheckedCode128CBarcode(string data) : base(data)
            {
            }

            public char[] CheckSymbols() => GetCheckSumSymbols();
        }

        /// <summary>
        /// Reads the module matrix the barcode last encoded and decodes it with ZXing's QR decoder,
        /// which checks the format and version bits and the Reed-Solomon codewords.
        /// </summary>
        private static string DecodeQr(PdfQrBarcode barcode)
        {
            // Reflection reads the barcode's non-public instance field named qr; if that field or
            // GetMatrix does not exist, the lookup returns null and the call throws.
            object qr = typeof(PdfQrBarcode).GetField("qr", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(barcode);
            // The matrix is a jagged array indexed [row][column], so the loop below reads it as
            // matrix[y][x].
            var matrix = (sbyte[][])qr.GetType().GetMethod("GetMatrix", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(qr, null);
            // BitMatrix with one size argument is square, so its side is taken from the number of
            // rows.
            var bits = new BitMatrix(matrix.Length);
            for (int y = 0; y < matrix.Length; y++)
            {
                for (int x = 0; x < matrix[y].Length; x++)
                {
                    // 0 is a dark module.
                    bits[x, y] = matrix[y][x] == 0;
                }
            }
            // ZXing's decoder is called with no hints, and only the decoded Text is returned.
            return new Decoder().decode(bits, null).Text;
        }
    }
}
