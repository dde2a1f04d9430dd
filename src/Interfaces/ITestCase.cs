/*
 * Contract for a test case: it takes behaviours, inputs and parent test cases, and Execute runs
 * it. Test maps one input to one output, and Inputs and Outputs expose the arrays. Status is
 * nullable, so a case can report no result as well as pass or fail, and TestConfigError carries a
 * configuration failure.
 */
using System.Collections.Generic;

namespace HealthMonitor.Interfaces
{
    using HealthMonitor.Enumerations;

    public interface ITestCase : INamedModel
    {
        bool? Status { get; }

        void SetTestBehaviour(params ITestBehaviour[] behaviours);

        void SetTestInputs(params ITestCaseInput[] inputs);

        void SetDependentTestCase(params ITestCase[] parentTestCases);

        void Clear();      

        bool CanTest(ITestCaseInput input);

        ITestCaseOutput Test(ITestCaseInput input);

        void Execute();

        IException TestConfigError { get; }

        string TargetPlatform { get; set; }

        List<ITestCase> ParentTestCase { get; }

        List<ITestCase> ChildTestCases { get; }

        ITestCaseInput[] Inputs { get; }

        ITestCaseOutput[] Outputs { get; }
    }
}
