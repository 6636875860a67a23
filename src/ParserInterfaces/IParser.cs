using System.Collections.Generic;

namespace ParserInterfaces
{
    /// <summary>
    /// A parser that turns one exported log file into audit events.
    /// </summary>
    public interface IParser
    {
        //----------------------------------------
        IEnumerable<AuditEvent> ParseEvents(string filePath);
    }
}
