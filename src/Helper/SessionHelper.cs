/*
 * Reads a typed value from the current request's session. It returns default(T) when the key is
 * absent or holds another type.
 */
using System;
using System.Web;

namespace ELVABEX.Web.Helper.Helper
{
    public static class SessionHelper
    {
        public static T SessionGetObject<T>(string key)
        {
            T value = default(T);
            try
            {
                // Needs HttpContext.Current to be set; only cast failures are caught.
                if (HttpContext.Current.Session[key] != null)
                {
                    value = (T)HttpContext.Current.Session[key];
                }
            }
            catch (InvalidCastException)
            {
            }
            return value;
        }
    }
}
