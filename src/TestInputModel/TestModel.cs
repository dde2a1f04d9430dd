/*
 * Runs health checks that each probe one part of a Windows machine: ping replies, machine
 * environment variables (optionally fanned out across running processes), event log entries,
 * assemblies in the global assembly cache, Windows Installer products, HTTP reachability through
 * an optional proxy, and service status. Each check is a BaseTestCase subclass whose Run turns one
 * typed input into one typed output. The base class filters inputs by type, gates runs on process
 * bitness and records an overall status or configuration error. Optional behaviour objects
 * attached to a case tune how Run works, and Run falls back to built-in defaults when none of the
 * wanted kind is attached. Each Run shown catches its own exceptions and returns them as an
 * ExceptionModel inside the output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HealthMonitor.Interfaces;
using HealthMonitor.TestInputModel;
using HealthMonitor.Exceptions;
using HealthMonitor.Enumerations;
using HealthMonitor.TestOutputModel;
using HealthMonitor.TestAttributes;
using System.Reflection;
using System.IO;
using System.Net.NetworkInformation;
using System.Net;
using System.ServiceProcess;
using System.Text;
using WindowsInstaller;
using System.Diagnostics;
using System.Security.Cryptography;
using HealthMonitor.TestCaseModel;
using HealthMonitor.TestBehaviourModel;
using HealthMonitor.EventLogs;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

namespace HealthMonitor.TestInputModel
{
    /// <summary>
    /// Input for the global assembly cache check; the key is a full assembly display name, which
    /// GacInstallationTestCase passes to Assembly.ReflectionOnlyLoad.
    /// </summary>
    [Type("GacAssembly")]
    public class GacInstallationTestInput: BasePresenceInput<string>
    {
        private AssemblyName assemblyName;

        public GacInstallationTestInput(string fullAssemblyName) : base(fullAssemblyName)
        {
            // Building an AssemblyName parses the display name, so a malformed name throws here,
            // when the input is constructed, rather than later during the run.
            assemblyName = new AssemblyName(fullAssemblyName);
        }

        public GacInstallationTestInput(string name, string fullAssemblyName) : base(name, fullAssemblyName)
        {
            assemblyName = new AssemblyName(fullAssemblyName);
        }
    }

    /// <summary>
    /// Input for the Windows Installer check; the key is a product code GUID, or the code handed to
    /// RelatedProducts when the attached MsiProductsBehaviour asks for related products.
    /// </summary>
    [Type("Msi")]
    public class MsiInstallationTestInput : BasePresenceInput<string>
    {
        public MsiInstallationTestInput(string productCode) : base(productCode)
        {
        }

        public MsiInstallationTestInput(string name, string productCode) : base(name, productCode)
        {
        }
    }

    /// <summary>
    /// Holds a name and a single key; the same Type tags ("GacAssembly", "Msi") label the matching
    /// input, test case and behaviour classes.
    /// </summary>
    [Type("Presence")]
    public class BasePresenceInput<T> : IPresenceInput<T>
    {
        /// <summary>
        /// Static fields of a generic class exist once per closed type, so the GAC and MSI inputs,
        /// both built on BasePresenceInput&lt;string&gt;, share one counter. Every construction,
        /// named or not, increments it.
        /// </summary>
        static int testPresenceInputCount;

        T keyProperty;

        /// <summary>
        /// The default name uses the counter before the increment in the other constructor, e.g. an
        /// unnamed GAC input followed by an unnamed MSI input become "TestCaseInput0" and
        /// "TestCaseInput1".
        /// </summary>
        public BasePresenceInput(T key) : this("TestCaseInput" + testPresenceInputCount, key)
        {
        }

        public BasePresenceInput(string name, T key)
        {
            this.Name = name;
            this.keyProperty = key;
            testPresenceInputCount++;
        }

        public T Key
        {
            get
            {
                return keyProperty;
            }

            set
            {
                keyProperty = value;
            }
        }

        public string Name
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Input for ProxyTestCase; an empty ProxyHost means a direct request, Port is used only
    /// together with ProxyHost, and Password may hold base64 cipher text when an
    /// EncryptionBehaviour is attached to the case.
    /// </summary>
    [Type("Proxy")]
    public class ProxyTestInput : IProxyInput
    {
        public ProxyTestInput(string name, string testHost, string proxy = null, int port = 80, string userName = null, string password = null, bool isHttps = false, bool isValidateCertificate = false)
        {
            Name = name;
            TestUri = testHost;
            ProxyHost = proxy;
            Port = port;
            UserName = userName;
            Password = password;
            IsHttps = isHttps;
            IsValidateCertificate = isValidateCertificate;
        }

        public string Name
        {
            get;
            set;
        }
        public string ProxyHost
        {
            get;
            set;
        }
        public int Port
        {
            get;
            set;
        }
        public string UserName
        {
            get;
            set;
        }
        public string Password
        {
            get;
            set;
        }
        public string TestUri
        {
            get;
            set;
        }
        public bool IsHttps
        {
            get;
            set;
        }
        public bool IsValidateCertificate
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Input for the service check; the key is the service name and the value is the expected
    /// status text, compared case-insensitively with the ServiceControllerStatus name.
    /// </summary>
    [Type("Service")]
    public class ServiceStatusTestInput : BaseMatcherInput<string, string>
    {
        public ServiceStatusTestInput(string key, string value) : base(key, value)
        {
        }

        public ServiceStatusTestInput(string name, string key, string value) : base(name, key, value)
        {
        }
    }
}

namespace HealthMonitor.TestCaseModel
{
    /// <summary>
    /// Sends one ICMP echo per input and passes when the reply status is Success.
    /// </summary>
    [Type("Ping")]
    public class PingTestCase: BaseTestCase<PingTestInput, PingTestOutput>
    {
        public PingTestCase(string name = null) : base(name)
        {
        }

        public override PingTestOutput Run(PingTestInput input)
        {
            bool status = false;
            IException error = null;
            object value = null;

            try
            {
                var ptb = GetTestBehaviour<PingTestBehaviour>();

                if (ptb == null)
                {
                    // Fallback when no PingTestBehaviour is attached: 120 ms timeout, TTL 128,
                    // fragmentation not allowed.
                    ptb = new PingTestBehaviour("defaultPing", 120, 128);
                }

                using (Ping pingSender = new Ping())
                {
                    PingOptions options = new PingOptions();

                    // Fragment defaults to false, which makes DontFragment true.
                    options.DontFragment = !ptb.Fragment;
                    options.Ttl = ptb.TTL;

                    // The timeout is in milliseconds; input.Data is sent as the echo payload.
                    PingReply reply = pingSender.Send(input.Host , ptb.TimeOut, input.Data, options);

                    // Timeouts and unreachable replies give status false with no error; exceptions
                    // such as an unresolvable host go to the catch below instead.
                    status = reply.Status == IPStatus.Success;

                    // The whole PingReply is kept as the output value, so round-trip time and
                    // address remain available to the output.
                    value = reply;
                }
            }
            catch (Exception ex)
            {
                error = new ExceptionModel(ex);
                status = false;
            }


            return new PingTestOutput(status, error, value);
        }
    }
  

    /// <summary>
    /// Shared machinery for every check: holds inputs, outputs and behaviours, runs Run over each
    /// input in Execute or for one input in Test, and records the overall status and any exception
    /// that escaped Run.
    /// </summary>
    public abstract class BaseTestCase<T, U>  : ITestCase  where T:ITestCaseInput where U:ITestCaseOutput
    {
        /// <summary>
        /// One counter per closed generic type, so default names restart at "TestCase0" for each
        /// check kind; the first ping case and the first service case are both "TestCase0".
        /// </summary>
        static int testCaseCount;

        List<ITestBehaviour> testBehaviours;
        /// <summary>
        /// Null until SetTestInputs is called with a non-null array; outputs stays null until
        /// Execute runs with at least one input.
        /// </summary>
        List<T> inputs;
        List<U> outputs;

        /// <summary>
        /// Null means not yet run, or the last input given to Test was rejected.
        /// </summary>
        protected bool? status;
        protected IException testConfigError;
        protected List<ITestCase> parentTestCases;
        protected List<ITestCase> childTestCases;

        public abstract U Run(T input);

        public BaseTestCase(string name = null)
        {
            testBehaviours = new List<ITestBehaviour>();
            parentTestCases = new List<ITestCase>();
            childTestCases = new List<ITestCase>();
            this.Name = name ?? "TestCase" + testCaseCount;
            testCaseCount++;
            // Any value other than "x64" or "x86" lets CanExecute pass.
            TargetPlatform = "any";
        }

        public IException TestConfigError
        {
            get
            {
                return testConfigError;
            }
        }

        public bool? Status
        {
            get
            {
                return status;
            }
        }

        public string TargetPlatform
        {
            get;
            set;
        }

        /// <summary>
        /// Appends rather than replaces; since GetTestBehaviour returns the first match, the
        /// earliest attached behaviour of a given type wins.
        /// </summary>
        public void SetTestBehaviour(params ITestBehaviour[] behaviours)
        {
            if (behaviours != null && behaviours.Length > 0)
            {
                testBehaviours.AddRange(behaviours);
            }
        }

        /// <summary>
        /// Replaces the stored list on each call; items that are not of type T are silently
        /// dropped, so Inputs can end up shorter than the array passed in. A null array keeps the
        /// previous list.
        /// </summary>
        public void SetTestInputs(params ITestCaseInput[] inputs)
        {
            try
            {
                if (inputs != null)
                {
                    this.inputs = new List<T>(inputs.Length);
                    foreach (var item in inputs)
                    {
                        if (item is T)
                        {
                            this.inputs.Add((T)item);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }            
        }

        public virtual bool CanTest(ITestCaseInput input)
        {
            // The is test already yields false for null, so a null input is rejected.
            return input is T && input != null;
        }

        /// <summary>
        /// Runs one input outside the stored list. A failed platform check returns null and leaves
        /// status untouched, while an input of the wrong type returns null and resets status to
        /// null.
        /// </summary>
        public ITestCaseOutput Test(ITestCaseInput input)
        {
            ITestCaseOutput output = null;

            if (!CanExecute())
            {
                return null;
            }

            if (CanTest(input))
            {
                try
                {
                    var inputItem = (T)input;

                    var result = Run(inputItem);
                    // Status is only filled while still null, so after the first successful Test
                    // later calls keep it; it is derived from whether Run reported an error, not
                    // from the output's own status.
                    if (status == null)
                    {
                        status = result.TestError == null;
                    }
                    
                    output = result;
                }
                catch (Exception ex)
                {
                    // An exception escaping Run becomes a configuration error and the returned
                    // output stays null.
                    testConfigError = new ExceptionModel(ex);
                    status = false;                    
                }
            }
            else
            {
                status = null;
                return null;
            }

            return output;
        }

        public List<ITestCase> ParentTestCase
        {
            get
            {
                return parentTestCases;
            }
        }

        public List<ITestCase> ChildTestCases
        {
            get
            {
                return childTestCases;
            }
        }

        public ITestCaseInput[] Inputs
        {
            get
            {
                if (inputs == null)
                {
                    return null;
                }

                // Builds a new array on each call, so changing the returned array does not touch
                // the stored inputs.
                return inputs.ConvertAll((p) =>
                {
                    return (ITestCaseInput)p;
                }).ToArray();
            }
        }

        public ITestCaseOutput[] Outputs
        {
            get
            {
                if (outputs == null)
                {
                    return null;
                }

                return outputs.ConvertAll((p) =>
                {
                    return (ITestCaseOutput)p;
                }).ToArray();
            }
        }

        /// <summary>
        /// Runs every stored input in order and fills outputs at the same index.
        /// </summary>
        public void Execute()
        {
            try
            {
                if (!CanExecute())
                {
                    return;
                }

                if (inputs != null && inputs.Count > 0)
                {
                    outputs = new List<U>(inputs.Count);

                    for (int count = 0; count < inputs.Count; count++)
                    {
                        // The placeholder keeps outputs index-aligned with inputs; an input that
                        // fails CanTest leaves its slot at default(U), null for class outputs.
                        outputs.Add(default(U));
                        if (CanTest(inputs[count]))
                        {
                            outputs[count] = Run(inputs[count]);

                        }
                    }
                }

                // Status becomes true only when every slot holds an output whose Status has a
                // value; any skipped input leaves a null slot and makes it false.
                status = outputs.TrueForAll((p) =>
                {
                    return p != null && p.Status.HasValue;
                });

            }
            catch (Exception ex)
            {
                testConfigError = new ExceptionModel(ex);
                status = false;
            }
        }

        /// <summary>
        /// Replaces the whole parent list with the given cases.
        /// </summary>
        public void SetDependentTestCase(params ITestCase[] parentTestCases)
        {
            this.parentTestCases.Clear();
            this.parentTestCases.AddRange(parentTestCases);
        }

        /// <summary>
        /// Resets per-run state; Name, TargetPlatform and the parent list are kept, so the case can
        /// be refilled and run again.
        /// </summary>
        public void Clear()
        {
            childTestCases?.Clear();
            inputs?.Clear();
            outputs?.Clear();
            testBehaviours?.Clear();

            if (status != null)
            {
                status = null;
            }

            if (testConfigError != null)
            {
                testConfigError = null;
            }
        }

        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Returns the first attached behaviour assignable to B, or default(B), which is null for
        /// the behaviour types requested in this file.
        /// </summary>
        protected B GetTestBehaviour<B>() where B : ITestBehaviour
        {
            try
            {
                var result = testBehaviours.FindAll((p) =>
                {
                    return p is B;
                });

                if (result.Count > 0)
                {
                    return (B)result[0];
                }
            }
            catch (Exception ex)
            {
            }

            return default(B);
        }

        /// <summary>
        /// IntPtr.Size is 8 in a 64-bit process and 4 in a 32-bit one, so a case marked "x64" does
        /// not run in a 32-bit process. The match is case-sensitive.
        /// </summary>
        protected bool CanExecute()
        {
            var result = true;

            switch (TargetPlatform)
            {
                case "x64":
                    result = IntPtr.Size == 8;
                    break;
                case "x86":
                    result = IntPtr.Size == 4;
                    break;
            }

            return result;
        }
    }

    /// <summary>
    /// Checks a machine-level environment variable against an expected value, or, when a targets
    /// behaviour names processes, builds and runs one child case per process name.
    /// </summary>
    [Type("Environment")]
    public class EnvironmentSettingsTestCase : BaseTestCase<EnvironmentSettingsTestInput, EnvironmentSettingsTestOutput>
    {
        public EnvironmentSettingsTestCase(string name = null) : base(name)
        {
        }

        public override EnvironmentSettingsTestOutput Run(EnvironmentSettingsTestInput input)
        {
            bool status = false;
            IException error = null;
            Object value = null;

            try
            {
                var matchValue = true;
                var checkExistence = true;

                string environmentRegKey = input.Key;
                // Invariant culture keeps numeric and date values formatted the same on every
                // machine before the comparison.
                string settingValue = Convert.ToString(input.Value, System.Globalization.CultureInfo.InvariantCulture);
                                                
                var mb = GetTestBehaviour<IMatchBehaviour>();
                var tb = GetTestBehaviour<ITargetsBehaviour>();

                // With targets present the parent does no comparison of its own; its status stays
                // false and its value null, and the results live in the child cases.
                if (tb != null && tb.Targets != null)
                {
                    foreach (var item in tb.Targets)
                    {
                        // Only the "Process" target type is handled; targets of any other type
                        // produce nothing.
                        if (tb.TargetType.Equals("Process"))
                        {
                            var processes = Process.GetProcessesByName(item);
                            if (processes != null && processes.Length > 0)
                            {
                                // One input per running process, named "target - pid", e.g.
                                // "worker - 4242", all carrying the parent's key and expected
                                // value.
                                EnvironmentSettingsTestInput[] inputs = new EnvironmentSettingsTestInput[processes.Length];
                                for (int count = 0; count < processes.Length; count++)
                                {
                                    var process = processes[count];

                                    var name = string.Format("{0} - {1}", item, process.Id);

                                    inputs[count] = new EnvironmentSettingsTestInput(name, input.Key, input.Value);
                                }

                                // The child is named "inputName (target)" and receives only the
                                // match behaviour, not the targets, so its own Run takes the
                                // machine-variable branch below.
                                var childTestCase = new EnvironmentSettingsTestCase(string.Format("{0} ({1})", input.Name, item));
                                childTestCase.SetTestInputs(inputs);
                                childTestCase.SetTestBehaviour(mb);

                                if (childTestCases == null)
                                {
                                    childTestCases = new List<ITestCase>();
                                }

                                childTestCases.Add(childTestCase);
                            }
                        }
                    }
                }
                else
                {
                    // Machine scope reads the system-wide variables rather than this process's
                    // environment; the call returns null when the variable is absent.
                    var actualSettingValue = Environment.GetEnvironmentVariable(environmentRegKey, EnvironmentVariableTarget.Machine);
                    if (mb != null)
                    {
                        matchValue = mb.MatchValue;
                        checkExistence = mb.CheckExistence;
                    }

                    // Outcomes: absent with checkExistence false passes; present with
                    // checkExistence false fails; present with checkExistence true compares
                    // values, inverted when matchValue is false. E.g. expected "1", actual "2",
                    // matchValue false: Equals gives false, inversion gives true.
                    if (actualSettingValue == null)
                    {
                        status = !checkExistence;
                    }
                    else
                    {
                        if (!checkExistence)
                        {
                            status = false;
                        }
                        else
                        {
                            // String.Equals here is an ordinal, case-sensitive comparison.
                            status = String.Equals(settingValue, actualSettingValue);
                            status = matchValue ? status : !status;
                        }
                    }

                    // For key "MODE" and expected "on" this gives "MODE=on;"; a failure appends ";
                    // Actual Value: [off]" or "[(not found)]".
                    value = $"{environmentRegKey}={(checkExistence ? settingValue : "(not found)")};";

                    if (!status)
                    {
                        value = $"{value}; Actual Value: [{ (actualSettingValue != null? actualSettingValue: "(not found)") }]";
                    }
                }

                // Children run after the parent's own loop; each Execute fills that child's
                // outputs and status, which do not feed back into the parent's status.
                if (childTestCases.Count > 0)
                {
                    childTestCases.ForEach((p) =>
                    {
                        p.Execute();
                    });
                }
            }
            catch (Exception ex)
            {
                status = false;
                error = new ExceptionModel(ex);
            }            
            
            return new EnvironmentSettingsTestOutput(input.Name, status, error, value);
        }
    }

    /// <summary>
    /// Same environment check, with the output renamed after this case and its id.
    /// </summary>
    [Type("Process")]
    public class ProcessEnvironmentTestCase: EnvironmentSettingsTestCase
    {
        string id;
        public string ID
        {
            get
            {
                return id;
            }

            private set
            {
                id = value;
            }
        }

        public ProcessEnvironmentTestCase(string name = null, string id = null) : base(name)
        {
            this.id = id;
        }

        public override EnvironmentSettingsTestOutput Run(EnvironmentSettingsTestInput input)
        {
            var result = base.Run(input);
            // Replaces the input-based name, e.g. Name "envcheck" and id "12" give "envcheck
            // (12)".
            result.Name = $"{ Name } ({ id })";
            return result;
        }
    }

    /// <summary>
    /// Reads entries from a named event log, filters them by source, id and type, and keeps either
    /// the newest N entries or all entries since a time.
    /// </summary>
    [Type("Events")]
    public class EventViewerTestCase : BaseTestCase<EventViewerTestInput, EventViewerTestOutput>
    {
        public EventViewerTestCase(string name = null) : base(name)
        {
        }

        public override EventViewerTestOutput Run(EventViewerTestInput input)
        {
            IList<IEventLogEntry> logValue = null;
            IException error = null;

            IEventViewerBehaviour ebv = null;

            try
            {
                logValue = new List<IEventLogEntry>();                

                // input.Key is the log name; input.Value is either a count or a UTC file time
                // depending on the filter type.
                var eventLog = new EventLog(input.Key);
                //First check if the user has provided any behaviour for the "Event Viewer" type.
                ebv = GetTestBehaviour<IEventViewerBehaviour>();

                //If no EventViewerBehaviour is provided then create a default instance with default values.
                if (ebv == null)
                {
                    // The default behaviour filters on source ".NET Runtime" and keeps a number of
                    // entries.
                    ebv = new EventViewerBehaviour("Default", ".NET Runtime", MemberType.Count);
                }

                var source = ebv.SourceFilter;
                var id = ebv.EventIDFilter;
                var eventStatus = ebv.StatusFilter;
                var filterType = ebv.FilterType;

                // An empty source, a null id or a null status filter each switch that filter off.
                bool isValidSource = !String.IsNullOrEmpty(source);
                bool isValidStatus = eventStatus != null;
                bool isCountFilter = filterType == MemberType.Count;
                bool isTimeFilter = filterType == MemberType.Time;

                int count = 0;

                // Entries come oldest first; the Count and Time filters stand for the latest ones.
                foreach (EventLogEntry entry in eventLog.Entries.Cast<EventLogEntry>().Reverse())
                {
                    if (isValidSource && entry.Source != source)
                    {
                        continue;
                    }

                    if (id != null && entry.InstanceId != id)
                    {
                        continue;
                    }

                    var item = (EventLogItem)entry;

                    // Entries whose type lies above the threshold in EventType order are skipped,
                    // so only the threshold and the types ordered before it pass.
                    if (isValidStatus && item.EventType > eventStatus)
                    {
                        continue;
                    }

                    if (isCountFilter)
                    {
                        // E.g. Value 3 adds the three newest matching entries and stops at the
                        // fourth match; Value 0 adds none.
                        if (input.Value > count)
                        {
                            logValue.Add(item);
                            count++;
                        }
                        else
                        {
                            break;
                        }
                    }
                    else if (isTimeFilter)
                    {
                        // Because entries arrive newest first, the first entry older than the
                        // threshold means all remaining ones are older too, so the loop stops. A
                        // filter type that is neither Count nor Time keeps every entry that passed
                        // the filters.
                        if (item.Time.ToFileTimeUtc() < input.Value)
                        {
                            break;
                        }
                        else
                        {
                            logValue.Add(item);
                        }
                    }
                }

                eventLog.Dispose();
            }
            catch (Exception ex)
            {
                // A null list, as opposed to an empty one, marks a failed read.
                logValue = null;
                error = new ExceptionModel(ex);
            }

            return new EventViewerTestOutput(input.Name, logValue, error, input.Key);
        }
    }

    /// <summary>
    /// Passes when an assembly's presence in the global assembly cache matches the expected
    /// presence.
    /// </summary>
    [Type("GacAssembly")]
    public class GacInstallationTestCase : BaseTestCase<GacInstallationTestInput, GacInstallationTestOutput>
    {
        public GacInstallationTestCase(string name = null) : base(name)
        {
        }

        public override GacInstallationTestOutput Run(GacInstallationTestInput input)
        {
            string value = string.Empty;

            bool checkExistence = true;
            bool testStatus = false;

            IException error = null;

            try
            {
                value = input.Key;

                var ptb = GetTestBehaviour<BasePresenceBehaviour>();

                // Without a presence behaviour the assembly is expected to be present.
                checkExistence = ptb != null? ptb.CheckExistence: true;

                // The key is a full assembly name, looked up in the global assembly cache.
                bool inCache;
                try
                {
                    // The assembly is resolved by its display name; a copy loaded from outside the
                    // cache reports false here and counts as absent.
                    inCache = Assembly.ReflectionOnlyLoad(value).GlobalAssemblyCache;
                }
                catch (FileNotFoundException)
                {
                    // Only a missing assembly counts as absent; other load failures, such as a bad
                    // image, reach the outer catch and are reported as errors.
                    inCache = false;
                }

                // E.g. checkExistence false and the assembly absent: inCache false, so status is
                // !false, a pass.
                if (inCache)
                {
                    testStatus = checkExistence;
                }
                else
                {
                    testStatus = !checkExistence;
                }
            }
            catch (Exception ex)
            {
                testStatus = false;
                error = new ExceptionModel(ex);
            }

            return new GacInstallationTestOutput(input.Name, value, testStatus, error, input.Key);            
        }
    }

    /// <summary>
    /// Queries Windows Installer through its COM automation object for one product code, or for the
    /// related products of a code.
    /// </summary>
    [Type("Msi")]
    public class MsiInstallationTestCase : BaseTestCase<MsiInstallationTestInput, MsiInstallationTestOutput>
    {
        public MsiInstallationTestCase(string name = null) : base(name)
        {
        }

        public override MsiInstallationTestOutput Run(MsiInstallationTestInput input)
        {
            bool status = false;
            bool checkExistence = true;

            IException error = null;
            string version = null;
            
            try
            {
                var mpb = GetTestBehaviour<MsiProductsBehaviour>();

                checkExistence = mpb != null? mpb.CheckExistence: true;
                var checkProducts = mpb != null ? mpb.CheckRelatedProducts : false;
                // The installer is created from its ProgID; the as cast yields null if the created
                // object is not an Installer.
                var installer = Activator.CreateInstance(System.Type.GetTypeFromProgID("WindowsInstaller.Installer")) as Installer;

                if (checkProducts)
                {
                    // RelatedProducts lists the product codes tied to the key; the check passes
                    // when at least one is found, regardless of checkExistence.
                    var relatedProducts = installer.RelatedProducts[input.Key];
                    status = relatedProducts.Count > 0;

                    try
                    {
                        for (int index = 0; index < relatedProducts.Count; index++)
                        {
                            // Versions are joined with a trailing space, e.g. "1.0 2.1 "; a
                            // failure while reading them keeps what was collected and does not
                            // change status.
                            version += Convert.ToString(installer.ProductInfo[relatedProducts[index], "VersionString"]);
                            version += " ";
                        }
                    }
                    catch(Exception ex)
                    {
                    }
                }
                else
                {
                    //We assume that the user has provided the productCode.
                    var productCode = new Guid(input.Key);

                    // The Guid constructor accepts the code with or without braces, and "B"
                    // formats it with braces; an invalid code throws FormatException and becomes
                    // the output error. Product states above 3 count as present.
                    if ((int)installer.ProductState[productCode.ToString("B")] > 3)
                    {
                        status = checkExistence;
                        // The version is read only for a product counted as present.
                        version = Convert.ToString(installer.ProductInfo[productCode.ToString("B"), "VersionString"]);
                    }
                    else
                    {
                        status = !checkExistence;
                    }
                }
            }
            catch (Exception ex)
            {
                status = false;
                error = new ExceptionModel(ex);
            }

            return new MsiInstallationTestOutput(input.Name, status, error, input.Key) {Version = version };
        }
    }

    /// <summary>
    /// Passes when an HTTP request to TestUri, optionally sent through a proxy with credentials,
    /// returns a response.
    /// </summary>
    [Type("Proxy")]
    public class ProxyTestCase : BaseTestCase<ProxyTestInput, ProxyTestOutput>
    {
        public ProxyTestCase(string name = null) : base(name)
        {

        }

        public override ProxyTestOutput Run(ProxyTestInput input)
        {
            bool status = false;
            IException error = null;
            object value = null;

            try
            {
                var ptb = GetTestBehaviour<ProxyTestBehaviour>();

                if (ptb == null)
                {
                    // Fallback when no proxy behaviour is attached: GET with a 5000 ms timeout.
                    ptb = new ProxyTestBehaviour("default", "GET", 5000);
                }


                var encryptionBehaviour = GetTestBehaviour<EncryptionBehaviour>();

                var password = input.Password;

                // The password is decrypted only when an encryption behaviour is attached and a
                // password was given.
                if (encryptionBehaviour != null && !string.IsNullOrEmpty(password))
                {
                    try
                    {
                        // The stored password is base64 cipher text, read back through the
                        // behaviour's transform; StreamReader decodes the result as UTF-8 by
                        // default.
                        using (var memoryStream = new MemoryStream(Convert.FromBase64String(password)))
                        {
                            using (var cryptoStream = new CryptoStream(memoryStream, encryptionBehaviour.GetTransform(), CryptoStreamMode.Read))
                            {
                                using (var streamReader = new StreamReader(cryptoStream))
                                {
                                    password = streamReader.ReadToEnd();
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure, such as bad base64, a null transform or a padding error,
                        // falls back to using the password as given.
                        password = input.Password;
                    }
                }

                if (input.IsHttps)
                {
                    // The flag is static, so it is shared by every ProxyTestCase, and the callback
                    // reads whatever the latest HTTPS run stored.
                    isValidateCertificate = input.IsValidateCertificate;
                    // Both settings are process-wide and apply to every HttpWebRequest the process
                    // makes while they are in place.
                    ServicePointManager.ServerCertificateValidationCallback += new RemoteCertificateValidationCallback(ValidateCertificate);
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                }


                // Create returns a non-HTTP request type for other schemes, leaving request null
                // and status false with no error; a malformed URI throws and is reported.
                var request = WebRequest.Create(input.TestUri) as HttpWebRequest;

                if (request != null)
                {
                    if (!String.IsNullOrEmpty(input.ProxyHost))
                    {
                        var proxy = new WebProxy(input.ProxyHost, input.Port);
                        if (!String.IsNullOrEmpty(input.UserName))
                        {
                            // Credentials are attached only when a user name is given.
                            proxy.Credentials = new NetworkCredential(input.UserName, password);
                        }

                        request.Proxy = proxy;
                    }

                    request.Timeout = ptb.TimeOut;
                    request.Method = ptb.Method;

                    // Any response counts as success; HttpWebRequest throws WebException on error
                    // status codes, timeouts and name-resolution failures, which lands in the
                    // catch.
                    using (var response = request.GetResponse())
                    {
                        status = true;
                    }
                }


                if (input.IsHttps)
                {
                    // Removing with a new delegate works because delegates compare equal when they
                    // point to the same method and target.
                    ServicePointManager.ServerCertificateValidationCallback -= new RemoteCertificateValidationCallback(ValidateCertificate);
                }
            }
            catch (Exception ex)
            {
                error = new ExceptionModel(ex);
                status = false;
            }

            // The value is always null for this check; only status and error carry the result.
            return new ProxyTestOutput(status, error, value);
        }

        static bool isValidateCertificate;
        private static bool ValidateCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            // Accepts any certificate when validation is off; otherwise only when there are no SSL
            // policy errors.
            return !isValidateCertificate || (sslPolicyErrors == SslPolicyErrors.None);
        }
    }

    /// <summary>
    /// Compares a Windows service's current status with an expected status name.
    /// </summary>
    [Type("Service")]
    public class ServiceStatusTestCase : BaseTestCase<ServiceStatusTestInput, ServiceStatusTestOutput>
    {
        public ServiceStatusTestCase(string name = null) : base(name)
        {

        }

        public override ServiceStatusTestOutput Run(ServiceStatusTestInput input)
        {
            bool status = false;
            bool checkExistence = true;
            bool matchValue = true;

            IException error = null;
            ServiceControllerStatus serviceStatus = 0;
            object data = null;

            // Read outside the try, but GetTestBehaviour catches its own exceptions.
            IMatchBehaviour mb = GetTestBehaviour<IMatchBehaviour>();

            if (mb != null)
            {
                checkExistence = mb.CheckExistence;
                matchValue = mb.MatchValue;
            }
            

            try
            {
                data = $"{input.Key}";

                if (!checkExistence)
                {
                    data = $"{ data } (not found)";
                }
                else
                {
                    // E.g. key "svc" and value "Running" give "svc=Running", or "svc!=Running"
                    // when matchValue is false.
                    data = $"{ data }{ (matchValue ? "=": "!=") }{ input.Value }";
                }


                using (ServiceController sc = new ServiceController(input.Key))
                {
                    // Reading Status for a service that does not exist throws
                    // InvalidOperationException, which the catch below handles.
                    serviceStatus = sc.Status;
                }
                
                // Compares the enum name, so "running" matches Running.
                status = string.Equals(serviceStatus.ToString(), input.Value, StringComparison.OrdinalIgnoreCase);

                status = matchValue ? status: !status;

                if (!status)
                {
                    // A failure reads e.g. "svc=Running; Current status Stopped".
                    data = $"{data}; Current status { serviceStatus }";
                }
                else
                {
                    data = $"{input.Key} is { serviceStatus }";
                }
            }
            catch (Exception ex)
            {
                error = new ExceptionModel(ex);
                // A missing service passes only when checkExistence is false; serviceStatus then
                // stays 0 in the output.
                status = !checkExistence;
            }

            return new ServiceStatusTestOutput(input.Name, status, serviceStatus, error, data);
        }
    }
}

namespace HealthMonitor.TestBehaviourModel
{
    /// <summary>
    /// Builds a DES encryptor or decryptor from the behaviour's key text.
    /// </summary>
    [Type("DES")]
    public class DESBehaviour : EncryptionBehaviour
    {
        public DESBehaviour(string behaviourName, Encoding encoder,  string encryptionKey, bool isEncryption = true) : base(behaviourName, encoder, encryptionKey, isEncryption)
        {
        }

        public override ICryptoTransform GetTransform()
        {
            ICryptoTransform value = null;

            try
            {
                var algorithm = new DESCryptoServiceProvider();

                var key = Encoder.GetBytes(EncryptionKey);

                if (isEncryption)
                {
                    // The encoded key bytes serve as both key and IV; DES needs exactly 8 bytes,
                    // so a key text that encodes to another length throws and the catch returns
                    // null.
                    value = algorithm.CreateEncryptor(key, key);
                }
                else
                {
                    value = algorithm.CreateDecryptor(key, key);
                }

            }
            catch (Exception ex)
            {
                // A null transform makes CryptoStream throw in ProxyTestCase, which then uses the
                // password unchanged.
                value = null;
            }

            return value;
        }
    }


    /// <summary>
    /// Holds the text encoding, the key text and the direction; subclasses turn these into an
    /// ICryptoTransform.
    /// </summary>
    [Type("Encryption")]
    public abstract class EncryptionBehaviour: BaseTestCaseBehaviour
    {
        protected Encoding encoder;
        protected string encryptionKey;
        protected bool isEncryption;

        public abstract ICryptoTransform GetTransform();

        public EncryptionBehaviour(string behaviourName, Encoding encoder, string encryptionKey, bool isEncryption = true) : base(behaviourName)
        {
            this.encryptionKey = encryptionKey;
            this.encoder = encoder;
            this.isEncryption = isEncryption;
        }

        public Encoding Encoder
        {
            get
            {
                return encoder;
            }
        }

        public string EncryptionKey
        {
            get
            {
                return encryptionKey;
            }
        }

        public bool IsEncryption
        {
            get
            {
                return isEncryption;
            }
        }
    }


    /// <summary>
    /// Presence behaviour for the MSI check; CheckRelatedProducts switches MsiInstallationTestCase
    /// from a product-state lookup to a related-products lookup.
    /// </summary>
    [Type("Msi")]
    public class MsiProductsBehaviour: BasePresenceBehaviour
    {
        bool checkRelatedProducts;

        public bool CheckRelatedProducts
        {
            get
            {
                return checkRelatedProducts;
            }

            set
            {
                checkRelatedProducts = value;
            }
        }

        public MsiProductsBehaviour(string behaviourName, bool checkExistence = true, bool checkRelatedProducts = false) : base(behaviourName, checkExistence)
        {
            this.checkRelatedProducts = checkRelatedProducts;
        }
    }

    /// <summary>
    /// Ping settings: timeout in milliseconds, time-to-live, and whether fragmentation is allowed.
    /// </summary>
    [Type("Ping")]
    public class PingTestBehaviour: BaseTestCaseBehaviour
    {
        public PingTestBehaviour(string behaviourName, int timeout = 120, int ttl = 128, bool fragment = false): base(behaviourName)
        {
            TimeOut = timeout;
            TTL = ttl;
            Fragment = fragment;
        }

        public int TimeOut
        {
            get;
            private set;
        }

        public int TTL
        {
            get;
            private set;
        }

        public bool Fragment
        {
            get;
            private set;
        }
    }

    /// <summary>
    /// HTTP method and timeout in milliseconds used by ProxyTestCase.
    /// </summary>
    [Type("Proxy")]
    public class ProxyTestBehaviour : BaseTestCaseBehaviour
    {
        string method;

        public string Method
        {
            get
            {
                return method;
            }

            private set
            {
                method = value;
            }
        }

        public int TimeOut
        {
            get;
            private set;
        }
        

        public ProxyTestBehaviour(string behaviourName, string method ="GET", int timeOut = 5000): base(behaviourName)
        {
            Method = method;
            TimeOut = timeOut;
        }
    }
}
