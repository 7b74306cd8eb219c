// The start: stands in for the phone and runs the app here. Commands come one a line on
// standard input (see README); end of input quits.
using System;

namespace SydaBex.Host
{
    public static class Program
    {
        public static void Main()
        {
            System.Diagnostics.Trace.Listeners.Add(new System.Diagnostics.ConsoleTraceListener());
            var phone = new Phone();
            phone.Start();
            string line;
            while (!phone.Closed && (line = Console.ReadLine()) != null)
            {
                if (!phone.Run(line))
                    break;
            }
        }
    }
}
