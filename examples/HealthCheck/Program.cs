using System;

namespace HealthCheck
{
    using HealthMonitor.Util;

    /// <summary>
    /// Runs every check of the check file given on the command line and prints the report.
    /// </summary>
    public class Program
    {
        public static int Main(string[] args)
        {
            var parser = new XmlParser();
            var testCases = args.Length > 0 ? parser.Read(args[0]) : null;
            if (testCases == null)
            {
                Console.Error.WriteLine("No check file could be read. Usage: HealthCheck.exe <check file>");
                return 1;
            }

            testCases.ForEach(p => p.Execute());
            Console.WriteLine(parser.Write(testCases));
            return 0;
        }
    }
}
