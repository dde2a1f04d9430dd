/*
 * Converts between test cases and XML. Read loads a file whose root TestCases element holds
 * Behaviour definitions and TestCase elements, builds each object through a type-name creator
 * delegate, and then attaches to each case the behaviours it references, its inputs and a target
 * platform. Write turns a list of test cases into a TestCases element with nested TestCase and
 * TestCaseOutput elements and pass, fail and not-run counts. All nodes and attributes come from
 * one static XmlDocument that each constructor call replaces, so CreateAttribute and
 * CreateTestOutput return null until an XmlParser has been constructed.
 */
namespace HealthMonitor.Util
{
    using HealthMonitor.Containers;
    using HealthMonitor.Interfaces;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Xml;

    public class XmlParser
    {
        /// <summary>
        /// Shared by all instances and by the static helpers. A new XmlParser replaces it, and
        /// XmlDocument refuses to append a node created by a different document, so nodes built
        /// before that call can't be combined with nodes built after it.
        /// </summary>
        private static XmlDocument outputXmlDoc;
        private List<ITestCase> testCases;

        public XmlParser()
        {
            this.testCases = new List<ITestCase>();
            outputXmlDoc = new XmlDocument();
        }

        /// <summary>
        /// Returns the serialized TestCases element, or null when the list is null or empty.
        /// </summary>
        public string Write(List<ITestCase> testCases)
        {
            XmlNode node = this.Write<ITestCase>(testCases, "TestCases");
            if (node == null)
            {
                return null;
            }
            return node.OuterXml;
        }

        /// <summary>
        /// Recursive. A case that has a status gets either a nested ChildTestCases group, built by
        /// calling this method again, or one TestCaseOutput per input and output pair. Each case
        /// gets Pass, Fail and NA counts, and each group gets Executed (Status true),
        /// FailedExecution (Status false) and NotExecuted (Status null) counts.
        /// </summary>
        private XmlNode Write<T>(List<T> values, string parentNode = "TestCases") where T: ITestCase
        {
            if ((values == null) || (outputXmlDoc == null))
            {
                return null;
            }
            // An empty list gives null rather than an empty element, so a case with no children
            // falls through to writing its own outputs.
            if (values.Count < 1)
            {
                return null;
            }
            XmlNode groupNode = outputXmlDoc.CreateElement(parentNode);
            // Group counts go by each case's own Status, whatever its outputs show.
            int executed = 0;
            int failedExecution = 0;
            int notExecuted = 0;
            for (int i = 0; i < values.Count; i++)
            {
                XmlElement node = outputXmlDoc.CreateElement("TestCase");
                ITestCase test = values[i];
                XmlAttribute nameAttribute = CreateAttribute("Name", test.Name);
                if (nameAttribute != null)
                {
                    node.Attributes.Append(nameAttribute);
                }
                // A case without a status is marked NA and gets no children, no outputs and no
                // counts.
                if (!test.Status.HasValue)
                {
                    XmlAttribute statusAttribute = CreateAttribute("Status", "NA");
                    if (statusAttribute != null)
                    {
                        node.Attributes.Append(statusAttribute);
                    }
                    notExecuted++;
                }
                else
                {
                    if (!test.Status.Value)
                    {
                        failedExecution++;
                    }
                    else
                    {
                        executed++;
                    }
                    // Counts for this case only: they are summed from its children when it has
                    // any, and otherwise taken from its own outputs.
                    int pass = 0;
                    int fail = 0;
                    int notRun = 0;
                    // A null or empty ChildTestCases list returns null here, and the case's own
                    // inputs and outputs are written instead.
                    XmlNode childGroupNode = this.Write<ITestCase>(test.ChildTestCases, "ChildTestCases");
                    if (childGroupNode != null)
                    {
                        node.AppendChild(childGroupNode);
                        // Child counts are read back from the Pass, Fail and NA attributes that
                        // the recursive call just wrote, so totals add up through every level.
                        // Example: two children with Pass 2 and Pass 1 give this case Pass 3. A
                        // child without a status has no such attributes, and ReadAttribute then
                        // gives "", which fails to parse and adds nothing.
                        XmlNodeList childTestNodes = childGroupNode.SelectNodes("TestCase");
                        for (int m = 0; m < childTestNodes.Count; m++)
                        {
                            int childPass = 0;
                            int childFail = 0;
                            int childNotRun = 0;
                            string passText = ReadAttribute(childTestNodes[m], "Pass");
                            if ((passText != null) && int.TryParse(passText, out childPass))
                            {
                                pass += childPass;
                            }
                            string failText = ReadAttribute(childTestNodes[m], "Fail");
                            if ((failText != null) && int.TryParse(failText, out childFail))
                            {
                                fail += childFail;
                            }
                            string notRunText = ReadAttribute(childTestNodes[m], "NA");
                            if ((notRunText != null) && int.TryParse(notRunText, out childNotRun))
                            {
                                notRun += childNotRun;
                            }
                        }
                    }
                    else
                    {
                        ITestCaseInput[] inputs = test.Inputs;
                        ITestCaseOutput[] outputs = test.Outputs;
                        // Inputs and outputs pair by index. If either array is null or the lengths
                        // differ, no outputs are written and all three counts stay 0.
                        if ((inputs != null) && (outputs != null) && (inputs.Length == outputs.Length))
                        {
                            for (int index = 0; index < outputs.Length; index++)
                            {
                                ITestCaseInput testInput = inputs[index];
                                ITestCaseOutput testOutput = outputs[index];
                                XmlElement outputElement = CreateTestOutput(testInput, testOutput);
                                // An output element that could not be built is neither written nor
                                // counted.
                                if (outputElement != null)
                                {
                                    // A missing input or output, or an output with no status,
                                    // counts as not run.
                                    if ((testOutput == null) || (testInput == null) || !testOutput.Status.HasValue)
                                    {
                                        notRun++;
                                    }
                                    else if (testOutput.Status.Value)
                                    {
                                        pass++;
                                    }
                                    else
                                    {
                                        fail++;
                                    }
                                    node.AppendChild(outputElement);
                                }
                            }
                        }
                    }
                    // Counts of 0 still become attributes, since CreateAttribute drops only null
                    // or empty values.
                    XmlAttribute passAttribute = CreateAttribute("Pass", pass.ToString());
                    XmlAttribute failAttribute = CreateAttribute("Fail", fail.ToString());
                    XmlAttribute notRunAttribute = CreateAttribute("NA", notRun.ToString());
                    if (passAttribute != null)
                    {
                        node.Attributes.Append(passAttribute);
                    }
                    if (failAttribute != null)
                    {
                        node.Attributes.Append(failAttribute);
                    }
                    if (notRunAttribute != null)
                    {
                        node.Attributes.Append(notRunAttribute);
                    }
                }
                // Every case is appended, with or without a status, so the group lists all cases
                // in input order.
                groupNode.AppendChild(node);
            }
            XmlAttribute executedAttribute = CreateAttribute("Executed", executed.ToString());
            XmlAttribute failedExecutionAttribute = CreateAttribute("FailedExecution", failedExecution.ToString());
            XmlAttribute notExecutedAttribute = CreateAttribute("NotExecuted", notExecuted.ToString());
            if (executedAttribute != null)
            {
                groupNode.Attributes.Append(executedAttribute);
            }
            if (failedExecutionAttribute != null)
            {
                groupNode.Attributes.Append(failedExecutionAttribute);
            }
            if (notExecutedAttribute != null)
            {
                groupNode.Attributes.Append(notExecutedAttribute);
            }
            return groupNode;
        }

