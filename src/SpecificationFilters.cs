using ParserInterfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DataParser
{
    /// <summary>
    /// The filters of MetaData.xml: an event whose property named by a filter's field equals that
    /// filter's value satisfies them, and the parsers drop it.
    /// </summary>
    public class SpecificationFilters
    {
        //----------------------------------------
        private List<KeyValuePair<string, string>> filters = new List<KeyValuePair<string, string>>();

        //----------------------------------------
        public void Add(string field, string value)
        {
            filters.Add(new KeyValuePair<string, string>(field, value));
        }

        //----------------------------------------
        public bool Satisfied(AuditEvent auditEvent)
        {
            return filters.Any(f => Convert.ToString(typeof(AuditEvent).GetProperty(f.Key).GetValue(auditEvent)) == f.Value);
        }
    }
}
