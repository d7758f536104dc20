/*
 * Adds two flags to the text extraction context: whether image data is included and whether
 * graphic containers are kept. It is built over the same resources dictionary that it passes to
 * the base.
 */
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Content;

namespace Mivoza.Pdf.Pcl
{
	internal class ContentExtractionContext : TextExtractionContext
	{
		private bool includeImageData;

		private bool keepGraphicContainers;

		internal bool IncludeImageData
		{
			get
			{
				return includeImageData;
			}
			set
			{
				includeImageData = value;
			}
		}

		internal bool KeepGraphicContainers
		{
			get
			{
				return keepGraphicContainers;
			}
			set
			{
				keepGraphicContainers = value;
			}
		}

		internal ContentExtractionContext(PdfCosDictionary resources)
			: base(resources)
		{
		}
	}
}
