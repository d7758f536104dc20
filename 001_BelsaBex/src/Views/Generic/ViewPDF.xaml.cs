using BelsaBex.Helpers;
using BelsaBex.Models;

namespace BelsaBex.Views.Generic;

public partial class ViewPDF : ContentPage
{
    private readonly document Document;
    private readonly ContentPage editor;

    public ViewPDF(document doc, ContentPage editor)
    {
        Document = doc;
        InitializeComponent();
        // Forward slashes become backslashes before the path reaches the PDF view; Document.uri
        // must be non-null or the constructor throws.
        pdfView.Uri = Document.uri.Replace("/", "\\");
     
        this.editor = editor;
    }

    private void CloseClick(object sender, EventArgs e)
    {
        Navigation.PopModalAsync(true);
    }

    private async void Options(object sender, EventArgs e)
    {
        var selection = await DocumentManager.DocumentOptions(Document, this.editor,true);
        if (selection == "Delete PDF")
        {
            // Deleting the PDF leaves nothing to show, so the modal closes itself the same way the
            // Close button does.
            CloseClick(null, EventArgs.Empty);
        }
    }
}
