using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Two values, 0 and 1.
    /// </summary>
    internal enum BitmapOptions
    {
        syncObjectAvailable = 0,
        outputLength
    }
}
