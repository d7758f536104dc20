/*
 * Runs the Mivoza.Pdf calls the certificate builders rely on: build or load a document, change it,
 * save it to memory, load it again and check what survived. WriteOnePageTemplate makes a one-page
 * file that stands in for a certificate template. Some tests write raw PDF bytes by hand, or patch
 * saved bytes through Latin-1 text so that every byte keeps its offset. This reaches files the
 * library's own writer wouldn't produce, such as compressed XMP or a null in an optional-content
 * array. The last test lays out a nested table through the flow layout.
 */
using Mivoza.Pdf;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.FlowDocument;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.OptionalContent;
using Xunit;

namespace BelsaBex.Tests
{
    // The certificate builders' path through Mivoza.Pdf: load a template, add and draw on pages, save plain or
    // with object compression, and load the result again.
    public class PdfLoadSaveTests
    {
        /// <summary>
        /// Rewound so the loading constructor reads from the first byte rather than from the end
        /// the save left it at.
        /// </summary>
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
            // The template has one page, so after one more is added the reloaded file must have 2.
            var document = new PdfFixedDocument(WriteOnePageTemplate());
            Assert.Equal(1, document.Pages.Count);

            PdfPage page = document.Pages.Add();
            page.Graphics.DrawLine(new PdfPen(PdfRgbColor.Black, 1), 20, 20, 200, 20);
            page.Graphics.DrawRectangle(new PdfPen(PdfRgbColor.Black, 0.5), 20, 40, 180, 60);

            var saved = new MemoryStream();
            if (compressObjects)
            {
                // The second argument asks for object compression; only that save should write the
                // "/ObjStm" object streams the assertion looks for.
                document.Save(saved, true);
            }
            else
            {
                document.Save(saved);
            }

            // Latin-1 maps each byte 0 to 255 to one character, so the text search sees the saved
            // bytes unchanged.
            string text = System.Text.Encoding.Latin1.GetString(saved.ToArray());
            Assert.StartsWith("%PDF-", text);
            Assert.Equal(compressObjects, text.Contains("/ObjStm"));

            saved.Position = 0;
            var reloaded = new PdfFixedDocument(saved);
            Assert.Equal(2, reloaded.Pages.Count);
        }

        [Fact]
        public void OutlineItemAddedToALoadedFileStaysChainedAfterAnIncrementalSave()
        {
            var original = new PdfFixedDocument();
            original.Pages.Add();
            original.Outline.Add(new PdfOutlineItem { Title = "Supply" });
            original.Outline.Add(new PdfOutlineItem { Title = "Circuits" });
            var file = new MemoryStream();
            // The reload reads the whole stream from position 0 and expects the three titles in
            // order, so the item added after loading must be linked after "Circuits".
            original.Save(file);

            file.Position = 0;
            // The outline feature is turned on so the loaded document's outline can be added to.
            var document = new PdfFixedDocument(file, new PdfDocumentFeatures { EnableDocumentOutline = true });
            document.Outline.Add(new PdfOutlineItem { Title = "Observations" });
            // Saved back into the stream it was loaded from, the incremental case the test name
            // refers to.
            document.Save(file);

            file.Position = 0;
            var titles = new PdfFixedDocument(file).Outline.Select(item => item.Title);
            Assert.Equal(new[] { "Supply", "Circuits", "Observations" }, titles);
        }

        [Fact]
        public void OutlineItemReplacedAtTheTopLevelPointsToTheOutlinesAsAnAddedOneDoes()
        {
            var document = new PdfFixedDocument();
            document.Outline.Add(new PdfOutlineItem { Title = "Supply" });
            document.Outline.Add(new PdfOutlineItem { Title = "Circuits" });
            var replacement = new PdfOutlineItem { Title = "Observations" };
            // Assert.Same compares the Cos objects by reference, so the replaced item must point
            // at the very same outlines dictionary as the first item.
            document.Outline[1] = replacement;

            Assert.Same(document.Outline[0].CosDictionary["/Parent"], replacement.CosDictionary["/Parent"]);
        }

