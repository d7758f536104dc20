/*
 * Turns off warning MVVMTK0045 for the rest of this file and gives the page's private nested class
 * a public parameterless constructor.
 */
#pragma warning disable MVVMTK0045
using CommunityToolkit.Maui.Core.Primitives;
using CommunityToolkit.Maui.Core.Views;
using CommunityToolkit.Maui.Extensions;

namespace BelsaBex.Views.Certificates.BoardTest;
public partial class CircuitsWindows : ContentPage
{
    private sealed partial class pa
    {
        /// <summary>
        /// The body is empty, so this constructor sets nothing itself.
        /// </summary>
        public pa()
        {
        }
    }
}
