/*
 * Adds the token as a last path segment when IsToken is set and both are non-empty ("base", "t1"
 * gives "base/t1"); otherwise returns the URL.
 */
namespace ELVABEX.Web.Helper.Rest
{
    public static class APIConnect
    {
        public static string BaseAPIURIConnect(string APIURI, string token, bool IsToken)
        {
            if (IsToken)
            {
                if (!string.IsNullOrEmpty(APIURI) && !string.IsNullOrEmpty(token))
                {
                    return APIURI + "/" + token;
                }
            }
            return APIURI;
        }
    }
}
