using BelsaBex.Controls;
using BelsaBex.Models;
using BelsaBex.ViewModels.Generic;

namespace BelsaBex.Views.Certificates.MinorWorks182;

public partial class Page1_18_2 : ContentView, ISliderView
{
    public Page1_18_2()
    {
        InitializeComponent();
    }
    /// <summary>
    /// Load and Save stay empty because every field binds directly to the current certificate.
    /// </summary>
    public void Load()
    {
    }

    public void Save()
    {
    }
}
