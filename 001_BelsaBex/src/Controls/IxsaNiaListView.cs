namespace BelsaBex.Controls
{
    /// <summary>
    /// The list of choices in the picker modal.
    /// </summary>
    public class IxsaNiaListView : ListView
    {
        public IxsaNiaListView()
        {
            HasUnevenRows = false;
        }
    }
}
