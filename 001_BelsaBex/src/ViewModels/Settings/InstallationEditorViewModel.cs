/*
 * Backs an installation editor. The constructor loads clients once from Models.client.GetClients
 * for selection, and IsAdding treats a null installation or id 0 as new.
 */
namespace BelsaBex.ViewModels.Settings
{
    public class InstallationEditorViewModel : NotifyBase
    {
        public Models.installation Installation { get; set; } = new Models.installation();

        public InstallationEditorViewModel()
        {
            Clients = new System.Collections.ObjectModel.ObservableCollection<Models.client>(Models.client.GetClients());
        }
        public System.Collections.ObjectModel.ObservableCollection<Models.client> Clients { get; set; }

        public bool IsAdding => (Installation == null) || Installation.id == 0;
        public bool ISEditing => !IsAdding;
    }
}
