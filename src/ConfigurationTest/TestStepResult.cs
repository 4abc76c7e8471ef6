/*
 * Read-only outcome of one validator call: pass or fail, plus the description copied into the
 * reported result.
 */
namespace Enterprise.ServiceCommon.ConfigurationTest
{
    public class TestStepResult
    {
        public bool Succeeded { get; private set; }
        public string Description { get; private set; }

        public TestStepResult(bool succeeded, string description)
        {
            Succeeded = succeeded;
            Description = description;
        }
    }
}
