/*
 * Reads a PDF page's content streams and turns them into visual objects, images, an
 * optional-content page, text fragments, plain text, words, operators or search hits. Most extract
 * methods first get the page's Contents entry as an array and run a content parser over the
 * decoded streams. They then map the parser's standard-space points to visual page coordinates
 * through PdfPageUtility. Text, words and search results build on one another: ExtractWords calls
 * SearchText, SearchText calls ExtractTextFragments, and ExtractText shares its private fragment
 * extraction. The one encoding collection is handed to every visual-object and text parse on the
 * page.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Pcl;
using Mivoza.Pdf.Transforms;

namespace Mivoza.Pdf.Content
{
	/// <summary>
	/// Provides simple functions to analyze PDF page content (like visual objects, text fragments, etc.).
	/// </summary>
	public class PdfContentExtractor
	{
		#region Fields

		/// <summary>
		/// The page whose ContentStreamContainer supplies the Contents array, resources, boxes and
		/// rotation for every extraction.
		/// </summary>
		private PdfPage _parentPage;
		/// <summary>
		/// Created empty once per extractor and passed to each visual-object and text parse
		/// context, so every such parse on this page uses the same collection.
		/// </summary>
		private PdfEncodingCollection _encodings;

		/// <summary>
		/// Used to detect new line in text by comparing text fragments vertical position ( if diff is bigger then NewLineVDiff*Font.Size then new line exists).
		/// </summary>
		double _newLineVDiffx = 0.3;

		/// <summary>
		/// Used to detect space between words based on text fragment ex.
		/// </summary>
		double _wordSpaceHDiffx = 0.128;

		#endregion

		#region Ctor

		/// <summary>
		/// Initializes a new instance of PdfContentExtractor.
		/// </summary>
		/// <param name="page"></param>
		public PdfContentExtractor(PdfPage page)
		{
			_parentPage = page;
			_encodings = new PdfEncodingCollection();
		}
		#endregion

		#region Properties
		/// <summary>
		/// Exposes the shared encoding collection that ExtractVisualObjects and the text extraction
		/// paths pass to their parsers.
		/// </summary>
		public PdfEncodingCollection Encodings
		{
			get { return _encodings; }
		}
		#endregion

		#region Methods

		/// <summary>
		/// Runs a plain content parser over each stream in the Contents array and then signals the
		/// end of parsing. Nothing the parser builds is kept or returned. When Contents is not an
		/// array, nothing is parsed.
		/// </summary>
		internal void ParseContentStreams()
		{
			PdfCosArray contents = _parentPage.ContentStreamContainer[PdfNames.Contents] as PdfCosArray;
			if (contents != null)
			{
				PdfContentParser contentParser = new PdfContentParser();

				for (int i = 0; i < contents.Length; i++)
				{
					PdfCosStream textContentStream = contents[i] as PdfCosStream;
					if (textContentStream != null)
					{
						// The one parser instance receives every stream in turn, and
						// HandleEndParsing is called only after the last one.
						contentParser.ParseContent(textContentStream.DecodedStream, false, false);
					}
				}
				contentParser.HandleEndParsing();
			}
		}

		/// <summary>
		/// Extracts all visual objects from page.
		/// </summary>
		/// <param name="includeImageData">Indicates whether image data will be included in image visual objects or not.</param>
		/// <returns></returns>
		public PdfVisualObjectCollection ExtractVisualObjects(bool includeImageData)
		{
			return ExtractVisualObjects(includeImageData, false);
		}

		/// <summary>
		/// Extracts all visual objects from page.
		/// </summary>
		/// <param name="includeImageData">Indicates whether image data will be included in image visual objects or not.</param>
		/// <param name="keepGraphicContainers"></param>
		/// <returns></returns>
		public PdfVisualObjectCollection ExtractVisualObjects(bool includeImageData, bool keepGraphicContainers)
		{
			return ExtractVisualObjects(includeImageData, keepGraphicContainers, new PdfContentExtractionContext());
		}
		/// <summary>
		/// Extracts all visual objects from page.
		/// </summary>
		/// <param name="includeImageData">Indicates whether image data will be included in image visual objects or not.</param>
		/// <param name="keepGraphicContainers"></param>
		/// <param name="context"></param>
		/// <returns></returns>
		public PdfVisualObjectCollection ExtractVisualObjects(bool includeImageData, bool keepGraphicContainers, PdfContentExtractionContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}

			// Starts as an empty collection, so a page whose Contents entry is not an array
			// returns no objects instead of null.
			PdfVisualObjectCollection visualObjects = new PdfVisualObjectCollection(new List<PdfVisualObject>());

			PdfCosArray contents = _parentPage.ContentStreamContainer[PdfNames.Contents] as PdfCosArray;
			if (contents != null)
			{
				VisualObjectContentParser content = new VisualObjectContentParser();

				// The parser reads resources, encodings and the two flags from the caller's
				// context, so these values are written into that context and stay there after the
				// call.
				context.ContentContext.Resources = _parentPage.ContentStreamContainer;
				context.ContentContext.Encodings = _encodings;
				context.ContentContext.IncludeImageData = includeImageData;
				context.ContentContext.KeepGraphicContainers = keepGraphicContainers;

				content.Context = context.ContentContext;

				PdfBlockStream blockStream = new PdfBlockStream();

				// All streams are joined into one block stream and parsed in a single pass, so an
				// operator sequence that begins in one stream and ends in the next is read as a
				// whole.
				for (int i = 0; i < contents.Length; i++)
				{
					PdfCosStream contentStream = contents[i] as PdfCosStream;
					if (contentStream != null)
					{
						// Copying the decoded data may move the stream's internal position, so it
						// is saved here and restored after the copy.
						long contentPosition = contentStream.InternalStream.Position;

						contentStream.DecodedStream.WriteTo(blockStream);

						contentStream.InternalStream.Position = contentPosition;
						// A newline byte (10) goes after each stream, so the last token of one
						// stream cannot run into the first token of the next.
						blockStream.WriteByte(10);
					}
				}
				// The joined stream is rewound so the parser reads it from its first byte.
				blockStream.Position = 0L;

				content.ParseContent(blockStream, true, true);
				// The parser produces points in standard page space, and they are mapped to visual
				// coordinates before the objects are wrapped and returned.
				TransformVisualObjectCoordinates(content.VisualObjects);
				visualObjects = new PdfVisualObjectCollection(content.VisualObjects);
			}

			return visualObjects;
		}

		/// <summary>
		/// Rewrites, in place, every point held by the visual objects as a visual page point. It
		/// recurses into form XObjects so their nested objects are converted as well.
		/// </summary>
		void TransformVisualObjectCoordinates(IList<PdfVisualObject> visualObjects)
		{
			// normalize rect and rect coords
			for (int index = 0; index < visualObjects.Count; ++index)
			{
				// Each object is dispatched on its Type and then cast to the matching class. Types
				// not listed here are left unchanged.
				if (visualObjects[index].Type == PdfVisualObjectType.Image)
				{
					PdfImageVisualObject imageObject = visualObjects[index] as PdfImageVisualObject;
					for (int i = 0; i < imageObject.Image.ImageCorners.Length; i++)
					{
						imageObject.Image.ImageCorners[i] = PdfPageUtility.ToVisualPoint(imageObject.Image.ImageCorners[i], _parentPage);
					}
				}
				else if (visualObjects[index].Type == PdfVisualObjectType.FormXObject)
				{
					// The form's own corners are converted first, and then the same method runs on
					// its child objects.
					PdfFormXObjectVisualObject formObj = visualObjects[index] as PdfFormXObjectVisualObject;
					for (int i = 0; i < formObj.FormXObjectCorners.Length; i++)
					{
						formObj.FormXObjectCorners[i] = PdfPageUtility.ToVisualPoint(formObj.FormXObjectCorners[i], _parentPage);
					}
					// convert form object coords
					TransformVisualObjectCoordinates(formObj.VisualObjects);
				}
				else if (visualObjects[index].Type == PdfVisualObjectType.Text)
				{
					// Each glyph corner is converted, and the fragment corners are then rebuilt
					// from the converted glyphs.
					PdfTextVisualObject textObj = visualObjects[index] as PdfTextVisualObject;
					PdfTextFragment fragment = textObj.TextFragment;
					for (int g = 0; g < fragment.Glyphs.Count; ++g)
					{
						PdfTextGlyph glyph = fragment.Glyphs[g];
						for (int i = 0; i < glyph.GlyphCorners.Length; ++i)
						{
							glyph.GlyphCorners[i] = PdfPageUtility.ToVisualPoint(glyph.GlyphCorners[i], _parentPage);
						}
					}
					// Fragment corners 0 and 3 come from the first glyph and corners 1 and 2 from
					// the last glyph. A fragment with no glyphs keeps its old corners.
					if (fragment.Glyphs.Count > 0)
					{
						fragment.FragmentCorners[0] = fragment.Glyphs[0].GlyphCorners[0];
						fragment.FragmentCorners[1] = fragment.Glyphs[fragment.Glyphs.Count - 1].GlyphCorners[1];
						fragment.FragmentCorners[2] = fragment.Glyphs[fragment.Glyphs.Count - 1].GlyphCorners[2];
						fragment.FragmentCorners[3] = fragment.Glyphs[0].GlyphCorners[3];

					}
				}
				else if (visualObjects[index].Type == PdfVisualObjectType.Path)
				{
					// The points of each path item are converted when the item has any.
					PdfPathVisualObject pathObject = visualObjects[index] as PdfPathVisualObject;

					for (int u = 0; u < pathObject.PathItems.Count; ++u)
					{
						if (pathObject.PathItems[u].Points != null)
						{
							for (int i = 0; i < pathObject.PathItems[u].Points.Length; i++)
							{
								pathObject.PathItems[u].Points[i] = PdfPageUtility.ToVisualPoint(pathObject.PathItems[u].Points[i], _parentPage);
							}
						}
						// Rectangle items are then normalised so that point 0 is the lower-left
						// corner and point 1 the upper-right. For example, points (10,50) and
						// (30,20) become (10,20) and (30,50).
						if (pathObject.PathItems[u].Type == PdfPathItemType.Rectangle)
						{
							PdfPoint LL = new PdfPoint(Math.Min(pathObject.PathItems[u].Points[0].X, pathObject.PathItems[u].Points[1].X), Math.Min(pathObject.PathItems[u].Points[0].Y, pathObject.PathItems[u].Points[1].Y));
							PdfPoint UP = new PdfPoint(Math.Max(pathObject.PathItems[u].Points[0].X, pathObject.PathItems[u].Points[1].X), Math.Max(pathObject.PathItems[u].Points[0].Y, pathObject.PathItems[u].Points[1].Y));
							pathObject.PathItems[u].Points[0] = LL;
							pathObject.PathItems[u].Points[1] = UP;
						}
					}
				}
			}
		}

		/// <summary>
		/// Extracts images from page.
		/// </summary>
		/// <param name="includeImageData">Indicates whether image data will also be included or not.</param>
		/// <returns></returns>
		public PdfVisualImageCollection ExtractImages(bool includeImageData)
		{
			// An empty collection is returned when Contents is not an array.
			PdfVisualImageCollection visualImages = new PdfVisualImageCollection(new List<PdfVisualImage>());

			PdfCosArray contents = _parentPage.ContentStreamContainer[PdfNames.Contents] as PdfCosArray;
			if (contents != null)
			{
				// The DecodeImages flag decides whether the parser decodes image data or records
				// only placement.
				ImageContentParser content = new ImageContentParser();
				content.DecodeImages = includeImageData;

				content.Context = _parentPage.ContentStreamContainer;

				//parse all content streams
				for (int i = 0; i < contents.Length; i++)
				{
					PdfCosStream textContentStream = contents[i] as PdfCosStream;
					if (textContentStream != null)
					{
						// Here each stream is parsed on its own by the same parser, not joined
						// into a block stream. The internal position is restored after each one.
						long contentPosition = textContentStream.InternalStream.Position;
						content.ParseContent(textContentStream.DecodedStream, false, false);
						textContentStream.InternalStream.Position = contentPosition;
					}
				}
				// HandleEndParsing runs once after all streams so the parser can complete any
				// pending state before its Images list is read.
				content.HandleEndParsing();

				//convert image corners to page coordinates
				for (int i = 0; i < content.Images.Count; i++)
				{
					// The parser reports image corners in standard space, and each is replaced in
					// place with its visual page point.
					for (int a = 0; a < content.Images[i].ImageCorners.Length; ++a)
					{
						content.Images[i].ImageCorners[a] = PdfPageUtility.ToVisualPoint(content.Images[i].ImageCorners[a], _parentPage);
					}
				}

				visualImages = new PdfVisualImageCollection(content.Images);
			}

			return visualImages;
		}

		/// <summary>
		/// Extracts optional content group as page.
		/// </summary>
		/// <param name="ocgName"></param>
		/// <returns></returns>
		public PdfPageOptionalContent ExtractOptionalContentGroup(string ocgName)
		{
			// Stays null when Contents is not an array or when the layer produced no output.
			PdfPageOptionalContent ocPage = null;
			PdfCosArray contents = _parentPage.ContentStreamContainer[PdfNames.Contents] as PdfCosArray;
			if (contents != null)
			{
				LayerContentExtractor content = new LayerContentExtractor();

				// The extractor parses the page's content under the given group name and writes
				// what it keeps to OutputStream. It also collects the Resources that content
				// needs.
				content.LayerName = ocgName;

				content.Context = _parentPage.ContentStreamContainer;

				//parse all content streams
				for (int i = 0; i < contents.Length; i++)
				{
					PdfCosStream textContentStream = contents[i] as PdfCosStream;
					if (textContentStream != null)
					{
						long contentPosition = textContentStream.InternalStream.Position;
						content.ParseContent(textContentStream.DecodedStream, false, false);
						textContentStream.InternalStream.Position = contentPosition;
					}
				}
				content.HandleEndParsing();



				// A layer with no output bytes yields null instead of an empty page.
				if (content.OutputStream.Length > 0)
				{
					content.OutputStream.Position = 0;
					PdfCosStream dataStream = new PdfCosStream();
					// The output is Flate-compressed, and the Filter entry tells readers to
					// inflate it.
					dataStream.InternalStream = StreamFilters.FlateEncode(content.OutputStream);
					dataStream[PdfNames.Filter] = PdfNames.FlateDecode;

					PdfCosDictionary dic = new PdfCosDictionary();
					dic[PdfNames.Contents] = dataStream;
					dic[PdfNames.Resources] = content.Resources;

					//set page margins and rotation as-is
					dic[PdfNames.MediaBox] = _parentPage.ContentStreamContainer[PdfNames.MediaBox];
					// MediaBox, CropBox and Rotate are copied from the source page, so the layer
					// page has the same size and orientation.
					dic[PdfNames.CropBox] = _parentPage.ContentStreamContainer[PdfNames.CropBox];
					dic[PdfNames.Rotate] = _parentPage.ContentStreamContainer[PdfNames.Rotate];

					ocPage = new PdfPageOptionalContent(dic);
				}

			}

			return ocPage;
		}

		/// <summary>
		/// Extracts text fragments from page.
		/// </summary>
		/// <returns></returns>
		public PdfTextFragmentCollection ExtractTextFragments()
		{
			return ExtractTextFragments(new PdfContentExtractionContext());
		}

		/// <summary>
		/// Extracts text fragments from page.
		/// </summary>
		/// <returns></returns>
		public PdfTextFragmentCollection ExtractTextFragments(PdfContentExtractionContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}
			return ExtractPageTextFragments<StyledTextContentParser>(context);
		}

		/// <summary>
		/// Shared by ExtractTextFragments, which uses StyledTextContentParser, and ExtractText,
		/// which uses the base TextContentParser. It joins the streams, parses them once and
		/// converts glyph corners to visual space inside the page box.
		/// </summary>
		PdfTextFragmentCollection ExtractPageTextFragments<T>(PdfContentExtractionContext context) where T : TextContentParser, new()
		{
			PdfTextFragmentCollection textFragments = new PdfTextFragmentCollection(new List<PdfTextFragment>());

			PdfCosArray contents = _parentPage.ContentStreamContainer[PdfNames.Contents] as PdfCosArray;
			if (contents != null)
			{
				// Visual bounds given by the caller are converted to standard-space bounds before
				// parsing, because the parser works in standard coordinates.
				if (context.TextContext.Options != null && context.TextContext.Options.VisualExtractionBounds != null)
				{
					context.TextContext.Options.StandardExtractionBounds =
						PdfPageUtility.ToStandardRectangle(context.TextContext.Options.VisualExtractionBounds,
							_parentPage);
				}
				T content = new T();

				context.TextContext.Resources = _parentPage.ContentStreamContainer;
				context.TextContext.Encodings = _encodings;

				content.Context = context.TextContext;

				// As in ExtractVisualObjects, the streams are concatenated with a newline byte
				// after each one and parsed in a single pass.
				PdfBlockStream blockStr = new PdfBlockStream();				

				for (int i = 0; i < contents.Length; i++)
				{
					PdfCosStream textContentStream = contents[i] as PdfCosStream;
					if (textContentStream != null)
					{
						long contentPosition = textContentStream.InternalStream.Position;

						textContentStream.DecodedStream.WriteTo(blockStr);

						textContentStream.InternalStream.Position = contentPosition;
						blockStr.WriteByte((byte)10);
					}
				}
				blockStr.Position = 0L;

				content.ParseContent(blockStr, true, true);

				// With bounds set, fragments left with no glyphs are removed. The loop runs
				// backwards so RemoveAt does not shift indexes still to be visited.
				if (context.TextContext.Options != null && context.TextContext.Options.VisualExtractionBounds != null)
				{
					for (int i = content.TextFragments.Count - 1; i >= 0; i--)
					{
						if (content.TextFragments[i].Glyphs.Count == 0)
							content.TextFragments.RemoveAt(i);
					}
				}

				textFragments = new PdfTextFragmentCollection(content.TextFragments);
				// The CropBox limits the conversion, and the MediaBox is used when the page has no
				// CropBox.
				PdfStandardRectangle mediaBox = _parentPage.CropBox;
				if (mediaBox == null)
				{
					mediaBox = _parentPage.MediaBox;
				}

				int pageRotation = _parentPage.Rotation;
				double llx = mediaBox.LLX;
				double lly = mediaBox.LLY;
				double urx = mediaBox.URX;
				double ury = mediaBox.URY;

				// Each glyph corner is passed to ToVisualPointInBox with the box edges and page
				// rotation.
				for (int i = 0; i < textFragments.Count; ++i)
				{
					PdfTextFragment fragment = textFragments[i];
					for (int g = 0; g < fragment.Glyphs.Count; ++g)
					{
						PdfTextGlyph glyph = fragment.Glyphs[g];
						for (int h = 0; h < glyph.GlyphCorners.Length; ++h)
						{
							PdfPageUtility.ToVisualPointInBox(glyph.GlyphCorners[h],
								llx, lly, urx, ury, pageRotation);
						}
					}

					// UpdateCorners runs after the glyph corners have been processed, so the
					// fragment's corners follow its glyphs.
					fragment.UpdateCorners();
				}
			}

			return textFragments;
		}

		/// <summary>
		/// Extracts text from page.
		/// </summary>
		/// <returns></returns>
		public string ExtractText()
		{
			return ExtractText(new PdfContentExtractionContext());
		}

		/// <summary>
		/// Extracts text from page.
		/// </summary>
		/// <returns></returns>
		public string ExtractText(PdfContentExtractionContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}
			StringBuilder buffer = new StringBuilder();

			// Uses the base TextContentParser, not the styled parser that ExtractTextFragments
			// uses.
			PdfTextFragmentCollection textFragments = ExtractPageTextFragments<TextContentParser>(context);

			for (int i = 0; i < textFragments.Count; i++)
			{
				if (i > 0)
				{
					// A line break is written when the lower-left Y values of two neighbouring
					// fragments differ by more than 0.3 times the font size. At size 10 the limit
					// is 3, so Y 700 and Y 688 differ by 12 and give "\r\n".
					if (Math.Abs(textFragments[i - 1].FragmentCorners[0].Y - textFragments[i].FragmentCorners[0].Y) > textFragments[i].TransformedFontSize * _newLineVDiffx)
					{
						buffer.Append("\r\n");
					}
					else if (Math.Abs(textFragments[i].FragmentCorners[0].X - textFragments[i - 1].FragmentCorners[2].X) > textFragments[i].TransformedFontSize * _wordSpaceHDiffx)
					{
						// Otherwise a space is added when the gap from the previous fragment's
						// corner 2 X to this fragment's corner 0 X is over 0.128 times the font
						// size (1.28 at size 10). It is skipped if the fragment already begins
						// with a space.
						if (textFragments[i].Text.Length == 0 || textFragments[i].Text[0] != ' ')
							buffer.Append(" ");
					}
				}

				buffer.Append(textFragments[i].Text);
			}

			return buffer.ToString();
		}

		/// <summary>
		/// Extracts words from page.
		/// </summary>
		/// <returns></returns>
		public PdfTextWordCollection ExtractWords()
		{
			return ExtractWords(new PdfContentExtractionContext());
		}

		/// <summary>
		/// Extracts words from page.
		/// </summary>
		/// <returns></returns>
		public PdfTextWordCollection ExtractWords(PdfContentExtractionContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}
			// Extraction options are cleared for the search so the word pattern runs over the
			// whole page. They are restored afterwards and then used to filter the found words.
			PdfTextExtractionOptions temp = context.TextExtractionOptions;
			context.TextExtractionOptions = null;
			// The pattern matches runs of non-whitespace characters bounded by word boundaries.
			// RegExSearch sends it straight to Regex.
			PdfTextSearchResultCollection tempWords = SearchText("(\\b[^\\s]+\\b)",
				PdfTextSearchOptions.RegExSearch, context);
			context.TextExtractionOptions = temp;

			List<PdfTextWord> words = new List<PdfTextWord>();

			for (int i = 0; i < tempWords.Count; i++)
			{
				PdfTextWord newWord = new PdfTextWord(tempWords[i].Text);
				newWord.TextFragments = tempWords[i].TextFragments;
				words.Add(newWord);
			}

			// process filter of words
			if (context.TextExtractionOptions != null && context.TextExtractionOptions.VisualExtractionBounds != null)
			{
				// Words are tested corner by corner against the visual bounds. The loop runs
				// backwards so removals do not skip entries.
				var filter = context.TextExtractionOptions.VisualExtractionBounds;

				int i, j;
				for (i = words.Count - 1; i >= 0; i--)
				{
					int wordPointContained = 0;
					for (j = 0; j < words[i].WordCorners.Length; ++j)
					{
						if (filter.IsPointInRectangle(words[i].WordCorners[j]))
						{
							++wordPointContained;
							// With partial matches allowed, the count stops at the first corner
							// inside the bounds, so one contained corner is enough.
							if (context.TextExtractionOptions.IncludePartialMatches) break;
						}
					}
					// A word with no corner inside is always removed. Without partial matches a
					// word stays only when all four corners are inside.
					if (wordPointContained <= 0 || !context.TextExtractionOptions.IncludePartialMatches)
					{
						if (wordPointContained != 4)
							words.RemoveAt(i);
					}
				}
			}

			return new PdfTextWordCollection(words);
		}

		/// <summary>
		/// Extracts all content stream operators.
		/// </summary>
		/// <returns></returns>
		public PdfContentStreamOperatorCollection ExtractContentStreamOperators()
		{
			// The transform gathers the page's operators while the page transformer applies it,
			// and its Operators collection is returned.
			PdfExtractOperatorsTransform operatorsStream = new PdfExtractOperatorsTransform();
			PdfPageTransformer transformer = new PdfPageTransformer(_parentPage);
			transformer.ApplyTransform(operatorsStream);
			return operatorsStream.Operators;
		}

		/// <summary>
		/// Searches text on page.
		/// </summary>
		/// <param name="text"></param>
		/// <returns></returns>
		public PdfTextSearchResultCollection SearchText(string text)
		{
			// The default search ignores case.
			return SearchText(text, PdfTextSearchOptions.CaseInsensitiveSearch);
		}

		/// <summary>
		/// Searches text on page.
		/// </summary>
		/// <param name="text"></param>
		/// <param name="searchOptions"></param>
		/// <returns></returns>
		public PdfTextSearchResultCollection SearchText(string text, PdfTextSearchOptions searchOptions)
		{
			return SearchText(text, searchOptions, new PdfContentExtractionContext());
		}

		/// <summary>
		/// Searches text on page.
		/// </summary>
		/// <param name="text"></param>
		/// <param name="searchOptions"></param>
		/// <returns></returns>
		public PdfTextSearchResultCollection SearchText(string text, PdfTextSearchOptions searchOptions, PdfContentExtractionContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}
			List<PdfTextSearchResult> searchResult = new List<PdfTextSearchResult>();

			StringBuilder buffer = new StringBuilder();

			PdfTextFragmentCollection textFragments = ExtractTextFragments(context);

			// Holds the start offset of each fragment in the joined page text, plus one extra slot
			// for an end marker.
			int[] textFragmentBufferLength = new int[textFragments.Count + 1];

			//extract text from text fragments
			int i = 0;
			for (i = 0; i < textFragments.Count; i++)
			{
				if (i > 0)
				{
					if (Math.Abs(textFragments[i - 1].FragmentCorners[0].Y - textFragments[i].FragmentCorners[0].Y) > textFragments[i].TransformedFontSize * _newLineVDiffx)
					{
						// A line break between fragments becomes one space, unless
						// IgnoreNewLineSpace is set, in which case the fragments are joined
						// directly.
						if ((searchOptions & PdfTextSearchOptions.IgnoreNewLineSpace) == 0)
							buffer.Append(" ");
					}
					else if (Math.Abs(textFragments[i].FragmentCorners[0].X - textFragments[i - 1].FragmentCorners[2].X) > textFragments[i].TransformedFontSize * _wordSpaceHDiffx) //find out if there is space between text fragments (need to detect if there is space between word or inside the word ex. ex is not e x)
					{
						if (textFragments[i].Text.Length == 0 || textFragments[i].Text[0] != ' ')
							buffer.Append(" ");
					}
				}
				// The offset is recorded after any added space, so it points at the fragment's
				// first character.
				textFragmentBufferLength[i] = buffer.Length;
				buffer.Append(textFragments[i].Text);
			}
			// The end marker is larger than any real offset, so the lookup loop below always
			// stops.
			textFragmentBufferLength[i] = 999999999;

			string textLowercase = buffer.ToString();

			List<string> expectedTexts = new List<string>();
			List<int> valueIndex = new List<int>();

			//find positions of text to be seached
			FindTextMatches(textLowercase, text, searchOptions, expectedTexts, valueIndex);

			int textPos = 0;
			string foundText = "";
			// Each match is mapped back to the fragments and glyphs that hold its characters.
			for (int k = 0; k < expectedTexts.Count; k++)
			{
				textPos = valueIndex[k];
				text = expectedTexts[k];
				foundText = text.ToLower();

				//find the fragment where is located the first character from word
				i = 0;
				while (textPos >= textFragmentBufferLength[i]) i++;
				// The loop stops at the first fragment that starts after the match, and stepping
				// back gives the fragment that contains it. For example, with starts 0, 6 and 12,
				// position 8 gives fragment 1 at relative offset 2.
				i--;

				//set the position to be searched in fragment
				int currentFragmentRelativePos = textPos - textFragmentBufferLength[i];
				int matchedTextFragmentLength = 0;

				// When glyph count and text length differ, one glyph can carry several characters.
				// Glyph texts are added up until their length reaches the relative offset, and the
				// number of glyphs used becomes the start glyph index.
				if (textFragments[i].Glyphs.Count != textFragments[i].Text.Length && currentFragmentRelativePos > 0) //there are some ligatures, we need to build text from glypgs
				{
					StringBuilder ligatureBuffer = new StringBuilder();
					PdfTextGlyphCollection glyphs = textFragments[i].Glyphs;
					for (int j = 0; j < glyphs.Count; j++)
					{
						if (currentFragmentRelativePos == ligatureBuffer.Length) break;
						ligatureBuffer.Append(glyphs[j].Text);
						matchedTextFragmentLength++;
					}
				}
				else
				{
					// Otherwise characters and glyphs line up one to one, so the character offset
					// is also the glyph index.
					matchedTextFragmentLength = currentFragmentRelativePos;
				}

				int start = matchedTextFragmentLength; //start position of text containing desired text
				int ldx = 0;

				//build and locate desired text from text fragments
				List<PdfTextFragment> partialFragmentList = new List<PdfTextFragment>();
				// Glyphs are used one at a time. Each lowercased glyph text is found in the
				// lowercased match from ldx onward, and ldx moves past it until the whole match is
				// covered.
				while (ldx < text.Length)
				{
					string fragmentText = textFragments[i].Glyphs[matchedTextFragmentLength].Text.ToLower();

					//we have found char in text so move to next one
					ldx = foundText.IndexOf(fragmentText, ldx) + fragmentText.Length;

					// When the fragment runs out of glyphs, the part matched so far becomes a
					// sub-fragment, and matching continues at glyph 0 of the next fragment.
					matchedTextFragmentLength++;
					if (matchedTextFragmentLength >= textFragments[i].Glyphs.Count)
					{
						//extract text found text from fragment
						PdfTextFragment subFragment = textFragments[i].GetSubFragment(start, matchedTextFragmentLength - start);
						partialFragmentList.Add(subFragment);

						//if we reached end of text fragment, continue searching in next one
						i++;
						start = 0;
						matchedTextFragmentLength = 0;
					}
				}
				//extract the rest
				if (start != matchedTextFragmentLength)
				{
					// The matched glyphs left in the last fragment are added as the final
					// sub-fragment.
					PdfTextFragment subFragment = textFragments[i].GetSubFragment(start, matchedTextFragmentLength - start);
					partialFragmentList.Add(subFragment);
				}

				PdfTextSearchResult contextBounds = new PdfTextSearchResult(text);
				contextBounds.TextFragments = new PdfTextFragmentCollection(partialFragmentList);
				searchResult.Add(contextBounds);
			}

			return new PdfTextSearchResultCollection(searchResult);
		}

		/// <summary>
		/// Fills the two lists in step with each match's text and its offset in the page text.
		/// SearchText depends on both lists having the same order and length.
		/// </summary>
		void FindTextMatches(string pageText, string searchText, PdfTextSearchOptions searchOptions, List<string> foundTexts, List<int> values)
		{
			// regex searching
			if ((searchOptions & PdfTextSearchOptions.RegExSearch) == PdfTextSearchOptions.RegExSearch)
			{
				// The regex branch comes first, so it runs even on an empty pattern. It is
				// case-sensitive whatever the case option, and it records the text each match
				// actually found.
				Regex expression = new Regex(searchText);
				MatchCollection textFinded = expression.Matches(pageText);
				for (int i = 0; i < textFinded.Count; i++)
				{
					foundTexts.Add(textFinded[i].Value);
					values.Add(textFinded[i].Index);
				}

				return;
			}

			// An empty or null plain search text finds nothing.
			if (string.IsNullOrEmpty(searchText))
			{
				return;
			}

			// case not sensitive
			if ((searchOptions & PdfTextSearchOptions.CaseSensitiveSearch) == 0)
			{
				// Without CaseSensitiveSearch both strings are lowercased, so the recorded match
				// text is the lowercased search text.
				pageText = pageText.ToLower();
				searchText = searchText.ToLower();
			}

			// basic searching
			int textPos = pageText.IndexOf(searchText);
			bool wordMatchOk = true;

			while (textPos != -1)
			{
				wordMatchOk = true;

				// For a whole-word search, the character before and the character after the match
				// must not be letters or digits. A match at either end of the page text passes
				// that side.
				if ((searchOptions & PdfTextSearchOptions.WholeWordSearch) == PdfTextSearchOptions.WholeWordSearch)
				{
					//check if it is whole word
					if (textPos > 0)
					{
						wordMatchOk = wordMatchOk && (!char.IsLetterOrDigit(pageText[textPos - 1]));
					}
					if (textPos + searchText.Length < pageText.Length)
					{
						wordMatchOk = wordMatchOk && (!char.IsLetterOrDigit(pageText[textPos + searchText.Length]));
					}
				}

				if (wordMatchOk)
				{
					foundTexts.Add(searchText);
					values.Add(textPos);
				}

				// The next search starts after the current match, so overlapping matches are not
				// reported. Searching "aa" in "aaa" finds only offset 0.
				textPos = pageText.IndexOf(searchText, textPos + searchText.Length);
			}
		}

		#endregion
	}
}
