/*
 * Gives the page a parameterless constructor that only loads its XAML layout.
 */
using System.Runtime.CompilerServices;
using BelsaBex.Models;
using BelsaBex.ViewModels.Certificate;

namespace BelsaBex.Views.Certificates.BoardTest;

public partial class CircuitsWindows : ContentPage
{

    public CircuitsWindows()
    {
        // Controls named in the XAML stay null until this runs.
        InitializeComponent();
       
        
    }

   
}
