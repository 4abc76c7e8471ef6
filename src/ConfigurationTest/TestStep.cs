/*
 * A named check: ValidateConfiguration runs Validator, and SuccessResultNeeded (true by default)
 * decides whether a passing result is reported.
 */
using System;

namespace Enterprise.ServiceCommon.ConfigurationTest
{
    public class TestStep
    {
        public string StepId { get; private set; }
        public Func<TestStepResult> Validator { get; private set; }
        public bool SuccessResultNeeded { get; private set; }

        public TestStep(string stepId, Func<TestStepResult> validator, bool succesResultNeeded = true)
        {
            StepId = stepId;
            Validator = validator;
            SuccessResultNeeded = succesResultNeeded;
        }
    }
}
