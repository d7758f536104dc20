/*
 * Keyboard capitalisation modes: default, all letters, sentence starts or word starts.
 */
namespace BelsaBex.Controls
{
    public enum KeyboardTypes
    {
        Default,
        CapitalizeAll,
        CapitalizeSentences,
        CapitalizeWords
    }
}
