/*
 * Wraps a PDF group dictionary, either a newly built one or one adopted from existing content, and
 * exposes it through CosDictionary; CreateGroup picks the transparency subclass or this base class
 * from the dictionary's /S entry.
 */
using System;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents the PDF Group XObject. Group XObject is a basic element of the transparency imaging model. 
    /// </summary>
    public class PdfGroupXObject
    {
        /// <summary>
        /// The Group XObject dictionary.
        /// </summary>
        protected PdfCosDictionary cosGroup;

        internal PdfGroupXObject()
        {
            this.cosGroup = new PdfCosDictionaryContainer();
            // The parameterless PdfTransparencyGroup constructor relies on this dictionary and
            // then adds /S.
            this.cosGroup[PdfNames.Type] = PdfNames.Group;
        }

        internal PdfGroupXObject(PdfCosDictionary cosDictionary)
        {
            // Stores the caller's dictionary as given, with no check and no /Type added.
            this.cosGroup = cosDictionary;
        }

        internal PdfCosDictionary CosDictionary
        {
            get
            {
                return this.cosGroup;
            }
        }

        internal static PdfGroupXObject CreateGroup(PdfCosDictionary cosDictionary)
        {
            PdfGroupXObject group = null;

            // A missing /S yields the empty default, so it falls to the base class; only the exact
            // name /Transparency selects the subclass.
            if (cosDictionary.GetKeyValueAsString(PdfNames.S, "") == "/Transparency")
            {
                group = new PdfTransparencyGroup(cosDictionary);
            }
            else
            {
                group = new PdfGroupXObject(cosDictionary);
            }

            return group;
        }
    }
}
