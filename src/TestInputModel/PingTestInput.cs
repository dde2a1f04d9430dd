/*
 * Ping input tagged "Ping" that holds a host, which defaults to localhost, and the payload bytes
 * to send.
 */
namespace HealthMonitor.TestInputModel
{
    using HealthMonitor.Interfaces;
    using System;
    using System.Text;
using HealthMonitor.TestAttributes;

    [HealthMonitor.TestAttributes.Type("Ping")]
    public class PingTestInput : ITestCaseInput, INamedModel
    {
        

        public PingTestInput(string name, string host = "localhost", string data = null)
        {
            this.Name = name;
            this.Host = host;
            // A null data string falls back to a fixed 32-character payload; the text is
            // ASCII-encoded, so characters outside ASCII become '?'.
            this.Data = Encoding.ASCII.GetBytes(((data == null) ? "aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa" : data));
        }

        public string Name { get; set; }

        public string Host { get; private set; }

        public byte[] Data { get; private set; }
    }
}
