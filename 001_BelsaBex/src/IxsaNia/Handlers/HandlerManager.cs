/*
 * Initialise runs the custom entry handler's setup first, then the custom picker handler's.
 */
using Microsoft.Maui.Handlers;
using BelsaBex.Handlers;

namespace IxsaNia.Handlers
{
    public static class HandlerManager
    {
        public static void Initialise()
        {
            CustomEntryHandler.Initialise();
            CustomPickerHandler.Initialise();
        }

    }
}
