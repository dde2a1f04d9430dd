/*
 * Copies the short type name (without namespace), the message and the stack trace of an exception
 * into an IException snapshot. A null exception leaves all three properties null. The values are
 * fixed after construction.
 */
using System;

namespace HealthMonitor.Exceptions
{
    using HealthMonitor.Interfaces;

    public class ExceptionModel : IException
    {
        #region properties

        public string ExceptionType { get; private set; }

        public string StackTrace { get; private set; }

        public string Message { get; private set; }

        #endregion

        #region constructors

        public ExceptionModel(Exception ex)
        {
            Initialize(ex);
        }

        #endregion

        #region methods

        private void Initialize(Exception ex)
        {
            if (ex != null)
            {
                this.ExceptionType = ex.GetType().Name;
                this.Message = ex.Message;
                this.StackTrace = ex.StackTrace;
            }
        }

        #endregion
    }   
}
