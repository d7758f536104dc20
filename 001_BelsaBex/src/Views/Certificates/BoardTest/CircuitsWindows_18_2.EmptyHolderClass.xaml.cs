/*
 * Declares a private sealed nested partial class on the page, with a public parameterless
 * constructor that runs no code.
 */
using CommunityToolkit.Maui.Views;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using Plugin.SimpleAudioPlayer;
using static Microsoft.Maui.Controls.ScrollToPosition;

namespace BelsaBex.Views.Certificates.BoardTest;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class CircuitsWindows_18_2 : ContentPage
{
    private sealed partial class Holder
    {
        /// <summary>
        /// Creating a Holder runs no setup steps; since Holder is private, only code inside the
        /// page class can construct it.
        /// </summary>
        public Holder()
        {
        }
    }
}
