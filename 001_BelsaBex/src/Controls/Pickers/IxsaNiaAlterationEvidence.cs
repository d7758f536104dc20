using BelsaBex.Helpers;

namespace BelsaBex.Controls.Pickers
{
    /// <summary>
    /// Evidence of alterations or additions: Yes, No or Not Apparent.
    /// </summary>
    public class IxsaNiaAlterationEvidence : PCPicker
    {
        public IxsaNiaAlterationEvidence()
        {
            ItemSource = ListHelper.YesNoNP;
            SelectOnly = true;
        }
    }
}
