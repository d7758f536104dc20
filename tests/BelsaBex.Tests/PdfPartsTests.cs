/*
 * Checks parts of Mivoza.Pdf beyond the certificate path, each by a round trip or by looking
 * straight at the Cos objects and content streams. The shared Save helper writes a document, plain
 * or through a security handler, to a rewound MemoryStream; PdfLoadSaveTests calls it too.
 * OnePageWithText gives a page with one line of text for the encryption tests, and IconOnlyButton
 * gives a push button drawing only an icon. The colour conversion tests build a page by hand with
 * TwoPixelImage and ConvertedPage and read the result back with Samples, so that converted images
 * can be compared sample by sample. The PDF/A and fax tests write whole files byte by byte.
 */
using Mivoza.Pdf;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Exceptions;
using Mivoza.Pdf.Core.Security;
using Mivoza.Pdf.FlowDocument;
using Mivoza.Pdf.Forms;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Portfolios;
using Mivoza.Pdf.Redaction;
using Mivoza.Pdf.Standards;
using Mivoza.Pdf.Transforms;
using Xunit;

namespace BelsaBex.Tests
{
    // One fault-prone rule of each part of Mivoza.Pdf beside the certificate path: encryption, forms,
    // annotations and actions, flow layout, Bates numbers, redaction, portfolios, PDF/A, filters and
    // colour conversion.
    public class PdfPartsTests
    {
        /// <summary>
        /// One 12-point standard font shared by every test that draws text.
        /// </summary>
        private static readonly PdfStandardFont Helvetica = new PdfStandardFont(PdfStandardFontFace.Helvetica, 12);

        /// <summary>
        /// A null handler saves without encryption; the stream is rewound so it can be loaded at
        /// once.
        /// </summary>
        internal static MemoryStream Save(PdfDocument document, PdfSecurityHandler handler = null)
        {
            var stream = new MemoryStream();
            document.Save(stream, handler);
            stream.Position = 0;
            return stream;
        }

        private static PdfFixedDocument OnePageWithText(string text)
        {
            var document = new PdfFixedDocument();
            // The text is drawn at 50, 50 on a new page.
            document.Pages.Add().Graphics.DrawString(text, Helvetica, new PdfBrush(PdfRgbColor.Black), 50, 50);
            return document;
        }

        [Theory]
        [InlineData("rc4", 128)]
        [InlineData("aes", 128)]
        [InlineData("aes", 256)]
        public void EncryptedSaveOpensWithItsPasswordsOnly(string algorithm, int keySize)
        {
            // Any algorithm other than "rc4" picks AES; KeySize is set afterwards, giving RC4 128,
            // AES 128 and AES 256.
            PdfStandardSecurityHandler handler = algorithm == "rc4" ? new PdfRc4SecurityHandler() : new PdfAesSecurityHandler();
            handler.KeySize = keySize;
            handler.UserPassword = "user";
            handler.OwnerPassword = "owner";
            byte[] saved = Save(OnePageWithText("Hello encrypted"), handler).ToArray();

            Assert.Contains("/Encrypt", System.Text.Encoding.Latin1.GetString(saved));
            // A wrong password must throw PdfInvalidPasswordException, while both the user and the
            // owner password must open the file with its text readable.
            Assert.Throws<PdfInvalidPasswordException>(() => new PdfFixedDocument(new MemoryStream(saved), "wrong"));
            foreach (string password in new[] { "user", "owner" })
            {
                var reloaded = new PdfFixedDocument(new MemoryStream(saved), password);
                Assert.Contains("Hello encrypted", new PdfContentExtractor(reloaded.Pages[0]).ExtractText());
            }
        }

        [Fact]
        public void PlainSaveAfterAnEncryptedOneOpensWithoutAPassword()
        {
            PdfFixedDocument document = OnePageWithText("Hello plain");
            // The encrypted save is discarded; the next save without a handler must not keep the
            // earlier encryption.
            Save(document, new PdfAesSecurityHandler { UserPassword = "user", OwnerPassword = "owner" });

            var reloaded = new PdfFixedDocument(Save(document));
            Assert.Contains("Hello plain", new PdfContentExtractor(reloaded.Pages[0]).ExtractText());
        }

        [Fact]
        public void Aes256PasswordMayEndInADigit()
        {
            // The user password ends in a digit and must open the file it encrypted.
            var handler = new PdfAesSecurityHandler { KeySize = 256, UserPassword = "Secret1", OwnerPassword = "owner" };
            byte[] saved = Save(OnePageWithText("Hello encrypted"), handler).ToArray();

            Assert.Equal(1, new PdfFixedDocument(new MemoryStream(saved), "Secret1").Pages.Count);
        }

