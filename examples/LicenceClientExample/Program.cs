// The example: what a host program does to start the licence client. It points the settings at the
// server it is given, calls LicenceManager.Initialize with its configuration and a validator that
// accepts no licence (the project has no key), shows the state and the licence check, then runs
// the sign-in named on its command line and shows the answer.
//   dotnet run --project examples/LicenceClientExample -- http://127.0.0.1:5000 login user@example.test secret
//   (or: ... apikey KEY, or: ... browser user@example.test)
using Ixsato.Licence.Client;
using Ixsato.Licence.Client.Application.Contracts;
using Ixsato.Licence.Client.Application.Ports;
using Ixsato.Licence.Client.Domain.Answers;
using Ixsato.Licence.Client.Domain.Exceptions;
using Ixsato.Licence.Client.Infrastructure.Api;
using Ixsato.Licence.Client.Infrastructure.Api.Http;

namespace LicenceClientExample;

internal static class Program
{
    private static async Task<int> Main(string[] args)
    {
        if (args.Length < 3 || (args[1] == "login" && args.Length < 4))
        {
            Console.WriteLine("usage: LicenceClientExample <server address> login <email> <password> | apikey <key> | browser <email>");
            return 2;
        }

        // Every address is a setting: the licence API, and the sign-in services in LicenceManagerConfig.lmc.
        string server = args[0].TrimEnd('/');
        string fileRoot = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "LicenceClientExample")).FullName;
        ApiConfiguration.Options = new RestApiServiceOptions { Hostname = server, ConnectionTimeout = 10000 };
        File.WriteAllLines(Path.Combine(fileRoot, "LicenceManagerConfig.lmc"), [$"BffBaseUrl = {server}", $"TenDukeUrl = {server}", $"RedirectUrl = {server}/callback"]);

        using var manager = LicenceManager.Initialize(new Configuration(fileRoot), new NoLicenceValidator());
        ShowState(manager);

        Console.WriteLine($"Sign-in ({args[1]}) at {server} ...");
        ConnectionAnswer answer = args[1] switch
        {
            "login" => await manager.ConnectionAsync(args[2], args[3]),
            "apikey" => await manager.ConnectionAsync(args[2], true, true),
            "browser" => await manager.ConnectionAsync(args[2]),
            _ => throw new ArgumentException($"Unknown sign-in: {args[1]}"),
        };
        Console.WriteLine(answer.SuccessfullyConnected ? "Signed in." : $"Sign-in refused: {Describe(answer.Exception)}");
        ShowState(manager);
        return answer.SuccessfullyConnected ? 0 : 1;
    }

    private static void ShowState(LicenceManager manager)
    {
        Console.WriteLine($"Token: {manager.TokenState}, login: {manager.Login ?? "-"}, licence: {manager.LicenceState}, types: {string.Join(", ", manager.AccessibleLicenceTypes)}");
        try
        {
            manager.ThrowIfInvalidLicence();
            Console.WriteLine("Licence check: valid.");
        }
        catch (Exception exception)
        {
            Console.WriteLine($"Licence check: {Describe(exception)}");
        }
    }

    private static string Describe(Exception exception) => exception switch
    {
        ApiException api => $"{api.GetType().Name} (HTTP {(int)api.StatusCode}, {api.ExceptionType}): {api.Message}",
        { InnerException: { } inner } => $"{exception.GetType().Name}: {exception.Message} <- {Describe(inner)}",
        _ => $"{exception.GetType().Name}: {exception.Message}",
    };

    private sealed record Configuration(string? FileRoot) : ILicenceConfiguration
    {
        public int AppId => 1000;
        public string ShopURL => "https://shop.example.test";
        public string ShopText => "Buy a licence";
        public string LicensedItem => "LicenceClientExample";
        public string ClientId => "licence-client-example";
        public string Domain => "127.0.0.1";
        public string Audience => "licence-api";
    }

    /// <summary>
    /// Accepts no licence: nothing loaded is ever licensed.
    /// </summary>
    private sealed class NoLicenceValidator : ILicenceValidator
    {
        public bool IsLicensed => false;
        public DateTime ExpirationDate => DateTime.MinValue;
        public string LicenceHardwareId => string.Empty;
        public void LoadLicense(byte[] buffer) { }
        public string GetHardwareId() => Environment.MachineName;
        public string GetKeyValue(string key) => null!;
        public bool TryGetKeyValue(string key, out string value) { value = null!; return false; }
        public string GetDiagnosticInfo() => "No licence is loaded.";
    }
}
