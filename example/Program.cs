/*
 * Hosts an ASP.NET application domain over the folder above bin and runs a delegate inside a
 * made-up request that carries a fresh in-process session. This lets helpers that read
 * HttpContext.Current, its Session or request headers work outside a real server. Start creates
 * the host through ApplicationHost, which hands back a proxy into the new domain, so PageHost
 * derives from MarshalByRefObject. Run builds the context, attaches the session, sets
 * HttpContext.Current for the call and clears it afterwards.
 */
using System;
using System.IO;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;
using ELVABEX.Web.Helper.Helper;
using ELVABEX.Web.Models.Model;

namespace Example
{
    // Runs calls the way a page does: inside Mono's ASP.NET runtime, in a request context with a session.
    public class PageHost : MarshalByRefObject
    {
        // Serves the folder above the running bin/, where ASP.NET looks for this assembly.
        public static PageHost Start()
        {
            // TrimEnd removes the trailing slash so GetDirectoryName yields the parent rather than
            // bin itself, e.g. "/app/bin/" becomes "/app/bin", whose directory is "/app".
            string folder = Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/'));
            // The host class is loaded in a new application domain rooted at "/" over that folder,
            // and the cast works on the returned cross-domain proxy.
            return (PageHost)ApplicationHost.CreateApplicationHost(typeof(PageHost), "/", folder);
        }

        /// <summary>
        /// When forwardedFor is given, it is the only X-Forwarded-For value the request reports;
        /// null leaves header lookups to the base worker request.
        /// </summary>
        public string Run(Func<string, string> page, string input, string forwardedFor = null)
        {
            var context = new HttpContext(new Request(forwardedFor));
            // A new GUID id, an empty item collection and the new-session flag mean no session
            // items carry over between Run calls; the arguments also set a 20-minute timeout,
            // cookie mode, in-process storage and a writable session.
            var session = new HttpSessionStateContainer(Guid.NewGuid().ToString(), new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false);
            // This must happen before page runs, otherwise HttpContext.Session would be null
            // inside it.
            SessionStateUtility.AddHttpSessionStateToContext(context, session);
            // HttpContext.Current is set for this thread only; the finally clears it even if page
            // throws, so a later call on the thread never sees a stale context.
            HttpContext.Current = context;
            try { return page(input); }
            finally { HttpContext.Current = null; }
        }

        /// <summary>
        /// Worker request for "default.aspx" with an empty query string, whose output is written to
        /// a StringWriter that nothing reads.
        /// </summary>
        private class Request : SimpleWorkerRequest
        {
            private readonly string forwardedFor;

            public Request(string forwardedFor) : base("default.aspx", "", new StringWriter())
            {
                this.forwardedFor = forwardedFor;
            }

            public override string GetUnknownRequestHeader(string name)
            {
                // The match is exact and case-sensitive, so only the name "X-Forwarded-For"
                // returns the given value.
                return name == "X-Forwarded-For" ? forwardedFor : base.GetUnknownRequestHeader(name);
            }

            public override string[][] GetUnknownRequestHeaders()
            {
                return forwardedFor == null ? base.GetUnknownRequestHeaders() : new[] { new[] { "X-Forwarded-For", forwardedFor } };
            }
        }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            // The first command-line argument is the text to cache and encrypt; it falls back to
            // "hello".
            string text = args.Length > 0 ? args[0] : "hello";
            var host = PageHost.Start();
            Console.WriteLine(host.Run(input =>
            {
                CacheHelper.Set("text", input);
                HttpContext.Current.Session["ClientModel"] = new ClientsDetails();
                string output = "cached: " + CacheHelper.Get<string>("text") + Environment.NewLine
                    + "client: " + Common.GetCurrentClientDetails()?.GetType().FullName + Environment.NewLine
                    + "ip: " + Common.GetIPAddress() + Environment.NewLine
                    + "decrypted: " + Common.Decrypt(Common.Encrypt(input)) + Environment.NewLine;
                // Logoff runs after the output is built, so the count appended next shows its
                // effect on the session.
                Common.Logoff();
                return output + "session items after logoff: " + HttpContext.Current.Session.Count;
            }, text));
        }
    }
}
