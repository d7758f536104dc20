/*
 * Form field kinds; Unknown comes last at 7, so the zero default is TextBox.
 */
namespace Mivoza.Pdf.Forms
{
    public enum PdfFieldType
    {
        TextBox,
        PushButton,
        CheckBox,
        RadioButton,
        ComboBox,
        ListBox,
        Signature,
        Unknown
    }
}
