/*
 * Declares an internal class that has no members and no behaviour.
 */
namespace BelsaBex.Models
{
    internal class CertificateBoard
    {
    }
}
