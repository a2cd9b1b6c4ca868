/*
 * Empty client model that code stores under the "ClientModel" session key.
 */
namespace ELVABEX.Web.Models.Model
{
    public class ClientsDetails
    {
    }
}
