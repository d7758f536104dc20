/*
 * Collects every operator of a page's content into a list that callers read after Apply, while the
 * output keeps only form XObject draws. Apply prepares a new output stream and operator list and
 * calls Setup. It then parses the page's /Contents through a TransformContentParser, which hands
 * each parsed operator to TransformOperator, and finishes with CleanUp.
 */
using System.Collections.Generic;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Imaging;
using Mivoza.Pdf.Internal;
using Mivoza.Pdf.Transforms;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Records every operator on the page into Operators, and passes through only form XObject
    /// display operators.
    /// </summary>
    class PdfExtractOperatorsTransform : PdfPageTransform
    {
		/// <summary>
		/// Created only in the constructor and never cleared, so a second Apply adds to the
		/// operators recorded by the first.
		/// </summary>
		PdfContentStreamOperatorCollection operators;
        
        internal PdfExtractOperatorsTransform()
        {
			this.operators = new PdfContentStreamOperatorCollection();
        }

		internal PdfContentStreamOperatorCollection Operators
		{
			get { return this.operators; }
		}

		internal override void Apply()
        {
            this.transformedStreams.Push(new PdfBlockStream());
            this.outputOperators = new List<PdfContentStreamOperator>();
            this.Setup();

            // A /Contents array or a single /Contents stream is parsed here.
            PdfCosArray pageContent = this.context.ContentStreamContainer[PdfNames.Contents] as PdfCosArray;
            // One parser is shared by all streams in the array, and HandleEndParsing is called
            // once after the last one. Entries that are not streams are skipped.
            if (pageContent != null)
            {
               TransformContentParser invoker = new TransformContentParser(this);
               invoker.Context = this.context;

               for (int i = 0; i < pageContent.Length; i++)
               {
                  PdfCosStream contentStream = pageContent[i] as PdfCosStream;
                  if (contentStream != null)
                  {
                     invoker.ParseContent(contentStream.DecodedStream, false, false);
                  }
               }

               invoker.HandleEndParsing();
            }
            else
            {
               // When /Contents is absent, or is neither an array nor a stream, nothing is parsed,
               // but CleanUp still runs.
               PdfCosStream singleContent = this.context.ContentStreamContainer[PdfNames.Contents] as PdfCosStream;
               if (singleContent != null)
               {
                  TransformContentParser invoker = new TransformContentParser(this);
                  invoker.Context = this.context;
                  invoker.ParseContent(singleContent.DecodedStream, false, false);
                  invoker.HandleEndParsing();
               }
            }

            this.CleanUp();
        }

        protected override void TransformOperator(PdfContentStreamOperator input, List<PdfContentStreamOperator> output)
        {
			// Recording happens before the type test, so operators left out of the output still
			// appear in Operators.
			this.operators.Add(input);

            PdfDisplayFormXObjectOperator displayFormOp = input as PdfDisplayFormXObjectOperator;
            if (displayFormOp != null)
            {
                output.Add(displayFormOp);
            }
        }
    }
}
