using BelsaBex.Controls;

namespace BelsaBex.Views.Certificates.EIC;

public partial class DetailsOfTheElectricalContractor : ContentView, ISliderView
{
    public DetailsOfTheElectricalContractor()
    {
        InitializeComponent();
    }
    /// <summary>
    /// Fields bind straight to Certificate, so Load and Save have nothing to copy.
    /// </summary>
    public void Load() { }
    public void Save() { }
}
