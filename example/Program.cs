/*
 * Converts each command-line path to PDF, printing per file the result of ConvertToPdf or the
 * exception message, while the helper's Info messages go straight to the console.
 */
using System;
using OfficeHelper;

namespace Example
{
    class Program
    {
        static void Main(string[] args)
        {
            IOfficeApplication.Info += Console.WriteLine;
            foreach (string file in args)
            {
                try
                {
                    Console.WriteLine(file + ": " + IOfficeApplication.ConvertToPdf(file));
                }
                catch (Exception e)
                {
                    Console.WriteLine(file + ": " + e.Message);
                }
            }
        }
    }
}
