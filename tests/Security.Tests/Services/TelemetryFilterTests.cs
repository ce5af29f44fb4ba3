/*
 * Checks four Application Insights telemetry processors, each built around the next processor in
 * the chain. Next records every item forwarded to it, so Passes tells whether a filter let one
 * item through. Rates of 0 and 1 are used so each call has a fixed outcome. Items a filter doesn't
 * handle, such as a request given to the trace filter, are expected to pass unchanged.
 */
using Ixsato.Licence.Services.Common.Telemetry;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;
using Xunit;

namespace Security.Tests.Services;

public class TelemetryFilterTests
{
    /// <summary>
    /// End of the chain: keeps every item it is handed.
    /// </summary>
    private sealed class Next : ITelemetryProcessor
    {
        public List<ITelemetry> Items { get; } = new();
        public void Process(ITelemetry item) => Items.Add(item);
    }

    private static bool Passes(ITelemetryProcessor filter, Next next, ITelemetry item)
    {
        // Cleared first so an item from an earlier call can't count.
        next.Items.Clear();
        filter.Process(item);
        return next.Items.Contains(item);
    }

    [Fact]
    public void TraceFilterKeepsSevereTracesAndSamplesTheRestBySeverity()
    {
        // Error and above always pass; Warning is sampled at 1 and Information at 0.
        var options = new ApplicationInsightsOptions { Sampling = new SamplingSettings { TraceSampling = new TraceSamplingSettings
        {
            MinimumSeverityLevel = "Error",
            SeverityLevelSamplingLevel = new TraceSeveritySamplingLevels { Warning = 1, Information = 0 }
        } } };
        var next = new Next();
        var filter = new TraceSamplingFilter(next, options.Sampling.TraceSampling);

        Assert.True(Passes(filter, next, new TraceTelemetry("e", SeverityLevel.Error)));
        Assert.True(Passes(filter, next, new TraceTelemetry("w", SeverityLevel.Warning)));
        Assert.False(Passes(filter, next, new TraceTelemetry("i", SeverityLevel.Information)));
        // A trace with no severity set is dropped.
        Assert.False(Passes(filter, next, new TraceTelemetry("none")));
        // Non-trace telemetry is forwarded untouched.
        Assert.True(Passes(filter, next, new RequestTelemetry()));
    }

    [Fact]
    public void TraceFilterWithUnknownMinimumKeepsWarningsUnsampled()
    {
        var next = new Next();
        // The minimum level "loud" names no severity and no per-level rates are set; Warning still
        // passes and Verbose is dropped.
        var filter = new TraceSamplingFilter(next, new TraceSamplingSettings { MinimumSeverityLevel = "loud", SeverityLevelSamplingLevel = new() });

        Assert.True(Passes(filter, next, new TraceTelemetry("w", SeverityLevel.Warning)));
        Assert.False(Passes(filter, next, new TraceTelemetry("v", SeverityLevel.Verbose)));
    }

    [Fact]
    public void DependencyFilterSamplesBySuccessAndSparesExcludedNames()
    {
        // Successful calls are sampled at 0 and failed ones at 1; LicenceDb is excluded from
        // sampling.
        var settings = new DependencySamplingSettings { SuccessSamplingRate = 0, FailureSamplingRate = 1, ExcludedDependencies = new() { "LicenceDb" } };
        var next = new Next();
        var filter = new DependencySamplingFilter(next, settings.SuccessSamplingRate, settings.FailureSamplingRate, settings.ExcludedDependencies);

        Assert.False(Passes(filter, next, new DependencyTelemetry { Name = "Api", Success = true }));
        Assert.True(Passes(filter, next, new DependencyTelemetry { Name = "Api", Success = false }));
        // An unknown Success outcome is sampled like a failure.
        Assert.True(Passes(filter, next, new DependencyTelemetry { Name = "Api", Success = null }));
        Assert.True(Passes(filter, next, new DependencyTelemetry { Name = "LicenceDb", Success = true }));
        // The exclusion match is case-sensitive, so licencedb is sampled at the success rate.
        Assert.False(Passes(filter, next, new DependencyTelemetry { Name = "licencedb", Success = true }));
    }

    [Fact]
    public void StatusCodeFilterPrefersTheSpecificRateOverTheCategory()
    {
        // The 4xx category is at 0 and 2xx at 1, with 404 alone at 1.
        var sampling = new SamplingSettings
        {
            StatusCodeRates = new() { ["4xx"] = 0, ["2xx"] = 1 },
            SpecificStatusCodeRates = new() { ["404"] = 1 }
        };
        var next = new Next();
        var filter = new StatusCodeSamplingFilter(next, sampling.StatusCodeRates, sampling.SpecificStatusCodeRates);

        // The specific 404 rate wins over the 4xx category.
        Assert.True(Passes(filter, next, new RequestTelemetry { ResponseCode = "404" }));
        // 401 has no specific rate, so the 4xx category drops it.
        Assert.False(Passes(filter, next, new RequestTelemetry { ResponseCode = "401" }));
        Assert.True(Passes(filter, next, new RequestTelemetry { ResponseCode = "200" }));
        // 503 and an empty code match no entry and pass.
        Assert.True(Passes(filter, next, new RequestTelemetry { ResponseCode = "503" }));
        Assert.True(Passes(filter, next, new RequestTelemetry { ResponseCode = "" }));
    }

    [Fact]
    public void OperationFilterKeepsWholeOperationsAtFullRate()
    {
        var next = new Next();
        var filter = new OperationCorrelationFilter(next);
        var inOperation = new RequestTelemetry();
        var alone = new EventTelemetry("e");
        // Only the request carries an operation id; both items start at a 10 percent sampling
        // percentage.
        inOperation.Context.Operation.Id = "op-1";
        ((ISupportSampling)inOperation).SamplingPercentage = ((ISupportSampling)alone).SamplingPercentage = 10;

        Assert.True(Passes(filter, next, inOperation));
        // The item in an operation is raised to 100 percent so its whole operation is kept; the
        // lone event keeps its 10.
        Assert.Equal(100, ((ISupportSampling)inOperation).SamplingPercentage);
        Assert.True(Passes(filter, next, alone));
        Assert.Equal(10, ((ISupportSampling)alone).SamplingPercentage);
    }
}
