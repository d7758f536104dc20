using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Data;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Represents a 3D annotation.
    /// </summary>
    public class Pdf3DAnnotation : PdfAnnotation
    {

        #region Fields

        private Pdf3DStream stream;

        private Pdf3DActivation activation;

        #endregion Fields

        #region Constructors

        #region internal and protected constructors

        /// <summary>
        /// Initializes a new instance of the Pdf3DAnnotation class that specified cosDictionary. 
        /// This constructors used internally and by object access layer.
        /// </summary>
        /// <param name="cosDictionary">Annotation dictionary.</param>
        internal Pdf3DAnnotation(PdfCosDictionary cosDictionary)
            : base(cosDictionary)
        {
            // Wraps the existing 3DD and 3DA entries when the annotation is read from a file;
            // either field stays null when its entry is missing or is not a dictionary.
            PdfCosDictionary d3d = ProcessActivity[PdfNames._3DD] as PdfCosDictionary;

            if (d3d != null)
            {
                stream = new Pdf3DStream(d3d);
            }

            PdfCosDictionary _3da = ProcessActivity[PdfNames._3DA] as PdfCosDictionary;

            if (_3da != null)
            {
                activation = new Pdf3DActivation(_3da);
            }

            // The loaded dictionary's Subtype is left unchanged here; only the in-memory
            // annotation type is set.
            annotationType = PdfAnnotationType._3D;
        }

        #endregion internal and protected constructors

        #region public constructors

        /// <summary>
        /// Initializes a new instance of the Pdf3DAnnotation class.
        /// </summary>
        public Pdf3DAnnotation()
            : base()
        {
            // A new annotation writes its own Subtype entry, since there is no existing dictionary
            // to supply it.
            ProcessActivity[PdfNames.Subtype] = PdfNames._3D;
            annotationType = PdfAnnotationType._3D;
        }

        #endregion public constructors

        #endregion Constructors

        #region Properties

        #region public interface

        /// <summary>
        /// Gets or sets the 3D stream.
        /// </summary>
        public Pdf3DStream Stream
        {
            get
            {
                return stream;
            }
            set
            {
                // The cached wrapper and the 3DD entry are updated together, so Stream always
                // returns the object that was last assigned.
                stream = value;
                if (stream != null)
                {
                    ProcessActivity[PdfNames._3DD] = stream.CosDictionary;
                }
                else
                {
                    // Assigning null writes a null value into the 3DD entry rather than keeping
                    // the previous stream.
                    ProcessActivity[PdfNames._3DD] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets the 3D activation dictionary.
        /// </summary>
        public Pdf3DActivation Activation
        {
            get
            {
                return activation;
            }
            set
            {
                // Activation keeps the field and the 3DA entry in step in the same way that Stream
                // does.
                activation = value;
                if (activation != null)
                {
                    ProcessActivity[PdfNames._3DA] = activation.CosEntityDictionary;
                }
                else
                {
                    ProcessActivity[PdfNames._3DA] = null;
                }
            }
        }

        #endregion public interface

        #endregion Properties
    }
}
