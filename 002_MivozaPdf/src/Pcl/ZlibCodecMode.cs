using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Two values, 0 and 1.
    /// </summary>
    internal enum ZlibCodecMode
    {
        syncObjectAvailable = 0,
        outputLength
    }
}
