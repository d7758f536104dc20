/*
 * Declares a content view implementing ISliderView, whose constructor only loads the view's
 * XAML-defined layout.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using BelsaBex.Controls;
using BelsaBex.Models;
using BelsaBex.Enums;
using System.Runtime.CompilerServices;

namespace BelsaBex.Views.Certificates.Schedule
{
    public partial class Schedule_18_2 : ContentView, ISliderView
    {
        public Schedule_18_2()
        {
            // Must run first, since the elements named in the XAML stay null until this call
            // builds them.
            InitializeComponent();
        }
    }
}
