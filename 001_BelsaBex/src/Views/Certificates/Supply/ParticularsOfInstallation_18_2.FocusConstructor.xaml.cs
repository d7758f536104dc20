/*
 * Builds a MAUI content view from compiled XAML, then passes its backgroundLayout and the view
 * itself to a shared child-focus helper.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using BelsaBex.Controls;

namespace BelsaBex.Views.Certificates.Supply;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ParticularsOfInstallation_18_2 : ContentView,ISliderView
{
    

    public ParticularsOfInstallation_18_2()
    {
        InitializeComponent();

        #region request focus/tapevent for each child objects

        // This must come after InitializeComponent, which assigns backgroundLayout from the XAML;
        // before that the field is still null.
        RequestFocusForAllChildObjects.RequestFocusAllEntryAndPickersInVerticalStackLayout(backgroundLayout, this);

        #endregion
    }
}
