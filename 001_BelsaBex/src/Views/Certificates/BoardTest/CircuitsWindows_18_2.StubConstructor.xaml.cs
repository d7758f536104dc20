/*
 * Code-behind for a .NET MAUI content page whose constructor only builds the XAML-declared layout,
 * which is compiled at build time.
 */
using System.ComponentModel.DataAnnotations;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Xml.Serialization;

using Microsoft.Maui.Controls.Xaml;

using AutoMapper;

using CommunityToolkit.Maui.Storage;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;

using BelsaBex.Models;
using BelsaBex.Views.Certificates;

using Microsoft.Maui.Storage;

using Microsoft.Maui.ApplicationModel;
namespace BelsaBex.Views.Certificates.BoardTest;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class CircuitsWindows_18_2 : ContentPage
{
	public CircuitsWindows_18_2()
	{
		// Creates the controls declared in the page's XAML; any code that uses named elements must
		// run after this call.
		InitializeComponent();
	}

	private sealed partial class pp
	{
	}
}
