using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;
using System;
using System.Collections.Generic;

namespace Ixsato.Licence.Services.Common.Telemetry
{
    /// <summary>
    /// Filter that applies sampling based on HTTP status codes
    /// Higher error codes get higher sampling rates
    /// </summary>
    public class StatusCodeSamplingFilter : ITelemetryProcessor
    {
        private readonly ITelemetryProcessor _next;
        /// <summary>
        /// Keys are "2xx", "3xx", "4xx", "5xx" or "other"; rates are keep-probabilities from 0 to
        /// 1.
        /// </summary>
        private readonly Dictionary<string, double> _categoryRates;
        /// <summary>
        /// Exact response-code strings such as "404"; a match here wins and the category rate is
        /// skipped.
        /// </summary>
        private readonly Dictionary<string, double> _specificRates;
        /// <summary>
        /// Random.Shared is thread-safe, so Process shares this one instance across all callers.
        /// </summary>
        private readonly Random _random;

        public StatusCodeSamplingFilter(ITelemetryProcessor next, 
            Dictionary<string, double> categoryRates, 
            Dictionary<string, double> specificRates)
        {
            _next = next;
            _categoryRates = categoryRates ?? new Dictionary<string, double>();
            _specificRates = specificRates ?? new Dictionary<string, double>();
            _random = Random.Shared;
        }

        public void Process(ITelemetry item)
        {
            if (item is RequestTelemetry requestTelemetry)
            {
                var statusCode = requestTelemetry.ResponseCode;
                
                if (!string.IsNullOrEmpty(statusCode))
                {
                    // Check for specific status code rate first
                    if (_specificRates.TryGetValue(statusCode, out var specificRate))
                    {
                        // Apply specific rate
                        if (_random.NextDouble() > specificRate)
                        {
                            // NextDouble is in [0, 1), so a rate of 1 always keeps and a rate of 0
                            // almost always drops.
                            return; // Drop this telemetry
                        }
                    }
                    else
                    {
                        // Apply category-based rate
                        var category = GetStatusCodeCategory(statusCode);
                        // An empty, non-numeric or unlisted category keeps the item.
                        if (_categoryRates.TryGetValue(category, out var categoryRate))
                        {
                            if (_random.NextDouble() > categoryRate)
                            {
                                return; // Drop this telemetry
                            }
                        }
                        // If no rate specified for category, default to keeping the telemetry
                    }
                }
            }

            _next.Process(item);
        }

        /// <summary>
        /// Codes below 200 and unparsable strings both map to "other"; any code of 500 or more,
        /// even 999, maps to "5xx".
        /// </summary>
        private static string GetStatusCodeCategory(string statusCode)
        {
            if (int.TryParse(statusCode, out var code))
            {
                return code switch
                {
                    >= 200 and < 300 => "2xx",
                    >= 300 and < 400 => "3xx", 
                    >= 400 and < 500 => "4xx",
                    >= 500 => "5xx",
                    _ => "other"
                };
            }
            return "other";
        }
    }
}