        /// <summary>
        /// Builds one TestCaseOutput element. When both the input and the output are present, the
        /// element gets Type from the output class's TypeAttribute, Name, a Data child, a Result
        /// child, Status ("True", "False" or "NA") and an Error child holding the message. Any
        /// exception while building gives null, which Write treats as no output.
        /// </summary>
        private static XmlElement CreateTestOutput(ITestCaseInput testInput, ITestCaseOutput testOutput)
        {
            try
            {
                XmlElement node = outputXmlDoc.CreateElement("TestCaseOutput");
                // A missing input or output gives an element carrying only Status NA.
                if ((testOutput == null) || (testInput == null))
                {
                    XmlAttribute newAttr = CreateAttribute("Status", "NA");
                    if (newAttr != null)
                    {
                        node.Attributes.Append(newAttr);
                    }
                }
                else
                {
                    outputXmlDoc.CreateElement("TestCaseInput");
                    // TypeAttribute is declared with Inherited=false, so even with inherit set to
                    // true, a subclass without its own Type attribute writes no Type.
                    object[] customAttributes = testOutput.GetType().GetCustomAttributes(typeof(HealthMonitor.TestAttributes.TypeAttribute), true);
                    foreach (object customAttribute in customAttributes)
                    {
                        HealthMonitor.TestAttributes.TypeAttribute type = customAttribute as HealthMonitor.TestAttributes.TypeAttribute;
                        if (type == null)
                        {
                            continue;
                        }
                        XmlAttribute typeAttribute = CreateAttribute("Type", type.PositionalString);
                        if (typeAttribute != null)
                        {
                            node.Attributes.Append(typeAttribute);
                        }
                        break;
                    }
                    XmlAttribute nameAttribute = CreateAttribute("Name", testOutput.Name);
                    if (nameAttribute != null)
                    {
                        node.Attributes.Append(nameAttribute);
                    }
                    // Data is written only when the output has a name; GetData's text goes in even
                    // when it is empty.
                    if (!string.IsNullOrEmpty(testOutput.Name))
                    {
                        XmlElement dataElement = outputXmlDoc.CreateElement("Data");
                        XmlText dataText = outputXmlDoc.CreateTextNode(testOutput.GetData());
                        dataElement.AppendChild(dataText);
                        node.AppendChild(dataElement);
                    }
                    string status = "";
                    // Result is written only for outputs that have a status and only when its text
                    // is not empty; EventViewerTestOutput's GetResult, for example, gives a list
                    // of entries each led by a newline.
                    if (testOutput.Status.HasValue)
                    {
                        string result = testOutput.GetResult();
                        if (!string.IsNullOrEmpty(result))
                        {
                            XmlElement resultElement = outputXmlDoc.CreateElement("Result");
                            XmlText resultText = outputXmlDoc.CreateTextNode(result);
                            resultElement.AppendChild(resultText);
                            node.AppendChild(resultElement);
                        }
                        // For a bool? with a value, ToString gives "True" or "False".
                        status = testOutput.Status.ToString();
                    }
                    else
                    {
                        status = "NA";
                    }
                    XmlAttribute statusAttribute = CreateAttribute("Status", status);
                    if (statusAttribute != null)
                    {
                        node.Attributes.Append(statusAttribute);
                    }
                    if (testOutput.TestError != null)
                    {
                        XmlElement errorElement = outputXmlDoc.CreateElement("Error");
                        XmlText errorText = outputXmlDoc.CreateTextNode(testOutput.TestError.Message);
                        errorElement.AppendChild(errorText);
                        node.AppendChild(errorElement);
                    }
                }
                return node;
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Returns null when there is no document or when the name or value is null or empty, so
        /// every caller checks for null before appending and an empty value never produces an
        /// attribute.
        /// </summary>
        public static XmlAttribute CreateAttribute(string name, string value)
        {
            if (((outputXmlDoc == null) || string.IsNullOrEmpty(name)) || string.IsNullOrEmpty(value))
            {
                return null;
            }
            XmlAttribute attribute = outputXmlDoc.CreateAttribute(name);
            attribute.Value = value;
            return attribute;
        }

        /// <summary>
        /// Builds one object per node matched by xPath. The arguments are the node's Name attribute
        /// first, when T is a named model, then the value of each parameter child, or the node's
        /// own text if it has no parameter children. The creator gets the node's Type attribute and
        /// the converted arguments, and null results are dropped.
        /// </summary>
        public static List<T> Read<T>(XmlNode node, string xPath, CreatorDelegate<T> instanceCreator) where T: class
        {
            List<T> instances = new List<T>();
            XmlNodeList nodes = node.SelectNodes(xPath);
            for (int i = 0; i < nodes.Count; i++)
            {
                XmlNode itemNode = nodes[i];
                XmlNodeList parameterNodes = itemNode.SelectNodes("parameter");
                string type = ReadAttribute(itemNode, "Type");
                // Decided by the declared T, not by the concrete class the creator will build.
                bool isNamedModel = typeof(INamedModel).IsAssignableFrom(typeof(T));
                string name = ReadAttribute(itemNode, "Name");
                List<object> parameters = new List<object>(parameterNodes.Count);
                if (isNamedModel)
                {
                    // A missing Name attribute passes "" as the name.
                    parameters.Add(name);
                }
                if (parameterNodes.Count > 0)
                {
                    for (int j = 0; j < parameterNodes.Count; j++)
                    {
                        parameters.Add(ReadValue(parameterNodes[j]));
                    }
                }
                else
                {
                    // Without parameter children, the node's value attribute or its single text
                    // child becomes the one argument; empty or missing text adds no argument.
                    string text = ReadValue(itemNode);
                    if (!string.IsNullOrEmpty(text))
                    {
                        parameters.Add(text);
                    }
                }
                // Each argument is tried as bool, then int, then double in invariant culture, and
                // kept as a string if none fits. Example: "true" becomes a bool, "42" an int,
                // "3.5" a double and "abc" stays a string. The name sits in the same list, so a
                // Name of "123" is passed as the int 123.
                for (int k = 0; k < parameters.Count; k++)
                {
                    string s = Convert.ToString(parameters[k]);
                    bool boolValue = false;
                    if (bool.TryParse(s, out boolValue))
                    {
                        parameters[k] = boolValue;
                    }
                    else
                    {
                        int intValue = 0;
                        if (int.TryParse(s, out intValue))
                        {
                            parameters[k] = intValue;
                        }
                        else
                        {
                            double doubleValue = 0.0;
                            if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out doubleValue))
                            {
                                parameters[k] = doubleValue;
                            }
                        }
                    }
                }
                // A missing Type attribute reaches the creator as "". A null result is skipped, so
                // the returned list can be shorter than the node list.
                T instance = instanceCreator(type, parameters.ToArray());
                if (instance != null)
                {
                    instances.Add(instance);
                }
            }
            return instances;
        }