        [Fact]
        public void OperatorsOfASingleContentStreamAreExtracted()
        {
            PdfPage page = new PdfFixedDocument().Pages.Add();
            // /Contents is set to one stream rather than an array; "m", "l" and "S" are the three
            // operators expected.
            page.CosDictionary["/Contents"] = new Mivoza.Pdf.Core.Cos.PdfCosStream { Stream = System.Text.Encoding.ASCII.GetBytes("20 20 m 200 20 l S") };

            Assert.Equal(3, new PdfContentExtractor(page).ExtractContentStreamOperators().Count);
        }

        [Fact]
        public void TextBoxFlagsAndValueRoundTripThroughSaveAndLoad()
        {
            var document = new PdfFixedDocument();
            var field = new PdfTextBoxField("notes");
            document.Pages.Add().Fields.Add(field);
            // Widgets[0] is read right after the field is added to a page, so adding the field
            // gives it its first widget.
            field.Widgets[0].VisualRectangle = new PdfVisualRectangle(50, 50, 200, 40);
            field.Multiline = true;
            field.Password = false;
            field.ReadOnly = true;
            field.Text = "circuit 3 retested";

            var reloaded = new PdfFixedDocument(Save(document));
            var loaded = Assert.IsType<PdfTextBoxField>(reloaded.Form.Fields["notes"]);
            Assert.True(loaded.Multiline);
            Assert.False(loaded.Password);
            Assert.True(loaded.ReadOnly);
            Assert.Equal("circuit 3 retested", loaded.Text);
        }

        [Fact]
        public void WidgetsClearedFromAFieldCanJoinAnotherField()
        {
            var document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            var first = new PdfTextBoxField("first");
            var second = new PdfTextBoxField("second");
            page.Fields.Add(first);
            page.Fields.Add(second);
            PdfFieldWidget widget = first.Widgets[0];
            // Clearing first takes the widget out of the first field before it joins the second,
            // which then holds its own widget plus the moved one, 2 in all.
            first.Widgets.Clear();
            second.Widgets.Add(widget);

            var reloaded = new PdfFixedDocument(Save(document));
            Assert.Empty(reloaded.Form.Fields["first"].Widgets);
            Assert.Equal(2, reloaded.Form.Fields["second"].Widgets.Count);
        }

        [Fact]
        public void LinkAnnotationKeepsItsActionAndHighlightStyle()
        {
            var document = new PdfFixedDocument();
            var link = new PdfLinkAnnotation();
            // The annotation is added to the page before its properties are set; only the action
            // is given, so no destination should come back.
            document.Pages.Add().Annotations.Add(link);
            link.VisualRectangle = new PdfVisualRectangle(10, 10, 100, 20);
            link.Action = new PdfUriAction("https://example.com/certificate");
            link.HighlightStyle = PdfLinkAnnotationHighlightStyle.Push;

            var loaded = Assert.IsType<PdfLinkAnnotation>(new PdfFixedDocument(Save(document)).Pages[0].Annotations[0]);
            Assert.Equal("https://example.com/certificate", Assert.IsType<PdfUriAction>(loaded.Action).URI);
            Assert.Equal(PdfLinkAnnotationHighlightStyle.Push, loaded.HighlightStyle);
            Assert.Null(loaded.Destination);
        }

        [Fact]
        public void NewThreeDBackgroundIsSavedAsWhite()
        {
            var document = new PdfFixedDocument();
            var annotation = new Pdf3DAnnotation();
            document.Pages.Add().Annotations.Add(annotation);
            annotation.Stream = new Pdf3DStream { Content = new byte[] { 0 } };
            // The background is created with no colour given, and it must read back as white.
            annotation.Stream.Views.Add(new Pdf3DView { Background = new Pdf3DBackground() });

            var loaded = Assert.IsType<Pdf3DAnnotation>(new PdfFixedDocument(Save(document)).Pages[0].Annotations[0]);
            Assert.Equal(PdfRgbColor.White, loaded.Stream.Views[0].Background.Color);
        }

        [Fact]
        public void RichMediaFlashFileNamedAfterItsPayloadIsTheKeyOfItsAsset()
        {
            var document = new PdfFixedDocument();
            var annotation = new PdfRichMediaAnnotation();
            document.Pages.Add().Annotations.Add(annotation);
            annotation.FlashPayload = new byte[] { 0x46, 0x57, 0x53 };
            // The asset name stored under the rich media content must equal the file name given
            // here.
            annotation.FlashFile = "board.swf";

            var loaded = Assert.IsType<PdfRichMediaAnnotation>(new PdfFixedDocument(Save(document)).Pages[0].Annotations[0]);
            Assert.Equal("board.swf", loaded.FlashFile);
            Assert.Equal("board.swf", Assert.Single(loaded.RichMediaContent.Assets).AssetName);
        }

