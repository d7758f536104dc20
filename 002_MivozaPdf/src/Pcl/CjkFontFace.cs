/*
 * Internal enum numbered 0 to 30 in order, except that two names share 21.
 */
namespace Mivoza.Pdf.Pcl
{
    internal enum CjkFontFace
    {
        syncObjectAvailable, outputLength, namesEnabled, parentFilter, values,
        previousVariable, outputMap, idHandle, versionInstance, colorSet, childName, previousOptions,
        parentSession, valuesSet, logInitialized, parentMessage, cancelSet, nextNode, firstWrapper, idCache, pathInitialized,
        /// <summary>
        /// cancelToken and timerPosition are both 21, so they compare equal and ToString on 21 may
        /// give either name; numbering goes on from 22 to keywordsPosition at 30.
        /// </summary>
        cancelToken = 21, timerPosition = 21, activeData, nextNames,
        syncObjectDisposed, rootFilter, namesCount, wrapperInitialized, activeWindow, childVariable, keywordsPosition
    }
}
