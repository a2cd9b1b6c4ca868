/*
 * Deserializes JSON text with Json.NET into one TEntity or a list of them; null text throws
 * ArgumentNullException, and malformed JSON throws a Json.NET exception.
 */
using Newtonsoft.Json;
using ELVABEX.Web.Models.Model;
using System.Collections.Generic;

namespace ELVABEX.Web.Helper.Rest
{
    public static class APIResponse<TEntity> where TEntity : BaseEntity
    {
        public static TEntity GetResponse(string apiResponse)
        {
            return JsonConvert.DeserializeObject<TEntity>(apiResponse);
        }

        public static List<TEntity> GetListResponse(string apiResponse)
        {
            return JsonConvert.DeserializeObject<List<TEntity>>(apiResponse);
        }
    }
}
