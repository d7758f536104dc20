#if NET7_0_OR_GREATER
#pragma warning disable IL2032
#endif
using System.Timers;
using BelsaBex.Controls;
using BelsaBex.Controls.Pickers;
using BelsaBex.Models;
using BelsaBex.ViewModels.Generic;

namespace BelsaBex.Views.Certificates.MinorWorks
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Part2 : ContentView, ISliderView
    {

        public Part2()
        {
            InitializeComponent();
        }
        public void Load()
        {
        }

        public void Save()
        {
            BelsaBex.Views.Generic.CertificateShell.Instance?.ViewModel.Certificate?.minor_works?.Save(true, true);
        }
    }
}
