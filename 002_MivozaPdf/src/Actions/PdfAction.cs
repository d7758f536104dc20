using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Actions
{
    /// <summary>
	/// Specifies base action class. This abstract class cannot be used.
	/// </summary>
    public abstract class PdfAction
    {
        #region private members

        /// <summary>
        /// Backing dictionary for this action. All properties of derived classes read and write it
        /// directly.
        /// </summary>
        private PdfCosDictionary m_cosAction;
        /// <summary>
        /// Stays null when the dictionary has no /Next array, so Actions can return null for a
        /// loaded action.
        /// </summary>
        private PdfActionCollection m_actions;

        #endregion

        #region protected members

        /// <summary>
		/// Creates a new instance of the Mivoza.Pdf.Actions.PdfAction class.
		/// </summary>
        protected PdfAction()
            : this(new PdfCosDictionary())
        {
        }

        /// <summary>
		/// Creates a new instance of the Mivoza.Pdf.Actions.PdfAction class.
		/// </summary>
		/// <param name="cosAction" type="Mivoza.Pdf.Core.Cos.PdfCosDictionary">
        /// <para>
        /// The object that represents action object.
        /// </para>
        /// </param>        
        protected PdfAction(PdfCosDictionary cosAction)
        {
            // The dictionary is kept, not copied, so edits through this object change the
            // document's dictionary.
            m_cosAction = cosAction;

            // Only an array under /Next is wrapped. Any other value under /Next leaves m_actions
            // null.
            PdfCosArray cosActions = cosAction[PdfNames.Next] as PdfCosArray;
            if (cosActions != null)
            {
                m_actions = new PdfActionCollection(cosActions);
            }
        }

        #endregion

        #region public properties

        /// <summary>
        /// Gets the Cos action object.
        /// </summary>
        public PdfCosDictionary CosAction
        {
            get { return m_cosAction; }
        }

        #endregion

        #region public properties

        /// <summary>
		/// Gets or sets the next actions collection.
		/// </summary>
        public PdfActionCollection Actions
        {
            get { return m_actions; }
            // The /Next entry is written and m_actions is reassigned, so the getter returns the
            // value just set.
            set
            {
                m_actions = value;
                if (value != null)
                {
                    // The collection's own array is stored, so later adds or removes on that
                    // collection change /Next.
                    m_cosAction[PdfNames.Next] = value.CosActions;
                }
                else
                {
                    m_cosAction[PdfNames.Next] = null;
                }
            }
        }

        #endregion

        #region public members

        /// <summary>
        /// Creates action instance according to provided action cos dictionary object.
        /// </summary>
        /// <param name="cosAction">The Cos dictionary that represents action object.</param>
        /// <returns>The new instance of the action derived object.</returns>
        public static PdfAction CreateAction(PdfCosDictionary cosAction)
        {
            // Stays null for a null dictionary or for any /S value not listed below.
            PdfAction action = null;

            if (cosAction != null)
            {
                // The /S value is compared with its leading slash, as in "/GoTo". An empty string
                // falls through every branch.
                string s = cosAction.GetString("/S", "");
                if (s == "/GoTo")
                {
                    action = new PdfGoToAction(cosAction);
                }
                else if (s == "/GoToR")
                {
                    action = new PdfRemoteGoToAction(cosAction);
                }
                else if (s == "/Launch")
                {
                    action = new PdfLaunchAction(cosAction);
                }
                else if (s == "/URI")
                {
                    action = new PdfUriAction(cosAction);
                }
                else if (s == "/JavaScript")
                {
                    action = new PdfJavaScriptAction(cosAction);
                }
                else if (s == "/SubmitForm")
                {
                    action = new PdfSubmitFormAction(cosAction);
                }
                else if (s == "/ResetForm")
                {
                    action = new PdfResetFormAction(cosAction);
                }
                else if (s == "/Hide")
                {
                    action = new PdfHideAction(cosAction);
                }
                else if (s == "/Named")
                {
                    action = new PdfNamedAction(cosAction);
                }
                else if (s == "/GoTo3DView")
                {
                    action = new PdfGoTo3DViewAction(cosAction);
                }
            }

            // Callers must handle null. For example, a /SubmitForm-free "/Thread" action yields
            // null.
            return action;
        }

        #endregion
    }
}
