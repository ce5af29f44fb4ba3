using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;

namespace Ixsato.Licence.Services.Common.Telemetry
{
    /// <summary>
    /// Custom Telemetry Processor for sampling Dependency telemetry items.
    /// </summary>
    public class DependencySamplingFilter : ITelemetryProcessor
    {
        /// <summary>
        /// The next processor in the chain. Every item this filter keeps is handed on to it.
        /// </summary>
        private readonly ITelemetryProcessor _next;
        /// <summary>
        /// Fraction from 0 to 1 of successful dependency calls to keep. It is compared with
        /// Random.NextDouble, which returns a value in [0, 1).
        /// </summary>
        private readonly double _successSamplingRate;
        /// <summary>
        /// Fraction of failed dependency calls, or calls whose success is unknown, to keep.
        /// </summary>
        private readonly double _failureSamplingRate;
        private readonly List<string> _excludedDependencies;
        private readonly Random _random;

        /// <summary>
        /// Initializes a new instance of the <see cref="DependencySamplingFilter"/> class.
        /// </summary>
        /// <param name="next">The next telemetry processor in the pipeline.</param>
        /// <param name="successSamplingRate">Sampling percentage for successful telemetry.</param>
        /// <param name="failureSamplingRate">Sampling percentage for failed telemetry.</param>
        /// <param name="excludedDependencies">List of dependencies to exclude from sampling.</param>
        public DependencySamplingFilter(ITelemetryProcessor next, double successSamplingRate, double failureSamplingRate, List<string> excludedDependencies)
        {
            _next = next;
            _successSamplingRate = successSamplingRate;
            _failureSamplingRate = failureSamplingRate;
            // A null list becomes an empty one, so Process never has to check for null.
            _excludedDependencies = excludedDependencies ?? new List<string>();
            // The thread-safe Random.Shared is reused for every sampling decision.
            _random = Random.Shared;
        }

        /// <summary>
        /// Processes telemetry items, applying sampling logic based on the configured rules.
        /// </summary>
        public void Process(ITelemetry item)
        {
            // Only dependency telemetry is sampled. Requests, traces, exceptions and all other
            // item types always pass through.
            if (item is DependencyTelemetry dependency)
            {
                // Always include excluded dependencies
                if (_excludedDependencies.Any(excluded => dependency.Name == excluded))
                {
                    // The name must match an entry exactly, including case. A matching dependency
                    // skips sampling and is always forwarded.
                    _next.Process(item);
                    return;
                }

                // Apply sampling based on success or failure status
                double samplingRate = dependency.Success == true ? _successSamplingRate : _failureSamplingRate;

                // Keeps the item when the draw is at or below the rate. For example, with a rate
                // of 0.1, a draw of 0.05 is kept and a draw of 0.3 is dropped. A null Success
                // value uses the failure rate.
                if (_random.NextDouble() > samplingRate)
                {
                    // Skip telemetry if it doesn't meet sampling criteria
                    return;
                }
            }

            // Forward telemetry item to the next processor
            _next.Process(item);
        }
    }
}
