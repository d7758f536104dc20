/*
 * Auto-entry over ListHelper.ConductorMaterialsNa with twelve characters at most.
 * IxsaNiaMatieralsNa is set up the same way.
 */
using BelsaBex.Helpers;

namespace BelsaBex.Controls.Pickers
{
    public class IxsaNiaMatierals : IxsaNiaAutoEntry
    {
        public IxsaNiaMatierals()
        {
            ItemSource = ListHelper.ConductorMaterialsNa;
            Entry.MaxLength = 12;
        }
    }
}
