namespace DataParser
{
    /// <summary>
    /// Turns the events of a GSuite mobile item into audit events.
    /// </summary>
    public class GMobileParser : GSuiteAppParser
    {
        //----------------------------------------
        public GMobileParser(GSuiteParser parser) : base(parser, "DEVICE_MODEL", "DEVICE_TYPE", "OS_VERSION")
        {
        }
    }
}
