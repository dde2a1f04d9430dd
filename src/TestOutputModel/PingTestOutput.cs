namespace HealthMonitor.TestOutputModel
{
            using HealthMonitor.Interfaces;
    using HealthMonitor.TestAttributes;
    using System;
    using System.Net.NetworkInformation;

    [HealthMonitor.TestAttributes.Type("Ping")]
    public class PingTestOutput : BaseTestCaseOutput<bool>
    {
        

        public PingTestOutput(bool result, IException exception = null, object data = null) : base(result, exception, data)
        {
            this.Initialize(data as PingReply);
        }

        public PingTestOutput(string name, bool result, IException exception = null, object data = null) : base(name, result, exception, data)
        {
            this.Initialize(data as PingReply);
        }

        /// <summary>
        /// A reply that is not a PingReply makes Status unknown. A failed reply keeps the status
        /// from the result and leaves Address, TTL and RoundTripTime at their defaults. A reply without
        /// IP options, such as one from an IPv6 address, leaves TTL at 0.
        /// </summary>
        private void Initialize(PingReply data)
        {
            if (data != null)
            {
                if (data.Status == IPStatus.Success)
                {
                    this.Address = data.Address.ToString();
                    this.TTL = data.Options != null ? data.Options.Ttl : 0;
                    this.RoundTripTime = data.RoundtripTime;
                }
            }else
            {
                this.Status = null;
            }
        }

        public string Address { get; private set; }

        public int TTL { get; private set; }

        public long RoundTripTime { get; private set; }
    }
}
