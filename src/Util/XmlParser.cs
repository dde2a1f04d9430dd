namespace HealthMonitor.Util
{
    using HealthMonitor.Containers;
    using HealthMonitor.Interfaces;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Xml;

    /// <summary>
    /// Reads test definitions from XML and writes results back as XML. All elements and attributes
    /// are made by one static document shared by every instance.
    /// </summary>
    public class XmlParser
    {
        private static XmlDocument inputXmlDoc;
        private List<ITestCase> testCases;

        public XmlParser()
        {
            this.testCases = new List<ITestCase>();
            // Each new parser replaces the shared static document used by CreateAttribute and
            // CreateTestOutput.
            inputXmlDoc = new XmlDocument();
        }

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
        /// Returns null for a null or empty list, so an empty child list adds no ChildTestCases
        /// element and counts come from the test's own outputs.
        /// </summary>
        private XmlNode Write<T>(List<T> values, string parentNode = "TestCases") where T: ITestCase
        {
            if ((values == null) || (inputXmlDoc == null))
            {
                return null;
            }
            if (values.Count < 1)
            {
                return null;
            }
            XmlNode newChild = inputXmlDoc.CreateElement(parentNode);
            int num = 0;
            int num2 = 0;
            int num3 = 0;
            for (int i = 0; i < values.Count; i++)
            {
                XmlElement node = inputXmlDoc.CreateElement("TestCase");
                ITestCase test = values[i];
                XmlAttribute attribute = CreateAttribute("Name", test.Name);
                if (attribute != null)
                {
                    node.Attributes.Append(attribute);
                }
                // A test with no status gets Status="NA" and no Pass/Fail/NA counts, and it counts
                // toward NotExecuted.
                if (!test.Status.HasValue)
                {
                    XmlAttribute attribute2 = CreateAttribute("Status", "NA");
                    if (attribute2 != null)
                    {
                        node.Attributes.Append(attribute2);
                    }
                    num3++;
                }
                else
                {
                    if (!test.Status.Value)
                    {
                        num2++;
                    }
                    else
                    {
                        num++;
                    }
                    int num4 = 0;
                    int num5 = 0;
                    int num6 = 0;
                    // The recursion runs before the counts are summed, so each child's
                    // Pass/Fail/NA attributes already exist and are added up here. For example,
                    // children with Pass 2 and Pass 3 give a parent Pass of 5.
                    XmlNode node2 = this.Write<ITestCase>(test.ChildTestCases, "ChildTestCases");
                    if (node2 != null)
                    {
                        node.AppendChild(node2);
                        XmlNodeList list = node2.SelectNodes("TestCase");
                        for (int m = 0; m < list.Count; m++)
                        {
                            int num8 = 0;
                            int num9 = 0;
                            int num10 = 0;
                            string str = ReadAttribute(list[m], "Pass");
                            if ((str != null) && int.TryParse(str, out num8))
                            {
                                num4 += num8;
                            }
                            string str2 = ReadAttribute(list[m], "Fail");
                            if ((str2 != null) && int.TryParse(str2, out num9))
                            {
                                num5 += num9;
                            }
                            string str3 = ReadAttribute(list[m], "NA");
                            if ((str3 != null) && int.TryParse(str3, out num10))
                            {
                                num6 += num10;
                            }
                        }
                    }
                    else
                    {
                        ITestCaseInput[] inputs = test.Inputs;
                        ITestCaseOutput[] outputs = test.Outputs;
                        // Inputs and outputs are paired by index, so outputs are written only when
                        // both arrays exist and have the same length.
                        if ((inputs != null) && (outputs != null) && (inputs.Length == outputs.Length))
                        {
                            for (int index = 0; index < outputs.Length; index++)
                            {
                                ITestCaseInput testInput = inputs[index];
                                ITestCaseOutput testOutput = outputs[index];
                                XmlElement outputElement = CreateTestOutput(testInput, testOutput);
                                if (outputElement != null)
                                {
                                    // An output element is made even for a null input or output,
                                    // with Status="NA", so it counts as NA rather than being
                                    // dropped.
                                    if ((testOutput == null) || (testInput == null) || !testOutput.Status.HasValue)
                                    {
                                        num6++;
                                    }
                                    else if (testOutput.Status.Value)
                                    {
                                        num4++;
                                    }
                                    else
                                    {
                                        num5++;
                                    }
                                    node.AppendChild(outputElement);
                                }
                            }
                        }
                    }
                    // Counts are always written because "0" is non-empty, and CreateAttribute
                    // returns null only for empty values.
                    XmlAttribute attribute3 = CreateAttribute("Pass", num4.ToString());
                    XmlAttribute attribute4 = CreateAttribute("Fail", num5.ToString());
                    XmlAttribute attribute5 = CreateAttribute("NA", num6.ToString());
                    if (attribute3 != null)
                    {
                        node.Attributes.Append(attribute3);
                    }
                    if (attribute4 != null)
                    {
                        node.Attributes.Append(attribute4);
                    }
                    if (attribute5 != null)
                    {
                        node.Attributes.Append(attribute5);
                    }
                }
                newChild.AppendChild(node);
            }
            XmlAttribute attribute6 = CreateAttribute("Executed", num.ToString());
            XmlAttribute attribute7 = CreateAttribute("FailedExecution", num2.ToString());
            XmlAttribute attribute8 = CreateAttribute("NotExecuted", num3.ToString());
            if (attribute6 != null)
            {
                newChild.Attributes.Append(attribute6);
            }
            if (attribute7 != null)
            {
                newChild.Attributes.Append(attribute7);
            }
            if (attribute8 != null)
            {
                newChild.Attributes.Append(attribute8);
            }
            return newChild;
        }

        /// <summary>
        /// Builds one TestCaseOutput element. Any exception makes it return null, and the caller
        /// then skips that pair.
        /// </summary>
        private static XmlElement CreateTestOutput(ITestCaseInput testInput, ITestCaseOutput testOutput)
        {
            try
            {
                XmlElement node = inputXmlDoc.CreateElement("TestCaseOutput");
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
                    inputXmlDoc.CreateElement("TestCaseInput");
                    // Only the first TypeAttribute found is written.
                    object[] customAttributes = testOutput.GetType().GetCustomAttributes(typeof(HealthMonitor.TestAttributes.TypeAttribute), true);
                    foreach (object obj2 in customAttributes)
                    {
                        HealthMonitor.TestAttributes.TypeAttribute attribute = obj2 as HealthMonitor.TestAttributes.TypeAttribute;
                        if (attribute == null)
                        {
                            continue;
                        }
                        XmlAttribute attribute2 = CreateAttribute("Type", attribute.PositionalString);
                        if (attribute2 != null)
                        {
                            node.Attributes.Append(attribute2);
                        }
                        break;
                    }
                    XmlAttribute attribute3 = CreateAttribute("Name", testOutput.Name);
                    if (attribute3 != null)
                    {
                        node.Attributes.Append(attribute3);
                    }
                    if (!string.IsNullOrEmpty(testOutput.Name))
                    {
                        XmlElement element2 = inputXmlDoc.CreateElement("Data");
                        XmlText text = inputXmlDoc.CreateTextNode(testOutput.GetData());
                        element2.AppendChild(text);
                        node.AppendChild(element2);
                    }
                    string innerText = "";
                    if (testOutput.Status.HasValue)
                    {
                        string result = testOutput.GetResult();
                        if (!string.IsNullOrEmpty(result))
                        {
                            XmlElement element3 = inputXmlDoc.CreateElement("Result");
                            XmlText text2 = inputXmlDoc.CreateTextNode(result);
                            element3.AppendChild(text2);
                            node.AppendChild(element3);
                        }
                        // The Status attribute holds the nullable bool's text, "True" or "False".
                        innerText = testOutput.Status.ToString();
                    }
                    else
                    {
                        innerText = "NA";
                    }
                    XmlAttribute attribute4 = CreateAttribute("Status", innerText);
                    if (attribute4 != null)
                    {
                        node.Attributes.Append(attribute4);
                    }
                    if (testOutput.TestError != null)
                    {
                        XmlElement element4 = inputXmlDoc.CreateElement("Error");
                        XmlText text3 = inputXmlDoc.CreateTextNode(testOutput.TestError.Message);
                        element4.AppendChild(text3);
                        node.AppendChild(element4);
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
        /// Returns null instead of an attribute when the name or value is empty, so callers must
        /// check for null.
        /// </summary>
        public static XmlAttribute CreateAttribute(string name, string value)
        {
            if (((inputXmlDoc == null) || string.IsNullOrEmpty(name)) || string.IsNullOrEmpty(value))
            {
                return null;
            }
            XmlAttribute attribute = inputXmlDoc.CreateAttribute(name);
            attribute.Value = value;
            return attribute;
        }

        /// <summary>
        /// Builds one object per node that matches xPath. For named models the Name attribute is
        /// passed first. The values come from "parameter" children, or from the node's own value if
        /// it has none.
        /// </summary>
        public static List<T> Read<T>(XmlNode node, string xPath, CreatorDelegate<T> instanceCreator) where T: class
        {
            List<T> list = new List<T>();
            XmlNodeList list2 = node.SelectNodes(xPath);
            for (int i = 0; i < list2.Count; i++)
            {
                XmlNode node2 = list2[i];
                XmlNodeList list3 = node2.SelectNodes("parameter");
                string type = ReadAttribute(node2, "Type");
                bool flag = typeof(INamedModel).IsAssignableFrom(typeof(T));
                string str2 = ReadAttribute(node2, "Name");
                List<object> parameters = new List<object>(list3.Count);
                if (flag)
                {
                    parameters.Add(str2);
                }
                if (list3.Count > 0)
                {
                    for (int j = 0; j < list3.Count; j++)
                    {
                        string str3 = ReadValue(list3[j]);
                        parameters.Add(str3);
                    }
                }
                else
                {
                    string text = ReadValue(node2);
                    if (!string.IsNullOrEmpty(text))
                    {
                        parameters.Add(text);
                    }
                }
                // Each parameter is converted to the first type that parses, in the order bool,
                // then int, then double, otherwise it stays a string. For example, "5" becomes int
                // 5 and "5.5" becomes double 5.5.
                for (int k = 0; k < parameters.Count; k++)
                {
                    string s = Convert.ToString(parameters[k]);
                    bool result = false;
                    if (bool.TryParse(s, out result))
                    {
                        parameters[k] = result;
                    }
                    else
                    {
                        int num2 = 0;
                        if (int.TryParse(s, out num2))
                        {
                            parameters[k] = num2;
                        }
                        else
                        {
                            double num3 = 0.0;
                            if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out num3))
                            {
                                parameters[k] = num3;
                            }
                        }
                    }
                }
                T local = instanceCreator(type, parameters.ToArray());
                // A null from the creator drops the node, and Read(string) relies on that count
                // difference.
                if (local != null)
                {
                    list.Add(local);
                }
            }
            return list;
        }

        public List<ITestCase> Read(string filePath)
        {
            if (!File.Exists(filePath))
            {
                return null;
            }
            XmlDocument document = new XmlDocument();
            document.Load(filePath);
            // The root element must be TestCases, because a missing root or a missing
            // TestCaseBehaviours node makes the following calls throw.
            XmlNode node = document.SelectSingleNode("TestCases");
            List<ITestBehaviour> list = Read<ITestBehaviour>(node.SelectSingleNode("TestCaseBehaviours"), "Behaviour", new CreatorDelegate<ITestBehaviour>(HealthMonitor.Containers.BaseContainer<ITestBehaviour>.CreateReflectionInstance));
            if (list == null)
            {
                return null;
            }
            XmlNodeList list2 = node.SelectNodes("TestCase");
            List<ITestCase> testCases = Read<ITestCase>(node, "TestCase", new CreatorDelegate<ITestCase>(HealthMonitor.Containers.BaseContainer<ITestCase>.CreateReflectionInstance));
            // If any test case could not be created, the list and the XML nodes no longer line up
            // by index, so the whole file is rejected.
            if (list2.Count != testCases.Count)
            {
                return null;
            }
            for (int i = 0; i < testCases.Count; i++)
            {
                XmlNode node2 = list2[i];
                ITestCase case2 = testCases[i];
                // Every TestCase node must have a Behaviours child, or this line throws.
                XmlNodeList list4 = node2.SelectSingleNode("Behaviours").SelectNodes("BehaviourRef");
                List<string> behaviours = new List<string>();
                foreach (XmlNode node3 in list4)
                {
                    string item = ReadAttribute(node3, "Name");
                    behaviours.Add(item);
                }
                List<ITestBehaviour> list6 = list.FindAll(p => behaviours.Contains(p.Name));
                case2.SetTestBehaviour(list6.ToArray());
                List<ITestCaseInput> list7 = Read<ITestCaseInput>(node2, "TestCaseInput", new CreatorDelegate<ITestCaseInput>(HealthMonitor.Containers.BaseContainer<ITestCaseInput>.CreateReflectionInstance));
                case2.SetTestInputs(list7.ToArray());
                string str = ReadAttribute(node2, "TargetPlatform");
                if (!string.IsNullOrEmpty(str))
                {
                    case2.TargetPlatform = str;
                    continue;
                }
                // When the TargetPlatform attribute is absent or empty, the default is "any".
                case2.TargetPlatform = "any";
            }
            return testCases;
        }

        public List<ITestCase> ReadOutput(string filePath)
        {
            return null;
        }

        /// <summary>
        /// Returns null only for a null node or an empty name. A missing or empty attribute gives
        /// string.Empty.
        /// </summary>
        public static string ReadAttribute(XmlNode node, string attribute)
        {
            if ((node == null) || string.IsNullOrEmpty(attribute))
            {
                return null;
            }
            XmlAttribute attribute2 = node.Attributes?[attribute];
            if ((attribute2 == null) || string.IsNullOrEmpty(attribute2.Value))
            {
                return string.Empty;
            }
            return attribute2.Value;
        }

        /// <summary>
        /// The "value" attribute wins. Otherwise the value is the node's text when it is a text
        /// node or has exactly one text child, else null.
        /// </summary>
        public static string ReadValue(XmlNode node)
        {
            string str = ReadAttribute(node, "value".ToLower());
            if (string.IsNullOrEmpty(str) && (node != null))
            {
                if (node is XmlText)
                {
                    str = node.Value;
                }
                else if ((node.ChildNodes.Count == 1) && (node.FirstChild is XmlText))
                {
                    str = node.FirstChild.Value;
                }
                else
                {
                    str = null;
                }
            }
            return str;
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

        public delegate U CreatorDelegate<U>(string type, params object[] parameters);
    }
}
