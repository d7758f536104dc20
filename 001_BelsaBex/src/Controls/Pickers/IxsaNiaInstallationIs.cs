using BelsaBex.Helpers;

namespace BelsaBex.Controls.Pickers
{
    /// <summary>
    /// What the emergency lighting installation is (new, extension, alteration); only list values can be chosen.
    /// </summary>
    public class IxsaNiaInstallationIs : PCPicker
    {
        public IxsaNiaInstallationIs()
        {
            ItemSource = ListHelper.InstallationIs;
            SelectOnly = true;
        }
    }
}
