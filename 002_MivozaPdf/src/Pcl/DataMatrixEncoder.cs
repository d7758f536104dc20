/*
 * Base encoder; Encode returns null unless a subclass overrides it.
 */
namespace Mivoza.Pdf.Pcl
{
    internal class DataMatrixEncoder
    {
        public DataMatrixEncoder()
        {
        }
		
        internal virtual byte [] Encode(byte [] data)
        {
            return null;
        }
    }
}
