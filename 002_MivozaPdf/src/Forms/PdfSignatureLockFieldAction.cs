/*
 * Wraps a signature field's /Lock dictionary. It exposes the /Action name as a
 * PdfSignatureLockType and the /Fields array as strings. It reads and writes that dictionary
 * directly and keeps no cached copies.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Forms
{
    public class PdfSignatureLockFieldAction
    {
        /// <summary>
        /// PdfSignatureField stores this same dictionary object under /Lock, so edits made through
        /// this wrapper appear in the field.
        /// </summary>
        PdfCosDictionary cosDictionary;

        /// <summary>
        /// Initializes new instance of the <see cref="PdfSignatureLockFieldAction"/> class.
        /// </summary>
        public PdfSignatureLockFieldAction()
            : this(new PdfCosDictionaryContainer())
        {
            // A new lock starts with /Type /SigFieldLock and /Action /All.
            cosDictionary[PdfNames.Type] = PdfNames.SigFieldLock;
            cosDictionary[PdfNames.Action] = PdfNames.All;
        }

        internal PdfSignatureLockFieldAction(PdfCosDictionary cosDictionary)
        {
            this.cosDictionary = cosDictionary;
        }


        internal PdfCosDictionary CosDictionary
        {
            get { return cosDictionary; }
        }

        public PdfSignatureLockType SignatureLockType
        {
            get
            {
                PdfSignatureLockType signatureLockType = PdfSignatureLockType.All;

                // A missing /Action reads as /All, and any value the getter does not recognize
                // also falls back to All.
                string actionValue = cosDictionary.GetString("/Action", "/All");

                if (actionValue == "/All")
                    signatureLockType = PdfSignatureLockType.All;
                else if (actionValue == "/Exclude")
                    signatureLockType = PdfSignatureLockType.Exclude;
                else if (actionValue == "/Include")
                    signatureLockType = PdfSignatureLockType.Include;

                return signatureLockType;
            }

            set
            {
                // The name is built from the enum value's text, so Exclude becomes /Exclude, which
                // matches the strings the getter accepts.
                cosDictionary[PdfNames.Action] = new PdfCosName("/" + value);
            }
        }

        public string[] Fields
        {
            get
            {
                System.Collections.Generic.List<string> fields = new System.Collections.Generic.List<string>();
                // A missing /Fields entry, or one that is not an array, yields an empty array
                // rather than null.
                var fieldsArray = cosDictionary[PdfNames.Fields] as PdfCosArray;

                if (fieldsArray != null)
                {
                    for (int i = 0; i < fieldsArray.Length; i++)
                        fields.Add(fieldsArray.GetElementAsString(i));
                }

                return fields.ToArray();
            }
            set
            {
                // Null sets the /Fields entry to null. An empty array instead writes an empty
                // /Fields array.
                if (value == null)
                {
                    cosDictionary[PdfNames.Fields] = null;
                    return;
                }

                var fieldsArray = new PdfCosArray();

                for (int i = 0; i < value.Length; i++)
                    fieldsArray.Add(new PdfCosString(value[i]));

                cosDictionary[PdfNames.Fields] = fieldsArray;
            }
        }
    }
}
