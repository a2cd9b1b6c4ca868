/*
 * Declares an empty internal class with no members in this namespace.
 */
namespace ELVABEX.Web.Helper.Rest
{
    internal class RestMarker
    {
    }
}
