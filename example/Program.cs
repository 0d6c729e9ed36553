/*
 * Reads commands from standard input line by line and prints each result until input ends or
 * "quit".
 */
using System;

namespace GeoSOLVETOR
{
    static class Program
    {
        static void Main()
        {
            App app = Host.Start();
            string command;
            while ((command = Console.ReadLine()) != null && command.Trim() != "quit")
                Console.Write(Host.Run(app, command));
        }
    }
}
