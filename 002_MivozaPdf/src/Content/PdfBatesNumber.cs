using System;
using System.Linq;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Content
{
	/// <summary>
	/// Provides methods for managing Bates number.
	/// </summary>
	public class PdfBatesNumber
	{
		internal PdfBatesNumber()
		{
		}

		/// <summary>
		/// Writes provided Bates number with specified appearance options to all document pages.
		/// </summary>
		/// <param name="document">Document where Bates number should be wroten.</param>
		/// <param name="batesNumberProvider">PdfBatesNumberProvider which provides Bates numbers for document pages.</param>
		/// <param name="batesNumberAppearance">Appearance options of Bates number in PDF document.</param>
		public static void WriteBatesNumber(PdfFixedDocument document, PdfBatesNumberProvider batesNumberProvider, PdfBatesNumberAppearance batesNumberAppearance)
		{
            if (document == null)
            {
                throw new ArgumentNullException("document");
            }

            if (batesNumberProvider == null)
            {
                throw new ArgumentNullException("batesNumberProvider");
            }

            if (batesNumberAppearance == null)
            {
                throw new ArgumentNullException("batesNumberAppearance");
            }


			// One pagination dictionary is reused for every page; only Contents changes per page
			// before it is passed to the marked content.
			PdfCosDictionary batesPagination = new PdfCosDictionary();
			batesPagination[PdfNames.Type] = PdfNames.Pagination;
			batesPagination[PdfNames.Subtype] = PdfNames.BatesN;

            // The provider's document settings are fetched once and copied into every page's
            // PieceInfo entry.
            string docXml = batesNumberProvider.ExportState();

			for (int i = 0; i < document.Pages.Count; i++)
			{
				string batesNumber = batesNumberProvider.GetText(i);

				PdfStringAppearanceOptions so = new PdfStringAppearanceOptions(batesNumberAppearance.Font, null, batesNumberAppearance.Brush);
				PdfStringLayoutOptions lo = new PdfStringLayoutOptions();
				lo.X = batesNumberAppearance.Location.X;
				lo.Y = batesNumberAppearance.Location.Y;
				lo.HorizontalAlign = batesNumberAppearance.HorizontalAlign;
				lo.VerticalAlign = batesNumberAppearance.VerticalAlign;

				batesPagination[PdfNames.Contents] = new PdfCosString(batesNumber);

                // The number is drawn inside an Artifact marked-content sequence, which is what
                // the reader and remover look for later.
                document.Pages[i].Graphics.BeginMarkedContent("/Artifact", batesPagination);
				document.Pages[i].Graphics.DrawString(batesNumber, so, lo);
				document.Pages[i].Graphics.EndMarkedContent();

				PdfCosDictionary pieceInfo = document.Pages[i].CosDictionary[PdfNames.PieceInfo] as PdfCosDictionary;

				// PieceInfo is created only when the page has none, so other applications' entries
				// are kept.
				if (pieceInfo == null)
				{
					pieceInfo = new PdfCosDictionary();
					document.Pages[i].CosDictionary[PdfNames.PieceInfo] = pieceInfo;
				}

				PdfCosDictionary mivozaPieceInfo = new PdfCosDictionary();
				// This key is overwritten on each call, so a page stores only the data from the
				// most recent stamp.
				pieceInfo["/MIVOZAPDF:BatesNumber"] = mivozaPieceInfo;

				mivozaPieceInfo["/LastModified"] = new PdfCosString(PdfValueConverter.FormatXmpDate(DateTime.Now));
				// RemoveKey finds entries by this Private value rather than by the key name.
				mivozaPieceInfo["/Private"] = new PdfCosName("/BatesN");
				mivozaPieceInfo["/DocSettings"] = new PdfCosString(docXml);
			}
		}

		/// <summary>
		/// Reads document stamp Bates number on specified page.
		/// </summary>
		/// <param name="page">PdfPage which contains Bates number</param>
		/// <returns>The last Bates number found on the page, or an empty string.</returns>
		public static string ReadBatesNumber(PdfPage page)
		{
			string batesNumber = "";
			// Only pages whose Contents is an array are parsed; a single-stream page returns an
			// empty string.
			PdfCosArray array = page.ContentStreamContainer[PdfNames.Contents] as PdfCosArray;

			if (array != null)
			{
				BatesNumberContentParser stack = new BatesNumberContentParser();
				stack.Context = page.ContentStreamContainer;

				for (int i = 0; i < array.Length; i++)
				{
					PdfCosStream cs = array[i] as PdfCosStream;

					if (cs != null)
					{
						// The stream position is restored after parsing so later readers of the
						// stream are not affected.
						long initialStreamPosition = cs.InternalStream.Position;

						stack.ParseContent(cs.DecodedStream, false, false);

						cs.InternalStream.Position = initialStreamPosition;
					}
				}

				stack.HandleEndParsing();
				if (stack.BatesNumbers.Count > 0)
				{
					// With several stamps on a page, the last one parsed from the content is
					// returned.
					batesNumber = stack.BatesNumbers[stack.BatesNumbers.Count - 1];
				}
			}

			return batesNumber;
		}

		/// <summary>
		/// Removes Bates number from the document page.
		/// </summary>
		/// <param name="page">PdfPage from which Bates number should be deleted.</param>
		public static void RemoveBatesNumber(PdfPage page)
		{
			ParsePage(page);
			RemoveKey(page.CosDictionary);
		}

		private static void ParsePage(PdfPage page)
		{
			PdfCosArray array = page.ContentStreamContainer[PdfNames.Contents] as PdfCosArray;

			if (array != null)
			{
				BatesNumberContentParser stack = new BatesNumberContentParser();
				stack.Context = page.ContentStreamContainer;
				stack.RemoveBatesNumbers = true;
				PdfBlockStream changedContentsStm = new PdfBlockStream();
				int firstStreamIndexPosition = -1;
				int streamCount = 0;
				int i = 0;

				// Consecutive streams that are not self-contained are joined and parsed as a
				// single unit, since a marked sequence can span them.
				do
				{
					PdfCosStream cs = array[i] as PdfCosStream;

					if (cs != null)
					{
						if (!BatesNumberContentParser.IsSelfContained(cs))
						{
							if (firstStreamIndexPosition == -1)
							{
								firstStreamIndexPosition = i;
							}

							cs.DecodedStream.WriteTo(changedContentsStm);
							// A space between streams keeps the last token of one stream from running
							// into the first token of the next.
							changedContentsStm.WriteByte((byte)' ');
							streamCount++;
						}
						else if (changedContentsStm.Position > 0)
						{
							changedContentsStm.Position = 0;
							stack.OutputStream = new PdfBlockStream();
							stack.ParseContent(changedContentsStm, true, true);
							stack.OutputStream.Position = 0;

							cs = new PdfCosStream();
							cs[PdfNames.Filter] = PdfNames.FlateDecode;

							cs.InternalStream = StreamFilters.FlateEncode(stack.OutputStream);
							
							// The run is replaced by one Flate-encoded stream at the index of its
							// first stream, so the array shrinks by streamCount-1; the loop goes on
							// with the self-contained stream that follows it.
							for (; streamCount > 0; streamCount--)
							{
								array.RemoveAt(firstStreamIndexPosition);
							}

							array.Insert(firstStreamIndexPosition, cs);

							i = firstStreamIndexPosition;
							firstStreamIndexPosition = -1;
							changedContentsStm.SetLength(0);
						}
						else
						{
							stack.OutputStream = new PdfBlockStream();
							stack.ParseContent(cs.DecodedStream, true, true);
							stack.OutputStream.Position = 0;
							// Any stream that had a filter is re-encoded with Flate, whatever its
							// original filter was, and its filter entries say so.
							if (cs[PdfNames.Filter] != null)
							{
								cs.InternalStream = StreamFilters.FlateEncode(stack.OutputStream);
								cs[PdfNames.Filter] = PdfNames.FlateDecode;
								cs[PdfNames.DecodeParms] = null;
							}
							else
							{
								cs.InternalStream = stack.OutputStream;
							}
						}
					}

					i++;
				} while (i < array.Length);
			}
		}

		private static void RemoveKey(PdfCosDictionary dict)
		{
			PdfCosDictionary batesNDict = dict[PdfNames.PieceInfo] as PdfCosDictionary;

			if (batesNDict != null)
			{
				string[] keys = batesNDict.Keys;

				// The key list is taken up front, so clearing entries inside the loop does not
				// disturb the iteration.
				foreach (string key in keys)
				{
					PdfCosDictionary batesNs = batesNDict[key] as PdfCosDictionary;

					if (batesNs != null)
					{
						string privateValue = batesNs.GetString("/Private", "");
						if (privateValue == "/BatesN")
						{
							batesNDict[key] = null;
						}
					}
				}
			}

			PdfCosDictionary resources = dict[PdfNames.Resources] as PdfCosDictionary;

			if (resources != null)
			{
				PdfCosDictionary xobject = resources[PdfNames.XObject] as PdfCosDictionary;

				if (xobject != null)
				{
					string[] keys = xobject.Keys;

					foreach (string key in keys)
					{
						PdfCosDictionary formOrImage = xobject[key] as PdfCosDictionary;
						string subType;

						if (formOrImage != null)
						{
							subType = formOrImage.GetString("/Subtype", "");
							// Form XObjects are searched recursively; image XObjects are skipped.
							if (subType == "/Form")
							{
								RemoveKey(formOrImage);
							}
						}
					}
				}
			}
		}
	}
}
