/*
 * Converts points and rectangles between PDF user space and a rotated visual space whose origin is
 * at the top left. The conversion is measured against the crop box, or the media box when there is
 * no crop box, and each rotation case in ToStandardPointInBox undoes the same case in
 * ToVisualPointInBox. The class also finishes fonts that carry an attached font program by writing
 * their embedded font data, recursing into form XObject resources under a temporary guard key. It
 * further merges two resource dictionaries category by category and looks up attributes inherited
 * through /Parent links.
 */
using System;
using System.Linq;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Pcl
{
	internal class PdfPageUtility
	{
		/// <summary>
		/// Converts a copy of the point, so the caller's point is left unchanged.
		/// </summary>
		internal static PdfPoint ToVisualPoint(PdfPoint point, PdfPage page)
		{
			PdfStandardRectangle cropBox = page.CropBox;

			if (cropBox == null)
			{
				cropBox = page.MediaBox;
			}

			PdfPoint result = new PdfPoint(point.X, point.Y);

			ToVisualPointInBox(result, cropBox.LLX, cropBox.LLY, cropBox.URX, cropBox.URY, page.Rotation);

			return result;
		}

		/// <summary>
		/// Changes the given point in place. With rotation 0 and box 0,0,612,792, point (100,700)
		/// becomes (100,92): x is measured from the left edge and y down from the top. A rotation
		/// outside the eight listed values leaves both results at 0, so the point becomes (0,0).
		/// </summary>
		internal static void ToVisualPointInBox(PdfPoint point, double llx, double lly, double urx, double ury, int rotation)
		{
			double resultX = 0;
			double resultY = 0;

			switch (rotation)
			{
				case 0:
					resultX = point.X - llx;
					resultY = ury - point.Y;
					break;
				case 90:
				case -270:
					resultX = point.Y - lly;
					resultY = point.X - llx;
					break;
				case 180:
				case -180:
					resultX = urx - point.X;
					resultY = point.Y - lly;
					break;
				case 270:
				case -90:
					resultX = ury - point.Y;
					resultY = urx - point.X;
					break;
			}

			point.X = resultX;
			point.Y = resultY;
		}

		/// <summary>
		/// Reverses ToVisualPoint against the same box, but returns a new point instead of changing
		/// the input.
		/// </summary>
		internal static PdfPoint ToStandardPoint(PdfPoint point, PdfPage page)
		{
			var cropBox = page.CropBox ?? page.MediaBox;

			var pageLLX = cropBox.LLX;
			var pageLLY = cropBox.LLY;
			var pageURX = cropBox.URX;
			var pageURY = cropBox.URY;

			var pageRotation = page.Rotation;

			var result = ToStandardPointInBox(point, pageLLX, pageLLY, pageURX, pageURY, pageRotation);

			return result;
		}

		/// <summary>
		/// With rotation 0 and box 0,0,612,792, the point (100,92) maps back to (100,700). A
		/// rotation outside the listed values gives (0,0).
		/// </summary>
		internal static PdfPoint ToStandardPointInBox(PdfPoint point, double llx, double lly, double urx, double ury, int rotation)
		{
			double resultX = 0;
			double resultY = 0;

			switch (rotation)
			{
				case 0:
					resultX = llx + point.X;
					resultY = ury - point.Y;
					break;
				case 90:
				case -270:
					resultX = llx + point.Y;
					resultY = lly + point.X;
					break;
				case 180:
				case -180:
					resultX = urx - point.X;
					resultY = lly + point.Y;
					break;
				case 270:
				case -90:
					resultX = urx - point.Y;
					resultY = ury - point.X;
					break;
			}

			var result = new PdfPoint(resultX, resultY);

			return result;
		}

		/// <summary>
		/// Rotation can swap which mapped corner ends up left or top, so Min and Abs rebuild the
		/// box. With rotation 0 and a box top of 792, LL (100,100) and UR (200,300) map to
		/// (100,692) and (200,492), giving left 100, top 492, width 100 and height 200.
		/// </summary>
		internal static PdfVisualRectangle ToVisualRectangle(PdfStandardRectangle rectangle, PdfPage page)
		{
			var standardLL = ToVisualPoint(rectangle.LL, page);
			var standardUR = ToVisualPoint(rectangle.UR, page);

			var bboxLeft = Math.Min(standardLL.X, standardUR.X);
			var bboxTop = Math.Min(standardLL.Y, standardUR.Y);

			var bboxWidth = Math.Abs(standardUR.X - standardLL.X);
			var bboxHeight = Math.Abs(standardUR.Y - standardLL.Y);

			var bbox = new PdfVisualRectangle(bboxLeft, bboxTop, bboxWidth, bboxHeight);

			return bbox;
		}

		/// <summary>
		/// Maps the visual top-left and bottom-right corners and passes them in that order, without
		/// the Min and Abs normalising that ToVisualRectangle applies.
		/// </summary>
		internal static PdfStandardRectangle ToStandardRectangle(PdfVisualRectangle rectangle, PdfPage page)
		{
			var standardLL = ToStandardPoint(new PdfPoint(rectangle.Left, rectangle.Top), page);
			var standardUR = ToStandardPoint(new PdfPoint(rectangle.Left + rectangle.Width, rectangle.Top + rectangle.Height), page);

			var standard = new PdfStandardRectangle(standardLL.X, standardLL.Y, standardUR.X, standardUR.Y);

			return standard;
		}

		internal static void FinishFontSubsets(PdfCosDictionary resources)
		{
			// /SubsetInProgress marks this dictionary while it is being processed, so a form
			// XObject whose resources lead back here returns at once instead of walking it again.
			var subsetInProgress = resources["/SubsetInProgress"];
			if (subsetInProgress != null)
			{
				return;
			}

			resources["/SubsetInProgress"] = new PdfCosBoolean(true);

			var fontDictionary = resources[PdfNames.Font] as PdfCosDictionary;

			if (fontDictionary != null)
			{
				var keys = fontDictionary.Keys;

				foreach (var key in keys)
				{
					var name = PdfNames.GetMatchingName(key);

					var fontObject = fontDictionary[name] as PdfCosDictionary;

					if (fontObject != null)
					{
						// Only fonts with an attached object under /XFPDF:P are finished, and that
						// object is used as a TrueTypeFontProgram.
						var customFontProvider = fontObject["/XFPDF:P"] as PdfCosAttachedObject;

						if (customFontProvider != null)
						{
							var fontFace = customFontProvider.AttachedObject as TrueTypeFontProgram;
							var encoding = fontObject.GetString("/Encoding", "");
							// Identity-H fonts get a /ToUnicode stream built from the font
							// program.
							if (encoding == "/Identity-H")
							{
								fontObject["/ToUnicode"] = fontFace.CreateToUnicodeStream();
							}

							var fontFileStream = fontFace.CreateFontFileStream();

							var isEmbeddingAllowed = fontFace.Subset;

							var cidSetStream = fontFace.CidSetStream;

							var fontName = fontObject.GetString("/BaseFont", "");

							if (!isEmbeddingAllowed)
							{
								// When the font face's Subset is false, the subset tag is removed:
								// "/ABCDEF+Name" becomes "/Name", because Substring(8) skips the
								// slash, six tag letters and the "+".
								if (fontName.IndexOf("+") != -1)
								{
									fontName = ("/" + fontName.Substring(8));

									fontObject[PdfNames.BaseFont] = new PdfCosName(fontName);
								}
							}

							var fontDescriptorDictionary = fontObject[PdfNames.FontDescriptor] as PdfCosDictionary;

							// Some fonts hold /FontDescriptor directly; otherwise it is taken from
							// the first entry of /DescendantFonts.
							if (fontDescriptorDictionary == null)
							{
								var descendantFontsArray = fontObject[PdfNames.DescendantFonts] as PdfCosArray;
								if (descendantFontsArray != null)
								{
									var descendantFont = descendantFontsArray[0] as PdfCosDictionary;
									if (descendantFont != null)
									{
										fontDescriptorDictionary = descendantFont[PdfNames.FontDescriptor] as PdfCosDictionary;
									}
								}
							}

							if (fontDescriptorDictionary != null)
							{
								fontDescriptorDictionary[PdfNames.FontName] = new PdfCosName(fontName);

								var fontFileStreamDictionary = new PdfCosStream();

								fontFileStreamDictionary.InternalStream = StreamFilters.FlateEncode(fontFileStream);
								fontFileStreamDictionary[PdfNames.Filter] = PdfNames.FlateDecode;
								// /Length1 records the font file's length before Flate encoding.
								fontFileStreamDictionary[PdfNames.Length1] = new PdfCosNumber(fontFileStream.Length);

								fontDescriptorDictionary[PdfNames.FontFile2] = fontFileStreamDictionary;

								if (cidSetStream != null)
								{
									var cidSetStreamDictionary = new PdfCosStream();

									cidSetStreamDictionary.InternalStream = StreamFilters.FlateEncode(cidSetStream);
									cidSetStreamDictionary[PdfNames.Filter] = PdfNames.FlateDecode;

									fontDescriptorDictionary[PdfNames.CIDSet] = cidSetStreamDictionary;
								}
							}

							// Once /XFPDF:P is cleared, a later call finds no attached object here
							// and skips this font.
							fontObject["/XFPDF:P"] = null;
						}
					}
				}
			}

			var xObjectDictionary = resources[PdfNames.XObject] as PdfCosDictionary;

			if (xObjectDictionary != null)
			{
				var keys = xObjectDictionary.Keys;

				PdfCosName name = null;

				for (int i = 0; i < keys.Length; i++)
				{
					name = PdfNames.GetMatchingName(keys[i]);

					var formDictionary = xObjectDictionary[name] as PdfCosDictionary;

					if (formDictionary != null)
					{
						var subtype = formDictionary.GetString("/Subtype", "");

						// Fonts used inside form XObjects are finished by recursing into each
						// form's own /Resources.
						if (subtype == "/Form")
						{
							var formResourcesDictionary = formDictionary[PdfNames.Resources] as PdfCosDictionary;

							if (formResourcesDictionary != null)
							{
								FinishFontSubsets(formResourcesDictionary);
							}
						}
					}
				}
			}

			// The guard key is removed only after all fonts and nested forms are done.
			resources.RemoveKey("/SubsetInProgress");
			resources.IsModified = false;
		}

		/// <summary>
		/// Copies seven resource categories from the first dictionary, then from the second, so on
		/// a duplicate key within a category the second entry wins. Other categories are not
		/// carried over. /ProcSet is always set to the same four names.
		/// </summary>
		internal static PdfCosDictionary MergeResources(PdfCosDictionary firstResources, PdfCosDictionary secondResources)
		{
			var result = new PdfCosDictionary();

			MergeCategory("/Font", result, firstResources);
			MergeCategory("/XObject", result, firstResources);
			MergeCategory("/ExtGState", result, firstResources);
			MergeCategory("/Shading", result, firstResources);
			MergeCategory("/Pattern", result, firstResources);
			MergeCategory("/Properties", result, firstResources);
			MergeCategory("/ColorSpace", result, firstResources);

			MergeCategory("/Font", result, secondResources);
			MergeCategory("/XObject", result, secondResources);
			MergeCategory("/ExtGState", result, secondResources);
			MergeCategory("/Shading", result, secondResources);
			MergeCategory("/Pattern", result, secondResources);
			MergeCategory("/Properties", result, secondResources);
			MergeCategory("/ColorSpace", result, secondResources);

			var procSetArray = new PdfCosArray();
			procSetArray.Add(new PdfCosName("/Pdf"));
			procSetArray.Add(new PdfCosName("/Text"));
			procSetArray.Add(new PdfCosName("/ImageB"));
			procSetArray.Add(new PdfCosName("/ImageC"));

			result["/ProcSet"] = procSetArray;

			return result;
		}

		/// <summary>
		/// Returns early for a null source or a missing category. The destination sub-dictionary is
		/// created whenever the source has the key, so a category that is not a dictionary still
		/// yields an empty one.
		/// </summary>
		private static void MergeCategory(string key, PdfCosDictionary destination, PdfCosDictionary source)
		{
			if (source == null || source[key] == null)
			{
				return;
			}

			var name = PdfNames.GetMatchingName(key);

			var destinationObject = destination[name] as PdfCosDictionary;

			if (destinationObject == null)
			{
				destinationObject = new PdfCosDictionary();
				destination[key] = destinationObject;
			}

			source = source[name] as PdfCosDictionary;

			if (source != null)
			{
				var keys = source.Keys;

				foreach (var sourceKey in keys)
				{
					destinationObject[sourceKey] = source[sourceKey];
				}
			}
		}

		/// <summary>
		/// Returns the value from the dictionary itself or from the nearest /Parent that has it, or
		/// null when none does. A node that names itself as its own /Parent ends the walk with
		/// null.
		/// </summary>
		internal static PdfCosObject GetInheritedAttribute(PdfCosDictionary dictionary, PdfCosName key)
		{
			PdfCosDictionary parent = null;
			var result = dictionary[key];

			if (result == null)
			{
				parent = dictionary[PdfNames.Parent] as PdfCosDictionary;
				while (parent != null)
				{
					result = parent[key];
					if (result != null)
					{
						break;
					}
					var ascendant = parent[PdfNames.Parent] as PdfCosDictionary;
					if (ascendant == parent)
					{
						result = null;
						break;
					}
					else
					{
						parent = ascendant;
					}
				}
			}

			return result;
		}
	}
}
