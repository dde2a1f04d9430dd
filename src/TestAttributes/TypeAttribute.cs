/*
 * Class attribute holding one tag string, given directly or taken from a type's name; XmlParser
 * reads it to write the Type attribute of each output element.
 */
namespace HealthMonitor.TestAttributes
{
    using System;

    [AttributeUsage(AttributeTargets.Class, AllowMultiple=false, Inherited=false)]
    internal sealed class TypeAttribute : Attribute
    {
        private readonly string positionalString;

        public TypeAttribute(string positionalString)
        {
            this.positionalString = positionalString;
        }

        /// <summary>
        /// Uses the type's short name without its namespace, so typeof(PingTestInput) gives
        /// "PingTestInput".
        /// </summary>
        public TypeAttribute(Type type)
        {
            this.positionalString = type.Name;
        }

        public string PositionalString
        {
            get
            {
                return this.positionalString;
            }
        }
    }
}
