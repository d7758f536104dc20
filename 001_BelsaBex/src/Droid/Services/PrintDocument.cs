/*
 * Implements IPrintDocument with a PrintDocuments method that performs no action.
 */
namespace BelsaBex.Droid.Services;

using BelsaBex.Controls;

public class PrintDocument : IPrintDocument
{
    public void PrintDocuments(string url)
    {
    }
}
