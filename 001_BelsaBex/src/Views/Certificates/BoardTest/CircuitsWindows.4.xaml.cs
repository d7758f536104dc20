#pragma warning disable MVVMTK0045
using CommunityToolkit.Maui.Core.Primitives;
using CommunityToolkit.Maui.Core.Views;
using BelsaBex.Models.Certificates;
using BelsaBex.Components.PopUps;
using BelsaBex.Models.Certificates.Enums;
using BelsaBex.ViewModels.Certificates;
using BelsaBex.ViewModels.Certificates.BoardTest;
using BelsaBex.Models.Certificates.BoardTest;
using CommunityToolkit.Maui.Extensions;

namespace BelsaBex.Views.Certificates.BoardTest;
public partial class CircuitsWindows : ContentPage
{
    private sealed partial class pa
    {
        /// <summary>
        /// Takes no arguments and sets nothing, so every new instance starts with only the default
        /// values of its fields.
        /// </summary>
        public pa()
        {
        }
    }
}
