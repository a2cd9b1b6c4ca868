/*
 * Sends HTTP requests through RestSharp and returns the raw IRestResponse for the caller to
 * inspect. The generic class posts a TEntity or a list of them as a JSON body, and the plain class
 * issues GET and POST calls whose dictionary entries become query-string parameters. Each class
 * keeps one RestClient from its static constructor and holds the request being built in a
 * thread-static field. When a token is given, it goes into the Authorization header exactly as
 * passed, with no scheme prefix.
 */
using RestSharp;
using ELVABEX.Web.Models.Model;
using System.Collections.Generic;

namespace ELVABEX.Web.Helper.Rest
{
    public static class APIExecutor<TEntity> where TEntity : BaseEntity
    {
        /// <summary>
        /// Static fields in a generic class exist once per closed type, so each TEntity gets its
        /// own RestClient. It has no base address, so each call passes a full URL.
        /// </summary>
        private static RestClient httpClient;
        /// <summary>
        /// Each thread has its own slot, and every method assigns a new request to it before use,
        /// so one thread's call never picks up another thread's request.
        /// </summary>
        [System.ThreadStatic] private static RestRequest request;

        static APIExecutor()
        {
            httpClient = new RestClient();
        }

        public static IRestResponse Post(string ApiURL, TEntity entity, string Token)
        {
            request = new RestRequest(ApiURL, Method.POST);
            request.AddJsonBody(entity);
            if (!string.IsNullOrEmpty(Token))
                request.AddHeader("Authorization", Token);
            // Execute reports network failures through the response's ErrorException and status
            // instead of throwing, so callers must check the response.
            IRestResponse response = httpClient.Execute(request);
            return response;
        }

        public static IRestResponse Post(string ApiURL, Dictionary<string, object> prams, List<TEntity> entity, string Token)
        {
            request = new RestRequest(ApiURL, Method.POST);
            IRestResponse response;
            // A null or empty dictionary adds nothing; each pair becomes a query-string parameter,
            // while the list goes as the JSON body.
            if (prams?.Count > 0)
            {
                foreach (KeyValuePair<string, object> param in prams)
                    request.AddParameter(param.Key, param.Value, ParameterType.QueryString);
            }
            request.AddJsonBody(entity);
            if (!string.IsNullOrEmpty(Token))
                request.AddHeader("Authorization", Token);
            response = httpClient.Execute(request);
            return response;
        }

        public static IRestResponse Post(string ApiURL, Dictionary<string, object> prams, string Token)
        {
            request = new RestRequest(ApiURL, Method.POST);
            IRestResponse response;
            if (prams?.Count > 0)
            {
                foreach (KeyValuePair<string, object> param in prams)
                    request.AddParameter(param.Key, param.Value, ParameterType.QueryString);
            }
            if (!string.IsNullOrEmpty(Token))
                request.AddHeader("Authorization", Token);
            response = httpClient.Execute(request);
            return response;
        }

        public static IRestResponse Post(string ApiURL, TEntity entity)
        {
            request = new RestRequest(ApiURL, Method.POST);
            request.AddJsonBody(entity);
            IRestResponse response = httpClient.Execute(request);
            return response;
        }
    }

    public static class APIExecutor
    {
        /// <summary>
        /// One client, built once by the static constructor, serves all non-generic calls.
        /// </summary>
        private static RestClient httpClient;
        [System.ThreadStatic] private static RestRequest request;

        static APIExecutor()
        {
            httpClient = new RestClient();
        }

        public static IRestResponse Get(string ApiURL)
        {
            request = new RestRequest(ApiURL, Method.GET);
            IRestResponse response = httpClient.Execute(request);
            return response;
        }

        public static IRestResponse Get(string ApiURL, string Token)
        {
            request = new RestRequest(ApiURL, Method.GET);
            request.AddHeader("Authorization", Token);
            IRestResponse response = httpClient.Execute(request);
            return response;
        }

        public static IRestResponse Get(string ApiURL, Dictionary<string, object> prams, string Token)
        {
            request = new RestRequest(ApiURL, Method.GET);
            IRestResponse response;
            if (prams?.Count > 0)
            {
                // For a GET request, these default-type parameters are placed in the query string.
                foreach (KeyValuePair<string, object> param in prams)
                    request.AddParameter(param.Key, param.Value);
            }
            if (!string.IsNullOrEmpty(Token))
                request.AddHeader("Authorization", Token);
            response = httpClient.Execute(request);
            return response;
        }

        public static IRestResponse Get(string ApiURL, Dictionary<string, object> prams)
        {
            request = new RestRequest(ApiURL, Method.GET);
            IRestResponse response;
            if (prams?.Count > 0)
            {
                foreach (KeyValuePair<string, object> param in prams)
                    request.AddParameter(param.Key, param.Value);
            }
            response = httpClient.Execute(request);
            return response;
        }

        /// <summary>
        /// This POST sends no body; all data travels as query-string parameters.
        /// </summary>
        public static IRestResponse Post(string ApiURL, Dictionary<string, object> prams, string Token)
        {
            request = new RestRequest(ApiURL, Method.POST);
            IRestResponse response;
            if (prams?.Count > 0)
            {
                foreach (KeyValuePair<string, object> param in prams)
                    request.AddParameter(param.Key, param.Value, ParameterType.QueryString);
            }
            if (!string.IsNullOrEmpty(Token))
                request.AddHeader("Authorization", Token);
            response = httpClient.Execute(request);
            return response;
        }
    }
}