        [Fact]
        public void FlowTextThatDoesNotFitGoesOnToANewPage()
        {
            var flow = new PdfFlowDocument();
            // One sentence repeated 12 times makes a paragraph, and 60 paragraphs come before
            // "LAST LINE", enough to spill past the first page, which the first assertion checks.
            string paragraph = string.Join(" ", Enumerable.Repeat("Earth fault loop impedance measured.", 12));
            flow.AddContent(new PdfFlowTextContent(string.Join("\n", Enumerable.Repeat(paragraph, 60)) + "\nLAST LINE"));
            PdfFixedDocument document = flow.GetFixedDocument();

            Assert.True(document.Pages.Count > 1);
            Assert.DoesNotContain("LAST LINE", new PdfContentExtractor(document.Pages[0]).ExtractText());
            Assert.Contains("LAST LINE", new PdfContentExtractor(document.Pages[document.Pages.Count - 1]).ExtractText());
        }

        [Fact]
        public void TableWithAHeaderAndNoRowsTakesOnePage()
        {
            var flow = new PdfFlowDocument();
            int pages = 0;
            // The handler fails the test once a third page is created, so a layout that keeps
            // asking for pages stops at once instead of running on.
            flow.PageCreated += (sender, e) => Assert.True(++pages < 3, "the empty table keeps asking for new pages");
            var table = new PdfFlowTableContent(2);
            table.HeaderRows.Add(new PdfFlowTableRow("Circuit", "Zs"));
            flow.AddContent(table);

            PdfFixedDocument document = flow.GetFixedDocument();
            Assert.Equal(1, document.Pages.Count);
            Assert.Contains("Circuit", new PdfContentExtractor(document.Pages[0]).ExtractText());
        }

        [Fact]
        public void NumberedHeadingUnderAnUnnumberedOneStartsAtOnePointOne()
        {
            var flow = new PdfFlowDocument();
            // The level-1 heading has no number; the numbered level-2 heading under it must still
            // start at "1.1".
            flow.AddContent(new PdfFlowHeadingContent("Schedule of circuits", 1));
            flow.AddContent(new PdfFlowHeadingContent("Board DB1", 2) { AutoNumber = true });

            Assert.Contains("1.1 Board DB1", new PdfContentExtractor(flow.GetFixedDocument().Pages[0]).ExtractText());
        }

        [Fact]
        public void BatesNumbersCountUpPerPageAndCanBeRemoved()
        {
            var document = new PdfFixedDocument();
            document.Pages.Add();
            document.Pages.Add();
            // StartNumber 7 padded to 4 digits gives "EICR-0007" on the first page and "EICR-0008"
            // on the second.
            var provider = new PdfBatesNumberProvider { Prefix = "EICR-", StartNumber = 7, NumberOfDigits = 4 };
            PdfBatesNumber.WriteBatesNumber(document, provider, new PdfBatesNumberAppearance());

            var reloaded = new PdfFixedDocument(Save(document));
            Assert.Equal("EICR-0007", PdfBatesNumber.ReadBatesNumber(reloaded.Pages[0]));
            Assert.Equal("EICR-0008", PdfBatesNumber.ReadBatesNumber(reloaded.Pages[1]));

            PdfBatesNumber.RemoveBatesNumber(reloaded.Pages[1]);
            // After removal the page reads back as an empty string.
            Assert.Equal("", PdfBatesNumber.ReadBatesNumber(reloaded.Pages[1]));
        }

        [Fact]
        public void BatesNumberAfterStreamsSharingAMarkedSequenceIsRemoved()
        {
            var document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            // The Bates number is written first, and the page's /Contents is then read as an
            // array.
            PdfBatesNumber.WriteBatesNumber(document, new PdfBatesNumberProvider(), new PdfBatesNumberAppearance());
            // Two streams ahead of the page's own open and close one marked-content sequence.
            var contents = (Mivoza.Pdf.Core.Cos.PdfCosArray)page.CosDictionary["/Contents"];
            contents.Insert(0, new Mivoza.Pdf.Core.Cos.PdfCosStream { Stream = System.Text.Encoding.ASCII.GetBytes("EMC") });
            // Inserting at 0 twice reverses the order, so the BDC stream ends up first and the EMC
            // stream second.
            contents.Insert(0, new Mivoza.Pdf.Core.Cos.PdfCosStream { Stream = System.Text.Encoding.ASCII.GetBytes("/Span <</MCID 0>> BDC ") });

            PdfBatesNumber.RemoveBatesNumber(page);
            Assert.Equal("", PdfBatesNumber.ReadBatesNumber(page));
        }

        [Fact]
        public void BatesNumberRemovalKeepsTheOperatorsOfJoinedStreams()
        {
            PdfPage page = new PdfFixedDocument().Pages.Add();
            var contents = (Mivoza.Pdf.Core.Cos.PdfCosArray)page.CosDictionary["/Contents"];
            contents.Insert(0, new Mivoza.Pdf.Core.Cos.PdfCosStream { Stream = System.Text.Encoding.ASCII.GetBytes("100 100 l S EMC") });
            // A marked sequence and a path are split across these two streams; the count is taken
            // before removal and must not change on a page with no Bates number.
            contents.Insert(0, new Mivoza.Pdf.Core.Cos.PdfCosStream { Stream = System.Text.Encoding.ASCII.GetBytes("/Span <</MCID 0>> BDC 0 0 m") });
            int operators = new PdfContentExtractor(page).ExtractContentStreamOperators().Count;

            PdfBatesNumber.RemoveBatesNumber(page);
            Assert.Equal(operators, new PdfContentExtractor(page).ExtractContentStreamOperators().Count);
        }

