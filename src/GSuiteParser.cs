/*
 * Reads a JSON report whose items array holds activity entries, each tagged with an application
 * name under id.applicationName. Entries are screened first: a drive entry must carry a
 * primary_event parameter set to true, and gplus entries are dropped. Each remaining entry goes to
 * a parser for its application, which is built with this instance and may yield several events.
 * Entries from other applications become one generic event. Every event then passes through the
 * base normalisation and is dropped if it satisfies the specification filters.
 */
using System;
using ParserInterfaces;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using System.Globalization;
using Errors;

namespace DataParser
{
   public class GSuiteParser : MetaDataParser, IParser
    {
        //--------------------------------------------
        private string componentName;
        public GSuiteParser(string compName)
        {
            this.componentName = compName;
        }
        //------------------------------------------
        public IEnumerable<AuditEvent> ParseEvents(string filePath)
        {
            // Stays null when ParseJson gives null or the JSON has no items array.
            IEnumerable<AuditEvent> events = null;
            try
            {
                FileInfo f = new FileInfo(filePath);
                ParseMetaDataXML(f.Directory.Parent.Parent.FullName);
                string fileText = File.ReadAllText(filePath);
                JObject json = ParseJson(fileText);

                // The query is lazy: ConditionsSatisfied, the application parsers and the filters
                // run only when the result is enumerated, outside this try block.
                if (json != null && json["items"] != null)
                    events = (from jEvent in json["items"]
                              where ConditionsSatisfied(jEvent)
                              select jEvent).SelectMany(evt => SelectMappedMultiple(evt))
                                .Select(evt => SelectManipulated(evt))
                                .Where(evt => !SpecificationFilters.Satisfied(evt));
            }
            catch (Exception e)
            {
                throw new SysazoCustomException("Error in parsing events for GSuite", e.GetInnermostException());
            }
            return events;
        }
        //------------------------------------------
        private bool ConditionsSatisfied(JToken item)
        {
            // Entries with no id, or with an application other than drive or gplus, pass by
            // default.
            bool conditionSatisfied = true;
            string applicationName = null;
            if (item["id"] != null)
            {
                applicationName = (string)item["id"]["applicationName"];
            }
            switch (applicationName)
            {               
                case "drive":
                    { 
                        // The target is {"name":"primary_event","boolValue":true}. A drive entry
                        // passes if any of its events has a parameter equal to it under the
                        // comparer built on the name and boolValue keys.
                        JObject primary = new JObject();
                        primary.Add("name", "primary_event");
                        primary.Add("boolValue", true);
                        conditionSatisfied = (from e in item["events"]
                         where e["parameters"].Contains(primary, new EqualityComparerTwoValue("name", "boolValue"))
                         select e).Any();
                    }
                    break;
                // Every gplus entry is rejected.
                case "gplus":
                    {
                        conditionSatisfied = false;
                        break;
                    }
            }
            return conditionSatisfied;
        }
        //------------------------------------------
        private AuditEvent SelectMapped(JToken evt)
        {
            string appName = null;
            if (evt["id"] != null)
            {
                appName = (string)evt["id"]["applicationName"];
            }
            IGSuiteParser appParser = null;
            switch (appName)
            {
                
                case "drive":
                    appParser = new GDriveParser(this);
                    break;
                case "login":
                    appParser = new GLoginsParser(this);
                    break;
                case "saml":
                    appParser = new GSAMLParser(this);
                    break;              
                case "token":
                    appParser = new GTokenParser(this);
                    break;
            }

            // Applications named in the switch give null here. Other entries give one generic
            // event with an empty component, and its time is not moved to local time as it is in
            // SelectMappedMultiple.
            AuditEvent ae = null;
            if (appParser == null)
            {
                string path = (string)GetFieldObjectName(evt);
                string objType = (string)GetFieldObjectType(evt);
                string who = (string)GetFieldWho(evt);
                DateTime when = (DateTime)GetFieldWhen(evt);
                string op = (string)GetFieldOperation(evt);
                string what = (string)GetFieldWhat(evt);
                string where = (string)GetFieldWhere(evt);
                string whereServer = "GSuite";
                string comp = "";
                string severity = "";
                ae = new AuditEvent(whereServer, path, objType, who, when, op, what, where, severity, comp);
            }
            return ae;
        }
        //---------------------------
        private IEnumerable<AuditEvent> SelectMappedMultiple(JToken evt)
        {
            string appName = null;
            if (evt["id"] != null)
            {
                appName = (string)evt["id"]["applicationName"];
            }
            // Each application parser receives this instance. Names with no case here, and entries
            // with no id, fall through to the single generic event below.
            IGSuiteParser appParser = null;
            switch (appName)
            {

                case "drive":
                   appParser = new GDriveParser(this);
                    break;

                case "login":
                    appParser = new GLoginsParser(this);
                    break;

                case "saml":
                    appParser = new GSAMLParser(this);
                    break;

                case "mobile":
                    appParser = new GMobileParser(this);
                    break;

                case "token":
                    appParser = new GTokenParser(this);
                    break;

                case "groups":
                    appParser = new GGroupParser(this);
                    break;

                case "rules":
                    appParser = new GRulesParser(this);
                    break;

                case "chat":
                    appParser = new GHangoutParser(this);
                    break;

                case "calendar":
                    appParser = new GCalendarParser(this);
                    break;

                case "admin":
                    appParser = new GAdminParser(this);
                    break;
            }

            List<AuditEvent> aes = null;
            if (appParser != null)
            {
                // ToList runs the application parser's sequence at once, while this entry is being
                // enumerated.
                aes = appParser.SelectMappedMultiple(evt).ToList();
            }
            else
            {
                string path = (string)GetFieldObjectName(evt);
                string objType = (string)GetFieldObjectType(evt);
                string who = (string)GetFieldWho(evt);
                DateTime when = (DateTime)GetFieldWhen(evt);
                string op = (string)GetFieldOperation(evt);
                string what = (string)GetFieldWhat(evt);
                string where = (string)GetFieldWhere(evt);
                string whereServer = "GSuite";
                string comp = componentName;
                string severity = "";
                // GetFieldWhen in this class already returns a local time, so this call leaves the
                // value unchanged.
                when = when.ToLocalTime();
                AuditEvent ae = new AuditEvent(whereServer, path, objType, who, when, op, what, where, severity, comp);
                aes = new List<AuditEvent>();
                aes.Add(ae);
            }
            return aes;
        }
        //-------------------------------------------
        public override JToken GetFieldWhere(JToken evt)
        {
            JToken where = base.GetFieldWhere(evt);
            // A null or empty location becomes the "N/A" string through JToken's implicit string
            // conversion.
            if (where == null || where.ToString() == String.Empty)
            {
                where = "N/A";
            }
            return where;
        }
        //------------------------------------------
        public string GetFieldComponentName(JToken evt)
        {
            // Ignores the event and returns the name given to the constructor.
            return componentName;
        }
        //------------------------------------------
        public override JToken GetFieldWhen(JToken evt)
        {
            string dtString = base.GetFieldWhen(evt).ToString();

            CultureInfo ci = CultureInfo.CurrentCulture;
            // Exact matching tries every date-time pattern of the current culture plus one fixed
            // day/month/year 24-hour pattern, and it reads the text with invariant culture
            // separators.
            List<string> formats = ci.DateTimeFormat.GetAllDateTimePatterns().ToList();

            if (!formats.Contains("dd/MM/yyyy HH:mm:ss"))
                formats.Add("dd/MM/yyyy HH:mm:ss");

            // If both parses fail, parsedDate keeps default(DateTime), which is DateTime.MinValue,
            // and that value is converted and returned.
            DateTime parsedDate;
            // When no pattern matches, such as for an ISO string, the current culture's own
            // parsing is tried, keeping the zone that the text names.
            if (!DateTime.TryParseExact(dtString, formats.ToArray(), CultureInfo.InvariantCulture, DateTimeStyles.None, out parsedDate))
                DateTime.TryParse(dtString, ci, DateTimeStyles.RoundtripKind, out parsedDate);
            // A value parsed without a zone has Unspecified kind, so ToLocalTime treats it as UTC.
            return parsedDate.ToLocalTime();
        }
        //----------------------------------------------
        public JToken GetEventParameterFieldValue(JToken evt, string fieldName, JObject parameter)
        {
            JToken value = null;
            try
            {
                // The parameter is matched by its name key alone. First throws when nothing
                // matches or when parameters is missing, and the catch then returns null, whereas
                // a match that lacks fieldName returns "N/A".
                JToken parameters = evt["parameters"];
                JToken matchingParameter = (from p in parameters
                                            where (new EqualityComparerOneValue("name")).Equals(p, parameter)
                                            select p).First();
                if (matchingParameter != null)
                {
                    value = matchingParameter[fieldName];
                }
                if (value == null)
                {
                    value = "N/A";
                }

                else if (value is JArray)
                {
                    // JArray.ToString gives indented JSON, so cutting the first and last
                    // characters removes only the brackets. The quotes, commas and line breaks
                    // between elements stay in the result.
                    string raw = value.ToString();
                    value = raw.Substring(1, raw.Length - 2);
                }
            }
            catch (Exception) { }
            return value;
        }
        //--------------------------------------------
        public bool EventParameterFieldValueExists(JToken evt, string fieldName, JObject parameter)
        {
            bool exists = false;
            try
            {
                JToken parameters = evt["parameters"];
                // True when any parameter has the same name as the given one; a missing parameters
                // array throws into the catch and leaves the result false.
                exists = (from p in parameters
                          where (new EqualityComparerOneValue("name")).Equals(p, parameter)
                          select p).Any();
            }
            catch (Exception) { }
            return exists;
        }
    }
}
