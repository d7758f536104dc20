/*
 * Delegate for a handler that takes a single string value and no sender argument.
 */
namespace BelsaBex.Models
{
    public delegate void MaxZsChangedEventHandler( string value);
}
