using Newtonsoft.Json.Linq;

namespace DataParser
{
    /// <summary>
    /// Turns the events of a GSuite token item into audit events; What lists the granted scopes.
    /// </summary>
    public class GTokenParser : GSuiteAppParser
    {
        //----------------------------------------
        public GTokenParser(GSuiteParser parser) : base(parser, "app_name", "client_type", "scope")
        {
        }

        //----------------------------------------
        protected override string GetWhat(JToken evt)
        {
            return GetParameterValue(evt, whatParameter, "multiValue");
        }
    }
}
