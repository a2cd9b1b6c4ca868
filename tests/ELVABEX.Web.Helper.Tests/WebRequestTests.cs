/*
 * Tests helpers that depend on HttpContext, namely cache, session, logoff, client IP and error
 * logging, by running each body through PageHost.Run. Each call gets its own fresh session, while
 * the hosted application domain is shared. Every body returns what it observed as one string,
 * which the test compares after Run returns.
 */
using System;
using System.Configuration;
using System.IO;
using System.Web;
using System.Web.SessionState;
using ELVABEX.Web.Helper.Helper;
using ELVABEX.Web.Models.Model;
using Example;
using Xunit;

namespace ELVABEX.Web.Helper.Tests
{
    // Jobs that need a request context run in Mono's ASP.NET runtime, hosted once per run over this
    // project's folder (its bin/ and web.config).
    public class WebRequestTests
    {
        /// <summary>
        /// Lazy starts the host on first use only, and the static field shares it across every test
        /// in the class.
        /// </summary>
        private static readonly Lazy<PageHost> host = new Lazy<PageHost>(PageHost.Start);

        private static PageHost Host => host.Value;

        [Fact]
        public void CacheKeepsValues()
        {
            string seen = Host.Run(_ =>
            {
                CacheHelper.Set("k", "v");
                CacheHelper.Set(" ", "blank");
                CacheHelper.Set<string>("n", null);
                CacheHelper.Set("m", 5, 1);
                string found = CacheHelper.Exists("k") + " " + CacheHelper.Get<string>("k") + " " + CacheHelper.Get<int>("k") + " " + CacheHelper.Get<int>("m");
                CacheHelper.Remove("k");
                return found + " " + CacheHelper.Exists("k") + " " + CacheHelper.Exists(" ") + " " + CacheHelper.Exists("n");
            }, null);
            // Get<int> on a string value is expected to give 0, and a blank key or null value is
            // expected not to be stored, so those checks read False.
            Assert.Equal("True v 0 5 False False False", seen);
        }

        [Fact]
        public void ReadsClientDetailsFromSession()
        {
            string seen = Host.Run(_ =>
            {
                string before = (Common.GetCurrentClientDetails() == null).ToString();
                var client = new ClientsDetails();
                HttpContext.Current.Session["ClientModel"] = client;
                // Before storing, the helper finds no client; afterwards it must return the very
                // instance put in the session, not a copy.
                return before + " " + ReferenceEquals(client, Common.GetCurrentClientDetails());
            }, null);
            Assert.Equal("True True", seen);
        }

        [Fact]
        public void LogoffEmptiesSessionAndSendsNoCacheHeaders()
        {
            string seen = Host.Run(_ =>
            {
                HttpContext.Current.Session["loginId"] = 7;
                HttpContext.Current.Session["ClientModel"] = new ClientsDetails();
                Common.Logoff();
                var response = HttpContext.Current.Response;
                return HttpContext.Current.Session.Count + " " + ((HttpSessionStateContainer)SessionStateUtility.GetHttpSessionStateFromContext(HttpContext.Current)).IsAbandoned
                    + " " + response.Headers["Pragma"] + " " + response.Headers["Expires"];
            }, null);
            Assert.Equal("0 True no-cache 0", seen);
        }

        [Fact]
        public void TellsClientIpAddress()
        {
            Assert.Equal("127.0.0.1", Host.Run(_ => Common.GetIPAddress(), null));
            Assert.Equal("203.0.113.7", Host.Run(_ => Common.GetIPAddress(), null, "203.0.113.7, 10.0.0.1"));
            // Without a header the loopback address is reported; with a forwarded list only its
            // first entry is used; outside any request the result is an empty string.
            Assert.Equal("", Common.GetIPAddress());
        }

#pragma warning disable CS0612, CS0618
        [Fact]
        public void AppendsErrorToLog()
        {
            string seen = Host.Run(_ =>
            {
                string folder = ConfigurationSettings.AppSettings["ErrorLogPath"];
                Directory.CreateDirectory(folder);
                string path = folder + "/GlobalException.txt";
                // Seeding an earlier line lets the StartsWith check show that LogError appends
                // rather than overwrites.
                File.WriteAllText(path, "earlier entry" + Environment.NewLine);
                try { throw new InvalidOperationException("broken job"); }
                catch (Exception ex) { Common.LogError(ex, "SaveOrder", "Orders.aspx"); }
                return File.ReadAllText(path);
            }, null);
            Assert.StartsWith("earlier entry", seen);
            Assert.Contains("SaveOrder", seen);
            Assert.Contains("Orders.aspx", seen);
            Assert.Contains("Message: broken job", seen);
        }
#pragma warning restore CS0612, CS0618
    }
}
