/*
 * Name property shared by behaviours, inputs, outputs and test cases.
 */
namespace HealthMonitor.Interfaces
{
    public interface INamedModel
    {
        string Name { get;  }
    }
}
