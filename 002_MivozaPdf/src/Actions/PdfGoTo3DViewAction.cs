/*
 * Wraps a Cos action dictionary whose /S is /GoTo3DView, with setters for the 3D view and target
 * annotation entries. View, ViewIndex and ViewName all store their value under the same /V key, so
 * whichever is set last wins. The View and TargetAnnotation setters also cache the objects they
 * are given.
 */
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Actions
{
    /// <summary>
    /// PdfGoTo3DViewAction
    /// </summary>
    public class PdfGoTo3DViewAction : PdfAction
    {
        /// <summary>
        /// Creates a new instance of the Mivoza.Pdf.Actions.PdfGoTo3DViewAction class.
        /// </summary>
        public PdfGoTo3DViewAction()
            : base()
        {
            this.CosAction[PdfNames.S] = PdfNames.GoTo3DView;
        }

        /// <summary>
        /// Leaves m_view and m_targetAnnotation null. For a loaded action, View and
        /// TargetAnnotation stay null until they are set, even when /V or /TA is present.
        /// </summary>
        internal PdfGoTo3DViewAction(PdfCosDictionary cosAction)
            : base(cosAction)
        {
        }

        /// <summary>
        /// These caches are filled only by the View and TargetAnnotation setters, never from the
        /// dictionary.
        /// </summary>
        private Pdf3DView m_view;
        private Pdf3DAnnotation m_targetAnnotation;

        /// <summary>
        /// Gets or sets view to apply.
        /// </summary>
        public Pdf3DView View
        {
            get { return m_view; }
            set
            {
                m_view = value;
                if (value != null)
                {
                    this.CosAction[PdfNames.V] = value.CosDictionary;
                }
                else
                {
                    this.CosAction[PdfNames.V] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets target annotation.
        /// </summary>
        public Pdf3DAnnotation TargetAnnotation
        {
            get { return m_targetAnnotation; }
            set
            {
                m_targetAnnotation = value;
                if (m_targetAnnotation != null)
                {
                    // Stores the annotation's ProcessActivity value under /TA, not the annotation
                    // object itself.
                    this.CosAction[PdfNames.TA] = m_targetAnnotation.ProcessActivity;
                }
                else
                {
                    this.CosAction[PdfNames.TA] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets view index.
        /// </summary>
        public int ViewIndex
        {
            // Returns -1 when /V is absent. Because other setters can also write /V, it is read as
            // an integer only when it holds a number.
            get { return this.CosAction.GetInt("/V", -1); }
            set
            {
                // Any negative value, such as -1, removes /V, so the getter's -1 default
                // round-trips.
                if (value >= 0)
                {
                    this.CosAction[PdfNames.V] = new PdfCosNumber(value);                    
                }
                else
                {
                    this.CosAction[PdfNames.V] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets view name.
        /// </summary>
        public string ViewName
        {
            get { return this.CosAction.GetString("/V", ""); }
            set
            {
                if (value != null)
                {
                    // These five values are stored as name objects and any other text as a string.
                    // For example, "/F" becomes a name and "Front" becomes a string.
                    if (value == "/F" || value == "/L" || value == "/N" || value == "/P" || value == "/D")
                    {
                        this.CosAction[PdfNames.V] = new PdfCosName(value);
                    }
                    else
                    {
                        this.CosAction[PdfNames.V] = new PdfCosString(value);
                    }
                }
                else
                {
                    this.CosAction[PdfNames.V] = null;
                }
            }
        }
    }
}
