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
            CloneVector(name);

            Type = PdfFieldType.PushButton;


            ProcessToolbar[Core.PdfNames.FT] = Core.PdfNames.Btn;

            // field flags 
            ProcessToolbar[Core.PdfNames.Ff] = new Core.Cos.PdfCosNumber(0x00010000);


            // set type and subtype
            ProcessToolbar[Core.PdfNames.Type] = Core.PdfNames.Annot;
            ProcessToolbar[Core.PdfNames.Subtype] = Core.PdfNames.Widget;


            // set default highlighting mode - invert
            ProcessToolbar[Core.PdfNames.H] = Core.PdfNames.I;


            // widget properties
            ProcessToolbar[Core.PdfNames.Rect] = new Core.Cos.PdfCosArray(0, 0, 1, 1);

            // set annotation flags
            ProcessToolbar[Core.PdfNames.F] = new Core.Cos.PdfCosNumber(4);

            // set partial name
            ProcessToolbar[Core.PdfNames.T] = new Core.Cos.PdfCosString(name);

            // set border style properties
            var borderStyleDict = new Core.Cos.PdfCosDictionary();

            // The border style is solid (S) and 1 unit wide.
            borderStyleDict[Core.PdfNames.S] = Core.PdfNames.S;
            borderStyleDict[Core.PdfNames.W] = new Core.Cos.PdfCosNumber(1);

            ProcessToolbar[Core.PdfNames.BS] = borderStyleDict;


            // The field and its widget share this one dictionary, so the widget keys above live in
            // the field.
            ConnectConnection = Pcl.MenuItemDesigner.ProcessAspect(ProcessToolbar);

            // Widgets[0] is used right after this, so the tree must be joined first.
            JoinTreeNode();

            Widgets[0].Font = new Graphics.PdfStandardFont(Graphics.PdfStandardFontFace.Helvetica, 10);

            Widgets[0].TextColor = new Graphics.PdfRgbColor(0, 0, 0);
        }

        internal PdfPushButtonField(string name, Core.Cos.PdfCosDictionary vDict, bool addToDocument)
            : base(name)
        {
            Type = PdfFieldType.PushButton;


            ProcessToolbar = vDict;

            // Only when it is added to a document does the wrapped dictionary get a name and a
            // connection.
            if (addToDocument)
            {
                this.name = name;

                ConnectConnection = Pcl.MenuItemDesigner.ProcessAspect(ProcessToolbar);
            }

            JoinTreeNode();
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
