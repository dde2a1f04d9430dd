/*
 * Attribute carrying one platform string, read back through Platform; it may be repeated on any
 * kind of target and is not inherited by derived types.
 */
namespace HealthMonitor.TestAttributes
{
    using System;

    [AttributeUsage(AttributeTargets.All, AllowMultiple=true, Inherited=false)]
    internal sealed class TargetPlatformAttribute : Attribute
    {
        private readonly string platform;

        public TargetPlatformAttribute(string platform)
        {
            this.platform = platform;
        }

        public string Platform
        {
            get
            {
                return this.platform;
            }
        }
    }
}
