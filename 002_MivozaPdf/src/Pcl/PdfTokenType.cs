namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Values are implicit, running from 0 to 23. Inserting a member shifts all later values.
    /// </summary>
    internal enum PdfTokenType
    {
        syncObjectAvailable = 0, outputLength, namesEnabled, parentFilter, values,
        previousVariable, outputMap, idHandle, versionInstance, colorSet, childName,
        previousOptions, parentSession, valuesSet, logInitialized, parentMessage, cancelSet,
        nextNode, firstWrapper, idCache, pathInitialized, timerPosition, activeData,
        nextNames
    }
}
