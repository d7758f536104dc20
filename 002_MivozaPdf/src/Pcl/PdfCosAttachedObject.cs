/*
 * Carries an arbitrary object inside the COS tree without emitting it: BuildReference and WriteTo
 * both yield only the null keyword, whatever AttachedObject holds.
 */
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Pcl {
	/// <summary>
	/// Represents null  object.
	/// </summary>
	internal class PdfCosAttachedObject : PdfCosObject
    {
        /// <summary>
        /// Can also be set after construction through AttachedObject.
        /// </summary>
        private object attachedObject;

		internal PdfCosAttachedObject() { }

        internal PdfCosAttachedObject(object attached)
        {
            attachedObject = attached;
        }
		
		#region PdfCosObject members
				
		internal object AttachedObject 
		{
			get
			{
				return attachedObject;
			}
			set
			{
				this.attachedObject = value;
			}
		}
		
		public virtual string BuildReference()
		{
			return "null";
		}
		
		internal override void WriteTo(PdfWriteContext writer, long objectNumber)
		{
			PdfTokenWriter.WriteText(writer.OutputStream, "null");
		}
		#endregion PdfCosObject members
    }
}
