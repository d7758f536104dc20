/*
 * Opens an existing PDF from a stream, or builds an empty one, and writes documents back out.
 * Loading goes through a PdfFileParser. It reads the cross-reference, or rebuilds it from the
 * start position when that fails, then loads the security handler, catalog, info and page roots.
 * The extract methods then pull pages, outlines, destinations, attachments and scripts on demand,
 * and turn indirect page references in destinations into page indexes. Saving numbers the info
 * dictionary, the encryption dictionary and every object the catalog reports, writes them, then
 * ends with a classic xref table or a compressed xref stream plus trailer. The catalog, info,
 * encryption dictionary and previousXrefOffset link loading to the full, split (BeginSave/EndSave)
 * and incremental save paths.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Exceptions;
using Mivoza.Pdf.Core.Security;
using Mivoza.Pdf.Destinations;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Core
{
	public class PdfFile
	{
		/// <summary>
		/// Seeded once per instance by CreateRandom. Its values feed each PdfWriteContext made by
		/// WriteObjects and CreateObjectStreams.
		/// </summary>
		private Random random;

		/// <summary>
		/// Offset of the loaded file's last cross-reference, set only by the feature-based load. It
		/// is negative when that file used an xref stream. The incremental paths use the sign to
		/// choose the xref form and write the absolute value as /Prev.
		/// </summary>
		private long previousXrefOffset;

		private PdfCatalog catalog;

		private PdfCosDictionaryContainer info;

		/// <summary>
		/// Rebuilt or cleared on every save from the handler passed in, so it reflects only the
		/// most recent save call.
		/// </summary>
		private PdfCosDictionaryContainer encryptDictionary;

		private PdfSecurityHandler securityHandler;

		private PdfFileParser parser;

		public PdfFile(Stream stream)
			: this(stream, null)
		{
		}

		/// <summary>
		/// Opens lazily: only the cross-reference, security, catalog, info, optional-content and
		/// page-root data are read. If the cross-reference can neither be loaded nor rebuilt, the
		/// parser exists but nothing else is loaded.
		/// </summary>
		public PdfFile(Stream stream, string password)
		{
			OpenFile(stream, password);
			catalog = parser.Catalog;
			info = parser.Info;
			securityHandler = parser.SecurityHandler;
			random = CreateRandom();
		}

		/// <summary>
		/// Builds a minimal document in memory: a catalog at version /1.4 pointing to a Pages node
		/// with Count 0. No parser is created, and the Parser property is where one can be set.
		/// </summary>
		internal PdfFile()
		{
			PdfCosDictionaryContainer pages = new PdfCosDictionaryContainer();
			pages[PdfNames.Type] = PdfNames.Pages;
			pages[PdfNames.Count] = new PdfCosNumber(0.0);
			catalog = new PdfCatalog();
			catalog[PdfNames.Type] = PdfNames.Catalog;
			catalog[PdfNames.Version] = new PdfCosName("/1.4");
			catalog[PdfNames.Pages] = pages;
			random = CreateRandom();
		}

		/// <summary>
		/// A null features object means a full load: the whole page tree and every object are read
		/// and their references resolved. Otherwise only the parts the features enable are loaded.
		/// </summary>
		internal PdfFile(Stream stream, string password, PdfDocumentFeatures features)
		{
			try
			{
				if (features != null)
				{
					previousXrefOffset = LoadFileWithFeatures(stream, password, features);
				}
				else
				{
					LoadFullFile(stream, password);
				}
			}
			catch (PdfInvalidPasswordException)
			{
				throw;
			}
			catch (PdfEncryptionException)
			{
				throw;
			}
			catch (PdfInvalidDataException)
			{
				throw;
			}
			catch (Exception innerException)
			{
				throw new PdfException("Cannot load PDF file.", innerException);
			}
			catalog = parser.Catalog;
			info = parser.Info;
			securityHandler = parser.SecurityHandler;
			random = CreateRandom();
		}

		/// <summary>
		/// Works on a throwaway parser and puts the stream position back afterwards, so the
		/// caller's stream is left where it was. keySize stays 0 for unencrypted files and for
		/// unknown handler types.
		/// </summary>
		public static PdfEncryptionAlgorithm GetPdfFileEncryptionAlgorithm(Stream stream, out int keySize)
		{
			PdfEncryptionAlgorithm result = PdfEncryptionAlgorithm.None;
			keySize = 0;
			long position = stream.Position;
			PdfFileParser fileParser = new PdfFileParser(stream);
			bool loaded = fileParser.LoadCrossReference();
			if (!loaded)
			{
				loaded = fileParser.RebuildCrossReference(position);
			}
			// The password check's result is ignored. Only the parser's SecurityHandler is looked
			// at after it, and when the cross-reference could not be read at all the result stays
			// None.
			if (loaded)
			{
				fileParser.CheckPassword("", 0);
			}
			stream.Position = position;
			if (fileParser.SecurityHandler != null)
			{
				if (fileParser.SecurityHandler is PdfNullSecurityHandler)
				{
					result = PdfEncryptionAlgorithm.None;
				}
				else if (fileParser.SecurityHandler is PdfRc4SecurityHandler)
				{
					result = PdfEncryptionAlgorithm.RC4;
					keySize = (fileParser.SecurityHandler as PdfRc4SecurityHandler).KeySize;
				}
				else if (fileParser.SecurityHandler is PdfAesSecurityHandler)
				{
					result = PdfEncryptionAlgorithm.AES;
					keySize = (fileParser.SecurityHandler as PdfAesSecurityHandler).KeySize;
				}
				else
				{
					result = PdfEncryptionAlgorithm.Unknown;
				}
			}
			return result;
		}

		public static bool IsPdfFileEncrypted(Stream stream)
		{
			int keySize = 0;
			// Any algorithm other than None counts as encrypted, including Unknown.
			return !(GetPdfFileEncryptionAlgorithm(stream, out keySize) == PdfEncryptionAlgorithm.None);
		}

		public static bool IsPdfFileUserPassword(Stream stream, string password)
		{
			return CheckPassword(stream, password, 1);
		}

		public static bool IsPdfFileOwnerPassword(Stream stream, string password)
		{
			return CheckPassword(stream, password, 2);
		}

		/// <summary>
		/// Shares the load-or-rebuild sequence with GetPdfFileEncryptionAlgorithm and always
		/// restores the stream position. It returns false when the cross-reference cannot be read,
		/// the same as for a wrong password.
		/// </summary>
		private static bool CheckPassword(Stream stream, string password, int passwordType)
		{
			bool result = false;
			long position = stream.Position;
			PdfFileParser fileParser = new PdfFileParser(stream);
			bool loaded = fileParser.LoadCrossReference();
			if (!loaded)
			{
				loaded = fileParser.RebuildCrossReference(position);
			}
			if (loaded)
			{
				result = fileParser.CheckPassword(password, passwordType);
			}
			stream.Position = position;
			return result;
		}

		public int GetCosObjectCount()
		{
			return parser.XrefEntries.Length;
		}

		/// <summary>
		/// Loaded objects are cached on their cross-reference entry, so a repeated call returns the
		/// same instance. Out-of-range numbers and empty entries give null, and the reference is
		/// always built with generation 0.
		/// </summary>
		public PdfCosObject GetCosObjectByNumber(uint objectNumber)
		{
			PdfCosObject pdfCosObject = null;
			if (objectNumber < parser.XrefEntries.Length)
			{
				CrossReferenceEntry entry = parser.XrefEntries[objectNumber];
				if (entry != null)
				{
					if (entry.LoadedObject != null)
					{
						pdfCosObject = entry.LoadedObject;
					}
					else
					{
						PdfCosIndirectReference objectReference = new PdfCosIndirectReference((int)objectNumber, 0);
						pdfCosObject = parser.LoadObject(objectReference, securityHandler);
						entry.LoadedObject = pdfCosObject;
					}
				}
			}
			return pdfCosObject;
		}

		public PdfDocumentInformation ExtractDocumentInformation()
		{
			PdfDocumentInformation result = null;
			if (info != null)
			{
				result = new PdfDocumentInformation(info);
			}
			return result;
		}

		public PdfPageContent ExtractPageContent(int pageNumber)
		{
			return ExtractPageContent(pageNumber, null);
		}

		/// <summary>
		/// With a clip rectangle, the two visual corners (top-left and bottom-right) are mapped
		/// through the page box and /Rotate into unrotated page coordinates. The result then
		/// replaces /CropBox on the loaded page dictionary, so the returned content is limited to
		/// that area.
		/// </summary>
		public PdfPageContent ExtractPageContent(int pageNumber, PdfVisualRectangle clipRectangle)
		{
			PdfCosDictionary dictionary = parser.LoadPageForContent(pageNumber);
			if (clipRectangle != null)
			{
				// The crop box is preferred, with the media box as fallback.
				PdfCosArray pageBox = dictionary[PdfNames.CropBox] as PdfCosArray;
				if (pageBox == null)
				{
					pageBox = (dictionary[PdfNames.MediaBox] as PdfCosArray);
				}
				double cropBoxLeft = pageBox.GetElementAsNumber(0);
				double cropBoxTop = pageBox.GetElementAsNumber(1);
				double cropBoxRight = pageBox.GetElementAsNumber(2);
				double cropBoxBottom = pageBox.GetElementAsNumber(3);
				int rotate = dictionary.GetKeyValueAsInt(PdfNames.Rotate, 0);
				PdfPoint topLeft = PdfPageUtility.ToStandardPointInBox(new PdfPoint(clipRectangle.Left, clipRectangle.Top), cropBoxLeft, cropBoxTop, cropBoxRight, cropBoxBottom, rotate);
				PdfPoint bottomRight = PdfPageUtility.ToStandardPointInBox(new PdfPoint(clipRectangle.Left + clipRectangle.Width, clipRectangle.Top + clipRectangle.Height), cropBoxLeft, cropBoxTop, cropBoxRight, cropBoxBottom, rotate);
				PdfStandardRectangle clipBox = new PdfStandardRectangle(topLeft.X, topLeft.Y, bottomRight.X, bottomRight.Y);
				dictionary[PdfNames.CropBox] = clipBox.CosArray;
			}
			return new PdfPageContent(dictionary);
		}

		/// <summary>
		/// Only entries of the page's /Properties resource whose /Type is /OCG are collected. Their
		/// /Name values are returned in key order, and null (not an empty array) means none were
		/// found.
		/// </summary>
		public string[] ExtractPageOptionalContentGroupNames(int pageNumber)
		{
			PdfCosDictionary page = parser.LoadPage(pageNumber, true, false);
			List<string> list = new List<string>();
			PdfCosDictionary resources = page[PdfNames.Resources] as PdfCosDictionary;
			if (resources != null)
			{
				PdfCosDictionary properties = resources[PdfNames.Properties] as PdfCosDictionary;
				if (properties != null)
				{
					string[] keys = properties.Keys;
					foreach (string key in keys)
					{
						PdfCosDictionary group = properties[key] as PdfCosDictionary;
						if (group != null)
						{
							string type = group.GetKeyValueAsString(PdfNames.Type, "");
							if (type == "/OCG")
							{
								string name = group.GetKeyValueAsString(PdfNames.Name, "");
								list.Add(name);
							}
						}
					}
				}
			}
			if (list.Count > 0)
			{
				return list.ToArray();
			}
			return null;
		}

		/// <summary>
		/// Returns null when the page has no content streams or when the named layer produced no
		/// output.
		/// </summary>
		public PdfPageOptionalContent ExtractPageOptionalContentGroup(int pageNumber, string ocgName)
		{
			PdfPageOptionalContent result = null;
			PdfCosDictionary page = parser.LoadPageForContent(pageNumber);
			PdfCosArray contents = page[PdfNames.Contents] as PdfCosArray;
			// /Contents may be a single stream or an array. A single stream is wrapped in a new
			// array so the loop below handles both the same way.
			if (contents == null)
			{
				PdfCosStream contentStream = page[PdfNames.Contents] as PdfCosStream;
				if (contentStream != null)
				{
					contents = new PdfCosArray();
					contents.Add(contentStream);
				}
			}
			if (contents != null)
			{
				LayerContentExtractor contentProcessor = new LayerContentExtractor();
				contentProcessor.LayerName = ocgName;
				contentProcessor.Context = page;
				for (int i = 0; i < contents.Length; i++)
				{
					PdfCosStream stream = contents[i] as PdfCosStream;
					if (stream != null)
					{
						// Each stream's read position is saved and restored around parsing, so the
						// same stream can be decoded again later.
						long position = stream.InternalStream.Position;
						contentProcessor.ParseContent(stream.DecodedStream, false, false);
						stream.InternalStream.Position = position;
					}
				}
				// Called once after all streams, so content split across several streams is
				// handled as one sequence before the output is read.
				contentProcessor.HandleEndParsing();
				if (contentProcessor.OutputStream.Length > 0)
				{
					// The extractor's output is rewound before being compressed, since it has just
					// been written to.
					contentProcessor.OutputStream.Position = 0L;
					PdfCosStream optionalContentStream = new PdfCosStream();
					optionalContentStream.InternalStream = StreamFilters.FlateEncode(contentProcessor.OutputStream);
					optionalContentStream[PdfNames.Filter] = PdfNames.FlateDecode;
					// A standalone page dictionary holds the extracted layer: compressed content,
					// the resources the extractor gathered, and the original page's boxes and
					// rotation.
					PdfCosDictionary optionalContentPage = new PdfCosDictionary();
					optionalContentPage[PdfNames.Contents] = optionalContentStream;
					optionalContentPage[PdfNames.Resources] = contentProcessor.Resources;
					optionalContentPage[PdfNames.MediaBox] = page[PdfNames.MediaBox];
					optionalContentPage[PdfNames.CropBox] = page[PdfNames.CropBox];
					optionalContentPage[PdfNames.Rotate] = page[PdfNames.Rotate];
					result = new PdfPageOptionalContent(optionalContentPage);
				}
			}
			return result;
		}

		/// <summary>
		/// Both bounds are inclusive. For example, 3 to 5 gives three pages, and fromPage greater
		/// than toPage gives an empty array.
		/// </summary>
		public PdfPageContent[] ExtractPageContent(int fromPage, int toPage)
		{
			List<PdfPageContent> list = new List<PdfPageContent>();
			for (int i = fromPage; i <= toPage; i++)
			{
				PdfPageContent item = ExtractPageContent(i);
				list.Add(item);
			}
			return list.ToArray();
		}

		public PdfPage ExtractPage(int pageNumber)
		{
			return LoadPage(pageNumber, false);
		}

		public PdfPageInfo ExtractPageInfo(int pageNumber)
		{
			PdfCosDictionary pageObject = parser.LoadPage(pageNumber, false, false);
			return new PdfPageInfo(pageObject);
		}

		/// <summary>
		/// Annotations must be loaded before ConvertPageLinkDestinations runs, because it walks
		/// page.Annotations.
		/// </summary>
		internal PdfPage LoadPage(int pageNumber, bool extendedLoad)
		{
			PdfCosDictionary pageObject = parser.LoadPage(pageNumber, true, extendedLoad);
			PdfPage pdfPage = new PdfPage(pageObject as PdfCosDictionaryContainer, true, true, true);
			pdfPage.LoadAnnotations();
			ConvertPageLinkDestinations(pdfPage);
			pdfPage.LoadFields();
			pdfPage.LoadOptionalContentGroups(parser.OCProperties);
			return pdfPage;
		}

		/// <summary>
		/// In each link annotation, a destination whose first array element is an indirect page
		/// reference gets that element replaced by the page index, and the same array is rewrapped
		/// as a page-number destination. For example, if GetPageIndex returns 2 for the referenced
		/// object, element 0 becomes the number 2. A GoTo action is examined only when the link has
		/// no direct destination. A negative index leaves the destination as it is.
		/// </summary>
		private void ConvertPageLinkDestinations(PdfPage page)
		{
			for (int i = 0; i < page.Annotations.Count; i++)
			{
				if (page.Annotations[i].Type == PdfAnnotationType.Link)
				{
					PdfLinkAnnotation link = page.Annotations[i] as PdfLinkAnnotation;
					PdfPageDirectDestination directDestination = link.Destination as PdfPageDirectDestination;
					if (directDestination != null)
					{
						PdfCosIndirectReference pageReference = directDestination.CosArray[0] as PdfCosIndirectReference;
						if (pageReference != null)
						{
							int pageIndex = parser.GetPageIndex(pageReference.ObjectNumber);
							if (pageIndex >= 0)
							{
								directDestination.CosArray[0] = new PdfCosNumber(pageIndex);
								PdfPageNumberDestination destination = new PdfPageNumberDestination(directDestination.CosArray);
								link.Destination = destination;
								directDestination = null;
							}
						}
					}
					else
					{
						PdfGoToAction goToAction = link.Action as PdfGoToAction;
						if (goToAction != null)
						{
							directDestination = (goToAction.Destination as PdfPageDirectDestination);
							if (directDestination != null)
							{
								PdfCosIndirectReference actionPageReference = directDestination.CosArray[0] as PdfCosIndirectReference;
								if (actionPageReference != null)
								{
									int actionPageIndex = parser.GetPageIndex(actionPageReference.ObjectNumber);
									if (actionPageIndex >= 0)
									{
										directDestination.CosArray[0] = new PdfCosNumber(actionPageIndex);
										PdfPageNumberDestination actionDestination = new PdfPageNumberDestination(directDestination.CosArray);
										goToAction.Destination = actionDestination;
										directDestination = null;
									}
								}
							}
						}
					}
				}
			}
		}

		public PdfJavaScriptBlockCollection ExtractJavaScriptFragments()
		{
			parser.LoadJavaScript();
			return new PdfJavaScriptBlockCollection(catalog);
		}

		public PdfNamedDestinationCollection ExtractNamedDestinations()
		{
			return ExtractNamedDestinations(false);
		}

		/// <summary>
		/// Named destinations are loaded into the catalog first, then the same
		/// reference-to-page-index conversion as for links is applied to each one.
		/// </summary>
		public PdfNamedDestinationCollection ExtractNamedDestinations(bool enableFastLookup)
		{
			parser.LoadDests();
			PdfNamedDestinationCollection namedDestinations = new PdfNamedDestinationCollection(catalog, enableFastLookup);
			for (int i = 0; i < namedDestinations.Count; i++)
			{
				PdfPageDirectDestination directDestination = namedDestinations[i].Destination as PdfPageDirectDestination;
				if (directDestination != null)
				{
					PdfCosIndirectReference pageReference = directDestination.CosArray[0] as PdfCosIndirectReference;
					if (pageReference != null)
					{
						int pageIndex = parser.GetPageIndex(pageReference.ObjectNumber);
						if (pageIndex >= 0)
						{
							directDestination.CosArray[0] = new PdfCosNumber(pageIndex);
							PdfPageNumberDestination destination = new PdfPageNumberDestination(directDestination.CosArray);
							namedDestinations[i].Destination = destination;
							directDestination = null;
						}
					}
				}
			}
			return namedDestinations;
		}

		public PdfDocumentFileAttachmentCollection ExtractFileAttachments()
		{
			parser.LoadEmbeddedFiles();
			return new PdfDocumentFileAttachmentCollection(catalog);
		}

		/// <summary>
		/// A temporary PdfFixedDocument supplies the outline collection to fill. Its
		/// UncheckDirectory is cleared before the collection is returned on its own.
		/// </summary>
		public PdfOutlineItemCollection ExtractOutlines()
		{
			PdfFixedDocument document = new PdfFixedDocument();
			PdfCosDictionary outlines = parser.LoadOutlines();
			if (outlines != null)
			{
				PdfCosDictionary first = outlines[PdfNames.First] as PdfCosDictionary;
				LoadOutlineItems(first, document.Outline);
			}
			PdfOutlineItemCollection outline = document.Outline;
			outline.UncheckDirectory = null;
			document = null;
			return outline;
		}

		/// <summary>
		/// Walks one sibling chain through /Next and recurses into each item's /First child, so
		/// nesting depth sets the recursion depth. Destination handling matches
		/// ConvertPageLinkDestinations.
		/// </summary>
		private void LoadOutlineItems(PdfCosDictionary itemDictionary, PdfOutlineItemCollection items)
		{
			PdfCosDictionary next;
			for (; itemDictionary != null; itemDictionary = next)
			{
				// The next sibling is read before the current item is processed, and the loop ends
				// when /Next is missing or is not a dictionary.
				next = (itemDictionary[PdfNames.Next] as PdfCosDictionary);
				PdfOutlineItem outlineItem = new PdfOutlineItem(itemDictionary);
				items.Add(outlineItem);
				PdfPageDirectDestination directDestination = outlineItem.Destination as PdfPageDirectDestination;
				if (directDestination != null)
				{
					PdfCosIndirectReference pageReference = directDestination.CosArray[0] as PdfCosIndirectReference;
					if (pageReference != null)
					{
						int pageIndex = parser.GetPageIndex(pageReference.ObjectNumber);
						if (pageIndex >= 0)
						{
							directDestination.CosArray[0] = new PdfCosNumber(pageIndex);
							PdfPageNumberDestination destination = new PdfPageNumberDestination(directDestination.CosArray);
							outlineItem.Destination = destination;
							directDestination = null;
						}
					}
				}
				else
				{
					PdfGoToAction goToAction = outlineItem.Action as PdfGoToAction;
					if (goToAction != null)
					{
						directDestination = (goToAction.Destination as PdfPageDirectDestination);
						if (directDestination != null)
						{
							PdfCosIndirectReference actionPageReference = directDestination.CosArray[0] as PdfCosIndirectReference;
							if (actionPageReference != null)
							{
								int actionPageIndex = parser.GetPageIndex(actionPageReference.ObjectNumber);
								if (actionPageIndex >= 0)
								{
									directDestination.CosArray[0] = new PdfCosNumber(actionPageIndex);
									PdfPageNumberDestination actionDestination = new PdfPageNumberDestination(directDestination.CosArray);
									goToAction.Destination = actionDestination;
									directDestination = null;
								}
							}
						}
					}
				}
				LoadOutlineItems((itemDictionary[PdfNames.First] as PdfCosDictionary), outlineItem.Items);
			}
		}

		internal PdfCatalog Catalog
		{
			get
			{
				return catalog;
			}
		}

		internal PdfCosDictionaryContainer Info
		{
			get
			{
				return info;
			}
			set
			{
				info = value;
			}
		}

		internal PdfCosDictionaryContainer EncryptDictionary
		{
			get
			{
				return encryptDictionary;
			}
			set
			{
				encryptDictionary = value;
			}
		}

		public PdfSecurityHandler SecurityHandler
		{
			get
			{
				return securityHandler;
			}
		}

		internal PdfFileParser Parser
		{
			get
			{
				return parser;
			}
			set
			{
				parser = value;
			}
		}

		public int PageCount
		{
			get
			{
				return parser.PageCount;
			}
		}

		/// <summary>
		/// The seed starts from the current ticks and is multiplied by every non-zero GUID byte;
		/// zero bytes are skipped so they cannot zero the product. The long wraps on overflow in
		/// the default unchecked context. The low and high 32-bit halves are then added together as
		/// the Random seed. For example, ticks 10 with non-zero bytes 2 and 3 gives 60, with halves
		/// 60 and 0, so the seed is 60.
		/// </summary>
		private Random CreateRandom()
		{
			byte[] guidBytes = Guid.NewGuid().ToByteArray();
			long seed = DateTime.Now.Ticks;
			int i;
			for (i = 0; i < guidBytes.Length; i++)
			{
				if (guidBytes[i] != 0)
				{
					seed *= guidBytes[i];
				}
			}
			int low = (int)seed;
			int high = (int)((seed >> 32) & 4294967295L);
			return new Random(low + high);
		}

		/// <summary>
		/// A full load builds on OpenFile and then reads the whole page tree and every object, and
		/// resolves all references. This is done eagerly rather than on demand.
		/// </summary>
		private void LoadFullFile(Stream stream, string password)
		{
			OpenFile(stream, password);
			parser.LoadPageTree();
			parser.LoadAllObjects();
			parser.ResolveAllReferences();
		}

		private void OpenFile(Stream stream, string password)
		{
			long position = stream.Position;
			parser = new PdfFileParser(stream);
			bool loaded = parser.LoadCrossReference();
			if (!loaded)
			{
				// If reading the cross-reference from the file fails, it is rebuilt by scanning
				// from the stream's starting position.
				loaded = parser.RebuildCrossReference(position);
			}
			if (loaded)
			{
				parser.LoadSecurityHandler(password);
				parser.LoadCatalog();
				parser.LoadInfo();
				parser.LoadOCProperties();
				parser.LoadPagesRoot();
				parser.CollectPageObjectNumbers();
			}
		}

		/// <summary>
		/// Returns the cross-reference offset, negated when the file uses an xref stream. The
		/// constructor stores this in previousXrefOffset for later incremental saves.
		/// </summary>
		private long LoadFileWithFeatures(Stream stream, string password, PdfDocumentFeatures features)
		{
			long position = stream.Position;
			parser = new PdfFileParser(stream);
			long xrefOffset = 0L;
			bool loaded = parser.LoadCrossReference();
			if (!loaded)
			{
				loaded = parser.RebuildCrossReference(position);
			}
			if (loaded)
			{
				xrefOffset = parser.XrefOffset;
				if (parser.HasXrefStream)
				{
					xrefOffset = -xrefOffset;
				}
				parser.LoadSecurityHandler(password);
				parser.LoadCatalog();
				parser.LoadInfo();
				if (features.EnablePages)
				{
					parser.LoadPagesRoot();
					parser.LoadPageTree();
				}
				// Each catalog entry is loaded unless its feature flag is off. Inside the switch,
				// continue moves to the next key of the foreach loop.
				string[] keys = parser.Catalog.Keys;
				foreach (string key in keys)
				{
					switch (key)
					{
					case "/Pages":
						if (!features.EnablePages)
						{
							continue;
						}
						parser.LoadCatalogEntry(key);
						continue;
					case "/Outlines":
						if (!features.EnableDocumentOutline)
						{
							continue;
						}
						parser.LoadCatalogEntry("/Outlines");
						continue;
					case "/AcroForm":
						if (!features.EnableDocumentFormFields)
						{
							continue;
						}
						parser.LoadCatalogEntry("/AcroForm");
						continue;
					// /Names is not loaded as a whole; only the subtrees enabled by the flags are
					// requested by name.
					case "/Names":
						if (features.EnableDocumentJavaScriptFragments)
						{
							parser.LoadCatalogEntry("/JavaScripts");
						}
						if (features.EnableDocumentFileAttachments)
						{
							parser.LoadCatalogEntry("/EmbeddedFiles");
						}
						if (features.EnableDocumentNamedDestinations)
						{
							parser.LoadCatalogEntry("/Dests");
						}
						if (!features.ShowWindow)
						{
							continue;
						}
						parser.LoadCatalogEntry("/Threads");
						continue;
					case "/StructTreeRoot":
						if (!features.ReduceConfig)
						{
							continue;
						}
						parser.LoadCatalogEntry("/StructTreeRoot");
						continue;
					default:
						parser.LoadCatalogEntry(key);
						continue;
					}
				}
				if (features.EnablePages)
				{
					for (int i = 0; i < parser.PageCount; i++)
					{
						parser.LoadPageEntries(i, features.EnablePageAnnotations, features.EnablePageGraphics);
					}
				}
				// Loading catalog entries must not mark the catalog as changed, so the flag is
				// reset once loading is done.
				parser.Catalog.IsModified = false;
			}
			return xrefOffset;
		}

		/// <summary>
		/// When useXrefStream is set, no table is written and the position passed on is 0.
		/// WriteTrailer then takes the real xref-stream position itself.
		/// </summary>
		internal void Save(Stream stream, byte[] fileId, PdfSecurityHandler handler, bool useXrefStream)
		{
			WriteHeader(stream);
			PdfWriteContext output = WriteObjects(stream, handler, useXrefStream);
			long position = 0L;
			if (!useXrefStream)
			{
				position = WriteXrefTable(output);
			}
			WriteTrailer(output, position, 0L, fileId, useXrefStream);
		}

		private void WriteHeader(Stream stream)
		{
			// The stored version is a PDF name such as "/1.4". The leading slash is removed before
			// it goes in the header, and documents without /Version default to 1.4.
			string text = catalog.GetString("/Version", "/1.4");
			text = text.Substring(1);
			PdfTokenWriter.WriteHeader(stream, text);
		}

		/// <summary>
		/// Numbering order is fixed: info first, then the new encryption dictionary, then every
		/// object the catalog reports, each taking numbers upward from 1. Numbers are all assigned
		/// before anything is written, so references between objects can be written.
		/// </summary>
		private PdfWriteContext WriteObjects(Stream stream, PdfSecurityHandler handler, bool compressObjects)
		{
			PdfSecurityHandler writeHandler = handler ?? new PdfNullSecurityHandler();
			PdfWriteContext output = new PdfWriteContext(random.Next(), stream, writeHandler, false);
			long objectNumber = 1L;
			output.BaseObjectNumber = objectNumber;
			if (info != null)
			{
				objectNumber = info.AssignNumber(output, objectNumber);
			}
			if (handler != null)
			{
				encryptDictionary = handler.CreateEncryptDictionary();
				objectNumber = encryptDictionary.AssignNumber(output, objectNumber);
			}
			else
			{
				encryptDictionary = null;
			}
			Dictionary<IPdfNumberedObject, bool> objectMap = catalog.ProcessActivity();
			foreach (KeyValuePair<IPdfNumberedObject, bool> item in objectMap)
			{
				objectNumber = item.Key.AssignObjectNumber(output, objectNumber);
			}
			// The table is indexed by object number starting from BaseObjectNumber, with slot 0 reserved
			// for the free entry.
			output.ObjectOffsets = new long[objectNumber - output.BaseObjectNumber + 1];
			if (info != null)
			{
				info.WriteTo(output, info.ObjectNumber);
			}
			// The encryption dictionary is written with a null handler and the real handler is
			// restored afterwards, so that dictionary itself is not encrypted.
			if (encryptDictionary != null)
			{
				writeHandler = output.SecurityHandler;
				output.SecurityHandler = new PdfNullSecurityHandler();
				encryptDictionary.WriteTo(output, encryptDictionary.ObjectNumber);
				output.SecurityHandler = writeHandler;
			}
			// Streams are written as ordinary objects, and all other objects are packed into
			// object streams. The info and encryption dictionaries were already written directly
			// above.
			if (compressObjects)
			{
				List<IPdfNumberedObject> objects = new List<IPdfNumberedObject>();
				List<IPdfNumberedObject> streams = new List<IPdfNumberedObject>();
				foreach (KeyValuePair<IPdfNumberedObject, bool> item2 in objectMap)
				{
					PdfCosStream pdfCosStream = item2.Key as PdfCosStream;
					if (pdfCosStream != null)
					{
						streams.Add(pdfCosStream);
					}
					else
					{
						objects.Add(item2.Key);
					}
				}
				List<PdfCosStream> objectStreams = CreateObjectStreams(output, objects, ref objectNumber);
				output.ResizeObjectOffsets(objectNumber);
				// The next free number after the object streams is kept as BaseObjectNumber, where
				// the xref stream created later takes its own number.
				output.BaseObjectNumber = objectNumber;
				for (int i = 0; i < streams.Count; i++)
				{
					streams[i].Write(output, streams[i].Number);
				}
				for (int j = 0; j < objectStreams.Count; j++)
				{
					objectStreams[j].Write(output, objectStreams[j].Number);
				}
			}
			else
			{
				foreach (KeyValuePair<IPdfNumberedObject, bool> item3 in objectMap)
				{
					item3.Key.Write(output, item3.Key.Number);
				}
			}
			return output;
		}

		/// <summary>
		/// Every slot after 0 is written as an in-use entry with a zero-padded ten-digit offset and
		/// generation 0. Slot 0 is written as the free entry with generation 65535. The return
		/// value is the table's own offset, which is needed for startxref.
		/// </summary>
		private long WriteXrefTable(PdfWriteContext output)
		{
			long position = output.OutputStream.Position;
			string header = string.Format(CultureInfo.InvariantCulture, "xref\r\n0 {0}\r\n", output.ObjectOffsets.Length);
			PdfTokenWriter.WriteText(output.OutputStream, header);
			PdfTokenWriter.WriteText(output.OutputStream, "0000000000 65535 f\r\n");
			for (int i = 1; i < output.ObjectOffsets.Length; i++)
			{
				string entry = string.Format(CultureInfo.InvariantCulture, "{0:0000000000} 00000 n\r\n", output.ObjectOffsets[i]);
				PdfTokenWriter.WriteText(output.OutputStream, entry);
			}
			return position;
		}

		/// <summary>
		/// The first 16 bytes of fileId are written as one hex string and used for both /ID
		/// entries. A non-negative previousXref without xref streams gives a classic trailer
		/// dictionary. A negative previousXref, or a full save with useXrefStream, gives an xref
		/// stream instead. /Prev carries the absolute value, and 0 means there is no /Prev.
		/// </summary>
		private void WriteTrailer(PdfWriteContext output, long xrefPosition, long previousXref, byte[] fileId, bool useXrefStream)
		{
			string text = string.Format(CultureInfo.InvariantCulture, "<{0:X02}{1:X02}{2:X02}{3:X02}{4:X02}{5:X02}{6:X02}{7:X02}{8:X02}{9:X02}{10:X02}{11:X02}{12:X02}{13:X02}{14:X02}{15:X02}>", fileId[0], fileId[1], fileId[2], fileId[3], fileId[4], fileId[5], fileId[6], fileId[7], fileId[8], fileId[9], fileId[10], fileId[11], fileId[12], fileId[13], fileId[14], fileId[15]);
			PdfCosArray ids = new PdfCosArray();
			ids.Add(new PdfCosRawValue(text));
			ids.Add(new PdfCosRawValue(text));
			if (previousXref >= 0 && !useXrefStream)
			{
				PdfTokenWriter.WriteText(output.OutputStream, "trailer\r\n");
				PdfCosDictionary trailer = new PdfCosDictionary();
				trailer[PdfNames.Size] = new PdfCosNumber(output.ObjectOffsets.Length);
				trailer[PdfNames.Root] = catalog;
				if (info != null)
				{
					trailer[PdfNames.Info] = info;
				}
				if (encryptDictionary != null)
				{
					trailer[PdfNames.Encrypt] = encryptDictionary;
				}
				if (previousXref != 0)
				{
					trailer[PdfNames.Prev] = new PdfCosNumber((double)Math.Abs(previousXref));
				}
				trailer[PdfNames.ID] = ids;
				trailer.WriteTo(output, 0L);
			}
			else
			{
				PdfCosStream xrefStream = null;
				if (useXrefStream)
				{
					// For a full xref-stream save, the stream starts at the current output
					// position. That position replaces the 0 passed in and is the one written
					// after startxref.
					xrefPosition = output.OutputStream.Position;
					xrefStream = CreateXrefStream(output, xrefPosition);
					if (encryptDictionary != null)
					{
						xrefStream[PdfNames.Encrypt] = encryptDictionary;
					}
				}
				else
				{
					xrefStream = CreateIncrementalXrefStream(output);
				}
				xrefStream[PdfNames.Root] = catalog;
				xrefStream[PdfNames.Size] = new PdfCosNumber(output.ObjectOffsets.Length);
				if (previousXref != 0)
				{
					xrefStream[PdfNames.Prev] = new PdfCosNumber((double)Math.Abs(previousXref));
				}
				xrefStream[PdfNames.ID] = ids;
				// The xref stream is always written unencrypted, so the null handler is set before
				// writing it.
				output.SecurityHandler = new PdfNullSecurityHandler();
				xrefStream.WriteTo(output, 0L);
			}
			PdfTokenWriter.WriteText(output.OutputStream, "\r\nstartxref\r\n");
			PdfTokenWriter.WriteNumber(output.OutputStream, new double[] { xrefPosition });
			PdfTokenWriter.WriteText(output.OutputStream, "\r\n%%EOF\r\n");
		}

		/// <summary>
		/// A first object number of 1 means a new file, so the header is written and append mode is
		/// off. Any other value continues an existing file without a header.
		/// </summary>
		internal PdfWriteContext BeginSave(Stream stream, PdfSecurityHandler handler, long firstObjectNumber)
		{
			bool appendMode = true;
			if (firstObjectNumber == 1)
			{
				WriteHeader(stream);
				appendMode = false;
			}
			if (handler != null)
			{
				encryptDictionary = handler.CreateEncryptDictionary();
			}
			else
			{
				encryptDictionary = null;
			}
			Random streamRandom = new Random();
			handler = (handler ?? new PdfNullSecurityHandler());
			PdfWriteContext output = new PdfWriteContext(streamRandom.Next(), stream, handler, appendMode);
			PdfCosDictionaryContainer pages = catalog[PdfNames.Pages] as PdfCosDictionaryContainer;
			// Page objects are numbered first, and the numbering returns the next free number for
			// the objects written by EndSave.
			firstObjectNumber = pages.AssignNumber(output, firstObjectNumber);
			output.BaseObjectNumber = firstObjectNumber;
			return output;
		}

		/// <summary>
		/// Continues numbering from BeginSave's BaseObjectNumber in the same order as WriteObjects:
		/// info, encryption dictionary, then catalog objects. After that it writes them and ends
		/// with an xref section and trailer.
		/// </summary>
		internal void EndSave(PdfWriteContext output, byte[] fileId)
		{
			long objectNumber = output.BaseObjectNumber;
			if (info != null)
			{
				objectNumber = info.AssignNumber(output, objectNumber);
			}
			if (encryptDictionary != null)
			{
				objectNumber = encryptDictionary.AssignNumber(output, objectNumber);
			}
			Dictionary<IPdfNumberedObject, bool> dictionary = catalog.ProcessActivity();
			foreach (KeyValuePair<IPdfNumberedObject, bool> item in dictionary)
			{
				objectNumber = item.Key.AssignObjectNumber(output, objectNumber);
			}
			output.ResizeObjectOffsets(objectNumber - 1);
			if (info != null)
			{
				info.WriteTo(output, info.ObjectNumber);
			}
			if (encryptDictionary != null)
			{
				PdfSecurityHandler writeHandler = output.SecurityHandler;
				output.SecurityHandler = new PdfNullSecurityHandler();
				encryptDictionary.WriteTo(output, encryptDictionary.ObjectNumber);
				output.SecurityHandler = writeHandler;
			}
			foreach (KeyValuePair<IPdfNumberedObject, bool> item2 in dictionary)
			{
				item2.Key.Write(output, item2.Key.Number);
			}
			long position = 0L;
			// An incremental context gets subsectioned entries, and an xref stream when the
			// original file had one. Otherwise a full table is written.
			if (output.IncrementalSave)
			{
				position = WriteIncrementalXrefTable(output, previousXrefOffset < 0);
			}
			else
			{
				position = WriteXrefTable(output);
			}
			WriteTrailer(output, position, previousXrefOffset, fileId, false);
		}

		/// <summary>
		/// The incremental section is appended at the end of the existing data after a line feed
		/// (byte 10). This keeps the new objects from running into the previous end-of-file marker.
		/// </summary>
		internal void SaveIncremental(Stream stream, byte[] fileId, PdfSecurityHandler handler, long firstObjectNumber)
		{
			stream.Seek(0L, SeekOrigin.End);
			stream.WriteByte(10);
			PdfWriteContext output = WriteIncrementalObjects(stream, handler, firstObjectNumber);
			long position = WriteIncrementalXrefTable(output, previousXrefOffset < 0);
			WriteTrailer(output, position, previousXrefOffset, fileId, false);
		}

		/// <summary>
		/// Only the info dictionary and the catalog's reported objects are numbered and written.
		/// The offsets array is indexed directly by object number, so slots below the first new
		/// number stay 0 and are left out of the xref.
		/// </summary>
		private PdfWriteContext WriteIncrementalObjects(Stream stream, PdfSecurityHandler handler, long objectNumber)
		{
			Random streamRandom = new Random();
			handler = (handler ?? new PdfNullSecurityHandler());
			PdfWriteContext output = new PdfWriteContext(streamRandom.Next(), stream, handler, true);
			output.BaseObjectNumber = objectNumber;
			if (info != null)
			{
				objectNumber = info.AssignNumber(output, objectNumber);
			}
			Dictionary<IPdfNumberedObject, bool> dictionary = catalog.ProcessActivity();
			foreach (KeyValuePair<IPdfNumberedObject, bool> item in dictionary)
			{
				objectNumber = item.Key.AssignObjectNumber(output, objectNumber);
			}
			output.BaseObjectNumber = objectNumber;
			// When the original file used an xref stream, one extra slot is kept for that stream's
			// own number. BaseObjectNumber was set before the increment so the stream takes that
			// number.
			if (previousXrefOffset < 0)
			{
				objectNumber++;
			}
			output.ObjectOffsets = new long[objectNumber];
			if (info != null)
			{
				info.WriteTo(output, info.ObjectNumber);
			}
			foreach (KeyValuePair<IPdfNumberedObject, bool> item2 in dictionary)
			{
				item2.Key.Write(output, item2.Key.Number);
			}
			return output;
		}

		/// <summary>
		/// Writes only runs of non-zero offsets, each as a "first count" subsection. For example,
		/// offsets [0, 100, 200, 0, 400] give "1 2" with two entries, then "4 1". With
		/// useXrefStream set, nothing is written here and only the position is returned.
		/// </summary>
		private long WriteIncrementalXrefTable(PdfWriteContext output, bool useXrefStream)
		{
			long position = output.OutputStream.Position;
			if (!useXrefStream)
			{
				PdfTokenWriter.WriteText(output.OutputStream, "xref\n");
				for (int i = 1; i < output.ObjectOffsets.Length; i++)
				{
					if (output.ObjectOffsets[i] != 0)
					{
						int count = 0;
						for (int j = i; j < output.ObjectOffsets.Length && output.ObjectOffsets[j] != 0; j++)
						{
							count++;
						}
						string section = string.Format(CultureInfo.InvariantCulture, "{0} {1}\n", i, count);
						PdfTokenWriter.WriteText(output.OutputStream, section);
						for (int k = i; k < i + count; k++)
						{
							string entry = string.Format(CultureInfo.InvariantCulture, "{0:0000000000} 00000 n\r\n", output.ObjectOffsets[k]);
							PdfTokenWriter.WriteText(output.OutputStream, entry);
						}
						// Skipping past the run is enough, because the slot right after it is
						// either zero or past the end.
						i += count;
					}
				}
				// "xref\n" is 5 bytes. If nothing followed it, an empty "0 0" subsection is added
				// so the section is not left bare.
				if (output.OutputStream.Position - position <= 5)
				{
					PdfTokenWriter.WriteText(output.OutputStream, "0 0\n");
				}
			}
			return position;
		}

		/// <summary>
		/// Fills the whole buffer from its last byte backward, most significant byte first. For
		/// example, 300 in a 2-byte buffer becomes [1, 44]. Bytes that do not fit in the buffer are
		/// dropped.
		/// </summary>
		private void WriteBigEndian(long value, byte[] buffer)
		{
			byte b = 0;
			for (int i = 0; i < buffer.Length; i++)
			{
				b = (byte)(value & 255);
				buffer[buffer.Length - i - 1] = b;
				value >>= 8;
			}
		}

		/// <summary>
		/// The last slot is set to the xref stream's own offset. Being the highest offset, it sets
		/// the byte width of the offset field: 70000 shifts to 273, then 1, then 0, so the width is
		/// 3. Each entry is type, offset and index bytes, matching the /W array [1 width 1].
		/// </summary>
		private PdfCosStream CreateXrefStream(PdfWriteContext output, long xrefPosition)
		{
			output.ObjectOffsets[output.ObjectOffsets.Length - 1] = xrefPosition;
			long maxOffset = output.ObjectOffsets[output.ObjectOffsets.Length - 1];
			int width = 0;
			while (maxOffset > 0)
			{
				width++;
				maxOffset >>= 8;
			}
			byte[] buffer = new byte[width];
			PdfBlockStream data = new PdfBlockStream();
			data.WriteByte(0);
			WriteBigEndian(65535L, buffer);
			data.Write(buffer, 0, width);
			data.WriteByte(0);
			byte entryType = 0;
			byte entryIndex = 0;
			for (int i = 1; i < output.ObjectOffsets.Length; i++)
			{
				entryType = 1;
				entryIndex = 0;
				long offset = output.ObjectOffsets[i];
				// A negative offset marks an object inside an object stream, stored as
				// -((streamNumber << 8) + index). For example, -3077 decodes to index 5 (3077 &
				// 255) in stream 12 (3077 >> 8), and becomes a type-2 entry.
				if (offset < 0)
				{
					offset = -offset;
					entryIndex = (byte)(offset & 255);
					offset >>= 8;
					entryType = 2;
				}
				data.WriteByte(entryType);
				WriteBigEndian(offset, buffer);
				data.Write(buffer, 0, width);
				data.WriteByte(entryIndex);
			}
			PdfCosStream xrefStream = new PdfCosStream();
			output.BaseObjectNumber = xrefStream.AssignNumber(output, output.BaseObjectNumber);
			xrefStream.InternalStream = StreamFilters.FlateEncode(data);
			xrefStream[PdfNames.Filter] = PdfNames.FlateDecode;
			xrefStream[PdfNames.Type] = PdfNames.XRef;
			double[] widths = new double[3]
			{
				1.0,
				width,
				1.0
			};
			xrefStream[PdfNames.W] = new PdfCosArray(widths);
			PdfCosArray index = new PdfCosArray();
			index.Add(new PdfCosNumber(0.0));
			index.Add(new PdfCosNumber(output.ObjectOffsets.Length));
			xrefStream[PdfNames.Index] = index;
			if (info != null)
			{
				xrefStream[PdfNames.Info] = info;
			}
			return xrefStream;
		}

		/// <summary>
		/// The field width comes from the second-to-last slot, because the last slot belongs to the
		/// xref stream. Only non-zero runs are encoded, and each run's start and count are added to
		/// /Index in the same way as WriteIncrementalXrefTable.
		/// </summary>
		private PdfCosStream CreateIncrementalXrefStream(PdfWriteContext output)
		{
			long maxOffset = output.ObjectOffsets[output.ObjectOffsets.Length - 2];
			int width = 0;
			while (maxOffset > 0)
			{
				width++;
				maxOffset >>= 8;
			}
			byte[] buffer = new byte[width];
			PdfCosArray index = new PdfCosArray();
			PdfBlockStream data = new PdfBlockStream();
			for (int i = 1; i < output.ObjectOffsets.Length; i++)
			{
				if (output.ObjectOffsets[i] != 0)
				{
					int count = 0;
					for (int j = i; j < output.ObjectOffsets.Length && output.ObjectOffsets[j] != 0; j++)
					{
						count++;
					}
					index.Add(new PdfCosNumber(i));
					index.Add(new PdfCosNumber(count));
					for (int k = i; k < i + count; k++)
					{
						data.WriteByte(1);
						long offset = output.ObjectOffsets[k];
						WriteBigEndian(offset, buffer);
						data.Write(buffer, 0, width);
						data.WriteByte(0);
					}
					i += count;
				}
			}
			PdfCosStream xrefStream = new PdfCosStream();
			output.BaseObjectNumber = xrefStream.AssignNumber(output, output.BaseObjectNumber);
			xrefStream.InternalStream = StreamFilters.FlateEncode(data);
			xrefStream[PdfNames.Filter] = PdfNames.FlateDecode;
			xrefStream[PdfNames.Type] = PdfNames.XRef;
			double[] widths = new double[3]
			{
				1.0,
				width,
				1.0
			};
			xrefStream[PdfNames.W] = new PdfCosArray(widths);
			xrefStream[PdfNames.Index] = index;
			if (info != null)
			{
				xrefStream[PdfNames.Info] = info;
			}
			return xrefStream;
		}

		/// <summary>
		/// Objects are serialized one after another into a shared buffer, while a header of "number
		/// offset" pairs is built alongside. Each object's xref slot gets the negative
		/// stream-and-index encoding that CreateXrefStream decodes. objectNumber goes up by one per
		/// stream created, so the caller gets back the next free number.
		/// </summary>
		private List<PdfCosStream> CreateObjectStreams(PdfWriteContext output, List<IPdfNumberedObject> objects, ref long objectNumber)
		{
			List<PdfCosStream> list = new List<PdfCosStream>();
			int count = 0;
			PdfBlockStream data = new PdfBlockStream();
			PdfWriteContext dataOutput = new PdfWriteContext(random.Next(), data, new PdfNullSecurityHandler(), false);
			StringBuilder header = new StringBuilder();
			for (int i = 0; i < objects.Count; i++)
			{
				header.AppendFormat("{0} {1} ", objects[i].Number, data.Position);
				PdfCosDictionaryContainer container = objects[i] as PdfCosDictionaryContainer;
				container.WriteDictionary(dataOutput, 0L);
				output.ObjectOffsets[objects[i].Number] = -((objectNumber << 8) + count);
				count++;
				// A stream is closed after 256 objects (count 0 to 255) or at the last object. The
				// same buffer and header are then reset for the next stream.
				if (count > 255 || i == objects.Count - 1)
				{
					PdfCosStream objectStream = new PdfCosStream();
					// The header and the object data are compressed into one Flate stream, header
					// first. /First gives the header length, which is where the object data starts
					// once decompressed.
					byte[] bytes = PdfWinAnsiEncoding.Instance.Encode(header.ToString());
					PdfBlockStream compressed = new PdfBlockStream();
					FlateCompressor compressor = new FlateCompressor(compressed);
					compressor.Compress(new MemoryStream(bytes));
					data.Position = 0L;
					compressor.Compress(data);
					compressor.Finish();
					objectStream.InternalStream = compressed;
					objectStream[PdfNames.Filter] = PdfNames.FlateDecode;
					objectStream[PdfNames.Type] = PdfNames.ObjStm;
					objectStream[PdfNames.N] = new PdfCosNumber((double)count);
					objectStream[PdfNames.First] = new PdfCosNumber(header.Length);
					objectStream.AssignObjectNumber(dataOutput, objectNumber);
					list.Add(objectStream);
					data.SetLength(0L);
					count = 0;
					objectNumber++;
					header.Remove(0, header.Length);
				}
			}
			return list;
		}
	}
}
