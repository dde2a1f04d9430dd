using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml;
using Xunit;

// XmlParser shares one static document, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HealthMonitor.Tests
{
    using HealthMonitor.Interfaces;
    using HealthMonitor.Util;

    /// <summary>
    /// Writes a check file into a folder of its own and runs it as the example does.
    /// </summary>
    internal static class CheckFile
    {
        public static string NewFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "hm-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// A TestCases file of the given behaviours and test cases.
        /// </summary>
        public static string Write(string behaviours, string testCases)
        {
            var path = Path.Combine(NewFolder(), "checks.xml");
            File.WriteAllText(path, $"<TestCases><TestCaseBehaviours>{behaviours}</TestCaseBehaviours>{testCases}</TestCases>");
            return path;
        }

        public static List<ITestCase> Read(string behaviours, string testCases)
        {
            return new XmlParser().Read(Write(behaviours, testCases));
        }

        /// <summary>
        /// Reads, executes every test case and returns the report of XmlParser.Write.
        /// </summary>
        public static XmlDocument Run(string behaviours, string testCases)
        {
            var parser = new XmlParser();
            var tests = parser.Read(Write(behaviours, testCases));
            Assert.NotNull(tests);
            tests.ForEach(p => p.Execute());
            return Report(parser.Write(tests));
        }

        /// <summary>
        /// Starts a copy of sleep under the given process name, in a folder of its own.
        /// </summary>
        public static Process StartProcess(string name)
        {
            var path = Path.Combine(NewFolder(), name);
            File.Copy("/bin/sleep", path);
            return Process.Start(path, "60");
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Starts a server in a folder of its own and waits until it takes connections on port.
        /// </summary>
        public static Process StartServer(string fileName, string arguments, int port)
        {
            var server = Process.Start(new ProcessStartInfo(fileName, arguments) { UseShellExecute = false, WorkingDirectory = NewFolder() });
            for (int attempt = 0; attempt < 100; attempt++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", port))
                    {
                        return server;
                    }
                }
                catch (SocketException)
                {
                    Thread.Sleep(50);
                }
            }
            server.Kill();
            throw new InvalidOperationException(fileName + " did not start");
        }

        /// <summary>
        /// Starts tinyproxy in the foreground with the given settings.
        /// </summary>
        public static Process StartTinyproxy(int port, string settings)
        {
            var config = Path.Combine(NewFolder(), "tinyproxy.conf");
            File.WriteAllText(config, $"Port {port}\nListen 127.0.0.1\nTimeout 30\nLogLevel Critical\n{settings}\n");
            return StartServer("tinyproxy", "-d -c " + config, port);
        }

        public static XmlDocument Report(string xml)
        {
            var report = new XmlDocument();
            report.LoadXml(xml);
            return report;
        }
    }
}
