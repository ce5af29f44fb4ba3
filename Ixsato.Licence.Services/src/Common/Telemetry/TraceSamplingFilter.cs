using System;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;

namespace Ixsato.Licence.Services.Common.Telemetry
{
    /// <summary>
    /// Filter that applies sampling based on trace message severity level
    /// Higher severity levels (Critical, Error, Warning) get higher sampling rates
    /// Lower severity levels (Information, Debug) get lower sampling rates
    /// </summary>
    public class TraceSamplingFilter : ITelemetryProcessor
    {
        private readonly ITelemetryProcessor _next;
        private readonly TraceSamplingSettings _settings;
        /// <summary>
        /// Traces at or above this level bypass sampling entirely, so the rate for such a level is
        /// never read.
        /// </summary>
        private readonly SeverityLevel _minimumSeverityLevel;
        private readonly Random _random;

        public TraceSamplingFilter(ITelemetryProcessor next, TraceSamplingSettings settings)
        {
            _next = next;
            _settings = settings;
            // Null or unknown text yields Warning, so only Warning, Error and Critical pass
            // unsampled by default.
            _minimumSeverityLevel = ParseSeverityLevel(settings.MinimumSeverityLevel);
            _random = Random.Shared;
        }

        public void Process(ITelemetry item)
        {
            // Only sample trace telemetry
            if (item is TraceTelemetry traceTelemetry)
            {
                // A trace with no severity is treated as Information.
                var severity = traceTelemetry.SeverityLevel ?? SeverityLevel.Information;
                
                // Always keep telemetry with severity at or above the configured threshold
                if (severity >= _minimumSeverityLevel)
                {
                    _next.Process(item);
                    return;
                }

                // For lower severity traces, apply sampling
                var samplingRate = GetSamplingRateForSeverity(severity);
                
                // A rate of 0.25 keeps about one trace in four; 1 or more always keeps, and a rate
                // of 0 keeps only when NextDouble returns exactly 0.
                if (_random.NextDouble() <= samplingRate)
                {
                    _next.Process(item);
                }
                // If not sampled, we simply don't pass it to the next processor (telemetry is dropped)
            }
            else
            {
                // For non-trace telemetry, always pass through
                _next.Process(item);
            }
        }

        /// <summary>
        /// Only severities below the minimum reach here; anything not matched, including Verbose,
        /// uses the Verbose rate.
        /// </summary>
        private double GetSamplingRateForSeverity(SeverityLevel severity)
        {
            return severity switch
            {
                SeverityLevel.Critical => _settings.SeverityLevelSamplingLevel.Critical,
                SeverityLevel.Error => _settings.SeverityLevelSamplingLevel.Error,
                SeverityLevel.Warning => _settings.SeverityLevelSamplingLevel.Warning,
                SeverityLevel.Information => _settings.SeverityLevelSamplingLevel.Information,
                _ => _settings.SeverityLevelSamplingLevel.Verbose
            };
        }

        private static SeverityLevel ParseSeverityLevel(string severityString)
        {
            return severityString?.ToLowerInvariant() switch
            {
                "critical" => SeverityLevel.Critical,
                "error" => SeverityLevel.Error,
                "warning" => SeverityLevel.Warning,
                "information" => SeverityLevel.Information,
                "verbose" => SeverityLevel.Verbose,
                _ => SeverityLevel.Warning // Default to Warning if invalid value
            };
        }
    }
}
