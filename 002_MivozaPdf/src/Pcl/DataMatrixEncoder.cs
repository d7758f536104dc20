namespace Mivoza.Pdf.Pcl
{
    internal class DataMatrixEncoder
    {
        public DataMatrixEncoder()
        {
        }
		
        internal virtual byte [] RebuildQueue(byte [] data)
        {
            return null;
        }
    }
}
