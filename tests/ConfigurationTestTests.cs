/*
 * Exercises the configuration-check helper. ValidateConfiguration runs a list of steps in order
 * and returns their results, and GetFailureResponse and GetSuccessResponse wrap such results in an
 * HTTP response. The first test checks that a failing step halts the run and that a passing step
 * built with false as its third argument adds no result. The second rebuilds the expected body
 * from the helper assembly's file version and the indented JSON of the results, then compares it
 * with both responses.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using Enterprise.ServiceCommon.ConfigurationTest;
using Newtonsoft.Json;
using Xunit;

// Tests share the trace listener and the current HttpContext.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Enterprise.ServiceCommon.Tests
{
    public class ConfigurationTestTests
    {
        [Fact]
        public void ValidateConfiguration_StopsAtTheFirstFailureAndLeavesOutUnreportedPasses()
        {
            // Set only inside the fourth step's delegate, so it shows whether the run went on past
            // the failure.
            bool lastStepRan = false;
            var steps = new List<TestStep>
            {
                new TestStep("Quiet", () => new TestStepResult(true, "quiet"), false),
                new TestStep("Reported", () => new TestStepResult(true, "reported")),
                new TestStep("Broken", () => new TestStepResult(false, "broken")),
                new TestStep("Last", () => { lastStepRan = true; return new TestStepResult(true, "last"); })
            };

            List<TestResult> results = TestHelper.ValidateConfiguration(steps);

            Assert.False(lastStepRan);
            // Each result is flattened to StepID:StepResult:StepDescription. The expected array
            // has just two entries, so the quiet pass adds nothing while the failing step still
            // reports and ends the list.
            Assert.Equal(new[] { "Reported:SUCCESS:reported", "Broken:FAIL:broken" }, results.ConvertAll(r => r.StepID + ":" + r.StepResult + ":" + r.StepDescription).ToArray());
        }

        [Fact]
        public void Responses_CarryStatusReasonVersionAndResults()
        {
            var results = new List<TestResult> { new TestResult { StepID = "Db", StepResult = TestHelper.StepResultFailure, StepDescription = "no database" } };
            // The expected prefix reads the file version of the assembly that holds TestHelper
            // from its location on disk, so the test never fixes a version number.
            string version = FileVersionInfo.GetVersionInfo(typeof(TestHelper).Assembly.Location).FileVersion;
            string body = "Speech service version: " + version + Environment.NewLine + JsonConvert.SerializeObject(results, Formatting.Indented);

            HttpResponseMessage failure = TestHelper.GetFailureResponse(results, "Speech service");
            HttpResponseMessage success = TestHelper.GetSuccessResponse(results, "Speech service");

            // Both responses carry the same body and differ only in status code and reason phrase.
            Assert.Equal(566, (int)failure.StatusCode);
            Assert.Equal("Configuration test failed", failure.ReasonPhrase);
            Assert.Equal(body, failure.Content.ReadAsStringAsync().Result);
            Assert.Equal(200, (int)success.StatusCode);
            Assert.Equal("Configuration test succeeded", success.ReasonPhrase);
            Assert.Equal(body, success.Content.ReadAsStringAsync().Result);
        }
    }
}
