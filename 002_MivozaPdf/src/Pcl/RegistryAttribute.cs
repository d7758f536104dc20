/*
 * Wraps another object and changes only the integer arguments that reach it. Each overridden call
 * first sends one int through previousVariable.QuoteOptions, then forwards it to the inherited
 * parentMessage and returns that result unchanged. FreeAddin builds instances from the same two
 * arguments the base constructor takes. FileSite arguments are never altered.
 */
namespace Mivoza.Pdf.Pcl
{
    internal class RegistryAttribute : FunctionInfo
    {
        protected internal RegistryAttribute(SolutionProvider syncObjectAvailable, PackageQueue outputLength)
            : base(syncObjectAvailable, outputLength)
        {
        }

        /// <summary>
        /// Returns the new wrapper typed as SolutionProvider, so it can be used wherever a provider
        /// is expected.
        /// </summary>
        internal static SolutionProvider FreeAddin(SolutionProvider syncObjectAvailable, PackageQueue outputLength)
        {
            return new RegistryAttribute(syncObjectAvailable, outputLength);
        }

        /// <summary>
        /// The FileSite passes through as given; only the int is mapped before parentMessage sees
        /// it.
        /// </summary>
        internal override FileSite EnableReference(FileSite syncObjectAvailable, int outputLength)
        {
            return parentMessage.EnableReference(syncObjectAvailable, previousVariable.QuoteOptions(outputLength));
        }

        internal override FileSite DisposeMemory(FileSite syncObjectAvailable, int outputLength)
        {
            return parentMessage.DisposeMemory(syncObjectAvailable, previousVariable.QuoteOptions(outputLength));
        }

        /// <summary>
        /// In every single-int override, parentMessage receives only the mapped value, never the
        /// caller's original.
        /// </summary>
        internal override int AllocateClient(int syncObjectAvailable)
        {
            return parentMessage.AllocateClient(previousVariable.QuoteOptions(syncObjectAvailable));
        }

        internal override int FormatGroup(int syncObjectAvailable)
        {
            return parentMessage.FormatGroup(previousVariable.QuoteOptions(syncObjectAvailable));
        }

        internal override int FormatTextFile(int syncObjectAvailable)
        {
            return parentMessage.FormatTextFile(previousVariable.QuoteOptions(syncObjectAvailable));
        }

        internal override int ToggleNetwork(int syncObjectAvailable)
        {
            return parentMessage.ToggleNetwork(previousVariable.QuoteOptions(syncObjectAvailable));
        }

        internal override int SaveAspect(int syncObjectAvailable)
        {
            return parentMessage.SaveAspect(previousVariable.QuoteOptions(syncObjectAvailable));
        }

        internal override int TestResource(int syncObjectAvailable)
        {
            return parentMessage.TestResource(previousVariable.QuoteOptions(syncObjectAvailable));
        }

        internal override int DetachTextFile(int syncObjectAvailable)
        {
            return parentMessage.DetachTextFile(previousVariable.QuoteOptions(syncObjectAvailable));
        }

        internal override int DetachIcon(int syncObjectAvailable)
        {
            return parentMessage.DetachIcon(previousVariable.QuoteOptions(syncObjectAvailable));
        }

        /// <summary>
        /// With two ints, only the second is mapped and the first reaches parentMessage untouched.
        /// Swapping the argument order would change which value goes through QuoteOptions.
        /// </summary>
        internal override int SearchVector(int syncObjectAvailable, int outputLength)
        {
            return parentMessage.SearchVector(syncObjectAvailable, previousVariable.QuoteOptions(outputLength));
        }

        /// <summary>
        /// Same rule as SearchVector: the first int is unchanged and the second is mapped.
        /// </summary>
        internal override int DeployXmlFile(int syncObjectAvailable, int outputLength)
        {
            return parentMessage.DeployXmlFile(syncObjectAvailable, previousVariable.QuoteOptions(outputLength));
        }
    }
}
