/*
 * Holds one parsed event as ten settable properties. SpecificationFilters finds these properties
 * by name through reflection, so a Filter Field in MetaData.xml has to spell one of them exactly.
 */
using System;

namespace ParserInterfaces
{
    /// <summary>
    /// One audit event read from an activity log: who did what to which object, when and from where.
    /// </summary>
    public class AuditEvent
    {
        //----------------------------------------
        public string ServerName { get; set; }
        public string ObjectName { get; set; }
        public string ObjectType { get; set; }
        public string Who { get; set; }
        /// <summary>
        /// The only non-string property; a filter on When compares its Convert.ToString text, which
        /// depends on the current culture.
        /// </summary>
        public DateTime When { get; set; }
        public string Operation { get; set; }
        public string What { get; set; }
        public string Where { get; set; }
        public string Severity { get; set; }
        public string Component { get; set; }

        //----------------------------------------
        public AuditEvent(string serverName, string objectName, string objectType, string who, DateTime when, string operation, string what, string where, string severity, string component)
        {
            // Arguments are stored in the same order as Program prints them.
            this.ServerName = serverName;
            this.ObjectName = objectName;
            this.ObjectType = objectType;
            this.Who = who;
            this.When = when;
            this.Operation = operation;
            this.What = what;
            this.Where = where;
            this.Severity = severity;
            this.Component = component;
        }
    }
}
