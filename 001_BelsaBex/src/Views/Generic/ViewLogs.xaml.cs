/*
 * Displays the action log entries through a view model, reloading them from LogManager each time
 * the page appears; closing replaces the app's page with the certificate list.
 */
using System.Collections.ObjectModel;
using BelsaBex.Models;
using BelsaBex.Helpers;
using SQLite;

namespace BelsaBex.Views.Generic;

public partial class ViewLogs : ContentPage
{

	private readonly ViewActionLogModel Model = new ViewActionLogModel();

    public ViewLogs()
	{
		InitializeComponent();
        BindingContext = Model;
		
	}


    protected override void OnAppearing()
    {
        base.OnAppearing();

		GetActions();
    }

    private void GetActions()
    {
        // A new collection is built and assigned whole, so each appearance replaces the previous
        // entries instead of appending to them.
        var actions = new ObservableCollection<ActionLog>();
        foreach(var log in LogManager.GetLogs())
        {
            actions.Add(log);
        }        
        Model.Actions = actions;
    }

    private void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
    {
        // Any selection resets SelectedLog to null.
        if (Model.SelectedLog != null)
        {
            Model.SelectedLog = null;
        }
        
    }

    private void Close_Clicked(object sender, EventArgs e)
    {
        App.Instance.Page = new CertificateList();
    }
}
