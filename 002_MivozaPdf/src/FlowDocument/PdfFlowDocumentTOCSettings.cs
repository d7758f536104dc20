/*
 * Carries the options for a document outline and a contents page built from headings, with
 * defaults from the constructor: outline on, contents page off, 10-point Helvetica in black, no
 * indent. Every member is a field behind a get/set property, and only ContentsHeadingIndent checks
 * its input. Nothing here builds the outline or the page; the object just holds values for the
 * code that does.
 */
using Mivoza.Pdf.Graphics;

using System;
using System.Collections.Generic;

namespace Mivoza.Pdf.FlowDocument
{
    public class PdfFlowDocumentTOCSettings
    {
        private bool generateDocumentOutline;
        /// <summary>
        /// Unsigned, so a negative level can never be stored; the constructor sets it to 0.
        /// </summary>
        private uint maxHeadingLevelForDocumentOutline;
        private bool generateContentsPage;
        private uint maxHeadingLevelForContentsPage;
        /// <summary>
        /// The constructor never assigns this, so it starts at the int default of 0.
        /// </summary>
        private int contentsPagePosition;
        /// <summary>
        /// Left null by the constructor; anything reading it must cope with a missing map until a
        /// caller assigns one.
        /// </summary>
        private Dictionary<PdfPage, string> contentsPageNumbers;
        private PdfFont contentsTextFont;
        private PdfBrush contentsTextColor;
        private double contentsHeadingIndent;
        private char contentsEntryFiller;
        /// <summary>
        /// Also never assigned by the constructor, so there is no title until one is set.
        /// </summary>
        private PdfFlowContent contentsTitle;

        public PdfFlowDocumentTOCSettings()
        {
            generateDocumentOutline = true;
            maxHeadingLevelForDocumentOutline = 0;
            generateContentsPage = false;
            maxHeadingLevelForContentsPage = 0;
            contentsTextFont = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);
            contentsTextColor = new PdfBrush(PdfRgbColor.Black);
            contentsHeadingIndent = 0;
            // The filler starts as the null character, not a printable one.
            contentsEntryFiller = '\0';
        }

        public bool GenerateDocumentOutline
        {
            get
            {
                return generateDocumentOutline;
            }
            set
            {
                generateDocumentOutline = value;
            }
        }

        public uint MaxHeadingLevelForDocumentOutline
        {
            get
            {
                return maxHeadingLevelForDocumentOutline;
            }
            set
            {
                maxHeadingLevelForDocumentOutline = value;
            }
        }

        public bool GenerateContentsPage
        {
            get
            {
                return generateContentsPage;
            }
            set
            {
                generateContentsPage = value;
            }
        }

        public uint MaxHeadingLevelForContentsPage
        {
            get
            {
                return maxHeadingLevelForContentsPage;
            }
            set
            {
                maxHeadingLevelForContentsPage = value;
            }
        }

        public int ContentsPagePosition
        {
            get
            {
                return contentsPagePosition;
            }
            set
            {
                contentsPagePosition = value;
            }
        }

        public Dictionary<PdfPage, string> ContentsPageNumbers
        {
            get
            {
                return contentsPageNumbers;
            }
            set
            {
                // The caller's dictionary object itself is stored, so later changes the caller
                // makes to it show up through this property.
                contentsPageNumbers = value;
            }
        }

        public PdfFont ContentsTextFont
        {
            get
            {
                return contentsTextFont;
            }
            set
            {
                // No null check here or on ContentsTextColor; a null font or brush is stored as
                // given.
                contentsTextFont = value;
            }
        }

        public PdfBrush ContentsTextColor
        {
            get
            {
                return contentsTextColor;
            }
            set
            {
                contentsTextColor = value;
            }
        }

        public double ContentsHeadingIndent
        {
            get
            {
                return contentsHeadingIndent;
            }
            set
            {
                // Only values below zero throw, so 0 is accepted, and NaN also passes because
                // every comparison with NaN is false.
                if (value < 0D)
                {
                    throw new System.ArgumentOutOfRangeException("HeadingIndent");
                }

                contentsHeadingIndent = value;
            }
        }

        public char ContentsEntryFiller
        {
            get
            {
                return contentsEntryFiller;
            }
            set
            {
                contentsEntryFiller = value;
            }
        }

        public PdfFlowContent ContentsTitle
        {
            get
            {
                return contentsTitle;
            }
            set
            {
                // Stored as given with no check, so null is accepted and clears any title set
                // before.
                contentsTitle = value;
            }
        }
    }
}
