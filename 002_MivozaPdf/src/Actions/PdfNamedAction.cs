/*
 * Wraps a /Named action and maps its /N name onto the PdfActionName enumeration, in both
 * directions.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Actions
{
	/// <summary>
	/// Represents Named action.
	/// </summary>
	public class PdfNamedAction : PdfAction
	{
        /// <summary>
        /// Creates a new instance of the Mivoza.Pdf.Actions.PdfNamedAction class.
        /// </summary>
        public PdfNamedAction()
            : base()
        {
            this.CosAction[PdfNames.S] = PdfNames.Named;
            // New actions start as NextPage, so /N is present from creation.
            this.NamedAction = PdfActionName.NextPage;
        }

        internal PdfNamedAction(PdfCosDictionary cosAction)
            : base(cosAction)
        {
        }

        /// <summary>
        /// Gets or sets named action.
        /// </summary>
        public PdfActionName NamedAction
        {
            get
            {
                // FirstPage is returned both for /FirstPage and for a missing or unlisted name.
                PdfActionName action = PdfActionName.FirstPage;

                string namedaction = this.CosAction.GetString("/N", "");
                if (namedaction == "/FirstPage")
                {
                    action = PdfActionName.FirstPage;
                }
                else if (namedaction == "/LastPage")
                {
                    action = PdfActionName.LastPage;
                }
                else if (namedaction == "/NextPage")
                {
                    action = PdfActionName.NextPage;
                }
                else if (namedaction == "/PrevPage")
                {
                    action = PdfActionName.PrevPage;
                }
                else if (namedaction == "/Print")
                {
                    action = PdfActionName.Print;
                }

                return action;
            }

            set
            {
                // The enum member's name is prefixed with a slash and looked up as a name object.
                // For example, PrevPage becomes "/PrevPage", which the getter maps back to
                // PrevPage.
                this.CosAction[PdfNames.N] = PdfNames.GetMatchingName("/" + value.ToString());
            }
        }

	}
}
