using Microsoft.Maui.Controls;
using BelsaBex.Controls;

namespace BelsaBex.Views.Certificates.EICR;

public partial class ExtentOfTheInstallation : ContentView, ISliderView
{
   public ExtentOfTheInstallation()
   {
      InitializeComponent();
   }

   /// <summary>
   /// Load and Save are empty; the XAML bindings carry this view's data.
   /// </summary>
   public void Load()
   {
   }

   public void Save()
   {
   }
}
