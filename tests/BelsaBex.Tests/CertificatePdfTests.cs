using BelsaBex.Enums;
using BelsaBex.Helpers;
using BelsaBex.Models;
using BelsaBex.Views.Generic;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using Mivoza.Pdf;
using Mivoza.Pdf.Content;
using Xunit;
using PdfBuilder182 = BelsaBex.Helpers.amendment182.PDFBuilder;

namespace BelsaBex.Tests
{
    // The certificate PDFs: each type through the builder its version picks (the 18.2 builder for "18.2" and "1.0",
    // the older one otherwise) on the templates of the app package, the board schedule, a blank survey form, and the
    // "Certificate PDF" button of the overview, whose PDF is then listed on the certificate.
    [Collection("AppDatabase")]
    public class CertificatePdfTests : IDisposable
    {
        readonly IFileSystem appFiles = FileSystem.Current;

        public CertificatePdfTests(AppDatabaseFixture db)
        {
            TestUi.Start();
            AppDatabaseFixture.SetFileSystem(new PackageFileSystem(appFiles));
        }

        public void Dispose() => AppDatabaseFixture.SetFileSystem(appFiles);

        static async Task<certificate> NewCertificate(CertificateType type, string version)
        {
            var cert = new certificate { type = type, Version = version, job_no = "PDF-" + Guid.NewGuid().ToString("N")[..6] };
            Assert.True(await cert.Create());
            cert.LoadDetails(false, false);
            return cert;
        }

        /// <summary>The text of every page, as the PDF library reads the saved file back.</summary>
        static string Text(MemoryStream pdf, int pages)
        {
            pdf.Position = 0;
            var document = new PdfFixedDocument(pdf);
            Assert.Equal(pages, document.Pages.Count);
            var text = "";
            for (int i = 0; i < document.Pages.Count; i++)
                text += new PdfContentExtractor(document.Pages[i]).ExtractText() + "\n";
            return text;
        }

        [Fact]
        public async Task ConditionReportHoldsItsReasonsWatermarkAndReference()
        {
            var cert = await NewCertificate(CertificateType.EICR, "18.2");
            cert.certificate_details.report_reasons = "Change of occupancy";

            var text = Text(await new PdfBuilder182().CreatePDF("", cert, "Sample"), 8);

            Assert.Contains("Change of occupancy", text);
            Assert.Contains(cert.job_no, text);
            Assert.Contains("Sample", text);
        }

        [Fact]
        public async Task ObservationsThatOverfillTheReportGoOnAContinuationPage()
        {
            var cert = await NewCertificate(CertificateType.EICR, "18.2");
            for (int i = 1; i <= 20; i++)
                new observation { certificate_id = cert.id, number = i, comment = $"Item {i:00} needs attention", result = ScheduleResult.C2 }.Save(true, true);
            cert.LoadDetails(false, false);

            var pdf = await new PdfBuilder182().CreatePDF("", cert, "No Watermark");

            pdf.Position = 0;
            var document = new PdfFixedDocument(pdf);
            Assert.Equal(9, document.Pages.Count);
            string report = new PdfContentExtractor(document.Pages[2]).ExtractText(), continuation = new PdfContentExtractor(document.Pages[7]).ExtractText();
            Assert.Contains("Item 01", report);
            Assert.DoesNotContain("Item 20", report);
            Assert.Contains("Item 20", continuation);
            Assert.DoesNotContain("Item 01", continuation);
        }

        [Fact]
        public async Task InstallationCertificateHoldsItsExtent()
        {
            var cert = await NewCertificate(CertificateType.EIC, "18.2");
            cert.certificate_details.installation_extent = "Rewire of the ground floor";

            var text = Text(await new PdfBuilder182().CreatePDF("", cert, "No Watermark"), 7);

            Assert.Contains("Rewire of the ground floor", text);
        }

        [Fact]
        public async Task MinorWorksHoldsItsDescription()
        {
            var cert = await NewCertificate(CertificateType.MW, "18.2");
            cert.minor_works.description = "Socket added in the garage";

            var text = Text(await new PdfBuilder182().CreatePDF("", cert, "Draft"), 3);

            Assert.Contains("Socket added in the garage", text);
            Assert.Contains("Draft", text);
        }

        [Fact]
        public async Task EmergencyLightingCertificateHoldsItsExtent()
        {
            var cert = await NewCertificate(CertificateType.EmergencyLightingCompletionCertificateForSmallInstallations, "1.0");
            cert.certificate_details.installation_extent = "Escape route luminaires";

            var text = Text(await new PdfBuilder182().CreatePDF("", cert, "No Watermark"), 2);

            Assert.Contains("Escape route luminaires", text);
        }

        [Fact]
        public async Task ObsoleteReportGoesThroughTheOlderBuilder()
        {
            var cert = await NewCertificate(CertificateType.EICR, "");
            cert.certificate_details.report_reasons = "Periodic check before sale";

            var text = Text(new PDFBuilder().CreatePDF("", cert, "No Watermark"), 9);

            Assert.Contains("Periodic check before sale", text);
        }

