using Newtonsoft.Json.Linq;

namespace DataParser
{
    /// <summary>
    /// Turns the events of a GSuite admin item into audit events; the object is the user the event
    /// names, else the setting it changes.
    /// </summary>
    public class GAdminParser : GSuiteAppParser
    {
        //----------------------------------------
        public GAdminParser(GSuiteParser parser) : base(parser, "SETTING_NAME", null, "NEW_VALUE")
        {
        }

        //----------------------------------------
        protected override string GetObjectName(JToken item, JToken evt)
        {
            if (gSuiteParser.EventParameterFieldValueExists(evt, "value", Parameter("USER_EMAIL")))
            {
                return GetParameterValue(evt, "USER_EMAIL", "value");
            }
            return base.GetObjectName(item, evt);
        }
    }
}
