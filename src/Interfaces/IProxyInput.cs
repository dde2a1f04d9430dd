/*
 * Settable proxy host, port, credentials and test address, with flags for HTTPS and certificate
 * validation.
 */
namespace HealthMonitor.Interfaces
{
    public interface IProxyInput : ITestCaseInput, INamedModel
    {
        string ProxyHost { get; set; }

        int Port { get; set; }

        string UserName { get; set; }

        string Password { get; set; }

        string TestUri { get; set; }

        bool IsHttps { get; set; }

        bool IsValidateCertificate { get; set; }
    }
}
