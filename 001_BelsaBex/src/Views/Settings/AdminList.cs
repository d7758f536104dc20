namespace BelsaBex.Views.Settings;

/// <summary>
/// What the four admin lists (Clients, Installations, Contractors, Engineers) share. As a selector
/// the list hands a tapped row to the caller once its modal has closed; otherwise a tapped row, or a
/// new record from Add, opens in its editor, and the list is read again when the editor closes.
/// </summary>
public class AdminList<T> where T : new()
{
    private readonly ContentPage Page;
    private readonly bool Selector;
    private readonly EventHandler<T> Handler;
    private readonly Func<T, ContentPage> Editor;
    private readonly Action Refresh;
    private bool Clicked;

    public AdminList(ContentPage page, bool selector, EventHandler<T> handler, Func<T, ContentPage> editor, Action refresh)
    {
        Page = page;
        Selector = selector;
        Handler = handler;
        Editor = editor;
        Refresh = refresh;
    }

    public async void Selected(object sender, SelectionChangedEventArgs e)
    {
        // The tapped row comes with the event; the bound selection may not be updated yet.
        if (e.CurrentSelection.FirstOrDefault() is not T selected || Clicked)
            return;
        Clicked = true;
        ((CollectionView)sender).SelectedItem = null;

        if (Selector)
        {
            // The modal closes first, so what the caller shows next appears on its own page.
            await Page.Navigation.PopModalAsync();
            Handler?.Invoke(Page, selected);
        }
        else
        {
            await OpenEditor(Editor(selected));
        }
        Clicked = false;
    }

    public async void Add(object sender, EventArgs e)
    {
        if (Clicked)
            return;
        Clicked = true;
        await OpenEditor(Editor(new T()));
        Clicked = false;
    }

    private async Task OpenEditor(ContentPage editor)
    {
        // The list is read again once the editor closes, so a saved record shows at once.
        editor.Disappearing += (s, a) => Refresh();
        await Page.Navigation.PushModalAsync(editor);
    }
}
