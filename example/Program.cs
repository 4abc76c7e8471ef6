/*
 * Runs a small demonstration of the service library in one console process. Main hosts the Web API
 * in memory and sends GET /api/selftest twice, each time as a different signed-in domain user,
 * then prints each response's status and body. SelfTestController.Get answers those requests. It
 * runs one configuration step that checks whether Program.SettingsRoot exists and turns the step
 * results into a success or failure response. Main then reads alice's settings from the same root
 * through SEERootSettingsRetriever and prints them, and ends by printing a master-data connection
 * string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Principal;
using System.Web.Http;
using System.Web.Http.Controllers;
using Enterprise.ServiceCommon;
using Enterprise.ServiceCommon.Authentication;
using Enterprise.ServiceCommon.ConfigurationTest;
using Enterprise.ServiceCommon.MasterData;
using Stubs;

namespace Example
{
    /// <summary>
    /// A service's self-test endpoint, open to the groups named in Example.AllowedGroups.
    /// </summary>
    [AuthorizeWithGroupNamesWithDisableOption("Example.AllowedGroups", "Example.DisableAuthorization")]
    public class SelfTestController : ApiController
    {
        /// <summary>
        /// The status of the response comes only from the step results. If any step reports
        /// TestHelper.StepResultFailure, the failure response is used; otherwise the success
        /// response is used.
        /// </summary>
        public HttpResponseMessage Get()
        {
            // The folder check sits inside a lambda, so it doesn't run while the list is built. It
            // runs only when the step's delegate is invoked.
            var results = TestHelper.ValidateConfiguration(new List<TestStep>
            {
                new TestStep("SettingsRoot", () => new TestStepResult(Directory.Exists(Program.SettingsRoot), "Settings root: " + Program.SettingsRoot))
            });
            // A single failed step is enough to turn the whole answer into a failure. An empty
            // result list counts as success, because Any is false.
            return results.Any(r => r.StepResult == TestHelper.StepResultFailure)
                ? TestHelper.GetFailureResponse(results, "Example service")
                : TestHelper.GetSuccessResponse(results, "Example service");
        }
    }

    public static class Program
    {
        /// <summary>
        /// The path is built from the application's base directory, not the working directory, so
        /// starting the program from another folder still finds SampleRoot. It is computed once, on
        /// first use of Program, and the controller reads the same value.
        /// </summary>
        public static readonly string SettingsRoot = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SampleRoot");

        public static void Main()
        {
            var configuration = new HttpConfiguration();
            // The route has no action segment, so Web API picks the action by HTTP verb, and a GET
            // lands on SelfTestController.Get.
            configuration.Routes.MapHttpRoute("SelfTest", "api/selftest", new { controller = "SelfTest" });
            // The client uses the server as its handler, so each request goes through the Web API
            // pipeline in memory. No socket is opened, and the localhost host name in the URI is
            // never resolved.
            using (var server = new HttpServer(configuration))
            using (var client = new HttpClient(server))
            {
                foreach (string user in new[] { @"CORP\alice", @"CORP\bob" })
                {
                    // A new request and principal are built for each user, so the second call
                    // doesn't reuse the first user's identity.
                    var request = new HttpRequestMessage(HttpMethod.Get, "http://localhost/api/selftest");
                    // What IIS does after a Windows sign-in.
                    request.SetRequestContext(new HttpRequestContext { Principal = new WindowsPrincipal(new DomainIdentity(user)) });
                    // Result blocks until the pipeline, authorization included, has produced a
                    // response.
                    HttpResponseMessage response = client.SendAsync(request).Result;
                    Console.WriteLine("GET /api/selftest as {0}: {1} {2}", user, (int)response.StatusCode, response.ReasonPhrase);
                    Console.WriteLine(response.Content.ReadAsStringAsync().Result);
                    Console.WriteLine();
                }
            }

            // The default of the enum is its zero value, and that one role is passed to every
            // settings call below.
            var role = default(Zentevik.GALNENIA.SpeechExec.Shared.enWorklistUserRoleEnum);
            // The retriever is bound to the root and the user name alice, and the later calls pass
            // alice again.
            var settings = new SEERootSettingsRetriever(SettingsRoot, "alice");
            Console.WriteLine("Settings of alice in {0}:", SettingsRoot);
            Console.WriteLine("  Group: {0}, AD synchronization: {1}, licence server: {2}:{3}", settings.GetInitializedUsersEnterpriseGroupName(),
                settings.GetIsADSynchronizationEnabled(), settings.GetEMSLicenseServerAddress(), settings.GetEMSLicenseServerPort());
            Console.WriteLine("  Group definition file: {0}", settings.GetGroupDefinitionFilePath("alice", role));
            var speechService = settings.GetSpeechServiceSettings("alice", role);
            Console.WriteLine("  Speech service: enabled {0}, {1}, TS {2}, multi-speaker TS {3}, SR {4}, languages {5}", speechService.IsSpeechServiceEnabled,
                speechService.SpeechServiceUrl, speechService.IsTSEnabled, speechService.IsMultiSpeakerTSEnabled, speechService.IsSREnabled, string.Join(", ", speechService.AllowedSRLanguageCodes));
            var speechKit = settings.GetSpeechKitSRSettings("alice", role);
            Console.WriteLine("  SpeechKit SR: enabled {0}, {1}", speechKit.IsSpeechKitSREnabledForUser,
                string.Join(", ", speechKit.SpeechKitSRAllowedLanguageAndTopicItems.Select(i => i.ID + " (" + i.LanguageDisplayedName + ", " + i.TopicName + ")")));
            Console.WriteLine("  Background SR output folder: {0}", settings.GetSpeechKitBackgroundSROutputFolderPath("alice", role));
            Console.WriteLine();

            Console.WriteLine("Master-data connection string:");
            // The connection string is built for the name Example.
            Console.WriteLine(new MasterDataConnectionManager().BuildConnectionString("Example"));
        }
    }
}
