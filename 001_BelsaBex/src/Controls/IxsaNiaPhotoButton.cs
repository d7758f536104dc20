namespace BelsaBex.Controls
{
    /// <summary>
    /// The observation photo button: the associated image button without an image record, so a
    /// taken or picked photo only sets ImageURL.
    /// </summary>
    public class IxsaNiaPhotoButton : IxsaNiaAsssociatedImageButton
    {
    }
}