        [Fact]
        public void BatesNumberRemovalKeepsAHexEncodedStreamReadable()
        {
            PdfPage page = new PdfFixedDocument().Pages.Add();
            // The operators are hex-encoded, followed by ">", the end-of-data marker of
            // ASCIIHexDecode; removal must still leave them decodable, with the same count.
            var stream = new Mivoza.Pdf.Core.Cos.PdfCosStream { Stream = System.Text.Encoding.ASCII.GetBytes(Convert.ToHexString(System.Text.Encoding.ASCII.GetBytes("0 0 m 100 100 l S")) + ">") };
            stream["/Filter"] = new Mivoza.Pdf.Core.Cos.PdfCosName("/ASCIIHexDecode");
            ((Mivoza.Pdf.Core.Cos.PdfCosArray)page.CosDictionary["/Contents"]).Insert(0, stream);
            int operators = new PdfContentExtractor(page).ExtractContentStreamOperators().Count;

            PdfBatesNumber.RemoveBatesNumber(page);
            Assert.Equal(operators, new PdfContentExtractor(page).ExtractContentStreamOperators().Count);
        }

        [Fact]
        public void RedactionRemovesOnlyTheTextInsideTheArea()
        {
            var document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            // KEEP is drawn at y 50 and SECRET at y 300.
            page.Graphics.DrawString("KEEP", Helvetica, new PdfBrush(PdfRgbColor.Black), 50, 50);
            page.Graphics.DrawString("SECRET", Helvetica, new PdfBrush(PdfRgbColor.Black), 50, 300);
            // The page graphics are closed before the redactor reads the content.
            page.Graphics.CompressAndClose();

            var redactor = new PdfContentRedactor(page);
            redactor.BeginRedaction();
            // The area starts at 280 and is 40 high, so it covers SECRET at 300 but not KEEP at
            // 50.
            redactor.RedactArea(new PdfVisualRectangle(40, 280, 200, 40));
            redactor.ApplyRedaction();

            string text = new PdfContentExtractor(new PdfFixedDocument(Save(document)).Pages[0]).ExtractText();
            Assert.Contains("KEEP", text);
            Assert.DoesNotContain("SECRET", text);
        }

        [Fact]
        public void RedactionOfALoadedPageRemovesTextDrawnAfterLoading()
        {
            PdfFixedDocument saved = OnePageWithText("KEEP");
            // SECRET is saved into the file, and ADDED at 290 is drawn only after loading; both
            // lie in the redacted area, so both layers of content must lose their text.
            saved.Pages[0].Graphics.DrawString("SECRET", Helvetica, new PdfBrush(PdfRgbColor.Black), 50, 300);
            var document = new PdfFixedDocument(Save(saved));
            PdfPage page = document.Pages[0];
            page.Graphics.DrawString("ADDED", Helvetica, new PdfBrush(PdfRgbColor.Black), 50, 290);
            page.Graphics.CompressAndClose();

            new PdfContentRedactor(page).RedactArea(new PdfVisualRectangle(40, 280, 200, 40));

            string text = new PdfContentExtractor(new PdfFixedDocument(Save(document)).Pages[0]).ExtractText();
            Assert.Contains("KEEP", text);
            Assert.DoesNotContain("SECRET", text);
            Assert.DoesNotContain("ADDED", text);
        }

        [Fact]
        public void PortfolioItemKeepsItsFileNameAndPayload()
        {
            var portfolio = new PdfPortfolio();
            var item = new PdfPortfolioItem();
            item.FileName = "board1.csv";
            item.Payload = System.Text.Encoding.ASCII.GetBytes("C1,32A,0.35");
            portfolio.Items.Add(item);

            // The portfolio is reloaded from the saved bytes, and the item's name and payload must
            // come back exactly.
            var reloaded = new PdfPortfolio(Save(portfolio));
            Assert.Single(reloaded.Items);
            Assert.Equal("board1.csv", reloaded.Items[0].FileName);
            Assert.Equal("C1,32A,0.35", System.Text.Encoding.ASCII.GetString(reloaded.Items[0].Payload));
        }
        [Fact]
        public void XfdfImportFindsAFieldByItsNestedName()
        {
            var document = new PdfFixedDocument();
            var street = new PdfTextBoxField("address.street");
            document.Pages.Add().Fields.Add(street);
            // The XFDF nests "street" inside "address", and the import must join these to reach
            // the field named "address.street".
            string xfdf = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><xfdf xmlns=\"http://ns.adobe.com/xfdf/\"><fields>" +
                "<field name=\"address\"><field name=\"street\"><value>1 High St</value></field></field></fields></xfdf>";

            document.Form.ImportData(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(xfdf)), PdfFormDataFormat.XFDF);

