/*
 * Code-behind for a XAML-defined ContentView that implements ISliderView through its Load and Save
 * members.
 */
using BelsaBex.Controls;

namespace BelsaBex.Views.Certificates.DEIC;

public partial class DesignConstructionInspectionTesting : ContentView, ISliderView
{
    public DesignConstructionInspectionTesting()
    {
        // Builds the elements declared in the XAML markup; it must run before any of them are
        // used.
        InitializeComponent();
    }

    public void Load()
    {

    }

    public void Save()
    {

    }
}
