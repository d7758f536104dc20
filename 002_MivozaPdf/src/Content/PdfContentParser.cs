/*
 * Tokenizes a PDF page content stream and hands each operator, with the operands gathered before
 * it, to overridable hooks. It also gives subclasses helpers that update a graphics state and look
 * up named resources. ParseContent pulls tokens in a loop. Numbers go into a fixed double array
 * whose slot 0 holds their count, and names, strings, arrays and dictionaries go into a list of
 * cos objects. Each keyword calls HandleOperator and then empties both stores. Resource lookups
 * walk from a container dictionary up its Parent links. HandleInlineImage reads from the shared
 * objectParser, so it can run only while ParseContent is active.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Exceptions;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Imaging;
using Mivoza.Pdf.Graphics.Operators;
using System.ComponentModel;
using Mivoza.Pdf.Graphics.Text;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Content
{
	/// <summary>
	/// Represents the parser of the page content stream.
	/// </summary>
	public class PdfContentParser
	{
		/// <summary>
		/// The graphics state stack.
		/// </summary>
		protected Stack<PdfGraphicsState> graphicsState;

		/// <summary>
		/// The content stream parser.
		/// </summary>
		internal PdfObjectParser objectParser;

		/// <summary>
		/// Indicates whether parsing should stop.
		/// </summary>
		private volatile bool stopRequested;

		/// <summary>
		/// The start position of the current operator.
		/// </summary>
		protected long operatorStartIndex;

		/// <summary>
		/// The end position of the current operator.
		/// </summary>
		protected long operatorEndIndex;

		/// <summary>
		/// The cos object operands.
		/// </summary>
		private List<PdfCosObject> operandsList;

		/// <summary>
		/// The double operands; the first element holds their count.
		/// </summary>
		private double[] doubleOperands;

		/// <summary>
		/// The token buffer.
		/// </summary>
		protected byte[] workBuffer;

		/// <summary>
		/// Initializes a new instance of the PdfContentParser class.
		/// </summary>
		public PdfContentParser()
		{
			// The stack starts with one state, so handlers can read the current state before any
			// state has been saved.
			graphicsState = new Stack<PdfGraphicsState>();
			graphicsState.Push(new PdfGraphicsState());

			operandsList = new List<PdfCosObject>();
			// Slot 0 counts the numeric operands, which leaves 64 slots for numbers; ParseContent
			// throws rather than store a 65th.
			doubleOperands = new double[65];
			doubleOperands[0] = 0;

			stopRequested = false;

			// Each token's bytes land in this shared buffer and are decoded or copied out before
			// the next token overwrites them.
			workBuffer = new byte[16384];
		}

		/// <summary>
		/// Initializes a new instance of the PdfContentParser class.
		/// </summary>
		/// <param name="initialGraphicsState">A initial graphics state.</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public PdfContentParser(PdfGraphicsState initialGraphicsState)
		{
			graphicsState = new Stack<PdfGraphicsState>();
			// A new PdfGraphicsState is built from the argument, so the pushed object is a
			// different instance from the one the caller passed in.
			graphicsState.Push(new PdfGraphicsState(initialGraphicsState));

			operandsList = new List<PdfCosObject>();
			doubleOperands = new double[65];
			doubleOperands[0] = 0;

			// stopRequested is not assigned here, so it keeps the bool default of false.
			workBuffer = new byte[16384];
		}

		/// <summary>
		/// Gets or sets a context.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public object Context
		{
			get
			{
				// The parser itself never reads this value; it is only stored for the use of
				// subclasses and callers.
				return context;
			}
			set
			{
				context = value;
			}
		}

		/// <summary>
		/// The context.
		/// </summary>
		protected object context;

		/// <summary>
		/// Parses content stream.
		/// </summary>
		/// <param name="stream">A content stream.</param>
		/// <param name="clearOperandsList">Indicates whether to clear operands list.</param>
		/// <param name="notifyEndParsing">Indicates whether to call HandleEndParsing method afer parsing stream.</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public void ParseContent(PdfStream stream, bool clearOperandsList, bool notifyEndParsing)
        {
			PdfTokenType token = 0;
			int tokenLength = 0;
			bool endOfStream = false;

			// Both positions restart at 0 for each stream, so the first operator's span starts at
			// the beginning of this stream.
			operatorStartIndex = operatorEndIndex = 0; 

			// When false, operands left over from a previous call are kept and count toward the
			// first operator found in this stream.
			if (clearOperandsList == true)
			{
				operandsList.Clear();
				doubleOperands[0] = 0;
			}

			PdfCosObject operand = null;

			// Each call creates a new object parser over the given stream. It is cleared at the
			// end, so HandleOperator overrides and HandleInlineImage can use it only during this
			// call.
			objectParser = new PdfObjectParser(stream);

			while (endOfStream == false)
			{
				// Stop is checked once per token, and the field is volatile so a request from
				// another thread is seen here. The operator being handled finishes before the loop
				// exits.
				if(stopRequested == true)
				{
					break;
				}

				tokenLength = objectParser.Tokenizer.NextToken(workBuffer, out token);

				// A negative length from the tokenizer is treated as malformed content and aborts
				// parsing.
				if (tokenLength < 0)
				{
					throw new PdfInvalidPageContentException("Invalid token in page content stream.");
				}

				switch (token)
				{
					case PdfTokenType.EndStream:
					case PdfTokenType.EndOfFile:
						endOfStream = true;
						break;
					case PdfTokenType.ArrayStart:
						// The object parser reads the whole array or dictionary, consuming its
						// nested tokens, so each composite adds exactly one operand to the list.
						operand = objectParser.ReadArray(workBuffer, 0, 0);
						operandsList.Add(operand);
						break;
					case PdfTokenType.DictionaryStart:
						operand = objectParser.ReadDictionary(workBuffer, 0, 0);
						operandsList.Add(operand);
						break;
					case PdfTokenType.Name:
						// The tokenizer returns name bytes without the leading slash. The slash is
						// prepended and the bytes are decoded as WinAnsi so the result matches the
						// slash-prefixed form used by PdfNames, for example "/Font".
						operand = PdfNames.GetMatchingName("/" + PdfWinAnsiEncoding.Instance.Decode(workBuffer, 0, tokenLength));
						operandsList.Add(operand);
						break;
					case PdfTokenType.Integer:
					case PdfTokenType.Real:
						// Example: after 64 numbers doubleOperands[0] is 64, and 64 + 1 >= 65, so
						// a 65th number throws instead of writing past the array.
						if (doubleOperands[0] + 1 >= doubleOperands.Length)
						{
							throw new PdfInvalidPageContentException("Too many operands in page content stream.");
						}

						// The count is incremented before it is used as an index, so the first
						// number goes into slot 1 and slot n holds the n-th number.
						doubleOperands[0] = doubleOperands[0] + 1;
						doubleOperands[(int) doubleOperands[0]] = PdfValueConverter.ParseNumber(workBuffer, 0, tokenLength);
						break;
					case PdfTokenType.String:
						// The bytes are copied because workBuffer is reused by the next token.
						byte[] bytes = new byte[tokenLength];
						Array.Copy(workBuffer, bytes, tokenLength);

						operand = new PdfCosString();
						(operand as PdfCosString).BinaryValue = bytes;

						operandsList.Add(operand);
						break;
					case PdfTokenType.Keyword:
						// The new start is the previous operator's end. The span therefore runs
						// from just after the previous operator through this keyword and includes
						// this operator's operands.
						operatorStartIndex = operatorEndIndex;
						operatorEndIndex = stream.Position;

						PdfContentStreamOperatorType operatorType = PdfContentStreamOperator.GetOperatorTypeFromBytes(workBuffer, tokenLength);

						// The handler receives the shared array and list, which are cleared right
						// after it returns; a handler that needs the operands later must copy
						// them.
						HandleOperator(operatorType, doubleOperands, operandsList);

						operandsList.Clear();
						doubleOperands[0] = 0;

						break;
					// These token types add no operand and do not end the loop; they are skipped.
					case PdfTokenType.StartXref:
						break;
					case PdfTokenType.Xref:
						break;
					case PdfTokenType.Error:
						break;
					case PdfTokenType.DictionaryEnd:
						break;
				}
			}

			// A stopped parse does not get the completion callback, even when notifyEndParsing is
			// true.
			if ((notifyEndParsing == true) && (stopRequested == false))
			{
				HandleEndParsing();
			}

			objectParser = null;
		}

		/// <summary>
		/// Process parsed operator.
		/// </summary>
        /// <param name="op">An operator.</param>
		/// <param name="doubleOperands">An array of double operands.</param>
		/// <param name="objectOperands">A list of cos object operands in stack order (bottom up).</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public virtual void HandleOperator(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
		{
		}

		/// <summary>
		/// Called on parsing completeness.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public virtual void HandleEndParsing()
		{
		}

		/// <summary>
		/// Stop parsing.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public void Stop()
		{
			// This only sets the flag, which ParseContent checks before each token. Nothing in
			// this class resets the flag, so later ParseContent calls on this instance exit before
			// reading a token.
			stopRequested = true;
		}

		/// <summary>
		/// Saved states are discarded, and the given object itself becomes the only state on the
		/// stack. Unlike the constructor, no new instance is made, so later changes show up in the
		/// caller's object.
		/// </summary>
		internal void ResetGraphicsState(PdfGraphicsState state)
		{
			graphicsState.Clear();

			graphicsState.Push(state);
		}

		#region Helper Methods

		/// <summary>
		/// Checks the numeric count in slot 0 and the object operands against what each listed
		/// operator expects; operators not listed return true. Numbers and objects are stored
		/// separately, so their relative order is not checked. Example: "1 0 0 1 0 0 cm" leaves a
		/// count of 6 and no objects, which passes ConcatenateMatrix.
		/// </summary>
		protected bool IsValidOperator(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
		{
            bool result = true;

			switch (op)
            { 
				case PdfContentStreamOperatorType.ShowText4:
				{
					// Unlike the other text-showing cases, this one requires two numbers as well
					// as the string.
					result = ((doubleOperands[0] == 2) && (objectOperands.Count == 1) && (objectOperands[0] is PdfCosString));
					break;
				}
				case PdfContentStreamOperatorType.ShowText3:
				{
					result = ((doubleOperands[0] == 0) && (objectOperands.Count == 1) && (objectOperands[0] is PdfCosString));
					break;
				}
				case PdfContentStreamOperatorType.ShowText2:
				{
					result = ((doubleOperands[0] == 0) && (objectOperands.Count == 1) && (objectOperands[0] is PdfCosArray));
					break;
				}
				case PdfContentStreamOperatorType.SetTextFontAndSize:
				{
					// Example: "/F1 12 Tf" stores 12 as the single number and /F1 as the single
					// object, so it passes.
					result = ((doubleOperands[0] == 1) && (objectOperands.Count == 1) && (objectOperands[0] is PdfCosName));
					break;
				}
				case PdfContentStreamOperatorType.ShowText:
				{
					result = ((doubleOperands[0] == 0) && (objectOperands.Count == 1) && (objectOperands[0] is PdfCosString));
					break;
				}
				case PdfContentStreamOperatorType.SetFlatnessTolerance:
				{
					result = ((doubleOperands[0] == 1) && (objectOperands.Count == 0));
					break;
				}
				case PdfContentStreamOperatorType.SetCharacterSpacing:
				{
					result = ((doubleOperands[0] == 1) && (objectOperands.Count == 0));
					break;
				}
				case PdfContentStreamOperatorType.CCurveTo:
				{
					result = ((doubleOperands[0] == 6) && (objectOperands.Count == 0));
					break;
				}
				case PdfContentStreamOperatorType.DisplayXObject:
				{
					result = ((doubleOperands[0] == 0) && (objectOperands.Count == 1) && (objectOperands[0] is PdfCosName));
					break;
				}
				case PdfContentStreamOperatorType.ConcatenateMatrix:
				{
					result = ((doubleOperands[0] == 6) && (objectOperands.Count == 0));
					break;
				}
				case PdfContentStreamOperatorType.LineTo:
				{
					result = ((doubleOperands[0] == 2) && (objectOperands.Count == 0));
					break;
				}
				case PdfContentStreamOperatorType.MoveTextPosition:
				{
					result = ((doubleOperands[0] == 2) && (objectOperands.Count == 0));
					break;
				}
				case PdfContentStreamOperatorType.MoveTextPositionSetLeading:
				{
					result = ((doubleOperands[0] == 2) && (objectOperands.Count == 0));
					break;
				}
				case PdfContentStreamOperatorType.MoveTo:
				{
					result = ((doubleOperands[0] == 2) && (objectOperands.Count == 0));
					break;
				}
				case PdfContentStreamOperatorType.VCurveTo:
				{
					result = ((doubleOperands[0] == 4) && (objectOperands.Count == 0));
					break;
				}
				case PdfContentStreamOperatorType.SetLineWidth:
				{
					result = ((doubleOperands[0] == 1) && (objectOperands.Count == 0));
					break;
				}
				case PdfContentStreamOperatorType.YCurveTo:
				{
					result = ((doubleOperands[0] == 4) && (objectOperands.Count == 0));
					break;
				}
				case PdfContentStreamOperatorType.SetCmykStroke:
				{
					result = ((doubleOperands[0] == 4) && (objectOperands.Count == 0));
					break;
				}
				case PdfContentStreamOperatorType.SetCmykFill:
				{
					result = ((doubleOperands[0] == 4) && (objectOperands.Count == 0));
					break;
				}
				case PdfContentStreamOperatorType.SetFillColorSpace:
				{
					result = ((doubleOperands[0] == 0) && (objectOperands.Count == 1) && (objectOperands[0] is PdfCosName));
					break;
				}
				case PdfContentStreamOperatorType.SetGrayFill:
				{
					result = ((doubleOperands[0] == 1) && (objectOperands.Count == 0));
					break;
				}
				case PdfContentStreamOperatorType.SetGrayStroke:
				{
					result = ((doubleOperands[0] == 1) && (objectOperands.Count == 0));
					break;
				}
				case PdfContentStreamOperatorType.SetLineCap:
				{
					result = ((doubleOperands[0] == 1) && (objectOperands.Count == 0));
					break;
				}
				case PdfContentStreamOperatorType.SetLineJoin:
				{
					result = ((doubleOperands[0] == 1) && (objectOperands.Count == 0));
					break;
				}
				case PdfContentStreamOperatorType.SetMiterLimit:
				{
					result = ((doubleOperands[0] == 1) && (objectOperands.Count == 0));
					break;
				}
				case PdfContentStreamOperatorType.SetRgbStroke:
				{
					result = ((doubleOperands[0] == 3) && (objectOperands.Count == 0));
					break;
				}
				case PdfContentStreamOperatorType.SetStrokeColorSpace:
				{
					result = ((doubleOperands[0] == 0) && (objectOperands.Count == 1) && (objectOperands[0] is PdfCosName));
					break;
				}
				case PdfContentStreamOperatorType.SetTextLeading:
				{
					result = ((doubleOperands[0] == 1) && (objectOperands.Count == 0));
					break;
				}
				case PdfContentStreamOperatorType.SetTextMatrix:
				{
					result = ((doubleOperands[0] == 6) && (objectOperands.Count == 0));
					break;
				}
				case PdfContentStreamOperatorType.SetTextRendering:
				{
					result = ((doubleOperands[0] == 1) && (objectOperands.Count == 0));
					break;
				}
				case PdfContentStreamOperatorType.SetTextRise:
				{
					result = ((doubleOperands[0] == 1) && (objectOperands.Count == 0));
					break;
				}
				case PdfContentStreamOperatorType.SetWordSpacing:
				{
					result = ((doubleOperands[0] == 1) && (objectOperands.Count == 0));
					break;
				}
				case PdfContentStreamOperatorType.SetTextHorizontalScaling:
				{
					result = ((doubleOperands[0] == 1) && (objectOperands.Count == 0));
					break;
				}
				case PdfContentStreamOperatorType.Rectangle:
				{
					result = ((doubleOperands[0] == 4) && (objectOperands.Count == 0));
					break;
				}
				case PdfContentStreamOperatorType.SetRgbFill:
				{
					result = ((doubleOperands[0] == 3) && (objectOperands.Count == 0));
					break;
				}
				case PdfContentStreamOperatorType.SetGraphicsState:
				{
					result = ((doubleOperands[0] == 0) && (objectOperands.Count == 1) && (objectOperands[0] is PdfCosName));
					break;
				}
				case PdfContentStreamOperatorType.SetShading:
				{
					result = ((doubleOperands[0] == 0) && (objectOperands.Count == 1) && (objectOperands[0] is PdfCosName));
					break;
				}
            }

			return result;
        }

		/// <summary>
		/// Searches the container's Resources /Font dictionary, then each Parent in turn, and
		/// returns the first entry under fontID that is a dictionary. Returns null when the chain
		/// ends without a match or the container is null.
		/// </summary>
		protected PdfCosDictionary FindFontInResources(PdfCosDictionary containerDictionary, PdfCosName fontID)
		{
			PdfCosDictionary fontDictionary = null;

			while (containerDictionary != null)
			{
				PdfCosDictionary resources = containerDictionary[PdfNames.Resources] as PdfCosDictionary;

				if (resources != null)
				{
					PdfCosDictionary fonts = resources[PdfNames.Font] as PdfCosDictionary;

					if (fonts != null)
					{
						// An entry that exists but is not a dictionary gives null here, and the
						// search continues with the parent.
						fontDictionary = fonts[fontID] as PdfCosDictionary;
					}
				}

				if (fontDictionary != null)
				{
					break;
				}

				// The walk stops when Parent is missing or is not a dictionary.
				containerDictionary = containerDictionary[PdfNames.Parent] as PdfCosDictionary;
			}

			return fontDictionary;
		}

		protected PdfCosObject FindColorSpaceInResources(PdfCosDictionary containerDictionary, PdfCosName colorSpaceID)
		{
			// The three device color space names are returned as the name itself, with no resource
			// lookup, even if a resource shares that name.
			if ((colorSpaceID.Value == "/DeviceRGB") ||
				(colorSpaceID.Value == "/DeviceCMYK") ||
				(colorSpaceID.Value == "/DeviceGray"))
			{
				return colorSpaceID;
			}

			PdfCosObject colorSpace = null;

			while (containerDictionary != null)
			{
				PdfCosDictionary resources = containerDictionary[PdfNames.Resources] as PdfCosDictionary;

				if (resources != null)
				{
					PdfCosDictionary colorSpaces = resources[PdfNames.ColorSpace] as PdfCosDictionary;

					if (colorSpaces != null)
					{
						// Unlike the other finders, any object type is accepted here, so the
						// result may be a name, an array or another cos object.
						colorSpace = colorSpaces[colorSpaceID];
					}
				}

				if (colorSpace != null)
				{
					break;
				}

				containerDictionary = containerDictionary[PdfNames.Parent] as PdfCosDictionary;
			}

			return colorSpace;
		}

		/// <summary>
		/// Same Parent-chain walk as the other finders, through the XObject subdictionary; only
		/// entries that are streams count as a match.
		/// </summary>
		protected PdfCosStream FindXObjectInResources(PdfCosDictionary containerDictionary, PdfCosName xObjectID)
		{
			PdfCosStream xObjectStream = null;

			while (containerDictionary != null)
			{
				PdfCosDictionary resources = containerDictionary[PdfNames.Resources] as PdfCosDictionary;

				if (resources != null)
				{
					PdfCosDictionary xObjects = resources[PdfNames.XObject] as PdfCosDictionary;

					if (xObjects != null)
					{
						xObjectStream = xObjects[xObjectID] as PdfCosStream;
					}
				}

				if (xObjectStream != null)
				{
					break;
				}

				containerDictionary = containerDictionary[PdfNames.Parent] as PdfCosDictionary;
			}

			return xObjectStream;
		}

		/// <summary>
		/// Same Parent-chain walk, through the Shading subdictionary; only dictionary entries count
		/// as a match.
		/// </summary>
		protected PdfCosDictionary FindShadingInResources(PdfCosDictionary containerDictionary, PdfCosName shadingID)
		{
			PdfCosDictionary shadingDictionary = null;

			while (containerDictionary != null)
			{
				PdfCosDictionary resources = containerDictionary[PdfNames.Resources] as PdfCosDictionary;

				if (resources != null)
				{
					PdfCosDictionary shadings = resources[PdfNames.Shading] as PdfCosDictionary;

					if (shadings != null)
					{
						shadingDictionary = shadings[shadingID] as PdfCosDictionary;
					}
				}

				if (shadingDictionary != null)
				{
					break;
				}

				containerDictionary = containerDictionary[PdfNames.Parent] as PdfCosDictionary;
			}

			return shadingDictionary;
		}

		/// <summary>
		/// Same Parent-chain walk, through the Pattern subdictionary; only dictionary entries count
		/// as a match.
		/// </summary>
		protected PdfCosDictionary FindPatternInResources(PdfCosDictionary containerDictionary, PdfCosName patternID)
		{
			PdfCosDictionary patternDictionary = null;

			while (containerDictionary != null)
			{
				PdfCosDictionary resources = containerDictionary[PdfNames.Resources] as PdfCosDictionary;

				if (resources != null)
				{
					PdfCosDictionary patterns = resources[PdfNames.Pattern] as PdfCosDictionary;

					if (patterns != null)
					{
						patternDictionary = patterns[patternID] as PdfCosDictionary;
					}
				}

				if (patternDictionary != null)
				{
					break;
				}

				containerDictionary = containerDictionary[PdfNames.Parent] as PdfCosDictionary;
			}

			return patternDictionary;
		}

		/// <summary>
		/// Same Parent-chain walk, through the ExtGState subdictionary; only dictionary entries
		/// count as a match.
		/// </summary>
		protected PdfCosDictionary FindExtGStateInResources(PdfCosDictionary containerDictionary, PdfCosName gsID)
		{
			PdfCosDictionary graphicsStateDictionary = null;

			while (containerDictionary != null)
			{
				PdfCosDictionary resources = containerDictionary[PdfNames.Resources] as PdfCosDictionary;

				if (resources != null)
				{
					PdfCosDictionary graphicsStates = resources[PdfNames.ExtGState] as PdfCosDictionary;

					if (graphicsStates != null)
					{
						graphicsStateDictionary = graphicsStates[gsID] as PdfCosDictionary;
					}
				}

				if (graphicsStateDictionary != null)
				{
					break;
				}

				containerDictionary = containerDictionary[PdfNames.Parent] as PdfCosDictionary;
			}

			return graphicsStateDictionary;
		}

		/// <summary>
		/// Same Parent-chain walk, through the Properties subdictionary; only dictionary entries
		/// count as a match.
		/// </summary>
		protected PdfCosDictionary FindPropertyInResources(PdfCosDictionary containerDictionary, PdfCosName propertyID)
		{
			PdfCosDictionary propertyDictionary = null;

			while (containerDictionary != null)
			{
				PdfCosDictionary resources = containerDictionary[PdfNames.Resources] as PdfCosDictionary;

				if (resources != null)
				{
					PdfCosDictionary properties = resources[PdfNames.Properties] as PdfCosDictionary;

					if (properties != null)
					{
						propertyDictionary = properties[propertyID] as PdfCosDictionary;
					}
				}

				if (propertyDictionary != null)
				{
					break;
				}

				containerDictionary = containerDictionary[PdfNames.Parent] as PdfCosDictionary;
			}

			return propertyDictionary;
		}
		#endregion

		#region Graphics Handling

		protected void HandleConcatenateMatrix(PdfGraphicsState gs, double[] doubleOperands)
		{
			// Reads the six numbers from slots 1 to 6, so it expects exactly six operands, as
			// IsValidOperator checks, and changes the current CTM object in place.
			PdfMatrix matrix = new PdfMatrix(doubleOperands[1], doubleOperands[2], doubleOperands[3], doubleOperands[4], doubleOperands[5], doubleOperands[6]);
			gs.CTM.Multiply(matrix);
		}

		protected void HandleSetStrokeColorSpace(PdfGraphicsState gs, PdfCosDictionary container, PdfCosName colorSpaceID)
		{
			// The ID is recorded before the lookup, so it changes even when the name resolves
			// nowhere. In that case the color space object stays as it was, unless the name is
			// /Pattern.
			gs.StrokeColorSpaceID = colorSpaceID.Value;

			PdfCosObject colorSpace = FindColorSpaceInResources(container, colorSpaceID);

			if (colorSpace != null)
			{
				// The null check keeps ResourceName from being set when no color space object is
				// produced.
				gs.StrokeColorSpace = PdfColorSpace.CreateFromCosColorSpace(colorSpace);
				if (gs.StrokeColorSpace != null)
				{
					gs.StrokeColorSpace.ResourceName = colorSpaceID.Value;
				}
			}
			else if (colorSpaceID.Value == "/Pattern")
			{
				// A bare /Pattern with no resource entry gets a pattern color space built with a
				// null argument, and the pattern color ID is set to the same name.
				gs.StrokePatternColorID = "/Pattern";
				
				gs.StrokeColorSpace = new PdfPatternColorSpace(null);
				gs.StrokeColorSpace.ResourceName = colorSpaceID.Value;
			}
		}

		protected void HandleSetFillColorSpace(PdfGraphicsState gs, PdfCosDictionary container, PdfCosName colorSpaceID)
		{
			// Fill-side mirror of HandleSetStrokeColorSpace, with the same ID-first order and the
			// same /Pattern handling.
			gs.FillColorSpaceID = colorSpaceID.Value;

			PdfCosObject colorSpace = FindColorSpaceInResources(container, colorSpaceID);

			if (colorSpace != null)
			{
				gs.FillColorSpace = PdfColorSpace.CreateFromCosColorSpace(colorSpace); ;
				if (gs.FillColorSpace != null)
				{
					gs.FillColorSpace.ResourceName = colorSpaceID.Value;
				}
			}
			else if (colorSpaceID.Value == "/Pattern")
			{
				gs.FillPatternColorID = "/Pattern";

				gs.FillColorSpace = new PdfPatternColorSpace(null);
				gs.FillColorSpace.ResourceName = colorSpaceID.Value;
			}
		}

		protected void HandleSetStrokeColor(PdfGraphicsState gs, double[] operands)
		{
			// Clearing the pattern ID marks the stroke color as plain components. Example: "0.2
			// 0.4 0.6 SC" gives a count of 3 and a StrokeColor of {0.2, 0.4, 0.6}.
			gs.StrokePatternColorID = "";

			gs.StrokeColor = new double[(int)operands[0]];
			System.Array.Copy(operands, 1, gs.StrokeColor, 0, gs.StrokeColor.Length);
		}

		protected void HandleSetFillColor(PdfGraphicsState gs, double[] operands)
		{
			// Fill-side mirror: the pattern ID is cleared and the color is taken from slots 1 to
			// the count.
			gs.FillPatternColorID = "";

			gs.FillColor = new double[(int)operands[0]];
			System.Array.Copy(operands, 1, gs.FillColor, 0, gs.FillColor.Length);
		}

		protected void HandleSetRgbStroke(PdfGraphicsState gs, double[] operands)
		{
			// Sets a fresh DeviceRGB space. The color length comes from the count in slot 0 and is
			// not forced to three; IsValidOperator is what checks for three.
			gs.StrokeColorSpaceID = "/DeviceRGB";
			gs.StrokeColorSpace = new PdfRgbColorSpace();

			gs.StrokeColor = new double[(int)operands[0]];
			System.Array.Copy(operands, 1, gs.StrokeColor, 0, gs.StrokeColor.Length);
		}

		protected void HandleSetRgbFill(PdfGraphicsState gs, double[] operands)
		{
			gs.FillColorSpaceID = "/DeviceRGB";
			gs.FillColorSpace = new PdfRgbColorSpace();

			gs.FillColor = new double[(int)operands[0]];
			System.Array.Copy(operands, 1, gs.FillColor, 0, gs.FillColor.Length);
		}

		protected void HandleSetCmykStroke(PdfGraphicsState gs, double[] operands)
		{
			gs.StrokeColorSpaceID = "/DeviceCMYK";
			gs.StrokeColorSpace = new PdfCmykColorSpace();

			gs.StrokeColor = new double[(int)operands[0]];
			System.Array.Copy(operands, 1, gs.StrokeColor, 0, gs.StrokeColor.Length);
		}

		protected void HandleSetCmykFill(PdfGraphicsState gs, double[] operands)
		{
			// CMYK fill follows the same pattern as the other device color setters; the
			// four-component count is checked only in IsValidOperator.
			gs.FillColorSpaceID = "/DeviceCMYK";
			gs.FillColorSpace = new PdfCmykColorSpace();

			gs.FillColor = new double[(int)operands[0]];
			System.Array.Copy(operands, 1, gs.FillColor, 0, gs.FillColor.Length);
		}

		protected void HandleSetGrayStroke(PdfGraphicsState gs, double[] operands)
		{
			gs.StrokeColorSpaceID = "/DeviceGray";
			gs.StrokeColorSpace = new PdfGrayColorSpace();

			gs.StrokeColor = new double[(int)operands[0]];
			System.Array.Copy(operands, 1, gs.StrokeColor, 0, gs.StrokeColor.Length);
		}

		protected void HandleSetGrayFill(PdfGraphicsState gs, double[] operands)
		{
			gs.FillColorSpaceID = "/DeviceGray";
			gs.FillColorSpace = new PdfGrayColorSpace();

			gs.FillColor = new double[(int)operands[0]];
			System.Array.Copy(operands, 1, gs.FillColor, 0, gs.FillColor.Length);
		}

		protected void HandleSetLineWidth(PdfGraphicsState gs, double[] operands)
		{
			gs.LineWidth = operands[1];
		}

		protected void HandleSetLineCap(PdfGraphicsState gs, double[] operands)
		{
			// The number is truncated to an int before the enum cast, so 1.7 becomes 1 and -0.5
			// becomes 0.
			gs.LineCap = (PdfLineCap)(int)operands[1];
		}

		protected void HandleSetLineJoin(PdfGraphicsState gs, double[] operands)
		{
			gs.LineJoin = (PdfLineJoin)(int)operands[1];
		}

		protected void HandleSetLineDashPattern(PdfGraphicsState gs, double[] operands, List<PdfCosObject> objectOperands)
		{
			// The phase is updated only when a number is present, and the dash array only when an
			// object operand is present. Either part can change without the other.
			if (operands[0] > 0)
			{
				gs.DashPhase = operands[1];
			}

			if (objectOperands.Count > 0)
			{
				PdfCosArray array = objectOperands[0] as PdfCosArray;

				// Each array element is converted to a number in its original order.
				double[] dashPattern = new double[array.Length];

				for (int i = 0; i < dashPattern.Length; i++)
				{
					dashPattern[i] = array.GetElementAsNumber(i);
				}

				gs.DashPattern = dashPattern;
			}
		}

		protected void HandleBeginText(PdfGraphicsState gs)
		{
			// The text matrix and the line matrix both start as newly built default matrices at
			// the beginning of each text object.
			gs.Tm = new PdfMatrix();
			gs.Tlm = new PdfMatrix();
		}

		protected void HandleSetTextMatrix(PdfGraphicsState gs, double[] operands)
		{
			gs.Tm = new PdfMatrix(operands[1], operands[2], operands[3], operands[4], operands[5], operands[6]);
			// Tlm is a separate copy, so later Translate calls on Tm do not move it.
			gs.Tlm = new PdfMatrix(gs.Tm);
		}

		protected void HandleMoveTextPosition(PdfGraphicsState gs, double[] operands)
		{
			// Tm is translated in place, and Tlm then becomes a separate copy of the result.
			gs.Tm.Translate(operands[1], operands[2]);
			gs.Tlm = new PdfMatrix(gs.Tm);
		}

		protected void HandleMoveTextPositionSetLeading(PdfGraphicsState gs, double[] operands)
		{
			HandleMoveTextPosition(gs, operands);
			// Leading is the negated y offset: "0 -14 TD" moves the line down by 14 and sets
			// TextLeading to 14.
			gs.TextLeading = -operands[2];
		}

		protected void HandleMoveStartNextTextLine(PdfGraphicsState gs)
		{
			// Moves down by the leading: with TextLeading 14, Tm is translated by (0, -14).
			gs.Tm.Translate(0, -gs.TextLeading);
			gs.Tlm = new PdfMatrix(gs.Tm);
		}

		protected void HandleSetCharacterSpacing(PdfGraphicsState gs, double[] operands)
		{
			gs.CharacterSpacing = operands[1];
		}

		protected void HandleSetWordSpacing(PdfGraphicsState gs, double[] operands)
		{
			gs.WordSpacing = operands[1];
		}

		protected void HandleSetTextHorizontalScaling(PdfGraphicsState gs, double[] operands)
		{
			// The operand is a percentage, stored as a fraction: 50 becomes 0.5 and 100 becomes
			// 1.0.
			gs.HorizontalScaling = operands[1] / 100.0d;
		}

		protected void HandleSetTextLeading(PdfGraphicsState gs, double[] operands)
		{
			gs.TextLeading = operands[1];
		}

		protected void HandleSetTextRendering(PdfGraphicsState gs, double[] operands)
		{
			// Truncated to an int before the enum cast, as with line cap and join.
			gs.TextRenderingMode = (PdfTextRenderingMode)(int)operands[1];
		}

		protected void HandleSetTextRise(PdfGraphicsState gs, double[] operands)
		{
			gs.TextRise = operands[1];
		}

		protected PdfVisualImage HandleInlineImage(PdfContentStreamContainer container, PdfCosDictionary imageDictionary, bool decodeImageData)
		{
			/* inline image grammar

			BI
			<< 
			  /W 100 
			  /H 100 
				...other image dictionary entries...
				/CS [/RGB /G] % image color space - color space name or color space array
			>>
			ID (wait for token delimiter token - either space or new line)
			...image data...
			EI
			*/

			if (imageDictionary == null)
			{
				// With no dictionary passed in, it is read from the shared object parser at its
				// current position. This works only while ParseContent is running.
				imageDictionary = objectParser.ReadDictionary(workBuffer, 0, 0) as PdfCosDictionary;
			}

			// One space, CR or LF after the ID marker is consumed. If an LF follows a CR, it
			// is consumed too, so CR LF counts as a single separator. The image data begins after
			// this.
			int nextByte = objectParser.Stream.Peek();

			if ((nextByte == 32) || (nextByte == 13) || (nextByte == 10))
			{
				objectParser.Stream.ReadByte();

				if((nextByte == 13) && (objectParser.Stream.Peek() == 10))
				{
					nextByte = objectParser.Stream.ReadByte();
				}
			}

			// The dictionary becomes a stream object so the image decoder and the key rewrites
			// below can work on it.
			PdfCosStream image = imageDictionary.ToStream();

			// For each abbreviated key, the full key takes priority. The short value is copied to
			// the full key only when the full key is absent, and the short key is then set to
			// null.
			if(image[PdfNames.ColorSpace] == null)
			{
				image[PdfNames.ColorSpace] = image[PdfNames.CS];
				image[PdfNames.CS] = null;
			}

			PdfCosName csResName = image[PdfNames.ColorSpace] as PdfCosName;

			// A color space given as a name is replaced by the container's resource of that name
			// when one exists; otherwise the name stays.
			if (csResName != null)
			{
				PdfCosObject colorSpaceResource = container.GetColorSpaceResource(csResName);

				if (colorSpaceResource != null)
				{
					image[PdfNames.ColorSpace] = colorSpaceResource;
				}
			}

			if (image[PdfNames.Width] == null)
			{
				image[PdfNames.Width] = image[PdfNames.W];
				image[PdfNames.W] = null;
			}

			if (image[PdfNames.Height] == null)
			{
				image[PdfNames.Height] = image[PdfNames.H];
				image[PdfNames.H] = null;
			}

			if (image[PdfNames.BitsPerComponent] == null)
			{
				// No PdfNames constant is used for these two abbreviations, so the literal names
				// are used instead.
				image[PdfNames.BitsPerComponent] = image["/BPC"];
				image["/BPC"] = null;
			}

			if (image[PdfNames.Decode] == null)
			{
				image[PdfNames.Decode] = image[PdfNames.D];
				image[PdfNames.D] = null;
			}

			if (image[PdfNames.ImageMask] == null)
			{
				image[PdfNames.ImageMask] = image["/IM"];
				image["/IM"] = null;
			}

			if (image[PdfNames.DecodeParms] == null)
			{
				image[PdfNames.DecodeParms] = image[PdfNames.DP];
				image[PdfNames.DP] = null;
			}

			if (image[PdfNames.Filter] == null)
			{
				image[PdfNames.Filter] = image[PdfNames.F];
				image[PdfNames.F] = null;
			}

			int previousByte = 0;

			PdfVisualImage visualImage = null;

			if (decodeImageData == true)
			{
				// The decoder reads the image bytes straight from the content stream, starting at
				// its current position.
				image.InternalStream = objectParser.Stream;
				image.DecodeFromPosition = true;

				long originalPosition = objectParser.Stream.Position;

				visualImage = PdfImageDecoder.Decode(image, true, true, null);

				long position = objectParser.Stream.Position;

				// If decoding did not move the stream, the stream is advanced by the decoded
				// ImageStream length so the EI scan below starts after the data.
				if (originalPosition == position)
				{
					objectParser.Stream.Position += visualImage.ImageStream.Length;
				}

				nextByte = objectParser.Stream.Peek();

				// A next byte of 'I' means the 'E' has already been read. Setting nextByte to 'E'
				// and previousByte to a space lets the loop's first step read the 'I' and accept
				// the end marker.
				if (nextByte == (int)'I')
				{
					nextByte = (int)'E';
					previousByte = (int)' ';
				}
				else if (nextByte == (int)'E')
				{
					previousByte = (int)' ';
					objectParser.Stream.ReadByte();
				}
			}
			else
			{
				//do not decode image data and not decompress image data

				if(image[PdfNames.Filter] != null)
				{
					//compressed image, so we can not calculate image data length
					//search whitespace sequence
				}
				else
				{
					// Without a filter, the data length is computed and skipped. Example: width
					// 100, 8 bits and three components gives 300 bytes per row, so a 100-row image
					// skips 30000 bytes.
					int imageWidth = image.GetKeyValueAsInt(PdfNames.Width, 0);
					int imageHeight = image.GetKeyValueAsInt(PdfNames.Height, 0);
					int bitsPerColorComponent = image.GetKeyValueAsInt(PdfNames.BitsPerComponent, 0);

					PdfColorSpace colorSpace;
					// With no color space, one component is assumed.
					int colorComponentsCount = 1;
					
					if(image[PdfNames.ColorSpace] != null)
					{
						colorSpace = PdfColorSpace.CreateFromCosColorSpace(image[PdfNames.ColorSpace]);
						colorComponentsCount = colorSpace.ColorComponentCount;
					}

					int rowDataLength = 0;

					switch (bitsPerColorComponent)
					{
						case 1:
						{
							// One bit per pixel is rounded up to whole bytes: width 100 gives (100
							// + 7) / 8 = 13 bytes per row.
							rowDataLength = (imageWidth + 7) / 8;
							break;
						}
						case 8:
						{
							rowDataLength = imageWidth * colorComponentsCount;
							break;
						}
					}

					// Bit depths other than 1 and 8 leave the row length at 0, so nothing is
					// skipped and the EI scan starts at the current position.
					objectParser.Stream.Position += imageHeight * rowDataLength;

					// A space is not 'E', so the loop's first step simply reads the next byte.
					nextByte = (int)' '; //will be switched to "E" on next cycle
				}
			}

			// Scans byte by byte for "EI". A match counts only when it is followed by whitespace
			// and preceded by whitespace, '>' or '~', so EI bytes inside the data without these
			// neighbours are passed over. The loop stops at end of stream (-1) or just after the
			// accepted 'I', which leaves the following whitespace for the tokenizer.
			while (nextByte != -1)
			{
				if (nextByte != (int)'E')
				{
					previousByte = nextByte;
					nextByte = objectParser.Stream.ReadByte();
					continue;
				}

				nextByte = objectParser.Stream.ReadByte();

				if (nextByte == (int)'I')
				{
					if (PdfByteUtility.IsWhitespace(objectParser.Stream.Peek()))
					{
						if (PdfByteUtility.IsWhitespace(previousByte) || (previousByte == (int)'>') || (previousByte == (int)'~'))
						{
							break;
						}
					}
				}

				previousByte = nextByte;

				nextByte = objectParser.Stream.ReadByte();
			}

			// Null when decodeImageData is false, because then the stream is only advanced past
			// the image.
			return visualImage;
		}

		#endregion
	}
}
