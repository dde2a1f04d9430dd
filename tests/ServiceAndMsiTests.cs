/*
 * Covers the MSI product check and the service status check as this machine answers them. For the
 * MSI check, the test expects a failure to execute, counted in the root FailedExecution attribute,
 * with an error that mentions activation. For services, ServiceController treats a name as
 * installed when /etc/init.d has a script for it, and as running while a process of that name
 * exists. The test starts tinyproxy to get a running service, relies on procps having a script but
 * no process, and uses an unknown name, whose Status throws.
 */
using System.Linq;
using System.Xml;
using Xunit;

namespace HealthMonitor.Tests
{
    using HealthMonitor.TestOutputModel;

    /// <summary>
    /// Jobs 7 and 9: the MSI product check and the service status check, as this machine answers.
    /// </summary>
    public class ServiceAndMsiTests
    {
        [Fact]
        public void Msi_EndsWithTheActivationError()
        {
            // The Msi behaviour has no parameters, and the input is a single product code.
            var report = CheckFile.Run("<Behaviour Type='Msi' Name='installed' />",
                "<TestCase Type='Msi' Name='msi'><Behaviours><BehaviourRef Name='installed' /></Behaviours>" +
                "<TestCaseInput Type='Msi' Name='product'><parameter value='{00000000-0000-0000-0000-000000000001}' /></TestCaseInput></TestCase>");

            // The failure counts as an execution failure on the root, not as a failed test.
            Assert.Equal("1", report.DocumentElement.GetAttribute("FailedExecution"));
            Assert.Contains("activation", report.SelectSingleNode("/TestCases/TestCase/TestCaseOutput/Error").InnerText);
        }

        [Fact]
        public void Service_RunningStoppedAndNotFound()
        {
            int port = CheckFile.FreePort();
            // Empty settings are enough, because only a running process named tinyproxy is needed.
            var tinyproxy = CheckFile.StartTinyproxy(port, "");
            try
            {
                // Read, not Run, keeps the test case objects so that Outputs can be inspected
                // after Execute.
                var tests = CheckFile.Read("<Behaviour Type='StringMatch' Name='match' />",
                    "<TestCase Type='Service' Name='services'><Behaviours><BehaviourRef Name='match' /></Behaviours>" +
                    "<TestCaseInput Type='Service' Name='running'><parameter value='tinyproxy' /><parameter value='Running' /></TestCaseInput>" +
                    "<TestCaseInput Type='Service' Name='stopped'><parameter value='procps' /><parameter value='Running' /></TestCaseInput>" +
                    "<TestCaseInput Type='Service' Name='absent'><parameter value='hm-no-such-service' /><parameter value='Running' /></TestCaseInput></TestCase>");
                tests[0].Execute();

                var outputs = CheckFile.Report(new HealthMonitor.Util.XmlParser().Write(tests)).SelectNodes("/TestCases/TestCase/TestCaseOutput");
                // Outputs follow the order of the inputs: running passes, stopped fails, and not
                // found is NA.
                Assert.Equal(new[] { "True", "False", "NA" }, new[] { outputs[0], outputs[1], outputs[2] }.Select(p => p.Attributes["Status"].Value));
                Assert.Equal("tinyproxy is Running", outputs[0].SelectSingleNode("Data").InnerText);
                // On a mismatch, Data shows name=expected, then the current status.
                Assert.Equal("procps=Running; Current status Stopped", outputs[1].SelectSingleNode("Data").InnerText);
                Assert.Contains("not found", outputs[2].SelectSingleNode("Error").InnerText);
                // The not-found output still holds a false Result behind its NA status.
                Assert.False(((ServiceStatusTestOutput)tests[0].Outputs[2]).Result);
            }
            finally
            {
                tinyproxy.Kill();
            }
        }
    }
}
