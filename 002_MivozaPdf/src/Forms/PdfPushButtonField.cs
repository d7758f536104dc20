using System;

namespace Mivoza.Pdf.Forms
{
    /// <summary>
    /// Represents a form field with a widget behavior like a push button.
    /// </summary>
    public class PdfPushButtonField : PdfField
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfPushButtonField"/> class with the specified name.
        /// </summary>
        /// <param name="name">The name of the push button to initialize.</param>
        public PdfPushButtonField(string name)
            : base(name)
        {
            ValidateFieldNameFlat(name);

            Type = PdfFieldType.PushButton;


            FieldDictionary[Core.PdfNames.FT] = Core.PdfNames.Btn;

            // field flags 
            FieldDictionary[Core.PdfNames.Ff] = new Core.Cos.PdfCosNumber(0x00010000);


            // set type and subtype
            FieldDictionary[Core.PdfNames.Type] = Core.PdfNames.Annot;
            FieldDictionary[Core.PdfNames.Subtype] = Core.PdfNames.Widget;


            // set default highlighting mode - invert
            FieldDictionary[Core.PdfNames.H] = Core.PdfNames.I;


            // widget properties
            FieldDictionary[Core.PdfNames.Rect] = new Core.Cos.PdfCosArray(new double[] { 0, 0, 1, 1 });

            // set annotation flags
            FieldDictionary[Core.PdfNames.F] = new Core.Cos.PdfCosNumber(4);

            // set partial name
            FieldDictionary[Core.PdfNames.T] = new Core.Cos.PdfCosString(name);

            // set border style properties
            var borderStyleDict = new Core.Cos.PdfCosDictionary();

            // The border style is solid (S) and 1 unit wide.
            borderStyleDict[Core.PdfNames.S] = Core.PdfNames.S;
            borderStyleDict[Core.PdfNames.W] = new Core.Cos.PdfCosNumber(1);

            FieldDictionary[Core.PdfNames.BS] = borderStyleDict;


            // The field and its widget share this one dictionary, so the widget keys above live in
            // the field.
            ParentFieldDictionary = Pcl.PdfFieldUtility.SplitFullName(FieldDictionary);

            // Widgets[0] is used right after this, so the tree must be joined first.
            LoadField();

            Widgets[0].Font = new Graphics.PdfStandardFont(Graphics.PdfStandardFontFace.Helvetica, 10);

            Widgets[0].TextColor = new Graphics.PdfRgbColor(0, 0, 0);
        }

        internal PdfPushButtonField(string name, Core.Cos.PdfCosDictionary vDict, bool addToDocument)
            : base(name)
        {
            Type = PdfFieldType.PushButton;


            FieldDictionary = vDict;

            // Only when it is added to a document does the wrapped dictionary get a name and a
            // connection.
            if (addToDocument)
            {
                this.name = name;

                ParentFieldDictionary = Pcl.PdfFieldUtility.SplitFullName(FieldDictionary);
            }

            LoadField();
        }

        /// <summary>
        /// Gets or sets the caption to be displayed in the push button form field appearance.
        /// </summary>
        public string Caption
        {
            get
            {
                // This assumes the first widget is a PdfPushButtonWidget; if it is not, the cast
                // gives null and this throws.
                return (Widgets[0] as PdfPushButtonWidget).Caption;
            }

            set
            {
                (Widgets[0] as PdfPushButtonWidget).Caption = value;
            }
        }

        /// <summary>
        /// Gets or sets the alternate name of the push button. When no alternate name is set, the caption is returned.
        /// </summary>
        public override string AlternateName
        {
            get
            {
                string alternateName = base.AlternateName;

                // Only an empty string falls back to the caption. A null alternate name is
                // returned as it is.
                if (alternateName == "")
                {
                    alternateName = Caption;
                }

                return alternateName;
            }

            set
            {
                base.AlternateName = value;
            }
        }
    }
}
