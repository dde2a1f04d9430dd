/*
 * Input model pairing a name with a path; both are set by the constructor and stay writable
 * afterwards.
 */
namespace HealthMonitor.TestInputModel
{
    using HealthMonitor.Interfaces;

    public class BaseAccessInput : IAccessInput, ITestCaseInput, INamedModel
    {
        public BaseAccessInput(string name, string path)
        {
            this.Name = name;
            this.Path = path;
        }

        public string Path { get; set; }

        public string Name { get; set; }
    }
}
