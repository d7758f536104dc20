/*
 * Lists the fourteen standard stamp names as string constants and tells whether a given string is
 * one of them. The stamp annotation uses that check to decide whether a name or opacity change
 * rebuilds its appearance.
 */
namespace Mivoza.Pdf.Annotations
{
	public class PdfRubberStampAnnotationName
	{
		public const string Approved = "Approved";
		public const string AsIs = "AsIs";
		public const string Confidential = "Confidential";
		public const string Departmental = "Departmental";
		public const string Draft = "Draft";
		public const string Experimental = "Experimental";
		public const string Expired = "Expired";
		public const string Final = "Final";
		public const string ForComment = "ForComment";
		public const string ForPublicRelease = "ForPublicRelease";
		public const string NotApproved = "NotApproved";
		public const string NotForPublicRelease = "NotForPublicRelease";
		public const string Sold = "Sold";
		public const string TopSecret = "TopSecret";

		/// <summary>
		/// The private constructor means code outside the class can use only the constants and the
		/// static check.
		/// </summary>
		private PdfRubberStampAnnotationName()
		{
		}

		/// <summary>
		/// Returns true only on an exact, case-sensitive match: "Draft" passes, while "draft", "
		/// Draft" or null return false.
		/// </summary>
		internal static bool RebuildQueue(string target)
		{
			return target == PdfRubberStampAnnotationName.Approved ||
			target == PdfRubberStampAnnotationName.AsIs ||
			target == PdfRubberStampAnnotationName.Confidential ||
			target == PdfRubberStampAnnotationName.Departmental ||
			target == PdfRubberStampAnnotationName.Draft ||
			target == PdfRubberStampAnnotationName.Experimental ||
			target == PdfRubberStampAnnotationName.Expired ||
			target == PdfRubberStampAnnotationName.Final ||
			target == PdfRubberStampAnnotationName.ForComment ||
			target == PdfRubberStampAnnotationName.ForPublicRelease ||
			target == PdfRubberStampAnnotationName.NotApproved ||
			target == PdfRubberStampAnnotationName.NotForPublicRelease ||
			target == PdfRubberStampAnnotationName.Sold ||
			target == PdfRubberStampAnnotationName.TopSecret;
		}
	}
}
