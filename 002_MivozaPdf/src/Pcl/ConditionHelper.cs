/*
 * Wraps another object and forwards calls to it unchanged, with FreeAddin as the factory. Both
 * overrides pass their arguments as given to the inherited parentMessage and return its result.
 */
namespace Mivoza.Pdf.Pcl
{
    internal class ConditionHelper : FunctionInfo
    {
        protected internal ConditionHelper(SolutionProvider syncObjectAvailable, PackageQueue outputLength)
            : base(syncObjectAvailable, outputLength)
        {
        }

        /// <summary>
        /// Returns the new instance typed as SolutionProvider, so it can be used wherever a
        /// provider is expected.
        /// </summary>
        internal static SolutionProvider FreeAddin(SolutionProvider syncObjectAvailable, PackageQueue outputLength)
        {
            return new ConditionHelper(syncObjectAvailable, outputLength);
        }

        /// <summary>
        /// No argument is altered, unlike the sibling wrapper that maps its int.
        /// </summary>
        internal override FileSite EnableReference(FileSite syncObjectAvailable, int outputLength)
        {
            return parentMessage.EnableReference(syncObjectAvailable, outputLength);
        }

        internal override FileSite DisposeMemory(FileSite syncObjectAvailable, int outputLength)
        {
            return parentMessage.DisposeMemory(syncObjectAvailable, outputLength);
        }
    }
}
