using System;

namespace Errors
{
    /// <summary>
    /// Thrown by the parsers when a log or its metadata cannot be read.
    /// </summary>
    public class SysazoCustomException : Exception
    {
        //----------------------------------------
        public SysazoCustomException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
