/*
 * Builds a fresh 12 by 12 image for each template instance, vertically centred, with its source
 * bound to the binding context's ImageSource.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using BelsaBex.Controls;

namespace BelsaBex.Views.Generic;

[XamlFilePath("Views\\Generic\\CertificateShell.xaml")]
public partial class CertificateShell : ContentPage
{
    private sealed partial class km
    {
        internal object LoadDataTemplate()
        {
            Image image = new Image();
            // Each instance gets its own name scope, so names are looked up per instance.
            NameScope.SetNameScope(image, new NameScope());
            // This typed binding expects the binding context to be a SliderPage.
            image.SetBinding(Image.SourceProperty, static (SliderPage s) => s.ImageSource);
            image.SetValue(VisualElement.HeightRequestProperty, 12.0);
            image.SetValue(VisualElement.WidthRequestProperty, 12.0);
            image.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
            // Two-value Thickness sets 2 on the left and right and 0 on the top and bottom.
            image.SetValue(View.MarginProperty, new Thickness(2.0, 0.0));
            return image;
        }
    }
}
