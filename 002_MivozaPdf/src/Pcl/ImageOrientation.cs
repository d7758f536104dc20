namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Starts at 1, so number is 3, generation 4 and values 5. ControlInfo subtracts 3 from
    /// these.
    /// </summary>
    internal enum ImageOrientation
    {
        syncObjectAvailable = 1,
        outputLength,
        namesEnabled, parentFilter, values,
        previousVariable, outputMap, idHandle
    }
}
