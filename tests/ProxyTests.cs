/*
 * Checks web addresses in three setups. The first is plain HTTP read from a check file, with one
 * address served by Python's http.server and one on a port nothing listens on. The second is HTTPS
 * to a server with a self-signed certificate, checked with validation on and off. The third goes
 * through two tinyproxy instances, where the front one asks for a user and password. In that case
 * the password in the input is DES-encrypted by Encrypt and decrypted by the test case's
 * DESBehaviour. A null Status is how the check reports an error, and the report shows it as NA.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using Xunit;

namespace HealthMonitor.Tests
{
    using HealthMonitor.TestBehaviourModel;
    using HealthMonitor.TestCaseModel;
    using HealthMonitor.TestInputModel;

    /// <summary>
    /// Job 8: a web address reached directly, or through a proxy that asks for a user and password.
    /// </summary>
    public class ProxyTests
    {
        /// <summary>
        /// Encrypt and the decrypting behaviour must use the same key and ASCII encoding, or the
        /// round trip gives a different password.
        /// </summary>
        private const string Key = "hm-key01";

        [Fact]
        public void CheckFile_ServedUrlPasses_RefusedPortFailsWithError()
        {
            // closedPort is released by FreePort and never listened on, so connecting to it is
            // refused.
            int port = CheckFile.FreePort(), closedPort = CheckFile.FreePort();
            // StartServer returns only once the port accepts connections, so the check cannot run
            // before the server is up.
            var server = CheckFile.StartServer("python3", $"-m http.server {port} --bind 127.0.0.1", port);
            try
            {
                var report = CheckFile.Run("<Behaviour Type='Proxy' Name='get'><parameter value='GET' /><parameter value='5000' /></Behaviour>",
                    "<TestCase Type='Proxy' Name='web'><Behaviours><BehaviourRef Name='get' /></Behaviours>" +
                    $"<TestCaseInput Type='Proxy' Name='served'><parameter value='http://127.0.0.1:{port}/' /></TestCaseInput>" +
                    $"<TestCaseInput Type='Proxy' Name='refused'><parameter value='http://127.0.0.1:{closedPort}/' /></TestCaseInput></TestCase>");

                var testCase = (XmlElement)report.SelectSingleNode("/TestCases/TestCase[@Name='web']");
                // Only the served address counts as a pass; the refused one is NA rather than Fail
                // and carries an Error text.
                Assert.Equal("1", testCase.GetAttribute("Pass"));
                var outputs = testCase.SelectNodes("TestCaseOutput[@Type='Proxy']");
                Assert.Equal("True", outputs[0].Attributes["Status"].Value);
                Assert.Equal("NA", outputs[1].Attributes["Status"].Value);
                Assert.NotEmpty(outputs[1].SelectSingleNode("Error").InnerText);
            }
            finally
            {
                server.Kill();
            }
        }

        [Fact]
        public void Https_SelfSignedCertificate_PassesOnlyWhenValidationIsOff()
        {
            var folder = CheckFile.NewFolder();
            Process.Start(new ProcessStartInfo("openssl", "req -x509 -newkey rsa:2048 -nodes -subj /CN=127.0.0.1 -days 1 -keyout key.pem -out cert.pem")
                { UseShellExecute = false, RedirectStandardError = true, WorkingDirectory = folder }).WaitForExit();
            int port = CheckFile.FreePort();
            // The Python one-liner wraps the HTTP server's socket in TLS using that certificate
            // and key.
            var server = CheckFile.StartServer("python3", "-c \"import http.server, ssl; s = http.server.HTTPServer(('127.0.0.1', " + port +
                "), http.server.SimpleHTTPRequestHandler); c = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER); c.load_cert_chain('" + folder +
                "/cert.pem', '" + folder + "/key.pem'); s.socket = c.wrap_socket(s.socket, server_side=True); s.serve_forever()\"", port);
            try
            {
                var testCase = new ProxyTestCase("https");
                // The two inputs share a URL and differ only in whether the certificate is
                // validated.
                testCase.SetTestInputs(
                    new ProxyTestInput("unchecked", $"https://127.0.0.1:{port}/", isHttps: true, isValidateCertificate: false),
                    new ProxyTestInput("checked", $"https://127.0.0.1:{port}/", isHttps: true, isValidateCertificate: true));
                testCase.Execute();

                Assert.True(testCase.Outputs[0].Status);
                // The self-signed certificate is rejected when validation is on, so that output
                // ends with a null Status.
                Assert.Null(testCase.Outputs[1].Status);
            }
            finally
            {
                server.Kill();
            }
        }

        /// <summary>
        /// Produces the Base64 text of the password encrypted with the shared key, in the form the
        /// proxy input takes.
        /// </summary>
        private static string Encrypt(string password)
        {
            using (var memoryStream = new MemoryStream())
            {
                // The inner using disposes the CryptoStream before ToArray runs, which flushes the
                // final padded block; without it the ciphertext would be cut short.
                using (var cryptoStream = new CryptoStream(memoryStream, new DESBehaviour("encrypt", Encoding.ASCII, Key).GetTransform(), CryptoStreamMode.Write))
                {
                    var bytes = Encoding.ASCII.GetBytes(password);
                    cryptoStream.Write(bytes, 0, bytes.Length);
                }
                return Convert.ToBase64String(memoryStream.ToArray());
            }
        }

        [Fact]
        public void Proxy_DesEncryptedPassword_RightOnePasses_WrongOneFails()
        {
            int proxyPort = CheckFile.FreePort(), upstreamPort = CheckFile.FreePort();
            // The upstream tinyproxy answers requests for the StatHost name itself with its status
            // page, so healthmonitor.test never has to resolve.
            var upstream = CheckFile.StartTinyproxy(upstreamPort, "StatHost \"healthmonitor.test\"");
            // The front proxy demands basic authentication as user and password, then forwards
            // requests to the upstream one.
            var proxy = CheckFile.StartTinyproxy(proxyPort, $"BasicAuth user password\nUpstream http 127.0.0.1:{upstreamPort}");
            try
            {
                var testCase = new ProxyTestCase("proxy");
                testCase.SetTestBehaviour(new DESBehaviour("decrypt", Encoding.ASCII, Key, false));
                testCase.SetTestInputs(
                    new ProxyTestInput("right", "http://healthmonitor.test/", "127.0.0.1", proxyPort, "user", Encrypt("password")),
                    new ProxyTestInput("wrong", "http://healthmonitor.test/", "127.0.0.1", proxyPort, "user", Encrypt("passw0rd")));
                testCase.Execute();

                Assert.True(testCase.Outputs[0].Status);
                Assert.Null(testCase.Outputs[1].Status);
                // The rejected login leaves a null Status, with 401 in the error message.
                Assert.Contains("401", testCase.Outputs[1].TestError.Message);
            }
            finally
            {
                // Both proxies are killed in finally, so a failed assert leaves no server running.
                proxy.Kill();
                upstream.Kill();
            }
        }
    }
}
