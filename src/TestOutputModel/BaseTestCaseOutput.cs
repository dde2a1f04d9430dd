/*
 * Base output model that stores a typed result, an optional error and extra data, and derives a
 * nullable Status from them at construction. Status is null when an error is given; otherwise it
 * takes the boolean value of the result's text if that text parses as a boolean, and it stays null
 * if it doesn't. Subclasses can override GetResult and GetData to change the text that XmlParser
 * writes.
 */
namespace HealthMonitor.TestOutputModel
{
    using HealthMonitor.Interfaces;
    using System;

    public class BaseTestCaseOutput<T> : ITestCaseOutput<T>, ITestCaseOutput, INamedModel
    {
                private static int testOutputCount;
        protected IException error;
        protected T result;
        protected object data;

        /// <summary>
        /// The suffix is read before the count is raised, so the first unnamed
        /// BaseTestCaseOutput&lt;bool&gt; of any subclass is "TestCaseOutput0".
        /// </summary>
        public BaseTestCaseOutput(T result, IException exception = null, object data = null) : this("TestCaseOutput" + testOutputCount, result, exception, data)
        {
        }

        public BaseTestCaseOutput(string name, T result, IException exception = null, object data = null)
        {
            this.result = result;
            this.error = exception;
            this.Name = name;
            this.data = data;
            testOutputCount++;
            this.SetStatus();
        }

        /// <summary>
        /// Runs from the constructor, so an overridden GetResult runs before the subclass
        /// constructor body. Example: a result of true gives text "True" and Status true; a result
        /// of 42 leaves Status null.
        /// </summary>
        private void SetStatus()
        {
            bool result = false;
            if (this.error != null)
            {
                this.Status = null;
            }
            else if (bool.TryParse(this.GetResult(), out result))
            {
                this.Status = result;
            }
        }

        public virtual string GetResult()
        {
            return Convert.ToString(this.result);
        }

        public virtual string GetData()
        {
            return Convert.ToString(this.data);
        }

        public string Name { get; set; }

        public IException TestError
        {
            get
            {
                return this.error;
            }
        }

        public T Result
        {
            get
            {
                return this.result;
            }
        }

        public bool? Status { get; set; }
    }
}