        [Fact]
        public async Task ObsoleteReportDrawsAJpegSignature()
        {
            var cert = await NewCertificate(CertificateType.EICR, "");
            cert.eng_inspection1 = new engineer { name = "Sam Volt", signature_url = "Signatures/sam.jpg", signature_bytes = Convert.FromBase64String(PdfTextImageTests.Jpeg24x16) };

            var text = Text(new PDFBuilder().CreatePDF("", cert, "No Watermark"), 9);

            Assert.Contains("Sam Volt", text);
        }

        [Fact]
        public async Task BoardScheduleListsTheBoardsCircuits()
        {
            var cert = await NewCertificate(CertificateType.EICR, "18.2");
            var board = cert.boards[0];
            board.circuits[0].designation = "Kitchen sockets";

            var pdf = await new PdfBuilder182().CreateCircuitPDF("", board, board.circuits.ToList(), typeof(PDFBuilder).Assembly, cert);

            var text = Text(pdf, 1);
            Assert.Contains("Kitchen sockets", text);
            Assert.Contains(board.designation, text);
        }

        [Fact]
        public async Task BlankSurveyFormsLoad()
        {
            var cert = await NewCertificate(CertificateType.EICR, "18.2");

            Text(await TemplateManager.Builder.CreateBlankEICR(cert), 7);
            Text(await TemplateManager.Builder.CreateBlankDB(), 1);
        }

        [Fact]
        public async Task CertificatePdfButtonListsTheMadePdfOnTheCertificate()
        {
            var cert = await NewCertificate(CertificateType.MW, "18.2");
            cert.minor_works.description = "Lighting circuit extended";
            cert.minor_works.Save(true, true);
            var app = (App)Application.Current;
            var shell = new CertificateShell(cert);
            app.Page = shell;

            var button = shell.ViewModel.Pages[0].View.GetVisualTreeDescendants().OfType<Button>().First(b => b.Text == "Certificate PDF");
            ((IButtonController)button).SendClicked();
            await TestUi.Answer("No Watermark");
            await TestUi.Answer("Dismiss");

            var doc = Assert.Single(shell.ViewModel.Certificate.documents);
            Assert.Equal(DocumentType.Custom, doc.type);
            Assert.Contains("Lighting circuit extended", Text(new MemoryStream(File.ReadAllBytes(doc.uri)), 3));
            Assert.Equal(doc.uri, Assert.Single(AppSettings.Database.Table<document>().Where(d => d.certificate_id == cert.id).ToList()).uri);
        }

        [Fact]
        public async Task CertificatePdfButtonStopsWithAnErrorWhenTheContractorLogoIsGone()
        {
            var cert = await NewCertificate(CertificateType.MW, "18.2");
            var co = new contractor { name = "Volt Electrical", logo_url = "CLogos/gone.png" };
            co.Save(true, true);
            cert.con_inspection = co;
            cert.Save(true, true);
            var shell = new CertificateShell(cert);
            ((App)Application.Current).Page = shell;

            var button = shell.ViewModel.Pages[0].View.GetVisualTreeDescendants().OfType<Button>().First(b => b.Text == "Certificate PDF");
            ((IButtonController)button).SendClicked();
            await TestUi.Answer("No Watermark");
            await TestUi.Answer("OK");

            Assert.Empty(shell.ViewModel.Certificate.documents);
        }

        [Fact]
        public async Task MadePdfIsListedOnceOnTheOverviewAndItsRowOpensTheDocumentOptions()
        {
            var cert = await NewCertificate(CertificateType.MW, "18.2");
            var shell = new CertificateShell(cert);
            ((App)Application.Current).Page = shell;
            var overview = shell.ViewModel.Pages[0].View;
            var button = overview.GetVisualTreeDescendants().OfType<Button>().First(b => b.Text == "Certificate PDF");
            for (int i = 0; i < 2; i++)
            {
                ((IButtonController)button).SendClicked();
                await TestUi.Answer("No Watermark");
                await TestUi.Answer("Dismiss");
            }

            var list = overview.GetVisualTreeDescendants().OfType<CollectionView>().Single();
            var doc = Assert.Single(list.ItemsSource.Cast<document>());
            var row = (View)list.ItemTemplate.CreateContent();
            row.BindingContext = doc;
            Assert.Contains(row.GetVisualTreeDescendants().OfType<Label>(), l => l.Text == doc.FileName);
            TestUi.Tap(row);
            var options = await TestUi.WaitFor(() => shell.Navigation.ModalStack.LastOrDefault()?.BindingContext as BelsaBex.ViewModels.Generic.PickerViewViewModel);
            Assert.Contains("Save PDF", options.Items);
            await TestUi.Answer("Dismiss");
        }

        /// <summary>The app's folders as the fixture has them, and the app package's files (Resources/Raw, copied beside the tests).</summary>
        sealed class PackageFileSystem : IFileSystem
        {
            readonly IFileSystem app;
            readonly string package = Path.Combine(AppContext.BaseDirectory, "AppPackage");
            public PackageFileSystem(IFileSystem app) => this.app = app;
            public string CacheDirectory => app.CacheDirectory;
            public string AppDataDirectory => app.AppDataDirectory;
            public Task<Stream> OpenAppPackageFileAsync(string filename) => Task.FromResult<Stream>(File.OpenRead(Path.Combine(package, filename)));
            public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(File.Exists(Path.Combine(package, filename)));
        }
    }
}
