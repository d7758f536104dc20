/*
 * Tells a client editor whether it is adding or editing: a null client or a client whose id is 0
 * counts as new.
 */
namespace BelsaBex.ViewModels.Settings
{
    public class ClientEditorViewModel : NotifyBase
    {
        public Models.client Client { get; set; } = new Models.client();

        public bool IsAdding => (Client == null) || Client.id == 0;
        public bool ISEditing => !IsAdding;
    }
}
