using System;
using System.Collections.Concurrent;
using System.Linq;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;

namespace Ixsato.Licence.Services.Common.Telemetry
{
    /// <summary>
    /// Filter that provides operation-level sampling to ensure complete operations
    /// are either fully captured or fully dropped
    /// </summary>
    public class OperationCorrelationFilter : ITelemetryProcessor
    {
        /// <summary>
        /// Every decision is created with Sample = true, so this filter never drops an item; it
        /// only pins SamplingPercentage per operation.
        /// </summary>
        private readonly ITelemetryProcessor _next;
        private readonly ConcurrentDictionary<string, SamplingDecision> _samplingDecisions;
        private DateTime _lastCleanup;
        private readonly TimeSpan _cleanupInterval = TimeSpan.FromMinutes(5);

        public OperationCorrelationFilter(ITelemetryProcessor next)
        {
            _next = next;
            _samplingDecisions = new ConcurrentDictionary<string, SamplingDecision>();
            _lastCleanup = DateTime.UtcNow;
        }

        public void Process(ITelemetry item)
        {
            // Items with no operation id skip the decision map and pass straight on.
            var operationId = item.Context.Operation?.Id;
            
            if (!string.IsNullOrEmpty(operationId))
            {
                // For operation-based telemetry, use consistent sampling per operation
                var samplingDecision = _samplingDecisions.GetOrAdd(operationId, new SamplingDecision
                {
                    Sample = true,
                    SamplingRate = 100,
                    Timestamp = DateTime.UtcNow
                });

                // Set item properties based on operation sampling decision
                if (!samplingDecision.Sample)
                {
                    // Drop the entire operation
                    return;
                }

                // Ensure sampling percentage is set to 100% for kept operations
                if (item is ISupportSampling supportSampling)
                {
                    // Forces 100 onto each kept item, replacing any percentage an earlier sampler
                    // set.
                    supportSampling.SamplingPercentage = samplingDecision.SamplingRate;
                }
            }

            // Periodic cleanup of old decisions
            CleanupOldDecisions();
            
            _next.Process(item);
        }

        /// <summary>
        /// Runs on every Process call but scans at most once per 5 minutes; decisions older than 10
        /// minutes go, so a long operation gets a fresh decision.
        /// </summary>
        private void CleanupOldDecisions()
        {
            var now = DateTime.UtcNow;
            // Unsynchronized check: two threads can both pass it and scan together, which only
            // repeats harmless TryRemove calls.
            if (now - _lastCleanup > _cleanupInterval)
            {
                var cutoff = now - TimeSpan.FromMinutes(10); // Keep decisions for 10 minutes
                var keysToRemove = _samplingDecisions
                    .Where(kvp => kvp.Value.Timestamp < cutoff)
                    .Select(kvp => kvp.Key)
                    .ToList();

                foreach (var key in keysToRemove)
                {
                    // A key re-added after the snapshot was taken may be removed here; the next
                    // item simply recreates it.
                    _samplingDecisions.TryRemove(key, out _);
                }

                _lastCleanup = now;
            }
        }

        private sealed class SamplingDecision
        {
            public bool Sample { get; set; }
            public double SamplingRate { get; set; }
            public DateTime Timestamp { get; set; }
        }
    }
}