        [Fact]
        public void PageGroupsOfALoadedFileWhoseGroupArrayHoldsANullAreTheGroupsThePageNames()
        {
            // Optional content properties are set first so the groups begun below have a place in
            // the document.
            var document = new PdfFixedDocument { OptionalContentProperties = new PdfOptionalContentProperties() };
            PdfPage page = document.Pages.Add();
            PdfPage spare = document.Pages.Add();
            spare.Graphics.BeginOptionalContentGroup(new PdfOptionalContentGroup { Name = "Spare" });
            spare.Graphics.EndOptionalContentGroup();
            foreach (string name in new[] { "Lighting", "Power" })
            {
                page.Graphics.BeginOptionalContentGroup(new PdfOptionalContentGroup { Name = name });
                page.Graphics.EndOptionalContentGroup();
            }
            // The regex takes the "/OCGs [" prefix and the first "N 0 R" reference; a 6-character
            // "12 0 R" becomes "null" plus two spaces, and since the shortest reference, "1 0 R",
            // is 5 characters, the padding is never negative.
            string text = System.Text.Encoding.Latin1.GetString(PdfPartsTests.Save(document).ToArray());
            // The first group's entry (Spare) becomes a null of the same length, so the offsets stay right.
            text = System.Text.RegularExpressions.Regex.Replace(text, @"(/OCGs\s*\[\s*)\d+ 0 R", m => m.Groups[1].Value + "null".PadRight(m.Length - m.Groups[1].Length));

            var loaded = new PdfFixedDocument(new MemoryStream(System.Text.Encoding.Latin1.GetBytes(text)));
            // Page 0's own groups must still read as its two names even though the document-level
            // array now begins with a null.
            Assert.Equal(new[] { "Lighting", "Power" }, loaded.Pages[0].OptionalContentGroups.Select(group => group.Name));
        }

        [Fact]
        public void Pdf20VersionOfTheDocumentAndItsExtensionIsSavedAndLoadedAgain()
        {
            var document = new PdfFixedDocument();
            document.Pages.Add();
            // Both the header version and the catalog's version extension are set, and each must
            // read back as 2.0.
            document.PdfVersion = PdfVersion.Version20;
            document.VersionExtension = new PdfVersionExtension { PdfVersion = PdfVersion.Version20 };

            var loaded = new PdfFixedDocument(PdfPartsTests.Save(document));
            Assert.Equal(PdfVersion.Version20, loaded.PdfVersion);
            Assert.Equal(PdfVersion.Version20, loaded.VersionExtension.PdfVersion);
        }

