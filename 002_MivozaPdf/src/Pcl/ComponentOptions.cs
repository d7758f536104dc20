namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// 1 to 8 run in sequence. versionInstance and colorSet jump to 0x80B2 and 0x8005, so the range
    /// has a gap.
    /// </summary>
    internal enum ComponentOptions
    {
        syncObjectAvailable = 1, outputLength, namesEnabled, parentFilter, values,
        previousVariable, outputMap, idHandle,
        versionInstance = 0x80B2,
        colorSet = 0x8005
    }

    internal static class ControlInfo
    {
        internal const int syncObjectAvailable = 15;
        internal const int outputLength = 15;
        /// <summary>
        /// Tied to ImageOrientation, so it tracks any change there. With
        /// ImageOrientation.namesEnabled at 3, this gives 0. parentFilter gives 1 and values gives
        /// 2.
        /// </summary>
        internal const int namesEnabled = (int)ImageOrientation.namesEnabled - 3;
        internal const int parentFilter = (int)ImageOrientation.parentFilter - 3;
        internal const int values = (int)ImageOrientation.values - 3;
        /// <summary>
        /// previousVariable, outputMap and idHandle are fixed negatives, so they can never collide
        /// with the non-negative values above.
        /// </summary>
        internal const int previousVariable = -2;
        internal const int outputMap = -3;
        internal const int idHandle = -5;
        internal const int versionInstance = 0x4000;
        internal const int colorSet = 0x400;
    }
}
