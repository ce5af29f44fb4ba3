using System;
using System.IO;
using Ixsato.Licence.Client.Application.Ports;
using Ixsato.Licence.Client.Domain.Enums;
using Ixsato.Licence.Client.Domain.Models;

namespace Ixsato.Licence.Client.Infrastructure.Migration;

/// <summary>
/// Reads key=value lines from LicenceManagerConfig.lmc in the data directory and caches the parsed
/// result until the file's last-write time changes.
/// </summary>
public class MigrationConfigFileProvider : IMigrationConfigProvider
{
    private readonly string _configFilePath;
    private MigrationConfig? _cachedConfig;
    private DateTime _lastReadUtc;

    public MigrationConfigFileProvider(string dataDirectoryPath)
    {
        _configFilePath = Path.Combine(dataDirectoryPath, "LicenceManagerConfig.lmc");
    }

    public bool IsConfigPresent => true;

    public MigrationConfig GetConfig()
    {
        // A missing file gives an empty default config and leaves the cache as it is.
        if (!File.Exists(_configFilePath))
            return new MigrationConfig();

        var writeTimeUtc = File.GetLastWriteTimeUtc(_configFilePath);
        // The cache is keyed only on the last-write time, so an edit that keeps the same timestamp
        // is not picked up.
        if (_cachedConfig != null && _lastReadUtc == writeTimeUtc)
            return _cachedConfig;

        _cachedConfig = ParseConfigFile(_configFilePath);
        _lastReadUtc = writeTimeUtc;
        return _cachedConfig;
    }

    public MigrationTarget GetTargetForUser(string email, int appId)
    {
        return MigrationTarget.LicenceServer;
    }

    internal static MigrationConfig ParseConfigFile(string filePath)
    {
        var lines = File.ReadAllLines(filePath);
        return ParseLines(lines);
    }

    /// <summary>
    /// Blank lines and unknown keys are skipped. When a key repeats, the last value wins, and the
    /// Alm keys write to the same fields as the LicenceServer keys, so whichever comes later in the
    /// file takes effect.
    /// </summary>
    internal static MigrationConfig ParseLines(string[] lines)
    {
        var config = new MigrationConfig();

        foreach (var line in lines)
        {
            if (string.IsNullOrWhiteSpace(line))
                continue;

            var trimmed = line.Trim();

            // Matching is ordinal and case-sensitive on the trimmed line. No key here is a prefix
            // of another followed by '=', so the order of the checks does not hide any key.
            if (TryParseKeyValue(trimmed, "TenDukeUrl", out var tenDukeUrl))
                config.TenDukeUrl = tenDukeUrl;
            else if (TryParseKeyValue(trimmed, "Auth0BaseUrl", out var auth0BaseUrl))
                config.Auth0BaseUrl = auth0BaseUrl;
            else if (TryParseKeyValue(trimmed, "LicenceServerUrl", out var licenceServerUrl))
                config.LicenceServerUrl = licenceServerUrl;
            else if (TryParseKeyValue(trimmed, "AlmServerUrl", out var almServerUrl))
                config.LicenceServerUrl = almServerUrl;
            else if (TryParseKeyValue(trimmed, "LicenceServerApiKey", out var licenceServerApiKey))
                config.LicenceServerApiKey = licenceServerApiKey;
            else if (TryParseKeyValue(trimmed, "AlmServerApiKey", out var almServerApiKey))
                config.LicenceServerApiKey = almServerApiKey;
            else if (TryParseKeyValue(trimmed, "LicensedItem", out var licensedItem))
                config.LicensedItem = licensedItem;
            else if (TryParseKeyValue(trimmed, "Customer", out var customer))
                config.Customer = customer;
            else if (TryParseKeyValue(trimmed, "Product", out var product))
                config.Product = product;
            else if (TryParseKeyValue(trimmed, "SalesPartner", out var salesPartner))
                config.SalesPartner = salesPartner;
            else if (TryParseKeyValue(trimmed, "HashStringHex", out var hashHex))
            {
                config.HashStringHex = hashHex;
            }
        }

        return config;
    }

    private static bool TryParseKeyValue(string line, string key, out string value)
    {
        // " = " is tried before "=", so "Key = v" and "Key=v" both give "v"; the result is trimmed
        // either way.
        foreach (var separator in new[] { " = ", "=" })
        {
            var prefix = key + separator;
            if (line.StartsWith(prefix, StringComparison.Ordinal))
            {
                value = line.Substring(prefix.Length).Trim();
                return true;
            }
        }

        value = string.Empty;
        return false;
    }

    private static string ExtractValue(string line, string prefix)
    {
        return line.Substring(prefix.Length).Trim();
    }
}
