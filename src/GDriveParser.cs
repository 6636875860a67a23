namespace DataParser
{
    /// <summary>
    /// Turns the events of a GSuite drive item into audit events.
    /// </summary>
    public class GDriveParser : GSuiteAppParser
    {
        //----------------------------------------
        public GDriveParser(GSuiteParser parser) : base(parser, "doc_title", "doc_type", "visibility")
        {
        }
    }
}
