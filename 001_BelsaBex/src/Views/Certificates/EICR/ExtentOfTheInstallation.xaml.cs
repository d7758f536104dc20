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
   /// The XAML bindings carry this view's data; Save stores it.
   /// </summary>
   public void Load()
   {
   }

   public void Save()
   {
       BelsaBex.Views.Generic.CertificateShell.Instance?.ViewModel.Certificate?.Save(true, true);
       BelsaBex.Views.Generic.CertificateShell.Instance?.ViewModel.Certificate?.certificate_details?.Save(true, true);
   }
}
