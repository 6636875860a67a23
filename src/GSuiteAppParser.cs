/*
 * Maps each entry of a GSuite item's events array to one AuditEvent. Subclasses pass the names of
 * the event parameters that hold ObjectName, ObjectType and What, and may override the Get methods
 * to read other sources. Who, When, Where and Component are read from the item once through the
 * shared GSuiteParser and copied into every event of that item, while Operation is the event's own
 * name and Severity is always empty.
 */
using Newtonsoft.Json.Linq;
using ParserInterfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DataParser
{
    /// <summary>
    /// Base of the GSuite app parsers: every entry of an item's events array becomes one audit
    /// event, whose ObjectName, ObjectType and What come from the event parameters that the app
    /// class names; Who, When, Where and Component come from the GSuiteParser.
    /// </summary>
    public abstract class GSuiteAppParser : IGSuiteParser
    {
        //----------------------------------------
        protected GSuiteParser gSuiteParser;
        private string objectNameParameter;
        private string objectTypeParameter;
        /// <summary>
        /// Protected so a subclass can read the same parameter from another field, as the
        /// multiValue override in GTokenParser does.
        /// </summary>
        protected string whatParameter;
        public GSuiteAppParser(GSuiteParser parser, string objectNameParameter, string objectTypeParameter, string whatParameter)
        {
            this.gSuiteParser = parser;
            this.objectNameParameter = objectNameParameter;
            this.objectTypeParameter = objectTypeParameter;
            this.whatParameter = whatParameter;
        }

        //----------------------------------------
        public IEnumerable<AuditEvent> SelectMappedMultiple(JToken item)
        {
            string who = (string)gSuiteParser.GetFieldWho(item);
            DateTime when = (DateTime)gSuiteParser.GetFieldWhen(item);
            string where = (string)gSuiteParser.GetFieldWhere(item);
            string comp = gSuiteParser.GetFieldComponentName(item);
            // Select is deferred: the AuditEvents are built only when the result is enumerated,
            // and the item-level values above are already fixed by then.
            return item["events"]
                .Select(evt => new AuditEvent("GSuite", GetObjectName(item, evt), GetObjectType(evt), who, when, (string)evt["name"], GetWhat(evt), where, "", comp));
        }

        //----------------------------------------
        protected virtual string GetObjectName(JToken item, JToken evt)
        {
            return GetParameterValue(evt, objectNameParameter, "value");
        }

        //----------------------------------------
        protected virtual string GetObjectType(JToken evt)
        {
            // Apps that name no type parameter take the event's own type.
            if (objectTypeParameter == null)
            {
                return (string)evt["type"];
            }
            return GetParameterValue(evt, objectTypeParameter, "value");
        }

        //----------------------------------------
        protected virtual string GetWhat(JToken evt)
        {
            return GetParameterValue(evt, whatParameter, "value");
        }

        //----------------------------------------
        protected JObject Parameter(string name)
        {
            // A JObject holding only the parameter's name, handed to the GSuiteParser as what to
            // look the parameter up by.
            JObject parameter = new JObject();
            parameter.Add("name", name);
            return parameter;
        }

        //----------------------------------------
        protected string GetParameterValue(JToken evt, string name, string fieldName)
        {
            return (string)gSuiteParser.GetEventParameterFieldValue(evt, fieldName, Parameter(name));
        }
    }
}
