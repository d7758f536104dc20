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
        // On Android and iOS the stored path reaches the PDF view as it is; elsewhere forward
        // slashes become backslashes first. Document.uri must be non-null or the constructor throws.
        pdfView.Uri = DeviceInfo.Platform == DevicePlatform.Android || DeviceInfo.Platform == DevicePlatform.iOS ? Document.uri : Document.uri.Replace("/", "\\");
     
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