            Assert.Equal("1 High St", street.Text);
        }

        [Theory]
        [InlineData(PdfFormDataFormat.FDF)]
        [InlineData(PdfFormDataFormat.XFDF)]
        [InlineData(PdfFormDataFormat.XML)]
        public void ExportedFieldValueImportsIntoAFreshCopyOfTheForm(PdfFormDataFormat format)
        {
            var blank = new PdfFixedDocument();
            blank.Pages.Add().Fields.Add(new PdfTextBoxField("engineer"));
            // The blank form is kept as bytes so the filled copy and the fresh copy both start
            // from the same file.
            byte[] form = Save(blank).ToArray();
            var filled = new PdfFixedDocument(new MemoryStream(form));
            ((PdfTextBoxField)filled.Form.Fields["engineer"]).Text = "Sam Spark";
            var data = new MemoryStream();
            // "eicr.pdf" is passed as the file name for the export; the data is then rewound for
            // the import.
            filled.Form.ExportData(data, format, "eicr.pdf");
            data.Position = 0;

            var fresh = new PdfFixedDocument(new MemoryStream(form));
            fresh.Form.ImportData(data, format);
            Assert.Equal("Sam Spark", ((PdfTextBoxField)fresh.Form.Fields["engineer"]).Text);
        }

        /// <summary>
        /// A name with a space, or one that starts with a digit, is not a valid XML element name,
        /// yet the XML export must import back into the same field.
        /// </summary>
        [Theory]
        [InlineData("engineer name")]
        [InlineData("2nd engineer")]
        public void XmlExportOfAFieldNameThatIsNoXmlNameImportsBack(string name)
        {
            var document = new PdfFixedDocument();
            var field = new PdfTextBoxField(name);
            document.Pages.Add().Fields.Add(field);
            field.Text = "Sam Spark";
            var data = new MemoryStream();
            document.Form.ExportData(data, PdfFormDataFormat.XML, "eicr.pdf");
            data.Position = 0;

            // The value is cleared first, so only the import can bring it back.
            field.Text = "";
            document.Form.ImportData(data, PdfFormDataFormat.XML);
            Assert.Equal("Sam Spark", field.Text);
        }

        [Fact]
        public void LoadedFormListsTheCalculatedFieldsOfItsCalculationOrder()
        {
            var document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            page.Fields.Add(new PdfTextBoxField("r1"));
            page.Fields.Add(new PdfTextBoxField("total"));
            // The calculation order lists only "total"; after reloading, the entry must be the
            // same object as the form's "total" field.
            document.Form.CalculatedFields.Add(document.Form.Fields["total"]);

            var loaded = new PdfFixedDocument(Save(document)).Form;
            Assert.Same(loaded.Fields["total"], Assert.Single(loaded.CalculatedFields));
        }

        [Fact]
        public void EditableComboBoxKeepsATypedValueAfterAListedOne()
        {
            var field = new PdfComboBoxField("earthing") { Editable = true };
            new PdfFixedDocument().Pages.Add().Fields.Add(field);
            field.Items.Add(new PdfListItem("TN-S", "TN-S"));
            field.Value = "TN-S";
            // The second value is not among the items, yet an editable combo box must keep it.
            field.Value = "TN-C-S (PME)";

            Assert.Equal("TN-C-S (PME)", field.Value);
        }

        [Theory]
        [InlineData("/Ff 0", false)]
        [InlineData("/ClrFf 2", false)]
        [InlineData("/SetFf 2", true)]
        public void FdfFieldFlagsChangeOnlyTheBitsTheyName(string flags, bool on)
        {
            var document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            // Each field starts with its flags set to the case's value.
            var notes = new PdfTextBoxField("notes") { Multiline = on, ReadOnly = on };
            var supply = new PdfComboBoxField("supply") { Editable = on };
            var circuits = new PdfListBoxField("circuits") { Sort = on };
            var result = new PdfRadioButtonField("result") { NoToggleToOff = on };
            string fdf = "";
            foreach (PdfField field in new PdfField[] { notes, supply, circuits, result })
            {
                page.Fields.Add(field);
                // Each field gets an FDF entry naming it with the case's flag change, for example
                // "<</T(notes)/SetFf 2>>".
                fdf += "<</T(" + field.Name + ")" + flags + ">>";
            }
            // A minimal FDF: one object holding the field list and a trailer pointing at it, with
            // no cross-reference table.
            fdf = "%FDF-1.2\n1 0 obj\n<</FDF<</Fields[" + fdf + "]>>>>\nendobj\ntrailer\n<</Root 1 0 R>>\n";
            document.Form.ImportData(new MemoryStream(System.Text.Encoding.Latin1.GetBytes(fdf)), PdfFormDataFormat.FDF);

            // In the PDF field flags value 2 is the Required bit, so none of the seven properties
            // checked here is named by it and each must keep its starting state; Comb and Export
            // were never set and stay false and true.
            Assert.Equal(new[] { on, on, false, true, on, on, on },
                new[] { notes.Multiline, notes.ReadOnly, notes.Comb, notes.Export, supply.Editable, circuits.Sort, result.NoToggleToOff });
        }

