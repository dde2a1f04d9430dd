/*
 * Read-only exception details, implemented by ExceptionModel from a caught exception.
 */
namespace HealthMonitor.Interfaces
{
    public interface IException
    {
        string ExceptionType { get; }

        string Message { get; }

        string StackTrace { get; }
    }       
}
