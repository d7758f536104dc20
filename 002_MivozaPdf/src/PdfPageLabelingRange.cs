using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf
{
	/// <summary>
	/// Defines single page labeling range.
	/// </summary>
	public class PdfPageLabelingRange
	{
		#region Public constructors

		/// <summary>
		/// Initializes a new instance of the PdfPageLabelingRange class.
		/// </summary>
		public PdfPageLabelingRange()
		{
			m_dictionary = new PdfCosDictionary();
			// The document page number is held only in a field, not in the dictionary, so it must
			// be supplied separately for existing ranges.
			this.DocumentPageNumber = 0;
			this.LabelPageNumber = 1;
			this.Prefix = "";
			this.PageLabelNumberStyle = PdfPageLabelNumberStyle.Arabic;
		}

		#endregion

		#region Internal constructors

		internal PdfPageLabelingRange(PdfCosDictionary dictionary)
		{
			m_dictionary = dictionary;
		}

		#endregion

		#region Internal properties

		internal PdfCosDictionary Dictionary
		{
			get
			{
				return m_dictionary;
			}
			set
			{
				m_dictionary = value;
			}
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Gets or sets document page number this char range applied from.
		/// </summary>
		public int DocumentPageNumber
		{
			get
			{
				return m_documentPageIndex;
			}
			set
			{
				m_documentPageIndex = value;
			}
		}

		/// <summary>
		/// Gets or sets the value of the page label numbering that should be applied to the first page in this range..
		/// </summary>
		public int LabelPageNumber
		{
			get
			{
				// A range with no /St entry starts numbering at 1.
				return m_dictionary.GetInt("/St", 1);
			}
			set
			{
				m_dictionary[PdfNames.St] = new PdfCosNumber(value);
			}
		}

		/// <summary>
		/// Gets or sets the label prefix for page labels in this range.
		/// </summary>
		public string Prefix
		{
			get
			{
				return m_dictionary.GetString("/P", "");
			}
			set
			{
				m_dictionary[PdfNames.P] = new PdfCosString(value);
			}
		}

		/// <summary>
		/// Gets or sets page labeling number style used for the ranged pages.
		/// </summary>
		public PdfPageLabelNumberStyle PageLabelNumberStyle
		{
			get
			{
				// A missing or unrecognised /S reads back as None.
				PdfPageLabelNumberStyle ntype = PdfPageLabelNumberStyle.None;

				string s = m_dictionary.GetString("/S", "");

				switch (s)
				{
					case "/D":	// Arabic
						ntype = PdfPageLabelNumberStyle.Arabic;
						break;
					case "/R":  // Uppercase Roman
						ntype = PdfPageLabelNumberStyle.UppercaseRoman;
						break;
					case "/r":  // Lowercase Roman
						ntype = PdfPageLabelNumberStyle.LowercaseRoman;
						break;
					case "/A":  // Uppercase Letters
						ntype = PdfPageLabelNumberStyle.UppercaseLetter;
						break;
					case "/a":  // Lowercase Letters
						ntype = PdfPageLabelNumberStyle.LowercaseLetter;
						break;
				}


				return ntype;
			}
			set
			{
				// None and any other unlisted style are written as an empty name.
				string s = "";

				switch (value)
				{
					case PdfPageLabelNumberStyle.Arabic:
						s = "/D";
						break;
					case PdfPageLabelNumberStyle.UppercaseRoman:
						s = "/R";
						break;
					case PdfPageLabelNumberStyle.LowercaseRoman:
						s = "/r";
						break;
					case PdfPageLabelNumberStyle.UppercaseLetter:
						s = "/A";
						break;
					case PdfPageLabelNumberStyle.LowercaseLetter:
						s = "/a";
						break;
				}

				m_dictionary[PdfNames.S] = new PdfCosName(s);
			}
		}

		#endregion

		#region Variables

		private PdfCosDictionary m_dictionary = null;
		private int m_documentPageIndex = 0;

		#endregion
	}
}
