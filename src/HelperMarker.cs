/*
 * Declares an empty public class with no members in this namespace.
 */
namespace ELVABEX.Web.Helper
{
    public class HelperMarker
    {
    }
}
