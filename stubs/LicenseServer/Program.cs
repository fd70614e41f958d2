// Stand-in for the vendor's account, licence and web server, which is not rebuilt.
// Run: dotnet run --project stubs/LicenseServer [url], the url defaulting to http://localhost:5080/.
using System;
using System.Threading;

namespace LicenseServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://localhost:5080/";
            StubServer server = new StubServer();
            server.Start(prefix);
            Console.WriteLine("Licence server stand-in listening on " + prefix);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
