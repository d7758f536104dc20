using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// One entry of the cross-reference table: where an object lies in the file ('n' an offset, 'o' the
    /// number of the object stream that holds it, 'f' a free entry), its generation, and the object once
    /// it has been loaded.
    /// </summary>
    internal class CrossReferenceEntry
    {
        private long offset;
        private int generation;
        private char entryType;
        private PdfCosObject loadedObject;

        internal CrossReferenceEntry(long offset, int generation, char entryType)
        {
            this.offset = offset;
            this.generation = generation;
            this.entryType = entryType;
        }

        internal CrossReferenceEntry(CrossReferenceEntry entry)
        {
            this.offset = entry.offset;
            this.generation = entry.generation;
            this.entryType = entry.entryType;
            this.loadedObject = entry.loadedObject;
        }

        /// <summary>
        /// The loaded object, or null while it has not been read.
        /// </summary>
        internal PdfCosObject LoadedObject
        {
            get { return loadedObject; }
            set { loadedObject = value; }
        }

        /// <summary>
        /// The entry type: 'n' in use, 'o' in an object stream, 'f' free.
        /// </summary>
        internal char EntryType
        {
            get { return entryType; }
        }

        /// <summary>
        /// The byte offset of the object, or for an 'o' entry the number of its object stream.
        /// </summary>
        internal long Offset
        {
            get { return offset; }
        }
    }
}
