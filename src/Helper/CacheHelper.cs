/*
 * Stores and reads values in the ASP.NET application cache, which every request and user share, so
 * a key set by one session is visible to all. Entries expire at a fixed time after insertion, and
 * Get returns a typed value or the type's default.
 */
using System;
using System.Web;
using System.Web.Caching;

namespace ELVABEX.Web.Helper.Helper
{
    public static class CacheHelper
    {
        private const double DefaultExpirationMins = 30d;

        public static void Set<T>(string key, T value)
        {
            // Blank keys and null values are dropped silently, because Cache.Insert rejects a null
            // value; the overload below has no such guard.
            if (string.IsNullOrWhiteSpace(key) || value == null)
                return;
            HttpContext.Current.Cache.Insert(key, value, null, DateTime.Now.AddMinutes(DefaultExpirationMins), Cache.NoSlidingExpiration);
        }

        public static void Set<T>(string key, T value, double expirationInMinutes)
        {
            HttpContext.Current.Cache.Insert(key, value, null, DateTime.Now.AddMinutes(expirationInMinutes), Cache.NoSlidingExpiration);
        }

        public static bool Exists(string key)
        {
            return HttpContext.Current.Cache[key] != null;
        }

        public static void Remove(string key)
        {
            HttpContext.Current.Cache.Remove(key);
        }

        public static T Get<T>(string key)
        {
            T value = default(T);
            try
            {
                if (Exists(key))
                {
                    value = (T)HttpContext.Current.Cache[key];
                }
            }
            catch (InvalidCastException)
            {
            }
            return value;
        }
    }
}
