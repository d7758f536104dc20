/*
 * Auto-entry offering ListHelper.DesciptionOfPremises items, with typed text held to twenty
 * characters.
 */
using BelsaBex.Helpers;

namespace BelsaBex.Controls.Pickers
{
    public class IxsaNiaDescriptionPremises : IxsaNiaAutoEntry
    {
        public IxsaNiaDescriptionPremises()
        {
            ItemSource = ListHelper.DesciptionOfPremises;
            Entry.MaxLength = 20;
        }
    }
}