        /// <summary>
        /// Returns null when the file does not exist or when some TestCase node produced no object.
        /// Order matters: behaviours are read first so that each case can link to them by name, and
        /// cases are then paired with their nodes by position.
        /// </summary>
        public List<ITestCase> Read(string filePath)
        {
            if (!File.Exists(filePath))
            {
                return null;
            }
            XmlDocument document = new XmlDocument();
            document.Load(filePath);
            XmlNode node = document.SelectSingleNode("TestCases");
            // Behaviour definitions sit under TestCases/TestCaseBehaviours/Behaviour.
            List<ITestBehaviour> testBehaviours = Read<ITestBehaviour>(node.SelectSingleNode("TestCaseBehaviours"), "Behaviour", BaseContainer<ITestBehaviour>.CreateReflectionInstance);
            if (testBehaviours == null)
            {
                return null;
            }
            XmlNodeList testCaseNodes = node.SelectNodes("TestCase");
            List<ITestCase> testCases = Read<ITestCase>(node, "TestCase", BaseContainer<ITestCase>.CreateReflectionInstance);
            // Cases pair with their nodes by index below, so one dropped case would misalign every
            // later one; a count mismatch returns null instead.
            if (testCaseNodes.Count != testCases.Count)
            {
                return null;
            }
            for (int i = 0; i < testCases.Count; i++)
            {
                XmlNode testCaseNode = testCaseNodes[i];
                ITestCase testCase = testCases[i];
                // The Name attributes of each case's Behaviours/BehaviourRef elements select
                // behaviours by Name. Unknown names are ignored, and two definitions sharing a
                // referenced name are both attached.
                XmlNodeList behaviourRefs = testCaseNode.SelectSingleNode("Behaviours").SelectNodes("BehaviourRef");
                List<string> behaviours = new List<string>();
                foreach (XmlNode behaviourRef in behaviourRefs)
                {
                    string item = ReadAttribute(behaviourRef, "Name");
                    behaviours.Add(item);
                }
                List<ITestBehaviour> referencedBehaviours = testBehaviours.FindAll(p => behaviours.Contains(p.Name));
                testCase.SetTestBehaviour(referencedBehaviours.ToArray());
                // Inputs come from the case's own TestCaseInput children, built the same way as
                // cases.
                List<ITestCaseInput> inputs = Read<ITestCaseInput>(testCaseNode, "TestCaseInput", BaseContainer<ITestCaseInput>.CreateReflectionInstance);
                testCase.SetTestInputs(inputs.ToArray());
                // TargetPlatform falls back to "any" when the attribute is missing or empty.
                string targetPlatform = ReadAttribute(testCaseNode, "TargetPlatform");
                if (!string.IsNullOrEmpty(targetPlatform))
                {
                    testCase.TargetPlatform = targetPlatform;
                    continue;
                }
                testCase.TargetPlatform = "any";
            }
            return testCases;
        }

