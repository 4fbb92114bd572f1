// The stand-in for the Android host, as a console program: it starts the app against the service's
// server (the argument, or SOLMELOR_SERVER, or the stub server on this machine) and reads lines:
// "tap X" taps X and prints the screen, "show" prints it, "quit" ends.
using System;

namespace SolmeLor.Host
{
    class Program
    {
        static void Main(string[] args)
        {
            Console.OutputEncoding = System.Text.Encoding.UTF8;
            string server = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("SOLMELOR_SERVER") ?? Urls.Server;
            var host = new TabletHost(server);
            host.Start();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line == "quit")
                    break;
                if (line == "show")
                    host.Loop.Invoke(host.Show);
                else if (line.StartsWith("tap "))
                {
                    string what = line.Substring(4).Trim();
                    host.Loop.Invoke(() =>
                    {
                        if (host.Tap(what))
                            host.Show();
                        else
                            Console.WriteLine("nothing on the screen shows " + what);
                    });
                }
                else if (line.Length > 0)
                    Console.WriteLine("commands: tap X, show, quit");
            }
        }
    }
}
