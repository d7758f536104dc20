/*
 * Builds the page's XAML-defined components in its parameterless constructor, logging progress to
 * debug output and catching any initialization exception so construction still completes.
 */
using System.Diagnostics;

namespace BelsaBex.Views.Certificates.BoardTest;

public partial class CircuitEditor_18_2 : ContentPage
{
    public CircuitEditor_18_2()
    {
        Debug.WriteLine("CircuitEditor_18_2: Constructor START");
        
        try
        {
            Debug.WriteLine("CircuitEditor_18_2: Initializing components...");
            InitializeComponent();
            Debug.WriteLine("CircuitEditor_18_2: Components initialized successfully");
        }
        catch (Exception ex)
        {
            // A failure here is only logged; the page is still returned, possibly only partly
            // initialized.
            Debug.WriteLine($"CircuitEditor_18_2: ERROR in constructor - {ex.Message}");
            Debug.WriteLine($"CircuitEditor_18_2: Stack trace - {ex.StackTrace}");
            // The null-conditional prints an empty value when there is no inner exception.
            Debug.WriteLine($"CircuitEditor_18_2: Inner exception - {ex.InnerException?.Message}");
        }
        
        Debug.WriteLine("CircuitEditor_18_2: Constructor END");
    }
}
