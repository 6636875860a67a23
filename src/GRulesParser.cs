namespace DataParser
{
    /// <summary>
    /// Turns the events of a GSuite rules item into audit events.
    /// </summary>
    public class GRulesParser : GSuiteAppParser
    {
        //----------------------------------------
        public GRulesParser(GSuiteParser parser) : base(parser, "resource_title", "resource_type", "rule_name")
        {
        }
    }
}
