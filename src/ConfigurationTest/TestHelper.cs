/*
 * Runs configuration self-test steps and packs their results into an HTTP response.
 * ValidateConfiguration calls each step's Validator in order and stops at the first failure.
 * GetSuccessResponse and GetFailureResponse wrap a result list in a plain-text body headed by the
 * service name and this assembly's file version. Neither response method inspects the results, so
 * the caller chooses which one to send.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Reflection;
using Newtonsoft.Json;
using Zentevik.GALNENIA.SpeechExec;
using Enterprise.ServiceCommon.Properties;
using Trace = Zentevik.GALNENIA.SpeechExec.Trace;

namespace Enterprise.ServiceCommon.ConfigurationTest
{
    public static class TestHelper
    {
        public const string StepResultSuccess = "SUCCESS";
        public const string StepResultFailure = "FAIL";


        /// <summary>
        /// Example: steps A (passes), B (passes, SuccessResultNeeded false), C (fails) and D give
        /// [A SUCCESS, C FAIL], and D never runs. An empty step list gives an empty result list.
        /// </summary>
        public static List<TestResult> ValidateConfiguration(List<TestStep> testSteps)
        {
            Trace.LogEnter("TestHelper", "ValidateConfiguration");

            var testResults = new List<TestResult>();

            foreach (var testStep in testSteps)
            {
                // A validator that throws is not caught here, so its exception leaves this method.
                var stepResult = testStep.Validator();

                if (!stepResult.Succeeded)
                {
                    testResults.Add(new TestResult()
                    {
                        StepID = testStep.StepId,
                        StepResult = StepResultFailure,
                        StepDescription = stepResult.Description
                    });

                    // Later steps are skipped, so at most one FAIL entry is ever reported, and it
                    // is always last.
                    break;
                }

                if (testStep.SuccessResultNeeded)
                {
                    testResults.Add(new TestResult()
                    {
                        StepID = testStep.StepId,
                        StepResult = StepResultSuccess,
                        StepDescription = stepResult.Description
                    });
                }
            }

            return testResults;
        }

        public static HttpResponseMessage GetFailureResponse(List<TestResult> results, string serviceName)
        {
            Trace.LogEnter("TestHelper", "GetFailureResponse");

            // The numeric code 566 is cast to HttpStatusCode rather than using a named status.
            var failureResponse = CreateResponseForRequest((HttpStatusCode)566, results, serviceName);
            failureResponse.ReasonPhrase = NoLocalize_Resources.TestConfigFailureReason;
            return failureResponse;
        }

        public static HttpResponseMessage GetSuccessResponse(List<TestResult> results, string serviceName)
        {
            var successResponse = CreateResponseForRequest(HttpStatusCode.OK, results, serviceName);
            successResponse.ReasonPhrase = NoLocalize_Resources.TestConfigSuccessReason;
            return successResponse;
        }

        private static HttpResponseMessage CreateResponseForRequest(HttpStatusCode statusCode, List<TestResult> results, string serviceName)
        {
            Trace.LogEnter("TestHelper", "CreateResponseForRequest", "statusCode: {0}, serviceName: {1}", statusCode, serviceName);

            // Kept as the reported version if the lookup below throws.
            string serviceVersion = "<Could not query assembly version>"; 
            try
            {
                serviceVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;
            }
            catch (System.Exception ex)
            {
                Trace.LogError(ex);
            }

            var result = new HttpResponseMessage();
            result.StatusCode = statusCode;
            // The body is the service name, " version: ", the file version, a newline, and then
            // the results as an indented JSON array.
            result.Content = new StringContent(serviceName + " version: " + serviceVersion + Environment.NewLine + JsonConvert.SerializeObject(results, Formatting.Indented));

            return result;
        }
    }

    /// <summary>
    /// One entry of the JSON output; StepResult holds StepResultSuccess or StepResultFailure.
    /// </summary>
    public class TestResult
    {
        public string StepID { get; set; }
        public string StepResult { get; set; }
        public string StepDescription { get; set; }
    }
}