        public List<ITestCase> ReadOutput(string filePath)
        {
            return null;
        }

        /// <summary>
        /// Returns null only for a null node or an empty attribute name. A missing or empty
        /// attribute gives "", so a caller's null check passes and parsing decides instead.
        /// </summary>
        public static string ReadAttribute(XmlNode node, string attribute)
        {
            if ((node == null) || string.IsNullOrEmpty(attribute))
            {
                return null;
            }
            // Attributes is null for nodes such as text nodes, which the null-conditional access
            // covers.
            XmlAttribute xmlAttribute = node.Attributes?[attribute];
            if ((xmlAttribute == null) || string.IsNullOrEmpty(xmlAttribute.Value))
            {
                return string.Empty;
            }
            return xmlAttribute.Value;
        }

        public static string ReadValue(XmlNode node)
        {
            string value = ReadAttribute(node, "value");
            if (string.IsNullOrEmpty(value) && (node != null))
            {
                if (node is XmlText)
                {
                    value = node.Value;
                }
                else if ((node.ChildNodes.Count == 1) && (node.FirstChild is XmlText))
                {
                    value = node.FirstChild.Value;
                }
                else
                {
                    value = null;
                }
            }
            return value;
        }

        public List<ITestCase> TestCases
        {
            get
            {
                return this.testCases;
            }
            private set
            {
                this.testCases = value;
            }
        }

        /// <summary>
        /// Signature that Read&lt;T&gt; creators must match: the type name from the XML and the
        /// converted arguments.
        /// </summary>
        public delegate U CreatorDelegate<U>(string type, params object[] parameters);
    }
}
