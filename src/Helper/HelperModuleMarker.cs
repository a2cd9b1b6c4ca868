/*
 * Holds one empty internal class with no members in this namespace.
 */
namespace ELVABEX.Web.Helper.Helper
{
    internal class HelperModuleMarker
    {
    }
}