        [Fact]
        public void PushButtonWithoutACaptionDrawsItsIcon()
        {
            var widget = IconOnlyButton(new PdfFixedDocument());

            // With "as", a /Resources entry that isn't a dictionary gives null, and the assertion
            // fails instead of throwing.
            var resources = widget.NormalAppearance.ContentStreamContainer["/Resources"] as Mivoza.Pdf.Core.Cos.PdfCosDictionary;
            Assert.NotNull(resources?["/XObject"]);
        }

        [Fact]
        public void IconOnlyPushButtonWithACaptionEndsEachTextObject()
        {
            var widget = IconOnlyButton(new PdfFixedDocument());
            widget.Font = Helvetica;
            widget.Caption = "Sign";

            var appearance = (Mivoza.Pdf.Core.Cos.PdfCosStream)widget.NormalAppearance.ContentStreamContainer;
            string content = new StreamReader(appearance.DecodedStream).ReadToEnd();
            // Whole-word counts of BT and ET in the decoded appearance stream must match, so every
            // text object begun is also ended.
            Assert.Equal(System.Text.RegularExpressions.Regex.Matches(content, @"\bBT\b").Count, System.Text.RegularExpressions.Regex.Matches(content, @"\bET\b").Count);
        }

        [Fact]
        public void LoadedPushButtonKeepsItsIconWhenItsCaptionChanges()
        {
            var document = new PdfFixedDocument();
            IconOnlyButton(document);

            // The reloaded widget is cast back to a push button widget; setting its caption
            // redraws the appearance, which must still refer to the icon.
            var loaded = (PdfPushButtonWidget)new PdfFixedDocument(Save(document)).Form.Fields["sign"].Widgets[0];
            loaded.Caption = "Sign";

            var resources = loaded.NormalAppearance.ContentStreamContainer["/Resources"] as Mivoza.Pdf.Core.Cos.PdfCosDictionary;
            Assert.NotNull(resources?["/XObject"]);
        }

