/*
 * Builds the page from its XAML markup in a parameterless constructor.
 */
using BelsaBex.Models;

namespace BelsaBex.Views.Certificates.BoardTest;

public partial class CircuitEditor : ContentPage
{
    public CircuitEditor()
    {
        // Without this call, controls named in the XAML stay null.
        InitializeComponent();
    }
}
