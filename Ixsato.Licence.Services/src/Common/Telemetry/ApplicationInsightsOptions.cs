using System.Collections.Generic;

namespace Ixsato.Licence.Services.Common.Telemetry
{
    /// <summary>
    /// Configuration settings for the Azure Application Insights.
    /// </summary>
    public class ApplicationInsightsOptions
    {
        /// <summary>
        /// The telemetry connection string for Application Insights.
        /// </summary>
        public string TelemetryConnectionString { get; set; }

        /// <summary>
        /// Sampling settings to control the volume of telemetry data sent to Application Insights.
        /// </summary>
        public SamplingSettings Sampling { get; set; }
    }


    /// <summary>
    /// Settings to configure sampling for Application Insights.
    /// </summary>
    public class SamplingSettings
    {
        /// <summary>
        /// Sampling is on by default, so a missing flag in configuration does not turn it off. The
        /// nested TraceSampling, DependencySampling and AdaptiveSampling objects and both rate
        /// dictionaries have no defaults. They stay null unless configured, so check them before
        /// reading their members. The dictionaries are keyed by strings such as a status category
        /// or a specific code, and nothing in this type checks those keys or the range of their
        /// values. If the dependency rates are passed to DependencySamplingFilter, they are read as
        /// fractions between 0 and 1, not as whole percentages: 0.25 keeps about a quarter of the
        /// items, and any value of 1 or more keeps them all.
        /// </summary>
        public bool EnableSampling { get; set; } = true;

        /// <summary>
        /// Sampling percentages, by status code category (e.g., 1xx, 2xx, 3xx, 4xx, 5xx).
        /// </summary>
        public Dictionary<string, double> StatusCodeRates { get; set; }

        /// <summary>
        /// Sampling percentages for specific status codes (e.g., 404, 500).
        /// </summary>
        public Dictionary<string, double> SpecificStatusCodeRates { get; set; }

        /// <summary>
        /// Configuration for trace sampling.
        /// </summary>
        public TraceSamplingSettings TraceSampling { get; set; }

        /// <summary>
        /// Configuration for dependency sampling.
        /// </summary>
        public DependencySamplingSettings DependencySampling { get; set; }

        /// <summary>
        /// Configuration for adaptive sampling. Adjusts the volume of telemetry sent to Application Insights
        /// based on a fixed limit of the number of telemetry items per second. If the volume exceeds this limit,
        /// Application Insights automatically reduces the volume by sampling a percentage of the telemetry.
        /// Critical exceptions and dependencies are never sampled out.
        /// </summary>
        public AdaptiveSamplingSettings AdaptiveSampling { get; set; }
    }

    /// <summary>
    /// Settings to configure trace sampling for Application Insights.
    /// Controls the volume of trace telemetry collected by filtering out traces based on severity level
    /// and sampling the remaining traces to reduce the volume. Sampling helps manage ingestion costs in Azure Monitor
    /// while ensuring meaningful and representative data is retained for analysis.
    /// Learn more: <see href="https://learn.microsoft.com/en-us/azure/azure-monitor/app/java-standalone-sampling-overrides#trace-sampling">Trace Sampling</see>
    /// </summary>
    public class TraceSamplingSettings
    {
        /// <summary>
        /// Flag indicating whether trace sampling is enabled.
        /// </summary>
        public bool EnableTraceSampling { get; set; } = true;

        /// <summary>
        /// Minimum severity level for traces to be included in sampling.
        /// Traces with a lower severity will be excluded before sampling is applied.
        /// Valid options (case-insensitive):
        /// "Verbose", "Information", "Warning", "Error", or "Critical".
        /// </summary>
        public string MinimumSeverityLevel { get; set; }

        /// <summary>
        /// Sampling levels for each trace severity category.
        /// </summary>
        public TraceSeveritySamplingLevels SeverityLevelSamplingLevel { get; set; }
    }

    /// <summary>
    /// Settings to configure dependency sampling for Application Insights. Apply sampling to telemetry items of type Dependency (Azure DependencyTelemetry in the Application Insights SDK).
    /// </summary>
    public class DependencySamplingSettings
    {
        /// <summary>
        /// Flag indicating whether dependency sampling is enabled.
        /// </summary>
        public bool EnableDependencySampling { get; set; } = true;

        /// <summary>
        /// Sampling percentage for successful dependency telemetry.
        /// </summary>
        public double SuccessSamplingRate { get; set; } = 0;

        /// <summary>
        /// Sampling percentage for failed dependency telemetry.
        /// </summary>
        public double FailureSamplingRate { get; set; } = 0;

        /// <summary>
        /// List of dependency names to always include (bypass dependency sampling).
        /// </summary>
        public List<string> ExcludedDependencies { get; set; }
    }

    /// <summary>
    /// Settings to configure adaptive sampling for Application Insights.
    /// Adaptive sampling automatically adjusts the amount of telemetry sent to Application Insights based on a target volume.
    /// It ensures that critical exceptions and dependencies are always captured without exceeding the target volume limits.
    /// This helps manage ingestion costs while maintaining visibility into application performance and errors.
    /// Learn more: <see href="https://learn.microsoft.com/en-us/azure/azure-monitor/app/java-standalone-sampling-overrides#adaptive-sampling">Adaptive Sampling</see>.
    /// </summary>
    public class AdaptiveSamplingSettings
    {
        /// <summary>
        /// Flag indicating whether adaptive sampling is enabled.
        /// </summary>
        public bool EnableAdaptiveSampling { get; set; } = true;

        /// <summary>
        /// Maximum volume of telemetry per second.
        /// </summary>
        public double MaxTelemetryItemsPerSecond { get; set; } = 0;
    }

    /// <summary>
    /// Sampling levels for different trace severity categories.
    /// </summary>
    public class TraceSeveritySamplingLevels
    {
        /// <summary>
        /// Sampling percentage for Verbose traces.
        /// </summary>
        public double Verbose { get; set; } = 0;

        /// <summary>
        /// Sampling percentage for Information traces.
        /// </summary>
        public double Information { get; set; } = 0;

        /// <summary>
        /// Sampling percentage for Warning traces.
        /// </summary>
        public double Warning { get; set; } = 0;

        /// <summary>
        /// Sampling percentage for Error traces.
        /// </summary>
        public double Error { get; set; } = 0;

        /// <summary>
        /// Sampling percentage for Critical traces.
        /// </summary>
        public double Critical { get; set; } = 0;
    }
}
