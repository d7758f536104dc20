/*
 * Runs a container's operators through an overridable rewrite step and stores the result as the
 * container's content. Apply parses each content stream with a TransformContentParser, which calls
 * ProcessOperator once per operator. TransformOperator may replace each operator with zero or more
 * operators, which are then written into the buffer on top of transformedStreams. Forms and tiling
 * patterns used by kept operators are transformed recursively through TransformNested.
 */
using System;
using Mivoza.Pdf.Pcl;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Transforms
{

	public class PdfPageTransform
	{

		protected List<PdfContentStreamOperator> outputOperators;
		protected PdfContentStreamContainer context;
		/// <summary>
		/// One buffer per container being transformed; nested Apply calls push their own, so nested
		/// output never lands in the outer stream.
		/// </summary>
		protected Stack<PdfBlockStream> transformedStreams;
		protected byte[] workBuffer;
		/// <summary>
		/// Containers now being transformed, compared by reference, so a form that draws itself
		/// cannot recurse forever.
		/// </summary>
		private List<object> openContainers;

		public PdfPageTransform()
		{
			transformedStreams = new Stack<PdfBlockStream>();
			workBuffer = new byte[4096];
			openContainers = new List<object>();
		}

		private void TransformNested(PdfContentStreamContainer nested)
		{
			// Leaves the list once its Apply ends, so a container drawn twice in a row is
			// transformed each time; finally restores state even when Apply throws.
			var key = nested.ContentStreamContainer;
			for (int i = 0; i < openContainers.Count; i++)
			{
				if (object.ReferenceEquals(openContainers[i], key))
				{
					return;
				}
			}
			openContainers.Add(key);
			var lastContext = context;
			context = nested;
			try
			{
				Apply();
			}
			finally
			{
				context = lastContext;
				openContainers.RemoveAt(openContainers.Count - 1);
			}
		}

		public PdfContentStreamContainer Context
		{
			get
			{
				return context;
			}
			internal set
			{
			context = value;
		}
		}

		internal virtual void Apply()
		{
			
			transformedStreams.Push(new PdfBlockStream());
			outputOperators = new List<PdfContentStreamOperator>();
			Setup();
			// When /Contents is absent, the container's own dictionary is treated as the stream.
			var contentArray = context.ContentStreamContainer[PdfNames.Contents] as PdfCosArray;
			if (contentArray == null)
			{
				contentArray = new PdfCosArray();
				if (context.ContentStreamContainer[PdfNames.Contents] != null)
				{
					contentArray.Add(context.ContentStreamContainer[PdfNames.Contents]);
				}
				else
				{
					contentArray.Add(Context.ContentStreamContainer);
				}
			}
			if(contentArray != null)
			{
				var defInvoker = new TransformContentParser(this);
				defInvoker.Context = context;
				PdfCosStream stream = null;
				for (int h = 0; h < contentArray.Length; h++)
				{
					stream = contentArray[h] as PdfCosStream;
					if (stream != null)
					{
						defInvoker.ParseContent(stream.DecodedStream, false ,false);
					}
				}
				defInvoker.HandleEndParsing();
			}
			var ownerStream = transformedStreams.Pop();
			PdfCosName opName = null;
			// Output of 16 bytes or less stays uncompressed, and opName stays null.
			if(ownerStream.Length > 16)
			{
				ownerStream = StreamFilters.FlateEncode(ownerStream);
				opName = PdfNames.FlateDecode;
			}
			// Pages get one new stream replacing all previous ones; otherwise the container's own
			// data and filter are replaced.
			if(context.ContentStreamContainer[PdfNames.Contents] != null || context is PdfPage)
			{
				PdfCosStream stream0 = new PdfCosStream();
				stream0[PdfNames.Filter] = opName;
				stream0.InternalStream = ownerStream;
				context.ContentStreamContainer[PdfNames.Contents] = stream0;
				(context as PdfPage).CreateContentLayers();
			}
			else
			{
				(context.ContentStreamContainer as PdfCosStream).InternalStream = ownerStream;
				context.ContentStreamContainer[PdfNames.Filter] = opName;
			}
			CleanUp();
		}

		internal void ProcessOperator(PdfContentStreamOperator contentOperator)
		{
			contentOperator.Context = context;
			TransformOperator(contentOperator ,outputOperators);
			PdfBlockStream stream = transformedStreams.Peek();
			int num = 0;
			for (num = 0; num < outputOperators.Count; num++)
			{
				outputOperators[num].Write(stream);
				// Each operator ends with a line feed (byte 10).
				stream.WriteByte((byte)10);
			}
			var form = contentOperator as PdfDisplayFormXObjectOperator;
			// A form is followed only if the transform kept an operator. The nested Apply assigns
			// a new outputOperators list.
			if ((form != null) && (outputOperators.Count > 0))
			{
				outputOperators.Clear();
				TransformNested(form.FormXObject);
			}
			var sscn = contentOperator as PdfSetStrokeColorNOperator;
			// Followed only when this exact instance survived and names a pattern; only tiling
			// patterns are transformed.
			if ((sscn != null) && (outputOperators.IndexOf(sscn) != -1) && (sscn.PatternID != null))
			{
				var resource = context.GetPatternResource(sscn.PatternID);
				var tiling = PdfPattern.Create(resource) as PdfTilingPattern;
				if (tiling != null)
				{
					outputOperators.Clear();
					TransformNested(tiling.PatternContainer);
				}
			}
			var sfcn = contentOperator as PdfSetFillColorNOperator;
			if ((sfcn != null) && (outputOperators.IndexOf(sfcn) != -1) && (sfcn.PatternID != null))
			{
				var resource = context.GetPatternResource(sfcn.PatternID);
				var tiling = PdfPattern.Create(resource) as PdfTilingPattern;
				if (tiling != null)
				{
					outputOperators.Clear();
					TransformNested(tiling.PatternContainer);
				}
			}
			outputOperators.Clear();
		}

		/// <summary>
		/// Overrides may add nothing to drop the operator, or several to replace it.
		/// </summary>
		protected virtual void TransformOperator(PdfContentStreamOperator input, List<PdfContentStreamOperator> output)
		{
			output.Add(input);
		}

		protected virtual void Setup()
		{
		}

		protected virtual void CleanUp()
		{
		}

	}

}
