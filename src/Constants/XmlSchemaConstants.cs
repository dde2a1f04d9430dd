/*
 * String names for the XML test-case schema: attribute, element and node names, plus a few values.
 * Comparisons with document text use the string values, not the constant names, so renaming a
 * constant is harmless but changing a value changes what is matched.
 */
using System;

namespace HealthMonitor.Constants
{
    public class XmlSchemaConstants
    {
        public const string TYPEATTRIBUTE = "Type";

        public const string NAMEATTRIBUTE = "Name";

        public const string TARGETPLATFORMATTRIBUTE = "TargetPlatform";

        public const string INPUTATTRIBUTE = "InputName";

        public const string PASSATTRIBUTE = "Pass";

        public const string FAILATTRIBUTE = "Fail";

        public const string EXECUTEDATTRIBUTE = "Executed";

        public const string NOTEXECUTEDATTRIBUTE = "NotExecuted";

        public const string FAILEDEXECUTIONATTRIBUTE = "FailedExecution";
        
        public const string STATUSATTRIBUTE = "Status";

        /// <summary>
        /// The value is much shorter than the constant's name, so any matching must use this short
        /// value.
        /// </summary>
        public const string NOTRUNATTRIBUTE = "NA";

        public const string RESULTELEMENT = "Result";

        public const string ERRORELEMENT = "Error";

        public const string TESTCASEGROUP = "TestCases";

        public const string CHILDTESTCASEGROUP = "ChildTestCases";

        public const string TESTCASENODE = "TestCase";

        public const string TESTINPUTNODE = "TestCaseInput";

        public const string TESTOUTPUTNODE = "TestCaseOutput";

        public const string TESTBEHAVIOURREF = "TestCaseBehaviours";

        public const string BEHAVIOURGROUP = "Behaviours";

        public const string BEHAVIOURNODE = "Behaviour";

        public const string BEHAVIOURREFNODE = "BehaviourRef";

        /// <summary>
        /// The platform values are lowercase, unlike the attribute and element names above.
        /// Comparisons that are case-sensitive must use the exact case.
        /// </summary>
        public const string X64 = "x64";

        public const string X86 = "x86";

        public const string ANYCPU = "any";

        /// <summary>
        /// Key, value and parameter names are also lowercase.
        /// </summary>
        public const string KEY = "key";

        public const string VALUE = "value";

        public const string PARAMETER = "parameter";

        public const string DATA = "Data";
    }
}
