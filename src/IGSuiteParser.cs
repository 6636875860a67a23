using Newtonsoft.Json.Linq;
using ParserInterfaces;
using System.Collections.Generic;

namespace DataParser
{
    /// <summary>
    /// Turns one item of a GSuite activity export into its audit events.
    /// </summary>
    public interface IGSuiteParser
    {
        //----------------------------------------
        IEnumerable<AuditEvent> SelectMappedMultiple(JToken item);
    }
}
