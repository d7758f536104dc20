/*
 * Edits one client in a modal page bound to a view model that holds the client passed in. Cancel
 * and Save share the Clicked flag, so taps that arrive while an alert or save is still running are
 * ignored. Save checks the client first, then saves it, and closes the page only after both
 * succeed.
 */
using System.CodeDom.Compiler;
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using BelsaBex.ViewModels.Settings;
using AutoMapper;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Converters;
using CommunityToolkit.Maui.Behaviors;
using System.Xml.Serialization;
using BelsaBex.Models;
using BelsaBex.TransferModels;
using System;
using BelsaBex.Controls;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui;

namespace BelsaBex.Views.Settings;

public partial class ClientEditor : ContentPage
{
    private bool Clicked;
    private readonly ClientEditorViewModel ViewModel = new ClientEditorViewModel();

    public ClientEditor(client client)
    {
        InitializeComponent();
        ViewModel.Client = client;
        BindingContext = ViewModel;
        Globals.SetKeyboard(Content);
    }

    public async void Cancel_Clicked(object sender, EventArgs e)
    {
        if (Clicked)
        {
            return;
        }
        Clicked = true;
        // Asks to save only for an existing client (id above zero) or a new one with entered
        // values; otherwise the page just closes.
        if (ViewModel.Client.id > 0 || ViewModel.Client.HasValues())
        {
            if (await App.Instance.DisplayAlert("", "Would you like to save your changes or discard them?", "Save", "Discard"))
            {
                // The flag must be cleared first, or the guard at the top of Save_Clicked would
                // return at once.
                Clicked = false;
                Save_Clicked(sender, e);
                return;
            }
        }
        Clicked = false;
        await Navigation.PopModalAsync();
    }

    public async void Save_Clicked(object sender, EventArgs e)
    {
        if (Clicked)
        {
            return;
        }
        Clicked = true;
        WSResult result = ViewModel.Client.Validate();
        if (result.status == WSResultStatus.ERROR)
        {
            await App.Instance.DisplayAlert("", result.data.ToString(), "OK");
            Clicked = false;
            return;
        }
        ViewModel.Client.created_on_device = true;
        // On either error the page stays open and the flag is cleared, so the user can correct and
        // retry.
        result = ViewModel.Client.Save(true, true);
        if (result.status == WSResultStatus.ERROR)
        {
            await App.Instance.DisplayAlert("", result.data.ToString(), "OK");
            Clicked = false;
            return;
        }
        Clicked = false;
        await Navigation.PopModalAsync();
    }
}
