/*
 * Picks a parser from the first argument, built with the second argument as its component, parses
 * the log file named by the third, and prints each event's ten fields joined by " | ", returning 0
 * on success and 1 after printing the error messages.
 */
using DataParser;
using ParserInterfaces;
using System;
using System.Collections.Generic;

namespace Example
{
    /// <summary>
    /// Parses one log with the parser that the first argument names and prints its events.
    /// Usage: example &lt;AwsS3|DropBox|GSuite&gt; &lt;component&gt; &lt;log file&gt;
    /// </summary>
    public class Program
    {
        //----------------------------------------
        public static int Main(string[] args)
        {
            IParser parser = null;
            switch (args[0])
            {
                case "AwsS3":
                    parser = new AwsS3Parser(args[1]);
                    break;
                case "DropBox":
                    parser = new DropBoxParser(args[1]);
                    break;
                case "GSuite":
                    parser = new GSuiteParser(args[1]);
                    break;
            }
            try
            {
                IEnumerable<AuditEvent> events = parser.ParseEvents(args[2]);
                // The loop sits inside the try, so an error raised while the events are enumerated
                // is caught like one from the call itself; a null result prints nothing.
                foreach (AuditEvent ae in events ?? new List<AuditEvent>())
                {
                    Console.WriteLine(string.Join(" | ", ae.ServerName, ae.ObjectName, ae.ObjectType, ae.Who, ae.When, ae.Operation, ae.What, ae.Where, ae.Severity, ae.Component));
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                Console.WriteLine(e.InnerException?.Message);
                return 1;
            }
            return 0;
        }
    }
}
