// Command line of the licence server stand-in: dotnet run --project stubs/LicenceServer -- --port N
namespace Stubs;

internal static class Program
{
    private static void Main(string[] args)
    {
        int index = Array.IndexOf(args, "--port");
        int port = index >= 0 && index + 1 < args.Length ? int.Parse(args[index + 1]) : 0;

        using var server = LicenceServer.Start(port);
        Console.WriteLine($"Licence server stand-in (always refuses) listening on {server.BaseUrl}; Ctrl+C stops it.");

        using var stopped = new ManualResetEventSlim();
        Console.CancelKeyPress += (_, e) => { e.Cancel = true; stopped.Set(); };
        stopped.Wait();
    }
}
