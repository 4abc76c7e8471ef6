/*
 * Tests the authentication helpers and attributes of Enterprise.ServiceCommon against the
 * directory and config files that sit beside the tests. ADAuthenticationHelper is checked through
 * HttpContext.Current, which SignIn fills with a domain identity. The authorization attributes are
 * checked by Send, which installs one attribute as a global filter on an in-memory Web API server
 * whose only controller is PingController. HttpContext.Current is a single static slot that the
 * tests overwrite. That works because xUnit runs the tests of one class one after another.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Security.Principal;
using System.Web;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using Enterprise.ServiceCommon.Authentication;
using Stubs;
using Xunit;

namespace Enterprise.ServiceCommon.Tests
{
    /// <summary>
    /// The controller returns 200 with "pong" whenever the filter lets a request through, so the
    /// status code alone shows the filter's decision.
    /// </summary>
    public class PingController : ApiController
    {
        public string Get()
        {
            return "pong";
        }
    }

    /// <summary>
    /// Directory.xml beside the tests: alice is in Radiology, tom in Typists, a member of
    /// Radiology, bob in Billing. Tests.AllowedGroups names Radiology, Tests.BillingGroups Billing.
    /// </summary>
    public class AuthenticationTests
    {
        private readonly ADAuthenticationHelper _helper = new ADAuthenticationHelper();

        /// <summary>
        /// Sets up what ASP.NET's host sets before a request (Mono's System.Web then reads the
        /// settings from the Web.config beside the tests) and signs the user in.
        /// </summary>
        private static void SignIn(string domainUserName)
        {
            AppDomain.CurrentDomain.SetData(".:!MonoAspNetHostedApp!:.", "yes");
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
            // The response writes to TextWriter.Null, so anything written to it is discarded.
            // Because a new context is built on every call, the user set next replaces the
            // previous test's user.
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(TextWriter.Null));
            HttpContext.Current.User = new WindowsPrincipal(new DomainIdentity(domainUserName));
        }

        /// <summary>
        /// A new configuration is built for each call, so a filter added in one call never applies
        /// to the next. The filter is global, so it guards Ping.Get as well.
        /// </summary>
        private static HttpStatusCode Send(IFilter filter, IIdentity identity)
        {
            var configuration = new HttpConfiguration();
            configuration.Routes.MapHttpRoute("Ping", "ping", new { controller = "Ping" });
            configuration.Filters.Add(filter);
            using (var client = new HttpClient(new HttpServer(configuration)))
            {
                var request = new HttpRequestMessage(HttpMethod.Get, "http://localhost/ping");
                // Web API filters see this principal as the request's user. The roles are null, so
                // the given identity alone drives the decision.
                request.SetRequestContext(new HttpRequestContext { Principal = new GenericPrincipal(identity, null) });
                return client.SendAsync(request).Result.StatusCode;
            }
        }

        [Fact]
        public void AuthenticateUser_TrueForADomainUserFalseWithoutContext()
        {
            SignIn(@"CORP\alice");
            Assert.True(_helper.AuthenticateUser());

            HttpContext.Current = null;
            // With no HttpContext the helper reports false instead of throwing.
            Assert.False(_helper.AuthenticateUser());
        }

        [Fact]
        public void GetWindowsUserName_DropsTheDomainAndIsEmptyWithoutContext()
        {
            SignIn(@"CORP\alice");
            // For example, CORP\alice becomes alice: the domain and the backslash are dropped.
            Assert.Equal("alice", _helper.GetWindowsUserName());

            HttpContext.Current = null;
            // Without a context the result is an empty string, not null.
            Assert.Equal("", _helper.GetWindowsUserName());
        }

        [Fact]
        public void GetFriendlyName_DisplayNameElseAccountName()
        {
            SignIn(@"CORP\alice");
            Assert.Equal("Alice Smith", _helper.GetFriendlyNameFromUserPrincipal());

            SignIn(@"CORP\tom");
            // In the test directory, tom has no display name, so his account name is used.
            Assert.Equal("tom", _helper.GetFriendlyNameFromUserPrincipal());

            SignIn(@"CORP\nobody");
            // nobody isn't in the directory at all, so the name comes from the signed-in identity
            // itself.
            Assert.Equal("nobody", _helper.GetFriendlyNameFromUserPrincipal());
        }

        [Fact]
        public void AuthorizeWithGroupNames_LetsMembersOfAllowedGroupsThrough()
        {
            var filter = new AuthorizeWithGroupNamesAttribute("Tests.AllowedGroups");
            var billing = new AuthorizeWithGroupNamesAttribute("Tests.BillingGroups");

            Assert.Equal(HttpStatusCode.OK, Send(filter, new DomainIdentity(@"CORP\alice")));
            // tom is allowed only through Typists, which is a member of Radiology, so the check
            // follows group membership beyond direct members.
            Assert.Equal(HttpStatusCode.OK, Send(filter, new DomainIdentity(@"CORP\tom")));
            Assert.Equal(HttpStatusCode.Unauthorized, Send(filter, new DomainIdentity(@"CORP\bob")));
            // An anonymous identity is refused, just as a user outside the allowed groups is.
            Assert.Equal(HttpStatusCode.Unauthorized, Send(filter, WindowsIdentity.GetAnonymous()));

            // Each attribute checks its own groups, whichever was built last.
            Assert.Equal(HttpStatusCode.OK, Send(billing, new DomainIdentity(@"CORP\bob")));
            // alice is in Radiology, not Billing, so this attribute refuses her.
            Assert.Equal(HttpStatusCode.Unauthorized, Send(billing, new DomainIdentity(@"CORP\alice")));
        }

        [Fact]
        public void DisableOption_SkipsTheCheckOnlyWhileSwitchedOff()
        {
            // Every request uses an anonymous identity, so only the disable setting decides the
            // outcome.
            IIdentity anonymous = WindowsIdentity.GetAnonymous();

            Assert.Equal(HttpStatusCode.OK, Send(new AuthorizeWithGroupNamesWithDisableOptionAttribute("Tests.AllowedGroups", "Tests.DisableOn"), anonymous));
            Assert.Equal(HttpStatusCode.Unauthorized, Send(new AuthorizeWithGroupNamesWithDisableOptionAttribute("Tests.AllowedGroups", "Tests.DisableOther"), anonymous));
            // A disable setting that is missing leaves the check on, just as a value other than
            // the switched-off one does.
            Assert.Equal(HttpStatusCode.Unauthorized, Send(new AuthorizeWithGroupNamesWithDisableOptionAttribute("Tests.AllowedGroups", "Tests.Missing"), anonymous));
        }
    }
}
