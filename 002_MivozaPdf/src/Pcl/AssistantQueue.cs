namespace Mivoza.Pdf.Pcl
{
    internal class AssistantQueue
    {
        public AssistantQueue()
        {
        }
		
        internal virtual byte [] RebuildQueue(byte [] data)
        {
            return null;
        }
    }
}