        [Fact]
        public void CompressedXmpMetadataOfALoadedFileStaysReadableAfterSave()
        {
            var packed = new MemoryStream();
            // ZLibStream writes the zlib header and deflate data that FlateDecode reads; leaveOpen
            // keeps packed usable after disposing the compressor, which is what writes its final
            // block.
            using (var zlib = new System.IO.Compression.ZLibStream(packed, System.IO.Compression.CompressionLevel.Optimal, true))
            {
                zlib.Write(System.Text.Encoding.UTF8.GetBytes("<x:xmpmeta xmlns:x=\"adobe:ns:meta/\"><rdf:RDF xmlns:rdf=\"http://www.w3.org/1999/02/22-rdf-syntax-ns#\"/></x:xmpmeta>"));
            }
            var pdf = new MemoryStream();
            var offsets = new List<long>();
            void Write(string text) => pdf.Write(System.Text.Encoding.Latin1.GetBytes(text));
            // Four objects follow: catalog, page tree, page and the compressed XMP stream that the
            // catalog points to as its Metadata.
            Write("%PDF-1.4\n");
            string[] objects =
            {
                "<</Type/Catalog/Pages 2 0 R/Metadata 4 0 R>>",
                "<</Type/Pages/Kids[3 0 R]/Count 1>>",
                "<</Type/Page/Parent 2 0 R/MediaBox[0 0 100 100]>>",
                "<</Type/Metadata/Subtype/XML/Filter/FlateDecode/Length " + packed.Length + ">>stream\n",
            };
            for (int i = 0; i < objects.Length; i++)
            {
                // Each offset is taken before "N 0 obj" is written, because that is the byte
                // position the cross-reference table must hold.
                offsets.Add(pdf.Position);
                Write((i + 1) + " 0 obj\n" + objects[i]);
                // The fourth object is the metadata stream; its raw compressed bytes go between
                // "stream\n" and "\nendstream", and its Length is packed.Length.
                if (i == 3)
                {
                    pdf.Write(packed.ToArray());
                    Write("\nendstream");
                }
                Write("\nendobj\n");
            }
            long xref = pdf.Position;
            // "0 5" covers the free entry 0 plus the four objects; each entry is a 10-digit
            // offset, a 5-digit generation and "n", ending in a space and a newline.
            Write("xref\n0 5\n0000000000 65535 f \n" + string.Concat(offsets.Select(o => o.ToString("D10") + " 00000 n \n")));
            Write("trailer\n<</Size 5/Root 1 0 R>>\nstartxref\n" + xref + "\n%%EOF\n");
            pdf.Position = 0;

            var document = new PdfFixedDocument(pdf);
            // The new title must show up in the XMP after reloading, so the save has to read the
            // compressed packet and write the title into it.
            document.DocumentInformation = new PdfDocumentInformation { Title = "EICR 1042" };
            var saved = new MemoryStream();
            document.Save(saved);
            saved.Position = 0;

            Assert.Contains("EICR 1042", new PdfFixedDocument(saved).XmpMetadata.Metadata);
        }

        [Fact]
        public void XmpMetadataThatCannotBeRewrittenIsKeptWhole()
        {
            // The packet carries a foreign element that must survive a save which also sets a
            // title.
            const string packet = "<x:xmpmeta xmlns:x=\"adobe:ns:meta/\"><rdf:RDF xmlns:rdf=\"http://www.w3.org/1999/02/22-rdf-syntax-ns#\"><Job xmlns=\"urn:job\">DB1 schedule</Job></rdf:RDF></x:xmpmeta>";
            var document = new PdfFixedDocument();
            document.Pages.Add();
            document.XmpMetadata = new PdfXmpMetadata { Metadata = packet };
            document.DocumentInformation = new PdfDocumentInformation { Title = "EICR 1042" };

            Assert.Contains("DB1 schedule", new PdfFixedDocument(PdfPartsTests.Save(document)).XmpMetadata.Metadata);
        }

        [Fact]
        public void TableSplitInsideACellRepeatsItsHeaderOnTheNextPage()
        {
            // An inner two-column table with a header and 80 rows sits inside one composite cell
            // of a one-column outer table; page index 1, the second page, must repeat the header
            // text.
            var inner = new PdfFlowTableContent(2);
            inner.HeaderRows.Add(new PdfFlowTableRow("Circuit", "Zs"));
            for (int i = 1; i <= 80; i++)
            {
                inner.Rows.Add(new PdfFlowTableRow("C" + i, "0.35"));
            }
            var cell = new PdfFlowTableCompositeCell();
            cell.Content.Add(inner);
            var outer = new PdfFlowTableContent(1);
            var row = new PdfFlowTableRow();
            row.Cells.Add(cell);
            outer.Rows.Add(row);
            var flow = new PdfFlowDocument();
            flow.AddContent(outer);

            PdfFixedDocument document = flow.GetFixedDocument();
            Assert.True(document.Pages.Count > 1);
            Assert.Contains("Circuit", new PdfContentExtractor(document.Pages[1]).ExtractText());
        }
    }
}
