using System;
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Destinations;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.FormattedContent;
using Mivoza.Pdf.Core.Security;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.FlowDocument
{
	/// <summary>
	/// Represents a PDF flow document that contains a sequence of pages.
	/// </summary>
	public class PdfFlowDocument : PdfDocument
	{
		#region Member Variables

		/// <summary>
		/// The page-level layout is delegated to this fixed document; the flow document's own
		/// properties mostly forward to it.
		/// </summary>
		private PdfFixedDocument _fixedDocument;
		/// <summary>
		/// Kept so every new page starts again from these document-wide page settings.
		/// </summary>
		private PdfFlowDocumentDefaults _documentDefaults;
		/// <summary>
		/// Settings for the current page only. They are rebuilt from the document defaults for each
		/// page, so edits made during page creation never leak into later pages.
		/// </summary>
		private PdfFlowPageDefaults _pageDefaults;
		private PdfPage _currentPage;
		/// <summary>
		/// True once the current page has been through ClosePage. This stops CloseCurrentPage,
		/// StartNewPage and Save from raising PageCompleted or compressing the same page twice.
		/// </summary>
		private bool _closedCurrentPage;
		/// <summary>
		/// The Y position, measured from the top of the page in points, where the next content is
		/// laid out. It starts at the top margin and grows as content is drawn.
		/// </summary>
		private double _currentVerticalOffset;
		/// <summary>
		/// All headings in the order they were added. Numbering, outline and contents page
		/// generation all read this list.
		/// </summary>
		private List<PdfFlowHeadingContent> _headings;
		private EventHandler<PdfFlowPageCreatedEventArgs> _pageCreated;
		private EventHandler<PdfFlowPageEventArgs> _pageCompleted;
		private EventHandler<PdfFlowContentDrawEventArgs> _beforeContentDraw;
		private EventHandler<PdfFlowContentDrawEventArgs> _afterContentDraw;
		private PdfFlowDocumentHeadersFooters _headersFooters;

		#endregion Member Variables
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfFlowDocument"/> class with default settings.
		/// </summary>
		public PdfFlowDocument() : this(new PdfFlowDocumentDefaults())
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfFlowDocument"/> class with the specified settings.
		/// </summary>
		/// <param name="documentDefaults">Initial Pdf flow document settings.</param>
		/// <exception cref="ArgumentNullException"><paramref name="documentDefaults"/> is <b>null</b>.</exception>
		public PdfFlowDocument(PdfFlowDocumentDefaults documentDefaults)
		{
			// A null argument is rejected here because every later page copies its settings from
			// these defaults.
			if (documentDefaults == null)
			{
				throw new ArgumentNullException("documentDefaults cannot be null");
			}

			_documentDefaults = documentDefaults;
			_fixedDocument = new PdfFixedDocument();
			// A copy is taken so that per-page changes never alter the caller's defaults.
			_pageDefaults = new PdfFlowPageDefaults(documentDefaults.PageDefaults);
			_headings = new List<PdfFlowHeadingContent>();
			_headersFooters = new PdfFlowDocumentHeadersFooters();
		}

		#endregion Constructors

		#region Private Fields

		/// <summary>
		/// The usable width between the left and right margins. It assumes a current page exists.
		/// </summary>
		private double WidthWithMarginsSubstracted
		{
			get
			{
				return _currentPage.Width - _pageDefaults.Margins.Left - _pageDefaults.Margins.Right;
			}
		}

		/// <summary>
		/// The remaining height from the current offset down to the bottom margin. For example, on
		/// an 842-point page at offset 100 with a 50-point bottom margin, 692 points remain.
		/// </summary>
		private double HeightWithMarginsSubstracted
		{
			get
			{
				return _currentPage.Height - _currentVerticalOffset - _pageDefaults.Margins.Bottom;
			}
		}

		#endregion Private Fields

		#region Public Events

		/// <summary>
		/// Occurs after a pdf flow page has been created but before any content draw.
		/// </summary>
		public event EventHandler<PdfFlowPageCreatedEventArgs> PageCreated
		{
			// This is a lock-free add: the combined delegate is swapped in only if the field still
			// holds the value read. Otherwise the loop retries, so concurrent subscribers are not
			// lost. The other event accessors follow the same pattern.
			add
			{
				EventHandler<PdfFlowPageCreatedEventArgs> handler = _pageCreated;

				EventHandler<PdfFlowPageCreatedEventArgs> assumedHandler;

				do
				{
					assumedHandler = handler;

					EventHandler<PdfFlowPageCreatedEventArgs> newHandler = (EventHandler<PdfFlowPageCreatedEventArgs>)Delegate.Combine(assumedHandler, value);

					handler = System.Threading.Interlocked.CompareExchange(ref _pageCreated, newHandler, assumedHandler);
				}
				while (handler != assumedHandler);
			}

			// This is the lock-free remove, using the same compare-and-retry loop as add.
			remove
			{
				EventHandler<PdfFlowPageCreatedEventArgs> handler = _pageCreated;

				EventHandler<PdfFlowPageCreatedEventArgs> assumedHandler;

				do
				{
					assumedHandler = handler;

					EventHandler<PdfFlowPageCreatedEventArgs> newHandler = (EventHandler<PdfFlowPageCreatedEventArgs>)Delegate.Remove(assumedHandler, value);

					handler = System.Threading.Interlocked.CompareExchange(ref _pageCreated, newHandler, assumedHandler);
				}
				while (handler != assumedHandler);
			}
		}

		/// <summary>
		/// Occurs after a flow page has been finished before save.
		/// </summary>
		public event EventHandler<PdfFlowPageEventArgs> PageCompleted
		{
			add
			{
				EventHandler<PdfFlowPageEventArgs> handler = _pageCompleted;

				EventHandler<PdfFlowPageEventArgs> assumedHandler;

				do
				{
					assumedHandler = handler;

					EventHandler<PdfFlowPageEventArgs> newHandler = (EventHandler<PdfFlowPageEventArgs>)Delegate.Combine(assumedHandler, value);

					handler = System.Threading.Interlocked.CompareExchange(ref _pageCompleted, newHandler, assumedHandler);
				}
				while (handler != assumedHandler);
			}

			remove
			{
				EventHandler<PdfFlowPageEventArgs> handler = _pageCompleted;

				EventHandler<PdfFlowPageEventArgs> assumedHandler;

				do
				{
					assumedHandler = handler;

					EventHandler<PdfFlowPageEventArgs> newHandler = (EventHandler<PdfFlowPageEventArgs>)Delegate.Remove(assumedHandler, value);

					handler = System.Threading.Interlocked.CompareExchange(ref _pageCompleted, newHandler, assumedHandler);
				}
				while (handler != assumedHandler);
			}
		}

		/// <summary>
		/// Occurs before a pdf flow content is drawn onto a page.
		/// </summary>
		public event EventHandler<PdfFlowContentDrawEventArgs> BeforeContentDraw
		{
			add
			{
				EventHandler<PdfFlowContentDrawEventArgs> handler = _beforeContentDraw;

				EventHandler<PdfFlowContentDrawEventArgs> assumedHandler;

				do
				{
					assumedHandler = handler;

					EventHandler<PdfFlowContentDrawEventArgs> newHandler = (EventHandler<PdfFlowContentDrawEventArgs>)Delegate.Combine(assumedHandler, value);

					handler = System.Threading.Interlocked.CompareExchange(ref _beforeContentDraw, newHandler, assumedHandler);
				}
				while (handler != assumedHandler);
			}

			remove
			{
				EventHandler<PdfFlowContentDrawEventArgs> handler = _beforeContentDraw;

				EventHandler<PdfFlowContentDrawEventArgs> assumedHandler;

				do
				{
					assumedHandler = handler;

					EventHandler<PdfFlowContentDrawEventArgs> newHandler = (EventHandler<PdfFlowContentDrawEventArgs>)Delegate.Remove(assumedHandler, value);

					handler = System.Threading.Interlocked.CompareExchange(ref _beforeContentDraw, newHandler, assumedHandler);
				}
				while (handler != assumedHandler);
			}
		}

		/// <summary>
		/// Occurs after a pdf flow content has been drawn onto a page.
		/// </summary>
		public event EventHandler<PdfFlowContentDrawEventArgs> AfterContentDraw
		{
			add
			{
				EventHandler<PdfFlowContentDrawEventArgs> handler = _afterContentDraw;

				EventHandler<PdfFlowContentDrawEventArgs> assumedHandler;

				do
				{
					assumedHandler = handler;

					EventHandler<PdfFlowContentDrawEventArgs> newHandler = (EventHandler<PdfFlowContentDrawEventArgs>)Delegate.Combine(assumedHandler, value);

					handler = System.Threading.Interlocked.CompareExchange(ref _afterContentDraw, newHandler, assumedHandler);
				}
				while (handler != assumedHandler);
			}

			remove
			{
				EventHandler<PdfFlowContentDrawEventArgs> handler = _afterContentDraw;

				EventHandler<PdfFlowContentDrawEventArgs> assumedHandler;

				do
				{
					assumedHandler = handler;

					EventHandler<PdfFlowContentDrawEventArgs> newHandler = (EventHandler<PdfFlowContentDrawEventArgs>)Delegate.Remove(assumedHandler, value);

					handler = System.Threading.Interlocked.CompareExchange(ref _afterContentDraw, newHandler, assumedHandler);
				}
				while (handler != assumedHandler);
			}
		}

		#endregion Public Events

		#region Public Properties

		/// <summary>
		/// Gets / Sets version of the PDF specification that the document conforms to.
		/// </summary>
		public PdfVersion PdfVersion
		{
			get
			{
				return _fixedDocument.PdfVersion;
			}

			set
			{
				_fixedDocument.PdfVersion = value;
			}
		}

		/// <summary>
		/// Gets / Sets version of the PDF specification extension that the document conforms to.
		/// </summary>
		public PdfVersionExtension VersionExtension
		{
			get
			{
				return _fixedDocument.VersionExtension;
			}

			set
			{
				_fixedDocument.VersionExtension = value;
			}
		}

		/// <summary>
		/// Gets a collection of pdf outline items that reference to specific destinations in the document.
		/// </summary>
		public PdfOutlineItemCollection Outline
		{
			get
			{
				return _fixedDocument.Outline;
			}
		}

		/// <summary>
		/// Gets a collection of pdf Javascript blocks.
		/// </summary>
		public PdfJavaScriptBlockCollection JavaScriptBlocks
		{
			get
			{
				return _fixedDocument.JavaScriptBlocks;
			}
		}

		/// <summary>
		/// Gets a collection of pdf embedded file attachments.
		/// </summary>
		public PdfDocumentFileAttachmentCollection FileAttachments
		{
			get
			{
				return _fixedDocument.FileAttachments;
			}
		}

		/// <summary>
		/// Gets / Sets the pdf output intent collection defining the printing characteristics
		/// that should be used when the document is rendered in a printing environment.
		/// </summary>
		public PdfOutputIntentCollection OutputIntents
		{
			get
			{
				return _fixedDocument.OutputIntents;
			}

			set
			{
				_fixedDocument.OutputIntents = value;
			}
		}

		/// <summary>
		/// Gets a collection of pdf page labeling ranges.
		/// </summary>
		public PdfPageLabelingRangeCollection PageLabelingRanges
		{
			get
			{
				return _fixedDocument.PageLabelingRanges;
			}
		}

		/// <summary>
		/// Gets / Sets the pdf metadata stream associated with the document.
		/// </summary>
		public PdfXmpMetadata XmpMetadata
		{
			get
			{
				return _fixedDocument.XmpMetadata;
			}

			set
			{
				_fixedDocument.XmpMetadata = value;
			}
		}

		/// <summary>
		/// Gets / Sets the pdf action to be performed when the document is opened.
		/// </summary>
		public PdfAction OpenAction
		{
			get
			{
				return _fixedDocument.OpenAction;
			}

			set
			{
				_fixedDocument.OpenAction = value;
			}
		}

		/// <summary>
		/// Gets / Sets the pdf Javascript action to be performed before closing a document.
		/// </summary>
		public PdfJavaScriptAction BeforeCloseAction
		{
			get
			{
				return _fixedDocument.BeforeCloseAction;
			}

			set
			{
				_fixedDocument.BeforeCloseAction = value;
			}
		}

		/// <summary>
		/// Gets / Sets the pdf Javascript action to be performed before saving a document.
		/// </summary>
		public PdfJavaScriptAction BeforeSaveAction
		{
			get
			{
				return _fixedDocument.BeforeSaveAction;
			}

			set
			{
				_fixedDocument.BeforeSaveAction = value;
			}
		}

		/// <summary>
		/// Gets / Sets the pdf Javascript action to be performed after saving a document.
		/// </summary>
		public PdfJavaScriptAction AfterSaveAction
		{
			get
			{
				return _fixedDocument.AfterSaveAction;
			}

			set
			{
				_fixedDocument.AfterSaveAction = value;
			}
		}

		/// <summary>
		/// Gets / Sets the pdf Javascript action to be performed before printing a document.
		/// </summary>
		public PdfJavaScriptAction BeforePrintAction
		{
			get
			{
				return _fixedDocument.BeforePrintAction;
			}

			set
			{
				_fixedDocument.BeforePrintAction = value;
			}
		}

		/// <summary>
		/// Gets / Sets the pdf Javascript action to be performed after printing a document.
		/// </summary>
		public PdfJavaScriptAction AfterPrintAction
		{
			get
			{
				return _fixedDocument.AfterPrintAction;
			}

			set
			{
				_fixedDocument.AfterPrintAction = value;
			}
		}

		/// <summary>
		/// Gets / Sets the dictionary of information for the pdf document.
		/// </summary>
		public PdfDocumentInformation DocumentInformation
		{
			get
			{
				return _fixedDocument.DocumentInformation;
			}

			set
			{
				_fixedDocument.DocumentInformation = value;
			}
		}

		/// <summary>
		/// Gets / Sets the very specific pdf
		/// settings about how the document should be displayed on screen.
		/// </summary>
		public PdfViewerPreferences ViewerPreferences
		{
			get
			{
				return _fixedDocument.ViewerPreferences;
			}

			set
			{
				_fixedDocument.ViewerPreferences = value;
			}
		}

		/// <summary>
		/// Gets / Sets a pdf enum name object specifying how the document should be displayed when opened.
		/// </summary>
		public PdfDisplayMode DisplayMode
		{
			get
			{
				return _fixedDocument.DisplayMode;
			}

			set
			{
				_fixedDocument.DisplayMode = value;
			}
		}

		/// <summary>
		/// Gets / Sets a pdf enum name object specifying the page layout should be used
		/// when the document is opened in Page Only or Full Screen mode.
		/// </summary>
		public PdfPageLayout PageLayout
		{
			get
			{
				return _fixedDocument.PageLayout;
			}

			set
			{
				_fixedDocument.PageLayout = value;
			}
		}

		/// <summary>
		/// Gets the headers and footers.
		/// </summary>
		/// <value>
		/// The headers and footers.
		/// </value>
		public PdfFlowDocumentHeadersFooters HeadersFooters
		{
			get
			{
				return _headersFooters;
			}
		}

		#endregion Public Properties

		#region Private Methods

		/// <summary>
		/// Creates a page, inserts it at pageIndex and applies the fresh page defaults. It raises
		/// PageCreated, then resets the vertical offset and draws the header and footer. The header
		/// and footer must come last so they use any margins changed by the handler.
		/// </summary>
		private void CreateNewPage(int pageIndex)
		{
			// Fresh defaults are created for each page, so a handler's changes to the previous
			// page's defaults are discarded here.
			_pageDefaults = new PdfFlowPageDefaults(_documentDefaults.PageDefaults);

			_currentPage = new PdfPage();

			_fixedDocument.Pages.Insert(pageIndex, _currentPage);

			_currentPage.Width = _pageDefaults.Width;

			_currentPage.Height = _pageDefaults.Height;

			_currentPage.Rotation = _pageDefaults.Rotation;

			// A handler may resize or rotate the page directly, or change e's page defaults. A
			// direct change to the page wins; any value the handler left unchanged is re-read from
			// the possibly updated defaults.
			if (_pageCreated != null)
			{
				double width = _currentPage.Width;

				double height = _currentPage.Height;

				int rotation = _currentPage.Rotation;

				PdfFlowPageCreatedEventArgs e = new PdfFlowPageCreatedEventArgs(_currentPage, _pageDefaults);

				_pageCreated(this, e);

				if (width == _currentPage.Width)
				{
					_currentPage.Width = _pageDefaults.Width;
				}

				if (height == _currentPage.Height)
				{
					_currentPage.Height = _pageDefaults.Height;
				}

				if (rotation == _currentPage.Rotation)
				{
					_currentPage.Rotation = _pageDefaults.Rotation;
				}
			}

			// Body content starts at the top margin. MakeHeadersFooters may move this offset
			// further down.
			_currentVerticalOffset = _pageDefaults.Margins.Top;

			_closedCurrentPage = false;

			MakeHeadersFooters(_currentPage);
		}

		/// <summary>
		/// Does nothing when no page is open. PageCompleted is raised before compression, so
		/// handlers can still draw on the page.
		/// </summary>
		private void ClosePage()
		{
			if (_currentPage == null)
			{
				return;
			}

			_closedCurrentPage = true;

			if (_pageCompleted != null)
			{
				PdfFlowPageEventArgs e = new PdfFlowPageEventArgs(_currentPage);

				_pageCompleted(this, e);
			}

			_currentPage.Graphics.Compress();
		}

		/// <summary>
		/// Draws the footer first and then the header, both through AddContent, reusing the flow
		/// layout. On exit the offset is at least the top margin, so body content never starts
		/// above it.
		/// </summary>
		private void MakeHeadersFooters(PdfPage page)
		{
			// Page indexes are zero-based, so an odd index is an even page number. For example,
			// index 1 is page 2.
			bool isFirstPage = _fixedDocument.Pages.IndexOf(page) == 0;
			bool isEvenPage = _fixedDocument.Pages.IndexOf(page) % 2 == 1;

			PdfFlowDocumentFooter footer = _headersFooters.ListDirectory(isFirstPage, isEvenPage);

			if (footer != null)
			{
				// save bottom margin
				double marginBottomTmp = _pageDefaults.Margins.Bottom;

				// calculate footer height
				_pageDefaults.Margins.Bottom = footer.BottomMargin;

				double fooderHeight = 0;

				for (int i = 0; i < footer.Content.Count; i++)
				{
					fooderHeight += footer.Content[i].GetContentHeight(WidthWithMarginsSubstracted);
				}

				// set current offset
				_currentVerticalOffset = page.Height - footer.BottomMargin - fooderHeight - 0.2;

				for (int i = 0; i < footer.Content.Count; i++)
				{
					AddContent(footer.Content[i]);
				}

				// restore bottom margin
				_pageDefaults.Margins.Bottom = marginBottomTmp;

				// restore current top offset
				_currentVerticalOffset = _pageDefaults.Margins.Top;
			}

			PdfFlowDocumentHeader header = _headersFooters.ProcessAspect(isFirstPage, isEvenPage);

			if (header != null)
			{
				// set current top offset
				_currentVerticalOffset = header.TopMargin;

				for (int i = 0; i < header.Content.Count; i++)
				{
					AddContent(header.Content[i]);
				}

				// If the header runs past the top margin, the body starts right below the header
				// instead.
				if (_currentVerticalOffset < _pageDefaults.Margins.Top)
				{
					// restore current top offset
					_currentVerticalOffset = _pageDefaults.Margins.Top; 
				}
			}
		}

		/// <summary>
		/// Builds the number path of an auto-numbered heading, such as 1.2.3, from earlier
		/// headings, and prepends it as a text block. For example, after 1.2 another level-2
		/// heading becomes 1.3, and a level-3 heading becomes 1.2.1.
		/// </summary>
		private void DetectHeadingInfo(PdfFlowHeadingContent headingContent)
		{
			int lastIndex = 0;

			bool foundParentHeading = false;

			bool foundHeadingOnTheSameLevel = false;

			// The search starts at Count - 2 because the heading being numbered was already
			// appended as the last item.
			for (lastIndex = _headings.Count - 2; lastIndex >= 0; lastIndex--)
			{
				if (_headings[lastIndex].Level == headingContent.Level && _headings[lastIndex].AutoNumber)
				{
					foundHeadingOnTheSameLevel = true;

					break;
				}

				if (_headings[lastIndex].Level < headingContent.Level)
				{
					foundParentHeading = true;

					break;
				}
			}

			headingContent.NumberDetail = new int[headingContent.Level];

			// When only a parent is found, the parent's path is copied and the deeper levels are
			// set to 1. When an earlier sibling is found, its path is copied and the last part is
			// incremented.
			if ((foundParentHeading || foundHeadingOnTheSameLevel) && _headings[lastIndex].NumberDetail != null)
			{
				Array.Copy(_headings[lastIndex].NumberDetail, headingContent.NumberDetail, _headings[lastIndex].NumberDetail.Length);

				if (foundParentHeading)
				{
					for (lastIndex = _headings[lastIndex].NumberDetail.Length; lastIndex < headingContent.NumberDetail.Length; lastIndex++)
					{
						headingContent.NumberDetail[lastIndex] = 1;
					}
				}
				else
				{
					headingContent.NumberDetail[headingContent.Level - 1]++;
				}
			}
			else
			{
				// With no earlier match, or a parent without numbering, every level starts at 1. For example, a first heading at
				// level 2 becomes 1.1.
				for (lastIndex = 0; lastIndex < headingContent.NumberDetail.Length; lastIndex++)
				{
					headingContent.NumberDetail[lastIndex] = 1;
				}
			}

			// The number block copies the formatting of the first existing block, so the heading's
			// paragraph must hold at least one block.
			PdfFormattedTextBlock block = new PdfFormattedTextBlock(headingContent.Paragraph.Paragraphs[0].Blocks[0] as PdfFormattedTextBlock);

			block.Text = headingContent.HeadingNumberString + " ";

			headingContent.Paragraph.Paragraphs[0].Blocks.Insert(0, block);
		}

		/// <summary>
		/// Builds outline items for headings up to the maximum level, where 0 means all levels.
		/// Each item is nested under its parent heading's item.
		/// </summary>
		private void CreateDocumentOutline(PdfFlowDocumentTOCSettings pdfFlowDocumentTOCSettings)
		{
			Dictionary<PdfFlowHeadingContent, PdfOutlineItem> accordanceTable = new Dictionary<PdfFlowHeadingContent, PdfOutlineItem>();

			PdfOutlineItemCollection currentOutlineItemCollection = null;

			for (int i = 0; i < _headings.Count; i++)
			{
				if (_headings[i].Level <= pdfFlowDocumentTOCSettings.MaxHeadingLevelForDocumentOutline || pdfFlowDocumentTOCSettings.MaxHeadingLevelForDocumentOutline == 0)
				{
					currentOutlineItemCollection = Outline;

					PdfOutlineItem outlineItem = new PdfOutlineItem();

					outlineItem.Title = _headings[i].ToString();

					PdfNamedDestination namedDestination = new PdfNamedDestination();

					namedDestination.Name = _headings[i].DestinationName;

					outlineItem.Destination = namedDestination;

					if (_headings[i].Parent != null)
					{
						// The parent must already be in the table. This holds because a parent
						// comes earlier in the list and has a lower level, so it passes the same
						// level filter.
						PdfOutlineItem parentOutlineItem = accordanceTable[_headings[i].Parent];

						currentOutlineItemCollection = parentOutlineItem.Items;
					}

					currentOutlineItemCollection.Add(outlineItem);

					accordanceTable[_headings[i]] = outlineItem;
				}
			}

			accordanceTable.Clear();
		}

		/// <summary>
		/// Lays out the contents pages twice. The first pass only counts how many pages the
		/// contents need; the second pass inserts them at the requested position with page numbers
		/// adjusted. The layout state is saved and restored, so later AddContent calls continue on
		/// the page that was current before.
		/// </summary>
		private void CreateContentsPage(PdfFlowDocumentTOCSettings pdfFlowDocumentTOCSettings)
		{
			PdfPage currentPageTmp = _currentPage;

			PdfFlowPageDefaults pageDefaultsTmp = _pageDefaults;

			double currentVerticalOffsetTmp = _currentVerticalOffset;

			bool closedCurrentPageTmp = _closedCurrentPage;

			if (_headings.Count > 0)
			{
				// The page count before the trial contents pages is needed to find and remove them
				// afterwards.
				int documentPagesCount = _fixedDocument.Pages.Count;

				CreateNewPage(_fixedDocument.Pages.Count);

				PdfFormattedContent contentsPageFormattedContent = new PdfFormattedContent();

				for (int i = 0; i < _headings.Count; i++)
				{
					// A maximum level of 0 includes every heading level.
					if (_headings[i].Level <= pdfFlowDocumentTOCSettings.MaxHeadingLevelForContentsPage || pdfFlowDocumentTOCSettings.MaxHeadingLevelForContentsPage == 0)
					{
						PdfFormattedTextBlock contentsPageNormalTextFormattedBlock = new PdfFormattedTextBlock(_headings[i].Paragraph.ToString(), pdfFlowDocumentTOCSettings.ContentsTextFont);

						contentsPageNormalTextFormattedBlock.TextColor = pdfFlowDocumentTOCSettings.ContentsTextColor;

						string pageNumberString = string.Format("{0}", _fixedDocument.Pages.IndexOf(_headings[i].Page) + 1);

						// A caller-supplied label for the heading's page replaces the computed
						// number.
						if (pdfFlowDocumentTOCSettings.ContentsPageNumbers != null && pdfFlowDocumentTOCSettings.ContentsPageNumbers.ContainsKey(_headings[i].Page))
						{
							pageNumberString = pdfFlowDocumentTOCSettings.ContentsPageNumbers[_headings[i].Page];
						}

						ContentsPageNumberBlock contentsPageComplexFormattedBlock = new ContentsPageNumberBlock(pageNumberString, pdfFlowDocumentTOCSettings.ContentsTextFont);

						contentsPageComplexFormattedBlock.TextColor = pdfFlowDocumentTOCSettings.ContentsTextColor;

						contentsPageComplexFormattedBlock.Filler = pdfFlowDocumentTOCSettings.ContentsEntryFiller;

						PdfFormattedParagraph contentsPageFormattedParagraph = new PdfFormattedParagraph();

						contentsPageFormattedParagraph.Blocks.Add(contentsPageNormalTextFormattedBlock);

						contentsPageFormattedParagraph.Blocks.Add(contentsPageComplexFormattedBlock);

						contentsPageFormattedParagraph.LeftIndentation = (_headings[i].Level - 1) * pdfFlowDocumentTOCSettings.ContentsHeadingIndent;

						contentsPageFormattedParagraph.SpacingAfter = 3;

						contentsPageFormattedContent.Paragraphs.Add(contentsPageFormattedParagraph);
					}
				}

				if (pdfFlowDocumentTOCSettings.ContentsTitle != null)
				{
					AddContent(pdfFlowDocumentTOCSettings.ContentsTitle);
				}

				PdfFlowTextContent flowTextContent = new PdfFlowTextContent(contentsPageFormattedContent);

				AddContent(flowTextContent);

				ClosePage();

				// remember pages count
				int contentsPagesCount = _fixedDocument.Pages.Count;

				// This is the number of pages the contents occupy, used to shift the page numbers
				// of headings placed after them.
				int totalContentsPagesCount = (contentsPagesCount - documentPagesCount);

				// remove contents page
				while (documentPagesCount < _fixedDocument.Pages.Count)
				{
					_fixedDocument.Pages.RemoveAt(documentPagesCount);
				}

				// index in which will be inserted generated contents page
				int pagePositionIndex = pdfFlowDocumentTOCSettings.ContentsPagePosition;

				// An out-of-range position, whether negative or past the end, appends the contents
				// pages at the end of the document.
				if (pdfFlowDocumentTOCSettings.ContentsPagePosition < 0 || pdfFlowDocumentTOCSettings.ContentsPagePosition >= _fixedDocument.Pages.Count)
				{
					pagePositionIndex = _fixedDocument.Pages.Count;
				}
				
				// insert generated contents page
				CreateNewPage(pagePositionIndex);

				contentsPageFormattedContent = new PdfFormattedContent();

				for (int i = 0; i < _headings.Count; i++)
				{
					if (_headings[i].Level <= pdfFlowDocumentTOCSettings.MaxHeadingLevelForContentsPage || pdfFlowDocumentTOCSettings.MaxHeadingLevelForContentsPage == 0)
					{
						PdfNamedDestination namedDestination = new PdfNamedDestination();

						namedDestination.Name = _headings[i].DestinationName;

						PdfGoToAction goToAction = new PdfGoToAction();

						goToAction.Destination = namedDestination;

						PdfFormattedTextBlock contentsPageNormalTextFormattedBlock = new PdfFormattedTextBlock(_headings[i].Paragraph.ToString(), pdfFlowDocumentTOCSettings.ContentsTextFont);

						contentsPageNormalTextFormattedBlock.TextColor = pdfFlowDocumentTOCSettings.ContentsTextColor;

						// The entry text and its page number share one GoTo action, so clicking
						// either one jumps to the heading's named destination.
						contentsPageNormalTextFormattedBlock.Action = goToAction;

						int pageNumberOriginal = _fixedDocument.Pages.IndexOf(_headings[i].Page);

						int pageNumber = pageNumberOriginal;

						// Headings on pages after the insertion point are moved down by the number
						// of contents pages; the others only switch to one-based numbering.
						if (pageNumber > pagePositionIndex)
						{
							pageNumber += totalContentsPagesCount;
						}
						else
						{
							pageNumber += 1;
						}

						string pageNumberString = string.Format("{0}", pageNumber);

						if (pdfFlowDocumentTOCSettings.ContentsPageNumbers != null && pdfFlowDocumentTOCSettings.ContentsPageNumbers.ContainsKey(_headings[i].Page))
						{
							pageNumberString = pdfFlowDocumentTOCSettings.ContentsPageNumbers[_headings[i].Page];
						}

						ContentsPageNumberBlock contentsPageComplexFormattedBlock = new ContentsPageNumberBlock(pageNumberString, pdfFlowDocumentTOCSettings.ContentsTextFont);

						contentsPageComplexFormattedBlock.TextColor = pdfFlowDocumentTOCSettings.ContentsTextColor;

						contentsPageComplexFormattedBlock.Filler = pdfFlowDocumentTOCSettings.ContentsEntryFiller;

						contentsPageComplexFormattedBlock.Action = goToAction;

						PdfFormattedParagraph contentsPageFormattedParagraph = new PdfFormattedParagraph();

						contentsPageFormattedParagraph.Blocks.Add(contentsPageNormalTextFormattedBlock);

						contentsPageFormattedParagraph.Blocks.Add(contentsPageComplexFormattedBlock);

						contentsPageFormattedParagraph.LeftIndentation = (_headings[i].Level - 1) * pdfFlowDocumentTOCSettings.ContentsHeadingIndent;

						contentsPageFormattedParagraph.SpacingAfter = 3;

						contentsPageFormattedContent.Paragraphs.Add(contentsPageFormattedParagraph);
					}
				}

				if (pdfFlowDocumentTOCSettings.ContentsTitle != null)
				{
					AddContent(pdfFlowDocumentTOCSettings.ContentsTitle);
				}

				flowTextContent = new PdfFlowTextContent(contentsPageFormattedContent);

				AddContent(flowTextContent);

				ClosePage();
			}

			// Restores the body layout state that was in place before the contents pages were
			// drawn.
			_currentPage = currentPageTmp;

			_pageDefaults = pageDefaultsTmp;

			_currentVerticalOffset = currentVerticalOffsetTmp;

			_closedCurrentPage = closedCurrentPageTmp;
		}

		#endregion Private Methods

		#region Public Methods

		/// <summary>
		/// Returns available visual size (width and height) of document page in points used to correctly positioning flow content.
		/// </summary>
		/// <returns>The available page size.</returns>
		/// <example>
		/// <code>
		///var flowDocument = new PdfFlowDocument();
		/// 
		///var availableSpace = flowDocument.GetAvailableSpace();
		/// 
		///var textContent = new PdfFlowTextContent("Lorem ipsum dolor.");
		/// 
		///// content cannot be placed outside boundaries
		///while(true)
		///{
		///	 double offsetLeft = Random.NextDouble() * availableSpace.Width;
  ///	
		///	 double offsetTop = Random.NextDouble() * availableSpace.Height;
  ///	
		///	 if ((offsetLeft + textContent.Bounds.Width) > (int)availableSpace.Width || (offsetTop + textContent.Bounds.Height) > (int)availableSpace.Height)
		///	 {
		///	 	continue;
		///	 }
		///	 else
		///	 {
		///	 	textContent.OffsetLeft = offsetLeft;
    ///		
		///	 	textContent.OffsetTop = offsetTop;
    ///		
		///	 	break;
		///	 }
		///}
		/// 
		///// add content to document
		///flowDocument.AddContent(textContent);
		///</code>
		/// </example>
		public PdfSize GetAvailableSpace()
		{
			return new PdfSize(WidthWithMarginsSubstracted, HeightWithMarginsSubstracted);
		}

		/// <summary>
		/// Adds the specified flow content to the current page of flow document.
		/// Content can be generated on multiple document page, if content cannot fit to current page.
		/// </summary>
		/// <param name="flowContent">Flow content to add.</param>
		/// <example>
		/// <code lang="cs">
		/// PdfFlowDocument flowDocument = new PdfFlowDocument();
		/// PdfFlowTextContent textContent = new PdfFlowTextContent("Lorem ipsum dolor.");
		/// flowDocument.AddContent(textContent);
		/// </code>
		/// </example>
		/// <exception cref="ArgumentNullException">flowContent is <b>null</b>.</exception>
		public void AddContent(PdfFlowContent flowContent)
		{
			// Null content is rejected here. If no page is open, a new page is appended at the
			// end.
			if (flowContent == null)
			{
				throw new ArgumentNullException("flowContent");
			}

			if (_currentPage == null)
			{
				CreateNewPage(_fixedDocument.Pages.Count);
			}

			PdfFlowHeadingContent headingContent = flowContent as PdfFlowHeadingContent;

			if (headingContent != null)
			{
				// find parent heading
				for (int i = _headings.Count - 1; i >= 0; i--)
				{
					if (_headings[i].Level < headingContent.Level)
					{
						headingContent.Parent = _headings[i];

						break;
					}
				}

				// for document outline generation
				_headings.Add(headingContent);

				// Names are built from the running heading count, so each heading gets a distinct
				// name: HC1, HC2 and so on.
				headingContent.DestinationName = "HC" + _headings.Count;

				if (headingContent.AutoNumber)
				{
					DetectHeadingInfo(headingContent);
				}

				// The drawing works on a copy, while the registered heading keeps its page and
				// destination data.
				flowContent = new PdfFlowHeadingContent(headingContent);
			}

			bool destPageRegistered = false;

			bool headingContentPageRegistered = false;

			int returnCode = 0;

			double boundsHeight = 0;

			// hold draw event argument info
			PdfVisualRectangle[] xlsRectangleList = new PdfVisualRectangle[] { new PdfVisualRectangle(), new PdfVisualRectangle(), new PdfVisualRectangle() };

			// Reset is called so that content added before starts laying out again from its
			// beginning.
			flowContent.InitializeArrange();

			// Each pass measures first and then draws what fits. Return code 0 means the content
			// continues on a new page; the loop ends only when Draw reports that everything was
			// drawn.
			do
			{
				returnCode = flowContent.Arrange(_pageDefaults.Margins.Left, _currentVerticalOffset, WidthWithMarginsSubstracted, HeightWithMarginsSubstracted, xlsRectangleList, ref boundsHeight);

				// 1: everything drawn, 0: partially drawn, -1: nothing drawn
				if (returnCode == 0 || returnCode == 1)
				{
					// Destinations are registered only once, on the page where the content first
					// appears, at its top offset.
					if (!destPageRegistered)
					{
						if (flowContent.DestinationName != null && flowContent.DestinationName.Trim() != "")
						{
							destPageRegistered = true;

							PdfPageDirectDestination destination = new PdfPageDirectDestination();

							destination.Page = _currentPage;

							destination.ZoomMode = PdfDestinationZoomMode.XYZ;

							destination.Left = 0;

							destination.Top = _currentVerticalOffset;

							destination.Zoom = 0;

							PdfNamedDestination namedDestination = new PdfNamedDestination();

							namedDestination.Name = flowContent.DestinationName;

							namedDestination.Destination = destination;

							_fixedDocument.NamedDestinations.Add(namedDestination);
						}
					}

					if (!headingContentPageRegistered)
					{
						if (headingContent != null)
						{
							headingContentPageRegistered = true;

							headingContent.Page = _currentPage;

							PdfPageDirectDestination destination = new PdfPageDirectDestination();

							destination.Page = _currentPage;

							destination.ZoomMode = PdfDestinationZoomMode.XYZ;

							destination.Left = 0;

							destination.Top = _currentVerticalOffset;

							destination.Zoom = 0;

							PdfNamedDestination namedDestination = new PdfNamedDestination();

							namedDestination.Name = headingContent.DestinationName;

							namedDestination.Destination = destination;

							_fixedDocument.NamedDestinations.Add(namedDestination);
						}
					}

					if (_beforeContentDraw != null)
					{
						PdfFlowContentDrawEventArgs e = new PdfFlowContentDrawEventArgs(_currentPage, flowContent);

						// BeforeContentDraw receives copies of the bounds, so a handler cannot
						// change the rectangles used for the draw that follows.
						e.ContentBounds = new PdfVisualRectangle(xlsRectangleList[0]);

						e.ContentInnerBounds = new PdfVisualRectangle(xlsRectangleList[1]);

						e.ContentOuterBounds = new PdfVisualRectangle(xlsRectangleList[2]);

						_beforeContentDraw(this, e);
					}

					flowContent.Draw(_currentPage.Graphics, _pageDefaults.Margins.Left, _currentVerticalOffset, WidthWithMarginsSubstracted, HeightWithMarginsSubstracted, xlsRectangleList);

					if (_afterContentDraw != null)
					{
						PdfFlowContentDrawEventArgs e = new PdfFlowContentDrawEventArgs(_currentPage, flowContent);

						e.ContentBounds = xlsRectangleList[0];

						e.ContentInnerBounds = xlsRectangleList[1];

						e.ContentOuterBounds = xlsRectangleList[2];

						_afterContentDraw(this, e);
					}

					// Moves the offset down by the height just drawn, so the next content starts
					// below it.
					_currentVerticalOffset += boundsHeight;
				}

				if (returnCode == -1 || returnCode == 0)
				{
					ClosePage();

					// The continuation page is inserted right after the current page, not at the
					// end. This matters when drawing on a contents page that was inserted in the
					// middle of the document.
					CreateNewPage(_fixedDocument.Pages.IndexOf(_currentPage) + 1);
				}
			}
			while (returnCode != 1);
		}

		/// <summary>
		/// Closes the current page. This method should be used only if <see cref="AddContent"/> is used.
		/// </summary>
		public void CloseCurrentPage()
		{
			if (!_closedCurrentPage)
			{
				ClosePage();
			}

			// With no current page, the next AddContent call starts a new page at the end.
			_currentPage = null;
		}

		/// <summary>
		/// Closes the current page and starts new one. This method should be used only if <see cref="AddContent"/> is used.
		/// </summary>
		public void StartNewPage()
		{
			if (!_closedCurrentPage)
			{
				ClosePage();
			}

			CreateNewPage(_fixedDocument.Pages.Count);
		}

		/// <summary>
		/// Returns underlying pdf fixed document instance.
		/// </summary>
		/// <returns>Returns underlying pdf fixed document instance</returns>
		public PdfFixedDocument GetFixedDocument()
		{
			return _fixedDocument;
		}

		/// <summary>
		/// Generates document outline and table of contents.
		/// </summary>
		public void GenerateTableOfContents()
		{
			GenerateTableOfContents(new PdfFlowDocumentTOCSettings());
		}

		/// <summary>
		/// Generates document outline and table of contents based on generation settings.
		/// </summary>
		/// <param name="tocSettings">Document outline and table of contents generation settings.</param>
		/// <exception cref="ArgumentNullException"><paramref name="tocSettings"/> is <b>null</b>.</exception>
		public void GenerateTableOfContents(PdfFlowDocumentTOCSettings tocSettings)
		{
			if (tocSettings == null)
			{
				throw new ArgumentNullException("tocSettings");
			}

			// The outline is built before the contents pages, so it does not depend on pages those
			// steps insert.
			if (tocSettings.GenerateDocumentOutline)
			{
				CreateDocumentOutline(tocSettings);
			}

			if (tocSettings.GenerateContentsPage)
			{
				CreateContentsPage(tocSettings);
			}
		}

		/// <summary>
		/// Saves pdf document into stream.
		/// </summary>
		/// <param name="stream">Stream where document should be saved.</param>
		/// <param name="securityHandler">Security handler for encrypting document content.</param>
		/// <param name="enableObjectCompression">Indicates whether method should compress compatible pdf value objects during save.</param>
		/// <exception cref="ArgumentNullException"><paramref name="stream"/> is <b>null</b>.</exception>
		/// <exception cref="ArgumentException"><paramref name="stream"/> is not writable with a length larger than 0 bytes.</exception>
		public override void Save(Stream stream, PdfSecurityHandler securityHandler, bool enableObjectCompression)
		{
			// The last page is closed before saving, so PageCompleted fires and its content is
			// compressed.
			if (!_closedCurrentPage)
			{
				ClosePage();
			}

			_fixedDocument.Save(stream, securityHandler, enableObjectCompression);
		}

		#endregion Public Methods
	}
}
