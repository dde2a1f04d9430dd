/*
 * String keys naming test-case and behaviour kinds. Several of them appear in Type attributes, and
 * BaseContainer reads those attributes to register classes by key. Within one container the values
 * are dictionary keys, so two classes given the same value overwrite each other's registration.
 */
using System;

namespace HealthMonitor.Constants
{
    public class TestCaseConstants
    {
        public const string MSI = "Msi";
        public const string GACASSEMBLY = "GacAssembly";
        public const string ENVIRONMENT = "Environment";
        public const string SERVICE = "Service";
        public const string EVENTS = "Events";
        public const string PRESENCE = "Presence";
        public const string STRINGMATCH = "StringMatch";
        public const string TARGETS = "Targets";
        public const string ACCESS = "Access";
        public const string SPLFOLDER = "SplFolder";
        public const string FOLDER = "Folder";
        public const string FILE = "File";
        public const string EVENTVIEWER = "EventViewer";
        public const string PROXY = "Proxy";
        public const string PING = "Ping";
        public const string ENCRYPTION = "Encryption";
        public const string DES = "DES";
    }
}
