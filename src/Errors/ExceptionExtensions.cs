using System;

namespace Errors
{
    /// <summary>
    /// Helpers for reaching the cause of an exception.
    /// </summary>
    public static class ExceptionExtensions
    {
        //----------------------------------------
        public static Exception GetInnermostException(this Exception exception)
        {
            Exception innermost = exception;
            while (innermost.InnerException != null)
            {
                innermost = innermost.InnerException;
            }
            return innermost;
        }
    }
}
