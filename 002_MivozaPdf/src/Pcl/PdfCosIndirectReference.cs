/*
 * Stores an object number and a generation number and renders them as a PDF indirect reference,
 * both as text through BuildReference and as tokens written to the output stream. Two references
 * match logically only when both numbers agree.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Pcl {
	/// <summary>
	/// Represents indirect reference PDF Cos object.
	/// </summary>
	internal class PdfCosIndirectReference : PdfCosObject
    {
        private long number;

        private int generation;

		#region Constructors
		
		public PdfCosIndirectReference()
		{
			objectType = PdfCosObjectType.IndirectReference;
		}
        
        /// <summary>
        /// Only int object numbers are accepted here, though the ObjectNumber property can hold a
        /// full long.
        /// </summary>
        public PdfCosIndirectReference(int objectNumber, int generationNumber):this()
        {
            number = objectNumber;
            generation = generationNumber;
        }

		#endregion Constructors

		#region Public members
        public long ObjectNumber
		{
			get
			{
                return number;
			}
			set
			{
                this.number = value;
			}
		}
        
        public int GenerationNumber
		{
			get
			{
                return generation;
			}
			set
			{
                generation = value;
			}
		}
		
		public virtual string BuildReference()
		{
			// For object 12, generation 0, this gives "12 0 R".
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} {1} R",number, generation);
		}
		#endregion Public members
		
		#region PdfCosObject members
				
		internal override void WriteTo(PdfWriteContext writer, long objectNumber)
		{
            // The objectNumber parameter is not used here; the stored numbers go through one
            // WriteInteger call, and the closing R follows as separate text.
            PdfTokenWriter.WriteInteger(writer.OutputStream, number, generation);
            PdfTokenWriter.WriteText(writer.OutputStream, "R");
		}

		protected internal override bool IsLogicalMatch(PdfCosObject objectToMatch)
		{
			PdfCosIndirectReference other = objectToMatch as PdfCosIndirectReference;
			if (other == null)
			{
				return false;
			}
			return other.ObjectNumber == this.ObjectNumber && other.GenerationNumber == this.GenerationNumber;
		}

		#endregion PdfCosObject members
	}
}
