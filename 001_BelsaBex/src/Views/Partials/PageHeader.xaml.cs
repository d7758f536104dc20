/*
 * Defines a Grid-based page header whose content comes from compiled XAML.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

using BelsaBex.Controls;
using BelsaBex.ViewModels.Generic;

namespace BelsaBex.Views.Partials;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class PageHeader :Grid
{
    public PageHeader()
    {
        // Loads the children declared in the paired XAML; without this call the grid stays empty.
        InitializeComponent();
    }
}
