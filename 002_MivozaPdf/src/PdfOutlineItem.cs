using System;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Destinations;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf
{
	/// <summary>
	/// Represents one item in document outlines (or bookmarks).
	/// </summary>
	public class PdfOutlineItem
	{
		#region Public constructors

		/// <summary>
		/// Initializes a new instance of the PdfOutlineItem class.
		/// </summary>
		public PdfOutlineItem() : this(new PdfCosDictionaryContainer())
		{
			// A new item starts with no children, so its visible-descendant count is zero;
			// Expanded reads this as expanded.
			m_dictionary[PdfNames.Count] = new PdfCosNumber(0);
		}

		#endregion

		#region Internal constructors

		/// <summary>
		/// Wraps an existing outline dictionary and rebuilds the action and destination objects
		/// from its /A and /Dest entries. Children are not loaded here; the collection starts
		/// empty.
		/// </summary>
		internal PdfOutlineItem(PdfCosDictionary dictionary)
		{
			m_items = new PdfOutlineItemCollection(this);

			m_dictionary = dictionary;

			if (dictionary[PdfNames.A] != null)
			{
				m_action = PdfAction.CreateAction(dictionary[PdfNames.A] as PdfCosDictionary);
			}

			if (dictionary[PdfNames.Dest] != null)
			{
				PdfCosArray ca = dictionary[PdfNames.Dest] as PdfCosArray;
				if (ca != null)
				{
					// A numeric first element means the destination refers to a page by its
					// number, otherwise it refers to the page object itself.
					if (ca[0] is PdfCosNumber)
					{
						m_destination = new PdfPageNumberDestination(ca);
					}
					else
					{
						m_destination = new PdfPageDirectDestination(ca);
					}
				}
				else
				{
					// A named destination may be stored either as a string or as a name; both end
					// up as a string in Directory.
					PdfCosString cs = dictionary[PdfNames.Dest] as PdfCosString;
					if (cs != null)
					{
						m_destination = new PdfNamedDestination();
						(m_destination as PdfNamedDestination).CosName = cs;
					}
					else
					{
						PdfCosName cn = dictionary[PdfNames.Dest] as PdfCosName;
						if (cn != null)
						{
							m_destination = new PdfNamedDestination();
							(m_destination as PdfNamedDestination).CosName = new PdfCosString(cn.Value);
						}
					}
				}
			}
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
        /// Gets underlying cos dictionary of the PdfOutlineItem structure.
        /// </summary>
        public PdfCosDictionary CosDictionary
        {
            get
            {
                return m_dictionary;
            }
        }

		/// <summary>
		/// Gets or sets title to be displayed for this outline item.
		/// </summary>
		public string Title
		{
			get
			{
				// Returns null when the item has no title, so ToString can also return null.
				return m_dictionary.GetString("/Title", null);
			}
			set
			{
				if (value == null)
				{
					m_dictionary[PdfNames.Title] = null;
				}
				else
				{
					m_dictionary[PdfNames.Title] = new PdfCosString(value);
				}
			}
		}

        /// <summary>
        /// Gets parent item that is superior to this outlined item in the hierarchy.
        /// </summary>
		public PdfOutlineItem Parent
		{
			get
			{
				return m_parent;
			}
			internal set
			{
				// Setting the same parent again leaves the /Parent entry untouched.
				if (value != m_parent)
				{
					m_parent = value;
					if (m_parent != null)
					{
						m_dictionary[PdfNames.Parent] = m_parent.Dictionary;
					}
					else
					{
						m_dictionary[PdfNames.Parent] = null;
					}
				}
			}
		}

        /// <summary>
        /// Gets collection that contains immediately subordinate outline items (children items).
        /// </summary>
		public PdfOutlineItemCollection Items
		{
			get
			{
				return m_items;
			}
		}

		/// <summary>
		/// Gets or sets color that shall be used for the outline item's text in the user interface. The initial value is RGB(0,0,0).
		/// </summary>
		public PdfRgbColor Color
		{
			get
			{
				PdfCosArray color = m_dictionary[PdfNames.C] as PdfCosArray;

				// Only a three-component array is read as a colour; any other shape falls back to
				// black.
				if (color != null && color.Length == 3)
				{
					double[] cl = color.ToDoubleArray();
					// Components are scaled from 0..1 to 0..255 and rounded, e.g. 0.5 * 255 + 0.5
					// = 128.
					return new PdfRgbColor((byte)(cl[0] * 255 + 0.5), (byte)(cl[1] * 255 + 0.5), (byte)(cl[2] * 255 + 0.5));
				}

				return new PdfRgbColor(0, 0, 0);
			}
			set
			{
				if (value != null)
				{
					m_dictionary[PdfNames.C] = new PdfCosArray(value.Components);
				}
				else
				{
					m_dictionary[PdfNames.C] = null;
				}
			}
		}

		/// <summary>
		/// Gets or sets visual text style that should be used for this item.
		/// </summary>
		public PdfOutlineItemVisualStyle VisualStyle
		{
			get
			{				
				int style = m_dictionary.GetInt("/F", 0);

				// Values above 3 are treated as the plain style; a negative /F value is not
				// filtered here.
				if (style > 3)
				{
					style = 0;
				}

				return (PdfOutlineItemVisualStyle)style;
			}
			set
			{
				if (value != this.VisualStyle)
				{
					// Out-of-range values are stored as 0.
					int style = (int)value;

					if (style < 0 || style > 3)
					{
						style = 0;
					}

					m_dictionary[PdfNames.F] = new PdfCosNumber(style);
				}
			}
		}

		/// <summary>
		/// Gets or sets action that should be performed when this outline item is activated.
		/// </summary>
		public PdfAction Action
		{
			get
			{
				return m_action;
			}
			set
			{
				if (m_action != value)
				{
					m_action = value;
					if (m_action == null)
					{
						m_dictionary[PdfNames.A] = null;
					}
					else
					{
						// Action and destination are mutually exclusive: setting one clears the
						// other in both the object and the dictionary.
						m_dictionary[PdfNames.A] = m_action.CosAction;
						m_dictionary[PdfNames.Dest] = null;
						m_destination = null;
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets destination that should be displayed when this outline item is activated.
		/// </summary>
		public PdfDestination Destination
		{
			get
			{
				return m_destination;
			}
			set
			{
				if (m_destination != value)
				{
					m_destination = value;
					if (m_destination == null)
					{
						m_dictionary[PdfNames.Dest] = null;
					}
					else
					{
						PdfNamedDestination nd = value as PdfNamedDestination;
						if (nd != null)
						{
							// A named destination is stored as its name string rather than as a
							// dictionary.
							m_dictionary[PdfNames.Dest] = nd.CosName;
						}
						else
						{
							m_dictionary[PdfNames.Dest] = m_destination.CosArray;
						}
						m_dictionary[PdfNames.A] = null;
						m_action = null;
					}
				}
			}
		}

		#endregion
		
		#region Internal properties

		/// <summary>
		/// Stored /Count value: its sign carries the open state and its magnitude the number of
		/// visible descendants.
		/// </summary>
		internal int VisibleItemCount
		{
			get
			{
				return m_dictionary.GetInt("/Count", 0);
			}
			set
			{
				if (value != this.VisibleItemCount)
				{
					m_dictionary[PdfNames.Count] = new PdfCosNumber(value);
				}
			}
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Gets or sets flag indicating whether outline item is expanded.
		/// </summary>
		public bool Expanded
		{
			get
			{
				return (VisibleItemCount >= 0);
			}
			set
			{
				if (value != this.Expanded)
				{
					// Expanding or collapsing flips the sign of /Count, e.g. 3 becomes -3; a zero
					// count stays zero and always reads as expanded.
					this.VisibleItemCount = -this.VisibleItemCount;
				}
			}
		}

		#endregion

		#region Public methods

		public override string ToString()
		{
			return this.Title;
		}

		#endregion

		#region Variables

		private PdfCosDictionary m_dictionary = null;

		private PdfOutlineItem m_parent = null;
		private PdfOutlineItemCollection m_items = null;

		private PdfAction m_action = null;
		private PdfDestination m_destination = null;

		#endregion
	}
}