        /// <summary>A push button "sign" on a new page of the document, drawing a 20 by 20 icon only.</summary>
        private static PdfPushButtonWidget IconOnlyButton(PdfFixedDocument document)
        {
            var button = new PdfPushButtonField("sign");
            document.Pages.Add().Fields.Add(button);
            var widget = (PdfPushButtonWidget)button.Widgets[0];
            // A 40 by 40 widget with IconOnly layout, drawing a 20 by 20 form XObject as its icon.
            widget.VisualRectangle = new PdfVisualRectangle(50, 50, 40, 40);
            widget.IconLayout = PdfPushButtonIconLayout.IconOnly;
            widget.Icon = new PdfFormXObject(20, 20);
            return widget;
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void PdfANeedsAnOutputProfileOnlyForPagesPaintedInRgb(bool rgb)
        {
            var document = new PdfFixedDocument();
            PdfColor color = rgb ? new PdfRgbColor(255, 0, 0) : new PdfGrayColor(0.5);
            document.Pages.Add().Graphics.DrawLine(new PdfPen(color, 1), 10, 10, 100, 100);

            // PDF/A-1b saving throws in both cases; the RGB/CMYK error must appear only when the
            // page is painted in RGB.
            var error = Assert.Throws<PdfAAggregateException>(() => PdfAFormatter.Save(document, new MemoryStream(), PdfAFormat.PdfA1b));
            Assert.Equal(rgb, error.InnerExceptions.Any(e => e.ErrorCode == PdfAError.RgbCmykMixIsNotAllowed));
        }

        [Fact]
        public void PdfAChecksThePagesUnderAnIntermediatePagesNode()
        {
            var pdf = new MemoryStream();
            var offsets = new List<long>();
            void Write(string text) => pdf.Write(System.Text.Encoding.Latin1.GetBytes(text));
            Write("%PDF-1.4\n");
            // The page hangs under a second Pages node, object 3, so the check has to go down
            // through it to find the page's RGB fill.
            string[] objects =
            {
                "<</Type/Catalog/Pages 2 0 R>>",
                "<</Type/Pages/Kids[3 0 R]/Count 1>>",
                "<</Type/Pages/Parent 2 0 R/Kids[4 0 R]/Count 1>>",
                "<</Type/Page/Parent 3 0 R/MediaBox[0 0 100 100]/Contents 5 0 R>>",
                "<</Length 24>>stream\n1 0 0 rg 0 0 10 10 re f\nendstream",
            };
            for (int i = 0; i < objects.Length; i++)
            {
                offsets.Add(pdf.Position);
                Write((i + 1) + " 0 obj\n" + objects[i] + "\nendobj\n");
            }
            long xref = pdf.Position;
            // "0 6" covers the free entry 0 plus the five objects.
            Write("xref\n0 6\n0000000000 65535 f \n" + string.Concat(offsets.Select(o => o.ToString("D10") + " 00000 n \n")));
            Write("trailer\n<</Size 6/Root 1 0 R>>\nstartxref\n" + xref + "\n%%EOF\n");
            pdf.Position = 0;

            var error = Assert.Throws<PdfAAggregateException>(() => PdfAFormatter.Save(new PdfFixedDocument(pdf), new MemoryStream(), PdfAFormat.PdfA1b));
            Assert.Contains(error.InnerExceptions, e => e.ErrorCode == PdfAError.RgbCmykMixIsNotAllowed);
        }

        [Theory]
        [InlineData("rgb", "/DeviceCMYK", "F000000F", "FF000000000000FF")]
        [InlineData("cmyk", "/DeviceRGB", "F0000F", "FF00000000FF")]
        public void FourBitImageConvertsToThePixelsOfItsEightBitTwin(string to, string colorSpace, string fourBit, string eightBit)
        {
            // The same two pixels at 4 and at 8 bits per component; CMYK takes 2 × 4 × 4 bits, 4
            // bytes written as 8 hex digits, against 8 bytes at 8 bits, and RGB takes 3 and 6
            // bytes. After conversion both must give identical samples.
            PdfPage page = ConvertedPage(to, "q 2 0 0 1 0 0 cm /Im1 Do Q", TwoPixelImage(colorSpace, 4, Convert.FromHexString(fourBit)));
            PdfPage twin = ConvertedPage(to, "q 2 0 0 1 0 0 cm /Im1 Do Q", TwoPixelImage(colorSpace, 8, Convert.FromHexString(eightBit)));

            Assert.Equal(Samples(twin), Samples(page));
        }

        [Theory]
        [InlineData("rgb", "/CMYK", "F000000F", "FF000000000000FF")]
        [InlineData("cmyk", "/RGB", "F0000F", "FF00000000FF")]
        public void InlineFourBitImageConvertsToThePixelsOfItsEightBitTwin(string to, string colorSpace, string fourBit, string eightBit)
        {
            // Inline images use the short keys W, H, CS and BPC; the samples are put into the
            // content through Latin-1, so every byte survives as one character.
            string Inline(int bitsPerComponent, string samples) =>
                $"q 2 0 0 1 0 0 cm BI /W 2 /H 1 /CS {colorSpace} /BPC {bitsPerComponent} ID {System.Text.Encoding.Latin1.GetString(Convert.FromHexString(samples))} EI Q";
            PdfPage page = ConvertedPage(to, Inline(4, fourBit), null);
            PdfPage twin = ConvertedPage(to, Inline(8, eightBit), null);

            Assert.Equal(Samples(twin), Samples(page));
        }

        [Theory]
        [InlineData("rgb", "/RGB", "F00F5A")]
        [InlineData("cmyk", "/CMYK", "F05A0FA5")]
        public void InlineImageAlreadyInTheTargetColourSpaceIsLeftAsItIs(string to, string colorSpace, string fourBit)
        {
            string samples = System.Text.Encoding.Latin1.GetString(Convert.FromHexString(fourBit));
            PdfPage page = ConvertedPage(to, $"q 2 0 0 1 0 0 cm BI /W 2 /H 1 /CS {colorSpace} /BPC 4 ID {samples} EI Q", null);

            // The target space matches, so the samples must come out exactly as they went in.
            Assert.Equal(Convert.FromHexString(fourBit), Samples(page));
        }

        [Theory]
        [InlineData("rgb", "/DeviceCMYK", "/SMask")]
        [InlineData("gray", "/DeviceCMYK", "/SMask")]
        [InlineData("rgb", "/DeviceCMYK", "/Mask")]
        [InlineData("gray", "/DeviceCMYK", "/Mask")]
        [InlineData("cmyk", "/DeviceRGB", "/Mask")]
        public void ImageConvertedToAnotherColourSpaceKeepsItsMask(string to, string colorSpace, string maskKey)
        {
            // Zeroed samples: 6 bytes for two RGB pixels, 8 for two CMYK pixels.
            PdfCosStream image = TwoPixelImage(colorSpace, 8, new byte[colorSpace == "/DeviceRGB" ? 6 : 8]);
            PdfCosStream mask = TwoPixelImage("/DeviceGray", 8, new byte[] { 0xFF, 0x00 });
            // For /Mask the gray image is turned into a 1-bit stencil mask of one byte.
            if (maskKey == "/Mask")
            {
                mask["/ColorSpace"] = null;
                mask["/BitsPerComponent"] = new PdfCosNumber(1);
                mask["/ImageMask"] = new PdfCosBoolean(true);
                mask.Stream = new byte[] { 0x80 };
            }
            image[maskKey] = mask;
            PdfPage page = ConvertedPage(to, "q 2 0 0 1 0 0 cm /Im1 Do Q", image);

            var converted = (PdfCosStream)((PdfCosDictionary)((PdfCosDictionary)page.CosDictionary["/Resources"])["/XObject"])["/Im1"];
            // Conversion must give a new image stream that still refers to the original mask
            // object.
            Assert.NotSame(image, converted);
            Assert.Same(mask, converted[maskKey]);
        }

        private static PdfCosStream TwoPixelImage(string colorSpace, int bitsPerComponent, byte[] samples)
        {
            var image = new PdfCosStream { Stream = samples };
            image["/Type"] = new PdfCosName("/XObject");
            image["/Subtype"] = new PdfCosName("/Image");
            image["/Width"] = new PdfCosNumber(2);
            image["/Height"] = new PdfCosNumber(1);
            image["/ColorSpace"] = new PdfCosName(colorSpace);
            image["/BitsPerComponent"] = new PdfCosNumber(bitsPerComponent);
            return image;
        }

        /// <summary>
        /// The image is put into the page resources as /Im1 (null for the inline cases) and the
        /// content replaces the page's. "rgb" and "cmyk" pick their transforms, and any other value
        /// picks gray.
        /// </summary>
        private static PdfPage ConvertedPage(string to, string content, PdfCosStream image)
        {
            PdfPage page = new PdfFixedDocument().Pages.Add();
            var xObjects = new PdfCosDictionary();
            xObjects["/Im1"] = image;
            var resources = new PdfCosDictionary();
            resources["/XObject"] = xObjects;
            page.CosDictionary["/Resources"] = resources;
            page.CosDictionary["/Contents"] = new PdfCosStream { Stream = System.Text.Encoding.Latin1.GetBytes(content) };
            PdfPageTransform transform = to == "rgb" ? new PdfConvertToRgbTransform() : to == "cmyk" ? new PdfConvertToCmykTransform() : new PdfConvertToGrayTransform();
            new PdfPageTransformer(page).ApplyTransform(transform);
            return page;
        }

        private static byte[] Samples(PdfPage page)
        {
            // The page must hold one image; its stream is rewound before copying so all of its
            // samples are read.
            PdfVisualImage image = Assert.Single(new PdfContentExtractor(page).ExtractImages(true));
            var samples = new MemoryStream();
            image.ImageStream.Position = 0;
            image.ImageStream.CopyTo(samples);
            return samples.ToArray();
        }

        [Fact]
        public void Group4FaxImageDecodesToItsRows()
        {
            // A 16 x 3 image: 8 black then 8 white pixels, a white row, 4 white, 8 black, 4 white.
            byte[] fax = { 0x26, 0xA2, 0xC6, 0x6C, 0x58, 0x00, 0x80, 0x08 };
            var pdf = new MemoryStream();
            var offsets = new List<long>();
            // Objects are written as in PdfPartsTests' PDF/A test; the image is object 4, a 1-bit
            // gray image decoded with K -1, the Group 4 setting of CCITTFaxDecode.
            void Write(string text) => pdf.Write(System.Text.Encoding.Latin1.GetBytes(text));
            Write("%PDF-1.4\n");
            string[] objects =
            {
                "<</Type/Catalog/Pages 2 0 R>>",
                "<</Type/Pages/Kids[3 0 R]/Count 1>>",
                "<</Type/Page/Parent 2 0 R/MediaBox[0 0 100 100]/Resources<</XObject<</Im1 4 0 R>>>>/Contents[5 0 R]>>",
                "<</Type/XObject/Subtype/Image/Width 16/Height 3/ColorSpace/DeviceGray/BitsPerComponent 1" +
                    "/Filter/CCITTFaxDecode/DecodeParms<</K -1/Columns 16/Rows 3>>/Length 8>>stream\n",
                "<</Length 28>>stream\nq 16 0 0 3 0 0 cm /Im1 Do Q\nendstream",
            };
            for (int i = 0; i < objects.Length; i++)
            {
                offsets.Add(pdf.Position);
                Write((i + 1) + " 0 obj\n" + objects[i]);
                if (i == 3)
                {
                    pdf.Write(fax);
                    Write("\nendstream");
                }
                Write("\nendobj\n");
            }
            long xref = pdf.Position;
            Write("xref\n0 6\n0000000000 65535 f \n" + string.Concat(offsets.Select(o => o.ToString("D10") + " 00000 n \n")));
            Write("trailer\n<</Size 6/Root 1 0 R>>\nstartxref\n" + xref + "\n%%EOF\n");
            pdf.Position = 0;

            var page = new PdfFixedDocument(pdf).Pages[0];
            PdfVisualImage image = Assert.Single(new PdfContentExtractor(page).ExtractImages(true));
            var rows = new MemoryStream();
            image.ImageStream.Position = 0;
            image.ImageStream.CopyTo(rows);
            // 16 pixels at 1 bit make 2 bytes per row, so 3 rows give these 6 bytes.
            Assert.Equal(new byte[] { 0x00, 0xFF, 0xFF, 0xFF, 0xF0, 0x0F }, rows.ToArray());
        }
    }
}
