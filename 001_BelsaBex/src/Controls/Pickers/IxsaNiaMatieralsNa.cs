/*
 * Auto-entry over ListHelper.ConductorMaterialsNa with twelve characters at most, the same setup
 * as IxsaNiaMatierals.
 */
using BelsaBex.Helpers;

namespace BelsaBex.Controls.Pickers
{
    public class IxsaNiaMatieralsNa : IxsaNiaAutoEntry
    {
        public IxsaNiaMatieralsNa()
        {
            ItemSource = ListHelper.ConductorMaterialsNa;
            Entry.MaxLength = 12;
        }
    }
}
