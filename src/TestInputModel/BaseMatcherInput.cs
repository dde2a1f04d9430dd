/*
 * Input model holding a key and the value expected for it, both fixed at construction, plus a
 * writable name.
 */
namespace HealthMonitor.TestInputModel
{
    using HealthMonitor.Interfaces;

    public class BaseMatcherInput<TKey, TValue> : IMatcherInput<TKey, TValue>, ITestCaseInput, INamedModel
    {

        /// <summary>
        /// Static in a generic class, so each closed type such as &lt;string, long&gt; keeps its
        /// own count; named and unnamed constructions both raise it.
        /// </summary>
        private static int testMatcherInputCount;
        private TKey keyProperty;
        private TValue valueProperty;

        /// <summary>
        /// The suffix is read before the chained constructor increments the count, so the first
        /// instance of a closed type is named "TestCaseInput0".
        /// </summary>
        public BaseMatcherInput(TKey key, TValue expectedValue) : this("TestCaseInput" + testMatcherInputCount, key, expectedValue)
        {
        }

        public BaseMatcherInput(string name, TKey key, TValue expectedValue)
        {
            this.Name = name;
            this.keyProperty = key;
            this.valueProperty = expectedValue;
            testMatcherInputCount++;
        }

        public TKey Key
        {
            get
            {
                return this.keyProperty;
            }
        }

        public TValue Value
        {
            get
            {
                return this.valueProperty;
            }
        }

        public string Name { get; set; }
    }
}
