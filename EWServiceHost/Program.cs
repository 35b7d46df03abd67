/*
 * Runs the EWService WCF host in the console until a key is pressed, then closes it; any exception
 * prints "Error" and waits for a key.
 */
using System;
using System.ServiceModel;
using EWServiceLibrary;

namespace EWServiceHost
{
    class Program
    {
        static void Main(string[] args)
        {
            try
            {
                ServiceHost host = new ServiceHost(typeof(EWService));
                host.Open();
                Console.WriteLine("CalneVel Services\nVersion 3\nBuild 181216\nPress any key to shutdown...");
                // Blocking here keeps the host open.
                Console.ReadKey();
                host.Close();
            }
            catch
            {
                Console.WriteLine("Error");
                Console.ReadKey();
            }
        }
    }
}
