/*
 * Shows a modal list of strings and reports which one the user picked through the callback passed
 * to the constructor. Either a tap on an item or the close action pops the page first and then
 * invokes the callback on the thread pool. The callback receives the item's index, or -1 when the
 * page is dismissed.
 */
using BelsaBex.Helpers;
using BelsaBex.ViewModels.Generic;

namespace BelsaBex.Views.Generic.Modal;

public partial class PickerView : ContentPage
{
    public EventHandler<int> SelectedEvent;
    private readonly PickerViewViewModel ViewModel = new PickerViewViewModel();

    /// <summary>
    /// Set by the first tap and never reset, so each page instance handles only one close or
    /// selection.
    /// </summary>
    private bool IsClicked = false;

    public PickerView(List<string> List, EventHandler<int> selectedEvent, string title = null, string dismiss = "Dismiss", string message="", bool showDismiss = true)
    {
        InitializeComponent();

        if (List != null)
        {
            // The spread builds a new list, so later changes to the caller's list do not affect
            // the items shown.
            ViewModel.Items = [.. List];
        }
        ViewModel.Title = title;
        ViewModel.Dismiss = dismiss;
        ViewModel.Message = message ?? "";
        ViewModel.ShowDismiss = showDismiss;
        SelectedEvent = selectedEvent;

        BindingContext = ViewModel;
    }

    private async void Closed_Tapped(object sender, TappedEventArgs e)
    {
        if (IsClicked)
            return;
        IsClicked = true;
        await Navigation.PopModalAsync(false);
        
        LogManager.AddAction("Picker closed (" + ViewModel.Title + ")");
        // -1 means no item was chosen. Because the handler runs on a thread-pool thread, any UI
        // work inside it must be sent back to the main thread.
        _ = Task.Run(() => SelectedEvent?.Invoke(this, -1));
        LogManager.AddAction("Picker closed (" + ViewModel.Title + ")");
    }

    async void ViewCell_Tapped(object sender, EventArgs e)
    {
        if (IsClicked)
            return;
        IsClicked = true;
        await Navigation.PopModalAsync(false);
        
        _ = Task.Run(() =>
            {
                if (ViewModel.Items != null && sender != null)
                {
                    // The index is found by matching text, so duplicates resolve to the first
                    // match. For example, tapping the second "A" in [A, B, A] reports 0.
                    var txt = (string)((ViewCell)sender).BindingContext;
                    SelectedEvent?.Invoke(this, ViewModel.Items.IndexOf(txt));
                }
            });
    }
}
