/*
 * Reads migration settings from LicenceManagerConfig.lmc in the data directory and decides, for
 * each email and app id, which migration target a user gets. GetConfig parses the file line by
 * line into a MigrationConfig and keeps the result until the file's last-write time changes, so
 * the file can be edited while the program runs. A missing file gives a new MigrationConfig with
 * no values set.
 */
using System;
using System.IO;
using System.Linq;
using Ixsato.Licence.Client.Application.Ports;
using Ixsato.Licence.Client.Domain.Enums;
using Ixsato.Licence.Client.Domain.Models;

namespace Ixsato.Licence.Client.Infrastructure.Networking.Providers;

public class MigrationConfigProvider : IMigrationConfigProvider
{
    private readonly string _configFilePath;
    /// <summary>
    /// Paired with _lastReadUtc: a rewrite that keeps the same last-write time is not picked up.
    /// </summary>
    private MigrationConfig? _cachedConfig;
    private DateTime _lastReadUtc;

    public MigrationConfigProvider(string dataDirectoryPath)
    {
        _configFilePath = Path.Combine(dataDirectoryPath, "LicenceManagerConfig.lmc");
    }

    /// <summary>
    /// The data directory is fileRoot when it is set, else the one holding the token file.
    /// </summary>
    public MigrationConfigProvider(int appId, string? fileRoot)
        : this(LicenceManager.GetDataDirectoryPath(fileRoot))
    {
    }

    public bool IsConfigPresent => File.Exists(_configFilePath);

    public string? LoginApiUrl => GetConfig().BffBaseUrl;

    public MigrationConfig GetConfig()
    {
        // The cache is left as it is, so if the file comes back with its earlier write time, the
        // old parse is returned.
        if (!File.Exists(_configFilePath))
            return new MigrationConfig();

        var writeTimeUtc = File.GetLastWriteTimeUtc(_configFilePath);
        if (_cachedConfig != null && _lastReadUtc == writeTimeUtc)
            return _cachedConfig;

        _cachedConfig = ParseConfigFile(_configFilePath);
        _lastReadUtc = writeTimeUtc;
        return _cachedConfig;
    }

    /// <summary>
    /// The first entry for this email (case-insensitive) and app id names the target; a user with
    /// no entry stays on Legacy.
    /// </summary>
    public MigrationTarget GetTargetForUser(string email, int appId)
    {
        var entry = GetConfig().Entries.FirstOrDefault(e => e.AppId == appId && string.Equals(e.Email, email, StringComparison.OrdinalIgnoreCase));
        return entry?.Target ?? MigrationTarget.Legacy;
    }

    internal static MigrationConfig ParseConfigFile(string filePath)
    {
        var lines = File.ReadAllLines(filePath);
        return ParseLines(lines);
    }

    internal static MigrationConfig ParseLines(string[] lines)
    {
        var config = new MigrationConfig();

        foreach (var line in lines)
        {
            // Keys are matched case-sensitively after the line is trimmed; a line matching no key
            // is ignored.
            if (string.IsNullOrWhiteSpace(line))
                continue;

            var trimmed = line.Trim();

            // Each key is matched together with its separator, so "Product" does not match a
            // "ProductCode=" line; for a repeated key, the last line wins.
            if (TryParseKeyValue(trimmed, "TenDukeUrl", out var tenDukeUrl))
                config.TenDukeUrl = tenDukeUrl;
            else if (TryParseKeyValue(trimmed, "Auth0BaseUrl", out var auth0BaseUrl))
                config.Auth0BaseUrl = auth0BaseUrl;
            else if (TryParseKeyValue(trimmed, "BffBaseUrl", out var bffBaseUrl))
                config.BffBaseUrl = bffBaseUrl;
            else if (TryParseKeyValue(trimmed, "RedirectUrl", out var redirectUrl))
                config.RedirectUrl = redirectUrl;
            else if (TryParseKeyValue(trimmed, "MigrationEntry", out var migrationEntry))
            {
                // "MigrationEntry = email;appId;target", e.g. "MigrationEntry = a@b.c;1000;TenDuke".
                // An entry whose app id or target does not parse is skipped.
                var parts = migrationEntry.Split(';');
                // Exactly three parts are needed, so an email containing a semicolon is skipped;
                // the target name is matched case-insensitively.
                if (parts.Length == 3 && int.TryParse(parts[1].Trim(), out var entryAppId) && Enum.TryParse<MigrationTarget>(parts[2].Trim(), true, out var target))
                    config.Entries.Add(new MigrationEntry { Email = parts[0].Trim(), AppId = entryAppId, Target = target });
            }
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
        // " = " is tried before "=", so "Key = v" and "Key=v" both give "v", while "Key =v"
        // matches neither and the line is ignored.
        foreach (var separator in new[] { " = ", "=" })
        {
            var prefix = key + separator;
            if (line.StartsWith(prefix, StringComparison.Ordinal))
            {
                // The value is everything after the separator, trimmed, so it may itself contain
                // '='.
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
