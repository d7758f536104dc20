/*
 * Contract for sending an email with one attachment, given as base64 text plus a MIME type, that
 * returns a bool.
 */
namespace BelsaBex.Controls
{
    public interface IEmailAttachment
    {
        bool SendAttachment(string emailto, string subject, string body, string filename, string base64, string mimetype, string uri);
    }
}
