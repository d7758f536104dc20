/*
 * Contract that returns a store ID key string for a given access token.
 */
namespace BelsaBex.Controls
{
    public interface IMicrosoftIDKey
    {
        string GetStoreIDKey(string accessToken);
    }
}
