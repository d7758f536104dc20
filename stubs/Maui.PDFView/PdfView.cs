// Stands in for the Maui.PDFView package (not served here): the PdfView control (Views/Generic/ViewPDF.xaml names it
// by assembly, so this assembly is Maui.PDFView) and UseMauiPdfView (IxsaNia/MauiProgram.cs). The app sets Uri to the
// local path of the PDF to show; with no screen here, the view holds the path for a host to show.
using Microsoft.Maui.Controls;
using Microsoft.Maui.Hosting;

namespace Maui.PDFView
{
    public class PdfView : View
    {
        public static readonly BindableProperty UriProperty =
            BindableProperty.Create(nameof(Uri), typeof(string), typeof(PdfView), null);

        /// <summary>The local path of the PDF to show.</summary>
        public string Uri
        {
            get => (string)GetValue(UriProperty);
            set => SetValue(UriProperty, value);
        }
    }

    public static class MauiAppBuilderExtensions
    {
        /// <summary>Registers the PdfView. A view needs a platform handler only where it is drawn, and nothing is drawn
        /// here, so there is nothing to add.</summary>
        public static MauiAppBuilder UseMauiPdfView(this MauiAppBuilder builder) => builder;
    }
}
